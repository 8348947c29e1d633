namespace Syncfusion.OfficeChart
{
    /// <summary>Row or column grouping information.</summary>
    public interface IOutline
    {
    }
}
