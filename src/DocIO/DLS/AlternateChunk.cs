using System.Collections.Generic;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>Content imported from another file part (altChunk).</summary>
    internal class AlternateChunk : TextBodyItem
    {
        internal AlternateChunk(WordDocument doc) : base(doc) { }

        public override EntityType EntityType => EntityType.AlternateChunk;
        /// <summary>Bookmark marks that were pending when the chunk was met.</summary>
        internal List<Entity> AltChunkBookmarks { get; } = new List<Entity>();
        /// <summary>True when the chunk appeared inside a paragraph.</summary>
        internal bool IsParagraphItem { get; set; }
        internal string TargetId { get; set; }
        internal string ContentType { get; set; }
    }
}
