/*
 * Finds a list definition by name. A null name or no match gives null, and the first match wins.
 */
using System.Collections.Generic;

namespace Syncfusion.DocIO.DLS
{
    internal class ListStyleCollection : List<ListStyle>
    {
        internal ListStyle FindByName(string name) => name == null ? null : Find(s => s.Name == name);
    }
}
