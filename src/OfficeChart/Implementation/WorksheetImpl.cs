/*
 * Stores a sheet's cells sparsely in two dictionaries keyed by a packed row and column, one for
 * constants and one for formula text, and widens the used area as cells are set. The indexer turns
 * an address into a RangeImpl and stretches whole-row or whole-column references over that used
 * area. GetValueRowCol gives the calc engine formula text when a cell has one, else the constant.
 * A change notification clears the workbook engine's cached lookup tables.
 */
using System.Collections.Generic;
using Syncfusion.OfficeChart.Calculate;

namespace Syncfusion.OfficeChart.Implementation
{
    /// <summary>A sheet of the chart workbook: its cell values and formulas.</summary>
    internal class WorksheetImpl : IWorksheet, ISheetData
    {
        private Dictionary<long, object> m_values = new Dictionary<long, object>();
        // Formula text with its '=' ("{=...}" for an array formula).
        private Dictionary<long, string> m_formulas = new Dictionary<long, string>();
        /// <summary>
        /// The first bounds start at int.MaxValue so the first Touch sets them; a last bound of 0
        /// means nothing has been set yet.
        /// </summary>
        private int m_firstRow = int.MaxValue, m_lastRow, m_firstColumn = int.MaxValue, m_lastColumn;

        internal WorksheetImpl(WorkbookImpl workbook, string name)
        {
            Workbook = workbook;
            Name = name;
        }

        public string Name { get; }
        internal WorkbookImpl Workbook { get; }

        /// <summary>The range at an address such as B2 or $A$1:$A$4; a whole column spans the used rows.</summary>
        public IRange this[string address]
        {
            get
            {
                // The sheet prefix and dollar signs are dropped and letters upper-cased, so
                // "Sheet1!$a$1:$A$4" becomes "A1:A4".
                address = address.Substring(address.LastIndexOf('!') + 1).ToUpper().Replace("$", string.Empty);
                int colon = address.IndexOf(':');
                string last = colon < 0 ? address : address.Substring(colon + 1);
                int row = CalcEngine.RowIndex(address), col = CalcEngine.ColIndex(address);
                int lastRow = CalcEngine.RowIndex(last), lastCol = CalcEngine.ColIndex(last);
                // A row index of -1 means the address gave no row, so the range spans the used
                // rows; the column check below does the same for columns.
                if (row == -1)
                {
                    row = GetFirstRow();
                    lastRow = GetLastRow();
                }
                if (col == -1)
                {
                    col = GetFirstColumn();
                    lastCol = GetLastColumn();
                }
                return new RangeImpl(this, row, col, lastRow, lastCol);
            }
        }

        private static long Key(int row, int col)
        {
            // The row sits above the low 20 bits and the column fills them. Row 2, column 3 gives
            // 2 × 1048576 + 3 = 2097155, so keys stay distinct only while columns are below
            // 1048576.
            return ((long)row << 20) | (long)col;
        }

        private void Touch(int row, int col)
        {
            // Bounds only grow; clearing a cell later never shrinks the used area.
            m_firstRow = System.Math.Min(m_firstRow, row);
            m_lastRow = System.Math.Max(m_lastRow, row);
            m_firstColumn = System.Math.Min(m_firstColumn, col);
            m_lastColumn = System.Math.Max(m_lastColumn, col);
        }

        internal object GetValue(int row, int col)
        {
            object value;
            // A missing cell leaves value at its default, so GetValue returns null.
            m_values.TryGetValue(Key(row, col), out value);
            return value;
        }

        internal bool HasFormula(int row, int col)
        {
            return m_formulas.ContainsKey(Key(row, col));
        }

        /// <summary>Stores a constant (double, string, bool; null clears) and drops any formula there.</summary>
        internal void SetValue(int row, int col, object value)
        {
            // Any formula is dropped first, so the cell holds only the new constant afterwards.
            m_formulas.Remove(Key(row, col));
            if (value == null)
                m_values.Remove(Key(row, col));
            else
            {
                m_values[Key(row, col)] = value;
                Touch(row, col);
            }
        }

        internal void SetFormula(int row, int col, string formula, bool isArray)
        {
            // Formula "SUM(A1:A2)" is kept as "=SUM(A1:A2)", or as "{=SUM(A1:A2)}" for an array
            // formula.
            m_formulas[Key(row, col)] = isArray ? "{=" + formula + "}" : "=" + formula;
            Touch(row, col);
        }

        public object GetValueRowCol(int row, int col)
        {
            string formula;
            return m_formulas.TryGetValue(Key(row, col), out formula) ? formula : GetValue(row, col);
        }

        public int GetFirstRow()
        {
            // On a sheet with nothing set the first row is reported as 1 and the last as 0.
            return m_lastRow == 0 ? 1 : m_firstRow;
        }

        public int GetLastRow()
        {
            return m_lastRow;
        }

        public int GetFirstColumn()
        {
            return m_lastColumn == 0 ? 1 : m_firstColumn;
        }

        public int GetLastColumn()
        {
            return m_lastColumn;
        }

        /// <summary>A changed cell makes cached lookup tables stale.</summary>
        internal void OnCellValueChanged(object oldValue, object newValue, IRange range)
        {
            // Reading Workbook.CalcEngine builds the engine first if it does not exist yet.
            Workbook.CalcEngine.ClearLookupTables();
        }
    }
}
