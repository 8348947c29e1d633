using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Office;

namespace Syncfusion.Layouting
{
    /// <summary>A laid-out group character: its base and the character scaled to the base's width.</summary>
    internal class LayoutedGroupCharacterWidget : LayoutedFuntionWidget
    {
        internal LayoutedGroupCharacterWidget(IOfficeMathFunctionBase widget) : base(widget) { }
        internal LayoutedOMathWidget Equation { get; set; }
        internal LayoutedStringWidget GroupCharacter { get; set; }
        internal float ScalingFactor { get; set; } = 1;
        protected override void ShiftParts(float dx, float dy)
        {
            Shift(Equation, dx, dy);
            Shift(GroupCharacter, dx, dy);
        }
    }
}
