namespace Syncfusion.DocIO.DLS
{
    internal class WCheckBox : WFormField
    {
        internal WCheckBox(WordDocument doc) : base(doc) { FieldType = FieldType.FieldFormCheckBox; }

        public override EntityType EntityType => EntityType.CheckBox;
        internal bool Checked { get; set; }
        internal bool DefaultCheckBoxValue { get; set; }
        /// <summary>Box size in points (0: the size of the text).</summary>
        internal float CheckBoxSize { get; set; }
    }
}
