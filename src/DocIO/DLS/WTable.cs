/*
 * Keeps a table's rows over a grid of column end offsets in twips, and keeps each row's
 * GridBefore, GridSpan and GridAfter counts matched to that grid. UpdateTableGrid rebuilds the
 * grid from cell widths in points (times 20). UpdateGridSpan only appends columns. MergeTables
 * pools two grids and remaps spans. BuildGrid turns edge offsets into sorted, distinct column
 * ends, and CountColumns counts the columns ending in a range; both serve all three. The grid
 * field is replaced only after every row is remapped, because width lookups may still read the old
 * grid.
 */
using System;
using System.Collections.Generic;

namespace Syncfusion.DocIO.DLS
{
    internal class WTable : TextBodyItem, IWTable
    {
        private WRowCollection m_rows;
        private RowFormat m_tableFormat;
        private WTableColumnCollection m_grid = new WTableColumnCollection();
        private DocxTableFormat m_docxTableFormat;

        internal WTable(WordDocument doc) : base(doc)
        {
            m_rows = new WRowCollection(this);
            m_tableFormat = new RowFormat(doc, this);
            IsAllRowsHaveSameCellCount = true;
        }

        public override EntityType EntityType => EntityType.Table;
        public WRowCollection Rows => m_rows;
        /// <summary>The table-level format (tblPr); rows inherit from it.</summary>
        public RowFormat TableFormat => m_tableFormat;
        /// <summary>
        /// Made on first read around the table format; until then TableStyle reads null.
        /// </summary>
        internal DocxTableFormat DocxTableFormat => m_docxTableFormat ?? (m_docxTableFormat = new DocxTableFormat(m_tableFormat));
        internal PreferredWidth PreferredTableWidth => m_tableFormat.PreferredWidth;
        /// <summary>The grid columns (tblGrid), offsets in twips.</summary>
        internal WTableColumnCollection TableGrid => m_grid;
        internal WTableRow FirstRow => m_rows.Count > 0 ? m_rows[0] : null;
        internal WTableRow LastRow => m_rows.Count > 0 ? m_rows[m_rows.Count - 1] : null;
        internal WTableCell LastCell => LastRow != null && LastRow.Cells.Count > 0 ? LastRow.Cells[LastRow.Cells.Count - 1] : null;

        /// <summary>The table style whose formats the table's formats fall back on.</summary>
        internal WTableStyle TableStyle => m_docxTableFormat?.Style;
        /// <summary>Which conditional formats of the style the table shows.</summary>
        internal TableStyleOptions TableLook { get; set; } = TableStyleOptions.Default;
        internal bool IsAllCellsHavePointWidth { get; set; }
        internal bool HasOnlyParagraphs { get; set; }
        internal bool HasOnlyHorizontalText { get; set; }
        internal bool IsAllRowsHaveSameCellCount { get; set; }
        /// <summary>The tblGrid element was empty.</summary>
        internal bool IsTableGridCorrupted { get; set; }
        /// <summary>Cell widths given as percentages are shared out from the client width.</summary>
        internal bool IsUpdateCellWidthByPartitioning { get; set; }

        /// <summary>A table held in a frame: its first paragraph carries the frame properties.</summary>
        internal bool IsFrame
        {
            get
            {
                WTableCell cell = FirstRow != null && FirstRow.Cells.Count > 0 ? FirstRow.Cells[0] : null;
                return cell != null && cell.Paragraphs.Count > 0 && cell.Paragraphs[0].ParagraphFormat.IsFrame;
            }
        }

        /// <summary>Adds a row; it copies the last row's format and, when asked, as many empty cells.</summary>
        internal WTableRow AddRow(bool isCopyFormat, bool autoPopulateCells)
        {
            // The last row is read before the new one is added. On an empty table nothing is
            // copied and no cells are made.
            WTableRow last = LastRow, row = new WTableRow(Document);
            if (isCopyFormat && last != null)
                row.RowFormat.ImportContainer(last.RowFormat);
            m_rows.Add(row);
            if (autoPopulateCells && last != null)
                foreach (WTableCell src in last.Cells)
                {
                    WTableCell cell = row.AddCell(false);
                    if (isCopyFormat) cell.CellFormat.ImportContainer(src.CellFormat);
                    cell.AddParagraph();
                }
            return row;
        }

        /// <summary>Moves the rows of a following table into this one and removes that table.</summary>
        internal void MergeTables(WTable table)
        {
            // Both grids start at 0 at the table's left edge, so their ends can be pooled.
            // Example: ends 1440, 2880 and 2000, 2880 give 1440, 2000, 2880, and a cell that
            // spanned 0 to 2880 now spans 3.
            List<float> offsets = new List<float>();
            foreach (WTableColumn c in m_grid) offsets.Add(c.EndOffset);
            foreach (WTableColumn c in table.m_grid) offsets.Add(c.EndOffset);
            WTableColumnCollection grid = BuildGrid(offsets);
            // These rows are remapped against the old m_grid, which is why the field is swapped
            // last.
            foreach (WTableRow row in m_rows) RemapSpans(row, m_grid, grid);
            // The loop ends only because adding a row here takes it out of the other table's rows.
            while (table.m_rows.Count > 0)
            {
                WTableRow row = table.m_rows[0];
                // Taken from the other table's format while the row still belongs to that table.
                row.RowFormat.ImportMissing(table.m_tableFormat);
                RemapSpans(row, table.m_grid, grid);
                m_rows.Add(row);
            }
            m_grid = grid;
            table.RemoveSelf();
        }

        /// <summary>Rebuilds the grid from the cells' widths (twips in the grid, points in the cells).</summary>
        internal void UpdateTableGrid(bool isTableCellFormatWidthDefined, bool considerGridAfter)
        {
            List<float> offsets = new List<float>();
            List<float[]> rowEdges = new List<float[]>();
            foreach (WTableRow row in m_rows)
            {
                float x = row.RowFormat.GridBefore > 0 || row.RowFormat.BeforeWidth > 0 ? GetBeforeWidth(row) * 20 : 0;
                // Edges are the start, each cell's right edge, and the end after any grid-after
                // width. Example: cells of 72 and 72 points give 0, 1440, 2880, 2880, and one
                // 144-point cell gives 0, 2880, 2880. Together they make the grid 1440, 2880, with
                // spans 1, 1 and 2.
                float[] edges = new float[row.Cells.Count + 2];
                edges[0] = x;
                for (int i = 0; i < row.Cells.Count; i++)
                {
                    x += GetCellWidth(row.Cells[i], isTableCellFormatWidthDefined) * 20;
                    edges[i + 1] = x;
                }
                edges[edges.Length - 1] = considerGridAfter ? x + row.RowFormat.AfterWidth * 20 : x;
                rowEdges.Add(edges);
                offsets.AddRange(edges);
            }
            // GetBeforeWidth and GetCellWidth above may fall back on the old m_grid, so it stays
            // in place until all spans are set.
            WTableColumnCollection grid = BuildGrid(offsets);
            for (int r = 0; r < m_rows.Count; r++)
            {
                WTableRow row = m_rows[r];
                float[] edges = rowEdges[r];
                row.RowFormat.GridBefore = (short)CountColumns(grid, 0, edges[0]);
                for (int i = 0; i < row.Cells.Count; i++)
                    row.Cells[i].GridSpan = (short)Math.Max(1, CountColumns(grid, edges[i], edges[i + 1]));
                // edges[Length - 2] is the last cell's right edge, or the start when the row has
                // no cells.
                row.RowFormat.GridAfter = (short)CountColumns(grid, edges[edges.Length - 2], edges[edges.Length - 1]);
            }
            m_grid = grid;
        }

        /// <summary>Adds grid columns until the grid holds the spans of every row.</summary>
        internal void UpdateGridSpan()
        {
            // With no grid at all, the grid is built from cell widths. Otherwise existing columns
            // are never moved, only appended.
            if (m_grid.Count == 0 && m_rows.Count > 0)
            {
                UpdateTableGrid(true, false);
                return;
            }
            foreach (WTableRow row in m_rows)
            {
                int col = row.RowFormat.GridBefore;
                foreach (WTableCell cell in row.Cells)
                {
                    int span = Math.Max(1, (int)cell.GridSpan);
                    // Each missing column gets an even share of the cell's width. Example: with
                    // ends 1440, 2880, a 50-point span-1 cell at column 2 adds an end at 3880.
                    // With no positive width the step is 1440 twips.
                    float width = GetCellWidth(cell, true) * 20 / span;
                    for (int i = col; i < col + span; i++)
                        if (i >= m_grid.Count)
                            m_grid.AddColumns((m_grid.Count > 0 ? m_grid[m_grid.Count - 1].EndOffset : 0) + (width > 0 ? width : 1440));
                    col += span;
                }
            }
        }

        /// <summary>Joins each cell that continues a horizontal merge into the cell where the merge starts.</summary>
        internal void RemoveUnwantedHorizontalMergeCells(WTable table)
        {
            // Works on the table passed in, which need not be this one.
            foreach (WTableRow row in table.Rows)
            {
                // Runs right to left, so Start, Continue, Continue folds the last cell into the
                // middle one and that into the start. Three 72-point span-1 cells become one cell
                // of span 3 and 216 points. A Continue cell at index 0 has nothing to join and
                // stays.
                for (int i = row.Cells.Count - 1; i > 0; i--)
                {
                    WTableCell cell = row.Cells[i];
                    if (cell.CellFormat.HorizontalMerge != CellMerge.Continue) continue;
                    WTableCell prev = row.Cells[i - 1];
                    prev.GridSpan = (short)(prev.GridSpan + cell.GridSpan);
                    prev.CellFormat.CellWidth += cell.CellFormat.CellWidth;
                    if (prev.PreferredWidth.WidthType == cell.PreferredWidth.WidthType)
                        prev.PreferredWidth.Width += cell.PreferredWidth.Width;
                    // A body of only empty paragraphs is dropped. Otherwise the children move
                    // over; the loop relies on each add taking the child out of the old cell.
                    if (!cell.IsEmptyBody())
                        while (cell.ChildEntities.Count > 0) prev.ChildEntities.Add(cell.ChildEntities[0]);
                    row.Cells.RemoveAt(i);
                }
                foreach (WTableCell cell in row.Cells)
                    if (cell.CellFormat.HorizontalMerge == CellMerge.Start) cell.CellFormat.HorizontalMerge = CellMerge.None;
            }
        }

        /// <summary>Number of rows a cell covers: itself and the cells below that continue its vertical merge.</summary>
        internal int GetRowSpan(WTableCell cell)
        {
            WTableRow row = cell.OwnerRow;
            if (row == null || cell.CellFormat.VerticalMerge != CellMerge.Start) return 1;
            int col = cell.GetGridColumnIndex(), span = 1;
            // Cells below are matched by their starting grid column, not their position in the
            // row. Counting stops at the first row without a Continue cell there. Example: Start
            // in row 0, Continue in rows 1 and 2, none in row 3 gives 3.
            for (int r = row.Index + 1; r < m_rows.Count; r++)
            {
                WTableCell below = null;
                foreach (WTableCell c in m_rows[r].Cells)
                    if (c.GetGridColumnIndex() == col) { below = c; break; }
                if (below == null || below.CellFormat.VerticalMerge != CellMerge.Continue) break;
                span++;
            }
            return span;
        }

        /// <summary>Width in points of the space before the row's first cell.</summary>
        internal float GetBeforeWidth(WTableRow row)
        {
            if (row.RowFormat.BeforeWidth > 0) return row.RowFormat.BeforeWidth;
            int n = row.RowFormat.GridBefore;
            // Twips over 20. Example: GridBefore 2 with ends 1440, 2880 gives 144 points; a count
            // past the grid gives 0.
            return n > 0 && n <= m_grid.Count ? m_grid[n - 1].EndOffset / 20 : 0;
        }

        /// <summary>A cell's width in points: the parsed width, else a point preferred width, else its grid columns.</summary>
        private float GetCellWidth(WTableCell cell, bool useCellWidth)
        {
            // Without useCellWidth, a point preferred width wins over the parsed width; other
            // preferred width types are never used.
            if (useCellWidth && cell.CellFormat.CellWidth > 0) return cell.CellFormat.CellWidth;
            if (cell.PreferredWidth.WidthType == FtsWidth.Point && cell.PreferredWidth.Width > 0) return cell.PreferredWidth.Width;
            if (cell.CellFormat.CellWidth > 0) return cell.CellFormat.CellWidth;
            int start = cell.GetGridColumnIndex(), end = start + cell.GridSpan;
            // Example: start 1, span 2 and ends 1440, 2880, 4320 give (4320 - 1440) / 20 = 144
            // points; a span past the grid gives 72.
            if (end <= m_grid.Count && end > 0)
                return (m_grid[end - 1].EndOffset - (start > 0 ? m_grid[start - 1].EndOffset : 0)) / 20;
            return 72;
        }

        private static WTableColumnCollection BuildGrid(List<float> offsets)
        {
            // Sorts the caller's list in place. An offset is kept only when it lies 1 twip or more
            // past the last kept one, starting from 0, so duplicates, near-duplicates and offsets
            // under 1 drop out.
            offsets.Sort();
            WTableColumnCollection grid = new WTableColumnCollection();
            float last = 0;
            foreach (float o in offsets)
                if (o - last >= 1f)
                {
                    grid.AddColumns(o);
                    last = o;
                }
            return grid;
        }

        private static int CountColumns(WTableColumnCollection grid, float from, float to)
        {
            int n = 0;
            foreach (WTableColumn c in grid)
                if (c.EndOffset > from + 0.5f && c.EndOffset <= to + 0.5f) n++;
            return n;
        }

        private static void RemapSpans(WTableRow row, WTableColumnCollection oldGrid, WTableColumnCollection newGrid)
        {
            // The old GridBefore is read before it is overwritten, and each edge is an old-grid
            // offset. A cell whose span runs past the old grid stops the walk, leaving it and
            // later cells as they were.
            int col = row.RowFormat.GridBefore;
            float start = col > 0 && col <= oldGrid.Count ? oldGrid[col - 1].EndOffset : 0;
            row.RowFormat.GridBefore = (short)CountColumns(newGrid, 0, start);
            foreach (WTableCell cell in row.Cells)
            {
                col += cell.GridSpan;
                if (col > oldGrid.Count) break;
                float end = oldGrid[col - 1].EndOffset;
                cell.GridSpan = (short)Math.Max(1, CountColumns(newGrid, start, end));
                start = end;
            }
        }

        protected override Entity CloneImpl()
        {
            WTable t = (WTable)base.CloneImpl();
            // Dropped so it is made again over the clone's own format; until then the clone's
            // TableStyle reads null.
            t.m_tableFormat = m_tableFormat.Clone(t);
            t.m_docxTableFormat = null;
            t.m_grid = new WTableColumnCollection();
            foreach (WTableColumn c in m_grid) t.m_grid.AddColumns(c.EndOffset);
            t.m_rows = new WRowCollection(t);
            foreach (WTableRow r in m_rows) t.m_rows.Add(r.Clone());
            return t;
        }
    }
}
