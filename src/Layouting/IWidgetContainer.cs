namespace Syncfusion.Layouting
{
    /// <summary>A widget that holds other widgets (paragraph, text body, cell ...).</summary>
    internal interface IWidgetContainer : IWidget
    {
    }
}
