/*
 * Finds a list instance by name. A null name or no match gives null, and among duplicates the
 * first one wins.
 */
using System.Collections.Generic;

namespace Syncfusion.DocIO.DLS
{
    internal class ListOverrideStyleCollection : List<ListOverrideStyle>
    {
        internal ListOverrideStyle FindByName(string name) => name == null ? null : Find(s => s.Name == name);
    }
}
