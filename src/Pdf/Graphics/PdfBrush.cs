/*
 * Base for brushes; each subclass supplies the colour it fills with.
 */
namespace Syncfusion.Pdf.Graphics
{
    /// <summary>Fills areas.</summary>
    public abstract class PdfBrush
    {
        internal abstract PdfColor FillColor { get; }
    }
}
