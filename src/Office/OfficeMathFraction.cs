/*
 * Fraction with numerator and denominator arguments created by the constructor; FractionType
 * defaults to NormalFractionBar, its zero member.
 */
namespace Syncfusion.Office
{
    internal class OfficeMathFraction : OfficeMathFunctionBase
    {
        internal OfficeMathFraction() : base(MathFunctionType.Fraction)
        {
            Numerator = NewMath();
            Denominator = NewMath();
        }

        internal MathFractionType FractionType { get; set; }
        internal OfficeMath Numerator { get; }
        internal OfficeMath Denominator { get; }
    }
}
