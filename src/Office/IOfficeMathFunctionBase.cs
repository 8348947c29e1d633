using Syncfusion.DocIO.DLS;

namespace Syncfusion.Office
{
    /// <summary>One function (fraction, radical, run ...) of an equation.</summary>
    internal interface IOfficeMathFunctionBase
    {
        MathFunctionType Type { get; }
        /// <summary>Character format of the function's own characters (ctrlPr).</summary>
        WCharacterFormat ControlProperties { get; set; }
        OfficeMath OwnerMath { get; set; }
    }
}
