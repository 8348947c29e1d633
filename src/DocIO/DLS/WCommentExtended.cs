namespace Syncfusion.DocIO.DLS
{
    /// <summary>Extra comment data: the para id of the comment's last paragraph, its parent's, and whether it is resolved.</summary>
    internal class WCommentExtended
    {
        internal string ParaId { get; set; }
        internal string ParentParaId { get; set; }
        internal bool IsResolved { get; set; }
    }
}
