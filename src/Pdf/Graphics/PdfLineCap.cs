namespace Syncfusion.Pdf.Graphics
{
    /// <summary>The shape at the ends of stroked lines (PDF line cap style numbers).</summary>
    public enum PdfLineCap
    {
        Flat = 0,
        Round = 1,
        Square = 2
    }
}
