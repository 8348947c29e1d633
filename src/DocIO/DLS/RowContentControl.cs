namespace Syncfusion.DocIO.DLS
{
    /// <summary>A content control around table rows (a repeating section item); the first row links to it.</summary>
    internal class RowContentControl
    {
        private ContentControlProperties m_properties;

        internal RowContentControl(WordDocument doc)
        {
            Document = doc;
            m_properties = new ContentControlProperties(doc, this);
            BreakCharacterFormat = new WCharacterFormat(doc, this);
        }

        internal WordDocument Document { get; }
        internal ContentControlProperties ContentControlProperties
        {
            get => m_properties;
            set { m_properties = value; value?.SetOwner(this); }
        }
        internal WCharacterFormat BreakCharacterFormat { get; }
    }
}
