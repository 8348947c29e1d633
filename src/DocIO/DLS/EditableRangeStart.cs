namespace Syncfusion.DocIO.DLS
{
    /// <summary>Start of a range that stays editable in a protected document.</summary>
    internal class EditableRangeStart : ParagraphItem
    {
        internal EditableRangeStart(WordDocument doc, string id) : base(doc) { Id = id; }

        public override EntityType EntityType => EntityType.EditableRangeStart;
        internal string Id { get; set; }
        internal string EditorGroup { get; set; }
    }
}
