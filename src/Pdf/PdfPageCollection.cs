using System.Collections.Generic;

namespace Syncfusion.Pdf
{
    /// <summary>The pages of a document, in order.</summary>
    public class PdfPageCollection
    {
        private readonly PdfDocument m_document;
        private readonly List<PdfPage> m_pages = new List<PdfPage>();

        internal PdfPageCollection(PdfDocument document)
        {
            m_document = document;
        }

        public int Count { get { return m_pages.Count; } }

        public PdfPage this[int index] { get { return m_pages[index]; } }

        /// <summary>Adds a page of the document's current page size.</summary>
        public PdfPage Add()
        {
            PdfPage page = new PdfPage(m_document, m_document.PageSettings.Size);
            m_pages.Add(page);
            return page;
        }

        internal void Clear()
        {
            m_pages.Clear();
        }
    }
}
