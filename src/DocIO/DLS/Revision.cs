using System;
using System.Collections.Generic;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>A tracked change: its kind, author, date and the items it covers.</summary>
    internal class Revision
    {
        internal Revision(WordDocument doc) { Document = doc; }

        internal WordDocument Document { get; }
        internal RevisionType RevisionType { get; set; }
        internal string Author { get; set; }
        internal DateTime Date { get; set; }
        internal string Name { get; set; }
        /// <summary>The entities and formats the change applies to.</summary>
        internal List<object> Range { get; } = new List<object>();
    }
}
