/*
 * Lets a range be enumerated cell by cell, defines numeric codes for kinds of cell, declares
 * delegate types for outline lookup and value-change handling, and passes cell value changes on to
 * the owning worksheet.
 */
using System.Collections.Generic;
using Syncfusion.OfficeChart.Interfaces;

namespace Syncfusion.OfficeChart.Implementation
{
    internal partial class RangeImpl : IRange, IReparse, IEnumerable<IRange>, ICombinedRange
    {
        #region Types
        public enum TCellType
        {
            Number = 0x0203,
            RK = 0x027E,
            LabelSST = 0x00FD,
            Blank = 0x0201,
            Formula = 0x06,
            BoolErr = 0x0205,
            RString = 0x00D6,
            Label = 0x0204
        }

        #endregion

        #region Delegates

        private delegate IOutline OutlineGetter(int iOutlineIndex);

        #endregion

        #region Events

        public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

        #endregion

        #region IEnumerator<IRange> members
        /// <summary>
        /// The enumeration comes from CellsList, so foreach over a range walks the cells that
        /// CellsList holds, in its order.
        /// </summary>
        public IEnumerator<IRange> GetEnumerator()
        {
            return CellsList.GetEnumerator();
        }
        #endregion

        #region explicit IEnumerator Members

        /// <summary>
        /// Gives non-generic callers the same CellsList sequence as the typed enumerator.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return CellsList.GetEnumerator();
        }

        #endregion

        #region Calculation
        /// <summary>
        /// Worksheet must be a WorksheetImpl, because the result of the as-cast is used without a
        /// null check.
        /// </summary>
        internal void OnCellValueChanged(object oldValue, object newValue, IRange range)
        {
            (Worksheet as WorksheetImpl).OnCellValueChanged(oldValue, newValue, range);
        }
        #endregion

    }
}
