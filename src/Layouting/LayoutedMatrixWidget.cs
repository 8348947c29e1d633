/*
 * Holds a laid-out matrix as rows of cell layouts. Shifting moves the bounds and then every cell
 * of every row.
 */
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Office;

namespace Syncfusion.Layouting
{
    /// <summary>A laid-out matrix: rows of cells.</summary>
    internal class LayoutedMatrixWidget : LayoutedFuntionWidget
    {
        internal LayoutedMatrixWidget(IOfficeMathFunctionBase widget) : base(widget) { }
        /// <summary>
        /// The outer list holds the rows and each inner list holds the cells of one row.
        /// </summary>
        internal List<List<LayoutedOMathWidget>> Rows { get; } = new List<List<LayoutedOMathWidget>>();
        protected override void ShiftParts(float dx, float dy)
        {
            foreach (List<LayoutedOMathWidget> row in Rows) Shift(row, dx, dy);
        }
    }
}
