using System.Text;
using Syncfusion.Pdf.IO;

namespace Syncfusion.Pdf.Graphics
{
    /// <summary>Strokes lines and outlines: colour, width, dashes, caps, joins and compound bands.</summary>
    public class PdfPen
    {
        private float[] m_dashPattern;

        public PdfPen(PdfColor color) : this(color, 1f)
        {
        }

        public PdfPen(PdfColor color, float width)
        {
            Color = color;
            Width = width;
        }

        public PdfColor Color { get; set; }
        public float Width { get; set; }
        public PdfDashStyle DashStyle { get; set; }
        public PdfLineCap LineCap { get; set; }
        public PdfLineJoin LineJoin { get; set; }
        /// <summary>Band edges across the pen width (0..1): each pair is one parallel line.</summary>
        public float[] CompoundArray { get; set; }

        /// <summary>Dash and gap lengths in pen widths; setting it makes the style Custom.</summary>
        public float[] DashPattern
        {
            get { return m_dashPattern; }
            set { m_dashPattern = value; DashStyle = PdfDashStyle.Custom; }
        }

        public PdfLineCap StartCap
        {
            get { return LineCap; }
            set { LineCap = value; }
        }

        public PdfLineCap EndCap
        {
            get { return LineCap; }
            set { LineCap = value; }
        }

        /// <summary>The line width, cap, join and dash operators of this pen at a given width.</summary>
        internal string StrokeState(float width)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(PdfWriter.Num(width)).Append(" w ").Append((int)LineCap).Append(" J ").Append((int)LineJoin).Append(" j [");
            float[] pattern = DashStyle == PdfDashStyle.Dash ? new float[] { 3, 1 } : DashStyle == PdfDashStyle.Dot ? new float[] { 1, 1 }
                : DashStyle == PdfDashStyle.DashDot ? new float[] { 3, 1, 1, 1 } : DashStyle == PdfDashStyle.DashDotDot ? new float[] { 3, 1, 1, 1, 1, 1 }
                : DashStyle == PdfDashStyle.Custom ? m_dashPattern : null;
            if (pattern != null)
                foreach (float p in pattern) sb.Append(PdfWriter.Num(p * (width > 0 ? width : 1))).Append(' ');
            return sb.Append("] 0 d").ToString();
        }
    }
}
