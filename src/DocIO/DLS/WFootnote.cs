namespace Syncfusion.DocIO.DLS
{
    /// <summary>A footnote or endnote: the reference mark in the text and the note's body.</summary>
    internal class WFootnote : ParagraphItem
    {
        private WTextBody m_body;

        internal WFootnote(WordDocument doc) : base(doc)
        {
            m_body = new WTextBody(doc, this);
        }

        public override EntityType EntityType => EntityType.Footnote;
        internal WTextBody TextBody => m_body;
        internal FootnoteType FootnoteType { get; set; }
        /// <summary>Format of the reference mark in the text.</summary>
        internal WCharacterFormat MarkerCharacterFormat => m_charFormat;
        internal bool IsAutoNumbered { get; set; } = true;
        /// <summary>The mark text of a note that is not numbered automatically.</summary>
        internal string CustomMarker { get; set; } = string.Empty;

        protected override Entity CloneImpl()
        {
            WFootnote f = (WFootnote)base.CloneImpl();
            f.m_body = (WTextBody)m_body.Clone();
            f.m_body.SetOwner(f);
            return f;
        }
    }
}
