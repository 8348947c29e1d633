namespace Syncfusion.OfficeChart.Interfaces
{
    /// <summary>Marks objects whose formulas refer to cells.</summary>
    internal interface IReparse
    {
    }
}
