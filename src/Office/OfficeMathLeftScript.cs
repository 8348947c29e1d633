/*
 * Prescript function. The constructor creates the subscript, superscript and base as three
 * separate arguments owned by this function, and the get-only properties never replace them.
 */
namespace Syncfusion.Office
{
    /// <summary>Sub- and superscript before the base (sPre).</summary>
    internal class OfficeMathLeftScript : OfficeMathFunctionBase
    {
        internal OfficeMathLeftScript() : base(MathFunctionType.LeftSubSuperscript)
        {
            Subscript = NewMath();
            Superscript = NewMath();
            Equation = NewMath();
        }

        internal OfficeMath Subscript { get; }
        internal OfficeMath Superscript { get; }
        internal OfficeMath Equation { get; }
    }
}
