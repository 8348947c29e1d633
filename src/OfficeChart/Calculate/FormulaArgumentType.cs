/*
 * Two argument kinds, Numbers and TextWithNumber, as plain enum values.
 */
namespace Syncfusion.OfficeChart.Calculate
{
    internal enum FormulaArgumentType
    {
        Numbers,
        TextWithNumber
    }
}
