using System.Collections.Generic;

namespace Syncfusion.Office
{
    internal class OfficeMathMatrix : OfficeMathFunctionBase
    {
        internal OfficeMathMatrix() : base(MathFunctionType.Matrix) { }

        /// <summary>Cells row by row.</summary>
        internal List<List<OfficeMath>> Rows { get; } = new List<List<OfficeMath>>();
        internal List<MathHorizontalAlignment> ColumnAlignments { get; } = new List<MathHorizontalAlignment>();
        internal MathVerticalAlignment VerticalAlignment { get; set; }
        internal bool HidePlaceHolders { get; set; }
        /// <summary>Row spacing rule (0 single, 1 one and a half, 2 double, 3 exactly, 4 multiple) and its value.</summary>
        internal int RowSpacingRule { get; set; }
        internal float RowSpacing { get; set; }
        /// <summary>Gap between columns in points, 0 when not set.</summary>
        internal float ColumnSpacing { get; set; }

        internal OfficeMath AddCell(List<OfficeMath> row)
        {
            OfficeMath math = NewMath();
            row.Add(math);
            return math;
        }
    }
}
