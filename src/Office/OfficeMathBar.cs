namespace Syncfusion.Office
{
    internal class OfficeMathBar : OfficeMathFunctionBase
    {
        internal OfficeMathBar() : base(MathFunctionType.Bar)
        {
            Equation = NewMath();
        }

        /// <summary>True for a bar above the base; the default bar is below.</summary>
        internal bool BarTop { get; set; }
        internal OfficeMath Equation { get; }
    }
}
