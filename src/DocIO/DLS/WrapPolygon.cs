using System.Collections.Generic;
using System.Drawing;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>The outline text wraps to (Tight, Through), in units of 1/21600 of the item's size.</summary>
    internal class WrapPolygon
    {
        internal bool Edited { get; set; }
        internal List<PointF> Vertices { get; private set; } = new List<PointF>();

        internal WrapPolygon Clone()
        {
            WrapPolygon w = (WrapPolygon)MemberwiseClone();
            w.Vertices = new List<PointF>(Vertices);
            return w;
        }
    }
}
