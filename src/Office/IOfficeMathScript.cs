namespace Syncfusion.Office
{
    /// <summary>A base with one subscript or superscript (sSub, sSup).</summary>
    internal interface IOfficeMathScript : IOfficeMathFunctionBase
    {
        ScriptType ScriptType { get; }
        OfficeMath Equation { get; }
        OfficeMath Script { get; }
    }
}
