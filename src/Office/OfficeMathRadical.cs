/*
 * Radical holding a degree and a base argument, both created in the constructor; HideDegree starts
 * false.
 */
namespace Syncfusion.Office
{
    internal class OfficeMathRadical : OfficeMathFunctionBase
    {
        internal OfficeMathRadical() : base(MathFunctionType.Radical)
        {
            Degree = NewMath();
            Equation = NewMath();
        }

        internal bool HideDegree { get; set; }
        internal OfficeMath Degree { get; }
        internal OfficeMath Equation { get; }
    }
}
