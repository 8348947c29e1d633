/*
 * Strokes a fixed rectangle with the assigned pen by wrapping it in a one-rectangle path that
 * carries this shape's tag; when no pen is set, nothing is drawn.
 */
using System.Drawing;

namespace Syncfusion.Pdf.Graphics
{
    /// <summary>A rectangle shape outlined with its pen, marked with its tag.</summary>
    public class PdfRectangle
    {
        private readonly RectangleF m_bounds;

        public PdfRectangle(RectangleF bounds)
        {
            m_bounds = bounds;
        }

        public PdfPen Pen { get; set; }
        public PdfTag PdfTag { get; set; }

        public void Draw(PdfGraphics graphics)
        {
            if (Pen == null) return;
            PdfPath path = new PdfPath { PdfTag = PdfTag };
            path.AddRectangle(m_bounds);
            graphics.DrawPath(Pen, path);
        }
    }
}
