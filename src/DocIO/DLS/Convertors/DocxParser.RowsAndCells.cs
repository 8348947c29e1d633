/*
 * Reads a table from WordprocessingML into a WTable. ParseTableValue walks the children of a tbl
 * element and hands each row to ParseTableRow, which hands each cell to ParseTableCell. Row and
 * cell content controls go through ParseStructureDocumentTagRow/ParseSDTRowContent and
 * ParseStructureDocumentTagCell/ParseSDTCellContent, which call back into the row and cell
 * parsers. A cellGridSpan dictionary and an isTableCellWidthDefined flag are passed by reference
 * through every level, and after the last row ParseTableValue uses them to rebuild the grid and
 * the cell widths. Repeating-section rows bound to custom XML are buffered in a stream so they can
 * be parsed again once for each further data item.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Syncfusion.Compression.Zip;
using Syncfusion.Office;

#endregion
namespace Syncfusion.DocIO.DLS.Convertors
{
    #region internal class

    internal partial class DocxParser : DocumentParser
    {
        #region docx specific functions (read from XML)

        #region ParseTableValue
        /// <summary>
        /// The reader must be inside the table's start element on entry, because the loop stops at
        /// the first node named tbl. The table-wide flags IsAllCellsHavePointWidth,
        /// HasOnlyParagraphs and HasOnlyHorizontalText start as true, and ParseTableRow clears them
        /// when a cell breaks the condition. Once every row is read, the grid, the grid spans and
        /// the cell widths are reconciled in a fixed order.
        /// </summary>
        private void ParseTableValue(XmlReader reader, WTable table)
        {
            // A null table is rejected before the reader is touched.
            if (table == null)
                throw new ArgumentException("table");

            // A handler sets needSkip when the reader is already where the next step should start,
            // so the loop does not call Read again.
            bool needSkip = false;

            SkipWhitespaces(reader);
            // Holds grid spans per cell with keys of the form rowIndex,cellIndex.
            // UpdateTableCellWidth removes the entries it uses, and whatever remains is cleared at
            // the end.
            Dictionary<string, short> cellGridSpan = new Dictionary<string, short>();
            // Becomes true once any row has more cells than the grid has columns. That alone is
            // enough to make UpdateTableGrid run below.
            bool isTableCellFormatWidthDefined = false;
            // Starts true and is passed by reference to every cell parser. Any cell that fails the
            // width tests in ParseTableRow or ParseSDTCellContent turns it false for the whole
            // table.
            bool isTableCellWidthDefined = true;
            // Holds the cell count of row 0, so every later row is compared with the first row,
            // not with the row just before it.
            int previousRowCellCount = 0;
            table.IsAllCellsHavePointWidth = true;
            table.HasOnlyParagraphs = true;
            table.HasOnlyHorizontalText = true;
            // Reads sibling nodes until the reader lands on a node whose local name is tbl, which
            // is this table's closing tag.
            while (reader.LocalName != "tbl")
            {
                needSkip = false;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.LocalName)
                    {
                        // ParseTableProperties reports through firstChild whether it read any
                        // child. When it did (firstChild false), the loop skips its own Read and
                        // the borders are recomputed from DocxTableFormat.
                        case "tblPr":
                            {
                                bool firstChild = true;

                                ParseTableProperties(reader, table, ref firstChild);
                            
                                if (!firstChild)
                                {
                                    needSkip = true;
                                    UpdateTableBorders(table.DocxTableFormat);
                                }
                                break;
                            }
                        case "pPr":
                            {

                                IWParagraph paragraph = null;
                                // A pPr directly under the table goes to the document's last
                                // paragraph once IsNeedToApplyParaFormat is set, and otherwise to
                                // a new paragraph added to the last section. The flag is then set,
                                // so later pPr elements reuse that paragraph.
                                if (IsNeedToApplyParaFormat)
                                    paragraph = m_doc.LastParagraph;
                                else
                                    paragraph = m_doc.LastSection.AddParagraph();
                                ParseParagraphFormat(reader, paragraph.ParagraphFormat);
                                IsNeedToApplyParaFormat = true;
                                break;
                            }
                        case "tblGrid":
                            {
                                // A self-closing tblGrid marks the grid as corrupted. A non-empty
                                // one is parsed only when the table has no columns yet or is not
                                // auto-resized, so an auto-resized table keeps a grid it already
                                // holds.
                                if (!reader.IsEmptyElement)
                                {
                                    string localName = reader.LocalName;

                                    reader.Read();

                                    // If Read lands straight on the matching end tag, the element
                                    // was written as an open and close pair with nothing inside.
                                    // Nothing is parsed, and unlike the self-closing form the grid
                                    // is not flagged as corrupted.
                                    if (!((localName == reader.LocalName) && (reader.NodeType == XmlNodeType.EndElement)))
                                    {
                                        if ((table.TableGrid.Count <= 0) || !table.TableFormat.IsAutoResized)
                                        {
                                            ParseTableGrid(reader,table, false, localName);
                                        }
                                    }
                                }
                                else
                                    table.IsTableGridCorrupted = true;
                                break;
                            }
                        case "tr":
                            {
                                m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_2, (int)SupportedElementFlag_2.Row);

                                // The row is added empty. ApplyTableProperties runs before
                                // ParseTableRow, so the values the row reads from its own trPr and
                                // tblPrEx are applied after the table-level ones.
                                WTableRow tableRow = table.AddRow(false, false);
                                ApplyTableProperties(tableRow, table);
                                ParseTableRow(reader, tableRow, ref isTableCellWidthDefined, cellGridSpan);

                                m_doc.UpdateTableFormatRevision(tableRow);

                                // Example: 4 cells against a 3-column tblGrid sets the flag, and
                                // from then on the grid is rebuilt from cell widths at the end.
                                if (tableRow.Cells.Count > table.TableGrid.Count)
                                    isTableCellFormatWidthDefined = true;
                                // Row 0 sets the reference count. Once any later row differs,
                                // IsAllRowsHaveSameCellCount is cleared and never set back. Counts
                                // 3, 3, 2 clear it at the third row.
                                if (tableRow.Index == 0)
                                    previousRowCellCount = tableRow.Cells.Count;
                                else if (table.IsAllRowsHaveSameCellCount && previousRowCellCount != tableRow.Cells.Count)
                                    table.IsAllRowsHaveSameCellCount = false;
                                break;
                            }
                        case "sdt":
                            {
                                // Rows wrapped in a row content control are added to this same
                                // table and share the width flag and the grid-span map.
                                RowContentControl sdtRow = new RowContentControl(table.Document);
                                ParseStructureDocumentTagRow(reader, sdtRow, table, ref isTableCellWidthDefined, cellGridSpan);
                                break;
                            }
                        // Bookmark and editable-range starts are parsed with a null context, while
                        // the matching ends receive the table.
                        case "bookmarkStart":
                            {
                                m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_1, (int)SupportedElementFlag_1.BookmarkStart);
                                ParseBookmarkStart(reader, null);
                                break;
                            }
                        case "bookmarkEnd":
                            {
                                m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_1, (int)SupportedElementFlag_1.BookmarkEnd);
                                ParseBookmarkEnd(reader, table);
                                break;
                            }
                        case "permStart":
                            {
                                m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_2, (int)SupportedElementFlag_2.EditableRangeStart);
                                ParseEditableRangeStart(reader, null);
                                break;
                            }
                        case "permEnd":
                            {
                                m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_2, (int)SupportedElementFlag_2.EditableRangeEnd);
                                ParseEditableRangeEnd(reader, table);
                                break;
                            }
                        case "moveFromRangeEnd":
                        case "moveToRangeEnd":
                            {
                                ParseMoveRangeEnd(reader, table);
                                // moveRevision is cleared after either kind of move range end,
                                // once the end has been parsed.
                                moveRevision = null;
                                break;
                            }
                        case "commentRangeEnd":
                            {
                                // The comment end is placed among the items of the last paragraph
                                // of the table's last cell, so at least one cell must already have
                                // been parsed.
                                ParseCommentRangeEnd(reader, table.LastCell.LastParagraph.Items, null);
                                break;
                            }
                        default:
                            {
                                // In Word 2003 XML, bookmarks are annotation elements whose type
                                // attribute, in the wordml namespace, selects start or end. Other
                                // annotation types are passed over.
                                if (IsWord2003ML && reader.LocalName == "annotation")
                                {
                                    string type = reader.GetAttribute("type", "http://schemas.microsoft.com/office/word/2003/wordml");
                                    if (type == "Word.Bookmark.Start")
                                        ParseBookmarkStart(reader, null);
                                    else if (type == "Word.Bookmark.End")
                                        ParseBookmarkEnd(reader, table);
                                }
                                break;
                            } 
                    }

                    if (needSkip == false)
                        reader.Read();
                }
                else
                    reader.Read();
            }
            // Spans are checked only when every row has as many cells as row 0 and that count
            // equals the number of grid columns. For example, 3 cells per row over a 3-column grid
            // qualifies.
            if ((table.Rows.Count > 0) && (table.Rows[0].Cells.Count > 0) && (table.IsAllRowsHaveSameCellCount) && (table.Rows[0].Cells.Count == table.TableGrid.Count))
                CheckGridSpan(table);
            if (table.IsInCell == false)
                table.IsUpdateCellWidthByPartitioning = true;
            // The grid is rebuilt when some row had more cells than the grid, or when every cell
            // width was defined and the table is not auto-resized. A table with no rows, or whose
            // first row has no cells, skips this.
            if ((table.Rows.Count > 0) && (table.Rows[0].Cells.Count > 0) && (isTableCellFormatWidthDefined || (isTableCellWidthDefined && !table.TableFormat.IsAutoResized)))
            {
                table.UpdateTableGrid(isTableCellFormatWidthDefined, IsNeedtoConsiderGridafter(table));
            }
            // Spans are recomputed after any grid rebuild. Widths are then refreshed from the grid
            // only when it has more than one column.
            table.UpdateGridSpan();
            if (table.TableGrid.Count > 1)
                UpdateTableCellWidth(table, cellGridSpan);
            // Entries that UpdateTableCellWidth did not consume, such as those of rows it skipped,
            // are dropped here.
            if (cellGridSpan.Count != 0)
            {
                cellGridSpan.Clear();
                cellGridSpan = null;
            }
            // Horizontal merge cells are removed last, after spans and widths are final.
            table.RemoveUnwantedHorizontalMergeCells(table);
        }
        #endregion
        #region CheckGridSpan
        /// <summary>
        /// Checks the grid span.
        /// </summary>
        /// <param name="table">The table.</param>
        private void CheckGridSpan(WTable table)
        {
            // The caller guarantees that each row's cell count equals the grid column count, so
            // any span above 1 claims more columns than the grid has. With 3 cells on a 3-column
            // grid, spans 1, 2, 1 add up to 4. A column whose span is identical in every row is
            // reset to 1 everywhere.
            List<int> gridSpansToBeRemoved = new List<int>();
            for (int i = 0; i < table.Rows[0].Cells.Count; i++)
            {
                if (table.Rows[0].Cells[i].GridSpan > 1)
                {
                    bool isGridSpanValid = true;
                    short gridSpan = table.Rows[0].Cells[i].GridSpan;
                    // Indexing Rows[j].Cells[i] relies on the caller's check that all rows share
                    // the first row's cell count.
                    for (int j = 1; j < table.Rows.Count; j++)
                    {
                        if (gridSpan != table.Rows[j].Cells[i].GridSpan)
                        {
                            isGridSpanValid = false;
                            break;
                        }
                        // A nonzero BeforeWidth in any row reached during this scan ends the
                        // method. Indexes already collected are discarded, and no span is changed.
                        if (table.Rows[j].RowFormat.BeforeWidth != 0)
                            return;
                    }
                    if (isGridSpanValid)
                        gridSpansToBeRemoved.Add(i);
                }
            }
            // After the resets, every cell width is recomputed. m_gridCount restarts at 0 for each
            // row and rises once per cell, so after the loop it equals the last row's cell count,
            // which IsNeedtoConsiderGridafter reads next.
            if (gridSpansToBeRemoved.Count > 0)
            {
                foreach (int gridSapnToBeRemoved in gridSpansToBeRemoved)
                {
                    foreach (WTableRow tableRow in table.Rows)
                        tableRow.Cells[gridSapnToBeRemoved].GridSpan = 1;
                }
                foreach (WTableRow tableRow in table.Rows)
                {
                    m_gridCount = 0;
                    foreach (WTableCell cell in tableRow.Cells)
                    {
                        UpdateCellWidth(cell, cell.GridSpan);
                        ++m_gridCount;
                    }
                }
            }
        }
        /// <summary>
        /// Returns true for an empty table or when any row's cell count differs from row 0's. When
        /// all rows match, every pass compares the same numbers, so the result is true only if
        /// m_gridCount exceeds the shared count. With 3 cells per row, m_gridCount 4 gives true and
        /// 3 gives false.
        /// </summary>
        private bool IsNeedtoConsiderGridafter(WTable table)
        {
            bool isNeed = true;
            if (table.Rows.Count > 0)
            {
                int gridafter = table.Rows[0].Cells.Count;
                foreach (WTableRow row in table.Rows)
                {
                    if (gridafter == row.Cells.Count)
                        isNeed = (this.m_gridCount > row.Cells.Count);
                    else
                    {
                        isNeed = true;
                        break;
                    }
                }
            }
            return isNeed;
        }
        #endregion
        #region UpdateTableCellWidth
        /// <summary>
        /// Only rows that pass IsRowsFirstCellWidthZero and IsCellsWidthTypesNoneOrAuto are
        /// changed. Each cell in such a row gets the distance covered by its spanned grid columns,
        /// taken from the columns' EndOffset values and divided by 20. A cell at grid 1 with span 2
        /// gets (EndOffset[2] - EndOffset[0]) / 20, for example (4320 - 1440) / 20 = 144.
        /// </summary>
        private void UpdateTableCellWidth(WTable table, Dictionary<string, short> cellGridSpan)
        {
            WTableColumnCollection columns = table.TableGrid;
            foreach (WTableRow row in table.Rows)
            {
                if (IsRowsFirstCellWidthZero(row.Cells[0]))
                {
                    int index = row.Index;
                    if (IsCellsWidthTypesNoneOrAuto(row))
                    {
                        short currentGrid = 0;
                        // Counting starts after GridBefore columns, unless the row format has
                        // IsFormattingChange set, in which case it starts at column 0.
                        if (!row.RowFormat.IsFormattingChange && row.RowFormat.GridBefore > 0)
                            currentGrid = row.RowFormat.GridBefore;
                        foreach (WTableCell cell in row.Cells)
                        {
                            int cellIndex = cell.Index;
                            string key = index.ToString() + "," + cellIndex.ToString();
                            short gridSpan = 1;
                            // A cell with no entry in cellGridSpan counts as spanning one column.
                            if (cellGridSpan.ContainsKey(key))
                                gridSpan = cellGridSpan[key];
                            // A cell whose last spanned column lies beyond the grid keeps its
                            // width and does not advance currentGrid, so the next cell is measured
                            // from the same position.
                            if ((currentGrid + gridSpan - 1) < columns.Count)
                            {
                                // Column 0 has no left neighbour, so its EndOffset is the whole
                                // width. Other positions subtract the EndOffset of the column just
                                // before the cell.
                                cell.CellFormat.CellWidth = (currentGrid == 0 ? columns[currentGrid + gridSpan - 1].EndOffset : (columns[currentGrid + gridSpan - 1].EndOffset - columns[currentGrid - 1].EndOffset)) / 20;

                                // currentGrid moves past every spanned column. A span of 3
                                // starting at column 1 goes to 3 here and then to 4, where the
                                // next cell begins.
                                if (gridSpan > 1)
                                    currentGrid = (short)(currentGrid + (gridSpan - 1));
                                // Removes visited cells
                                cellGridSpan.Remove(key);
                                currentGrid++;
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region ParseTableRow
        /// <summary>
        /// The reader must be on a tr element, and children are read until the next node named tr,
        /// the row's end tag. An empty or childless row adds nothing. m_gridCount and
        /// m_formatChangeGridCount restart at 0 for every row. Cells come from tc elements directly
        /// or through cell content controls, and both kinds land in tableRow.
        /// </summary>
        private void ParseTableRow(XmlReader reader, WTableRow tableRow, ref bool isTableCellWidthDefined, Dictionary<string, short> cellGridSpan)
        {
            // A reader that is not on a tr is rejected with XmlException. The null check for
            // tableRow happens only after the row is known to have children.
            if (reader.LocalName != "tr")
                throw new XmlException("table row element");
            if (!reader.IsEmptyElement)
            {
                string localName = reader.LocalName;

                reader.Read();

                if (!((localName == reader.LocalName) && (reader.NodeType == XmlNodeType.EndElement)))
                {
                    if (tableRow == null)
                        throw new ArgumentException("table row");

                    bool needSkip = false;
                    m_gridCount = 0;
                    m_formatChangeGridCount = 0;
                    SkipWhitespaces(reader);

                    while (reader.LocalName != "tr")
                    {
                        needSkip = false;
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            switch (reader.LocalName)
                            {
                                case "trPr":
                                    {
                                        ParseTableRowProperties(reader, tableRow);
                                        break;
                                    }
                                case "tblPrEx":
                                    {
                                        // Table property exceptions are read into the row itself.
                                        // HasTblPrEx stays true only if ParseTableProperties read
                                        // at least one child, and in that case the trailing Read
                                        // is skipped.
                                        tableRow.HasTblPrEx = true;
                                        bool firstChild = true;

                                        ParseTableProperties(reader, tableRow, ref firstChild);
                                        if (firstChild)
                                        {
                                            tableRow.HasTblPrEx = false;
                                            break;
                                        }
                                        else
                                            needSkip = true;
                                        break;
                                    }
                                case "pPr":
                                    {
                                        // Handled the same way as a pPr directly under the table:
                                        // the last paragraph is reused once
                                        // IsNeedToApplyParaFormat is set, and otherwise a
                                        // paragraph is added to the last section.
                                        IWParagraph paragraph = null;
                                        if (IsNeedToApplyParaFormat)
                                            paragraph = m_doc.LastParagraph;
                                        else
                                            paragraph = m_doc.LastSection.AddParagraph();
                                        ParseParagraphFormat(reader, paragraph.ParagraphFormat);
                                        IsNeedToApplyParaFormat = true;
                                        break;
                                    }
                                case "sdt":
                                    {
                                        // Cells wrapped in a cell content control are added to
                                        // this row through ParseStructureDocumentTagCell.
                                        CellContentControl sdtCell = new CellContentControl(tableRow.Document);
                                        ParseStructureDocumentTagCell(reader, sdtCell, tableRow, ref isTableCellWidthDefined, cellGridSpan);
                                        break;
                                    }
                                case "altChunk":
                                    {
                                        // An alternate chunk found between cells is parsed and
                                        // queued in AltChunkCollection. It moves into the next
                                        // cell created, or into an extra cell added after the
                                        // row's last child if no cell follows.
                                        AlternateChunk altChunk = new AlternateChunk(m_doc);
                                        AddBookmark(altChunk);
                                        ParseAlternateChunk(reader, altChunk);
                                        AltChunkCollection.Add(altChunk);
                                        break;
                                    }
                                case "tc":
                                    {
                                        m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_2, (int)SupportedElementFlag_2.TableCell);

                                        WTableCell tableCell = tableRow.AddCell(false);
                                        // Queued alternate chunks are attached before the cell's
                                        // own content is parsed.
                                        if ((m_altChunkCollection != null) && (m_altChunkCollection.Count != 0))
                                            AddAltChunk(tableCell);
                                        ParseTableCell(reader, tableCell, cellGridSpan);
                                        // A single cell whose preferred width is not in points
                                        // clears IsAllCellsHavePointWidth for the whole table.
                                        if ((tableRow.OwnerTable != null) && (tableRow.OwnerTable.IsAllCellsHavePointWidth) && (tableCell.PreferredWidth.WidthType != FtsWidth.Point))
                                            tableRow.OwnerTable.IsAllCellsHavePointWidth = false;
                                        // A cell that holds a nested table or has a content
                                        // control clears HasOnlyParagraphs. Any of the four
                                        // vertical text directions clears HasOnlyHorizontalText.
                                        if ((tableRow.OwnerTable != null) && (tableCell.OwnerRow.OwnerTable.HasOnlyParagraphs) &&
                                            ((tableCell.Tables != null && tableCell.Tables.Count > 0) || tableCell.ContentControl != null))
                                            tableCell.OwnerRow.OwnerTable.HasOnlyParagraphs = false;
                                        if ((tableRow.OwnerTable != null) && (tableCell.OwnerRow.OwnerTable.HasOnlyHorizontalText) &&
                                             (tableCell.CellFormat.TextDirection == TextDirection.Vertical || tableCell.CellFormat.TextDirection == TextDirection.VerticalBottomToTop ||
                                             tableCell.CellFormat.TextDirection == TextDirection.VerticalTopToBottom || tableCell.CellFormat.TextDirection == TextDirection.VerticalFarEast))
                                            tableCell.OwnerRow.OwnerTable.HasOnlyHorizontalText = false;
                                        // The flag is cleared by a cell whose preferred width is
                                        // neither points nor percentage. It is also cleared by a
                                        // multi-column cell when the table is auto-resized and has
                                        // no preferred table width (type None). A spanned
                                        // point-width cell in a table that is not auto-resized
                                        // keeps it.
                                        if ((isTableCellWidthDefined) && ((tableCell.PreferredWidth.WidthType != FtsWidth.Point && tableCell.PreferredWidth.WidthType != FtsWidth.Percentage) || (tableCell.GridSpan > 1 && (tableCell.OwnerRow.OwnerTable.TableFormat.IsAutoResized ? (tableCell.OwnerRow.OwnerTable.PreferredTableWidth.WidthType == FtsWidth.None) : false))))
                                            isTableCellWidthDefined = false;
                                        tableCell.SetHasPreferredWidth();
                                        break;
                                    }
                                case "bookmarkStart":
                                    {
                                        m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_1, (int)SupportedElementFlag_1.BookmarkStart);
                                        ParseBookmarkStart(reader, null);
                                        break;
                                    }
                                case "bookmarkEnd":
                                    {
                                        m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_1, (int)SupportedElementFlag_1.BookmarkEnd);
                                        ParseBookmarkEnd(reader, tableRow);
                                        break;
                                    }
                                case "permStart":
                                    {
                                        m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_2, (int)SupportedElementFlag_2.EditableRangeStart);
                                        ParseEditableRangeStart(reader, null);
                                        break;
                                    }
                                case "permEnd":
                                    {
                                        m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_2, (int)SupportedElementFlag_2.EditableRangeEnd);
                                        ParseEditableRangeEnd(reader, tableRow);
                                        break;
                                    }
                                case "moveFromRangeEnd":
                                case "moveToRangeEnd":
                                    {
                                        // moveRevision is cleared after either kind of move range
                                        // end, as at table level.
                                        ParseMoveRangeEnd(reader, tableRow);
                                        moveRevision = null;
                                        break;
                                    }
                                case "commentRangeStart":
                                    {
                                        // Comment range starts are parsed with a null context, and
                                        // ends receive the row.
                                        ParseCommentRangeStart(reader, null);
                                        break;
                                    }
                                case "commentRangeEnd":
                                    {
                                        ParseCommentRangeEnd(reader, null, tableRow);
                                        break;
                                    }
                                default:
                                    {
                                        if (IsWord2003ML && reader.LocalName == "annotation")
                                        {
                                            string type = reader.GetAttribute("type", "http://schemas.microsoft.com/office/word/2003/wordml");
                                            if (type == "Word.Bookmark.Start")
                                                ParseBookmarkStart(reader, null);
                                            else if (type == "Word.Bookmark.End")
                                                ParseBookmarkEnd(reader, tableRow);
                                        }
                                        break;
                                    }
                            }

                            if (!needSkip)
                                reader.Read();
                        }
                        else
                            reader.Read();
                        SkipWhitespaces(reader);
                    }
                    // A chunk still queued when the row ends, meaning it came after the final tc,
                    // gets its own trailing cell in this row.
                    if ((reader.LocalName == "tr") && (m_altChunkCollection != null) && (m_altChunkCollection.Count != 0))
                    {
                        WTableCell tableCell = tableRow.AddCell(false);
                        AddAltChunk(tableCell);
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Each queued chunk is passed to tableCell.AddAltChunk, and the chunk it returns is added
        /// to the last section's body collection when a section exists. The queue is then emptied,
        /// so each chunk goes into one cell only.
        /// </summary>
        private void AddAltChunk(WTableCell tableCell)
        {
            foreach (AlternateChunk entity in AltChunkCollection)
            {
                 AlternateChunk alternateChunk = tableCell.AddAltChunk(entity);
                 if (m_doc.LastSection != null)
                     m_doc.LastSection.Body.AlternateChunkCollection.Add(alternateChunk);
            }
            AltChunkCollection.Clear();
        }

        #region ParseStructureDocumentTagCell
        /// <summary>
        /// sdtPr is read into the control's properties, sdtContent into cells of tableRow, and
        /// sdtEndPr into the break character format. Other children are passed over. Reading stops
        /// at the next node named like the opening element; localName1 and localName hold the same
        /// name.
        /// </summary>
        private void ParseStructureDocumentTagCell(XmlReader reader, CellContentControl sdtCell, WTableRow tableRow, ref bool isTableCellWidthDefined, Dictionary<string, short> cellGridSpan)
        {
            // Leading non-element nodes are skipped, so the names captured below belong to the sdt
            // element.
            while (reader.NodeType != XmlNodeType.Element)
                reader.Read();
            m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_2, (int)SupportedElementFlag_2.StructureDocumentTagCell);
            if (!reader.IsEmptyElement)
            {
                string localName1 = reader.LocalName;
                string localName = reader.LocalName;
                reader.Read();
                if (!((localName == reader.LocalName) && (reader.NodeType == XmlNodeType.EndElement)))
                {
                    bool needSkip = false;
                    SkipWhitespaces(reader);
                    while (reader.LocalName != localName1)
                    {
                        needSkip = false;
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            switch (reader.LocalName)
                            {
                                case "sdtPr":
                                    {
                                       ParseSDTProperties(reader, sdtCell.ContentControlProperties);
                                        break;
                                    }
                                case "sdtContent":
                                    {
                                        // Cell content is parsed straight from the live reader.
                                        // Row content controls instead buffer their content in a
                                        // stream.
                                        ParseSDTCellContent(reader, sdtCell, tableRow, ref isTableCellWidthDefined, cellGridSpan);
                                        break;
                                    }
                                case "sdtEndPr":
                                    {
                                        ParseSDTEndCharacterFormat(reader, sdtCell.BreakCharacterFormat);
                                        break;
                                    }
                            }
                            if (needSkip == false)
                                reader.Read();
                        }
                        else
                            reader.Read();
                    }
                }
            }
        }
        #endregion

        #region ParseSDTCellContent
        /// <summary>
        /// Each tc inside sdtContent becomes a cell of tableRow linked to sdtCell. A nested sdt
        /// gets its own CellContentControl and recurses through ParseStructureDocumentTagCell, so
        /// its cells join the same row. Other children are passed over, and since needSkip is never
        /// set here, the reader advances after every case.
        /// </summary>
        private void ParseSDTCellContent(XmlReader reader, CellContentControl sdtCell, WTableRow tableRow, ref bool isTableCellWidthDefined, Dictionary<string, short> cellGridSpan)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");
            // Skips unknown tags and white spaces
            while (reader.NodeType != XmlNodeType.Element)
                reader.Read();
            string parentlocalName = reader.LocalName;

            if (!reader.IsEmptyElement)
            {
                string localName = reader.LocalName;

                reader.Read();

                if (!((localName == reader.LocalName) && (reader.NodeType == XmlNodeType.EndElement)))
                {
                    bool needSkip = false;
                    SkipWhitespaces(reader);
                    // The loop stops at the next node named like the content element, which is its
                    // end tag.
                    while (reader.LocalName != parentlocalName)
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            switch (reader.LocalName)
                            {
                                case "tc":
                                    {
                                        m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_2, (int)SupportedElementFlag_2.TableCell);

                                        WTableCell tableCell = tableRow.AddCell(false);
                                        if ((m_altChunkCollection != null) && (m_altChunkCollection.Count != 0))
                                            AddAltChunk(tableCell);
                                        ParseTableCell(reader, tableCell, cellGridSpan);
                                        // Every cell in this content is linked to the same
                                        // sdtCell, after ParseTableCell has filled it.
                                        tableCell.ContentControl = sdtCell;
                                        // Unlike a plain tc, any multi-column cell here clears
                                        // isTableCellWidthDefined, whether or not the table is
                                        // auto-resized.
                                        if ((isTableCellWidthDefined) && ((tableCell.PreferredWidth.WidthType != FtsWidth.Point && tableCell.PreferredWidth.WidthType != FtsWidth.Percentage) || (tableCell.GridSpan > 1)))
                                            isTableCellWidthDefined = false;
                                        // Cells whose control is bound to XML are recorded in
                                        // CellContentControls, where UpdateXPathForRepeatSection
                                        // can find and rewrite them.
                                        if (sdtCell.ContentControlProperties.XmlMapping != null)
                                            CellContentControls.Add(tableCell);
                                        tableCell.SetHasPreferredWidth();
                                        break;
                                    }
                                case "sdt":
                                    {
                                        CellContentControl sdtCell1 = new CellContentControl(m_doc);
                                        ParseStructureDocumentTagCell(reader, sdtCell1, tableRow, ref isTableCellWidthDefined, cellGridSpan);
                                        break;
                                    }
                            }
                            if (needSkip == false)
                                reader.Read();
                        }
                        else
                            reader.Read();

                    }
                }
            }
        }
        #endregion

        #region ParseStructureDocumentTagRow
        /// <summary>
        /// sdtPr goes into the control's properties, sdtEndPr into its break format, and sdtContent
        /// is copied into a MemoryStream and parsed from there into rows of table.
        /// isSDTcontentFirst starts true and is shared by reference with every parse of this
        /// control's content, including repeats. As a result, only the very first row produced gets
        /// sdtRow as its ContentControl.
        /// </summary>
        private void ParseStructureDocumentTagRow(XmlReader reader, RowContentControl sdtRow, WTable table, ref bool isTableCellWidthDefined, Dictionary<string, short> cellGridSpan)
        {
            while (reader.NodeType != XmlNodeType.Element)
                reader.Read();
            m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_2, (int)SupportedElementFlag_2.StructureDocumentTagRow);
            if (!reader.IsEmptyElement)
            {
                string localName1 = reader.LocalName;
                string localName = reader.LocalName;
                reader.Read();
                // After Read, a reader on the element's own end tag means it had no children, and
                // nothing is parsed.
                if (!((localName1 == reader.LocalName) && (reader.NodeType == XmlNodeType.EndElement)))
                {
                    bool needSkip = false;
                    SkipWhitespaces(reader);
                    bool isSDTcontentFirst = true;//for update row formatting
                    while (reader.LocalName != localName)
                    {
                        needSkip = false;
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            switch (reader.LocalName)
                            {
                                case "sdtPr":
                                    {
                                            ParseSDTProperties(reader, sdtRow.ContentControlProperties);
                                        break;
                                    }
                                case "sdtContent":
                                    {
                                        // XmlReader is forward-only, so the subtree is buffered in
                                        // order to parse it once here and again for each repeated
                                        // item. needSkip keeps the loop from calling Read after
                                        // ReadSingleNodeIntoStream.
                                        MemoryStream stream = ReadSingleNodeIntoStream(reader);
                                        ParseSDTRowContent(stream, sdtRow, table, ref isSDTcontentFirst, ref isTableCellWidthDefined, cellGridSpan);
                                        needSkip = true;

                                        // Rows are repeated only for a RepeatingSection whose
                                        // XmlMapping exists and is mapped. The number of items is
                                        // taken from the custom XML parts of the package.
                                        if (sdtRow.ContentControlProperties.XmlMapping != null && sdtRow.ContentControlProperties.XmlMapping.IsMapped && sdtRow.ContentControlProperties.Type == ContentControlType.RepeatingSection)
                                        {
                                            int itemsCount = 0;
                                            string tempPath = string.Empty;
                                            string parentOfTempPath = string.Empty;
                                            // If the container found does not carry the name
                                            // customXml/, the case ends here and the rows already
                                            // parsed stand alone.
                                            PartContainer partContainer = m_doc.DocxPackage.FindPartContainer("customXml/");

                                            //Gets Xml element nodes
                                            if (partContainer.Name != "customXml/")
                                                break;
                                            // First pass: only parts whose key contains Props and
                                            // that have data are opened. If the root of such a
                                            // part has an itemID attribute equal to the mapping's
                                            // StoreItemID, GetXMLNodesForRepeatSection runs with
                                            // that part's key. The first match that yields items
                                            // ends the search.
                                            foreach (KeyValuePair<string, Part> part in partContainer.XmlParts)
                                            {
                                                string key = part.Key;
                                                if (key.Contains("Props") && partContainer.XmlParts[part.Key].DataStream.Length > 0)
                                                {
                                                    //Gets Stream info from xml part.
                                                    Stream contentTypesStream = UtilityMethods.CloneStream(partContainer.XmlParts[part.Key].DataStream);
                                                    //reading information using XmlDocument
                                                    XmlDocument xmlTemp = new XmlDocument();
                                                    using (XmlTextReader txtReader = new XmlTextReader(contentTypesStream))
                                                    {
                                                        // With namespace handling off, attribute names keep
                                                        // their prefix, so a prefixed name still passes the
                                                        // Contains test on itemID. A null XmlResolver stops
                                                        // external resources from being loaded.
                                                        txtReader.Namespaces = false;
                                                        txtReader.XmlResolver = null;
                                                        xmlTemp.Load(txtReader);
                                                    }
                                                    XmlElement rootElement = xmlTemp.DocumentElement;
                                                    if (rootElement != null)
                                                    {
                                                        XmlAttributeCollection attributes = rootElement.Attributes;
                                                        foreach (XmlAttribute attribute in attributes)
                                                        {
                                                            if (attribute.Name.Contains("itemID") && attribute.Value.Equals(sdtRow.ContentControlProperties.XmlMapping.StoreItemID))
                                                            {
                                                                GetXMLNodesForRepeatSection(ref tempPath, ref parentOfTempPath, ref itemsCount, partContainer, sdtRow, key);
                                                                if (itemsCount > 0)
                                                                    break;
                                                            }
                                                        }
                                                        if (itemsCount > 0)
                                                            break;
                                                    }
                                                }
                                            }

                                            // When no Props part matches, every XML part is tried
                                            // in turn. The count and paths from the first part
                                            // that yields items are kept.
                                            if (itemsCount == 0)
                                            {
                                                foreach (KeyValuePair<string, Part> part in partContainer.XmlParts)
                                                {
                                                    GetXMLNodesForRepeatSection(ref tempPath, ref parentOfTempPath, ref itemsCount, partContainer, sdtRow, part.Key);
                                                    if (itemsCount > 0)
                                                        break;
                                                }
                                            }
                                            // The rows already parsed count as item 1, so the
                                            // copies start at XPath index 2, and itemsCount - 1
                                            // more sets of rows are added.
                                            UpdateXPathForRepeatSection(itemsCount, table, stream, 2, tempPath, parentOfTempPath, ref isSDTcontentFirst, ref isTableCellWidthDefined, cellGridSpan, sdtRow);
                                        }
                                        break;
                                    }
                                case "sdtEndPr":
                                    {
                                        ParseSDTEndCharacterFormat(reader, sdtRow.BreakCharacterFormat);
                                        break;
                                    }
                            }
                            if (needSkip == false)
                                reader.Read();
                        }
                        else
                            reader.Read();

                    }
                }
            }

        }
        #endregion

        #region UpdateXPathForRepeatSection

        /// <summary>
        /// Each pass parses the buffered content again into the same table, under a new
        /// RowContentControl with cloned properties, adding one set of rows per extra item. Before
        /// parsing, the block, cell and inline control lists are saved and cleared, so afterwards
        /// they hold only the new copy's controls. Those get their XPath index set to sdtRowIndex,
        /// and then the saved entries are appended back. With itemsCount 3, the copies get indexes
        /// 2 and 3.
        /// </summary>
        private void UpdateXPathForRepeatSection(int itemsCount, WTable table, MemoryStream stream, int sdtRowIndex, 
            string tempPath, string parentOfTempPath, ref bool isSDTcontentFirst, ref bool isTableCellWidthDefined, Dictionary<string, short> cellGridSpan, 
            RowContentControl sdtRow)
        {
            while (itemsCount > 1)
            {
                List<BlockContentControl> blockContentControls = new List<BlockContentControl>();
                List<InlineContentControl> inlineContentControls = new List<InlineContentControl>();
                List<WTableCell> cellContentControls = new List<WTableCell>();
                foreach (BlockContentControl sdt in BlockContentControls)
                    blockContentControls.Add(sdt);
                foreach (WTableCell sdt in CellContentControls)
                    cellContentControls.Add(sdt);
                foreach (InlineContentControl sdt in InlineContentControls)
                    inlineContentControls.Add(sdt);
                BlockContentControls.Clear();
                InlineContentControls.Clear();
                CellContentControls.Clear();
                stream.Position = 0;
                RowContentControl sdtNewRow = new RowContentControl(table.Document);
                sdtNewRow.ContentControlProperties = sdtRow.ContentControlProperties.Clone();
                ParseSDTRowContent(stream, sdtNewRow, table, ref isSDTcontentFirst, ref isTableCellWidthDefined, cellGridSpan);
                itemsCount--;
                foreach (BlockContentControl sdt in BlockContentControls)
                {
                    if (sdt.ContentControlProperties.XmlMapping != null)
                        sdt.ContentControlProperties.XmlMapping.XPath = GetNewpath(sdt.ContentControlProperties.XmlMapping.XPath, tempPath, parentOfTempPath, sdtRowIndex);
                }
                foreach (WTableCell sdt in CellContentControls)
                {
                    if (sdt.ContentControl != null && sdt.ContentControl.ContentControlProperties.XmlMapping != null)
                        sdt.ContentControl.ContentControlProperties.XmlMapping.XPath = GetNewpath(sdt.ContentControl.ContentControlProperties.XmlMapping.XPath, tempPath, parentOfTempPath, sdtRowIndex);
                }
                foreach (InlineContentControl sdt in InlineContentControls)
                {
                    if (sdt.ContentControlProperties.XmlMapping != null)
                        sdt.ContentControlProperties.XmlMapping.XPath = GetNewpath(sdt.ContentControlProperties.XmlMapping.XPath, tempPath, parentOfTempPath, sdtRowIndex);
                }
                // Each further copy points at the next data item.
                sdtRowIndex++;
                foreach (BlockContentControl sdt in blockContentControls)
                    BlockContentControls.Add(sdt);
                foreach (WTableCell sdt in cellContentControls)
                    CellContentControls.Add(sdt);
                foreach (InlineContentControl sdt in inlineContentControls)
                    InlineContentControls.Add(sdt);
            }
        }

        /// <summary>
        /// Finds the first XPath step that contains tempPath and is either step 0 or comes right
        /// after parentOfTempPath. Any prefix up to a colon is dropped, and whatever follows
        /// tempPath in that step is replaced with [sdtRowIndex]. For step item[1], tempPath item
        /// and index 3, the text after item is [1], and the step becomes item[3]. A path with no
        /// matching step is returned unchanged.
        /// </summary>
        private string GetNewpath(string newPath, string tempPath, string parentOfTempPath, int sdtRowIndex)
        {
            List<string> list = GetListPath(newPath);
            for (int i = 0; i < list.Count; i++)
            {
                string path = list[i];
                if ((i == 0 && path.Contains(tempPath)) || (path.Contains(tempPath) && parentOfTempPath == list[i - 1]))
                {
                    if (path.Contains(":"))
                        path = path.Substring(path.IndexOf(":") + 1);
                    string name = path.Substring(tempPath.Length);
                    name = path.Replace(name, "[" + sdtRowIndex + "]");
                    // When a parent step is known, the replacement is made only from the parent
                    // step onward, so an identical step earlier in the path is left unchanged.
                    if (parentOfTempPath != string.Empty)
                    {
                        string tempStr1 = newPath.Substring(0, newPath.IndexOf(parentOfTempPath));
                        string tempStr2 = newPath.Substring(newPath.IndexOf(parentOfTempPath));
                        newPath = tempStr1 + (tempStr2.Replace(path, name));
                    }
                    else
                        newPath = newPath.Replace(path, name);
                    return newPath;
                }
            }
            return newPath;
        }

        /// <summary>
        /// Follows the repeating section's XPath through the XML part named by key. Step 0 is
        /// passed over. Each later step with a predicate span, as reported by GetPathIndex, moves
        /// one level down through GetCurrentNode. The first step without one names the repeated
        /// element, and its occurrences among the current child nodes become itemsCount. tempPath
        /// and parentOfTempPath are left holding that step and the step before it, for GetNewpath.
        /// </summary>
        private void GetXMLNodesForRepeatSection(ref string tempPath, ref string parentOfTempPath, ref int itemsCount, PartContainer partContainer,
            RowContentControl sdtRow, string key)
        {
            XmlNodeList nodeList = GetXmlElement(key, partContainer).ChildNodes;

            bool hasNamespace = false;
            //for generating path array
            List<string> listPath = GetListPath(sdtRow.ContentControlProperties.XmlMapping.XPath, ref hasNamespace);
            XmlNode xmlNode = null;
            int count = 0;
            int j = 0;
            int nodeIndex = 0;
            string name = string.Empty;
            string value = string.Empty;
            for (int i = 0; i < listPath.Count; i++)
            {
                string path = listPath[count];
                if (count > 0)
                {
                    parentOfTempPath = i > 0 ? listPath[i - 1] : string.Empty;
                    int start = 0;
                    int end = 0;
                    tempPath = GetPathIndex(path, ref start, ref end);
                    // A step where GetPathIndex reports only one of the two positions matches
                    // neither branch and is passed over without moving down.
                    if ((start != -1 && end != -1) || (start == -1 && end == -1))
                    {
                        if (start != -1 && end != -1)
                        {
                            // tok is the length of the predicate text. In item[1] the positions
                            // are 4 and 6, so tok is 1, start becomes 5, and the text 1 is read as
                            // nodeIndex. When the text is not an integer, TryParse leaves
                            // nodeIndex at 0.
                            int tok = end - (start + 1);
                            start++;
                            if (start + tok <= end && !int.TryParse(tempPath.Substring(start, tok), NumberStyles.Integer, CultureInfo.InvariantCulture, out nodeIndex))
                            {
                                string tempStr = tempPath.Substring(start, tok);
                                if (tempStr.Contains("="))
                                {
                                    // For a predicate @id='a', name is taken from just after the @
                                    // with length IndexOf("=") - 1, giving id. value is taken
                                    // after the =, and its quotes are trimmed to give a.
                                    name = tempStr.Contains("@") ? tempStr.Substring(tempStr.IndexOf("@") + 1, tempStr.IndexOf("=") - 1) :
                                        tempStr.Substring(0, tempStr.IndexOf("="));
                                    value = tempStr.Substring(tempStr.IndexOf("=") + 1);
                                    value = value.Trim(new char[] { '\'' });
                                }
                            }
                            // tempPath is cut back to the element name in front of the predicate,
                            // for example item.
                            tempPath = tempPath.Substring(0, start - 1);
                        }
                        else
                        {
                            // itemsCount is reset before counting, so a part searched later does
                            // not inherit an earlier count. A null nodeList leaves it at 0.
                            itemsCount = 0;
                            if (nodeList == null)
                                break;
                            foreach (XmlNode node in nodeList)
                            {
                                string xmlNodeName = node.Name;
                                if (xmlNodeName == tempPath)
                                    itemsCount++;
                            }
                            break;
                        }
                        // j is reset for each step and passed by reference to GetCurrentNode. When
                        // no node is returned, nodeList stays at the current level for the next
                        // step.
                        j = 0;
                        if (nodeList != null)
                        {
                            xmlNode = GetCurrentNode(nodeList, xmlNode, ref j, nodeIndex, tempPath, parentOfTempPath, name, value);
                            if (xmlNode != null)
                                nodeList = xmlNode.ChildNodes;
                        }
                    }
                }
                count++;
            }
        }

        #endregion

        #region ParseSDTRowContent
        /// <summary>
        /// The buffered content is read from position 0 with a fresh reader each time, so one
        /// stream can be parsed several times. Each tr becomes a new row of table, added the same
        /// way as in ParseTableValue. A nested sdt recurses through ParseStructureDocumentTagRow
        /// with its own control and its own first-row flag.
        /// </summary>
        private void ParseSDTRowContent(MemoryStream stream, RowContentControl sdtRow, WTable table, ref bool isSDTcontentFirst, ref bool isTableCellWidthDefined, Dictionary<string, short> cellGridSpan)
        {
            stream.Position = 0;
            XmlReader reader = UtilityMethods.CreateReader(stream);
            if (reader == null)
                throw new ArgumentNullException("reader");
            // Skips unknown tags and white spaces
            while (reader.NodeType != XmlNodeType.Element)
                reader.Read();
            // The loop stops at the next node named like the content element, which is its end
            // tag.
            string parentlocalName = reader.LocalName;
               
            if (!reader.IsEmptyElement)
            {
                string localName = reader.LocalName;

                reader.Read();

                if (!((localName == reader.LocalName) && (reader.NodeType == XmlNodeType.EndElement)))
                {
                    bool needSkip = false;
                    SkipWhitespaces(reader);
                    while (reader.LocalName != parentlocalName)
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            switch (reader.LocalName)
                            {
                                case "tr":
                                    {
                                        m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_2, (int)SupportedElementFlag_2.Row);

                                        WTableRow tableRow = table.AddRow(false, false);
                                        ApplyTableProperties(tableRow, table);
                                        ParseTableRow(reader, tableRow, ref isTableCellWidthDefined, cellGridSpan);

                                        m_doc.UpdateTableFormatRevision(tableRow);

                                        // Only the first row produced across this control's
                                        // content and its repeats is linked to sdtRow, because the
                                        // flag is shared by reference and cleared here.
                                        if (isSDTcontentFirst)//for update row formatting
                                        {
                                            tableRow.ContentControl = sdtRow;
                                            isSDTcontentFirst = false;
                                        }
                                        break;
                                    }
                                case "sdt":
                                    {
                                        RowContentControl sdtRow1 = new RowContentControl(m_doc);
                                        ParseStructureDocumentTagRow(reader, sdtRow1, table, ref isTableCellWidthDefined, cellGridSpan);
                                        break;
                                    }
                            }
                            if (needSkip == false)
                                reader.Read();
                        }
                        else
                            reader.Read();
                        SkipWhitespaces(reader);

                    }
                }
            }
        }
        #endregion

        #endregion

    }
    #endregion
}
