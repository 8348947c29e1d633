namespace Syncfusion.Layouting
{
    /// <summary>The rows of a table from a row on, after the table was split at a page end.</summary>
    internal class SplitTableWidget : IWidget
    {
        internal SplitTableWidget(IWidget table, int rowIndex) { TableWidget = table; RowIndex = rowIndex; }
        internal IWidget TableWidget { get; }
        internal int RowIndex { get; }
        public ILayoutInfo LayoutInfo => TableWidget.LayoutInfo;
        public void InitLayoutInfo() { }
    }
}
