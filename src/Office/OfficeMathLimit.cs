namespace Syncfusion.Office
{
    /// <summary>A base with a limit below (limLow) or above (limUpp).</summary>
    internal class OfficeMathLimit : OfficeMathFunctionBase
    {
        internal OfficeMathLimit(MathLimitType limitType) : base(MathFunctionType.Limit)
        {
            LimitType = limitType;
            Equation = NewMath();
            Limit = NewMath();
        }

        internal MathLimitType LimitType { get; }
        internal OfficeMath Equation { get; }
        internal OfficeMath Limit { get; }
    }
}
