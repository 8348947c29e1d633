/*
 * A paragraph item that marks the end of an editable range, identified by the string Id given at
 * construction.
 */
namespace Syncfusion.DocIO.DLS
{
    internal class EditableRangeEnd : ParagraphItem
    {
        internal EditableRangeEnd(WordDocument doc, string id) : base(doc) { Id = id; }

        public override EntityType EntityType => EntityType.EditableRangeEnd;
        internal string Id { get; set; }
    }
}
