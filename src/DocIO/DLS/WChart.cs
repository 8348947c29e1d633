using Syncfusion.OfficeChart;
using Syncfusion.OfficeChart.Implementation;
using Syncfusion.OfficeChart.Implementation.Charts;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>A chart: the chart read from its part and the workbook that holds its data.</summary>
    internal class WChart : ShapeBase
    {
        private ChartImpl m_chart = new ChartImpl();
        private WorkbookImpl m_workbook = new WorkbookImpl();

        internal WChart(WordDocument doc) : base(doc) { }

        public override EntityType EntityType => EntityType.Chart;
        internal IOfficeChart OfficeChart => m_chart;
        internal WorkbookImpl Workbook => m_workbook;
        /// <summary>The chart is a chartEx (Office 2016) chart.</summary>
        internal bool Is2016Chart { get; set; }
        /// <summary>Name of the embedded workbook among DocxProps.</summary>
        internal string InternalDataPath { get; set; }
        internal string ExternalDataPath { get; set; }
        internal bool IsExternalRelation { get; set; }
        /// <summary>Name of the chart's user shapes part among DocxProps.</summary>
        internal string UserShapes { get; set; }

        /// <summary>Hands the chart the document's chart-to-image converter before it is drawn.</summary>
        internal void InitializeOfficeChartToImageConverter()
        {
            m_chart.ChartToImageConverter = Document.ChartToImageConverter;
        }
    }
}
