namespace Syncfusion.DocIO.DLS.Convertors
{
    /// <summary>Base of the document readers: the document being filled.</summary>
    internal class DocumentParser
    {
        protected WordDocument m_doc;
    }
}
