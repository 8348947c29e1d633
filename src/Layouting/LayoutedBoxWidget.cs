/*
 * Holds a laid-out box function, which has one part, its argument. Shifting moves the bounds and
 * then the argument if it is set.
 */
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Office;

namespace Syncfusion.Layouting
{
    /// <summary>A laid-out box: its argument.</summary>
    internal class LayoutedBoxWidget : LayoutedFuntionWidget
    {
        internal LayoutedBoxWidget(IOfficeMathFunctionBase widget) : base(widget) { }
        internal LayoutedOMathWidget Equation { get; set; }
        protected override void ShiftParts(float dx, float dy)
        {
            Shift(Equation, dx, dy);
        }
    }
}
