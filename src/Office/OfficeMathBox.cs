/*
 * Box function around one argument created in the constructor, with three independent flags that
 * all start false.
 */
namespace Syncfusion.Office
{
    internal class OfficeMathBox : OfficeMathFunctionBase
    {
        internal OfficeMathBox() : base(MathFunctionType.Box)
        {
            Equation = NewMath();
        }

        internal bool OperatorEmulator { get; set; }
        internal bool NoBreak { get; set; }
        internal bool Differential { get; set; }
        internal OfficeMath Equation { get; }
    }
}
