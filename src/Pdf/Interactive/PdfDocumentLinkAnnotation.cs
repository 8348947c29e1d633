/*
 * A link annotation whose target is a /Dest array built by the destination, pointing to a page
 * object and a point on it.
 */
using System.Drawing;
using Syncfusion.Pdf.IO;

namespace Syncfusion.Pdf.Interactive
{
    /// <summary>A link to a place in the same document.</summary>
    public class PdfDocumentLinkAnnotation : PdfAnnotation
    {
        public PdfDocumentLinkAnnotation(RectangleF bounds, PdfDestination destination) : base(bounds)
        {
            Destination = destination;
        }

        public PdfDestination Destination { get; set; }

        internal override string Target(PdfWriter writer)
        {
            return "/Dest" + Destination.ToArray(writer);
        }
    }
}
