/*
 * Holds a laid-out fraction: numerator, denominator and the fraction line. A shift moves the
 * bounds, then each of the three parts that is set, so their relative positions stay fixed.
 */
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Office;

namespace Syncfusion.Layouting
{
    /// <summary>A laid-out fraction: numerator over a bar over denominator.</summary>
    internal class LayoutedFractionWidget : LayoutedFuntionWidget
    {
        internal LayoutedFractionWidget(IOfficeMathFunctionBase widget) : base(widget) { }
        internal LayoutedOMathWidget Numerator { get; set; }
        internal LayoutedOMathWidget Denominator { get; set; }
        internal LayoutedLineWidget FractionLine { get; set; }
        protected override void ShiftParts(float dx, float dy)
        {
            Shift(Numerator, dx, dy);
            Shift(Denominator, dx, dy);
            Shift(FractionLine, dx, dy);
        }
    }
}
