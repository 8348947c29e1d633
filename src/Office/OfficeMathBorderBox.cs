/*
 * Box drawn around one argument, which the constructor creates and this function owns. Four flags
 * hide single sides and four add strike lines; all of them start false.
 */
namespace Syncfusion.Office
{
    internal class OfficeMathBorderBox : OfficeMathFunctionBase
    {
        internal OfficeMathBorderBox() : base(MathFunctionType.BorderBox)
        {
            Equation = NewMath();
        }

        internal bool HideTop { get; set; }
        internal bool HideBottom { get; set; }
        internal bool HideLeft { get; set; }
        internal bool HideRight { get; set; }
        internal bool StrikeHorizontal { get; set; }
        internal bool StrikeVertical { get; set; }
        internal bool StrikeDiagonalUp { get; set; }
        internal bool StrikeDiagonalDown { get; set; }
        internal OfficeMath Equation { get; }
    }
}
