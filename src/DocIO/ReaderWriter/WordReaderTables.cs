/*
 * Builds tables as paragraphs stream in, keeping a stack of open tables with one entry per nesting
 * depth. GetTableOwner brings the stack to a paragraph's depth, opening nested tables inside the
 * current cell or closing deeper ones, and returns the cell that takes the paragraph. CurrentCell
 * creates rows and cells only when content arrives. EndRow applies a row's TAP and clears the row
 * and cell, so the next paragraph starts a new row. CloseTables removes rows without cells and
 * tables without rows, copies the first row's layout to the table, and updates its grid.
 * ApplyRowProperties translates the row sprms, converting twips to points.
 */
using System;
using System.Collections.Generic;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.ReaderWriter.Biff_Records;

namespace Syncfusion.DocIO.ReaderWriter
{
    /// <summary>The binary document reader: tables, their rows (TAP) and cells.</summary>
    internal partial class WordReader
    {
        /// <summary>An open table of a nesting level, with the row and cell being filled.</summary>
        private class TableState
        {
            /// <summary>
            /// A null row or cell means the next content opens a new one.
            /// </summary>
            internal WTable Table;
            internal WTableRow Row;
            internal WTableCell Cell;
        }

        /// <summary>Opens or closes tables to reach a nesting depth; the body that takes the next paragraph (null when create is false).</summary>
        private WTextBody GetTableOwner(List<TableState> tables, WTextBody body, int depth, bool create)
        {
            // Deeper tables are closed first. Each missing level then gets a new table placed in
            // the body, or in the enclosing table's current cell. Going from depth 0 to 2
            // therefore opens a table, and then a second table inside a new row and cell of the
            // first.
            CloseTables(tables, depth);
            while (tables.Count < depth)
            {
                WTable table = new WTable(m_doc);
                (tables.Count == 0 ? body : CurrentCell(tables[tables.Count - 1])).ChildEntities.Add(table);
                tables.Add(new TableState { Table = table });
            }
            // With create false, only the stack is adjusted.
            return !create ? null : depth == 0 ? body : CurrentCell(tables[depth - 1]);
        }

        private static WTableCell CurrentCell(TableState state)
        {
            if (state.Row == null)
                state.Row = state.Table.AddRow(false, false);
            if (state.Cell == null)
                state.Cell = state.Row.AddCell(false);
            return state.Cell;
        }

        private void CloseTables(List<TableState> tables, int depth)
        {
            // Tables are closed from the innermost outward. Rows with no cells are removed, and a
            // table left with no rows is removed from its parent.
            for (int i = tables.Count - 1; i >= depth; i--)
            {
                WTable table = tables[i].Table;
                tables.RemoveAt(i);
                for (int r = table.Rows.Count - 1; r >= 0; r--)
                    if (table.Rows[r].Cells.Count == 0)
                        table.Rows.RemoveAt(r);
                if (table.Rows.Count == 0)
                {
                    table.RemoveSelf();
                    continue;
                }
                // The table's indent, alignment and direction are taken from its first row.
                RowFormat first = table.Rows[0].RowFormat;
                table.TableFormat.LeftIndent = first.LeftIndent;
                table.TableFormat.HorizontalAlignment = first.HorizontalAlignment;
                table.TableFormat.Bidi = first.Bidi;
                table.UpdateTableGrid(true, false);
                table.RemoveUnwantedHorizontalMergeCells(table);
            }
        }

        /// <summary>A row end mark: its properties (TAP) go to the row, and the next paragraph starts a row.</summary>
        private void EndRow(TableState state, List<Sprm> sprms)
        {
            // A row mark with no open row has its properties discarded.
            if (state.Row != null)
                ApplyRowProperties(state.Row, sprms);
            state.Row = null;
            state.Cell = null;
        }

        private void ApplyRowProperties(WTableRow row, List<Sprm> sprms)
        {
            RowFormat format = row.RowFormat;
            // gapHalf and the left edge are collected over every sprm and used only after the
            // loop, so their order in the list does not matter.
            int gapHalf = 0, left = 0;
            bool hasLeft = false;
            foreach (Sprm sprm in sprms)
            {
                switch (sprm.Code)
                {
                    // A table definition: a byte cell count, count + 1 16-bit cell boundaries,
                    // then one 20-byte cell descriptor per cell. Each width is the next boundary
                    // minus this one; for example, boundaries −108 and 2052 give 108 pt. The left
                    // edge is the first boundary.
                    case 0xD608:
                    case 0xD606:
                        int count = sprm.ByteAt(0);
                        left = sprm.ShortAt(1);
                        hasLeft = true;
                        for (int i = 0; i < count && i < row.Cells.Count; i++)
                        {
                            CellFormat cell = row.Cells[i].CellFormat;
                            cell.CellWidth = (sprm.ShortAt(3 + i * 2) - sprm.ShortAt(1 + i * 2)) / 20f;
                            // Descriptors start just after the boundaries. A truncated descriptor
                            // is skipped, but the cell's width has already been set.
                            int tc = 3 + count * 2 + i * 20;
                            if (tc + 20 > sprm.Length)
                                continue;
                            int flags = (ushort)sprm.ShortAt(tc);
                            // Bit 1 starts a horizontal merge, and bit 2 alone continues one. Bit
                            // 0x20 marks a vertical merge, which starts when bit 0x40 is also set.
                            if ((flags & 3) != 0)
                                cell.HorizontalMerge = (flags & 1) != 0 ? CellMerge.Start : CellMerge.Continue;
                            if ((flags & 0x20) != 0)
                                cell.VerticalMerge = (flags & 0x40) != 0 ? CellMerge.Start : CellMerge.Continue;
                            // Bits 7 and 8 give the vertical alignment, clamped to 2.
                            cell.VerticalAlignment = (VerticalAlignment)Math.Min(2, (flags >> 7) & 3);
                            for (int b = 0; b < 4; b++)
                                SetBorder80(cell.Borders[s_tcSides[b]], sprm, tc + 4 + b * 4);
                        }
                        break;
                    case 0x9602: gapHalf = sprm.Short; break;
                    // gapHalf is subtracted here and added back after the loop, so the indent
                    // equals this value in twips when gapHalf came first.
                    case 0x9601: left = sprm.Short - gapHalf; hasLeft = true; break;
                    case 0x9407:
                        // A negative height means exact and a positive one at least; zero means
                        // auto. For example, −360 gives exactly 18 pt.
                        format.Height = Math.Abs(sprm.Short) / 20f;
                        format.HeightType = sprm.Short < 0 ? TableRowHeightType.Exactly : sprm.Short > 0 ? TableRowHeightType.AtLeast : TableRowHeightType.Auto;
                        break;
                    case 0x3404: format.IsHeaderRow = sprm.Byte != 0; break;
                    case 0x3403:
                    // A zero byte allows the row to break across pages, and any other value
                    // forbids it.
                    case 0x3466: format.IsBreakAcrossPages = sprm.Byte == 0; break;
                    case 0x5400:
                    case 0x548A: format.HorizontalAlignment = sprm.Short == 1 ? RowAlignment.Center : sprm.Short == 2 ? RowAlignment.Right : RowAlignment.Left; break;
                    case 0x560B:
                    case 0x5664: format.Bidi = sprm.Short != 0; break;
                    case 0xD605:
                    case 0xD613:
                        // 0xD605 carries six 4-byte borders and 0xD613 six 8-byte borders, in
                        // s_tableSides order. Reading stops when the data runs short.
                        int size = sprm.Code == 0xD605 ? 4 : 8;
                        for (int b = 0; b < 6 && (b + 1) * size <= sprm.Length; b++)
                        {
                            if (size == 4)
                                SetBorder80(format.Borders[s_tableSides[b]], sprm, b * 4);
                            else
                                SetBorder(format.Borders[s_tableSides[b]], sprm, b * 8);
                        }
                        break;
                    case 0xD620:
                    case 0xD62F:
                        // Bytes 0 and 1 give the cell range, first included and last excluded.
                        // Byte 2 is a side mask in top, left, bottom, right bit order, and the
                        // border data starts at byte 3.
                        for (int i = sprm.ByteAt(0); i < sprm.ByteAt(1) && i < row.Cells.Count; i++)
                            for (int b = 0; b < 4; b++)
                            {
                                if ((sprm.ByteAt(2) & (1 << b)) == 0)
                                    continue;
                                Border border = row.Cells[i].CellFormat.Borders[s_tcSides[b]];
                                if (sprm.Code == 0xD620)
                                    SetBorder80(border, sprm, 3);
                                else
                                    SetBorder(border, sprm, 3);
                            }
                        break;
                    case 0xD609:
                        // One 16-bit shading value per cell, starting from the first cell.
                        for (int i = 0; i * 2 + 2 <= sprm.Length && i < row.Cells.Count; i++)
                            SetShading80(row.Cells[i].CellFormat, (ushort)sprm.ShortAt(i * 2));
                        break;
                    case 0xD612:
                    case 0xD616:
                    case 0xD60C:
                        // The three sprms cover cells 0 to 21, 22 to 43, and 44 onward, at 10
                        // bytes per cell. For example, entry 0 of 0xD616 goes to cell 22.
                        int first = sprm.Code == 0xD612 ? 0 : sprm.Code == 0xD616 ? 22 : 44;
                        for (int i = 0; i * 10 + 10 <= sprm.Length && first + i < row.Cells.Count; i++)
                            SetShading(row.Cells[first + i].CellFormat, sprm, i * 10);
                        break;
                    case 0xD62B:
                        // Byte 0 is the cell index. In byte 1, 3 starts a vertical merge, 1
                        // continues one, and any other value clears it.
                        if (sprm.ByteAt(0) < row.Cells.Count)
                            row.Cells[sprm.ByteAt(0)].CellFormat.VerticalMerge = sprm.ByteAt(1) == 3 ? CellMerge.Start : sprm.ByteAt(1) == 1 ? CellMerge.Continue : CellMerge.None;
                        break;
                    case 0xD62C:
                        for (int i = sprm.ByteAt(0); i < sprm.ByteAt(1) && i < row.Cells.Count; i++)
                            row.Cells[i].CellFormat.VerticalAlignment = (VerticalAlignment)Math.Min(2, (int)sprm.ByteAt(2));
                        break;
                    // 0xD634 sets the row's default padding, while 0xD632 sets padding on a range
                    // of cells.
                    case 0xD634: SetPaddings(format.Paddings, sprm); break;
                    case 0xD632:
                        for (int i = sprm.ByteAt(0); i < sprm.ByteAt(1) && i < row.Cells.Count; i++)
                            SetPaddings(row.Cells[i].CellFormat.Paddings, sprm);
                        break;
                    // A type byte followed by a 16-bit value; SetWidth converts it.
                    case 0xF614: SetWidth(format.PreferredWidth, sprm.ByteAt(0), sprm.ShortAt(1)); break;
                    case 0xD635:
                        for (int i = sprm.ByteAt(0); i < sprm.ByteAt(1) && i < row.Cells.Count; i++)
                            SetWidth(row.Cells[i].CellFormat.PreferredWidth, sprm.ByteAt(2), sprm.ShortAt(3));
                        break;
                    // The before and after widths are taken only when the type is 3, meaning
                    // twips.
                    case 0xF617: if (sprm.ByteAt(0) == 3) format.BeforeWidth = sprm.ShortAt(1) / 20f; break;
                    case 0xF618: if (sprm.ByteAt(0) == 3) format.AfterWidth = sprm.ShortAt(1) / 20f; break;
                }
            }
            // Without an explicit left padding, left and right padding both come from gapHalf; for
            // example, 108 gives 5.4 pt.
            if (!format.Paddings.HasKey(Paddings.LeftKey))
                format.Paddings.Left = format.Paddings.Right = gapHalf / 20f;
            // For example, a first boundary of −108 with gapHalf 108 gives an indent of 0. The
            // indent is set only when a left edge was read.
            if (hasLeft)
                format.LeftIndent = (left + gapHalf) / 20f;
        }

        /// <summary>
        /// Cell border order used by the table definition descriptors and by the side masks.
        /// </summary>
        private static readonly Border.BorderPositions[] s_tcSides = { Border.BorderPositions.Top, Border.BorderPositions.Left, Border.BorderPositions.Bottom, Border.BorderPositions.Right };
        private static readonly Border.BorderPositions[] s_tableSides = { Border.BorderPositions.Top, Border.BorderPositions.Left, Border.BorderPositions.Bottom,
            Border.BorderPositions.Right, Border.BorderPositions.Horizontal, Border.BorderPositions.Vertical };

        /// <summary>A CSSA: cells, sides (top 1, left 2, bottom 4, right 8) and a margin in twips.</summary>
        private static void SetPaddings(Paddings paddings, Sprm sprm)
        {
            // Byte 3 is the unit type, and only 3 (twips) is applied. Sides 0x05, for example, set
            // top and bottom.
            if (sprm.ByteAt(3) != 3)
                return;
            float value = sprm.ShortAt(4) / 20f;
            int sides = sprm.ByteAt(2);
            if ((sides & 1) != 0) paddings.Top = value;
            if ((sides & 2) != 0) paddings.Left = value;
            if ((sides & 4) != 0) paddings.Bottom = value;
            if ((sides & 8) != 0) paddings.Right = value;
        }

        /// <summary>A preferred width: type 1 auto, 2 fiftieths of a percent, 3 twips.</summary>
        private static void SetWidth(PreferredWidth width, int type, int value)
        {
            // For example, type 2 with 5000 gives 100 %, type 3 with 1440 gives 72 pt, and any
            // other type gives a width of 0.
            width.WidthType = type == 2 ? FtsWidth.Percentage : type == 3 ? FtsWidth.Point : type == 1 ? FtsWidth.Auto : FtsWidth.None;
            width.Width = type == 2 ? value / 50f : type == 3 ? value / 20f : 0;
        }
    }
}
