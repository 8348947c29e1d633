/*
 * Exercises the Syncfusion DocIO table model in memory: building the column grid from cell widths,
 * growing it to fit spans, folding horizontal merges, joining two tables, counting vertical
 * merges, and resolving padding, borders and style formats for a cell. Each test builds its rows
 * through MakeTable, then calls the grid or merge method under test before it asserts on spans,
 * offsets or resolved values.
 */
using System.Drawing;
using Syncfusion.DocIO.DLS;
using Xunit;

namespace docToPDF.Tests.Model
{
    public class TableModelTests
    {
        /// <summary>
        /// Builds a table not attached to any body, with one row per array and one cell per width
        /// in points; the tests call UpdateTableGrid or UpdateGridSpan themselves before they read
        /// TableGrid or GridSpan.
        /// </summary>
        private static WTable MakeTable(WordDocument doc, params float[][] rows)
        {
            WTable table = new WTable(doc);
            foreach (float[] widths in rows)
            {
                WTableRow row = table.AddRow(false, false);
                foreach (float w in widths)
                    row.AddCell(false).CellFormat.CellWidth = w;
            }
            return table;
        }

        [Fact]
        public void GridIsBuiltFromCellWidthsAndSpansFollow()
        {
            WTable table = MakeTable(new WordDocument(), new[] { 100f, 100f }, new[] { 200f });
            // The rows are 100+100 and 200 points wide, so they share edges at 100 and 200 points.
            // The grid gets one column per edge, stored in twentieths of a point, so those edges
            // become 2000 and 4000. The single 200-point cell then spans both columns.
            table.UpdateTableGrid(true, false);
            Assert.Equal(2, table.TableGrid.Count);
            Assert.Equal(2000f, table.TableGrid[0].EndOffset);
            Assert.Equal(4000f, table.TableGrid[1].EndOffset);
            Assert.Equal(2, table.Rows[1].Cells[0].GridSpan);
            Assert.Equal(1, table.Rows[0].Cells[1].GridSpan);
        }

        [Fact]
        public void GridGrowsToHoldEverySpan()
        {
            WTable table = MakeTable(new WordDocument(), new[] { 50f, 50f, 50f });
            // AddColumns gives the grid only an edge at 1000, which is 50 points. UpdateGridSpan
            // must extend the grid so the row's three 50-point cells fit, with the last column
            // ending at 3000 for 150 points.
            table.TableGrid.AddColumns(1000);
            table.UpdateGridSpan();
            Assert.Equal(3, table.TableGrid.Count);
            Assert.Equal(3000f, table.TableGrid[2].EndOffset);
        }

        [Fact]
        public void ContinuedHorizontalMergeJoinsItsStartCell()
        {
            WTable table = MakeTable(new WordDocument(), new[] { 60f, 40f, 30f });
            // The 60-point start cell absorbs the 40-point continue cell. The row keeps two cells:
            // the first is 100 points wide and spans two grid columns, and its merge flag then
            // reads None.
            table.Rows[0].Cells[0].CellFormat.HorizontalMerge = CellMerge.Start;
            table.Rows[0].Cells[1].CellFormat.HorizontalMerge = CellMerge.Continue;
            table.RemoveUnwantedHorizontalMergeCells(table);
            WTableCell first = table.Rows[0].Cells[0];
            Assert.Equal(2, table.Rows[0].Cells.Count);
            Assert.Equal(100f, first.Width);
            Assert.Equal(2, first.GridSpan);
            Assert.Equal(CellMerge.None, first.CellFormat.HorizontalMerge);
        }

        [Fact]
        public void MergedTableTakesRowsAndDropsTheOther()
        {
            WordDocument doc = new WordDocument();
            WTextBody body = new WTextBody(doc, null);
            WTable a = MakeTable(doc, new[] { 100f }), b = MakeTable(doc, new[] { 50f, 50f });
            // Each table gets its own grid before the merge. Afterwards a's 100-point cell spans
            // two columns, so the merged grid holds b's 50-point edge as well as a's.
            a.UpdateTableGrid(true, false);
            b.UpdateTableGrid(true, false);
            // The cell spacing set on b survives only on b's rows after the merge: row 1, which
            // came from b, reports 2, while row 0 from a keeps 0.
            b.TableFormat.CellSpacing = 2;
            body.ChildEntities.Add(a);
            body.ChildEntities.Add(b);
            // MergeTables appends b's rows to a and takes b out of the body, so the body is left
            // with a single child entity.
            a.MergeTables(b);
            Assert.Equal(1, body.ChildEntities.Count);
            Assert.Equal(2, a.Rows.Count);
            Assert.Equal(2, a.Rows[0].Cells[0].GridSpan);
            Assert.Equal(2f, a.Rows[1].RowFormat.CellSpacing);
            Assert.Equal(0f, a.Rows[0].RowFormat.CellSpacing);
        }

        [Fact]
        public void RowSpanCountsContinuedVerticalMerges()
        {
            WTable table = MakeTable(new WordDocument(), new[] { 10f, 10f }, new[] { 10f, 10f }, new[] { 10f, 10f });
            // Row 0 starts a vertical merge in column 1 and row 1 continues it. Row 2 does not
            // continue it, so the span stops at 2, and a cell with no vertical merge counts as 1.
            table.Rows[0].Cells[1].CellFormat.VerticalMerge = CellMerge.Start;
            table.Rows[1].Cells[1].CellFormat.VerticalMerge = CellMerge.Continue;
            Assert.Equal(2, table.GetRowSpan(table.Rows[0].Cells[1]));
            Assert.Equal(1, table.GetRowSpan(table.Rows[0].Cells[0]));
        }

        [Fact]
        public void CellMarginsComeFromCellRowTableThenDefault()
        {
            WTable table = MakeTable(new WordDocument(), new[] { 10f, 10f });
            WTableCell a = table.Rows[0].Cells[0], b = table.Rows[0].Cells[1];
            // With no padding set on the cell or the table, the left padding falls back to 5.4
            // points.
            Assert.Equal(5.4f, a.GetLeftPadding());
            table.TableFormat.Paddings.Left = 3;
            // The cell's own padding of 1 wins over the table's 3. Cell b has none of its own, so
            // it takes 3 from the table.
            a.CellFormat.Paddings.Left = 1;
            Assert.Equal(1f, a.GetLeftPadding());
            Assert.Equal(3f, b.GetLeftPadding());
        }

        [Fact]
        public void NamedStyleGivesTableFormatsAndConditionalFormatsByPosition()
        {
            WordDocument doc = new WordDocument();
            // GetConditionalFormat creates or returns the format for a name, and the cells later
            // hand back these same instances.
            WTableStyle style = new WTableStyle(doc) { Name = "Grid" };
            doc.Styles.Add(style);
            style.TableFormat.Borders.Top.BorderType = BorderStyle.Single;
            style.TableFormat.Paddings.Left = 2;
            style.CellFormat.VerticalAlignment = VerticalAlignment.Bottom;
            ConditionalFormat first = style.GetConditionalFormat("firstRow"), band = style.GetConditionalFormat("band1Horz");
            WTable table = MakeTable(doc, new[] { 10f }, new[] { 10f }, new[] { 10f }, new[] { 10f });
            table.DocxTableFormat.StyleName = "Grid";
            // None of these values is set on the table or its cells: the table border, the cell's
            // top border, the padding and the vertical alignment all come from the named style.
            Assert.Equal(BorderStyle.Single, table.TableFormat.Borders.Top.BorderType);
            Assert.Equal(BorderStyle.Single, table.Rows[0].Cells[0].GetCellBorder(Border.BorderPositions.Top).BorderType);
            Assert.Equal(2f, table.Rows[1].Cells[0].GetLeftPadding());
            Assert.Equal(VerticalAlignment.Bottom, table.Rows[2].Cells[0].CellFormat.VerticalAlignment);
            // Row 0 matches firstRow, and later rows alternate between two horizontal bands. Rows
            // 1 and 3 get band1Horz; row 2 would take the second band, which the style never
            // defines, so its list is empty.
            Assert.Same(first, table.Rows[0].Cells[0].GetConditionalFormats()[0]);
            Assert.Same(band, table.Rows[1].Cells[0].GetConditionalFormats()[0]);
            Assert.Empty(table.Rows[2].Cells[0].GetConditionalFormats());
            Assert.Same(band, table.Rows[3].Cells[0].GetConditionalFormats()[0]);
            // With TableLook holding NoHorizontalBanding alone, even row 0 gets no conditional
            // format, so the first-row format depends on the look as well as on the style.
            table.TableLook = TableStyleOptions.NoHorizontalBanding;
            Assert.Empty(table.Rows[0].Cells[0].GetConditionalFormats());
        }

        [Fact]
        public void CellBorderUsesOwnThenOuterOrInsideTableBorder()
        {
            WTable table = MakeTable(new WordDocument(), new[] { 10f, 10f }, new[] { 10f, 10f });
            // Outer edges take the table's side borders and inside edges take its Vertical and
            // Horizontal borders. The left edge of cell (0,0) is outer, so it is Double. The left
            // and top edges of cell (1,1) are inside, so they are Dot and Single. Its bottom is
            // the outer bottom, which is unset, so it is None.
            table.TableFormat.Borders.Left.BorderType = BorderStyle.Double;
            table.TableFormat.Borders.Vertical.BorderType = BorderStyle.Dot;
            table.TableFormat.Borders.Horizontal.BorderType = BorderStyle.Single;
            WTableCell cell = table.Rows[1].Cells[1];
            Assert.Equal(BorderStyle.Double, table.Rows[0].Cells[0].GetCellBorder(Border.BorderPositions.Left).BorderType);
            Assert.Equal(BorderStyle.Dot, cell.GetCellBorder(Border.BorderPositions.Left).BorderType);
            Assert.Equal(BorderStyle.Single, cell.GetCellBorder(Border.BorderPositions.Top).BorderType);
            Assert.Equal(BorderStyle.None, cell.GetCellBorder(Border.BorderPositions.Bottom).BorderType);
            // A border set on the cell itself overrides the table's inside border.
            cell.CellFormat.Borders.Top.BorderType = BorderStyle.Triple;
            Assert.Equal(BorderStyle.Triple, cell.GetCellBorder(Border.BorderPositions.Top).BorderType);
        }
    }
}
