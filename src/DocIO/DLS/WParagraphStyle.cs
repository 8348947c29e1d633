namespace Syncfusion.DocIO.DLS
{
    internal class WParagraphStyle : Style
    {
        internal WParagraphStyle(WordDocument doc) : base(doc)
        {
            ParagraphFormat = new WParagraphFormat(doc, this);
            ListFormat = new WListFormat(doc, this);
        }

        internal override StyleType StyleType => StyleType.ParagraphStyle;
        internal WParagraphFormat ParagraphFormat { get; }
        internal WListFormat ListFormat { get; }
        /// <summary>Style of the paragraph that follows one of this style.</summary>
        internal string NextStyle { get; set; }
        /// <summary>Linked character style.</summary>
        internal string LinkStyle { get; set; }
    }
}
