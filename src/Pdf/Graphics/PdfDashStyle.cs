namespace Syncfusion.Pdf.Graphics
{
    /// <summary>The dash pattern kind of a pen.</summary>
    public enum PdfDashStyle
    {
        Solid,
        Dash,
        Dot,
        DashDot,
        DashDotDot,
        Custom
    }
}
