using System;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>The core properties of a document.</summary>
    internal class BuiltinDocumentProperties
    {
        internal string Title { get; set; }
        internal string Subject { get; set; }
        internal string Author { get; set; }
        internal string Keywords { get; set; }
        internal string Comments { get; set; }
        internal string Category { get; set; }
        internal string LastAuthor { get; set; }
        internal string RevisionNumber { get; set; }
        internal string ContentStatus { get; set; }
        internal DateTime CreateDate { get; set; }
        internal DateTime LastSaveDate { get; set; }
        internal DateTime LastPrinted { get; set; }
    }
}
