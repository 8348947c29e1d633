namespace Syncfusion.DocIO.DLS
{
    internal class WTableRow : Entity
    {
        private WCellCollection m_cells;
        private RowFormat m_rowFormat;

        internal WTableRow(WordDocument doc) : base(doc, null)
        {
            m_cells = new WCellCollection(this);
            m_rowFormat = new RowFormat(doc, this);
        }

        public override EntityType EntityType => EntityType.TableRow;
        internal WCellCollection Cells => m_cells;
        internal RowFormat RowFormat => m_rowFormat;
        internal WTable OwnerTable => Owner as WTable;
        /// <summary>A header row, repeated on each page the table runs onto.</summary>
        internal bool IsHeader { get => m_rowFormat.IsHeaderRow; set => m_rowFormat.IsHeaderRow = value; }
        internal float Height { get => m_rowFormat.Height; set => m_rowFormat.Height = value; }
        internal TableRowHeightType HeightType { get => m_rowFormat.HeightType; set => m_rowFormat.HeightType = value; }
        /// <summary>The row carries table property exceptions (tblPrEx).</summary>
        internal bool HasTblPrEx { get; set; }
        /// <summary>The row content control that holds this row, or null.</summary>
        internal RowContentControl ContentControl { get; set; }

        /// <summary>Adds a cell at the end; it copies the last cell's format when asked.</summary>
        internal WTableCell AddCell(bool isCopyFormat)
        {
            WTableCell cell = new WTableCell(Document);
            if (isCopyFormat && m_cells.Count > 0)
                cell.CellFormat.ImportContainer(m_cells[m_cells.Count - 1].CellFormat);
            m_cells.Add(cell);
            return cell;
        }

        protected override Entity CloneImpl()
        {
            WTableRow row = (WTableRow)base.CloneImpl();
            row.m_rowFormat = m_rowFormat.Clone(row);
            row.m_cells = new WCellCollection(row);
            foreach (WTableCell c in m_cells) row.m_cells.Add(c.Clone());
            return row;
        }
    }
}
