namespace Syncfusion.DocIO.DLS
{
    /// <summary>A line, page, column or text-wrapping break.</summary>
    internal class Break : ParagraphItem
    {
        internal Break(WordDocument doc) : this(doc, BreakType.LineBreak) { }

        internal Break(WordDocument doc, BreakType breakType) : base(doc) { BreakType = breakType; }

        public override EntityType EntityType => EntityType.Break;
        internal BreakType BreakType { get; set; }
        internal WCharacterFormat CharacterFormat => m_charFormat;
        /// <summary>For a text-wrapping break: which floating items the text clears (0 none, 1 left, 2 right, 3 all).</summary>
        internal byte TextWrappingClear { get; set; }
    }
}
