/*
 * Right sub- and superscript function. The constructor creates base, subscript and superscript
 * arguments owned by it, and Type reports RightSubSuperscript, unlike the single-script class.
 */
namespace Syncfusion.Office
{
    /// <summary>Sub- and superscript after the base (sSubSup).</summary>
    internal class OfficeMathRightScript : OfficeMathFunctionBase
    {
        internal OfficeMathRightScript() : base(MathFunctionType.RightSubSuperscript)
        {
            Equation = NewMath();
            Subscript = NewMath();
            Superscript = NewMath();
        }

        internal bool IsSkipAlign { get; set; }
        internal OfficeMath Equation { get; }
        internal OfficeMath Subscript { get; }
        internal OfficeMath Superscript { get; }
    }
}
