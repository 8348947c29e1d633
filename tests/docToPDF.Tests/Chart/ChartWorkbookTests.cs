/*
 * Tests chart parsing and formula evaluation against a spreadsheet fixture loaded from the Data
 * folder beside this source file. Chart tests feed literal chart XML to a parser together with the
 * loaded workbook, then check what ends up on the chart object: cached values, values read from
 * cells, names and titles. Formula tests read computed cell values, edit cells and check that
 * dependent results follow, check relative-reference shifting, and evaluate single formulas on a
 * small sheet built in code. Each test loads its own workbook, so edits do not carry over between
 * tests.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Syncfusion.OfficeChart;
using Syncfusion.OfficeChart.Implementation;
using Syncfusion.OfficeChart.Implementation.Charts;
using Syncfusion.OfficeChart.Implementation.XmlSerialization;
using Syncfusion.OfficeChart.Implementation.XmlSerialization.Charts;
using Xunit;

namespace docToPDF.Tests.Chart
{
    public class ChartWorkbookTests
    {
        // ChartData.xlsx (saved by LibreOffice Calc): Sheet1 A1:C4 Region/Sales/Note rows North 10 alpha,
        // South 20.5 beta, West =Prices!B2*3 gamma; row 5-6 formulas with the values Calc computed; name Sales = Sheet1!$B$2:$B$4.
        private const string BarChart = @"<c:chartSpace xmlns:c='http://schemas.openxmlformats.org/drawingml/2006/chart' xmlns:a='http://schemas.openxmlformats.org/drawingml/2006/main' xmlns:r='http://schemas.openxmlformats.org/officeDocument/2006/relationships'>
<c:chart><c:title><c:tx><c:rich><a:p><a:r><a:t>Quarterly </a:t></a:r><a:r><a:t>sales</a:t></a:r></a:p></c:rich></c:tx></c:title><c:plotArea><c:barChart><c:barDir val='bar'/><c:grouping val='stacked'/>
<c:ser><c:tx><c:strRef><c:f>Sheet1!$B$1</c:f><c:strCache><c:pt idx='0'><c:v>Cached</c:v></c:pt></c:strCache></c:strRef></c:tx>
<c:cat><c:strRef><c:f>Sheet1!$A$2:$A$4</c:f><c:strCache><c:ptCount val='3'/><c:pt idx='0'><c:v>N</c:v></c:pt><c:pt idx='2'><c:v>W</c:v></c:pt></c:strCache></c:strRef></c:cat>
<c:val><c:numRef><c:f>Sheet1!$B$2:$B$4</c:f><c:numCache><c:ptCount val='3'/><c:pt idx='0'><c:v>1</c:v></c:pt><c:pt idx='1'><c:v>2</c:v></c:pt><c:pt idx='2'><c:v>3</c:v></c:pt></c:numCache></c:numRef></c:val></c:ser></c:barChart>
<c:catAx><c:title><c:tx><c:rich><a:p><a:r><a:t>Region</a:t></a:r></a:p></c:rich></c:tx></c:title></c:catAx><c:valAx/></c:plotArea></c:chart>
<c:spPr><a:blipFill><a:blip r:embed='rId2'/></a:blipFill></c:spPr></c:chartSpace>";

        /// <summary>
        /// Describes an extended-format funnel chart. Categories and cached values live in a data
        /// block the series refers to by id 0, the series name comes from text data, and the title
        /// element is empty.
        /// </summary>
        private const string FunnelChart = @"<cx:chartSpace xmlns:cx='http://schemas.microsoft.com/office/drawing/2014/chartex'><cx:chartData><cx:data id='0'>
<cx:strDim type='cat'><cx:f>Sheet1!$A$2:$A$4</cx:f><cx:lvl ptCount='3'><cx:pt idx='0'>North</cx:pt><cx:pt idx='1'>South</cx:pt><cx:pt idx='2'>West</cx:pt></cx:lvl></cx:strDim>
<cx:numDim type='val'><cx:f>Sheet1!$B$2:$B$4</cx:f><cx:lvl ptCount='3'><cx:pt idx='0'>7</cx:pt><cx:pt idx='1'>8</cx:pt><cx:pt idx='2'>9</cx:pt></cx:lvl></cx:numDim></cx:data></cx:chartData>
<cx:chart><cx:title/><cx:plotArea><cx:plotAreaRegion><cx:series layoutId='funnel'><cx:tx><cx:txData><cx:f>Sheet1!$C$1</cx:f><cx:v>Note</cx:v></cx:txData></cx:tx><cx:dataId val='0'/></cx:series></cx:plotAreaRegion></cx:plotArea></cx:chart></cx:chartSpace>";

        /// <summary>
        /// CallerFilePath fills in this source file's path at compile time, so the fixture is found
        /// next to the sources rather than next to the build output.
        /// </summary>
        private static WorkbookImpl LoadBook([CallerFilePath] string source = null)
        {
            WorkbookImpl book = new WorkbookImpl();
            using (FileStream stream = File.OpenRead(Path.Combine(Path.GetDirectoryName(source), "Data", "ChartData.xlsx")))
                book.DataHolder.ParseDocument(stream);
            return book;
        }

        private static XmlReader Reader(string xml)
        {
            return XmlReader.Create(new StringReader(xml));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void BarChartSeriesComeFromEmbeddedWorkbookOrCache(bool external)
        {
            ChartImpl chart = new ChartImpl { HasExternalWorkbook = external };
            MemoryStream picture = new MemoryStream();
            chart.RelationPreservedStreamCollection["rId2"] = picture;
            RelationCollection relations = new RelationCollection { { "rId2", new Relation("../media/image1.png", "image") } };
            // As the expected results below show, with an external workbook the series keeps only
            // cached data; otherwise its formulas are read from the loaded workbook.
            new ChartParser(LoadBook()).ParseChart(Reader(BarChart), chart, relations, 16);

            Assert.Equal(OfficeChartType.Bar_Stacked, chart.ChartType);
            Assert.Equal("Quarterly sales", chart.ChartTitle);
            Assert.Equal("Region", chart.CategoryAxisTitle);
            // The stream stored under the relation id must afterwards be found, as the same
            // instance, under the relation's target path.
            Assert.Same(picture, chart.RelationPreservedStreamCollection["../media/image1.png"]);
            ChartSerieImpl serie = Assert.Single(chart.Series);
            Assert.Equal("Sheet1!$B$2:$B$4", serie.ValuesFormula);
            Assert.Equal(new object[] { 1.0, 2.0, 3.0 }, serie.EnteredDirectlyValues);
            // The cache declares three points but gives only indexes 0 and 2, so the missing
            // middle label is null.
            Assert.Equal(new object[] { "N", null, "W" }, serie.EnteredDirectlyCategoryLabels);
            // Without the workbook the name falls back to the cached text; with it, Sheet1!B1 is
            // read.
            Assert.Equal(external ? "Cached" : "Sales", serie.Name);
            if (external)
                Assert.Null(serie.Values);
            else
            {
                // B4 holds =Prices!B2*3, which gives 12.
                Assert.Equal(new object[] { 10.0, 20.5, 12.0 }, serie.Values.Select(cell => cell.Value2));
                Assert.Equal(new object[] { "North", "South", "West" }, serie.CategoryLabels.Select(cell => cell.Value2));
            }
        }

        [Fact]
        public void FunnelChartKeepsCategoriesForTheChart()
        {
            ChartImpl chart = new ChartImpl();
            // The funnel's title element is empty, so the expected title below is the series name.
            new ChartExParser(LoadBook()).ParseChartEx(Reader(FunnelChart), chart, new RelationCollection());
            Assert.Equal(OfficeChartType.Funnel, chart.ChartType);
            // Category labels are kept on the chart itself, taken from the string dimension of the
            // data block.
            Assert.Equal(new object[] { "North", "South", "West" }, chart.CategoryLabelValues);
            ChartSerieImpl serie = Assert.Single(chart.Series);
            Assert.Equal("Note", serie.Name);
            Assert.Equal("Note", chart.ChartTitle);
            // Directly entered values come from the numeric cache, while Values reads the cells
            // named by the dimension's formula, so the two differ.
            Assert.Equal(new object[] { 7.0, 8.0, 9.0 }, serie.EnteredDirectlyValues);
            Assert.Equal(new object[] { 10.0, 20.5, 12.0 }, serie.Values.Select(cell => cell.Value2));
        }

        // Formula cells of the workbook: Prices!B2*3, SUM, LEFT & UPPER, VLOOKUP exact and sorted, a defined name.
        [Theory]
        [InlineData("B4")]
        [InlineData("B5")]
        [InlineData("C5")]
        [InlineData("A6")]
        [InlineData("B6")]
        [InlineData("C6")]
        public void FormulaCellGivesTheValueCalcSaved(string address)
        {
            WorksheetImpl sheet = LoadBook().Worksheets[0];
            RangeImpl cell = (RangeImpl)sheet[address];
            // Guards against an address that holds a constant, which would make the comparison
            // below pass without any formula being evaluated.
            Assert.True(sheet.HasFormula(cell.Row, cell.Column));
            Assert.Equal(sheet.GetValue(cell.Row, cell.Column), cell.Value2);
        }

        [Fact]
        public void ChangedCellIsUsedByFormulas()
        {
            WorkbookImpl book = LoadBook();
            WorksheetImpl sheet = book.Worksheets[0];
            book.CalcEngine.EnableLookupTableCaching = 5;
            // Evaluating A6 before the edits lets the engine keep results from the first lookup;
            // 20.5 is the value next to South.
            Assert.Equal(20.5, sheet["A6"].Value2);
            sheet["B2:B3"].Value2 = 1.0;
            sheet["A3"].Value2 = "East";
            // 14 equals 1 + 1 + 12, the new contents of B2:B4.
            Assert.Equal(14.0, sheet["B5"].Value2);
            // A3 no longer reads South, so the lookup must miss and give #N/A rather than a result
            // kept from before the edit.
            Assert.Equal("#N/A", sheet["A6"].Value2);
        }

        [Fact]
        public void SharedFormulaMovesRelativeReferences()
        {
            // The arguments shift relative parts by one row and two columns. A1 becomes C2 and
            // Sheet1!C3 becomes E4, while absolute $B$2 and the quoted "A1" stay; in A$1:$C1 only
            // the unanchored column A and row 1 move.
            Assert.Equal("C2+$B$2+Sheet1!E4&\"A1\"+SUM(C$1:$C2)", Excel2007Parser.MoveFormula("A1+$B$2+Sheet1!C3&\"A1\"+SUM(A$1:$C1)", 1, 2));
        }

        [Theory]
        [InlineData("LOOKUP(2,A1:A3)", "2")]
        [InlineData("LOOKUP(3,A1:A3,B1)", "z")]
        [InlineData("LOOKUP(2,A1:A3,B1:B3)", "y")]
        [InlineData("LOOKUP(2,A1:B3)", "y")]
        [InlineData("LOOKUP(\"y\",B1:B3,A1:A3)", "2")]
        [InlineData("LOOKUP(2,{1,2,3})", "2")]
        [InlineData("VLOOKUP(2,A1:B3,2,FALSE)", "y")]
        [InlineData("LEFT(C1,3)", "Hel")]
        [InlineData("LEFT(\"Hello\")", "H")]
        [InlineData("LEFT(C1,2.5)", "He")]
        [InlineData("SUMPRODUCT(A1:A3,A1:A3)", "14")]
        [InlineData("SUMPRODUCT(A1:A3*A1:A3)", "14")]
        [InlineData("SUMPRODUCT(-2,3)", "-6")]
        [InlineData("DOLLAR(1234.567)", "$1,234.57")]
        [InlineData("DOLLAR(1250,-2)", "$1,300")]
        [InlineData("FIXED(1234.567,1,TRUE)", "1234.6")]
        [InlineData("FIXED(25,-1)", "30")]
        [InlineData("CHOOSE(2,\"a\",\"b\")", "b")]
        [InlineData("LOWER(\"AbC\")", "abc")]
        [InlineData("UPPER(C1)", "HELLO")]
        [InlineData("T(C1)&T(A1)", "Hello")]
        [InlineData("COLUMN(C5)+ROW(C5)", "8")]
        [InlineData("COLUMN()*10+ROW()", "51")]
        [InlineData("SUM(A1:A3,10)", "16")]
        [InlineData("N(TRUE)+ISNUMBER(A1)", "2")]
        [InlineData("ISLOGICAL(B1)", "False")]
        [InlineData("2+3*4^2-(1+1)", "48")]
        [InlineData("-2^2&50%", "40.5")]
        [InlineData("A2>=2", "True")]
        [InlineData("10/0", "#DIV/0!")]
        [InlineData("A1+B1", "#VALUE!")]
        [InlineData("NOSUCH(1)", "#NAME?")]
        [InlineData("LEFT(\"a\",1,2)", "wrong number of arguments")]
        [InlineData("ROW(A1,A2)", "wrong number of arguments")]
        [InlineData("CHOOSE(1)", "wrong number of arguments")]
        public void EngineComputesFunctionsAndOperators(string formula, string expected)
        {
            // Formatting functions such as DOLLAR and FIXED depend on the thread culture, so it is
            // pinned to en-US and restored in finally even when an assertion fails.
            CultureInfo culture = CultureInfo.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                WorkbookImpl book = new WorkbookImpl();
                WorksheetImpl sheet = book.AddWorksheet("Sheet1");
                // Every case uses the same sheet layout: A1:A3 hold 1 to 3, B1:B3 hold x, y and z,
                // and C1 holds Hello; the formula goes into E1.
                string[] text = { "x", "y", "z" };
                for (int row = 1; row <= 3; row++)
                {
                    sheet.SetValue(row, 1, (double)row);
                    sheet.SetValue(row, 2, text[row - 1]);
                }
                sheet.SetValue(1, 3, "Hello");
                sheet.SetFormula(1, 5, formula, false);
                // Results are compared as invariant text, so booleans read True or False and
                // errors or argument-count messages compare as strings. For example,
                // COLUMN()*10+ROW() in E1 gives 5*10+1 = 51, and -2^2&50% joins 4 and 0.5 into
                // 40.5.
                Assert.Equal(expected, Convert.ToString(sheet["E1"].Value2, CultureInfo.InvariantCulture));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
