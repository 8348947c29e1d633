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
            if (!m_anchors.TryGetValue(cp, out int[] fspa) || !m_shapes.TryGetValue(fspa[0], out ShapeContainer container) || container.ShapeOptions == null)
                return null;
            ShapeOptions options = container.ShapeOptions;
            Dictionary<int, uint> position = container.ShapePosition?.Properties ?? new Dictionary<int, uint>();
            int flags = fspa[5], wrap = (flags >> 5) & 0xF;
            bool below = (flags & 0x4000) != 0;
            Shape shape = new Shape(m_doc, s_shapeTypes.TryGetValue(container.ShapeType, out AutoShapeType type) ? type : AutoShapeType.Rectangle);
            shape.WrapFormat.TextWrappingStyle = wrap == 1 ? TextWrappingStyle.TopAndBottom : wrap == 3 ? (below ? TextWrappingStyle.Behind : TextWrappingStyle.InFrontOfText)
                : wrap == 4 ? TextWrappingStyle.Tight : wrap == 5 ? TextWrappingStyle.Through : TextWrappingStyle.Square;
            int relH = position.TryGetValue(912, out uint h) ? (int)h : ((flags >> 1) & 3) == 0 ? 0 : ((flags >> 1) & 3) == 1 ? 1 : 2;
            int relV = position.TryGetValue(914, out uint v) ? (int)v : ((flags >> 3) & 3) == 0 ? 0 : ((flags >> 3) & 3) == 1 ? 1 : 2;
            shape.HorizontalOrigin = relH == 0 ? HorizontalOrigin.Margin : relH == 1 ? HorizontalOrigin.Page : relH == 3 ? HorizontalOrigin.Character : HorizontalOrigin.Column;
            shape.VerticalOrigin = relV == 0 ? VerticalOrigin.Margin : relV == 1 ? VerticalOrigin.Page : relV == 3 ? VerticalOrigin.Line : VerticalOrigin.Paragraph;
            shape.HorizontalAlignment = position.TryGetValue(911, out h) && h <= 5 ? (ShapeHorizontalAlignment)new[] { 0, 2, 1, 3, 4, 5 }[h] : ShapeHorizontalAlignment.None;
            shape.VerticalAlignment = position.TryGetValue(913, out v) && v <= 5 ? (ShapeVerticalAlignment)v : ShapeVerticalAlignment.None;
            shape.HorizontalPosition = fspa[1] / 20f;
            shape.VerticalPosition = fspa[2] / 20f;
            shape.Width = (fspa[3] - fspa[1]) / 20f;
            shape.Height = (fspa[4] - fspa[2]) / 20f;
            shape.IsBelowText = below;
            shape.Rotation = (int)options.GetPropertyValue(4) / 65536f;
            shape.FlipHorizontal = (container.Flags & 0x40) != 0;
            shape.FlipVertical = (container.Flags & 0x80) != 0;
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
                picture.PictureShape.ShapeContainer = container;
                return picture;
            }
            ReadFillAndLine(options, shape.FillFormat, shape.LineFormat);
            float[] margins = new float[4];
            for (int i = 0; i < 4; i++)
                margins[i] = (options.Properties.TryGetValue(129 + i, out uint m) ? m : i % 2 == 0 ? 91440u : 45720u) / 12700f;
            m_textBoxStories.TryGetValue(fspa[0], out int[] story);
            bool hasText = story != null && options.Properties.ContainsKey(128);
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
                format.FillColor = fill.Fill && fill.Transparency < 100 ? Color.FromArgb((int)Math.Round(255 * (100 - fill.Transparency) / 100), fill.Color) : Color.Empty;
                if (!format.FillColor.IsEmpty)
                    format.FillEfects.Type = BackgroundType.Color;
                LineFormat line = shape.LineFormat;
                format.NoLine = !line.Line;
                format.LineColor = line.Color;
                format.LineWidth = line.Weight;
                format.LineDashing = line.DashStyle;
                uint style = options.GetPropertyValue(461);
                format.LineStyle = style <= 4 ? new[] { TextBoxLineStyle.Simple, TextBoxLineStyle.Double, TextBoxLineStyle.ThickThin, TextBoxLineStyle.ThinThick, TextBoxLineStyle.Triple }[style] : TextBoxLineStyle.Simple;
                format.InternalMargin.Left = margins[0];
                format.InternalMargin.Top = margins[1];
                format.InternalMargin.Right = margins[2];
                format.InternalMargin.Bottom = margins[3];
                ReadStory(story[0], story[1], textBox.TextBody, 4);
                return textBox;
            }
            if (container.ShapeType == 0xFFF || container.ShapeType == 0 && (shape.Path2DList = GetFreeform(options)) == null)
                return null;
            if (container.ShapeType == 0)
                shape.AutoShapeType = AutoShapeType.Unknown;
            shape.Is2007Shape = true;
            shape.TextFrame.InternalMargin.Left = margins[0];
            shape.TextFrame.InternalMargin.Top = margins[1];
            shape.TextFrame.InternalMargin.Right = margins[2];
            shape.TextFrame.InternalMargin.Bottom = margins[3];
            if (hasText)
                ReadStory(story[0], story[1], shape.TextBody, 4);
            return shape;
        }

        /// <summary>The path of a freeform (vertices and segments in the geometry's space, geoLeft ... geoBottom); null without vertices.</summary>
        private static List<Path2D> GetFreeform(ShapeOptions options)
        {
            if (!options.ComplexData.TryGetValue(325, out byte[] vertices) || vertices.Length < 6)
                return null;
            int count = BitConverter.ToUInt16(vertices, 0), size = BitConverter.ToUInt16(vertices, 4), left = (int)options.GetPropertyValue(320), top = (int)options.GetPropertyValue(321);
            size = size == 0xFFF0 ? 4 : size;
            List<double> points = new List<double>();
            for (int i = 0, pos = 6; i < count && (size == 4 || size == 8) && pos + size <= vertices.Length; i++, pos += size)
            {
                points.Add((size == 8 ? BitConverter.ToInt32(vertices, pos) : BitConverter.ToInt16(vertices, pos)) - left);
                points.Add((size == 8 ? BitConverter.ToInt32(vertices, pos + 4) : BitConverter.ToInt16(vertices, pos + 2)) - top);
            }
            // Without segment information the vertices make one polyline.
            List<int> segments = new List<int> { 0x4000, Math.Max(points.Count / 2 - 1, 0) };
            if (options.ComplexData.TryGetValue(326, out byte[] info) && info.Length >= 6)
            {
                segments.Clear();
                int step = BitConverter.ToUInt16(info, 4) == 2 ? 2 : 4;
                for (int pos = 6; pos + 2 <= info.Length && segments.Count < BitConverter.ToUInt16(info, 0); pos += step)
                    segments.Add(BitConverter.ToUInt16(info, pos));
            }
            Path2D path = new Path2D { Width = (int)options.GetPropertyValue(322) - left, Height = (int)options.GetPropertyValue(323) - top };
            int point = 0;
            foreach (int segment in segments)
            {
                // Kinds: 0 line to, 1 curve to (3 vertices), 2 move to, 3 close, 4 end, 5 escape (its vertices are skipped).
                int kind = segment >> 13, n = kind == 2 ? 1 : kind == 5 ? segment & 0xFF : Math.Max(segment & 0x1FFF, 1), take = kind == 1 ? 3 : 1;
                if (kind == 3)
                    path.Commands.Add(new Path2DCommand(Path2DCommandType.Close));
                else if (kind == 5)
                    point += n;
                for (int i = 0; kind < 3 && i < n && (point + take) * 2 <= points.Count; i++, point += take)
                    path.Commands.Add(new Path2DCommand(new[] { Path2DCommandType.LineTo, Path2DCommandType.CubicBezTo, Path2DCommandType.MoveTo }[kind], points.GetRange(point * 2, take * 2).ToArray()));
            }
            return path.Commands.Count > 1 ? new List<Path2D> { path } : null;
        }

        /// <summary>Fill (solid colour, opacity) and outline (colour, width, dashes, double line, join, arrowheads) from a shape's options.</summary>
        private static void ReadFillAndLine(ShapeOptions options, FillFormat fill, LineFormat line)
        {
            uint fillBits = options.GetPropertyValue(447), lineBits = options.GetPropertyValue(511);
            fill.Fill = (fillBits & 0x100000) == 0 || (fillBits & 0x10) != 0;
            fill.Color = GetShapeColor(options, 385, Color.White);
            fill.Transparency = options.Properties.TryGetValue(386, out uint opacity) ? Math.Max(0, 100 - opacity * 100f / 65536) : 0;
            line.Line = (lineBits & 0x80000) == 0 || (lineBits & 0x8) != 0;
            line.Color = GetShapeColor(options, 448, Color.Black);
            line.Weight = options.GetPropertyValue(459) / 12700f;
            uint dash = options.GetPropertyValue(462);
            line.DashStyle = dash <= 10 ? s_dashes[dash] : LineDashing.Solid;
            if (options.GetPropertyValue(461) == 1)
                line.Style = LineStyle.ThinThin;
            uint join = options.GetPropertyValue(470);
            line.LineJoin = join == 0 ? LineJoin.Bevel : join == 1 ? LineJoin.Miter : LineJoin.Round;
            line.BeginArrowheadStyle = GetArrowhead(options.GetPropertyValue(464));
            line.EndArrowheadStyle = GetArrowhead(options.GetPropertyValue(465));
        }

        private static readonly LineDashing[] s_dashes = { LineDashing.Solid, LineDashing.Dash, LineDashing.Dot, LineDashing.DashDot, LineDashing.DashDotDot,
            LineDashing.DotGEL, LineDashing.DashGEL, LineDashing.LongDashGEL, LineDashing.DashDotGEL, LineDashing.LongDashDotGEL, LineDashing.LongDashDotDotGEL };

        private static ArrowheadStyle GetArrowhead(uint value) => value == 0 ? ArrowheadStyle.ArrowheadNone : value == 2 ? ArrowheadStyle.ArrowheadStealth
            : value == 5 ? ArrowheadStyle.ArrowheadOpen : ArrowheadStyle.ArrowheadTriangle;

        /// <summary>An RGB colour option; a colour given by scheme or system index takes the default.</summary>
        private static Color GetShapeColor(ShapeOptions options, int key, Color defaultColor)
            => options.Properties.TryGetValue(key, out uint value) && value >> 24 == 0 ? WordColor.ConvertRGBToColor(value) : defaultColor;

        /// <summary>The preset geometries of shape types (MSOSPT) other than the rectangle.</summary>
        private static readonly Dictionary<int, AutoShapeType> s_shapeTypes = GetShapeTypes(
            "2 RoundedRectangle 3 Oval 4 Diamond 5 IsoscelesTriangle 6 RightTriangle 7 Parallelogram 8 Trapezoid 9 Hexagon 10 Octagon 11 Cross "
            + "12 Star5Point 13 RightArrow 15 Pentagon 16 Cube 19 Arc 20 Line 21 Plaque 22 Can 23 Donut 32 StraightConnector 33 BentConnector2 "
            + "34 ElbowConnector 35 BentConnector4 36 BentConnector5 37 CurvedConnector2 38 CurvedConnector 39 CurvedConnector4 "
            + "40 CurvedConnector5 53 DownRibbon 54 UpRibbon 55 Chevron 56 RegularPentagon 57 NoSymbol 58 Star8Point 59 Star16Point "
            + "60 Star32Point 61 RectangularCallout 62 RoundedRectangularCallout 63 OvalCallout 64 Wave 65 FoldedCorner 66 LeftArrow 67 DownArrow "
            + "68 UpArrow 69 LeftRightArrow 70 UpDownArrow 71 Explosion1 72 Explosion2 73 LightningBolt 74 Heart 76 QuadArrow 84 Bevel "
            + "85 LeftBracket 86 RightBracket 87 LeftBrace 88 RightBrace 92 Star24Point 95 BlockArc 96 SmileyFace 106 CloudCallout "
            + "109 FlowChartProcess 110 FlowChartDecision 111 FlowChartData 112 FlowChartPredefinedProcess 114 FlowChartDocument "
            + "116 FlowChartTerminator 117 FlowChartPreparation 120 FlowChartConnector 176 FlowChartAlternateProcess 183 Sun 184 Moon "
            + "185 DoubleBracket 186 DoubleBrace 187 Star4Point 188 DoubleWave");

        private static Dictionary<int, AutoShapeType> GetShapeTypes(string pairs)
        {
            string[] parts = pairs.Split(' ');
            Dictionary<int, AutoShapeType> types = new Dictionary<int, AutoShapeType>();
            for (int i = 0; i + 1 < parts.Length; i += 2)
                types[int.Parse(parts[i])] = (AutoShapeType)Enum.Parse(typeof(AutoShapeType), parts[i + 1]);
            return types;
        }
    }
}
