namespace Syncfusion.DocIO.DLS
{
    /// <summary>The start or end of the text a comment covers.</summary>
    internal class WCommentMark : ParagraphItem
    {
        internal WCommentMark(WordDocument doc, string commentId) : this(doc, commentId, CommentMarkType.CommentStart) { }

        internal WCommentMark(WordDocument doc, string commentId, CommentMarkType type) : base(doc)
        {
            CommentId = commentId;
            Type = type;
        }

        public override EntityType EntityType => EntityType.CommentMark;
        internal string CommentId { get; set; }
        internal CommentMarkType Type { get; set; }
        internal WComment Comment { get; set; }
        /// <summary>The end mark follows a table row (it was placed after the row's cell mark).</summary>
        internal bool IsAfterCellMark { get; set; }
    }
}
