/*
 * Builds a floating drawing object for the anchor found at a character position. ReadShape matches
 * the anchor to its drawing container by shape id and sets wrapping, origin, alignment and the
 * anchor rectangle, converting twips to points and 16.16 fixed rotation to degrees. It then
 * returns one of four things: a group whose members ReadMembers places in the group's own
 * coordinate space, a picture built from a stored image, a text box, or an autoshape. The helpers
 * convert option values: ReadFillAndLine for fill and outline, ReadMargins from EMU to points,
 * GetFreeform from vertex and segment arrays to a path. A null result means nothing is added for
 * that anchor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.ReaderWriter.DataStreamParser.Escher;

namespace Syncfusion.DocIO.ReaderWriter
{
    /// <summary>The binary document reader: floating shapes (FSPA anchors with their drawing records) as pictures, text boxes or autoshapes.</summary>
    internal partial class WordReader
    {
        /// <summary>The floating picture, text box or autoshape anchored at a position; null for other shapes.</summary>
        private ParagraphItem ReadShape(int cp)
        {
            // The anchor array holds the shape id in slot 0, the left, top, right and bottom edges
            // in twips in slots 1 to 4, and flags in slot 5. The method returns null when there is
            // no anchor at this position, no container for the id, or no option table.
            if (!m_anchors.TryGetValue(cp, out int[] fspa) || !m_shapes.TryGetValue(fspa[0], out ShapeContainer container) || container.ShapeOptions == null)
                return null;
            ShapeOptions options = container.ShapeOptions;
            // An empty dictionary stands in when there is no position record, so every lookup
            // below falls back to the anchor flags or to None.
            Dictionary<int, uint> position = container.ShapePosition?.Properties ?? new Dictionary<int, uint>();
            // The wrap kind is the 4-bit field starting at bit 5 of the anchor flags, and bit
            // 0x4000 marks a shape placed below the text.
            int flags = fspa[5], wrap = (flags >> 5) & 0xF;
            bool below = (flags & 0x4000) != 0;
            // Bit 1 of the container flags makes a group. Otherwise the drawing type is mapped
            // through the ShapeTypes table, and a type not in the table falls back to Rectangle.
            ShapeBase item = (container.Flags & 1) != 0 ? new GroupShape(m_doc) : (ShapeBase)new Shape(m_doc, ShapeContainer.ShapeTypes.TryGetValue(container.ShapeType, out AutoShapeType type) ? type : AutoShapeType.Rectangle);
            // Wrap 3 splits into Behind or InFrontOfText by the below bit. Every value not listed,
            // including 2, gives Square.
            item.WrapFormat.TextWrappingStyle = wrap == 1 ? TextWrappingStyle.TopAndBottom : wrap == 3 ? (below ? TextWrappingStyle.Behind : TextWrappingStyle.InFrontOfText)
                : wrap == 4 ? TextWrappingStyle.Tight : wrap == 5 ? TextWrappingStyle.Through : TextWrappingStyle.Square;
            // Position property 912 takes precedence. Otherwise bits 1 and 2 of the flags are
            // used, with 3 folded into 2, so the flags alone never produce 3 (Character). The same
            // holds for 914 and bits 3 and 4 vertically.
            int relH = position.TryGetValue(912, out uint h) ? (int)h : ((flags >> 1) & 3) == 0 ? 0 : ((flags >> 1) & 3) == 1 ? 1 : 2;
            int relV = position.TryGetValue(914, out uint v) ? (int)v : ((flags >> 3) & 3) == 0 ? 0 : ((flags >> 3) & 3) == 1 ? 1 : 2;
            // 0 gives Margin and 1 gives Page; only 3 gives Character (or Line vertically), and
            // every other value gives Column (or Paragraph).
            item.HorizontalOrigin = relH == 0 ? HorizontalOrigin.Margin : relH == 1 ? HorizontalOrigin.Page : relH == 3 ? HorizontalOrigin.Character : HorizontalOrigin.Column;
            item.VerticalOrigin = relV == 0 ? VerticalOrigin.Margin : relV == 1 ? VerticalOrigin.Page : relV == 3 ? VerticalOrigin.Line : VerticalOrigin.Paragraph;
            // The stored value indexes a reorder table that swaps 1 and 2, so a stored 1 becomes
            // alignment 2. Missing values and values above 5 give None. Vertical values at 913 are
            // cast without reordering.
            item.HorizontalAlignment = position.TryGetValue(911, out h) && h <= 5 ? (ShapeHorizontalAlignment)new[] { 0, 2, 1, 3, 4, 5 }[h] : ShapeHorizontalAlignment.None;
            item.VerticalAlignment = position.TryGetValue(913, out v) && v <= 5 ? (ShapeVerticalAlignment)v : ShapeVerticalAlignment.None;
            // Twips become points by dividing by 20. For example, left 1440 and right 4320 give a
            // position of 72 pt and a width of 144 pt.
            item.HorizontalPosition = fspa[1] / 20f;
            item.VerticalPosition = fspa[2] / 20f;
            item.Width = (fspa[3] - fspa[1]) / 20f;
            item.Height = (fspa[4] - fspa[2]) / 20f;
            item.IsBelowText = below;
            // Property 4 is a 16.16 fixed value, so 5898240 / 65536 gives 90.
            item.Rotation = (int)options.GetPropertyValue(4) / 65536f;
            item.FlipHorizontal = (container.Flags & 0x40) != 0;
            item.FlipVertical = (container.Flags & 0x80) != 0;
            if (item is GroupShape group)
            {
                // A group that ends up with no members is dropped by returning null.
                ReadMembers(container, group.ChildShapes, group.Coordinates);
                return group.ChildShapes.Count > 0 ? group : null;
            }
            Shape shape = (Shape)item;
            // Property 260 is a stored-image index. If no image is stored there, the whole shape
            // is dropped. Otherwise the picture copies every layout value from the shape built
            // above, and that shape is discarded.
            if (options.Properties.TryGetValue(260, out uint blip))
            {
                byte[] image = GetStoredImage((int)blip);
                if (image == null)
                    return null;
                WPicture picture = new WPicture(m_doc);
                picture.ImageBytes = image;
                picture.Width = shape.Width;
                picture.Height = shape.Height;
                picture.HorizontalPosition = shape.HorizontalPosition;
                picture.VerticalPosition = shape.VerticalPosition;
                picture.HorizontalOrigin = shape.HorizontalOrigin;
                picture.VerticalOrigin = shape.VerticalOrigin;
                picture.HorizontalAlignment = shape.HorizontalAlignment;
                picture.VerticalAlignment = shape.VerticalAlignment;
                picture.TextWrappingStyle = shape.WrapFormat.TextWrappingStyle;
                picture.IsBelowText = below;
                picture.Rotation = shape.Rotation;
                picture.FlipHorizontal = shape.FlipHorizontal;
                picture.FlipVertical = shape.FlipVertical;
                // The container stays attached to the picture's shape, so its drawing records are
                // still reachable from the picture.
                picture.PictureShape.ShapeContainer = container;
                return picture;
            }
            // Fill and line are read onto the shape first, because the text-box branch converts
            // them from the shape's formats.
            ReadFillAndLine(options, shape.FillFormat, shape.LineFormat);
            m_textBoxStories.TryGetValue(fspa[0], out int[] story);
            // Text needs both a story recorded for this shape id and option 128. Either one alone
            // leaves the shape without text.
            bool hasText = story != null && options.Properties.ContainsKey(128);
            // Only drawing types 202 and 1 with text become a WTextBox. Other types with text stay
            // autoshapes and get their story below.
            if (hasText && (container.ShapeType == 202 || container.ShapeType == 1))
            {
                WTextBox textBox = new WTextBox(m_doc);
                WTextBoxFormat format = textBox.TextBoxFormat;
                format.Width = shape.Width;
                format.Height = shape.Height;
                format.HorizontalPosition = shape.HorizontalPosition;
                format.VerticalPosition = shape.VerticalPosition;
                format.HorizontalOrigin = shape.HorizontalOrigin;
                format.VerticalOrigin = shape.VerticalOrigin;
                format.HorizontalAlignment = shape.HorizontalAlignment;
                format.VerticalAlignment = shape.VerticalAlignment;
                format.TextWrappingStyle = shape.WrapFormat.TextWrappingStyle;
                format.IsBelowText = below;
                format.Rotation = shape.Rotation;
                format.FlipHorizontal = shape.FlipHorizontal;
                format.FlipVertical = shape.FlipVertical;
                FillFormat fill = shape.FillFormat;
                // The alpha is 255 × (100 − transparency) / 100; for example, transparency 25
                // gives 191. No fill, or 100 % transparency, gives Color.Empty.
                format.FillColor = fill.Fill && fill.Transparency < 100 ? Color.FromArgb((int)Math.Round(255 * (100 - fill.Transparency) / 100), fill.Color) : Color.Empty;
                if (!format.FillColor.IsEmpty)
                    format.FillEfects.Type = BackgroundType.Color;
                LineFormat line = shape.LineFormat;
                format.NoLine = !line.Line;
                format.LineColor = line.Color;
                format.LineWidth = line.Weight;
                format.LineDashing = line.DashStyle;
                uint style = options.GetPropertyValue(461);
                // The compound line style (461) values 0 to 4 index the five text-box line styles,
                // and any larger value gives Simple.
                format.LineStyle = style <= 4 ? new[] { TextBoxLineStyle.Simple, TextBoxLineStyle.Double, TextBoxLineStyle.ThickThin, TextBoxLineStyle.ThinThick, TextBoxLineStyle.Triple }[style] : TextBoxLineStyle.Simple;
                ReadMargins(options, format.InternalMargin);
                // The story bounds recorded for this shape id are read into the text box body.
                ReadStory(story[0], story[1], textBox.TextBody, 4);
                return textBox;
            }
            // Type 0xFFF is dropped. Type 0 is a freeform: the assignment inside the condition
            // runs only for type 0, stores the path, and drops the shape when no path can be
            // built.
            if (container.ShapeType == 0xFFF || container.ShapeType == 0 && (shape.Path2DList = GetFreeform(options)) == null)
                return null;
            if (container.ShapeType == 0)
                shape.AutoShapeType = AutoShapeType.Unknown;
            shape.Is2007Shape = true;
            ReadMargins(options, shape.TextFrame.InternalMargin);
            // The story is read into the autoshape's own text body.
            if (hasText)
                ReadStory(story[0], story[1], shape.TextBody, 4);
            return shape;
        }

        /// <summary>The members of a group in its coordinate space (FSPGR); each member is placed by its child anchor.</summary>
        private void ReadMembers(ShapeContainer container, ChildShapeCollection children, GroupCoordinates coordinates)
        {
            // The group bounds become the coordinate offset and extent. Members' child bounds are
            // copied below in these same units, with no conversion to points.
            Rectangle space = container.GroupBounds;
            coordinates.OffsetX = space.X;
            coordinates.OffsetY = space.Y;
            coordinates.ExtentX = space.Width;
            coordinates.ExtentY = space.Height;
            foreach (ShapeContainer member in container.Members)
            {
                // An empty option table stands in for a member without one, so property lookups
                // fall back to defaults.
                ShapeOptions options = member.ShapeOptions ?? new ShapeOptions();
                ChildShape child = (member.Flags & 1) != 0 ? new ChildGroupShape(m_doc) : new ChildShape(m_doc);
                Rectangle bounds = member.ChildBounds;
                child.LeftMargin = bounds.X;
                child.TopMargin = bounds.Y;
                child.Width = bounds.Width;
                child.Height = bounds.Height;
                child.Rotation = (int)options.GetPropertyValue(4) / 65536f;
                child.FlipHorizontal = (member.Flags & 0x40) != 0;
                child.FlipVertical = (member.Flags & 0x80) != 0;
                // A nested group recurses with its own container, so its members use its own
                // coordinate space. A child group is added even if all of its members are skipped.
                if (child is ChildGroupShape group)
                    ReadMembers(member, group.ChildShapes, group.Coordinates);
                else if (options.Properties.TryGetValue(260, out uint blip))
                {
                    byte[] image = GetStoredImage((int)blip);
                    // A picture member whose image is not stored is skipped and never added to the
                    // collection.
                    if (image == null)
                        continue;
                    child.ElementType = EntityType.Picture;
                    child.ImageRecord = new ImageRecord(image);
                }
                else
                {
                    // The same rules as for a top-level shape apply: type 0xFFF, and a freeform
                    // without a path, are skipped.
                    if (member.ShapeType == 0xFFF || member.ShapeType == 0 && (child.Path2DList = GetFreeform(options)) == null)
                        continue;
                    // Type 0 is Unknown, because it is a freeform. Other types map through
                    // ShapeTypes, with Rectangle as the fallback.
                    child.AutoShapeType = member.ShapeType == 0 ? AutoShapeType.Unknown : ShapeContainer.ShapeTypes.TryGetValue(member.ShapeType, out AutoShapeType type) ? type : AutoShapeType.Rectangle;
                    child.Is2007Shape = true;
                    ReadFillAndLine(options, child.FillFormat, child.LineFormat);
                    ReadMargins(options, child.TextFrame.InternalMargin);
                    // The story is found by the member's own id. Types 202 and 1 are marked as
                    // text boxes, and every other type as an autoshape.
                    if (m_textBoxStories.TryGetValue(member.Id, out int[] story) && options.Properties.ContainsKey(128))
                    {
                        child.IsTextBoxShape = true;
                        child.ElementType = member.ShapeType == 202 || member.ShapeType == 1 ? EntityType.TextBox : EntityType.AutoShape;
                        ReadStory(story[0], story[1], child.TextBody, 4);
                    }
                }
                children.Add(child);
            }
        }

        /// <summary>Text margins (dxTextLeft ... dyTextBottom; 0.1 in, 0.05 in by default).</summary>
        private static void ReadMargins(ShapeOptions options, InternalMargin margin)
        {
            // Options 129 to 132 are left, top, right and bottom in EMU. Missing sides default to
            // 91440 for left and right and 45720 for top and bottom, which divided by 12700 give
            // 7.2 pt and 3.6 pt.
            float[] m = new float[4];
            for (int i = 0; i < 4; i++)
                m[i] = (options.Properties.TryGetValue(129 + i, out uint value) ? value : i % 2 == 0 ? 91440u : 45720u) / 12700f;
            margin.Left = m[0];
            margin.Top = m[1];
            margin.Right = m[2];
            margin.Bottom = m[3];
        }

        /// <summary>The path of a freeform from its vertices and segments (binary arrays); null without vertices.</summary>
        private static List<Path2D> GetFreeform(ShapeOptions options)
        {
            // The vertex array (325) has a 6-byte header: the count at offset 0 and the element
            // size at offset 4. Fewer than 6 bytes means no path.
            if (!options.ComplexData.TryGetValue(325, out byte[] vertices) || vertices.Length < 6)
                return null;
            int count = BitConverter.ToUInt16(vertices, 0), size = BitConverter.ToUInt16(vertices, 4);
            // Size 0xFFF0 means 4-byte elements with two 16-bit coordinates. Only sizes 4 and 8
            // are read. Any other size leaves the point list empty, but the method still goes on
            // to build from it.
            size = size == 0xFFF0 ? 4 : size;
            List<double> points = new List<double>();
            // Reading stops at the declared count or at the end of the buffer. For example, size 4
            // with count 3 reads bytes 6 to 17 and adds six coordinates.
            for (int i = 0, pos = 6; i < count && (size == 4 || size == 8) && pos + size <= vertices.Length; i++, pos += size)
            {
                points.Add(size == 8 ? BitConverter.ToInt32(vertices, pos) : BitConverter.ToInt16(vertices, pos));
                points.Add(size == 8 ? BitConverter.ToInt32(vertices, pos + 4) : BitConverter.ToInt16(vertices, pos + 2));
            }
            List<int> segments = new List<int>();
            if (options.ComplexData.TryGetValue(326, out byte[] info) && info.Length >= 6)
            {
                // Segment entries are 2 bytes when the header says 2 and 4 bytes otherwise. Only
                // the first 16 bits of each entry are kept, up to the count in the header.
                int step = BitConverter.ToUInt16(info, 4) == 2 ? 2 : 4;
                for (int pos = 6; pos + 2 <= info.Length && segments.Count < BitConverter.ToUInt16(info, 0); pos += step)
                    segments.Add(BitConverter.ToUInt16(info, pos));
            }
            // The four option values 320 to 323 are passed along with the points and segments to
            // ShapeContainer.GetFreeform, which builds the path.
            return ShapeContainer.GetFreeform(points, segments, (int)options.GetPropertyValue(320), (int)options.GetPropertyValue(321), (int)options.GetPropertyValue(322), (int)options.GetPropertyValue(323));
        }

        /// <summary>Fill (solid colour, opacity) and outline (colour, width, dashes, double line, join, arrowheads) from a shape's options.</summary>
        private static void ReadFillAndLine(ShapeOptions options, FillFormat fill, LineFormat line)
        {
            // Options 447 and 511 are bit groups. Fill is on unless bit 0x100000 is set without
            // bit 0x10; for example, 0x100000 gives no fill and 0x100010 gives fill. Line uses
            // bits 0x80000 and 0x8 the same way.
            uint fillBits = options.GetPropertyValue(447), lineBits = options.GetPropertyValue(511);
            fill.Fill = (fillBits & 0x100000) == 0 || (fillBits & 0x10) != 0;
            fill.Color = GetShapeColor(options, 385, Color.White);
            // Opacity is 16.16 with 65536 as fully opaque, so 32768 gives transparency 50. Values
            // above 65536 are clamped to 0.
            fill.Transparency = options.Properties.TryGetValue(386, out uint opacity) ? Math.Max(0, 100 - opacity * 100f / 65536) : 0;
            line.Line = (lineBits & 0x80000) == 0 || (lineBits & 0x8) != 0;
            line.Color = GetShapeColor(options, 448, Color.Black);
            // Width is in EMU, and 12700 per point means 9525 gives 0.75 pt.
            line.Weight = options.GetPropertyValue(459) / 12700f;
            uint dash = options.GetPropertyValue(462);
            line.DashStyle = dash <= 10 ? s_dashes[dash] : LineDashing.Solid;
            // Only compound style 1 sets a style (ThinThin). Other values leave the line style
            // unchanged.
            if (options.GetPropertyValue(461) == 1)
                line.Style = LineStyle.ThinThin;
            uint join = options.GetPropertyValue(470);
            // Join 0 is Bevel, 1 is Miter, and any other value is Round.
            line.LineJoin = join == 0 ? LineJoin.Bevel : join == 1 ? LineJoin.Miter : LineJoin.Round;
            line.BeginArrowheadStyle = GetArrowhead(options.GetPropertyValue(464));
            line.EndArrowheadStyle = GetArrowhead(options.GetPropertyValue(465));
        }

        /// <summary>
        /// Indexed directly by the dash value (option 462), so the order must follow the stored
        /// values 0 to 10.
        /// </summary>
        private static readonly LineDashing[] s_dashes = { LineDashing.Solid, LineDashing.Dash, LineDashing.Dot, LineDashing.DashDot, LineDashing.DashDotDot,
            LineDashing.DotGEL, LineDashing.DashGEL, LineDashing.LongDashGEL, LineDashing.DashDotGEL, LineDashing.LongDashDotGEL, LineDashing.LongDashDotDotGEL };

        /// <summary>
        /// 0 gives none, 2 stealth and 5 open; every other value gives a triangle.
        /// </summary>
        private static ArrowheadStyle GetArrowhead(uint value) => value == 0 ? ArrowheadStyle.ArrowheadNone : value == 2 ? ArrowheadStyle.ArrowheadStealth
            : value == 5 ? ArrowheadStyle.ArrowheadOpen : ArrowheadStyle.ArrowheadTriangle;

        /// <summary>An RGB colour option; a colour given by scheme or system index takes the default.</summary>
        private static Color GetShapeColor(ShapeOptions options, int key, Color defaultColor)
            => options.Properties.TryGetValue(key, out uint value) && value >> 24 == 0 ? WordColor.ConvertRGBToColor(value) : defaultColor;
    }
}
