/*
 * Holds what the layouter keeps for a link to a bookmark: the clicked area and its page number,
 * the target area and its page number, and a table-of-contents level and text.
 */
using System.Drawing;

namespace Syncfusion.DocIO.DLS.Rendering
{
    internal partial class DocumentLayouter
    {
        /// <summary>A link to a bookmark: where it is clicked and where it leads.</summary>
        internal class BookmarkHyperlink
        {
            internal string HyperlinkValue { get; set; }
            internal Hyperlink Hyperlink { get; set; }
            internal RectangleF SourceBounds { get; set; }
            internal int SourcePageNumber { get; set; }
            internal RectangleF TargetBounds { get; set; }
            internal int TargetPageNumber { get; set; }
            internal bool IsTargetNull { get; set; }
            internal int TOCLevel { get; set; }
            internal string TOCText { get; set; }
        }
    }
}
