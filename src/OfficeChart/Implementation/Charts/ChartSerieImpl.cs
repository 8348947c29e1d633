namespace Syncfusion.OfficeChart.Implementation.Charts
{
    /// <summary>One data series of a chart.</summary>
    internal class ChartSerieImpl
    {
        internal string Name { get; set; }
        /// <summary>Reference of the values, such as Sheet1!$B$2:$B$5.</summary>
        internal string ValuesFormula { get; set; }
        internal string CategoriesFormula { get; set; }
        /// <summary>The values' cells in the chart workbook; null when the data is not embedded.</summary>
        internal IRange Values { get; set; }
        internal IRange CategoryLabels { get; set; }
        /// <summary>The values stored in the chart part itself.</summary>
        internal object[] EnteredDirectlyValues { get; set; }
        internal object[] EnteredDirectlyCategoryLabels { get; set; }
    }
}
