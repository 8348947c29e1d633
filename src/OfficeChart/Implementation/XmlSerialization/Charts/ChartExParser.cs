/*
 * Reads a 2016 chart space into a ChartImpl. It first indexes the chartData data sets by id, then
 * walks the plot area's series, joining each one to its data set through dataId and taking value
 * and category points with their formulas. Pareto-line series are not added as series; they only
 * turn a clustered-column layout into the Pareto type. The chart type comes from the first kept
 * series. Axis titles, the chart title and picture relations are then read with the ChartParser
 * helpers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Syncfusion.OfficeChart.Implementation.Charts;

namespace Syncfusion.OfficeChart.Implementation.XmlSerialization.Charts
{
    /// <summary>Reads a 2016 chart part (cx:chartSpace), whose data sets are kept once for the chart and referred to by id.</summary>
    internal class ChartExParser : ChartParser
    {
        internal ChartExParser(WorkbookImpl book)
            : base(book)
        {
        }

        internal void ParseChartEx(XmlReader reader, ChartImpl chart, RelationCollection relations)
        {
            m_chart = chart;
            XElement space = XElement.Load(reader);
            Dictionary<string, XElement> data = new Dictionary<string, XElement>();
            // A later data set with the same id replaces an earlier one.
            foreach (XElement set in Excel2007Parser.Elements(Element(space, "chartData"), "data"))
                data[(string)set.Attribute("id")] = set;
            XElement chartElement = Element(space, "chart"), plotArea = Element(chartElement, "plotArea");
            List<XElement> series = Excel2007Parser.Elements(Element(plotArea, "plotAreaRegion"), "series").ToList();
            bool pareto = series.Any(s => (string)s.Attribute("layoutId") == "paretoLine");
            foreach (XElement serie in series.Where(s => (string)s.Attribute("layoutId") != "paretoLine"))
            {
                ChartSerieImpl chartSerie = new ChartSerieImpl { Name = ReadText(Element(serie, "tx")) };
                XElement dataId = Element(serie, "dataId"), set;
                // A series without a dataId, or whose id matches no data set, is still added, but
                // with no values or categories.
                if (dataId != null && data.TryGetValue((string)dataId.Attribute("val"), out set))
                    foreach (XElement dimension in set.Elements())
                    {
                        string type = (string)dimension.Attribute("type"), formula = (string)Element(dimension, "f");
                        // Only numDim dimensions are parsed as numbers; strDim points stay text.
                        object[] points = ReadPoints(Element(dimension, "lvl"), dimension.Name.LocalName == "numDim");
                        // Both "val" and "size" fill the values, so when a set holds both,
                        // whichever comes later in the XML wins.
                        if (type == "val" || type == "size")
                        {
                            chartSerie.EnteredDirectlyValues = points;
                            chartSerie.ValuesFormula = formula;
                            chartSerie.Values = GetRange(formula);
                        }
                        else if (type == "cat" || type == "x")
                        {
                            // Category points are also stored on the chart itself, so the last
                            // series that has categories sets the chart-wide labels.
                            chart.CategoryLabelValues = chartSerie.EnteredDirectlyCategoryLabels = points;
                            chartSerie.CategoriesFormula = formula;
                            chartSerie.CategoryLabels = GetRange(formula);
                        }
                    }
                // Only the first kept series decides the chart type.
                if (chart.Series.Count == 0)
                    chart.ChartType = GetChartType((string)serie.Attribute("layoutId"), pareto);
                chart.Series.Add(chartSerie);
            }
            foreach (XElement axis in Excel2007Parser.Elements(plotArea, "axis"))
                ReadAxisTitle(axis, Element(axis, "valScaling") != null);
            ReadTitle(Element(chartElement, "title"));
            KeepPictures(space, relations);
        }

        private static OfficeChartType GetChartType(string layoutId, bool pareto)
        {
            switch (layoutId)
            {
                case "clusteredColumn": return pareto ? OfficeChartType.Pareto : OfficeChartType.Histogram;
                case "waterfall": return OfficeChartType.WaterFall;
                case "funnel": return OfficeChartType.Funnel;
                case "treemap": return OfficeChartType.TreeMap;
                case "sunburst": return OfficeChartType.SunBurst;
                case "regionMap": return OfficeChartType.Map;
                // Any other layoutId, including a missing one, is taken as BoxAndWhisker.
                default: return OfficeChartType.BoxAndWhisker;
            }
        }
    }
}
