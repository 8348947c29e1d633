/*
 * A link annotation that runs a URI action with this annotation's Uri, written as a PDF text
 * string.
 */
using System.Drawing;
using Syncfusion.Pdf.IO;

namespace Syncfusion.Pdf.Interactive
{
    /// <summary>A link that opens a URI.</summary>
    public class PdfUriAnnotation : PdfAnnotation
    {
        public PdfUriAnnotation(RectangleF bounds, string uri) : base(bounds)
        {
            Uri = uri;
        }

        public string Uri { get; set; }

        internal override string Target(PdfWriter writer)
        {
            return "/A<</S/URI/URI" + PdfWriter.Text(Uri) + ">>";
        }
    }
}
