/*
 * Single sub- or superscript function: ScriptType, fixed at construction, picks the side, while
 * Type always reports SubSuperscript; the base and script arguments are created here.
 */
namespace Syncfusion.Office
{
    internal class OfficeMathScript : OfficeMathFunctionBase, IOfficeMathScript
    {
        internal OfficeMathScript(ScriptType scriptType) : base(MathFunctionType.SubSuperscript)
        {
            ScriptType = scriptType;
            Equation = NewMath();
            Script = NewMath();
        }

        public ScriptType ScriptType { get; }
        public OfficeMath Equation { get; }
        public OfficeMath Script { get; }
    }
}
