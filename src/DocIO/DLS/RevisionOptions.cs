namespace Syncfusion.DocIO.DLS
{
    /// <summary>How tracked changes and comments are shown when the document is drawn.</summary>
    internal class RevisionOptions
    {
        /// <summary>The kinds of changes shown with markup.</summary>
        internal RevisionType ShowMarkup { get; set; } = RevisionType.Insertions | RevisionType.Deletions | RevisionType.Formatting;
        internal bool ShowRevisionMarks => ShowMarkup != RevisionType.None;
        internal bool ShowRevisionBars { get; set; } = true;
        /// <summary>Deleted text is drawn (struck through) rather than left out.</summary>
        internal bool ShowDeletedText { get; set; } = true;
        internal CommentDisplayMode CommentDisplayMode { get; set; } = CommentDisplayMode.ShowInBalloons;
        internal RevisionColor InsertedTextColor { get; set; } = RevisionColor.ByAuthor;
        internal RevisionColor DeletedTextColor { get; set; } = RevisionColor.ByAuthor;
        internal RevisionColor RevisedPropertiesColor { get; set; } = RevisionColor.ByAuthor;
        internal RevisionColor RevisionBarsColor { get; set; } = RevisionColor.Auto;
        internal RevisionColor CommentColor { get; set; } = RevisionColor.ByAuthor;
        /// <summary>Width of the revision bars in points.</summary>
        internal float RevisionMarkWidth { get; set; } = 1f;
    }
}
