/*
 * Models a table cell as a text body with its own cell format, and works out what the cell shows
 * from its row, table and table style. GetGridColumnIndex places the cell on the grid from the
 * row's GridBefore and the spans of earlier cells. GetConditionalFormats picks the style formats
 * that match the cell's position and the table's look flags. GetCellBorder falls back from the
 * cell's own border to those formats, then to the row format's borders.
 */
using System.Collections.Generic;
using Syncfusion.Layouting;

namespace Syncfusion.DocIO.DLS
{
    internal class WTableCell : WTextBody, IWidgetContainer
    {
        private CellFormat m_cellFormat;

        internal WTableCell(WordDocument doc) : base(doc, null)
        {
            m_cellFormat = new CellFormat(doc, this);
        }

        public override EntityType EntityType => EntityType.TableCell;
        internal CellFormat CellFormat => m_cellFormat;
        internal WTableRow OwnerRow => Owner as WTableRow;
        internal short GridSpan { get => m_cellFormat.GridSpan; set => m_cellFormat.GridSpan = value; }
        internal PreferredWidth PreferredWidth => m_cellFormat.PreferredWidth;
        /// <summary>The cell's width in points.</summary>
        internal float Width { get => m_cellFormat.CellWidth; set => m_cellFormat.CellWidth = value; }
        /// <summary>The cell content control that holds this cell, or null.</summary>
        internal CellContentControl ContentControl { get; set; }
        /// <summary>The cell had a point or percentage preferred width when it was read.</summary>
        internal bool HasPreferredWidth { get; private set; }

        /// <summary>
        /// A snapshot: later changes to PreferredWidth leave the flag as it was until this is
        /// called again.
        /// </summary>
        internal void SetHasPreferredWidth()
        {
            HasPreferredWidth = PreferredWidth.WidthType == FtsWidth.Point || PreferredWidth.WidthType == FtsWidth.Percentage;
        }

        /// <summary>The tables placed directly in the cell.</summary>
        internal List<WTable> Tables
        {
            get
            {
                // Built anew on each read, and holds only direct children, not tables inside
                // content controls or other tables.
                List<WTable> list = new List<WTable>();
                foreach (Entity e in ChildEntities)
                    if (e is WTable t) list.Add(t);
                return list;
            }
        }

        /// <summary>The first paragraph of the cell, looking into block content controls and, when asked, nested tables.</summary>
        internal WParagraph GetTextBodyFirstPara(bool isNestedTable)
        {
            Entity e = ChildEntities.FirstItem;
            while (true)
            {
                // Block content controls are always entered; a first table is entered only with
                // isNestedTable. Anything else that comes first, including a table when not asked,
                // yields null.
                if (e is BlockContentControl b) e = b.TextBody.ChildEntities.FirstItem;
                else if (isNestedTable && e is WTable t && t.Rows.Count > 0 && t.Rows[0].Cells.Count > 0) e = t.Rows[0].Cells[0].ChildEntities.FirstItem;
                else return e as WParagraph;
            }
        }

        internal float GetLeftPadding() => m_cellFormat.Paddings.Left;
        internal float GetRightPadding() => m_cellFormat.Paddings.Right;

        /// <summary>Index of the first grid column the cell covers.</summary>
        internal int GetGridColumnIndex()
        {
            WTableRow row = OwnerRow;
            if (row == null) return 0;
            int col = row.RowFormat.GridBefore;
            // Example: GridBefore 1 and earlier cells with spans 2 and 1 give index 4; a cell
            // outside a row gives 0.
            for (int i = 0; i < Index; i++) col += row.Cells[i].GridSpan;
            return col;
        }

        /// <summary>The conditional formats of the table style that apply to this cell, the strongest first.</summary>
        internal List<ConditionalFormat> GetConditionalFormats()
        {
            List<ConditionalFormat> list = new List<ConditionalFormat>();
            WTableRow row = OwnerRow;
            WTable table = row?.OwnerTable;
            if (table?.TableStyle == null) return list;
            TableStyleOptions look = table.TableLook;
            int r = row.Index, c = Index;
            // A cell counts as first or last row or column only when the look turns that part on.
            // Positions are indexes in the collections, not grid columns.
            bool firstRow = (look & TableStyleOptions.FirstRow) != 0 && r == 0, lastRow = (look & TableStyleOptions.LastRow) != 0 && r == table.Rows.Count - 1;
            bool firstCol = (look & TableStyleOptions.FirstColumn) != 0 && c == 0, lastCol = (look & TableStyleOptions.LastColumn) != 0 && c == row.Cells.Count - 1;
            List<ConditionalFormattingType> types = new List<ConditionalFormattingType>();
            if (firstRow && firstCol) types.Add(ConditionalFormattingType.FirstRowFirstCell);
            if (firstRow && lastCol) types.Add(ConditionalFormattingType.FirstRowLastCell);
            if (lastRow && firstCol) types.Add(ConditionalFormattingType.LastRowFirstCell);
            if (lastRow && lastCol) types.Add(ConditionalFormattingType.LastRowLastCell);
            if (firstRow) types.Add(ConditionalFormattingType.FirstRow);
            if (lastRow) types.Add(ConditionalFormattingType.LastRow);
            if (firstCol) types.Add(ConditionalFormattingType.FirstColumn);
            if (lastCol) types.Add(ConditionalFormattingType.LastColumn);
            // Banding skips the header row and counts from the first body row. Example: with the
            // first-row look on, row 1 has band 0 and is odd-banded and row 2 is even; with it
            // off, row 0 is odd.
            if ((look & TableStyleOptions.NoHorizontalBanding) == 0 && !firstRow && !lastRow)
            {
                int band = r - ((look & TableStyleOptions.FirstRow) != 0 ? 1 : 0);
                types.Add(band % 2 == 0 ? ConditionalFormattingType.OddRowBanding : ConditionalFormattingType.EvenRowBanding);
            }
            if ((look & TableStyleOptions.NoVerticalBanding) == 0 && !firstCol && !lastCol)
            {
                int band = c - ((look & TableStyleOptions.FirstColumn) != 0 ? 1 : 0);
                types.Add(band % 2 == 0 ? ConditionalFormattingType.OddColumnBanding : ConditionalFormattingType.EvenColumnBanding);
            }
            types.Add(ConditionalFormattingType.WholeTable);
            // For each type, the nearest style in the base-style chain that defines it wins, so
            // each type adds at most one format, and WholeTable is looked up last.
            foreach (ConditionalFormattingType t in types)
                for (WTableStyle s = table.TableStyle; s != null; s = s.BaseStyle as WTableStyle)
                    if (s.ConditionalFormats.TryGetValue(t, out ConditionalFormat f)) { list.Add(f); break; }
            return list;
        }

        /// <summary>The border drawn on one side of the cell: the cell's own, else the row's and table's outer border on an edge of the table or inside border within it.</summary>
        internal Border GetCellBorder(Border.BorderPositions side)
        {
            Border own = m_cellFormat.Borders[side];
            if (own.PropertiesHash.Count > 0) return own;
            WTableRow row = OwnerRow;
            // Diagonals have no row or table counterpart, so the cell's own border is returned
            // even when it is empty.
            if (row == null || side == Border.BorderPositions.DiagonalDown || side == Border.BorderPositions.DiagonalUp) return own;
            WTable table = row.OwnerTable;
            // With no table the list is empty, so table is never read inside this loop.
            foreach (ConditionalFormat c in GetConditionalFormats())
            {
                bool rows = c.Type == ConditionalFormattingType.WholeTable || c.Type >= ConditionalFormattingType.OddRowBanding && c.Type <= ConditionalFormattingType.EvenRowBanding || c.Type == ConditionalFormattingType.FirstRow || c.Type == ConditionalFormattingType.LastRow;
                bool cols = c.Type == ConditionalFormattingType.WholeTable || c.Type >= ConditionalFormattingType.OddColumnBanding && c.Type <= ConditionalFormattingType.EvenColumnBanding || c.Type == ConditionalFormattingType.FirstColumn || c.Type == ConditionalFormattingType.LastColumn;
                // Row-wide formats give their inside vertical border to a left or right side away
                // from the row's ends. Column-wide formats give their inside horizontal border to
                // a top or bottom side away from the first and last rows. Other sides look up the
                // side itself. The range checks compare enum values.
                Border.BorderPositions inner = rows && (side == Border.BorderPositions.Left && Index > 0 || side == Border.BorderPositions.Right && Index < row.Cells.Count - 1) ? Border.BorderPositions.Vertical
                    : cols && (side == Border.BorderPositions.Top && row.Index > 0 || side == Border.BorderPositions.Bottom && row.Index < table.Rows.Count - 1) ? Border.BorderPositions.Horizontal : side;
                if (c.CellFormat.Borders[inner].PropertiesHash.Count > 0) return c.CellFormat.Borders[inner];
            }
            bool edge;
            switch (side)
            {
                case Border.BorderPositions.Left: edge = Index == 0; break;
                case Border.BorderPositions.Right: edge = Index == row.Cells.Count - 1; break;
                case Border.BorderPositions.Top: edge = row.Index <= 0; break;
                default: edge = table == null || row.Index == table.Rows.Count - 1; break;
            }
            // Away from the table's edge, the row's inside border is used. Example: cell 1 of 3
            // with side Right gives Vertical.
            if (!edge)
                side = side == Border.BorderPositions.Left || side == Border.BorderPositions.Right ? Border.BorderPositions.Vertical : Border.BorderPositions.Horizontal;
            for (RowFormat rf = row.RowFormat; rf != null; rf = rf.BaseFormat as RowFormat)
                if (rf.Borders[side].PropertiesHash.Count > 0) return rf.Borders[side];
            // When no format in the chain sets it, the row format's own empty border is returned.
            return row.RowFormat.Borders[side];
        }

        /// <summary>Puts an alternate chunk into the cell and returns it.</summary>
        internal AlternateChunk AddAltChunk(AlternateChunk chunk)
        {
            ChildEntities.Add(chunk);
            return chunk;
        }

        /// <summary>True when the cell holds nothing but empty paragraphs.</summary>
        internal bool IsEmptyBody()
        {
            // A cell with no children also counts as empty; any table or other non-paragraph makes
            // it non-empty.
            foreach (Entity e in ChildEntities)
                if (!(e is WParagraph) || (e as WParagraph).Items.Count > 0) return false;
            return true;
        }

        protected override Entity CloneImpl()
        {
            WTableCell cell = (WTableCell)base.CloneImpl();
            // The format is cloned with the new cell as its owner, so the two cells don't share
            // one format.
            cell.m_cellFormat = m_cellFormat.Clone(cell);
            return cell;
        }
    }
}
