/*
 * Sorts a HYPERLINK field into a kind by its target argument. An empty target makes a bookmark
 * link; otherwise a case-insensitive prefix test picks a mail, web or file link.
 */
namespace Syncfusion.DocIO.DLS
{
    /// <summary>A view of a HYPERLINK field: its kind and target.</summary>
    internal class Hyperlink
    {
        internal Hyperlink(WField field)
        {
            Field = field;
            string target = field.GetArgument(false);
            if (string.IsNullOrEmpty(target))
            {
                Type = HyperlinkType.Bookmark;
                // For a bookmark link, a missing local reference becomes an empty string. For the
                // other kinds it is stored as read and may be null.
                BookmarkName = field.LocalReference ?? string.Empty;
                return;
            }
            string lower = target.ToLowerInvariant();
            BookmarkName = field.LocalReference;
            // The prefixes are tested on a lowercased copy. For example, "FTP:x" becomes a web
            // link, and "docs/a.docx" has no known prefix and no "://", so it becomes a file path.
            if (lower.StartsWith("mailto:")) { Type = HyperlinkType.EMailLink; Uri = target; }
            else if (lower.StartsWith("http:") || lower.StartsWith("https:") || lower.StartsWith("ftp:") || lower.StartsWith("www.") || lower.Contains("://"))
            { Type = HyperlinkType.WebLink; Uri = target; }
            else { Type = HyperlinkType.FileLink; FilePath = target; }
        }

        internal WField Field { get; }
        internal HyperlinkType Type { get; }
        internal string Uri { get; }
        internal string FilePath { get; }
        /// <summary>The bookmark linked to (the local reference for other kinds).</summary>
        internal string BookmarkName { get; }
    }
}
