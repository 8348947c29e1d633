/*
 * Holds a section's six headers and footers in a fixed array indexed by their HeaderFooterType
 * value; CopyFrom overwrites each slot's content with clones of another set's.
 */
namespace Syncfusion.DocIO.DLS
{
    /// <summary>The six headers and footers of a section.</summary>
    internal class WHeadersFooters
    {
        private readonly HeaderFooter[] m_items = new HeaderFooter[6];

        internal WHeadersFooters(WSection section)
        {
            for (int i = 0; i < 6; i++) m_items[i] = new HeaderFooter(section, (HeaderFooterType)i);
        }

        internal HeaderFooter this[HeaderFooterType type] => m_items[(int)type];

        internal void CopyFrom(WHeadersFooters source)
        {
            for (int i = 0; i < 6; i++)
            {
                // Clearing first keeps the copy from appending to existing content.
                m_items[i].ChildEntities.Clear();
                m_items[i].ChildEntities.CloneFrom(source.m_items[i].ChildEntities);
            }
        }
    }
}
