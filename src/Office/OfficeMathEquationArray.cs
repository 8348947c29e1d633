/*
 * Equation array whose rows are separate arguments; rows start empty, and AddEquation appends one
 * owned by this function, so rows keep call order.
 */
using System.Collections.Generic;

namespace Syncfusion.Office
{
    /// <summary>Equations stacked in rows (eqArr).</summary>
    internal class OfficeMathEquationArray : OfficeMathFunctionBase
    {
        internal OfficeMathEquationArray() : base(MathFunctionType.EquationArray) { }

        internal List<OfficeMath> Equation { get; } = new List<OfficeMath>();
        internal MathVerticalAlignment VerticalAlignment { get; set; }
        internal bool ExpandEquationContainer { get; set; }
        internal int RowSpacingRule { get; set; }
        internal float RowSpacing { get; set; }

        internal OfficeMath AddEquation()
        {
            // NewMath sets this array as the row's owner before the row is appended.
            OfficeMath math = NewMath();
            Equation.Add(math);
            return math;
        }
    }
}
