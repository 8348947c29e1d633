/*
 * Holds a content control that sits inside a paragraph, with its own collection of paragraph
 * items, its properties and the format of its end mark. The constructor binds all three to this
 * control. Cloning replaces each of them with a copy bound to the new control.
 */
namespace Syncfusion.DocIO.DLS
{
    /// <summary>A content control around runs of a paragraph.</summary>
    internal class InlineContentControl : ParagraphItem
    {
        private ParagraphItemCollection m_items;
        private ContentControlProperties m_properties;

        internal InlineContentControl(WordDocument doc) : base(doc)
        {
            m_items = new ParagraphItemCollection(doc, this);
            m_properties = new ContentControlProperties(doc, this);
            BreakCharacterFormat = new WCharacterFormat(doc, this);
        }

        public override EntityType EntityType => EntityType.InlineContentControl;
        internal ParagraphItemCollection ParagraphItems => m_items;
        internal ContentControlProperties ContentControlProperties => m_properties;
        /// <summary>Format of the control's end mark (sdtEndPr).</summary>
        internal WCharacterFormat BreakCharacterFormat { get; private set; }
        /// <summary>The reader has met the first paragraph nested in the control.</summary>
        internal bool IsFirstNestedParaParsed { get; set; }

        protected override Entity CloneImpl()
        {
            // After the base clone, each owned member is replaced so that the copy's items,
            // properties and end-mark format point at the copy and not at the original.
            InlineContentControl c = (InlineContentControl)base.CloneImpl();
            c.m_items = new ParagraphItemCollection(Document, c);
            c.m_items.CloneFrom(m_items);
            c.m_properties = m_properties.Clone();
            // The cloned properties are given their new owner with SetOwner, because Clone takes
            // no owner.
            c.m_properties.SetOwner(c);
            c.BreakCharacterFormat = (WCharacterFormat)BreakCharacterFormat.CloneFor(c);
            return c;
        }
    }
}
