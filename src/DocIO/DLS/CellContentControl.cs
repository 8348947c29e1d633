namespace Syncfusion.DocIO.DLS
{
    /// <summary>A content control around a table cell; the cell links to it.</summary>
    internal class CellContentControl
    {
        private ContentControlProperties m_properties;

        internal CellContentControl(WordDocument doc)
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
