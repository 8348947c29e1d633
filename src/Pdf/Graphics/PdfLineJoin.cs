namespace Syncfusion.Pdf.Graphics
{
    /// <summary>The shape of corners of stroked lines (PDF line join style numbers).</summary>
    public enum PdfLineJoin
    {
        Miter = 0,
        Round = 1,
        Bevel = 2
    }
}
