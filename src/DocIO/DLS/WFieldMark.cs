namespace Syncfusion.DocIO.DLS
{
    /// <summary>The separator between a field's code and result, or the field's end.</summary>
    internal class WFieldMark : ParagraphItem
    {
        internal WFieldMark(WordDocument doc, FieldMarkType type) : base(doc) { Type = type; }

        public override EntityType EntityType => EntityType.FieldMark;
        internal FieldMarkType Type { get; set; }
        internal WField ParentField { get; set; }
    }
}
