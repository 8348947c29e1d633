/*
 * A brush whose fill colour is simply its settable Color, exposed to drawing code through the
 * FillColor override.
 */
namespace Syncfusion.Pdf.Graphics
{
    /// <summary>Fills with one colour.</summary>
    public class PdfSolidBrush : PdfBrush
    {
        public PdfSolidBrush(PdfColor color)
        {
            Color = color;
        }

        public PdfColor Color { get; set; }

        internal override PdfColor FillColor { get { return Color; } }
    }
}
