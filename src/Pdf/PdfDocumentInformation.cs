/*
 * Holds the document metadata and renders it as a PDF dictionary string. Each text entry that is
 * neither null nor empty is written under its key through the writer's text encoding. A creation
 * date, stamped when the object is made, is always appended.
 */
using System;
using System.Text;
using Syncfusion.Pdf.IO;

namespace Syncfusion.Pdf
{
    /// <summary>The document information dictionary: title, author and the other metadata.</summary>
    public class PdfDocumentInformation
    {
        public string Title { get; set; }
        public string Author { get; set; }
        public string Subject { get; set; }
        public string Keywords { get; set; }
        public string Creator { get; set; }
        public string Producer { get; set; }
        internal DateTime CreationDate { get; set; } = DateTime.Now;

        internal string ToDictionary()
        {
            StringBuilder sb = new StringBuilder("<<");
            string[] keys = { "Title", "Author", "Subject", "Keywords", "Creator", "Producer" };
            string[] values = { Title, Author, Subject, Keywords, Creator, Producer };
            for (int i = 0; i < keys.Length; i++)
                if (!string.IsNullOrEmpty(values[i])) sb.Append("/" + keys[i] + " " + PdfWriter.Text(values[i]));
            TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(CreationDate);
            // Writes the date in PDF form with the local offset. Duration strips the sign, which
            // is written separately, so an offset of minus five hours gives -05'00'.
            sb.Append("/CreationDate(D:" + CreationDate.ToString("yyyyMMddHHmmss") + (offset < TimeSpan.Zero ? "-" : "+")
                + offset.Duration().ToString("hh") + "'" + offset.Duration().ToString("mm") + "')");
            return sb.Append(">>").ToString();
        }
    }
}
