/*
 * Models one document section. The constructor creates its text body, header/footer set, page
 * setup and empty column list, each tied to this section. Paragraph access and adding go straight
 * to the body, so they never reach headers or footers. Cloning rebuilds all four parts for the new
 * section.
 */
using Syncfusion.Layouting;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>A section: page setup, columns, headers and footers, and its body.</summary>
    internal class WSection : Entity, IWidgetContainer
    {
        private WTextBody m_body;
        private WHeadersFooters m_headersFooters;

        internal WSection(WordDocument doc) : base(doc, null)
        {
            m_body = new WTextBody(doc, this);
            m_headersFooters = new WHeadersFooters(this);
            PageSetup = new WPageSetup(this);
            Columns = new ColumnCollection();
        }

        public override EntityType EntityType => EntityType.Section;
        internal WTextBody Body => m_body;
        internal WHeadersFooters HeadersFooters => m_headersFooters;
        internal WPageSetup PageSetup { get; private set; }
        /// <summary>Text columns; empty means one column of the client width.</summary>
        internal ColumnCollection Columns { get; private set; }
        internal SectionBreakCode BreakCode { get; set; } = SectionBreakCode.NewPage;
        internal TextDirection TextDirection { get; set; }
        /// <summary>Draw a line between the columns.</summary>
        internal bool LineBetweenColumns { get; set; }
        internal bool ProtectForm { get; set; }
        internal EntityCollection ChildEntities => m_body.ChildEntities;
        internal WParagraphCollection Paragraphs => m_body.Paragraphs;

        internal IWParagraph AddParagraph() => m_body.AddParagraph();

        protected override Entity CloneImpl()
        {
            WSection s = (WSection)base.CloneImpl();
            // The clone gets its own body with the owner re-pointed to the clone, so edits to one
            // section's body don't reach the other.
            s.m_body = (WTextBody)m_body.Clone();
            s.m_body.SetOwner(s);
            s.m_headersFooters = new WHeadersFooters(s);
            s.m_headersFooters.CopyFrom(m_headersFooters);
            s.PageSetup = PageSetup.Clone(s);
            s.Columns = new ColumnCollection();
            // New Column objects are made here, so the two sections' column lists share no items.
            foreach (Column c in Columns) s.Columns.Add(new Column(c.Width, c.Space));
            return s;
        }
    }
}
