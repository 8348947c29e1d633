using System;
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.DocIO.DLS;

namespace Syncfusion.DocIO.ReaderWriter.DataStreamParser.Escher
{
    /// <summary>The drawing records of a shape from the binary format: its option tables.</summary>
    internal class ShapeContainer
    {
        internal ShapeOptions ShapeOptions { get; set; }
        /// <summary>Second option table (position and picture border colours).</summary>
        internal ShapeOptions ShapePosition { get; set; }
        /// <summary>The shape type (MSOSPT) and the FSP flags (0x40 flip horizontal, 0x80 flip vertical).</summary>
        internal int ShapeType { get; set; }
        internal int Flags { get; set; }
        internal int Id { get; set; }
        /// <summary>A group's coordinate space (FSPGR), a member's place in its group's space (child anchor), and a group's members.</summary>
        internal Rectangle GroupBounds { get; set; }
        internal Rectangle ChildBounds { get; set; }
        internal List<ShapeContainer> Members { get; } = new List<ShapeContainer>();

        /// <summary>The value of an option from the main table, or its default.</summary>
        internal uint GetPropertyValue(int key) => ShapeOptions != null ? ShapeOptions.GetPropertyValue(key) : ShapeOptions.GetDefault(key);

        /// <summary>The preset geometries of shape types (MSOSPT) other than the rectangle.</summary>
        internal static Dictionary<int, AutoShapeType> ShapeTypes { get; } = GetShapeTypes(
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

        /// <summary>The path of a freeform: vertices (x,y pairs) and segment infos in the geometry's space (geoLeft ... geoBottom);
        /// without segment infos the vertices make one polyline. Null without a line.</summary>
        internal static List<Path2D> GetFreeform(List<double> points, List<int> segments, double left, double top, double right, double bottom)
        {
            for (int i = 0; i < points.Count; i++)
                points[i] -= i % 2 == 0 ? left : top;
            if (segments.Count == 0)
                segments.AddRange(new[] { 0x4000, Math.Max(points.Count / 2 - 1, 0) });
            Path2D path = new Path2D { Width = right - left, Height = bottom - top };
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
    }

    /// <summary>A table of shape options by option id.</summary>
    internal class ShapeOptions
    {
        private const int LineStyleBooleans = 511;

        internal Dictionary<int, uint> Properties { get; } = new Dictionary<int, uint>();
        /// <summary>The data of complex options (arrays such as the vertices of a freeform) by option id.</summary>
        internal Dictionary<int, byte[]> ComplexData { get; } = new Dictionary<int, byte[]>();
        internal LineProperties LineProperties => new LineProperties(this);

        internal uint GetPropertyValue(int key) => Properties.TryGetValue(key, out uint v) ? v : GetDefault(key);

        /// <summary>Defaults of the options: geometry right and bottom 21600, line width 9525 EMU (0.75 pt), round joins, flat caps.</summary>
        internal static uint GetDefault(int key)
        {
            switch (key)
            {
                case 322:
                case 323: return 21600;
                case 459: return 9525;
                case 470: return 2;
                case 471: return 2;
                case LineStyleBooleans: return 0x80008;
                default: return 0;
            }
        }
    }

    internal class LineProperties
    {
        private readonly ShapeOptions m_options;

        internal LineProperties(ShapeOptions options) { m_options = options; }

        /// <summary>The shape has an outline (fLine of the line style booleans).</summary>
        internal bool Line => (m_options.GetPropertyValue(511) & 0x8) != 0;
    }
}
