using System.Drawing;
using Syncfusion.Pdf.IO;

namespace Syncfusion.Pdf.Interactive
{
    /// <summary>A link annotation over a rectangle of its page (top-left origin, points).</summary>
    public abstract class PdfAnnotation
    {
        protected PdfAnnotation(RectangleF bounds)
        {
            Bounds = bounds;
        }

        public RectangleF Bounds { get; set; }

        /// <summary>What the link does: a destination or an action entry.</summary>
        internal abstract string Target(PdfWriter writer);

        internal void Write(PdfWriter writer, int id, PdfPage page)
        {
            writer.WriteObject(id, "<</Type/Annot/Subtype/Link/Rect" + page.ToPdfRect(Bounds) + "/Border[0 0 0]" + Target(writer) + ">>");
        }
    }
}
