using System.Drawing;
using Syncfusion.Pdf.IO;

namespace Syncfusion.Pdf
{
    /// <summary>Marks drawn content as an artifact (header, footer, watermark) rather than document content.</summary>
    public class PdfArtifact : PdfTag
    {
        private readonly bool m_typed;

        /// <summary>An artifact with no type or box.</summary>
        public PdfArtifact()
        {
        }

        public PdfArtifact(PdfArtifactType type, RectangleF boundingBox, PdfAttached attached, PdfArtifactSubType subType)
        {
            ArtifactType = type;
            BoundingBox = boundingBox;
            Attached = attached;
            SubType = subType;
            m_typed = true;
        }

        public PdfArtifactType ArtifactType { get; }
        public RectangleF BoundingBox { get; }
        public PdfAttached Attached { get; }
        public PdfArtifactSubType SubType { get; }

        /// <summary>The marked-content operator with its properties, the box in default user space of a page of the given height.</summary>
        internal string Operator(float pageHeight)
        {
            RectangleF b = BoundingBox;
            if (!m_typed) return "/Artifact BMC\n";
            return "/Artifact <</Type/" + ArtifactType + "/Subtype/" + SubType + "/BBox[" + PdfWriter.Num(b.Left) + " " + PdfWriter.Num(pageHeight - b.Bottom) + " "
                + PdfWriter.Num(b.Right) + " " + PdfWriter.Num(pageHeight - b.Top) + "]" + (Attached != null ? "/Attached[/" + Attached.Edge + "]" : "") + ">> BDC\n";
        }
    }
}
