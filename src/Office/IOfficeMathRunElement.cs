using Syncfusion.DocIO.DLS;

namespace Syncfusion.Office
{
    /// <summary>A run of an equation: a text range (or break ...) with its math format.</summary>
    internal interface IOfficeMathRunElement : IOfficeMathFunctionBase
    {
        ParagraphItem Item { get; set; }
        OfficeMathFormat MathFormat { get; }
    }
}
