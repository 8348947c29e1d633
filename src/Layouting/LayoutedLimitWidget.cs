/*
 * Holds a laid-out limit: its base and the limit part. Shifting moves the bounds and then
 * whichever of the two parts is set.
 */
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Office;

namespace Syncfusion.Layouting
{
    /// <summary>A laid-out limit: its base and the limit above or below.</summary>
    internal class LayoutedLimitWidget : LayoutedFuntionWidget
    {
        internal LayoutedLimitWidget(IOfficeMathFunctionBase widget) : base(widget) { }
        internal LayoutedOMathWidget Equation { get; set; }
        internal LayoutedOMathWidget Limit { get; set; }
        protected override void ShiftParts(float dx, float dy)
        {
            Shift(Equation, dx, dy);
            Shift(Limit, dx, dy);
        }
    }
}
