namespace Syncfusion.DocIO.DLS
{
    internal class BookmarkEnd : ParagraphItem
    {
        internal BookmarkEnd(WordDocument doc, string name) : base(doc) { Name = name; }

        public override EntityType EntityType => EntityType.BookmarkEnd;
        internal string Name { get; set; }
    }
}
