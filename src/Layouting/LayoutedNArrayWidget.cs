/*
 * Holds a laid-out n-ary operator: the operator character, its upper and lower parts and its
 * argument. Shifting moves the bounds, then each of these four parts that is set.
 */
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Office;

namespace Syncfusion.Layouting
{
    /// <summary>A laid-out n-ary operator: the operator, its limits and its argument.</summary>
    internal class LayoutedNArrayWidget : LayoutedFuntionWidget
    {
        internal LayoutedNArrayWidget(IOfficeMathFunctionBase widget) : base(widget) { }
        internal LayoutedOMathWidget Equation { get; set; }
        internal LayoutedStringWidget NArrayCharacter { get; set; }
        internal LayoutedOMathWidget Superscript { get; set; }
        internal LayoutedOMathWidget Subscript { get; set; }
        protected override void ShiftParts(float dx, float dy)
        {
            Shift(Equation, dx, dy);
            Shift(NArrayCharacter, dx, dy);
            Shift(Superscript, dx, dy);
            Shift(Subscript, dx, dy);
        }
    }
}
