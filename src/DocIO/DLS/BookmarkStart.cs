namespace Syncfusion.DocIO.DLS
{
    internal class BookmarkStart : ParagraphItem
    {
        internal BookmarkStart(WordDocument doc, string name) : base(doc) { Name = name; }

        public override EntityType EntityType => EntityType.BookmarkStart;
        internal string Name { get; set; }
        /// <summary>First and last table column the bookmark covers (-1: not a column bookmark).</summary>
        internal short ColumnFirst { get; set; } = -1;
        internal short ColumnLast { get; set; } = -1;
    }
}
