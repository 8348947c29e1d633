/*
 * Supplies ready-made brushes; Black returns a new solid brush on every access.
 */
namespace Syncfusion.Pdf.Graphics
{
    /// <summary>Standard brushes.</summary>
    public static class PdfBrushes
    {
        public static PdfBrush Black { get { return new PdfSolidBrush(System.Drawing.Color.Black); } }
    }
}
