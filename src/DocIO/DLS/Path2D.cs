using System.Collections.Generic;

namespace Syncfusion.DocIO.DLS
{
    internal enum Path2DCommandType { MoveTo, LineTo, ArcTo, QuadBezTo, CubicBezTo, Close }

    /// <summary>One command of a custom geometry path. Values are x,y pairs in path units, or for
    /// ArcTo: width radius, height radius, start angle, swing angle (angles in 60000ths of a degree).</summary>
    internal class Path2DCommand
    {
        internal Path2DCommand(Path2DCommandType type, params double[] values)
        {
            Type = type;
            Values = values;
        }

        internal Path2DCommandType Type { get; }
        internal double[] Values { get; }
    }

    /// <summary>A path of a custom geometry (custGeom); its units span Width by Height.</summary>
    internal class Path2D
    {
        internal double Width { get; set; }
        internal double Height { get; set; }
        internal bool IsStroke { get; set; } = true;
        internal bool IsFill { get; set; } = true;
        internal List<Path2DCommand> Commands { get; } = new List<Path2DCommand>();
    }
}
