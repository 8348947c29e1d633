using System;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>Author, initials, date and id of a comment.</summary>
    internal class WCommentFormat
    {
        internal string User { get; set; } = string.Empty;
        internal string UserInitials { get; set; } = string.Empty;
        internal DateTime DateTime { get; set; }
        /// <summary>The comment's id in the file.</summary>
        internal string TagBkmk { get; set; }
    }
}
