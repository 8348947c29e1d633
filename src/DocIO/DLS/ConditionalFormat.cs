namespace Syncfusion.DocIO.DLS
{
    /// <summary>The formats a table style gives to one part of a table (first row, banded rows ...).</summary>
    internal class ConditionalFormat
    {
        internal ConditionalFormat(WTableStyle style, ConditionalFormattingType type)
        {
            Type = type;
            ParagraphFormat = new WParagraphFormat(style.Document, this);
            CharacterFormat = new WCharacterFormat(style.Document, this);
            TableFormat = new RowFormat(style.Document, this);
            CellFormat = new CellFormat(style.Document, this);
        }

        internal ConditionalFormattingType Type { get; }
        internal WParagraphFormat ParagraphFormat { get; }
        internal WCharacterFormat CharacterFormat { get; }
        internal RowFormat TableFormat { get; }
        internal CellFormat CellFormat { get; }
    }
}
