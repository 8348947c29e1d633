/*
 * Builds figures as parallel lists of points and type bytes, and m_newFigure decides when the next
 * point starts a figure with type 0. Line and curve methods append points, skipping a start point
 * that equals the open figure's last point. CloseFigure sets the 0x80 flag on the figure's last
 * point. ToOperators turns the lists into m, l, c and h operators, which PdfGraphics uses to
 * stroke, fill and clip.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using Syncfusion.Pdf.IO;

namespace Syncfusion.Pdf.Graphics
{
    /// <summary>A path of figures made of lines and Bezier curves; point types as in System.Drawing (0 start, 1 line, 3 Bezier, 0x80 close).</summary>
    public class PdfPath
    {
        /// <summary>
        /// The standard constant for approximating a quarter circle with one cubic Bezier.
        /// </summary>
        private const float Kappa = 0.5522848f;
        private readonly List<PointF> m_points = new List<PointF>();
        private readonly List<byte> m_types = new List<byte>();
        /// <summary>
        /// True before the first point and after StartFigure or CloseFigure, so the next added
        /// point gets type 0.
        /// </summary>
        private bool m_newFigure = true;

        public PdfPath()
        {
        }

        public PdfPath(PointF[] points, byte[] types)
        {
            m_points.AddRange(points);
            m_types.AddRange(types);
            // The next added point starts a new figure rather than joining the copied points.
            m_newFigure = true;
        }

        public PointF[] PathPoints { get { return m_points.ToArray(); } }
        public byte[] PathTypes { get { return m_types.ToArray(); } }
        public int PointCount { get { return m_points.Count; } }
        public PdfPen Pen { get; set; }
        public PdfBrush Brush { get; set; }
        public PdfTag PdfTag { get; set; }

        public void StartFigure()
        {
            m_newFigure = true;
        }

        public void CloseFigure()
        {
            // Does nothing on an empty path or a figure that is already closed, so closing twice
            // marks nothing.
            if (m_points.Count > 0 && !m_newFigure) m_types[m_types.Count - 1] |= 0x80;
            m_newFigure = true;
        }

        public void AddLine(PointF point1, PointF point2)
        {
            AddLines(new[] { point1, point2 });
        }

        public void AddLine(float x1, float y1, float x2, float y2)
        {
            AddLines(new[] { new PointF(x1, y1), new PointF(x2, y2) });
        }

        /// <summary>Adds connected lines, joined to the open figure's last point.</summary>
        public void AddLines(PointF[] points)
        {
            foreach (PointF p in points)
            {
                // The join point is not repeated: AddLine(0,0,10,0) then AddLine(10,0,10,10) gives
                // three points.
                if (!m_newFigure && p == m_points[m_points.Count - 1]) continue;
                Add(p, 1);
            }
        }

        public void AddBezier(PointF start, PointF control1, PointF control2, PointF end)
        {
            // The start is added only when it doesn't continue the figure; in a new figure it gets
            // type 0.
            if (m_newFigure || start != m_points[m_points.Count - 1]) Add(start, 1);
            Add(control1, 3);
            Add(control2, 3);
            Add(end, 3);
        }

        public void AddPolygon(PointF[] points)
        {
            StartFigure();
            AddLines(points);
            CloseFigure();
        }

        public void AddRectangle(RectangleF rect)
        {
            AddPolygon(new[] { rect.Location, new PointF(rect.Right, rect.Top), new PointF(rect.Right, rect.Bottom), new PointF(rect.Left, rect.Bottom) });
        }

        public void AddEllipse(RectangleF rect)
        {
            float rx = rect.Width / 2, ry = rect.Height / 2, cx = rect.X + rx, cy = rect.Y + ry, kx = rx * Kappa, ky = ry * Kappa;
            StartFigure();
            // The explicit start point makes the first AddBezier see a matching last point and
            // skip adding it again.
            Add(new PointF(rect.Right, cy), 0);
            AddBezier(new PointF(rect.Right, cy), new PointF(rect.Right, cy + ky), new PointF(cx + kx, rect.Bottom), new PointF(cx, rect.Bottom));
            AddBezier(new PointF(cx, rect.Bottom), new PointF(cx - kx, rect.Bottom), new PointF(rect.X, cy + ky), new PointF(rect.X, cy));
            AddBezier(new PointF(rect.X, cy), new PointF(rect.X, cy - ky), new PointF(cx - kx, rect.Y), new PointF(cx, rect.Y));
            AddBezier(new PointF(cx, rect.Y), new PointF(cx + kx, rect.Y), new PointF(rect.Right, cy - ky), new PointF(rect.Right, cy));
            CloseFigure();
        }

        /// <summary>The path as content-stream construction operators.</summary>
        internal string ToOperators()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < m_points.Count; i++)
            {
                // The low three bits are the point type; the 0x80 close flag is masked off here.
                int type = m_types[i] & 7;
                // Bezier points are consumed in threes. If fewer than three remain, each is
                // written as a line.
                if (type == 3 && i + 2 < m_points.Count)
                {
                    sb.Append(Pt(m_points[i])).Append(Pt(m_points[i + 1])).Append(Pt(m_points[i + 2])).Append("c\n");
                    i += 2;
                }
                else
                    sb.Append(Pt(m_points[i])).Append(type == 0 ? "m\n" : "l\n");
                // i now indexes the last point consumed, so a close flag on a curve's end point is
                // honoured.
                if ((m_types[i] & 0x80) != 0) sb.Append("h\n");
            }
            return sb.ToString();
        }

        private static string Pt(PointF p)
        {
            return PdfWriter.Num(p.X) + " " + PdfWriter.Num(p.Y) + " ";
        }

        private void Add(PointF point, byte type)
        {
            m_points.Add(point);
            // The first point of a new figure is always type 0, whatever type was requested.
            m_types.Add(m_newFigure ? (byte)0 : type);
            m_newFigure = false;
        }
    }
}
