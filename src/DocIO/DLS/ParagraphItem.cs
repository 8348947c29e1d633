/*
 * An inline paragraph item that owns its own character format, created in its constructor and
 * given the item. The owning paragraph is either the direct owner, or is found by walking up
 * through inline content controls, xml items and group shapes. Cloning gives the copy a format
 * cloned for the copy itself.
 */
namespace Syncfusion.DocIO.DLS
{
    /// <summary>An inline item of a paragraph.</summary>
    internal abstract class ParagraphItem : Entity
    {
        internal WCharacterFormat m_charFormat;

        protected ParagraphItem(WordDocument doc) : base(doc, null)
        {
            m_charFormat = new WCharacterFormat(doc, this);
        }

        /// <summary>Character format of the item.</summary>
        internal WCharacterFormat ParaItemCharFormat => m_charFormat;

        internal WParagraph OwnerParagraph => Owner as WParagraph;

        /// <summary>The paragraph that holds the item, through inline content controls, xml items and groups.</summary>
        internal WParagraph GetOwnerParagraphValue()
        {
            Entity e = Owner;
            while (e != null && !(e is WParagraph))
            {
                // Any other kind of container between the item and a paragraph ends the walk with
                // null, rather than reaching a paragraph further out.
                if (!(e is InlineContentControl || e is XmlParagraphItem || e is GroupShape || e is ChildGroupShape)) return null;
                e = e.Owner;
            }
            return e as WParagraph;
        }

        internal virtual TextWrappingStyle GetTextWrappingStyle() => TextWrappingStyle.Inline;

        internal void ApplyCharacterFormat(WCharacterFormat format)
        {
            if (format != null) m_charFormat.ImportContainer(format);
        }

        protected override Entity CloneImpl()
        {
            ParagraphItem item = (ParagraphItem)base.CloneImpl();
            // The copy gets a format cloned for it, so the copy's format is tied to the copy
            // rather than to this item.
            item.m_charFormat = (WCharacterFormat)m_charFormat.CloneFor(item);
            return item;
        }
    }
}
