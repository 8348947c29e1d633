namespace Syncfusion.DocIO.DLS
{
    /// <summary>A content control around paragraphs and tables.</summary>
    internal class BlockContentControl : TextBodyItem, IBlockContentControl
    {
        private WTextBody m_textBody;
        private ContentControlProperties m_properties;
        private WCharacterFormat m_breakCharFormat;

        internal BlockContentControl(WordDocument doc) : base(doc)
        {
            m_textBody = new WTextBody(doc, this);
            m_properties = new ContentControlProperties(doc, this);
            m_breakCharFormat = new WCharacterFormat(doc, this);
        }

        public override EntityType EntityType => EntityType.BlockContentControl;
        public WTextBody TextBody => m_textBody;
        public ContentControlProperties ContentControlProperties => m_properties;
        /// <summary>Format of the control's end mark (sdtEndPr).</summary>
        internal WCharacterFormat BreakCharacterFormat => m_breakCharFormat;

        /// <summary>The first paragraph of the content, looking into nested block controls.</summary>
        internal WParagraph GetFirstParagraphOfSDTContent()
        {
            Entity e = m_textBody.ChildEntities.FirstItem;
            while (e is BlockContentControl) e = (e as BlockContentControl).m_textBody.ChildEntities.FirstItem;
            return e as WParagraph;
        }

        internal WParagraph GetLastParagraphOfSDTContent()
        {
            Entity e = m_textBody.ChildEntities.LastItem;
            while (e is BlockContentControl) e = (e as BlockContentControl).m_textBody.ChildEntities.LastItem;
            return e as WParagraph;
        }

        internal new BlockContentControl Clone() => (BlockContentControl)base.Clone();

        protected override Entity CloneImpl()
        {
            BlockContentControl c = (BlockContentControl)base.CloneImpl();
            c.m_textBody = (WTextBody)m_textBody.Clone();
            c.m_textBody.SetOwner(c);
            c.m_properties = m_properties.Clone();
            c.m_properties.SetOwner(c);
            c.m_breakCharFormat = (WCharacterFormat)m_breakCharFormat.CloneFor(c);
            return c;
        }
    }
}
