using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Office;

namespace Syncfusion.Layouting
{
    /// <summary>A laid-out accent: its base and the accent character scaled to the base's width.</summary>
    internal class LayoutedAccentWidget : LayoutedFuntionWidget
    {
        internal LayoutedAccentWidget(IOfficeMathFunctionBase widget) : base(widget) { }
        internal LayoutedOMathWidget Equation { get; set; }
        internal LayoutedStringWidget AccentCharacter { get; set; }
        internal float ScalingFactor { get; set; } = 1;
        protected override void ShiftParts(float dx, float dy)
        {
            Shift(Equation, dx, dy);
            Shift(AccentCharacter, dx, dy);
        }
    }
}
