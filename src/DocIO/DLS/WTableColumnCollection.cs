using System.Collections;
using System.Collections.Generic;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>A column of the table grid; EndOffset is the right edge from the table's left, in twips.</summary>
    internal class WTableColumn
    {
        internal float EndOffset { get; set; }
    }

    /// <summary>The grid of a table: its columns, left to right.</summary>
    internal class WTableColumnCollection : IEnumerable<WTableColumn>
    {
        private readonly List<WTableColumn> m_columns = new List<WTableColumn>();

        internal int Count => m_columns.Count;
        internal WTableColumn this[int index] => m_columns[index];

        /// <summary>Adds a column ending at the offset (twips) and returns it.</summary>
        internal WTableColumn AddColumns(float endOffset)
        {
            WTableColumn col = new WTableColumn { EndOffset = endOffset };
            m_columns.Add(col);
            return col;
        }

        internal void Clear() => m_columns.Clear();

        public IEnumerator<WTableColumn> GetEnumerator() => m_columns.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => m_columns.GetEnumerator();
    }
}
