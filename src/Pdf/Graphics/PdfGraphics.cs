/*
 * Records drawing calls for one page as PDF content-stream operators in a text buffer. Each
 * drawing method goes through Begin. When the transform or clip has changed, Begin closes the
 * previous q…Q group and opens a new one with the clip paths and the cm matrix. The method then
 * writes opacity, colour and stroke state only when they differ from cached values, appends its
 * operators, and writes EMC in End. Save and Restore keep the transform, clip list and opacity on
 * an in-memory stack and write nothing. GetContent prefixes a matrix that flips the y-axis and
 * scales page units to points, so recorded coordinates stay top-left in page units.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using Syncfusion.Pdf.IO;

namespace Syncfusion.Pdf.Graphics
{
    /// <summary>Draws on a page as content-stream operators; coordinates have a top-left origin in the page unit.</summary>
    public class PdfGraphics
    {
        private readonly PdfPage m_page;
        /// <summary>
        /// Holds the drawn operators only; GetContent adds the page flip and unit scale in front of
        /// them.
        /// </summary>
        private readonly StringBuilder m_content = new StringBuilder();
        /// <summary>
        /// Each entry is { matrix, clip list, alpha }; Restore casts by index, so the order must
        /// match Save.
        /// </summary>
        private readonly Stack<object[]> m_saved = new Stack<object[]>();
        private Matrix m_matrix = new Matrix();
        /// <summary>
        /// Each clip pairs its path operators ending in "W n" with the bounding box ClipBounds
        /// uses. Both are already in page coordinates.
        /// </summary>
        private List<KeyValuePair<string, RectangleF>> m_clips = new List<KeyValuePair<string, RectangleF>>();
        private float m_alpha = 1;
        /// <summary>
        /// m_dirty means the transform or clip changed since the last Begin, and it starts true so
        /// the first drawing opens a group. m_open means a q group is open and needs a closing Q.
        /// </summary>
        private bool m_dirty = true, m_open;
        /// <summary>
        /// These cache the last fill colour, stroke colour, stroke state and "fill stroke" opacity
        /// pair written in the current q group. Null means unknown, so the next value is always
        /// written.
        /// </summary>
        private string m_fill, m_stroke, m_strokeState, m_state;
        private PdfTag m_tag;

        internal PdfGraphics(PdfPage page)
        {
            m_page = page;
            // Point makes UnitScale 1 until the caller picks another unit.
            PageUnit = GraphicsUnit.Point;
        }

        public PdfPage Page { get { return m_page; } }
        public GraphicsUnit PageUnit { get; set; }
        /// <summary>The page area, used as the clip bounds when no clip is set.</summary>
        public RectangleF DocIOPageBounds { get; set; }

        /// <summary>The world transform (a copy), applied to all coordinates as in System.Drawing.</summary>
        public Matrix Transform
        {
            // Returns a clone, so changing the returned matrix never bypasses the dirty flag.
            get { return m_matrix.Clone(); }
            // Cloned and marked dirty so the next Begin writes the new cm.
            set { m_matrix = value.Clone(); m_dirty = true; }
        }

        /// <summary>Bounds of the clip region in world coordinates; zero width when nothing can be drawn.</summary>
        public RectangleF ClipBounds
        {
            get
            {
                // With no DocIOPageBounds, the page size converted to page units is used.
                RectangleF bounds = DocIOPageBounds.IsEmpty ? new RectangleF(PointF.Empty, PageSize) : DocIOPageBounds;
                // Intersects bounding boxes, so a non-rectangular clip contributes only its box.
                foreach (KeyValuePair<string, RectangleF> clip in m_clips) bounds = RectangleF.Intersect(bounds, clip.Value);
                // Zero or negative width gives Empty. A zero height or a non-invertible matrix
                // returns the page-space box without mapping it back.
                if (bounds.Width <= 0 || bounds.Height <= 0 || !m_matrix.IsInvertible) return bounds.Width <= 0 ? RectangleF.Empty : bounds;
                Matrix inverse = m_matrix.Clone();
                inverse.Invert();
                // Clips are stored in page coordinates, so the four corners go back through the
                // inverse matrix and their bounding box is taken. Under a 90° rotation, a 100×50
                // box comes back as 50×100.
                return BoundsOf(inverse, new[] { bounds.Location, new PointF(bounds.Right, bounds.Top), new PointF(bounds.Right, bounds.Bottom), new PointF(bounds.Left, bounds.Bottom) });
            }
        }

        private SizeF PageSize
        {
            // The page size in points divided by points per unit. For example, a 612-point width
            // in Inch gives 8.5.
            get { float s = UnitScale; return new SizeF(m_page.Size.Width / s, m_page.Size.Height / s); }
        }

        /// <summary>Points per page unit.</summary>
        internal float UnitScale
        {
            get
            {
                // Pixel and Display use 0.75 points, that is 96 per inch. Millimeter gives 72/25.4
                // ≈ 2.835 points.
                switch (PageUnit)
                {
                    case GraphicsUnit.Pixel:
                    case GraphicsUnit.Display: return 0.75f;
                    case GraphicsUnit.Inch: return 72f;
                    case GraphicsUnit.Document: return 72f / 300;
                    case GraphicsUnit.Millimeter: return 72f / 25.4f;
                    // Point, World and any other unit use a scale of 1.
                    default: return 1f;
                }
            }
        }

        public void TranslateTransform(float dx, float dy)
        {
            // Matrix.Translate and Rotate prepend by default, so the new step acts in the local
            // space of the existing transform, as System.Drawing.Graphics does.
            m_matrix.Translate(dx, dy);
            m_dirty = true;
        }

        public void RotateTransform(float angle)
        {
            m_matrix.Rotate(angle);
            m_dirty = true;
        }

        public void ResetTransform()
        {
            m_matrix.Reset();
            m_dirty = true;
        }

        /// <summary>Clips to a rectangle given in world coordinates; Intersect keeps the current clip, other modes replace it.</summary>
        public void SetClip(RectangleF rect, CombineMode mode)
        {
            PdfPath path = new PdfPath();
            path.AddRectangle(rect);
            // Only Intersect keeps earlier clips. Every other mode clears the list first, so Union
            // and the rest simply replace the clip.
            AddClip(path, mode != CombineMode.Intersect);
        }

        public void SetClip(PdfPath path)
        {
            // A path clip always replaces the current clip.
            AddClip(path, true);
        }

        public void ResetClip()
        {
            // Marked dirty so the next Begin opens a fresh group without W operators.
            m_clips.Clear();
            m_dirty = true;
        }

        /// <summary>Sets the opacity (0..1) of what is drawn next.</summary>
        public void SetTransparency(float alpha)
        {
            // Clamped to 0..1. It takes effect at the next drawing call, multiplied by the pen or
            // brush colour alpha.
            m_alpha = Math.Max(0, Math.Min(1, alpha));
        }

        public void Save()
        {
            // The matrix is cloned and the clip list copied, so later changes to the live state
            // cannot alter the saved one.
            m_saved.Push(new object[] { m_matrix.Clone(), new List<KeyValuePair<string, RectangleF>>(m_clips), m_alpha });
        }

        public void Restore()
        {
            // A Restore with no matching Save is ignored.
            if (m_saved.Count == 0) return;
            object[] state = m_saved.Pop();
            m_matrix = (Matrix)state[0];
            m_clips = (List<KeyValuePair<string, RectangleF>>)state[1];
            m_alpha = (float)state[2];
            m_dirty = true;
        }

        /// <summary>Marks what is drawn next with a structure element or as an artifact.</summary>
        public void SetTag(PdfTag tag)
        {
            m_tag = tag;
        }

        public void ReSetTag()
        {
            m_tag = null;
        }

        /// <summary>Clears the graphics state (transform, clip, opacity, tag); what was drawn stays.</summary>
        public void Clear()
        {
            // Closes the open group so the next Begin starts again from the page flip alone.
            if (m_open) m_content.Append("Q\n");
            m_open = false;
            // Saved states are dropped too, so a later Restore does nothing.
            m_saved.Clear();
            m_matrix.Reset();
            m_clips.Clear();
            m_alpha = 1;
            m_tag = null;
            m_dirty = true;
        }

        public void DrawLine(PdfPen pen, PointF point1, PointF point2)
        {
            DrawLine(pen, point1.X, point1.Y, point2.X, point2.Y);
        }

        /// <summary>Draws a line; a pen with a compound array draws one parallel line per band.</summary>
        public void DrawLine(PdfPen pen, float x1, float y1, float x2, float y2)
        {
            float[] bands = pen.CompoundArray;
            // A zero-length line takes the plain path, which avoids dividing by zero in the normal
            // below.
            double length = Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
            if (bands == null || bands.Length < 2 || length == 0)
            {
                Stroke(pen, pen.Width, Pt(x1, y1) + "m " + Pt(x2, y2) + "l S\n", null);
                return;
            }
            // (nx, ny) is the unit normal to the line, along which the bands are shifted.
            float nx = (float)(-(y2 - y1) / length), ny = (float)((x2 - x1) / length);
            for (int i = 0; i + 1 < bands.Length; i += 2)
            {
                // The band centre's offset from the pen centre, in page units. For width 10 and
                // bands {0, 0.25, 0.75, 1}, the first band has offset -3.75 and width 2.5, the
                // second +3.75 and 2.5. A trailing odd edge is ignored.
                float offset = ((bands[i] + bands[i + 1]) / 2 - 0.5f) * pen.Width, dx = nx * offset, dy = ny * offset;
                Stroke(pen, (bands[i + 1] - bands[i]) * pen.Width, Pt(x1 + dx, y1 + dy) + "m " + Pt(x2 + dx, y2 + dy) + "l S\n", null);
            }
        }

        public void DrawRectangle(PdfPen pen, float x, float y, float width, float height)
        {
            float[] bands = pen.CompoundArray;
            if (bands == null || bands.Length < 2)
            {
                Stroke(pen, pen.Width, Rect(x, y, width, height) + "S\n", null);
                return;
            }
            for (int i = 0; i + 1 < bands.Length; i += 2)
            {
                // For rectangles the offset grows or shrinks the outline. With width 10 and band
                // {0, 0.25}, o = 3.75, so the rectangle is 3.75 larger on each side and stroked
                // 2.5 wide.
                float o = (0.5f - (bands[i] + bands[i + 1]) / 2) * pen.Width;
                Stroke(pen, (bands[i + 1] - bands[i]) * pen.Width, Rect(x - o, y - o, width + 2 * o, height + 2 * o) + "S\n", null);
            }
        }

        public void DrawRectangle(PdfBrush brush, RectangleF rect)
        {
            DrawRectangle(brush, rect.X, rect.Y, rect.Width, rect.Height);
        }

        public void DrawRectangle(PdfBrush brush, float x, float y, float width, float height)
        {
            // Uses the nonzero "f" rule, unlike DrawPath(brush), which uses even-odd.
            Fill(brush, Rect(x, y, width, height) + "f\n", null);
        }

        /// <summary>Fills and outlines a rectangle whose corners are rounded with the given radius.</summary>
        public void DrawRoundedRectangle(RectangleF rect, int radius, PdfPen pen, PdfBrush brush)
        {
            // The radius is clamped to 0..half the shorter side. k = r(1−kappa) is the
            // corner-to-control-point distance for a quarter-circle Bezier; r = 10 gives k ≈ 4.48.
            float r = Math.Max(0, Math.Min(radius, Math.Min(rect.Width, rect.Height) / 2)), k = r * (1 - 0.5522848f);
            float l = rect.Left, t = rect.Top, ri = rect.Right, b = rect.Bottom;
            PdfPath path = new PdfPath();
            // The outline runs top edge, top-right corner, right edge and so on round to the
            // top-left corner, with each Bezier starting where the previous line ended.
            path.AddLine(l + r, t, ri - r, t);
            path.AddBezier(new PointF(ri - r, t), new PointF(ri - k, t), new PointF(ri, t + k), new PointF(ri, t + r));
            path.AddLine(ri, t + r, ri, b - r);
            path.AddBezier(new PointF(ri, b - r), new PointF(ri, b - k), new PointF(ri - k, b), new PointF(ri - r, b));
            path.AddLine(ri - r, b, l + r, b);
            path.AddBezier(new PointF(l + r, b), new PointF(l + k, b), new PointF(l, b - k), new PointF(l, b - r));
            path.AddLine(l, b - r, l, t + r);
            path.AddBezier(new PointF(l, t + r), new PointF(l, t + k), new PointF(l + k, t), new PointF(l + r, t));
            path.CloseFigure();
            // The fill is drawn first so the outline lies on top of it.
            if (brush != null) DrawPath(brush, path);
            if (pen != null) DrawPath(pen, path);
        }

        public void DrawPath(PdfPen pen, PdfPath path)
        {
            // Compound bands are not applied to paths. A tag on the path takes precedence over the
            // one from SetTag.
            if (path.PointCount > 0) Stroke(pen, pen.Width, path.ToOperators() + "S\n", path.PdfTag);
        }

        /// <summary>Fills a path with the even-odd rule, as System.Drawing paths do by default.</summary>
        public void DrawPath(PdfBrush brush, PdfPath path)
        {
            if (path.PointCount > 0) Fill(brush, path.ToOperators() + "f*\n", path.PdfTag);
        }

        public void DrawImage(PdfImage image, RectangleF rect)
        {
            DrawImage(image, rect.X, rect.Y, rect.Width, rect.Height);
        }

        public void DrawImage(PdfImage image, float x, float y, float width, float height)
        {
            if (image == null) return;
            // The size is passed in points. PdfImage encodes only on its first draw, and the page
            // supplies the XObject resource name for that data.
            string name = m_page.ImageName(image.GetData(width * UnitScale, height * UnitScale));
            Begin(image.PdfTag);
            // The current transparency alone sets both opacities, since images carry no colour
            // alpha.
            SetAlpha(m_alpha, m_alpha);
            // cm maps the image's unit square onto the rectangle. The negative height undoes the
            // page flip, with the origin at the rectangle's bottom: rect (10,20,100,50) gives "100
            // 0 0 -50 10 70 cm".
            m_content.Append("q " + PdfWriter.Num(width) + " 0 0 " + PdfWriter.Num(-height) + " " + Pt(x, y + height) + "cm " + name + " Do Q\n");
            End(image.PdfTag);
        }

        public void DrawString(string text, PdfFont font, PdfBrush brush, PointF point)
        {
            // An empty size means neither alignment offset applies, so the text's top-left sits at
            // the point.
            DrawString(text, font, brush, new RectangleF(point, SizeF.Empty), null, true);
        }

        /// <summary>Draws one line of text aligned in the rectangle by the format, its first line's top at the rectangle's top.</summary>
        public void DrawString(string text, PdfFont font, PdfBrush brush, RectangleF rect, PdfStringFormat format, bool directConversion)
        {
            PdfTrueTypeFont ttf = font as PdfTrueTypeFont;
            // Nothing is drawn for empty text, a null brush or a font that isn't PdfTrueTypeFont.
            if (string.IsNullOrEmpty(text) || ttf == null || brush == null) return;
            format = format ?? new PdfStringFormat();
            bool arabic = false, rtl = format.RightToLeft;
            foreach (char c in text)
            {
                // Characters in U+0600–U+06FF trigger shaping. Hebrew through extended Arabic, and
                // the presentation-form range, trigger visual reordering even when the format is
                // left-to-right.
                arabic |= c >= 0x600 && c <= 0x6FF;
                rtl |= c >= 0x590 && c <= 0x8FF || c >= 0xFB1D && c <= 0xFEFF;
            }
            if (arabic) text = ArabicShaper.Shape(text, ttf.File);
            // After this the text is in visual order, so glyphs are written left to right.
            if (rtl) text = Bidi.ToVisual(text, format.RightToLeft);
            float spacing = format.CharacterSpacing, size = ttf.Size, em = ttf.File.UnitsPerEm;
            float width = ttf.MeasureWidth(text, spacing), x = rect.X, y = rect.Y;
            StringAlignment align = format.Alignment;
            // For right-to-left formats Near and Far swap, so Near aligns to the right edge.
            if (format.RightToLeft && align != StringAlignment.Center) align = align == StringAlignment.Near ? StringAlignment.Far : StringAlignment.Near;
            // Applies only when the rectangle has width. Center uses half the spare width, Far all
            // of it: width 100 with text 40 centred adds 30.
            if (rect.Width > 0 && align != StringAlignment.Near) x += (rect.Width - width) / (align == StringAlignment.Center ? 2 : 1);
            // Ascent minus descent from the font file, scaled from font units to the font size.
            float lineHeight = (ttf.File.Ascent - ttf.File.Descent) * size / em;
            if (rect.Height > 0 && format.LineAlignment != StringAlignment.Near)
                y += (rect.Height - lineHeight) / (format.LineAlignment == StringAlignment.Center ? 2 : 1);
            StringBuilder glyphs = new StringBuilder("<");
            // Each drawn code point becomes a 4-hex-digit glyph id, and the document records the
            // glyph with its text. Arabic presentation forms U+FE80–U+FEFC are recorded as
            // ArabicShaper.BaseText of the character.
            foreach (int ch in ttf.DrawnCodePoints(text))
            {
                int glyph = ttf.File.GetGlyph(ch);
                m_page.Document.UseGlyph(ttf.File, glyph, ch >= 0xFE80 && ch <= 0xFEFC ? ArabicShaper.BaseText(ch) : char.ConvertFromUtf32(ch));
                glyphs.Append(glyph.ToString("X4"));
            }
            PdfColor color = brush.FillColor;
            Begin(null);
            // Both opacities come from the brush alpha times the transparency, because simulated
            // bold also strokes.
            SetAlpha(color.A / 255f * m_alpha, color.A / 255f * m_alpha);
            SetColor(ref m_fill, color.ToRgb() + " rg\n");
            StringBuilder sb = new StringBuilder("BT " + m_page.FontName(ttf.File) + " " + PdfWriter.Num(size) + " Tf ");
            if (spacing != 0) sb.Append(PdfWriter.Num(spacing) + " Tc ");
            if (ttf.SimulateBold)
            {
                // Render mode 2 fills and strokes the glyphs with a line width of size/30. Setting
                // w here makes the cached stroke state invalid, so it is cleared.
                SetColor(ref m_stroke, color.ToRgb() + " RG\n");
                sb.Append("2 Tr " + PdfWriter.Num(size / 30) + " w ");
                m_strokeState = null;
            }
            // The -1 in the text matrix undoes the page flip so glyphs stand upright, and 0.21
            // shears for italic. The baseline goes at y plus the scaled ascent, which puts the
            // line's top at y.
            sb.Append("1 0 " + (ttf.SimulateItalic ? "0.21" : "0") + " -1 " + Pt(x, y + ttf.File.Ascent * size / em) + "Tm " + glyphs + "> Tj");
            // Tr and Tc persist in the graphics state after ET, so they are reset before later
            // text.
            if (ttf.SimulateBold) sb.Append(" 0 Tr");
            if (spacing != 0) sb.Append(" 0 Tc");
            m_content.Append(sb.Append(" ET\n"));
            End(null);
        }

        public PdfStringFormat ConvertFormat(StringFormat format)
        {
            return ConvertFormat(format, false);
        }

        /// <summary>A PDF string format with the alignment and direction of a System.Drawing format; right-to-left and Arabic text is always reordered and shaped, so complexScript adds nothing.</summary>
        public PdfStringFormat ConvertFormat(StringFormat format, bool complexScript)
        {
            PdfStringFormat result = new PdfStringFormat();
            if (format != null)
            {
                result.Alignment = format.Alignment;
                result.LineAlignment = format.LineAlignment;
                // Only the DirectionRightToLeft flag is carried over; other format flags are
                // dropped.
                result.RightToLeft = (format.FormatFlags & StringFormatFlags.DirectionRightToLeft) != 0;
            }
            return result;
        }

        /// <summary>A PDF image of a System.Drawing image: metafiles become PdfMetafile, others PdfBitmap.</summary>
        public PdfImage GetImage(Image image, PdfDocument document)
        {
            if (image == null) return null;
            return image is Metafile ? (PdfImage)new PdfMetafile(image) : new PdfBitmap(image);
        }

        /// <summary>A PDF image of encoded image data; JPEG data is kept as it is.</summary>
        public PdfImage GetImage(Stream stream, PdfDocument document)
        {
            if (stream == null) return null;
            MemoryStream data = new MemoryStream();
            // A seekable stream is rewound and read whole; a non-seekable one is read from its
            // current position.
            if (stream.CanSeek) stream.Position = 0;
            stream.CopyTo(data);
            byte[] bytes = data.ToArray();
            // Data starting with the JPEG start-of-image marker followed by another marker is
            // embedded as-is; anything else is decoded by System.Drawing.
            if (bytes.Length > 3 && bytes[0] == 0xFF && bytes[1] == 0xD8 && bytes[2] == 0xFF)
                return new PdfBitmap(bytes);
            return GetImage(Image.FromStream(new MemoryStream(bytes)), document);
        }

        /// <summary>The content stream: the page flip and unit scale, then what was drawn.</summary>
        internal byte[] GetContent()
        {
            float s = UnitScale;
            // "s 0 0 -s 0 H cm" maps (x, y) to (s·x, H − s·y). With Inch on a 792-point page,
            // (1,1) lands at (72,720). A still-open group is closed at the end.
            string text = PdfWriter.Num(s) + " 0 0 " + PdfWriter.Num(-s) + " 0 " + PdfWriter.Num(m_page.Size.Height) + " cm\n" + m_content + (m_open ? "Q\n" : "");
            return Encoding.ASCII.GetBytes(text);
        }

        private void AddClip(PdfPath path, bool replace)
        {
            // PathPoints is a copy, so transforming it leaves the caller's path unchanged.
            PointF[] points = path.PathPoints;
            if (points.Length == 0) return;
            // The clip is fixed in page coordinates now, so later transform changes do not move
            // it.
            m_matrix.TransformPoints(points);
            if (replace) m_clips.Clear();
            // The bounds include Bezier control points, so the box can be larger than the curve
            // itself.
            m_clips.Add(new KeyValuePair<string, RectangleF>(new PdfPath(points, path.PathTypes).ToOperators() + "W n\n", BoundsOf(null, points)));
            m_dirty = true;
        }

        private static RectangleF BoundsOf(Matrix matrix, PointF[] points)
        {
            // The array is transformed in place before its extent is measured.
            if (matrix != null) matrix.TransformPoints(points);
            float l = float.MaxValue, t = float.MaxValue, r = float.MinValue, b = float.MinValue;
            foreach (PointF p in points)
            {
                l = Math.Min(l, p.X); t = Math.Min(t, p.Y); r = Math.Max(r, p.X); b = Math.Max(b, p.Y);
            }
            return RectangleF.FromLTRB(l, t, r, b);
        }

        /// <summary>Starts an operation: re-establishes transform and clip when they changed, and opens its marked content.</summary>
        private void Begin(PdfTag tag)
        {
            // A PDF clip can only be narrowed inside a q group, so any change to the transform or
            // clip closes the group and rebuilds everything from the page-level state.
            if (m_dirty)
            {
                if (m_open) m_content.Append("Q\n");
                m_content.Append("q\n");
                foreach (KeyValuePair<string, RectangleF> clip in m_clips) m_content.Append(clip.Key);
                if (!m_matrix.IsIdentity)
                {
                    float[] e = m_matrix.Elements;
                    // The cm comes after the clips because the clips are already in page
                    // coordinates.
                    m_content.Append(PdfWriter.Num(e[0]) + " " + PdfWriter.Num(e[1]) + " " + PdfWriter.Num(e[2]) + " " + PdfWriter.Num(e[3]) + " " + Pt(e[4], e[5]) + "cm\n");
                }
                m_open = true;
                m_dirty = false;
                // A new group starts from default graphics state, so every cache is cleared to
                // force colours and opacity to be written again.
                m_fill = m_stroke = m_strokeState = m_state = null;
            }
            // The per-call tag wins over the one set by SetTag.
            tag = tag ?? m_tag;
            PdfStructureElement element = tag as PdfStructureElement;
            if (element != null)
                m_content.Append("/" + element.Role + " <</MCID " + m_page.Document.Mark(element, m_page) + ">> BDC\n");
            else if (tag is PdfArtifact)
                m_content.Append(((PdfArtifact)tag).Operator(m_page));
        }

        private void End(PdfTag tag)
        {
            // Resolves the tag as Begin does and writes EMC whenever one is present.
            if ((tag ?? m_tag) != null) m_content.Append("EMC\n");
        }

        private void Stroke(PdfPen pen, float width, string operators, PdfTag tag)
        {
            Begin(tag);
            // -1 leaves fill opacity as it is; only the stroke opacity follows the pen.
            SetAlpha(-1, pen.Color.A / 255f * m_alpha);
            SetColor(ref m_stroke, pen.Color.ToRgb() + " RG\n");
            // Compared as a string, so repeated strokes with the same pen and width add nothing to
            // the stream.
            SetColor(ref m_strokeState, pen.StrokeState(width) + "\n");
            m_content.Append(operators);
            End(tag);
        }

        private void Fill(PdfBrush brush, string operators, PdfTag tag)
        {
            PdfColor color = brush.FillColor;
            Begin(tag);
            SetAlpha(color.A / 255f * m_alpha, -1);
            SetColor(ref m_fill, color.ToRgb() + " rg\n");
            m_content.Append(operators);
            End(tag);
        }

        private void SetColor(ref string current, string value)
        {
            if (current == value) return;
            m_content.Append(value);
            current = value;
        }

        /// <summary>Sets fill and stroke opacity through an ExtGState (a negative value keeps the current one).</summary>
        private void SetAlpha(float fill, float stroke)
        {
            // m_state holds "fill stroke", and null stands for "1 1". From "1 1", SetAlpha(-1,
            // 0.5) gives "1 0.5" and writes a gs; an identical second call writes nothing.
            string[] current = (m_state ?? "1 1").Split(' ');
            string state = (fill < 0 ? current[0] : PdfWriter.Num(fill)) + " " + (stroke < 0 ? current[1] : PdfWriter.Num(stroke));
            if (state == (m_state ?? "1 1")) return;
            // The page supplies the ExtGState resource name for this opacity pair.
            m_content.Append(m_page.StateName(state) + " gs\n");
            m_state = state;
        }

        private static string Rect(float x, float y, float width, float height)
        {
            // Writes the PDF "x y w h re" operator for the rectangle.
            return Pt(x, y) + PdfWriter.Num(width) + " " + PdfWriter.Num(height) + " re ";
        }

        private static string Pt(float x, float y)
        {
            return PdfWriter.Num(x) + " " + PdfWriter.Num(y) + " ";
        }
    }
}
