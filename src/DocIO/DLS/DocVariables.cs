using System.Collections.Generic;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>Document variables by name; an unknown name gives null.</summary>
    internal class DocVariables
    {
        private readonly Dictionary<string, string> m_items = new Dictionary<string, string>();

        internal string this[string name]
        {
            get => name != null && m_items.TryGetValue(name, out string v) ? v : null;
            set => m_items[name] = value;
        }

    }
}
