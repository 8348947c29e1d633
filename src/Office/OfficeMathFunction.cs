namespace Syncfusion.Office
{
    /// <summary>A named function (func): name such as sin, then its argument.</summary>
    internal class OfficeMathFunction : OfficeMathFunctionBase
    {
        internal OfficeMathFunction() : base(MathFunctionType.Function)
        {
            FunctionName = NewMath();
            Equation = NewMath();
        }

        internal OfficeMath FunctionName { get; }
        internal OfficeMath Equation { get; }
    }
}
