namespace Syncfusion.OfficeChart.Calculate
{
    /// <summary>A cell source that knows its used area, for whole-row and whole-column references.</summary>
    internal interface ISheetData : ICalcData
    {
        int GetFirstRow();
        int GetLastRow();
        int GetFirstColumn();
        int GetLastColumn();
    }
}
