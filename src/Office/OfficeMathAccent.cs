/*
 * Accent over one argument, which the constructor creates with this accent as owner; the accent
 * character has a settable default.
 */
namespace Syncfusion.Office
{
    internal class OfficeMathAccent : OfficeMathFunctionBase, IOfficeMathAccent
    {
        internal OfficeMathAccent() : base(MathFunctionType.Accent)
        {
            Equation = NewMath();
        }

        public string AccentCharacter { get; set; } = "\u0302";
        public OfficeMath Equation { get; }
    }
}
