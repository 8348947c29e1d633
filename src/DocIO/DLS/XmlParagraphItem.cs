/*
 * A paragraph item that keeps a raw XML stream and owns a collection of child items. Cloning gives
 * the copy a new collection, owned by the copy, which is then filled from this item's items.
 */
using System.IO;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>Inline content kept as raw XML, with the items made from its fallback.</summary>
    internal class XmlParagraphItem : ParagraphItem
    {
        private ParagraphItemCollection m_items;

        internal XmlParagraphItem(WordDocument doc, Stream xmlNode) : base(doc)
        {
            DataNode = xmlNode;
            m_items = new ParagraphItemCollection(doc, this);
        }

        public override EntityType EntityType => EntityType.XmlParaItem;
        internal Stream DataNode { get; set; }
        internal ParagraphItemCollection ParagraphItems => m_items;

        protected override Entity CloneImpl()
        {
            XmlParagraphItem item = (XmlParagraphItem)base.CloneImpl();
            // The clone must not reuse m_items. It gets a collection whose owner is the clone
            // before CloneFrom fills it.
            item.m_items = new ParagraphItemCollection(Document, item);
            item.m_items.CloneFrom(m_items);
            return item;
        }
    }
}
