namespace Syncfusion.Pdf.Graphics
{
    /// <summary>A font at a size and style used to draw text.</summary>
    public abstract class PdfFont
    {
        public string Name { get; protected set; }
        public float Size { get; protected set; }
        public PdfFontStyle Style { get; protected set; }
    }
}
