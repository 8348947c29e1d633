/*
 * Holds a laid-out equation or argument: its bounds and the laid-out functions placed in a row.
 * Shifting it moves its bounds and then each child function.
 */
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Office;

namespace Syncfusion.Layouting
{
    /// <summary>A laid-out equation or argument: its functions in a row.</summary>
    internal class LayoutedOMathWidget
    {
        internal LayoutedOMathWidget(OfficeMath widget) { Widget = widget; }
        internal OfficeMath Widget { get; }
        internal RectangleF Bounds { get; set; }
        internal List<ILayoutedFuntionWidget> ChildWidgets { get; } = new List<ILayoutedFuntionWidget>();
        internal void ShiftXYPosition(float dx, float dy)
        {
            Bounds = new RectangleF(Bounds.X + dx, Bounds.Y + dy, Bounds.Width, Bounds.Height);
            // Each child's shift moves its own parts, which in turn shift their arguments, so one
            // call moves the whole nested tree.
            foreach (ILayoutedFuntionWidget child in ChildWidgets) child.ShiftXYPosition(dx, dy);
        }
    }
}
