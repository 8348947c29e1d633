namespace Syncfusion.DocIO.DLS
{
    /// <summary>A character of a symbol font.</summary>
    internal class WSymbol : ParagraphItem
    {
        internal WSymbol(WordDocument doc) : base(doc) { }

        public override EntityType EntityType => EntityType.Symbol;
        /// <summary>The character code in the symbol font.</summary>
        internal int CharacterCode { get; set; }
        internal string FontName { get; set; }
        internal WCharacterFormat CharacterFormat => m_charFormat;
    }
}
