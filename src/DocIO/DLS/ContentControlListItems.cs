/*
 * Holds the entries of a list content control in the order they were added, plus the last chosen
 * value; entries are read by index or by enumeration.
 */
using System.Collections;
using System.Collections.Generic;

namespace Syncfusion.DocIO.DLS
{
    internal class ContentControlListItems : IEnumerable<ContentControlListItem>
    {
        private List<ContentControlListItem> m_items = new List<ContentControlListItem>();

        /// <summary>The value that was chosen last.</summary>
        internal string LastValue { get; set; }
        internal int Count => m_items.Count;
        internal ContentControlListItem this[int index] => m_items[index];

        internal void Add(ContentControlListItem item) => m_items.Add(item);

        internal ContentControlListItems Clone()
        {
            // The copy keeps LastValue and the same item objects but gets its own list, so adding
            // an entry to one collection leaves the other unchanged.
            ContentControlListItems c = (ContentControlListItems)MemberwiseClone();
            c.m_items = new List<ContentControlListItem>(m_items);
            return c;
        }

        public IEnumerator<ContentControlListItem> GetEnumerator() => m_items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => m_items.GetEnumerator();
    }
}
