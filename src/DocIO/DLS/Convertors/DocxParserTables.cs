/*
 * Reads the table parts of a .docx: tblPr, trPr, tcPr and tblGrid go into table, row and cell
 * formats, and cell content goes through ParseBody. Widths, margins and positions go through
 * Measure with a scale argument, and preferred widths carry a type of point, percent, auto or
 * none. m_gridCount is shared state: ParseTableCell advances it by each cell's grid span,
 * UpdateCellWidth reads it as the cell's first grid column, and ParseNestedTable saves and
 * restores it around an inner table. Table style names are checked against the document's styles,
 * and the default table style from styles.xml is the fallback.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

namespace Syncfusion.DocIO.DLS.Convertors
{
    /// <summary>The .docx reader: table, row and cell properties, cells, grid and table styles.</summary>
    internal partial class DocxParser
    {
        #region Properties

        /// <summary>Reads tblPr; when it has content the reader moves past its end tag and firstChild becomes false.</summary>
        private void ParseTableProperties(XmlReader reader, WTable table, ref bool firstChild)
        {
            // Captured before parsing, since afterwards the reader no longer sits on the tblPr
            // start tag.
            bool empty = reader.IsEmptyElement;
            ParseTableFormat(reader, table.TableFormat, table);
            // An empty tblPr needs no extra Read and leaves firstChild as it was.
            if (!empty)
            {
                reader.Read();
                firstChild = false;
            }
        }

        /// <summary>Reads a row's tblPrEx (table property exceptions), like tblPr.</summary>
        private void ParseTableProperties(XmlReader reader, WTableRow row, ref bool firstChild)
        {
            bool empty = reader.IsEmptyElement;
            // Exceptions go into the row's format. With a null table, tblStyle and tblLook are
            // ignored here.
            ParseTableFormat(reader, row.RowFormat, null);
            if (!empty)
            {
                reader.Read();
                firstChild = false;
            }
        }

        private void ParseTableFormat(XmlReader reader, RowFormat format, WTable table)
        {
            foreach (string name in Children(reader))
            {
                string val = Attr(reader, "val");
                switch (name)
                {
                    case "tblStyle":
                        // Only a table's own tblPr sets the style. An id known to StyleNameId
                        // becomes the display name; otherwise it is kept as written.
                        if (table != null && val != null)
                            table.DocxTableFormat.StyleName = StyleNameId.ContainsKey(val) ? StyleNameId[val] : val;
                        break;
                    case "tblpPr":
                        // tblpPr makes the table floating, with its distances and positions taken
                        // from the attributes.
                        format.WrapTextAround = true;
                        TablePositioning position = format.Positioning;
                        position.DistanceFromLeft = Measure(Attr(reader, "leftFromText"), 20);
                        position.DistanceFromRight = Measure(Attr(reader, "rightFromText"), 20);
                        position.DistanceFromTop = Measure(Attr(reader, "topFromText"), 20);
                        position.DistanceFromBottom = Measure(Attr(reader, "bottomFromText"), 20);
                        string anchor = Attr(reader, "horzAnchor");
                        // A missing or other anchor means column horizontally and paragraph
                        // vertically.
                        position.HorizRelationTo = anchor == "margin" ? HorizontalOrigin.Margin : anchor == "page" ? HorizontalOrigin.Page : HorizontalOrigin.Column;
                        anchor = Attr(reader, "vertAnchor");
                        position.VertRelationTo = anchor == "margin" ? VerticalOrigin.Margin : anchor == "page" ? VerticalOrigin.Page : VerticalOrigin.Paragraph;
                        position.HorizPosition = Measure(Attr(reader, "tblpX"), 20);
                        position.VertPosition = Measure(Attr(reader, "tblpY"), 20);
                        position.HorizPositionAbs = GetHorizAlign(Attr(reader, "tblpXSpec"));
                        position.VertPositionAbs = GetVertAlign(Attr(reader, "tblpYSpec"));
                        break;
                    // Only "never" forbids overlap, so a missing val allows it.
                    case "tblOverlap": format.Positioning.AllowOverlap = val != "never"; break;
                    case "bidiVisual": format.Bidi = GetBooleanValue(reader, W); break;
                    case "tblW": ParseWidth(reader, format.PreferredWidth); break;
                    // "end" is treated as right; anything else gives left.
                    case "jc": format.HorizontalAlignment = val == "center" ? RowAlignment.Center : val == "right" || val == "end" ? RowAlignment.Right : RowAlignment.Left; break;
                    case "tblCellSpacing": format.CellSpacing = Measure(Attr(reader, "w"), 20); break;
                    case "tblInd": format.LeftIndent = Measure(Attr(reader, "w"), 20); break;
                    case "tblBorders": ParseBorders(reader, format.Borders); break;
                    case "shd":
                        Color back, fore;
                        format.TextureStyle = ParseShading(reader, out back, out fore);
                        format.BackColor = back;
                        format.ForeColor = fore;
                        break;
                    // Any layout other than "fixed", including a missing type, keeps the table
                    // auto-resized.
                    case "tblLayout": format.IsAutoResized = Attr(reader, "type") != "fixed"; break;
                    case "tblCellMar": ParsePaddings(reader, format.Paddings); break;
                    case "tblLook":
                        if (table != null)
                        {
                            // Starts from the hex val, so "04A0" gives 0x4A0. It stays 0 when val
                            // is missing or not hex.
                            int look = 0;
                            if (val != null)
                                int.TryParse(val, System.Globalization.NumberStyles.HexNumber, null, out look);
                            // Order matters: flag i is FirstRow's value shifted left by i, so
                            // lastRow uses twice FirstRow's value.
                            string[] flags = { "firstRow", "lastRow", "firstColumn", "lastColumn", "noHBand", "noVBand" };
                            for (int i = 0; i < flags.Length; i++)
                            {
                                string flag = Attr(reader, flags[i]);
                                // An explicit attribute overrides the bit from val: true sets it
                                // and false clears it. An absent attribute leaves the val bit as
                                // it is.
                                if (flag != null)
                                    look = GetBoolValue(flag) ? look | ((int)TableStyleOptions.FirstRow << i) : look & ~((int)TableStyleOptions.FirstRow << i);
                            }
                            table.TableLook = (TableStyleOptions)look;
                        }
                        break;
                }
            }
        }

        private void ParseTableRowProperties(XmlReader reader, WTableRow row)
        {
            // The row is passed so that revisions in trPr add the row to their range.
            ParseRowFormat(reader, row.RowFormat, row);
        }

        /// <summary>Reads trPr into a row format.</summary>
        private void ParseRowFormat(XmlReader reader, RowFormat format, WTableRow row)
        {
            foreach (string name in Children(reader))
            {
                string val = Attr(reader, "val");
                switch (name)
                {
                    // Number of grid columns left empty before and after the row's cells.
                    case "gridBefore": format.GridBefore = (short)ToInt(val); break;
                    case "gridAfter": format.GridAfter = (short)ToInt(val); break;
                    case "wBefore":
                        ParseWidth(reader, format.GridBeforeWidth);
                        // BeforeWidth is copied only for point widths; percent or auto widths
                        // leave it unchanged.
                        if (format.GridBeforeWidth.WidthType == FtsWidth.Point)
                            format.BeforeWidth = format.GridBeforeWidth.Width;
                        break;
                    case "wAfter":
                        ParseWidth(reader, format.GridAfterWidth);
                        if (format.GridAfterWidth.WidthType == FtsWidth.Point)
                            format.AfterWidth = format.GridAfterWidth.Width;
                        break;
                    // A true cantSplit means the row may not break, so the flag is inverted.
                    case "cantSplit": format.IsBreakAcrossPages = !GetBooleanValue(reader, W); break;
                    case "trHeight":
                        format.Height = Measure(val, 20);
                        string rule = Attr(reader, "hRule");
                        // "exact" and "auto" map directly; anything else, including a missing
                        // hRule, means at least.
                        format.HeightType = rule == "exact" ? TableRowHeightType.Exactly : rule == "auto" ? TableRowHeightType.Auto : TableRowHeightType.AtLeast;
                        break;
                    case "tblHeader": format.IsHeaderRow = GetBooleanValue(reader, W); break;
                    case "tblCellSpacing": format.CellSpacing = Measure(Attr(reader, "w"), 20); break;
                    case "jc": format.HorizontalAlignment = val == "center" ? RowAlignment.Center : val == "right" || val == "end" ? RowAlignment.Right : RowAlignment.Left; break;
                    case "hidden": format.Hidden = GetBooleanValue(reader, W); break;
                    case "ins":
                    case "del":
                        // Called first because the revision created next takes m_revAuthorName and
                        // m_revDateTime.
                        UpdateRevAuthorInformation(reader, null);
                        Revision revision = m_doc.CreateNewChildRevision(name == "ins" ? RevisionType.Insertions : RevisionType.Deletions, m_revAuthorName, m_revDateTime, null);
                        format.Revisions.Add(revision);
                        // A table style's trPr passes no row, so its revision gets no range.
                        if (row != null)
                            revision.Range.Add(row);
                        break;
                    // This only marks the change; the old properties inside are not read.
                    case "trPrChange": format.IsChangedFormat = true; break;
                }
            }
        }

        /// <summary>Reads tcPr into a cell format.</summary>
        private void ParseCellFormat(XmlReader reader, CellFormat format, WTableCell cell)
        {
            foreach (string name in Children(reader))
            {
                string val = Attr(reader, "val");
                switch (name)
                {
                    case "tcW":
                        ParseWidth(reader, format.PreferredWidth);
                        // CellWidth follows the preferred width only when it is in points.
                        if (format.PreferredWidth.WidthType == FtsWidth.Point)
                            format.CellWidth = format.PreferredWidth.Width;
                        break;
                    // Values below 1 become 1, so a cell always covers at least one grid column.
                    case "gridSpan": format.GridSpan = (short)Math.Max(1, ToInt(val)); break;
                    // "restart" starts a merge; any other or missing val continues one.
                    case "hMerge": format.HorizontalMerge = val == "restart" ? CellMerge.Start : CellMerge.Continue; break;
                    case "vMerge": format.VerticalMerge = val == "restart" ? CellMerge.Start : CellMerge.Continue; break;
                    case "tcBorders": ParseBorders(reader, format.Borders); break;
                    case "shd":
                        Color back, fore;
                        format.TextureStyle = ParseShading(reader, out back, out fore);
                        format.BackColor = back;
                        format.ForeColor = fore;
                        break;
                    // A true noWrap turns wrapping off.
                    case "noWrap": format.TextWrap = !GetBooleanValue(reader, W); break;
                    case "tcMar": ParsePaddings(reader, format.Paddings); break;
                    case "textDirection": format.TextDirection = GetTextDirection(val); break;
                    case "tcFitText": format.FitText = GetBooleanValue(reader, W); break;
                    // Missing or other values give top alignment.
                    case "vAlign": format.VerticalAlignment = val == "center" ? VerticalAlignment.Middle : val == "bottom" ? VerticalAlignment.Bottom : VerticalAlignment.Top; break;
                    case "hideMark": format.HideMark = GetBooleanValue(reader, W); break;
                    case "tcPrChange": format.IsChangedFormat = true; break;
                }
            }
        }

        private void ParseWidth(XmlReader reader, PreferredWidth width)
        {
            string type = Attr(reader, "type"), value = Attr(reader, "w");
            // A width is a percentage when the type is pct or the value ends in "%". "50%" is
            // measured as 50 with scale 1, while a plain pct number uses scale 50.
            if (type == "pct" || (value != null && value.EndsWith("%")))
            {
                width.WidthType = FtsWidth.Percentage;
                width.Width = value != null && value.EndsWith("%") ? Measure(value.TrimEnd('%'), 1) : Measure(value, 50);
            }
            else if (type == "auto")
            {
                width.WidthType = FtsWidth.Auto;
                width.Width = 0;
            }
            else if (type == "nil")
            {
                // nil and auto both give a zero width and differ only in type.
                width.WidthType = FtsWidth.None;
                width.Width = 0;
            }
            else
            {
                // Any other type, including dxa or no type at all, is a point width.
                width.WidthType = FtsWidth.Point;
                width.Width = Measure(value, 20);
            }
        }

        private void ParsePaddings(XmlReader reader, Paddings paddings)
        {
            foreach (string name in Children(reader))
            {
                // Every child's w is measured, even for names not handled below.
                float value = Measure(Attr(reader, "w"), 20);
                switch (name)
                {
                    case "top": paddings.Top = value; break;
                    case "bottom": paddings.Bottom = value; break;
                    // The logical start and end sides map onto left and right.
                    case "left":
                    case "start": paddings.Left = value; break;
                    case "right":
                    case "end": paddings.Right = value; break;
                }
            }
        }

        #endregion

        #region Rows, cells and grid

        /// <summary>A new row follows the table's style: the table gets the default table style when it names none.</summary>
        private void ApplyTableProperties(WTableRow row, WTable table)
        {
            // Only the table's style is checked; the row itself is not used.
            UpdateTableBorders(table.DocxTableFormat);
        }

        /// <summary>Settles the style the table's borders and margins come from (the default table style when none is named).</summary>
        private void UpdateTableBorders(DocxTableFormat format)
        {
            // A missing name, or one that names no table style, falls back to the default table
            // style. That fallback is null when styles.xml marks none.
            if (format.StyleName == null || !(m_doc.Styles.FindByName(format.StyleName, StyleType.TableStyle) is WTableStyle))
                format.StyleName = m_defaultTableStyleName;
        }

        /// <summary>Reads a tc: its properties, then its content as a text body. The reader stops on the tc end tag.</summary>
        private void ParseTableCell(XmlReader reader, WTableCell cell, Dictionary<string, short> cellGridSpan)
        {
            // The whole tc is loaded at once, so tcPr can be read before the content wherever it
            // sits. ReadSubtree leaves the outer reader on the tc end tag.
            XmlDocument document = new XmlDocument();
            using (XmlReader subtree = reader.ReadSubtree())
                document.Load(subtree);
            XmlElement tc = document.DocumentElement;
            foreach (XmlNode node in tc.ChildNodes)
            {
                // Only the first tcPr is used.
                if (node is XmlElement && node.LocalName == "tcPr")
                {
                    XmlNodeReader properties = new XmlNodeReader(node);
                    properties.MoveToContent();
                    ParseCellFormat(properties, cell.CellFormat, cell);
                    break;
                }
            }
            // The key is "row index,cell index", e.g. "2,0". It is recorded only for spans above 1
            // in a row that has an owner.
            short span = Math.Max((short)1, cell.CellFormat.GridSpan);
            if (span > 1 && cell.OwnerRow != null)
                cellGridSpan[cell.OwnerRow.Index + "," + cell.Index] = span;
            // After a cell spanning 2 that starts at column 3, m_gridCount is 5, where the next
            // cell starts.
            m_gridCount += span;
            XmlNodeReader content = new XmlNodeReader(tc);
            content.MoveToContent();
            // Paragraph format application is switched off for the cell's content and restored
            // afterwards, so the caller's setting survives.
            bool applyFormat = IsNeedToApplyParaFormat;
            IsNeedToApplyParaFormat = false;
            ParseBody(content, cell, false, false, false);
            IsNeedToApplyParaFormat = applyFormat;
            // A cell must end in a paragraph. One is added when post-paragraph items are pending,
            // the cell is empty, or its last child is not a paragraph, and any pending items go
            // into it.
            if (PostParaItemsCollection.Count > 0 || cell.ChildEntities.Count == 0 || !(cell.ChildEntities.LastItem is WParagraph))
                AddPostParaItems(cell.AddParagraph());
        }

        /// <summary>Reads gridCol widths (from inside tblGrid) as column end offsets in twips; the reader stops on the tblGrid end tag.</summary>
        private void ParseTableGrid(XmlReader reader, WTable table, bool isChange, string localName)
        {
            // Old columns are cleared, so reading another grid replaces the first.
            table.TableGrid.Clear();
            // Column widths are summed into end offsets: gridCol widths 1440 and 2160 give offsets
            // 1440 and 3600.
            float offset = 0;
            // Stops at the end tag named localName, or at the end of input.
            while (!reader.EOF && !(reader.NodeType == XmlNodeType.EndElement && reader.LocalName == localName))
            {
                if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "gridCol")
                {
                    // Each gridCol adds its width to the running offset and records the column's
                    // end.
                    offset += Measure(Attr(reader, "w"), 1);
                    table.TableGrid.AddColumns(offset);
                    reader.Read();
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "tblGridChange")
                    reader.Skip();
                else
                    reader.Read();
            }
        }

        /// <summary>Width of a cell from the grid columns it spans, starting at column m_gridCount.</summary>
        private void UpdateCellWidth(WTableCell cell, short gridSpan)
        {
            WTableColumnCollection grid = cell.OwnerRow.OwnerTable.TableGrid;
            // last is the final grid column the cell covers: a cell starting at column 1 with span
            // 2 ends at 2.
            int last = m_gridCount + gridSpan - 1;
            // The width is the end offset of the last column minus the end of the column before
            // the first, divided by 20. Offsets 1440, 2880 and 4320 with m_gridCount 1 and span 2
            // give (4320 - 1440) / 20 = 144. When the grid has too few columns, a point preferred
            // width is used instead; otherwise the width is left as it is.
            if (last < grid.Count)
                cell.CellFormat.CellWidth = (grid[last].EndOffset - (m_gridCount > 0 ? grid[m_gridCount - 1].EndOffset : 0)) / 20;
            else if (cell.PreferredWidth.WidthType == FtsWidth.Point)
                cell.CellFormat.CellWidth = cell.PreferredWidth.Width;
        }

        private static bool IsRowsFirstCellWidthZero(WTableCell cell)
        {
            return cell.CellFormat.CellWidth == 0;
        }

        private static bool IsCellsWidthTypesNoneOrAuto(WTableRow row)
        {
            // A row with no cells yields true.
            foreach (WTableCell cell in row.Cells)
            {
                if (cell.PreferredWidth.WidthType != FtsWidth.None && cell.PreferredWidth.WidthType != FtsWidth.Auto)
                    return false;
            }
            return true;
        }

        /// <summary>Two tables with nothing between them show as one: the second joins the first unless either floats.</summary>
        private static bool IsNeedToMergeTables(WTable table)
        {
            WTable previous = table.PreviousSibling as WTable;
            // Tables merge only when the previous sibling is a table, both have rows, the new one
            // has an owner, neither floats, and both share the same bidi setting.
            return previous != null && table.Owner != null && table.Rows.Count > 0 && previous.Rows.Count > 0
                && !table.TableFormat.WrapTextAround && !previous.TableFormat.WrapTextAround && table.TableFormat.Bidi == previous.TableFormat.Bidi;
        }

        private WTable ParseNestedTable(XmlReader reader, WTextBody body, string localName, bool isAlreadyCheck)
        {
            WTable table = AddTable(body);
            // Nested tables start auto-resized before their properties are read.
            table.TableFormat.IsAutoResized = true;
            // Cells of the inner table also advance m_gridCount. The outer value is saved and
            // restored so the outer row continues from its own column.
            short gridCount = m_gridCount;
            ParseTable(reader, table, isAlreadyCheck, localName);
            m_gridCount = gridCount;
            return table;
        }

        #endregion
    }
}
