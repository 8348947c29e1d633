/*
 * Holds a laid-out radical: its base, the degree and the strokes of the sign. Shifting moves the
 * bounds, then the base and degree if set, then every stroke.
 */
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Office;

namespace Syncfusion.Layouting
{
    /// <summary>A laid-out radical: its base, degree and sign strokes.</summary>
    internal class LayoutedRadicalWidget : LayoutedFuntionWidget
    {
        internal LayoutedRadicalWidget(IOfficeMathFunctionBase widget) : base(widget) { }
        internal LayoutedOMathWidget Equation { get; set; }
        internal LayoutedOMathWidget Degree { get; set; }
        internal List<LayoutedLineWidget> RadicalLines { get; } = new List<LayoutedLineWidget>();
        protected override void ShiftParts(float dx, float dy)
        {
            Shift(Equation, dx, dy);
            Shift(Degree, dx, dy);
            // RadicalLines is created with the object and never replaced, so its strokes are
            // shifted without a null check.
            foreach (LayoutedLineWidget line in RadicalLines) line.ShiftXYPosition(dx, dy);
        }
    }
}
