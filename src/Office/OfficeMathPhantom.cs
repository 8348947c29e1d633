/*
 * Phantom over one argument, with a Show flag that starts true and four size and transparency
 * flags that start false.
 */
namespace Syncfusion.Office
{
    internal class OfficeMathPhantom : OfficeMathFunctionBase
    {
        internal OfficeMathPhantom() : base(MathFunctionType.Phantom)
        {
            Equation = NewMath();
        }

        internal bool Show { get; set; } = true;
        internal bool ZeroWidth { get; set; }
        internal bool ZeroAscent { get; set; }
        internal bool ZeroDescent { get; set; }
        internal bool Transparent { get; set; }
        internal OfficeMath Equation { get; }
    }
}
