/*
 * Holds a laid-out equation array as rows of argument layouts. Shifting moves the bounds, then
 * each row's entries in turn.
 */
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Office;

namespace Syncfusion.Layouting
{
    /// <summary>A laid-out equation array: rows of aligned parts.</summary>
    internal class LayoutedEquationArrayWidget : LayoutedFuntionWidget
    {
        internal LayoutedEquationArrayWidget(IOfficeMathFunctionBase widget) : base(widget) { }
        /// <summary>
        /// The outer list holds the rows and each inner list holds the parts of one row.
        /// </summary>
        internal List<List<LayoutedOMathWidget>> Equation { get; } = new List<List<LayoutedOMathWidget>>();
        protected override void ShiftParts(float dx, float dy)
        {
            foreach (List<LayoutedOMathWidget> row in Equation) Shift(row, dx, dy);
        }
    }
}
