namespace Syncfusion.OfficeChart.Interfaces
{
    /// <summary>A range that may join several blocks of cells.</summary>
    internal interface ICombinedRange : IRange
    {
    }
}
