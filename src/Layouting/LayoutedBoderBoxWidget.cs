/*
 * Holds a laid-out border box: its argument and the lines of the box. Shifting moves the bounds,
 * then the argument if it is set, then every border line.
 */
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Office;

namespace Syncfusion.Layouting
{
    /// <summary>A laid-out border box: its argument and the box's lines.</summary>
    internal class LayoutedBoderBoxWidget : LayoutedFuntionWidget
    {
        internal LayoutedBoderBoxWidget(IOfficeMathFunctionBase widget) : base(widget) { }
        internal LayoutedOMathWidget Equation { get; set; }
        internal List<LayoutedLineWidget> BorderLines { get; } = new List<LayoutedLineWidget>();
        protected override void ShiftParts(float dx, float dy)
        {
            Shift(Equation, dx, dy);
            // BorderLines is created with the object and never replaced, so each line is shifted
            // directly without a null check.
            foreach (LayoutedLineWidget line in BorderLines) line.ShiftXYPosition(dx, dy);
        }
    }
}
