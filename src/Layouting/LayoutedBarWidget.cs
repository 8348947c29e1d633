/*
 * Holds a laid-out bar function: the argument's layout and the line of the bar. A shift moves the
 * bounds first, then both parts, and skips either part when it is null.
 */
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Office;

namespace Syncfusion.Layouting
{
    /// <summary>A laid-out bar: its argument and the bar line.</summary>
    internal class LayoutedBarWidget : LayoutedFuntionWidget
    {
        internal LayoutedBarWidget(IOfficeMathFunctionBase widget) : base(widget) { }
        internal LayoutedOMathWidget Equation { get; set; }
        internal LayoutedLineWidget BarLine { get; set; }
        protected override void ShiftParts(float dx, float dy)
        {
            Shift(Equation, dx, dy);
            Shift(BarLine, dx, dy);
        }
    }
}
