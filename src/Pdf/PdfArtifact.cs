using System.Drawing;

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

        /// <summary>The marked-content operator with its properties, the box in default user space of the page.</summary>
        internal string Operator(PdfPage page)
        {
            if (!m_typed) return "/Artifact BMC\n";
            return "/Artifact <</Type/" + ArtifactType + "/Subtype/" + SubType + "/BBox" + page.ToPdfRect(BoundingBox)
                + (Attached != null ? "/Attached[/" + Attached.Edge + "]" : "") + ">> BDC\n";
        }
    }
}
