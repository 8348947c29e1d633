/*
 * Holds a laid-out phantom: its argument and whether it is shown. Shifting moves the bounds and
 * the argument whatever Show is set to.
 */
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Office;

namespace Syncfusion.Layouting
{
    /// <summary>A laid-out phantom: its argument, drawn only when shown.</summary>
    internal class LayoutedPhantomWidget : LayoutedFuntionWidget
    {
        internal LayoutedPhantomWidget(IOfficeMathFunctionBase widget) : base(widget) { }
        internal LayoutedOMathWidget Equation { get; set; }
        internal bool Show { get; set; }
        protected override void ShiftParts(float dx, float dy)
        {
            Shift(Equation, dx, dy);
        }
    }
}
