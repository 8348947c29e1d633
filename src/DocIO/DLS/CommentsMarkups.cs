namespace Syncfusion.DocIO.DLS
{
    /// <summary>A comment balloon.</summary>
    internal class CommentsMarkups : TrackChangesMarkups
    {
        internal CommentsMarkups(WComment comment) : base(RevisionType.None) { Comment = comment; }

        internal WComment Comment { get; }
        /// <summary>Height of the text line above the mark's position, where the leader starts.</summary>
        internal float ExtraSpacing { get; set; }
    }
}
