namespace Syncfusion.DocIO.DLS
{
    internal class WTextFormField : WFormField
    {
        internal WTextFormField(WordDocument doc) : base(doc) { FieldType = FieldType.FieldFormTextInput; }

        public override EntityType EntityType => EntityType.TextFormField;
        /// <summary>The text in the field: its result runs.</summary>
        internal override string Text { get => FieldResult; set => FieldResult = value; }
        internal string DefaultText { get; set; } = string.Empty;
        /// <summary>Maximum number of characters (0: no limit).</summary>
        internal int MaximumLength { get; set; }
        /// <summary>Text format (UPPERCASE, lowercase ...) or number/date format.</summary>
        internal string StringFormat { get; set; }
    }
}
