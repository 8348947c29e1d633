/*
 * Holds the two end points of a line in a laid-out equation field.
 */
using System.Drawing;

namespace Syncfusion.Layouting
{
    internal class LineEQField : LayoutedEQFields
    {
        internal PointF Point1 { get; set; }
        internal PointF Point2 { get; set; }
    }
}
