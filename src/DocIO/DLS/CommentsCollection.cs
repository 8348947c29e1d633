using System.Collections.Generic;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>The comments of a document, in the order they were added to paragraphs.</summary>
    internal class CommentsCollection : List<WComment>
    {
        internal CommentsCollection(WordDocument doc) { Document = doc; }

        internal WordDocument Document { get; }

        /// <summary>Links replies to their parent comments and marks resolved comments, from the
        /// extended comment entries (keyed by the para id of each comment's last paragraph).</summary>
        internal void SetParentParaIDAndIsResolved()
        {
            Dictionary<string, WComment> byParaId = new Dictionary<string, WComment>();
            foreach (WComment c in this)
            {
                string id = c.TextBody.LastParagraph?.ParaId;
                if (id != null) byParaId[id] = c;
            }
            foreach (WCommentExtended ex in Document.CommentsEx)
            {
                if (ex.ParaId == null || !byParaId.TryGetValue(ex.ParaId, out WComment c)) continue;
                c.Done = ex.IsResolved;
                if (ex.ParentParaId != null && byParaId.TryGetValue(ex.ParentParaId, out WComment parent) && parent != c) c.Ancestor = parent;
            }
        }
    }
}
