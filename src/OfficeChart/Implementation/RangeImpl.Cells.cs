/*
 * Represents a rectangle of cells on a WorksheetImpl by its first and last one-based row and
 * column, and reads and writes values through that sheet. Reading Value2 looks only at the first
 * cell. A constant comes straight from the sheet, while a formula cell is computed by the
 * workbook's calc engine and its text result is turned back into a double, bool or string. Writing
 * Value2 walks every cell, stores the value and calls each cell's OnCellValueChanged with the old
 * and new value.
 */
using System.Collections.Generic;
using System.Globalization;
using Syncfusion.OfficeChart.Calculate;

namespace Syncfusion.OfficeChart.Implementation
{
    internal partial class RangeImpl
    {
        private WorksheetImpl m_sheet;

        internal RangeImpl(WorksheetImpl sheet, int row, int column, int lastRow, int lastColumn)
        {
            m_sheet = sheet;
            Row = row;
            Column = column;
            LastRow = lastRow;
            LastColumn = lastColumn;
        }

        internal int Row { get; }
        internal int Column { get; }
        internal int LastRow { get; }
        internal int LastColumn { get; }
        public IWorksheet Worksheet { get { return m_sheet; } }

        public string AddressLocal
        {
            get
            {
                string first = RangeInfo.GetAlphaLabel(Column) + Row;
                // A single cell gives just its own address; otherwise both corners are joined, so
                // Row 2, Column 2, LastRow 5, LastColumn 2 gives "B2:B5".
                return Row == LastRow && Column == LastColumn ? first : first + ":" + RangeInfo.GetAlphaLabel(LastColumn) + LastRow;
            }
        }

        /// <summary>The single cells of the range, row by row.</summary>
        internal List<IRange> CellsList
        {
            get
            {
                List<IRange> cells = new List<IRange>();
                // A one-cell range lists itself rather than a new RangeImpl; larger ranges get one
                // new single-cell range per cell, row by row.
                if (Row == LastRow && Column == LastColumn)
                    cells.Add(this);
                else
                    for (int row = Row; row <= LastRow; row++)
                        for (int col = Column; col <= LastColumn; col++)
                            cells.Add(new RangeImpl(m_sheet, row, col, row, col));
                return cells;
            }
        }

        /// <summary>Value of the first cell; a formula cell gives the value the engine computes. Setting fills every cell.</summary>
        public object Value2
        {
            get
            {
                if (!m_sheet.HasFormula(Row, Column))
                    return m_sheet.GetValue(Row, Column);
                // The engine answers with text, so the next lines recover the type: "3.5" becomes
                // the double 3.5.
                string text = m_sheet.Workbook.CalcEngine.GetValueFromParentObject(m_sheet, Row, Column);
                double number;
                // A null provider means the current culture's number format is used.
                if (double.TryParse(text, NumberStyles.Float, null, out number))
                    return number;
                // Only the exact texts "TRUE" and "FALSE" become bools; any other text is returned
                // as the string itself.
                return text == "TRUE" || text == "FALSE" ? (object)(text == "TRUE") : text;
            }
            set
            {
                foreach (RangeImpl cell in CellsList)
                {
                    // The old value is read before SetValue overwrites the cell, so it is the
                    // previous constant or computed formula result.
                    object oldValue = cell.Value2;
                    m_sheet.SetValue(cell.Row, cell.Column, value);
                    cell.OnCellValueChanged(oldValue, value, cell);
                }
            }
        }
    }
}
