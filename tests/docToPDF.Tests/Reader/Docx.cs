/*
 * Builds minimal WordprocessingML packages as zip archives in memory and parses them with
 * DocxParser, so a reader test can write the exact XML it needs inline. Open writes the package
 * relationships and the document part, then any extra parts the caller passes. P, R, Part, Rels
 * and the Ns and ThemePart strings produce the pieces of those parts. DataFile finds sample files
 * on disk, and Para picks paragraphs out of the parsed result for assertions.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.DLS.Convertors;

namespace docToPDF.Tests.Reader
{
    /// <summary>Builds small .docx packages in memory and reads them.</summary>
    internal static class Docx
    {
        /// <summary>
        /// Declares on one root element every prefix that the test XML uses (w, r, wp, a, pic, m,
        /// v, o, wps, mc).
        /// </summary>
        internal const string Ns = "xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\""
            + " xmlns:wp=\"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing\" xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\""
            + " xmlns:pic=\"http://schemas.openxmlformats.org/drawingml/2006/picture\" xmlns:m=\"http://schemas.openxmlformats.org/officeDocument/2006/math\""
            + " xmlns:v=\"urn:schemas-microsoft-com:vml\" xmlns:o=\"urn:schemas-microsoft-com:office:office\""
            + " xmlns:wps=\"http://schemas.microsoft.com/office/word/2010/wordprocessingShape\" xmlns:mc=\"http://schemas.openxmlformats.org/markup-compatibility/2006\"";
        /// <summary>
        /// Rels and Open append a relationship type name to this prefix.
        /// </summary>
        internal const string RelType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/";

        /// <summary>Reads a package whose body is the given XML; parts are (path, content) pairs, content a string or bytes.</summary>
        internal static WordDocument Open(string body, params object[] parts)
        {
            MemoryStream stream = new MemoryStream();
            // leaveOpen is true: disposing the archive writes the zip's central directory but
            // keeps the memory stream usable for reading.
            using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                Add(zip, "_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"" + RelType + "officeDocument\" Target=\"word/document.xml\"/></Relationships>");
                Add(zip, "word/document.xml", "<w:document " + Ns + "><w:body>" + body + "</w:body></w:document>");
                // Extra parts come as path/content pairs; a trailing item without a partner is
                // skipped by the loop bound.
                for (int i = 0; i + 1 < parts.Length; i += 2)
                    Add(zip, (string)parts[i], parts[i + 1]);
            }
            // The stream must be rewound after writing, or the parser would start at its end.
            stream.Position = 0;
            return Read(stream);
        }

        internal static WordDocument Read(Stream stream)
        {
            WordDocument document = new WordDocument();
            new DocxParser().Read(stream, document);
            return document;
        }

        /// <summary>A word/_rels/*.rels part: (id, type, target) triples.</summary>
        internal static string Rels(params string[] relations)
        {
            StringBuilder xml = new StringBuilder("<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">");
            // Relations come in id/type/target triples; an incomplete group at the end is skipped.
            for (int i = 0; i + 2 < relations.Length; i += 3)
                xml.Append("<Relationship Id=\"" + relations[i] + "\" Type=\"" + RelType + relations[i + 1] + "\" Target=\"" + relations[i + 2] + "\""
                    + (relations[i + 2].StartsWith("http") ? " TargetMode=\"External\"" : "") + "/>");
            return xml.Append("</Relationships>").ToString();
        }

        /// <summary>A theme part: accent1 4472C4, major font Georgia, minor font Cambria.</summary>
        internal const string ThemePart = "<a:theme xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\"><a:themeElements><a:clrScheme name=\"c\"><a:dk1><a:sysClr val=\"windowText\" lastClr=\"000000\"/></a:dk1>"
            + "<a:accent1><a:srgbClr val=\"4472C4\"/></a:accent1></a:clrScheme><a:fontScheme name=\"f\"><a:majorFont><a:latin typeface=\"Georgia\"/></a:majorFont><a:minorFont><a:latin typeface=\"Cambria\"/></a:minorFont></a:fontScheme></a:themeElements></a:theme>";

        /// <summary>A part with the w root element and the usual namespaces.</summary>
        internal static string Part(string root, string content)
        {
            // For example, Part("styles", x) gives <w:styles …namespaces…>x</w:styles>.
            return "<w:" + root + " " + Ns + ">" + content + "</w:" + root + ">";
        }

        internal static string P(string content, string pPr = "")
        {
            // A pPr element is written only when properties are given.
            return "<w:p>" + (pPr.Length > 0 ? "<w:pPr>" + pPr + "</w:pPr>" : "") + content + "</w:p>";
        }

        internal static string R(string text, string rPr = "")
        {
            // xml:space="preserve" keeps leading and trailing spaces in the run text.
            return "<w:r>" + (rPr.Length > 0 ? "<w:rPr>" + rPr + "</w:rPr>" : "") + "<w:t xml:space=\"preserve\">" + text + "</w:t></w:r>";
        }

        /// <summary>A file of the tests' Data folder, found from the test binaries upwards.</summary>
        internal static string DataFile(string name)
        {
            // The search starts at the application's base folder and walks up to the root. The
            // first Data folder holding the file wins; if none does, a FileNotFoundException is
            // thrown.
            for (DirectoryInfo dir = new DirectoryInfo(System.AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string path = Path.Combine(dir.FullName, "Data", name);
                if (File.Exists(path))
                    return path;
            }
            throw new FileNotFoundException(name);
        }

        internal static WParagraph Para(WordDocument document, int index)
        {
            // Looks only in the first section.
            return document.Sections[0].Paragraphs[index];
        }

        private static void Add(ZipArchive zip, string name, object content)
        {
            using (Stream entry = zip.CreateEntry(name).Open())
            {
                // Byte arrays are written as they are. Any other content is cast to string and
                // UTF-8 encoded, so a value of another type throws on the cast.
                byte[] bytes = content as byte[] ?? Encoding.UTF8.GetBytes((string)content);
                entry.Write(bytes, 0, bytes.Length);
            }
        }
    }
}
