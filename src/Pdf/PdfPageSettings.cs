using System.Drawing;

namespace Syncfusion.Pdf
{
    /// <summary>Settings for pages added next: their size in points.</summary>
    public class PdfPageSettings
    {
        public SizeF Size { get; set; } = new SizeF(595, 842);
    }
}
