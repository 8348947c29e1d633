using System.Drawing;
using Syncfusion.Pdf.IO;

namespace Syncfusion.Pdf.Interactive
{
    /// <summary>A place in the document: a page and a point on it (top-left origin, points).</summary>
    public class PdfDestination
    {
        public PdfDestination(PdfPage page, PointF location)
        {
            Page = page;
            Location = location;
        }

        public PdfPage Page { get; }
        public PointF Location { get; }

        internal string ToArray(PdfWriter writer)
        {
            return "[" + PdfWriter.Ref(writer.Ref(Page, null)) + "/XYZ " + PdfWriter.Num(Location.X) + " " + PdfWriter.Num(Page.Size.Height - Location.Y) + " 0]";
        }
    }
}
