namespace Syncfusion.Pdf.Interactive
{
    /// <summary>An item of a list or combo box field: shown text and export value.</summary>
    public class PdfListFieldItem
    {
        public PdfListFieldItem(string text, string value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; }
        public string Value { get; }
    }
}
