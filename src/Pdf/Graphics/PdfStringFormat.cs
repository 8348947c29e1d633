using System.Drawing;

namespace Syncfusion.Pdf.Graphics
{
    /// <summary>How a string is placed in its rectangle: alignment, direction and character spacing.</summary>
    public class PdfStringFormat
    {
        public float CharacterSpacing { get; set; }
        internal StringAlignment Alignment { get; set; }
        internal StringAlignment LineAlignment { get; set; }
        internal bool RightToLeft { get; set; }
    }
}
