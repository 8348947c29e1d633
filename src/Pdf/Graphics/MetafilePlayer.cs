/*
 * Replays the records of an EMF or a placeable WMF byte array onto a System.Drawing Graphics,
 * fitting the picture's frame or bounding box into a destination rectangle. Play checks the header
 * and hands off to the EMF or WMF loop. Each loop walks size-prefixed records and either updates a
 * device-context state (pen, brush, font, map mode, origins, extents, world transform) or calls
 * shared drawing helpers. Update rebuilds the surface transform whenever that mapping changes, so
 * the helpers work in logical units, while Text and the minimum stroke width convert back to
 * surface pixels. Save and Restore keep copies of the state on a stack together with Graphics
 * states, and an open path collects shapes until a fill or stroke record draws it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Text;

namespace Syncfusion.Pdf.Graphics
{
    /// <summary>Plays the GDI records of an EMF or placeable WMF (shapes, text, bitmaps) onto a System.Drawing surface; libgdiplus draws no metafile text.</summary>
    internal class MetafilePlayer
    {
        /// <summary>
        /// Select treats Kind 1 as a pen, 2 as a brush and 3 as a font; Kind 0 is an empty
        /// placeholder that only occupies a WMF object slot, and the other fields matter only for
        /// the kinds that set them.
        /// </summary>
        private class GdiObject
        {
            internal int Kind, Style;
            internal Color Color;
            internal float Width, Height;
            internal FontStyle FontStyle;
            internal string Face;
        }

        /// <summary>
        /// Drawing state that Save copies and Restore swaps back in; it starts with a black pen, a
        /// white brush, no font, map mode 1 and an identity world and window/viewport mapping.
        /// </summary>
        private class DcState
        {
            internal GdiObject Pen = new GdiObject { Kind = 1, Color = Color.Black }, Brush = new GdiObject { Kind = 2, Color = Color.White }, Font;
            internal Color TextColor = Color.Black;
            internal int TextAlign, MapMode = 1;
            internal bool Winding;
            internal PointF WindowOrg, ViewportOrg, WindowExt = new PointF(1, 1), ViewportExt = new PointF(1, 1), Current;
            internal Matrix World = new Matrix();
            /// <summary>
            /// Graphics state captured by Save alongside this copy, so that Restore also brings
            /// back the clip.
            /// </summary>
            internal GraphicsState Saved;

            internal DcState Clone()
            {
                // MemberwiseClone shares the pen, brush and font objects, which are never changed
                // after creation; World is cloned because the modify-transform record multiplies
                // it in place and would otherwise alter the saved copy too.
                DcState copy = (DcState)MemberwiseClone();
                copy.World = World.Clone();
                return copy;
            }
        }

        private System.Drawing.Graphics m_g;
        private byte[] m_data;
        private Matrix m_base;
        /// <summary>
        /// Reference pixels per millimetre for the fixed map modes; EMF playback replaces it from
        /// the header, and WMF playback keeps this default.
        /// </summary>
        private float m_pxPerMm = 3.78f;
        private DcState m_dc = new DcState();
        private readonly Stack<DcState> m_saved = new Stack<DcState>();
        /// <summary>
        /// Object table keyed by index; EMF records give the index themselves, while WMF records
        /// take the lowest free slot through AddObject.
        /// </summary>
        private readonly Dictionary<int, GdiObject> m_objects = new Dictionary<int, GdiObject>();
        /// <summary>
        /// m_path is the path being built between the begin-path and end-path records; m_donePath
        /// holds the finished path until a fill or stroke record draws it and clears it.
        /// </summary>
        private GraphicsPath m_path, m_donePath;

        /// <summary>Draws the metafile into the destination; false when the data is neither an EMF nor a placeable WMF.</summary>
        internal static bool Play(byte[] data, System.Drawing.Graphics g, RectangleF dest)
        {
            MetafilePlayer player = new MetafilePlayer { m_g = g, m_data = data };
            // An EMF needs at least its 88-byte header, a first record type of 1 and the expected
            // value at offset 40; otherwise the data must start with the placeable WMF key.
            bool emf = data.Length >= 88 && player.I(0) == 1 && player.I(40) == 0x464D4520;
            if (!emf && (data.Length < 40 || (uint)player.I(0) != 0x9AC6CDD7))
                return false;
            try
            {
                if (emf)
                    player.PlayEmf(dest);
                else
                    player.PlayWmf(dest);
            }
            catch (ArgumentException) { }
            catch (IndexOutOfRangeException) { }
            // A record that reads past the data, or that GDI+ rejects, ends playback early without
            // an error; whatever was drawn before it stays on the surface.
            return true;
        }

        /// <summary>
        /// Readers at absolute byte offsets into m_data; an offset past the end throws, and Play
        /// catches that.
        /// </summary>
        private int I(int at) => BitConverter.ToInt32(m_data, at);
        private int S(int at) => BitConverter.ToInt16(m_data, at);
        private PointF Pt(int at) => new PointF(I(at), I(at + 4));
        /// <summary>
        /// WMF records store a point's y before its x, so the two 16-bit values are swapped here.
        /// </summary>
        private PointF Wpt(int at) => new PointF(S(at + 2), S(at));
        /// <summary>
        /// Reads the red, green and blue bytes in that order; the fourth byte is ignored and alpha
        /// is always 255.
        /// </summary>
        private Color Rgb(int at) => Color.FromArgb(m_data[at], m_data[at + 1], m_data[at + 2]);

        private void SetBase(RectangleF source, RectangleF dest)
        {
            // With a zero-sized source m_base stays null, and Update then leaves the surface
            // transform untouched for the whole playback.
            if (source.Width == 0 || source.Height == 0)
                return;
            float sx = dest.Width / source.Width, sy = dest.Height / source.Height;
            // Maps the source rectangle onto dest: source (0,0,100,50) onto dest (10,20,200,100)
            // gives sx = sy = 2 and an offset of (10,20), so the source corner (100,50) lands on
            // (210,120).
            m_base = new Matrix(sx, 0, 0, sy, dest.X - source.X * sx, dest.Y - source.Y * sy);
            Update();
        }

        #region Records

        private void PlayEmf(RectangleF dest)
        {
            // Reference device pixels divided by the device size in millimetres gives pixels per
            // millimetre, for example 1024 px over 320 mm is 3.2. The frame at offset 24 is then
            // divided by 100 and scaled by that figure, so a right edge of 21000 becomes 672 px.
            float pxX = (float)I(72) / I(80), pxY = (float)I(76) / I(84);
            m_pxPerMm = pxX;
            SetBase(RectangleF.FromLTRB(I(24) * pxX / 100, I(28) * pxY / 100, I(32) * pxX / 100, I(36) * pxY / 100), dest);
            // Each record begins with its type and its byte size; the loop stops at a size below 8
            // or one that runs past the data, so a truncated file ends quietly.
            for (int p = 0, size; p + 8 <= m_data.Length && (size = I(p + 4)) >= 8 && p + size <= m_data.Length; p += size)
            {
                int type = I(p);
                switch (type)
                {
                    case 9: m_dc.WindowExt = Pt(p + 8); Update(); break;
                    case 10: m_dc.WindowOrg = Pt(p + 8); Update(); break;
                    case 11: m_dc.ViewportExt = Pt(p + 8); Update(); break;
                    case 12: m_dc.ViewportOrg = Pt(p + 8); Update(); break;
                    // Type 14 stops playback even if bytes remain.
                    case 14: return;
                    case 17: m_dc.MapMode = I(p + 8); Update(); break;
                    // Only the value 2 selects winding fill; any other value gives alternate fill
                    // to paths created afterwards.
                    case 19: m_dc.Winding = I(p + 8) == 2; break;
                    case 22: m_dc.TextAlign = I(p + 8); break;
                    case 24: m_dc.TextColor = Rgb(p + 8); break;
                    case 27: MoveTo(Pt(p + 8)); break;
                    case 30: Clip(RectangleF.FromLTRB(I(p + 8), I(p + 12), I(p + 16), I(p + 20))); break;
                    case 33: Save(); break;
                    case 34: Restore(I(p + 8)); break;
                    // Replaces the world transform outright with the six floats read by Xform.
                    case 35: m_dc.World = Xform(p + 8); Update(); break;
                    case 36:
                        // Mode 1 resets to identity and 4 replaces the world transform; 2 prepends
                        // the record's matrix and any other value appends it.
                        int mode = I(p + 32);
                        if (mode == 1) m_dc.World = new Matrix();
                        else if (mode == 4) m_dc.World = Xform(p + 8);
                        else m_dc.World.Multiply(Xform(p + 8), mode == 2 ? MatrixOrder.Prepend : MatrixOrder.Append);
                        Update();
                        break;
                    case 37: Select(I(p + 8)); break;
                    // The two pen record layouts keep style, width and colour at different
                    // offsets; both overwrite any object already stored at that index.
                    case 38: m_objects[I(p + 8)] = new GdiObject { Kind = 1, Style = I(p + 12), Width = I(p + 16), Color = Rgb(p + 24) }; break;
                    case 95: m_objects[I(p + 8)] = new GdiObject { Kind = 1, Style = I(p + 28), Width = I(p + 32), Color = Rgb(p + 40) }; break;
                    case 39: m_objects[I(p + 8)] = new GdiObject { Kind = 2, Style = I(p + 12), Color = Rgb(p + 16) }; break;
                    case 40: m_objects.Remove(I(p + 8)); break;
                    case 42: case 43: case 44:
                        // Types 42, 43 and 44 become ellipse, rectangle and rounded rectangle;
                        // only 44 carries a corner size after the bounds.
                        Box(type == 42 ? 0 : type == 43 ? 1 : 2, RectangleF.FromLTRB(I(p + 8), I(p + 12), I(p + 16), I(p + 20)), type == 44 ? Pt(p + 24) : PointF.Empty);
                        break;
                    case 54: LineTo(Pt(p + 8)); break;
                    case 59: m_path = new GraphicsPath(m_dc.Winding ? FillMode.Winding : FillMode.Alternate); break;
                    // Ending the path stops collection, so later shapes draw directly again until
                    // the next begin-path record.
                    case 60: m_donePath = m_path; m_path = null; break;
                    case 61: m_path?.CloseFigure(); break;
                    case 62: case 63: case 64:
                        // Type 62 fills only, 63 fills and strokes, and 64 strokes only; without a
                        // finished path nothing is drawn, and the path is discarded either way.
                        if (m_donePath != null)
                            Draw(m_donePath, type != 64, type != 62);
                        m_donePath = null;
                        break;
                    case 75:
                        int bytes = I(p + 8), combine = I(p + 12);
                        // A zero-size region with mode 5 clears the clip, and a region with data
                        // either intersects it (1) or replaces it (5); other modes are ignored.
                        if (bytes == 0 && combine == 5)
                            m_g.ResetClip();
                        else if (bytes >= 32 && (combine == 1 || combine == 5))
                        {
                            GraphicsPath region = new GraphicsPath();
                            // Rectangles start 48 bytes into the record, 16 bytes each; the count
                            // at offset 24 is followed only while each rectangle still fits inside
                            // the record.
                            for (int i = 0, n = I(p + 24); i < n && p + 64 + i * 16 <= p + size; i++)
                                region.AddRectangle(RectangleF.FromLTRB(I(p + 48 + i * 16), I(p + 52 + i * 16), I(p + 56 + i * 16), I(p + 60 + i * 16)));
                            Matrix current = m_g.Transform;
                            // Region rectangles go through the frame-to-destination mapping alone,
                            // without the world or window mapping, and the logical transform is
                            // put back afterwards.
                            m_g.Transform = m_base;
                            m_g.SetClip(region, combine == 1 ? CombineMode.Intersect : CombineMode.Replace);
                            m_g.Transform = current;
                        }
                        break;
                    case 76: case 77:
                        // The header and bits offsets are relative to the record start, so p is
                        // added to each.
                        Dib(p + I(p + 84), I(p + 88), p + I(p + 92), I(p + 96), new RectangleF(I(p + 24), I(p + 28), I(p + 32), I(p + 36)));
                        break;
                    case 81:
                        Dib(p + I(p + 48), I(p + 52), p + I(p + 56), I(p + 60), new RectangleF(I(p + 24), I(p + 28), I(p + 72), I(p + 76)));
                        break;
                    case 82:
                        // A weight of 600 or more counts as bold; italic, underline and strike-out
                        // are single bytes, and the face is up to 32 UTF-16 characters cut at the
                        // first NUL.
                        m_objects[I(p + 8)] = new GdiObject { Kind = 3, Height = I(p + 12), FontStyle = (I(p + 28) >= 600 ? FontStyle.Bold : 0) | (m_data[p + 32] != 0 ? FontStyle.Italic : 0)
                            | (m_data[p + 33] != 0 ? FontStyle.Underline : 0) | (m_data[p + 34] != 0 ? FontStyle.Strikeout : 0), Face = Encoding.Unicode.GetString(m_data, p + 40, 64).Split('\0')[0] };
                        break;
                    case 83: case 84:
                        // The string offset at 48 and the advance array offset at 72 are relative
                        // to the record; an advance offset of zero or less means there are no
                        // per-character advances.
                        int count = I(p + 44), dx = I(p + 72);
                        // Type 84 text is UTF-16 with two bytes per character, while 83 takes one
                        // byte per character through Ansi.
                        string text = type == 84 ? Encoding.Unicode.GetString(m_data, p + I(p + 48), count * 2) : Ansi(p + I(p + 48), count);
                        Text(Pt(p + 36), text, dx > 0 ? Enumerable.Range(0, count).Select(i => (float)I(p + dx + i * 4)).ToArray() : null);
                        break;
                    default:
                        // Types 2 to 8 use 32-bit points, and 85 to 91 are the same shapes with
                        // 16-bit points; subtracting 83 maps them across, so 86 becomes kind 3, a
                        // polygon.
                        if ((type >= 2 && type <= 8) || (type >= 85 && type <= 91))
                        {
                            bool small = type >= 85;
                            // p + 24 skips the type, size and bounds fields to reach the point
                            // count.
                            Poly(small ? type - 83 : type, p + 24, small);
                        }
                        break;
                }
            }
        }

        private void PlayWmf(RectangleF dest)
        {
            // The placeable header's bounding box serves as both window and viewport under map
            // mode 8, so logical units map one to one before SetBase fits the box to dest.
            RectangleF box = RectangleF.FromLTRB(S(6), S(8), S(10), S(12));
            m_dc.MapMode = 8;
            m_dc.WindowOrg = m_dc.ViewportOrg = box.Location;
            m_dc.WindowExt = m_dc.ViewportExt = new PointF(box.Width, box.Height);
            SetBase(box, dest);
            // Records begin after the 22-byte placeable header and the standard header, whose size
            // in 16-bit words is read at byte 24. Each record's size is also in words, so it is
            // doubled, and a size below 6 bytes or one past the data stops the loop.
            for (int p = 22 + BitConverter.ToUInt16(m_data, 24) * 2, size; p + 6 <= m_data.Length && (size = I(p) * 2) >= 6 && p + size <= m_data.Length; p += size)
            {
                // function is the record's 16-bit function, and a is where its parameters start.
                int function = BitConverter.ToUInt16(m_data, p + 4), a = p + 6;
                switch (function)
                {
                    // Function 0 ends playback.
                    case 0: return;
                    case 0x020B: m_dc.WindowOrg = Wpt(a); Update(); break;
                    case 0x020C: m_dc.WindowExt = Wpt(a); Update(); break;
                    case 0x0106: m_dc.Winding = S(a) == 2; break;
                    case 0x012E: m_dc.TextAlign = S(a); break;
                    case 0x0209: m_dc.TextColor = Rgb(a); break;
                    case 0x0214: MoveTo(Wpt(a)); break;
                    case 0x0213: LineTo(Wpt(a)); break;
                    // The rectangle parameters are stored in reverse order, so the last one read
                    // is the left edge.
                    case 0x0416: Clip(RectangleF.FromLTRB(S(a + 6), S(a + 4), S(a + 2), S(a))); break;
                    case 0x001E: Save(); break;
                    case 0x0127: Restore(S(a)); break;
                    case 0x012D: Select(S(a)); break;
                    case 0x01F0: m_objects.Remove(S(a)); break;
                    case 0x041B: case 0x0418: case 0x061C:
                        // Only 0x061C has a corner size in front of its rectangle, so its
                        // rectangle starts 4 bytes later; Box ignores the corner value read at a
                        // for the other two kinds.
                        int at = function == 0x061C ? a + 4 : a;
                        Box(function == 0x0418 ? 0 : function == 0x041B ? 1 : 2, RectangleF.FromLTRB(S(at + 6), S(at + 4), S(at + 2), S(at)), new PointF(S(a + 2), S(a)));
                        break;
                    case 0x0324: case 0x0325: case 0x0538:
                        // For 0x0538 the polygon count comes first, then one point count per
                        // polygon, then all the points; the single-shape records hold one count
                        // followed by its points.
                        int polys = function == 0x0538 ? S(a) : 1, point = function == 0x0538 ? a + 2 + polys * 2 : a + 2;
                        GraphicsPath path = new GraphicsPath(m_dc.Winding ? FillMode.Winding : FillMode.Alternate);
                        for (int i = 0; i < polys; i++)
                        {
                            int n = S(function == 0x0538 ? a + 2 + i * 2 : a);
                            PointF[] points = Enumerable.Range(0, n).Select(k => new PointF(S(point + k * 4), S(point + k * 4 + 2))).ToArray();
                            point += n * 4;
                            path.StartFigure();
                            // Polylines stay open and are only stroked; polygons need at least
                            // three points and are filled and stroked.
                            if (function == 0x0325)
                                path.AddLines(points);
                            else if (n > 2)
                                path.AddPolygon(points);
                        }
                        Draw(path, function != 0x0325, true);
                        break;
                    // WMF objects get the lowest free slot, which is the numbering later select
                    // and delete records use.
                    case 0x02FA: AddObject(new GdiObject { Kind = 1, Style = S(a), Width = S(a + 2), Color = Rgb(a + 6) }); break;
                    case 0x02FC: AddObject(new GdiObject { Kind = 2, Style = S(a), Color = Rgb(a + 2) }); break;
                    case 0x02FB:
                        AddObject(new GdiObject { Kind = 3, Height = S(a), FontStyle = (S(a + 8) >= 600 ? FontStyle.Bold : 0) | (m_data[a + 10] != 0 ? FontStyle.Italic : 0)
                            | (m_data[a + 11] != 0 ? FontStyle.Underline : 0) | (m_data[a + 12] != 0 ? FontStyle.Strikeout : 0), Face = Ansi(a + 18, Math.Max(0, Math.Min(32, p + size - a - 18))).Split('\0')[0] });
                        break;
                    // These records create objects this player does not draw with; a placeholder
                    // still takes a slot so later indices stay aligned, and selecting it changes
                    // nothing.
                    case 0x00F7: case 0x01F9: case 0x0142: case 0x06FF: AddObject(new GdiObject()); break;
                    case 0x0521:
                        // The string is padded to an even length, so the position follows at a + 2
                        // + length rounded up to even; a length of 5 puts it at a + 8.
                        int length = S(a), end = a + 2 + (length + 1) / 2 * 2;
                        Text(Wpt(end), Ansi(a + 2, length), null);
                        break;
                    case 0x0A32:
                        // When option bits in mask 6 are set, an 8-byte rectangle comes before the
                        // string. The advance array follows the even-padded string and is used
                        // only when it fits in the record completely.
                        int chars = S(a + 4), start = a + 8 + ((S(a + 6) & 6) != 0 ? 8 : 0), dx = start + (chars + 1) / 2 * 2;
                        Text(Wpt(a), Ansi(start, chars), dx + chars * 2 <= p + size ? Enumerable.Range(0, chars).Select(i => (float)S(dx + i * 2)).ToArray() : null);
                        break;
                    case 0x0F43: case 0x0B41: case 0x0940:
                        // A record whose word size equals the function's high byte plus three
                        // holds only its fixed parameters and no bitmap, so there is nothing to
                        // draw.
                        if (function != 0x0F43 && size / 2 == (function >> 8) + 3)
                            break;
                        // The bitmap header sits at a different offset in each of the three
                        // records; its size, bit count and used-colour count are read from it.
                        int dib = function == 0x0F43 ? a + 22 : function == 0x0B41 ? a + 20 : a + 16, header = I(dib), bits = BitConverter.ToUInt16(m_data, dib + 14), colors = I(dib + 32);
                        // Pixel data follows the header and the palette. The palette has 4 bytes
                        // per used colour, or 2^bits entries when no count is given and bits is 8
                        // or less, and 12 mask bytes are added when compression is 3. A 40-byte
                        // 8-bit header with no count therefore puts the bits 1064 bytes in.
                        int image = dib + header + (colors > 0 ? colors : bits <= 8 ? 1 << bits : 0) * 4 + (I(dib + 16) == 3 ? 12 : 0);
                        int d = function == 0x0F43 ? a + 14 : function == 0x0B41 ? a + 12 : a + 8;
                        // The destination fields are stored as height, width, y, x, hence the
                        // reversed reads; the bits size is whatever remains of the record.
                        Dib(dib, image - dib, image, p + size - image, new RectangleF(S(d + 6), S(d + 4), S(d + 2), S(d)));
                        break;
                }
            }
        }

        /// <summary>
        /// Reads six consecutive floats as m11, m12, m21, m22, dx and dy.
        /// </summary>
        private Matrix Xform(int at)
        {
            float[] v = Enumerable.Range(0, 6).Select(i => BitConverter.ToSingle(m_data, at + i * 4)).ToArray();
            return new Matrix(v[0], v[1], v[2], v[3], v[4], v[5]);
        }

        /// <summary>
        /// Widens each byte straight to a char, so bytes above 127 become the matching Latin-1
        /// characters.
        /// </summary>
        private string Ansi(int at, int count) => new string(Enumerable.Range(0, count).Select(i => (char)m_data[at + i]).ToArray());

        #endregion

        #region Device context

        /// <summary>
        /// A linear scan for the smallest unused index, so deleted slots are reused first.
        /// </summary>
        private void AddObject(GdiObject item)
        {
            int slot = 0;
            while (m_objects.ContainsKey(slot))
                slot++;
            m_objects[slot] = item;
        }

        private void Select(int index)
        {
            GdiObject item;
            // A negative index with at most 8 in its low 31 bits is a stock object; 0x80000002,
            // for example, gives stock 2, a gray brush of 128.
            if (index < 0 && (index & 0x7FFFFFFF) <= 8)
            {
                // Stocks 0 to 4 are brushes running from white to black, and 5 is a brush with
                // style 1, which Draw never fills. Stock 6 is a white pen, 7 a black pen, and 8 a
                // pen with style 5, which Draw never strokes.
                int stock = index & 0xF, gray = new[] { 255, 192, 128, 64, 0 }[Math.Min(stock, 4)];
                item = stock <= 5 ? new GdiObject { Kind = 2, Style = stock == 5 ? 1 : 0, Color = Color.FromArgb(gray, gray, gray) }
                    : new GdiObject { Kind = 1, Style = stock == 8 ? 5 : 0, Color = stock == 6 ? Color.White : Color.Black };
            }
            else if (!m_objects.TryGetValue(index, out item))
                return;
            // A Kind 0 placeholder matches none of these branches, so selecting it does nothing.
            if (item.Kind == 1) m_dc.Pen = item;
            else if (item.Kind == 2) m_dc.Brush = item;
            else if (item.Kind == 3) m_dc.Font = item;
        }

        private void Save()
        {
            DcState copy = m_dc.Clone();
            // The Graphics state is saved too, so Restore also brings back any clip set since.
            copy.Saved = m_g.Save();
            m_saved.Push(copy);
        }

        private void Restore(int relative)
        {
            // A negative argument pops that many saved states, and any other value pops one;
            // popping stops when the stack is empty, and the last popped state becomes current.
            for (int i = relative < 0 ? -relative : 1; i > 0 && m_saved.Count > 0; i--)
                m_dc = m_saved.Pop();
            // m_dc.Saved was captured together with the popped state; Update then rebuilds the
            // transform from the restored mapping.
            if (m_dc.Saved != null)
                m_g.Restore(m_dc.Saved);
            Update();
        }

        /// <summary>
        /// Clip rectangles are in logical units and pass through the current surface transform.
        /// </summary>
        private void Clip(RectangleF rectangle) => m_g.IntersectClip(rectangle);

        /// <summary>Sets the surface transform: world transform, window to viewport mapping, then the picture frame onto the destination.</summary>
        private void Update()
        {
            if (m_base == null)
                return;
            // The order matters: the world transform first, then the window origin removed, the
            // window-to-viewport scale, the viewport origin added, and finally the
            // frame-to-destination base.
            Matrix m = m_dc.World.Clone();
            float sx = 1, sy = 1;
            // Mode 8 scales each axis by viewport extent over window extent; mode 7 uses the
            // smaller magnitude on both axes and keeps each sign, so sx 2 and sy -3 become 2 and
            // -2. A zero window extent leaves that axis at 1, and modes outside 2 to 8 scale by 1.
            if (m_dc.MapMode == 7 || m_dc.MapMode == 8)
            {
                sx = m_dc.WindowExt.X != 0 ? m_dc.ViewportExt.X / m_dc.WindowExt.X : 1;
                sy = m_dc.WindowExt.Y != 0 ? m_dc.ViewportExt.Y / m_dc.WindowExt.Y : 1;
                if (m_dc.MapMode == 7)
                {
                    float s = Math.Min(Math.Abs(sx), Math.Abs(sy));
                    sx = Math.Sign(sx) * s;
                    sy = Math.Sign(sy) * s;
                }
            }
            else if (m_dc.MapMode >= 2 && m_dc.MapMode <= 6)
            {
                // Fixed modes 2 to 6 divide pixels per millimetre by logical units per millimetre
                // and flip y; mode 2 at 3.78 px/mm gives sx 0.378 and sy -0.378.
                sx = m_pxPerMm / new[] { 10f, 100, 100 / 25.4f, 1000 / 25.4f, 1440 / 25.4f }[m_dc.MapMode - 2];
                sy = -sx;
            }
            m.Translate(-m_dc.WindowOrg.X, -m_dc.WindowOrg.Y, MatrixOrder.Append);
            m.Scale(sx, sy, MatrixOrder.Append);
            m.Translate(m_dc.ViewportOrg.X, m_dc.ViewportOrg.Y, MatrixOrder.Append);
            m.Multiply(m_base, MatrixOrder.Append);
            m_g.Transform = m;
        }

        /// <summary>Surface pixels per logical unit along a direction.</summary>
        private float Scale(float x, float y)
        {
            // Transforms a vector, which ignores translation, and returns its length; with a
            // transform that doubles x, Scale(1, 0) is 2.
            PointF[] v = { new PointF(x, y) };
            m_g.Transform.TransformVectors(v);
            return (float)Math.Sqrt(v[0].X * v[0].X + v[0].Y * v[0].Y);
        }

        #endregion

        #region Drawing

        private void MoveTo(PointF point)
        {
            m_dc.Current = point;
            // Inside an open path, a move starts a new figure so the next segment is not joined to
            // the previous one.
            m_path?.StartFigure();
        }

        private void LineTo(PointF point)
        {
            GraphicsPath path = new GraphicsPath();
            path.AddLine(m_dc.Current, point);
            m_dc.Current = point;
            // connect is true so that successive lines inside an open path join into one figure.
            Draw(path, false, true, true);
        }

        /// <summary>Ellipse (0), rectangle (1) or rounded rectangle (2).</summary>
        private void Box(int kind, RectangleF bounds, PointF corner)
        {
            GraphicsPath path = new GraphicsPath();
            // The corner size is clamped to the bounds, and a zero corner falls back to a plain
            // rectangle.
            float w = Math.Min(Math.Abs(corner.X), bounds.Width), h = Math.Min(Math.Abs(corner.Y), bounds.Height);
            if (kind == 0)
                path.AddEllipse(bounds);
            else if (kind == 1 || w <= 0 || h <= 0)
                path.AddRectangle(bounds);
            else
            {
                // Four quarter arcs, clockwise from the top-left, with the path's implicit lines
                // joining them.
                path.AddArc(bounds.X, bounds.Y, w, h, 180, 90);
                path.AddArc(bounds.Right - w, bounds.Y, w, h, 270, 90);
                path.AddArc(bounds.Right - w, bounds.Bottom - h, w, h, 0, 90);
                path.AddArc(bounds.X, bounds.Bottom - h, w, h, 90, 90);
                path.CloseFigure();
            }
            Draw(path, true, true);
        }

        /// <summary>EMF polygons and lines: 2 bezier, 3 polygon, 4 polyline, 5 bezier-to, 6 polyline-to, 7 poly-polyline, 8 poly-polygon.</summary>
        private void Poly(int kind, int at, bool small)
        {
            // Poly-shapes (kinds 7 and 8) hold a polygon count, a total point count and one count
            // per polygon before the points; single shapes hold one count and then the points.
            // step is 4 bytes for 16-bit points and 8 bytes for 32-bit points.
            int polys = kind >= 7 ? I(at) : 1, point = kind >= 7 ? at + 8 + polys * 4 : at + 4, step = small ? 4 : 8;
            GraphicsPath path = new GraphicsPath(m_dc.Winding ? FillMode.Winding : FillMode.Alternate);
            for (int i = 0; i < polys; i++)
            {
                int n = I(kind >= 7 ? at + 8 + i * 4 : at);
                List<PointF> points = Enumerable.Range(0, n).Select(k => small ? new PointF(S(point + k * 4), S(point + k * 4 + 2)) : Pt(point + k * 8)).ToList();
                point += n * step;
                if (kind == 5 || kind == 6)
                    points.Insert(0, m_dc.Current);
                if (points.Count == 0)
                    continue;
                // Inside an open path, lines and beziers continue the current figure; polygons
                // always start a new one.
                if (m_path == null || kind == 3 || kind == 8)
                    path.StartFigure();
                if (kind == 2 || kind == 5)
                {
                    if (points.Count >= 4)
                        path.AddBeziers(points.Take((points.Count - 1) / 3 * 3 + 1).ToArray());
                }
                else if ((kind == 3 || kind == 8) && points.Count > 2)
                    path.AddPolygon(points.ToArray());
                else if (points.Count > 1)
                    path.AddLines(points.ToArray());
                if (kind == 5 || kind == 6)
                    m_dc.Current = points[points.Count - 1];
            }
            // Only polygons are filled, and only the -to kinds connect to an open path's current
            // figure.
            Draw(path, kind == 3 || kind == 8, true, kind == 5 || kind == 6);
        }

        /// <summary>Fills with the brush and strokes with the pen, or adds to the open path.</summary>
        private void Draw(GraphicsPath path, bool fill, bool stroke, bool connect = false)
        {
            // While a path is open, shapes are collected instead of drawn, so their fill and
            // stroke flags have no effect; the later fill or stroke record decides.
            if (m_path != null)
            {
                m_path.AddPath(path, connect);
                return;
            }
            // Brush style 1 means no fill, and pen style 5 in the low four bits means no stroke.
            if (fill && m_dc.Brush.Style != 1)
                using (Brush brush = new SolidBrush(m_dc.Brush.Color))
                    m_g.FillPath(brush, path);
            if (stroke && (m_dc.Pen.Style & 0xF) != 5)
                using (Pen pen = new Pen(m_dc.Pen.Color, Math.Max(m_dc.Pen.Width, 1 / Math.Max(0.0001f, Scale(1, 0)))))
                {
                    int dash = m_dc.Pen.Style & 0xF;
                    // Style values 1 to 4 line up with DashStyle Dash, Dot, DashDot and
                    // DashDotDot; other values stay solid.
                    if (dash >= 1 && dash <= 4)
                        pen.DashStyle = (DashStyle)dash;
                    m_g.DrawPath(pen, path);
                }
        }

        /// <summary>Draws text at a reference point with the text alignment, in the selected font and text colour; advances place each character.</summary>
        private void Text(PointF reference, string text, float[] advances)
        {
            if (text.Length == 0)
                return;
            // With no font selected, 12-unit Arial is used; an unknown face falls back to the
            // generic sans-serif family, and an unavailable style falls back to regular.
            GdiObject f = m_dc.Font ?? new GdiObject { Height = 12, Face = "Arial" };
            FontFamily family;
            try { family = new FontFamily(f.Face); }
            catch (ArgumentException) { family = FontFamily.GenericSansSerif; }
            FontStyle style = family.IsStyleAvailable(f.FontStyle) ? f.FontStyle : FontStyle.Regular;
            float em = family.GetEmHeight(style), ascent = family.GetCellAscent(style), descent = family.GetCellDescent(style);
            // A negative height is the em size itself, and a positive one is a cell height
            // converted to em: 20 with em 2048, ascent 1854 and descent 434 gives about 17.9. Zero
            // means 12.
            float height = f.Height == 0 ? 12 : f.Height < 0 ? -f.Height : f.Height * em / (ascent + descent), scaleX = Scale(1, 0);
            // The height is converted to surface pixels along y because the text is drawn after
            // the transform is reset.
            float size = height * Scale(0, 1);
            // Text smaller than half a pixel is skipped.
            if (size < 0.5f)
                return;
            PointF[] origin = { reference };
            // Only the reference point is transformed; glyphs are drawn upright in surface pixels,
            // and the saved state is restored afterwards.
            m_g.Transform.TransformPoints(origin);
            GraphicsState state = m_g.Save();
            m_g.ResetTransform();
            using (Font font = new Font(family, size, style, GraphicsUnit.Pixel))
            using (Brush brush = new SolidBrush(m_dc.TextColor))
            {
                StringFormat format = StringFormat.GenericTypographic;
                float width = advances != null ? advances.Sum() * scaleX : m_g.MeasureString(text, font, PointF.Empty, format).Width;
                int align = m_dc.TextAlign;
                // When both bits of 6 are set, the text is centred on the point, and bit 2 alone
                // puts the point at the right edge. When both bits of 24 are set, the point is on
                // the baseline, 8 alone puts it at the bottom, and otherwise it is at the top.
                float x = origin[0].X - ((align & 6) == 6 ? width / 2 : (align & 6) == 2 ? width : 0);
                float y = origin[0].Y - ((align & 24) == 24 ? size * ascent / em : (align & 24) == 8 ? size * (ascent + descent) / em : 0);
                if (advances == null)
                    m_g.DrawString(text, font, brush, x, y, format);
                else
                    for (int i = 0; i < text.Length; x += (i < advances.Length ? advances[i] : 0) * scaleX, i++)
                        m_g.DrawString(text[i].ToString(), font, brush, x, y, format);
            }
            m_g.Restore(state);
        }

        /// <summary>Draws a device-independent bitmap (its info header and bits) into a logical rectangle.</summary>
        private void Dib(int info, int infoSize, int bits, int bitsSize, RectangleF bounds)
        {
            // A header under 40 bytes, empty bits or a range past the data is skipped.
            if (infoSize < 40 || bitsSize <= 0 || info + infoSize > m_data.Length || bits + bitsSize > m_data.Length)
                return;
            // A 14-byte file header in front turns the DIB into a BMP that Image.FromStream can
            // read; a 40-byte header and 1000 bytes of bits give a 1054-byte file with the pixels
            // at offset 54.
            byte[] file = new byte[14 + infoSize + bitsSize];
            file[0] = (byte)'B';
            file[1] = (byte)'M';
            BitConverter.GetBytes(file.Length).CopyTo(file, 2);
            BitConverter.GetBytes(14 + infoSize).CopyTo(file, 10);
            Buffer.BlockCopy(m_data, info, file, 14, infoSize);
            Buffer.BlockCopy(m_data, bits, file, 14 + infoSize, bitsSize);
            try
            {
                // Image data that GDI+ cannot decode is skipped without drawing.
                using (Image image = Image.FromStream(new MemoryStream(file)))
                    m_g.DrawImage(image, bounds);
            }
            catch (ArgumentException) { }
        }

        #endregion
    }
}
