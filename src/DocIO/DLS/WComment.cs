namespace Syncfusion.DocIO.DLS
{
    /// <summary>A comment: placed at its reference in the text, with its own body.</summary>
    internal class WComment : ParagraphItem
    {
        private WTextBody m_body;

        internal WComment(WordDocument doc) : base(doc)
        {
            m_body = new WTextBody(doc, this);
            CommentedItems = new ParagraphItemCollection(doc, this);
        }

        public override EntityType EntityType => EntityType.Comment;
        internal WTextBody TextBody => m_body;
        internal WCommentFormat Format { get; private set; } = new WCommentFormat();
        internal WCommentMark CommentRangeStart { get; set; }
        internal WCommentMark CommentRangeEnd { get; set; }
        /// <summary>The items the comment covers (not owned by the comment).</summary>
        internal ParagraphItemCollection CommentedItems { get; private set; }
        /// <summary>The comment is resolved.</summary>
        internal bool Done { get; set; }
        /// <summary>The comment this one replies to.</summary>
        internal WComment Ancestor { get; set; }

        protected override Entity CloneImpl()
        {
            WComment c = (WComment)base.CloneImpl();
            c.m_body = (WTextBody)m_body.Clone();
            c.m_body.SetOwner(c);
            c.Format = new WCommentFormat { User = Format.User, UserInitials = Format.UserInitials, DateTime = Format.DateTime, TagBkmk = Format.TagBkmk };
            c.CommentedItems = new ParagraphItemCollection(Document, c);
            return c;
        }
    }
}
