/*
 * Holds a laid-out sub- or superscript: its base and the two scripts. Shifting moves the bounds,
 * then each of the three parts that is set.
 */
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Office;

namespace Syncfusion.Layouting
{
    /// <summary>A laid-out sub/superscript: its base and the scripts.</summary>
    internal class LayoutedScriptWidget : LayoutedFuntionWidget
    {
        internal LayoutedScriptWidget(IOfficeMathFunctionBase widget) : base(widget) { }
        internal LayoutedOMathWidget Equation { get; set; }
        internal LayoutedOMathWidget Superscript { get; set; }
        internal LayoutedOMathWidget Subscript { get; set; }
        protected override void ShiftParts(float dx, float dy)
        {
            Shift(Equation, dx, dy);
            Shift(Superscript, dx, dy);
            Shift(Subscript, dx, dy);
        }
    }
}
