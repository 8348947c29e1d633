using Syncfusion.Layouting;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>A tab to an absolute position (left, centre or right of the margins or indents).</summary>
    internal class WAbsoluteTab : ParagraphItem
    {
        internal WAbsoluteTab(WordDocument doc) : base(doc) { }

        public override EntityType EntityType => EntityType.AbsoluteTab;
        internal HorizontalAbsolutePosition Alignment { get; set; }
        /// <summary>True when the position is measured from the indents, false from the margins.</summary>
        internal bool IsRelativeToIndent { get; set; }
        internal TabLeader Leader { get; set; }
        internal WCharacterFormat CharacterFormat => m_charFormat;
    }
}
