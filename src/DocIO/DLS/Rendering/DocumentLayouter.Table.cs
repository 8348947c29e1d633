/*
 * Lays a table out into the current page area row by row, and returns where the table goes on when
 * it breaks across pages. LayoutTable fixes how many wrap floats come before the table.
 * LayoutTableRows then places any repeated header rows and the body rows through LayoutRow, which
 * measures a row without a bottom limit first and, if it does not fit, cuts its cells at the page
 * foot. Vertically merged cells are handled after each row by FitMergedContent and at the break by
 * CarryMergedContent; both lay the holder cell's content out again from the start kept in
 * m_cellStarts. MergeCells then stretches merged cells, and ResolveBorders picks shared borders
 * and keeps room for the bottom border.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Layouting;

namespace Syncfusion.DocIO.DLS.Rendering
{
    /// <summary>Tables: column widths, cell margins, row heights, borders, rows split or moved to the next page, repeated header rows.</summary>
    internal partial class DocumentLayouter
    {
        /// <summary>Where a table goes on: the row, and for a row split across pages where each cell goes on.</summary>
        private class TablePos
        {
            /// <summary>
            /// Index in table.Rows of the row to resume at; with Cells null that row is laid out
            /// from its start.
            /// </summary>
            internal int Row;
            /// <summary>
            /// One content position per cell of that row; a null entry means the cell lays out
            /// nothing in the resumed row, since LayoutRow only lays out cells that have a
            /// position.
            /// </summary>
            internal BodyPos[] Cells;
        }

        /// <summary>How many of the floats text wraps around were laid out before the table being laid out.</summary>
        private int m_tableFloats;

        /// <summary>
        /// Wraps LayoutTableRows so that m_tableFloats holds the float count from when this table
        /// starts; the caller's count is saved and put back, so a table laid out inside a cell
        /// leaves the outer table's count as it was.
        /// </summary>
        private TablePos LayoutTable(WTable table, TablePos start, Area area)
        {
            int outerFloats = m_tableFloats;
            // Floats added from here on by the table's own cell content lie at indexes at or above
            // this count.
            m_tableFloats = m_wrapFloats.Count;
            TablePos next = LayoutTableRows(table, start, area);
            m_tableFloats = outerFloats;
            return next;
        }

        /// <summary>
        /// Returns null when every row was placed, or a TablePos naming the row and cell positions
        /// to resume at when the page ran out. When no body row could be placed, it returns the
        /// start it was given (a fresh TablePos for a table not yet begun) and restores the area,
        /// so the whole table moves on.
        /// </summary>
        private TablePos LayoutTableRows(WTable table, TablePos start, Area area)
        {
            // A table starting at the top of the area must place at least its first body row even
            // if it does not fit; otherwise layout would never advance.
            bool forced = area.IsAtTop;
            int firstRow = start != null ? start.Row : 0;
            float width = GetTableWidth(table, area.Width);
            // Left alignment uses the left indent, while centre and right alignment ignore it; for
            // example, area X 72, area width 468 and table width 300 centred give x = 72 + 84 =
            // 156.
            float x = area.X + table.TableFormat.LeftIndent;
            if (table.TableFormat.HorizontalAlignment == RowAlignment.Center) x = area.X + (area.Width - width) / 2;
            else if (table.TableFormat.HorizontalAlignment == RowAlignment.Right) x = area.Right - width;
            table.m_layoutInfo = new LayoutInfo();
            LayoutedWidget tableWidget = new LayoutedWidget(table, new RectangleF(x, area.Y, width, 0));
            float y = area.Y;
            // Taken before anything is laid out, so an empty result can undo the header rows too.
            Snapshot snapshot = TakeSnapshot(area);
            // Only a resumed table repeats its header rows: the leading run of rows marked as
            // header, up to the resume row, laid out with mustPlace so they always appear.
            if (firstRow > 0 || start != null && start.Cells != null)
                for (int h = 0; h < table.Rows.Count && table.Rows[h].IsHeader && h < firstRow; h++)
                {
                    BodyPos[] rest;
                    LayoutedWidget header = LayoutRow(table.Rows[h], null, x, width, ref y, area, true, GetLastRow(tableWidget), out rest);
                    if (header != null) tableWidget.AddChild(header);
                }
            // Counts the header rows that were placed; body rows start at this index among
            // tableWidget's children.
            int headerRows = tableWidget.ChildWidgets.Count;
            TablePos next = null;
            for (int r = firstRow; r < table.Rows.Count; r++)
            {
                // Only the resume row uses the saved cell positions; later rows start afresh.
                BodyPos[] cells = r == firstRow && start != null ? start.Cells : null;
                // Forcing is limited to the first body row on a forced page; a later row that does
                // not fit breaks the table instead.
                bool mustPlace = forced && tableWidget.ChildWidgets.Count == headerRows;
                BodyPos[] rest;
                // Lets a row that overlaps a float be undone and laid out again lower down.
                Snapshot beforeRow = TakeSnapshot(area);
                LayoutedWidget row = LayoutRow(table.Rows[r], cells, x, width, ref y, area, mustPlace, GetLastRow(tableWidget), out rest);
                if (row == null)
                {
                    // The row did not fit at all, so the table resumes at it with the same cell
                    // positions it was given.
                    next = new TablePos { Row = r, Cells = cells };
                    break;
                }
                // Cell text keeps clear of the floats laid out before the table: a row that meets one goes below it.
                float below = row.Bounds.Y;
                // Only the floats that existed before the table count here; for example, a row
                // from 100 to 140 meeting a float whose bottom is 180 is undone and laid out again
                // from y = 180 by repeating the same r.
                for (int f = 0; f < m_tableFloats; f++)
                    if (m_wrapFloats[f].Bounds.IntersectsWith(row.Bounds)) below = Math.Max(below, m_wrapFloats[f].Bounds.Bottom);
                if (below > row.Bounds.Y)
                {
                    Restore(area, beforeRow);
                    y = below;
                    r--;
                    continue;
                }
                tableWidget.AddChild(row);
                // Growing the row for merged cells that end in it may cut them at the page foot.
                BodyPos[] carry = FitMergedContent(tableWidget, headerRows, forced, ref y, area);
                // A carry entry overrides the row's own split position for that cell; rest is
                // created on demand with one slot per cell of the row.
                if (carry != null)
                    for (int i = 0; i < carry.Length; i++)
                        if (carry[i] != null) (rest = rest ?? new BodyPos[carry.Length])[i] = carry[i];
                // A split row ends the table on this page, and the same row resumes with its
                // per-cell positions.
                if (rest != null)
                {
                    next = new TablePos { Row = r, Cells = rest };
                    break;
                }
            }
            // No body row fitted: header rows are not left behind alone, and the area is rolled
            // back to before the table.
            if (tableWidget.ChildWidgets.Count == headerRows)
            {
                Restore(area, snapshot);
                return start ?? new TablePos();
            }
            // At a page break, merged cells that run on into the next row are cut at this page's
            // last row, and their leftovers are carried forward.
            if (next != null)
                CarryMergedContent(table, tableWidget, headerRows, forced, next);
            MergeCells(tableWidget);
            // The last row's bottom border sits below it, so its width lengthens the table.
            y += ResolveBorders(tableWidget, headerRows);
            // The height spans from the first placed row (a repeated header when resuming) down to
            // y, including that border room.
            tableWidget.Bounds = new RectangleF(x, tableWidget.ChildWidgets[0].Bounds.Y, width, y - tableWidget.ChildWidgets[0].Bounds.Y);
            area.Container.AddChild(tableWidget);
            area.Y = y;
            return next;
        }

        /// <summary>The table's width: its rows' cell widths (the widest row).</summary>
        private float GetTableWidth(WTable table, float available)
        {
            float width = 0;
            foreach (WTableRow row in table.Rows)
            {
                float rowWidth = 0;
                float[] widths = GetCellWidths(row, available);
                foreach (float w in widths) rowWidth += w;
                // Each row's width is its cell widths plus the space before and after it; the
                // widest row sets the table width.
                width = Math.Max(width, rowWidth + row.RowFormat.BeforeWidth + row.RowFormat.AfterWidth);
            }
            return width;
        }

        /// <summary>The widths of a row's cells: their own width, else their grid columns, else an even share.</summary>
        private float[] GetCellWidths(WTableRow row, float available)
        {
            float[] widths = new float[row.Cells.Count];
            WTableColumnCollection grid = row.OwnerTable.TableGrid;
            int unknown = 0;
            float known = 0;
            for (int i = 0; i < widths.Length; i++)
            {
                WTableCell cell = row.Cells[i];
                float w = cell.Width;
                // A preferred width is resolved against the available width only when the cell has
                // no width of its own.
                if (w <= 0 && cell.PreferredWidth.WidthType != FtsWidth.None && cell.PreferredWidth.Width > 0)
                    w = cell.PreferredWidth.GetWidth(available);
                // Grid columns hold end offsets, so a cell's width is the end of its last spanned
                // column minus the end of the column before it, divided by 20 to get points. For
                // example, start column 1 and span 2 with ends 1440, 2880 and 4320 give (4320 -
                // 1440) / 20 = 144. A span running past the grid leaves 0.
                if (w <= 0 && grid.Count > 0)
                {
                    int column = cell.GetGridColumnIndex(), span = Math.Max((int)cell.GridSpan, 1);
                    if (column >= 0 && column + span <= grid.Count)
                        w = (grid[column + span - 1].EndOffset - (column > 0 ? grid[column - 1].EndOffset : 0)) / 20;
                }
                widths[i] = w;
                if (w > 0) known += w; else unknown++;
            }
            for (int i = 0; i < widths.Length; i++)
                if (widths[i] <= 0) widths[i] = Math.Max(0, available - known) / unknown;
            return widths;
        }

        /// <summary>
        /// A padding comes from the cell, else from its row's format, else the given default;
        /// LayoutRow passes 5.4 for left and right and 0 for top and bottom.
        /// </summary>
        private static float GetPadding(WTableCell cell, int key, float defaultValue)
        {
            Paddings own = cell.CellFormat.Paddings, table = cell.OwnerRow.RowFormat.Paddings;
            if (own.HasValue(key)) return (float)own.GetPropertyValue(key);
            if (table.HasValue(key)) return (float)table.GetPropertyValue(key);
            return defaultValue;
        }

        /// <summary>
        /// Null for a table with nothing placed yet, which LayoutRow reads as having no cell above
        /// to share a top border with.
        /// </summary>
        private static LayoutedWidget GetLastRow(LayoutedWidget tableWidget) => tableWidget.ChildWidgets.Count > 0 ? tableWidget.ChildWidgets[tableWidget.ChildWidgets.Count - 1] : null;

        /// <summary>The width a drawn border takes (0 for none).</summary>
        private static float GetBorderWidth(CellLayoutInfo.CellBorder border)
            => border == null || border.BorderType == BorderStyle.None || border.BorderType == BorderStyle.Cleared ? 0 : border.RenderingLineWidth;

        /// <summary>Lays a row out at y below the row above (null for the first on the page); null when it does not fit.
        /// rest is set when the row was split across pages. A right-to-left table's cells are placed from the right of its width.</summary>
        private LayoutedWidget LayoutRow(WTableRow row, BodyPos[] start, float x, float tableWidth, ref float y, Area area, bool mustPlace, LayoutedWidget above, out BodyPos[] rest)
        {
            // The row is measured in up to two passes. Pass 0 lays out every cell with no bottom
            // limit, and the row is finished there if it fits, or if it must be placed and may not
            // split. Pass 1 lays out the cells again cut at the page foot, and only rows that can
            // split reach it.
            rest = null;
            RowFormat format = row.RowFormat;
            float[] widths = GetCellWidths(row, area.Width);
            bool exact = row.HeightType == TableRowHeightType.Exactly;
            row.m_layoutInfo = new RowLayoutInfo { IsExactlyRowHeight = exact };
            // A negative height is read by its magnitude.
            float rowHeight = Math.Abs(row.Height);
            float spacing = format.CellSpacing;
            Snapshot snapshot = TakeSnapshot(area);
            LayoutedWidget rowWidget = new LayoutedWidget(row);
            // Only a row allowed to break across pages, without an exact height, and in the body
            // area may be split.
            bool canSplit = format.IsBreakAcrossPages && !exact && area.IsBody;
            BodyPos[] cellRest = new BodyPos[row.Cells.Count];
            bool split = false, placedAny = false, rtl = row.OwnerTable.TableFormat.Bidi;
            for (int pass = 0; pass < 2; pass++)
            {
                // Drops pass 0's cells before they are laid out again.
                rowWidget.ChildWidgets.Clear();
                // The floats laid before the table are taken out while the cells are laid out, so
                // cell text does not wrap around them; LayoutTableRows moves the whole row below
                // them instead. They go back at the front afterwards, so indexes below
                // m_tableFloats still name them.
                List<WrapFloat> outside = m_wrapFloats.GetRange(0, m_tableFloats);
                m_wrapFloats.RemoveRange(0, m_tableFloats);
                float bottomLimit = pass == 0 ? float.MaxValue : area.Bottom;
                // The row's set height is a minimum unless it is exact, in which case content does
                // not change it.
                float contentHeight = exact ? rowHeight : Math.Max(rowHeight, 0);
                float cx = x + format.BeforeWidth;
                for (int i = 0; i < row.Cells.Count; i++)
                {
                    WTableCell cell = row.Cells[i];
                    float left = GetPadding(cell, Paddings.LeftKey, 5.4f), right = GetPadding(cell, Paddings.RightKey, 5.4f);
                    float top = GetPadding(cell, Paddings.TopKey, 0), bottom = GetPadding(cell, Paddings.BottomKey, 0);
                    CellLayoutInfo info = new CellLayoutInfo();
                    // In a right-to-left table each cell is mirrored inside the table's span; for
                    // example, x = 0, table width 300, cx = 0 and cell width 100 give cellX = 200,
                    // with the text starting after the right padding instead of the left.
                    float cellX = rtl ? 2 * x + tableWidth - cx - widths[i] : cx, textX = cellX + (rtl ? right : left);
                    // The top border (the heavier of this cell's and the bottom of the cell above) is drawn inside the cell, above its text.
                    WTableCell upper = above != null ? FindCellAbove(above, cellX) : null;
                    float borderTop = GetBorderWidth(Heavier(upper != null ? ToCellBorder(upper.GetCellBorder(Border.BorderPositions.Bottom)) : null, ToCellBorder(cell.GetCellBorder(Border.BorderPositions.Top))));
                    info.Margins.Left = left; info.Margins.Right = right; info.Margins.Top = top + borderTop; info.Margins.Bottom = bottom;
                    info.Paddings.Left = left; info.Paddings.Right = right; info.Paddings.Top = top; info.Paddings.Bottom = bottom;
                    info.IsRowMergeContinue = cell.CellFormat.VerticalMerge == CellMerge.Continue;
                    info.IsRowMergeStart = cell.CellFormat.VerticalMerge == CellMerge.Start;
                    info.IsVerticalText = cell.CellFormat.TextDirection != TextDirection.Horizontal && cell.CellFormat.TextDirection != TextDirection.HorizontalFarEast;
                    top += borderTop;
                    // The text box starts below the top padding and the top border; FinishCell
                    // fills in its height.
                    info.CellContentLayoutingBounds = new RectangleF(textX, y + top, Math.Max(0, widths[i] - left - right), 0);
                    cell.m_layoutInfo = info;
                    LayoutedWidget outer = new LayoutedWidget(cell, new RectangleF(cellX, y, widths[i], 0));
                    BodyPos cellStart = start != null ? start[i] : null;
                    // A merge continuation that resumes on a new page takes its content from the
                    // cell that starts the merge.
                    WTableCell source = info.IsRowMergeContinue && cellStart != null ? GetMergeStart(cell) : cell;
                    // A resumed cell shows its content from the saved index onward.
                    IWidget innerWidget = cellStart != null ? (IWidget)new SplitWidgetContainer(source, null, cellStart.Index) : cell;
                    LayoutedWidget inner = new LayoutedWidget(innerWidget, new RectangleF(textX, y, Math.Max(0, widths[i] - left - right), 0));
                    // Pass 0 has no bottom, and in pass 1 the bottom padding is kept clear of the
                    // page foot. Forcing content into the cell is allowed in pass 0, and in pass 1
                    // only for a row that must be placed.
                    Area cellArea = new Area { X = textX, Width = inner.Bounds.Width, Top = y + top, Y = y + top, Bottom = bottomLimit == float.MaxValue ? float.MaxValue : bottomLimit - bottom, Container = inner, IsInCell = true, CanForce = pass == 0 || mustPlace };
                    // Nothing is laid out for a merge continuation without a carried position, nor
                    // for a resumed row's cell that has none. Otherwise the start used is stored
                    // against the cell widget, so merged content can be laid out again later. A
                    // non-null result means the cell ran out of room.
                    BodyPos pos = cellStart == null && (info.IsRowMergeContinue || start != null) ? null
                        : LayoutItems(source.ChildEntities, m_cellStarts[outer] = cellStart ?? new BodyPos(), cellArea);
                    cellRest[i] = pos;
                    if (pos != null) split = true;
                    if (inner.ChildWidgets.Count > 0) placedAny = true;
                    // A cell merged into the row below does not size this row, because its content
                    // spreads over the merged rows afterwards.
                    if (!exact && !IsMergedDown(cell))
                        contentHeight = Math.Max(contentHeight, cellArea.Y - y + bottom);
                    outer.AddChild(inner);
                    rowWidget.AddChild(outer);
                    cx += widths[i] + spacing;
                }
                m_wrapFloats.InsertRange(0, outside);
                // Fits within a 0.01 tolerance, or is placed whole because it must be placed and
                // cannot split.
                if (pass == 0 && y + contentHeight <= area.Bottom + 0.01f || pass == 0 && mustPlace && !canSplit)
                {
                    split = false;
                    // In a right-to-left table the row's X is mirrored the same way as its cells.
                    FinishRow(row, rowWidget, rtl ? 2 * x + tableWidth - cx : x, y, cx - x, contentHeight);
                    y += contentHeight;
                    return rowWidget;
                }
                // A row that does not fit and cannot split is left for the next page.
                if (pass == 0 && !canSplit)
                    break;
                if (pass == 1)
                {
                    // In pass 1, a row with no content in any cell is not placed unless it must
                    // be.
                    if (!placedAny && !mustPlace)
                        break;
                    // A split row fills to the page foot, while a row that ended up not splitting
                    // keeps its measured height if that is smaller; for example, 60 left on the
                    // page with content of 40 and no split gives 40.
                    float height = Math.Max(area.Bottom - y, 0);
                    if (!split)
                        height = Math.Min(height, contentHeight);
                    FinishRow(row, rowWidget, rtl ? 2 * x + tableWidth - cx : x, y, cx - x, height);
                    y += height;
                    if (split)
                        rest = cellRest;
                    return rowWidget;
                }
                // Undoes pass 0's layout before the cut pass.
                split = false; placedAny = false;
                Restore(area, snapshot);
            }
            // Undoes whatever the last pass laid out before reporting that the row did not fit.
            Restore(area, snapshot);
            return null;
        }

        /// <summary>Sets the row's and its cells' heights and places each cell's content by its vertical alignment.</summary>
        private void FinishRow(WTableRow row, LayoutedWidget rowWidget, float x, float y, float width, float height)
        {
            rowWidget.Bounds = new RectangleF(x, y, width, height);
            foreach (LayoutedWidget outer in rowWidget.ChildWidgets)
                FinishCell(outer, y, height);
        }

        /// <summary>Sets a cell's height and places its content by its vertical alignment.</summary>
        private static void FinishCell(LayoutedWidget outer, float y, float height)
        {
            WTableCell cell = outer.Widget as WTableCell;
            CellLayoutInfo info = cell.m_layoutInfo as CellLayoutInfo;
            outer.Bounds = new RectangleF(outer.Bounds.X, y, outer.Bounds.Width, height);
            LayoutedWidget inner = outer.ChildWidgets[0];
            float top = y + info.Margins.Top, bottom = top;
            foreach (LayoutedWidget child in inner.ChildWidgets)
                bottom = Math.Max(bottom, child.Bounds.Bottom);
            float first = inner.ChildWidgets.Count > 0 ? inner.ChildWidgets[0].Bounds.Y : top;
            // Content is moved so its first item starts at the top margin plus the alignment
            // offset. For example, with the cell at y 100, height 50, margins 5 and 5, and content
            // from 105 to 125, free is 50 - 10 - 20 = 20, so middle alignment moves the first item
            // to 115. Content taller than the room stays top-aligned.
            float free = height - info.Margins.Top - info.Margins.Bottom - (bottom - first);
            VerticalAlignment alignment = cell.CellFormat.VerticalAlignment;
            float shift = top + (free <= 0 || alignment == VerticalAlignment.Top ? 0 : alignment == VerticalAlignment.Middle ? free / 2 : free) - first;
            foreach (LayoutedWidget child in inner.ChildWidgets)
                child.ShiftLocation(0, shift);
            inner.Bounds = new RectangleF(inner.Bounds.X, y, inner.Bounds.Width, height);
            // The layout bounds now hold the final inner box within the margins.
            info.CellContentLayoutingBounds = new RectangleF(inner.Bounds.X, y + info.Margins.Top, inner.Bounds.Width, height - info.Margins.Top - info.Margins.Bottom);
        }

        /// <summary>True when the cell below this one (in the same grid column) continues its vertical merge.</summary>
        private static bool IsMergedDown(WTableCell cell)
        {
            WTableRow next = cell.OwnerRow.NextSibling as WTableRow;
            // Both a merge start and a continuation count; the match is by grid column in the
            // document's next row, not by position on the page.
            if (cell.CellFormat.VerticalMerge == CellMerge.None || next == null)
                return false;
            foreach (WTableCell below in next.Cells)
                if (below.GetGridColumnIndex() == cell.GetGridColumnIndex())
                    return below.CellFormat.VerticalMerge == CellMerge.Continue;
            return false;
        }

        /// <summary>Stretches each vertically merged cell over its merged rows on the page.</summary>
        private static void MergeCells(LayoutedWidget tableWidget)
        {
            LayoutedWidgetList rows = tableWidget.ChildWidgets;
            for (int r = 0; r < rows.Count; r++)
                foreach (LayoutedWidget outer in rows[r].ChildWidgets)
                {
                    int end = r;
                    // Walks down the placed rows, matching cells by X, for as long as each cell
                    // continues into the row below; end is the merge's last row on this page.
                    for (LayoutedWidget below = outer; end + 1 < rows.Count && IsMergedDown(below.Widget as WTableCell) && (below = FindCellWidget(rows[end + 1], outer.Bounds.X)) != null; end++) { }
                    if (end > r)
                        FinishCell(outer, outer.Bounds.Y, rows[end].Bounds.Bottom - outer.Bounds.Y);
                }
        }

        /// <summary>
        /// Maps each laid-out cell widget to the content position its layout began at, so
        /// CutCellContent can lay the same content out again with a new bottom.
        /// </summary>
        private readonly Dictionary<LayoutedWidget, BodyPos> m_cellStarts = new Dictionary<LayoutedWidget, BodyPos>();

        /// <summary>The cell on the page that holds the content of the vertical merge the given cell belongs to.</summary>
        private static LayoutedWidget GetMergeHolder(LayoutedWidgetList rows, int r, LayoutedWidget outer)
        {
            // Climbs the placed rows by X while the cell is a continuation and the cell above
            // merges into it, so the result is the merge's topmost cell on this page.
            for (LayoutedWidget above; r > 0 && (outer.Widget as WTableCell).CellFormat.VerticalMerge == CellMerge.Continue
                && (above = FindCellWidget(rows[--r], outer.Bounds.X)) != null && IsMergedDown(above.Widget as WTableCell); )
                outer = above;
            return outer;
        }

        /// <summary>The cell that starts the vertical merge a cell continues.</summary>
        private static WTableCell GetMergeStart(WTableCell cell)
        {
            // Walks back through the document's rows by grid column until it reaches a cell that
            // is not a continuation; a row with no cell in that column stops the walk, and the
            // last cell found is returned.
            for (WTableRow row = cell.OwnerRow.PreviousSibling as WTableRow; row != null && cell.CellFormat.VerticalMerge == CellMerge.Continue; row = row.PreviousSibling as WTableRow)
            {
                WTableCell above = null;
                foreach (WTableCell c in row.Cells)
                    if (c.GetGridColumnIndex() == cell.GetGridColumnIndex()) above = c;
                if (above == null) break;
                cell = above;
            }
            return cell;
        }

        /// <summary>Lays a merged cell's content out again down to bottom; returns where it goes on (null when all fit).</summary>
        private BodyPos CutCellContent(LayoutedWidget holder, float bottom, bool force)
        {
            BodyPos start;
            // A holder whose content was never laid out has nothing to cut.
            if (!m_cellStarts.TryGetValue(holder, out start))
                return null;
            LayoutedWidget inner = holder.ChildWidgets[0];
            WTableCell cell = holder.Widget as WTableCell, source = inner.Widget is SplitWidgetContainer ? (inner.Widget as SplitWidgetContainer).RealWidgetContainer as WTableCell : cell;
            float top = holder.Bounds.Y + ((CellLayoutInfo)cell.m_layoutInfo).Margins.Top;
            // The old content is dropped and laid out again from the same start down to bottom.
            inner.ChildWidgets.Clear();
            return LayoutItems(source.ChildEntities, start, new Area { X = inner.Bounds.X, Width = inner.Bounds.Width, Top = top, Y = top, Bottom = bottom, Container = inner, IsInCell = true, CanForce = force });
        }

        /// <summary>Grows the last placed row to hold the merged cells that end in it; where that runs past the page's foot,
        /// the row is cut there and the merged content left over is returned by cell, to go on in the row on the next page.</summary>
        private BodyPos[] FitMergedContent(LayoutedWidget tableWidget, int headerRows, bool forced, ref float y, Area area)
        {
            LayoutedWidgetList rows = tableWidget.ChildWidgets;
            LayoutedWidget row = rows[rows.Count - 1];
            // A row with an exact height never grows for merged content.
            if (((RowLayoutInfo)((WTableRow)row.Widget).m_layoutInfo).IsExactlyRowHeight)
                return null;
            float need = 0;
            List<LayoutedWidget> holders = new List<LayoutedWidget>();
            foreach (LayoutedWidget outer in row.ChildWidgets)
            {
                // Holders are collected in cell order, so carry entries line up with this row's
                // cells.
                LayoutedWidget holder = GetMergeHolder(rows, rows.Count - 1, outer);
                LayoutedWidgetList content = holder.ChildWidgets[0].ChildWidgets;
                holders.Add(holder);
                // Only merges ending in this row count; need is how far the holder's content plus
                // its bottom margin runs past the row, so content ending at 730 with margin 0 and
                // row bottom 700 gives 30.
                if (holder != outer && !IsMergedDown(outer.Widget as WTableCell) && content.Count > 0)
                    need = Math.Max(need, content[content.Count - 1].Bounds.Bottom + ((CellLayoutInfo)(holder.Widget as WTableCell).m_layoutInfo).Margins.Bottom - row.Bounds.Bottom);
            }
            if (need <= 0)
                return null;
            // The row is cut only in the body, when the grown row would pass the foot while the
            // row itself still ends within it.
            bool cut = area.IsBody && row.Bounds.Bottom + need > area.Bottom + 0.01f && row.Bounds.Bottom <= area.Bottom + 0.01f;
            // For example, a row from 650 to 700 with need 30 and foot 720 ends at 720 rather than
            // 730, and the rest is carried.
            float height = cut ? area.Bottom - row.Bounds.Y : row.Bounds.Height + need;
            // y moves by the growth, so later rows start below it.
            y += height - row.Bounds.Height;
            FinishRow((WTableRow)row.Widget, row, row.Bounds.X, row.Bounds.Y, row.Bounds.Width, height);
            if (!cut)
                return null;
            BodyPos[] carry = new BodyPos[row.ChildWidgets.Count];
            // Holders of merges ending here are laid out again down to the foot less their bottom
            // margin; forcing is allowed only when the holder starts at the first body row on a
            // forced page, so layout advances.
            for (int c = 0; c < carry.Length; c++)
                if (holders[c] != row.ChildWidgets[c] && !IsMergedDown(row.ChildWidgets[c].Widget as WTableCell))
                    carry[c] = CutCellContent(holders[c], area.Bottom - ((CellLayoutInfo)(holders[c].Widget as WTableCell).m_layoutInfo).Margins.Bottom, forced && holders[c].Bounds.Y <= rows[headerRows].Bounds.Y + 0.01f);
            return carry;
        }

        /// <summary>Cuts the merged cells that go on past the page at the table's foot; what is left goes on in the cell
        /// that continues the merge on the next page.</summary>
        private void CarryMergedContent(WTable table, LayoutedWidget tableWidget, int headerRows, bool forced, TablePos next)
        {
            LayoutedWidgetList rows = tableWidget.ChildWidgets;
            // With only header rows there is nothing to carry.
            if (rows.Count <= headerRows)
                return;
            LayoutedWidget last = rows[rows.Count - 1];
            WTableRow target = table.Rows[next.Row];
            foreach (LayoutedWidget outer in last.ChildWidgets)
            {
                WTableCell cell = outer.Widget as WTableCell;
                int index = -1;
                // Finds the matching cell of the resume row by grid column; its index is where the
                // carried position goes.
                for (int i = 0; i < target.Cells.Count; i++)
                    if (target.Cells[i].GetGridColumnIndex() == cell.GetGridColumnIndex()) index = i;
                // Skips cells not merged into the next row, cells with no match, and cells that
                // already resume from a position, such as one carried by FitMergedContent.
                if (!IsMergedDown(cell) || index < 0 || next.Cells != null && next.Cells[index] != null)
                    continue;
                LayoutedWidget holder = GetMergeHolder(rows, rows.Count - 1, outer);
                // The merge's content is cut at the table's last row, keeping the holder's bottom
                // margin clear.
                BodyPos pos = CutCellContent(holder, last.Bounds.Bottom - ((CellLayoutInfo)(holder.Widget as WTableCell).m_layoutInfo).Margins.Bottom, forced && holder.Bounds.Y <= rows[headerRows].Bounds.Y + 0.01f);
                if (pos == null)
                    continue;
                // When the resume row has no positions yet, its ordinary cells get fresh starts so
                // they lay out their content, while other continuation cells get none.
                if (next.Cells == null)
                {
                    next.Cells = new BodyPos[target.Cells.Count];
                    for (int i = 0; i < next.Cells.Length; i++)
                        next.Cells[i] = target.Cells[i].CellFormat.VerticalMerge == CellMerge.Continue ? null : new BodyPos();
                }
                next.Cells[index] = pos;
            }
        }

        /// <summary>Resolves each cell's borders (the heavier of two meeting borders) and merged cells' skipped edges.</summary>
        private float ResolveBorders(LayoutedWidget tableWidget, int headerRows)
        {
            float bottomBorder = 0;
            for (int r = 0; r < tableWidget.ChildWidgets.Count; r++)
            {
                LayoutedWidget row = tableWidget.ChildWidgets[r];
                for (int c = 0; c < row.ChildWidgets.Count; c++)
                {
                    WTableCell cell = row.ChildWidgets[c].Widget as WTableCell;
                    CellLayoutInfo info = cell.m_layoutInfo as CellLayoutInfo;
                    // Each cell's borders are first taken as its own, then joined with its
                    // neighbours' borders.
                    info.LeftBorder = ToCellBorder(cell.GetCellBorder(Border.BorderPositions.Left));
                    info.RightBorder = ToCellBorder(cell.GetCellBorder(Border.BorderPositions.Right));
                    info.TopBorder = ToCellBorder(cell.GetCellBorder(Border.BorderPositions.Top));
                    info.BottomBorder = ToCellBorder(cell.GetCellBorder(Border.BorderPositions.Bottom));
                    if (c > 0)
                    {
                        CellLayoutInfo previous = (row.ChildWidgets[c - 1].Widget as WTableCell).m_layoutInfo as CellLayoutInfo;
                        // Both cells of a shared vertical edge get the heavier of the two borders.
                        previous.RightBorder = info.LeftBorder = Heavier(previous.RightBorder, info.LeftBorder);
                    }
                    // Cells above and below are found by X in the adjacent placed row; the cell
                    // above was resolved earlier, so its bottom border is final.
                    WTableCell above = r > 0 ? FindCellAbove(tableWidget.ChildWidgets[r - 1], row.ChildWidgets[c].Bounds.X) : null;
                    if (above != null)
                        info.TopBorder = Heavier((above.m_layoutInfo as CellLayoutInfo).BottomBorder, info.TopBorder);
                    // A merge going on from the previous page starts again at the top of this one.
                    if (r == headerRows && info.IsRowMergeContinue)
                    {
                        info.IsRowMergeContinue = false;
                        info.IsRowMergeStart = true;
                    }
                    // A continuation under a cell that merges into it draws no top edge.
                    info.SkipTopBorder = info.IsRowMergeContinue && above != null && IsMergedDown(above);
                    if (m_page != null)
                        m_page.CellLayoutInfos[cell] = info;
                    WTableCell below = r + 1 < tableWidget.ChildWidgets.Count ? FindCellAbove(tableWidget.ChildWidgets[r + 1], row.ChildWidgets[c].Bounds.X) : null;
                    // The bottom edge is skipped when the cell below continues a merge, except
                    // above the first body row, whose continuation is turned into a start when
                    // that row is reached.
                    info.SkipBottomBorder = below != null && r + 1 > headerRows && (below.m_layoutInfo as CellLayoutInfo).IsRowMergeContinue;
                    // The last row's bottom border is drawn below the row, in room the table keeps for it.
                    if (r == tableWidget.ChildWidgets.Count - 1)
                        bottomBorder = Math.Max(bottomBorder, info.BottomPadding = GetBorderWidth(info.BottomBorder));
                }
            }
            return bottomBorder;
        }

        private static WTableCell FindCellAbove(LayoutedWidget row, float x) => FindCellWidget(row, x)?.Widget as WTableCell;

        /// <summary>
        /// Cells of different rows are matched by left edge within one point, so rows whose cells
        /// do not line up find no neighbour.
        /// </summary>
        private static LayoutedWidget FindCellWidget(LayoutedWidget row, float x)
        {
            foreach (LayoutedWidget cell in row.ChildWidgets)
                if (Math.Abs(cell.Bounds.X - x) < 1)
                    return cell;
            return null;
        }

        private static CellLayoutInfo.CellBorder ToCellBorder(Border border)
        {
            // An undefined border counts as none, and a border with no colour is drawn black.
            if (border == null || !border.IsBorderDefined)
                return null;
            float width = border.GetLineWidthValue();
            return new CellLayoutInfo.CellBorder(border.BorderType, border.Color.IsEmpty ? Color.Black : border.Color, border.LineWidth, width);
        }

        /// <summary>
        /// A null border loses; on equal widths the second border wins, which in every call here is
        /// the current cell's own.
        /// </summary>
        private static CellLayoutInfo.CellBorder Heavier(CellLayoutInfo.CellBorder a, CellLayoutInfo.CellBorder b)
            => a == null ? b : b == null ? a : a.RenderingLineWidth > b.RenderingLineWidth ? a : b;
    }
}
