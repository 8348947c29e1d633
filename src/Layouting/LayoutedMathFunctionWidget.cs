/*
 * Holds a laid-out function such as sin x: its name and argument layouts. Shifting moves the
 * bounds, then the name, then the argument, each only if set.
 */
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Office;

namespace Syncfusion.Layouting
{
    /// <summary>A laid-out function (sin x): its name and argument.</summary>
    internal class LayoutedMathFunctionWidget : LayoutedFuntionWidget
    {
        internal LayoutedMathFunctionWidget(IOfficeMathFunctionBase widget) : base(widget) { }
        internal LayoutedOMathWidget FunctionName { get; set; }
        internal LayoutedOMathWidget Equation { get; set; }
        protected override void ShiftParts(float dx, float dy)
        {
            Shift(FunctionName, dx, dy);
            Shift(Equation, dx, dy);
        }
    }
}
