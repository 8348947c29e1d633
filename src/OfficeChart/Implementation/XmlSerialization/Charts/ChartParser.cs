/*
 * Parses a classic chart part into a ChartImpl. ParseChart loads the chart space and takes the
 * type from the first chart group in the plot area. For each series it reads the name, the values
 * and the categories: the cached points stored in the part, plus the matching cells of the
 * embedded workbook through GetRange unless the chart's data is external. Axis titles and the
 * chart title are read after the series, because a title without text falls back on the sole
 * series' name. The helpers are protected so that ChartExParser can reuse them, and m_chart must
 * be set before any of them runs.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Syncfusion.OfficeChart.Implementation.Charts;

namespace Syncfusion.OfficeChart.Implementation.XmlSerialization.Charts
{
    /// <summary>Reads a chart part (c:chartSpace) into a ChartImpl, taking data from the chart workbook when it is embedded.</summary>
    internal class ChartParser
    {
        protected WorkbookImpl m_book;
        /// <summary>
        /// Set at the start of each parse call; ReadTitle, ReadAxisTitle, GetRange and KeepPictures
        /// all read it.
        /// </summary>
        protected ChartImpl m_chart;

        internal ChartParser(WorkbookImpl book)
        {
            m_book = book;
        }

        /// <summary>Reads the chart type, titles and series; version is the document's application version.</summary>
        internal void ParseChart(XmlReader reader, ChartImpl chart, RelationCollection relations, double version)
        {
            m_chart = chart;
            XElement space = XElement.Load(reader);
            XElement chartElement = Element(space, "chart"), plotArea = Element(chartElement, "plotArea");
            // Chart groups are plot-area children whose local name ends in "Chart", such as
            // barChart or lineChart; a missing plot area gives no groups.
            foreach (XElement group in plotArea == null ? Enumerable.Empty<XElement>() : plotArea.Elements().Where(e => e.Name.LocalName.EndsWith("Chart")))
            {
                // The type is taken from a group only while no series have been added, so groups
                // before the first one with series can set it too.
                if (chart.Series.Count == 0)
                    chart.ChartType = GetChartType(group);
                foreach (XElement serie in Excel2007Parser.Elements(group, "ser"))
                {
                    ChartSerieImpl chartSerie = new ChartSerieImpl { Name = ReadText(Element(serie, "tx")) };
                    string formula;
                    // Scatter and bubble series keep values in yVal and categories in xVal instead
                    // of val and cat.
                    chartSerie.EnteredDirectlyValues = ReadData(Element(serie, "val") ?? Element(serie, "yVal"), out formula);
                    chartSerie.ValuesFormula = formula;
                    chartSerie.Values = GetRange(formula);
                    chartSerie.EnteredDirectlyCategoryLabels = ReadData(Element(serie, "cat") ?? Element(serie, "xVal"), out formula);
                    chartSerie.CategoriesFormula = formula;
                    chartSerie.CategoryLabels = GetRange(formula);
                    chart.Series.Add(chartSerie);
                }
            }
            // Every plot-area child is passed; children without a title give null text and change
            // nothing, and only valAx counts as a value axis.
            foreach (XElement axis in plotArea == null ? Enumerable.Empty<XElement>() : plotArea.Elements())
                ReadAxisTitle(axis, axis.Name.LocalName == "valAx");
            ReadTitle(Element(chartElement, "title"));
            KeepPictures(space, relations);
        }

        private static OfficeChartType GetChartType(XElement group)
        {
            string name = group.Name.LocalName, grouping = Value(group, "grouping");
            // A barChart with barDir "bar" and grouping "clustered" becomes "Bar_Clustered", with
            // "stacked" it becomes "Bar_Stacked", and a lineChart with "standard" becomes just
            // "Line".
            string kind = name.StartsWith("bar") ? (Value(group, "barDir") == "bar" ? "Bar" : "Column") : name.StartsWith("line") ? "Line" : name.StartsWith("area") ? "Area" : null;
            if (kind != null)
                return (OfficeChartType)Enum.Parse(typeof(OfficeChartType), kind + (grouping == "stacked" ? "_Stacked" : grouping == "percentStacked" ? "_Stacked_100" : kind == "Bar" || kind == "Column" ? "_Clustered" : string.Empty));
            // Any group name not matched here, including pie3DChart and ofPieChart, becomes Pie.
            return name.StartsWith("doughnut") ? OfficeChartType.Doughnut : name.StartsWith("scatter") ? OfficeChartType.Scatter_Markers
                : name.StartsWith("radar") ? OfficeChartType.Radar : name.StartsWith("bubble") ? OfficeChartType.Bubble
                : name.StartsWith("stock") ? OfficeChartType.Stock_HighLowClose : name.StartsWith("surface") ? OfficeChartType.Surface_3D : OfficeChartType.Pie;
        }

        protected static XElement Element(XElement parent, string localName)
        {
            return Excel2007Parser.Element(parent, localName);
        }

        private static string Value(XElement parent, string localName)
        {
            XElement element = Element(parent, localName);
            // A missing element or val attribute gives null.
            return element == null ? null : (string)element.Attribute("val");
        }

        /// <summary>The chart title; a title without text shows the only series' name, or "Chart Title".</summary>
        protected void ReadTitle(XElement title)
        {
            // Without a title element ChartTitle stays unchanged; a title with no text shows the
            // sole series' name, or "Chart Title" when there are several series or the name is
            // null.
            if (title != null)
                m_chart.ChartTitle = ReadText(Element(title, "tx")) ?? (m_chart.Series.Count == 1 && m_chart.Series[0].Name != null ? m_chart.Series[0].Name : "Chart Title");
        }

        protected void ReadAxisTitle(XElement axis, bool valueAxis)
        {
            string text = ReadText(Element(Element(axis, "title"), "tx"));
            // The ?? keeps the first title found for each axis kind, so later axes cannot replace
            // it.
            if (text != null && valueAxis)
                m_chart.ValueAxisTitle = m_chart.ValueAxisTitle ?? text;
            else if (text != null)
                m_chart.CategoryAxisTitle = m_chart.CategoryAxisTitle ?? text;
        }

        /// <summary>Text of rich text, or of a cell reference (read from the workbook when it is there, else the cache), or a plain value.</summary>
        protected string ReadText(XElement text)
        {
            if (text == null)
                return null;
            XElement rich = Element(text, "rich");
            if (rich != null)
                return string.Join("\n", Excel2007Parser.Elements(rich, "p").Select(p => string.Concat(p.Descendants().Where(e => e.Name.LocalName == "t").Select(e => e.Value))));
            // The text may sit in strRef (classic), in txData (2016), or directly in the element.
            XElement source = Element(text, "strRef") ?? Element(text, "txData") ?? text;
            IRange range = GetRange((string)Element(source, "f"));
            if (range != null)
                return string.Join(" ", range.Select(cell => Convert.ToString(cell.Value2)));
            // Without workbook cells, a direct v is used, else the first cached point's v.
            return (string)(Element(source, "v") ?? Element(Element(Element(source, "strCache"), "pt"), "v"));
        }

        /// <summary>Reads a data reference (numRef, strRef, multiLvlStrRef, numLit, strLit): its formula and cached points.</summary>
        protected static object[] ReadData(XElement data, out string formula)
        {
            // The reference element is the first child of val or cat, for example numRef or
            // strLit.
            XElement source = data == null ? null : data.Elements().FirstOrDefault();
            formula = (string)Element(source, "f");
            if (source == null)
                return null;
            // Literals hold their points directly, while references keep them in a child whose
            // name ends in Cache (numCache, strCache, multiLvlStrCache).
            XElement cache = source.Name.LocalName.EndsWith("Lit") ? source : source.Elements().FirstOrDefault(e => e.Name.LocalName.EndsWith("Cache"));
            // A multi-level cache is read through its lvl child when one exists; only num-prefixed
            // sources are parsed as numbers.
            return ReadPoints(Element(cache, "lvl") ?? cache, source.Name.LocalName.StartsWith("num"));
        }

        /// <summary>Points of a cache by index; numbers as double.</summary>
        protected static object[] ReadPoints(XElement cache, bool numeric)
        {
            if (cache == null)
                return null;
            XElement countElement = Element(cache, "ptCount");
            // The count comes from a ptCount attribute (2016 lvl elements) or else a ptCount
            // child's val; with neither it is 0.
            int count = (int?)cache.Attribute("ptCount") ?? (countElement == null ? 0 : (int)countElement.Attribute("val"));
            var points = Excel2007Parser.Elements(cache, "pt").Select(pt => new { Index = (int)pt.Attribute("idx"), Text = (string)Element(pt, "v") ?? pt.Value }).ToList();
            // The array covers both the declared count and the highest idx. With ptCount 3 and
            // points at idx 0 and 2, the result is [a, null, c]; a point at idx 5 stretches it to
            // length 6.
            object[] values = new object[Math.Max(count, points.Count == 0 ? 0 : points.Max(p => p.Index) + 1)];
            double number;
            foreach (var point in points)
                values[point.Index] = numeric && double.TryParse(point.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : (object)point.Text;
            return values;
        }

        protected IRange GetRange(string formula)
        {
            // No cells are looked up when there is no formula or when the data lives in an
            // external workbook.
            return formula == null || m_chart.HasExternalWorkbook ? null : m_book.GetRange(formula);
        }

        /// <summary>Pictures the chart refers to move from their relation id to their target, so they outlive the id clean-up.</summary>
        protected void KeepPictures(XElement space, RelationCollection relations)
        {
            // Every attribute named embed anywhere under the chart space is checked, whatever its
            // namespace.
            foreach (XAttribute embed in space.Descendants().Attributes().Where(a => a.Name.LocalName == "embed"))
            {
                Relation relation;
                Stream stream;
                // A picture is copied only when its id names a known relation and a stream is
                // stored under that id; the id entry itself stays in place.
                if (relations.TryGetValue(embed.Value, out relation) && m_chart.RelationPreservedStreamCollection.TryGetValue(embed.Value, out stream))
                    m_chart.RelationPreservedStreamCollection[relation.Target] = stream;
            }
        }
    }
}
