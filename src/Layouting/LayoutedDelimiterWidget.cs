/*
 * Holds a laid-out delimiter: the parts it encloses, the begin and end characters and a separator
 * character. Shifting moves the bounds, then every part, then each character that is set.
 */
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Office;

namespace Syncfusion.Layouting
{
    /// <summary>A laid-out delimiter: begin and end characters around parts split by separators.</summary>
    internal class LayoutedDelimiterWidget : LayoutedFuntionWidget
    {
        internal LayoutedDelimiterWidget(IOfficeMathFunctionBase widget) : base(widget) { }
        internal List<LayoutedOMathWidget> Equation { get; } = new List<LayoutedOMathWidget>();
        internal LayoutedStringWidget BeginCharacter { get; set; }
        internal LayoutedStringWidget EndCharacter { get; set; }
        internal LayoutedStringWidget Seperator { get; set; }
        protected override void ShiftParts(float dx, float dy)
        {
            // Parts go through the list overload, which calls each entry directly and so expects
            // no null entries.
            Shift(Equation, dx, dy);
            Shift(BeginCharacter, dx, dy);
            Shift(EndCharacter, dx, dy);
            Shift(Seperator, dx, dy);
        }
    }
}
