/*
 * Opens a workbook package as a zip archive and follows its relationships from the package root to
 * the workbook part. It then hands the XML of the workbook, the shared strings and each sheet to
 * Excel2007Parser, which fills the WorkbookImpl. Part paths are resolved against the workbook's
 * folder unless a target starts with a slash.
 */
using System.IO;
using System.Xml.Linq;
using Syncfusion.Compression.Zip;

namespace Syncfusion.OfficeChart.Implementation.XmlSerialization
{
    /// <summary>Reads a workbook package (.xlsx, .xltx) into its WorkbookImpl.</summary>
    internal class FileDataHolder
    {
        private WorkbookImpl m_book;

        internal FileDataHolder(WorkbookImpl book)
        {
            m_book = book;
            Parser = new Excel2007Parser(book);
        }

        internal Excel2007Parser Parser { get; }

        /// <summary>Reads the sheets (values and formulas), shared strings and defined names.</summary>
        internal void ParseDocument(Stream stream)
        {
            // Rewinding lets a stream that was already read be parsed from its start; a stream
            // that can't seek is read from its current position.
            if (stream.CanSeek)
                stream.Position = 0;
            ZipArchive archive = new ZipArchive();
            archive.Open(stream);
            // The root relationships name the main part, with xl/workbook.xml assumed when there
            // is none. A target of /xl/workbook.xml becomes xl/workbook.xml.
            string bookPath = ResolvePath(string.Empty, RelationCollection.Parse(Load(archive, "_rels/.rels")).FindTarget("/officeDocument") ?? "xl/workbook.xml");
            string folder = bookPath.Substring(0, bookPath.LastIndexOf('/') + 1);
            // The workbook's own relationships sit in a _rels folder beside it, such as
            // xl/_rels/workbook.xml.rels.
            RelationCollection relations = RelationCollection.Parse(Load(archive, folder + "_rels/" + bookPath.Substring(folder.Length) + ".rels"));
            string stringsPath = relations.FindTarget("/sharedStrings");
            // Shared strings are parsed before any sheet; each sheet is loaded through the lambda
            // only when ParseWorkbook reaches it.
            Parser.ParseWorkbook(Load(archive, bookPath), relations, Parser.ParseSharedStrings(stringsPath == null ? null : Load(archive, ResolvePath(folder, stringsPath))),
                target => Load(archive, ResolvePath(folder, target)));
        }

        private static string ResolvePath(string folder, string target)
        {
            return target.StartsWith("/") ? target.Substring(1) : folder + target;
        }

        private static XElement Load(ZipArchive archive, string path)
        {
            // Entries match by exact name, so paths carry no leading slash. A missing part gives
            // null, which Parse and ParseSharedStrings read as empty.
            MemoryStream part = archive.Items.Find(item => item.Key == path).Value;
            if (part == null)
                return null;
            part.Position = 0;
            return XElement.Load(part);
        }
    }
}
