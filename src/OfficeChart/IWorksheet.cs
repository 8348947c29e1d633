namespace Syncfusion.OfficeChart
{
    /// <summary>A worksheet of a chart workbook.</summary>
    public interface IWorksheet
    {
    }
}
