/*
 * Describes one straight stroke of an equation by its two end points, colour, width and a skip
 * flag. A shift moves both points by the same offset.
 */
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Office;

namespace Syncfusion.Layouting
{
    /// <summary>A line of an equation (fraction bar, radical stroke, border).</summary>
    internal class LayoutedLineWidget
    {
        internal PointF Point1 { get; set; }
        internal PointF Point2 { get; set; }
        internal Color Color { get; set; } = Color.Black;
        internal float Width { get; set; } = 0.75f;
        internal bool Skip { get; set; }
        internal void ShiftXYPosition(float dx, float dy)
        {
            // Both end points move by the same offset, so the stroke keeps its length and
            // direction.
            Point1 = new PointF(Point1.X + dx, Point1.Y + dy);
            Point2 = new PointF(Point2.X + dx, Point2.Y + dy);
        }
    }
}
