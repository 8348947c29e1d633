using System.Collections.Generic;
using System.IO;

namespace Syncfusion.OfficeChart.Implementation.Charts
{
    /// <summary>A chart read from a chart part: its type, titles and series.</summary>
    internal class ChartImpl : IOfficeChart
    {
        internal OfficeChartType ChartType { get; set; }
        internal string ChartTitle { get; set; }
        internal string CategoryAxisTitle { get; set; }
        internal string ValueAxisTitle { get; set; }
        internal List<ChartSerieImpl> Series { get; } = new List<ChartSerieImpl>();
        /// <summary>Category labels shared by all series (2016 charts keep them once for the chart).</summary>
        internal object[] CategoryLabelValues { get; set; }
        /// <summary>True when the chart's data is not in an embedded workbook.</summary>
        internal bool HasExternalWorkbook { get; set; }
        /// <summary>Parts that belong to the chart (embedded workbook, styles, colours, user shapes) by relation target.</summary>
        internal Dictionary<string, Stream> ChartIteams { get; } = new Dictionary<string, Stream>();
        /// <summary>Pictures of the chart, by relation id until the chart part is read and then by target.</summary>
        internal Dictionary<string, Stream> RelationPreservedStreamCollection { get; } = new Dictionary<string, Stream>();
        internal IOfficeChartToImageConverter ChartToImageConverter { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        public void SaveAsImage(Stream imageAsStream)
        {
            if (ChartToImageConverter != null)
                ChartToImageConverter.SaveAsImage(this, imageAsStream);
        }
    }
}
