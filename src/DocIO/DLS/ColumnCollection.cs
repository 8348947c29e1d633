using System.Collections.Generic;

namespace Syncfusion.DocIO.DLS
{
    internal class ColumnCollection : List<Column>
    {
        /// <summary>Replaces the columns by count equal columns that fill the width.</summary>
        internal void SetEqualColumns(int count, float space, float clientWidth)
        {
            Clear();
            if (count < 1) count = 1;
            float width = (clientWidth - space * (count - 1)) / count;
            for (int i = 0; i < count; i++) Add(new Column(width, space));
        }
    }
}
