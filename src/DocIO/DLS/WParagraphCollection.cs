/*
 * Takes a one-time snapshot, in order, of the paragraphs placed directly among a text body's
 * items, skipping all other items. Later changes to those items are not reflected, and the index
 * counts paragraphs only.
 */
using System.Collections;
using System.Collections.Generic;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>The paragraphs among the items of a text body.</summary>
    internal class WParagraphCollection : IEnumerable<WParagraph>
    {
        private readonly List<WParagraph> m_paragraphs = new List<WParagraph>();

        internal WParagraphCollection(EntityCollection items)
        {
            foreach (Entity e in items)
                if (e is WParagraph p) m_paragraphs.Add(p);
        }

        internal int Count => m_paragraphs.Count;
        internal WParagraph this[int index] => m_paragraphs[index];

        public IEnumerator<WParagraph> GetEnumerator() => m_paragraphs.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => m_paragraphs.GetEnumerator();
    }
}
