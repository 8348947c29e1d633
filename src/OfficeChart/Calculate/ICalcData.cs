namespace Syncfusion.OfficeChart.Calculate
{
    /// <summary>Cell source the engine reads; a formula cell gives its text starting with '='.</summary>
    internal interface ICalcData
    {
        object GetValueRowCol(int row, int col);
    }
}
