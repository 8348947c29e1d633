/*
 * Reads a .docx zip package into a WordDocument. Read loads the package, finds the main document
 * and property parts through the root relationships, parses the body, then makes sure a section
 * with a paragraph exists and links headers and footers from earlier sections. Relationships parts
 * become maps of id to (type, target). GetRelatedPart resolves those targets to parts, while
 * m_fileRelations caches relations per part and m_images caches images per target. The settings,
 * web settings, font table, theme and VBA readers each store their values on the document. All XML
 * walking rests on Children, which yields each child element's local name and repositions the
 * reader for the next one, and on Attr, whose namespace follows the IsStrict flag set in Read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Syncfusion.Compression.Zip;
using Syncfusion.Office;

namespace Syncfusion.DocIO.DLS.Convertors
{
    /// <summary>The .docx reader: package entry, parser state, package-level parts and XML helpers.</summary>
    internal partial class DocxParser
    {
        /// <summary>
        /// Relationship namespace of transitional packages; R returns it or StrictRelNs depending
        /// on IsStrict.
        /// </summary>
        private const string RelNs = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        private const string StrictRelNs = "http://purl.oclc.org/ooxml/officeDocument/relationships";
        /// <summary>
        /// WordprocessingML namespaces; W returns one of them, so every Attr call reads attributes
        /// in only one namespace and finds none written in the other.
        /// </summary>
        private readonly string m_nameSpace = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        private readonly string m_strictNameSpace = "http://purl.oclc.org/ooxml/wordprocessingml/main";

        private XmlReader m_reader;
        /// <summary>
        /// Main part name relative to the word folder; Read replaces it with the officeDocument
        /// relation target minus its word/ prefix.
        /// </summary>
        private string m_documentPath = "document.xml";
        /// <summary>
        /// Name of the part being read; empty means the main document, which GetFileRelations maps
        /// to m_docRelations.
        /// </summary>
        private string m_currentFile = string.Empty;
        /// <summary>
        /// AppVersion text from the extended properties part, set by ParseAppProperties.
        /// </summary>
        private string m_appVersion;
        /// <summary>
        /// Relations of the main document part; ParseDocumentRelations replaces this map and
        /// registers it in m_fileRelations under m_documentPath.
        /// </summary>
        private Dictionary<string, DictionaryEntry> m_docRelations = new Dictionary<string, DictionaryEntry>();
        /// <summary>
        /// Filled by ParseFontTableRelations; ParseFontTable finds embedded font parts only through
        /// it, so those relations have to be read before the font table.
        /// </summary>
        private Dictionary<string, DictionaryEntry> m_fontTableRelations = new Dictionary<string, DictionaryEntry>();
        /// <summary>
        /// Relations cached per part name inside the word folder, e.g. "header1.xml"; a part
        /// without a relationships part caches an empty map.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, DictionaryEntry>> m_fileRelations = new Dictionary<string, Dictionary<string, DictionaryEntry>>();
        /// <summary>
        /// Theme font typefaces, set by ParseThemes together with the theme's own properties.
        /// </summary>
        private string m_majorLatinFontName, m_minorLatinFontName, m_majorEaFontName, m_minorEaFontName, m_majorCsFontName, m_minorCsFontName;
        /// <summary>
        /// Line widths in points, one per ln of the theme's lnStyleLst in document order.
        /// </summary>
        private readonly List<float> m_themeLineWidths = new List<float>();
        /// <summary>
        /// Images keyed by relationship target text, so relations with the same target share one
        /// ImageRecord.
        /// </summary>
        private readonly Dictionary<string, ImageRecord> m_images = new Dictionary<string, ImageRecord>();

        private WCharacterFormat m_currentRunFormat;
        private short m_gridCount;
        private short m_formatChangeGridCount;
        private BiDirectionalOverride m_biDirectionalOverride;
        private WCommentMark m_postCommMark;
        private Dictionary<string, WComment> m_comments;
        private Stack<WComment> m_commStack;
        private List<WCommentExtended> m_commentsEx;
        private List<AlternateChunk> m_altChunkCollection;

        private RevisionType m_trackChangeType = RevisionType.None;
        private readonly Stack<RevisionType> m_trackchangeStack = new Stack<RevisionType>();
        private Revision moveRevision, contentRevision, emptyContentRevision;
        private string m_revAuthorName = string.Empty;
        private DateTime m_revDateTime;
        private string m_name;

        /// <summary>
        /// Set in Read from the officeDocument relationship type, before any part is parsed;
        /// selects W and R.
        /// </summary>
        private bool IsStrict { get; set; }
        /// <summary>True while reading Word 2003 XML; this reader reads .docx packages only.</summary>
        private bool IsWord2003ML { get; set; }
        private bool IsInComments { get; set; }
        private bool IsInFootnote { get; set; }
        private bool IsInEndnote { get; set; }
        /// <summary>True after a pPr outside a paragraph made a paragraph that the next p fills.</summary>
        private bool IsNeedToApplyParaFormat { get; set; }
        private bool IsSDTHasSectionBreak { get; set; }
        /// <summary>Items read outside a paragraph, waiting for the next paragraph.</summary>
        private List<Entity> PostParaItemsCollection { get; } = new List<Entity>();
        private Dictionary<string, DictionaryEntry> DocumentRelations => m_docRelations;
        /// <summary>
        /// Per relationship id, whether TargetMode is External; one map serves every relationships
        /// part read, so an id read later replaces the flag of an equal id read earlier.
        /// </summary>
        private Dictionary<string, bool> IsExternalHyperlink { get; } = new Dictionary<string, bool>();
        private Dictionary<string, DictionaryEntry> ChartRelations { get; } = new Dictionary<string, DictionaryEntry>();
        /// <summary>Style names by style id.</summary>
        private Dictionary<string, string> StyleNameId { get; } = new Dictionary<string, string>();
        /// <summary>
        /// Created on first access; CurrentComment reads m_commStack directly so asking for it
        /// never creates the stack.
        /// </summary>
        private Dictionary<string, WComment> Comments => m_comments ?? (m_comments = new Dictionary<string, WComment>());
        private Stack<WComment> CommentsStack => m_commStack ?? (m_commStack = new Stack<WComment>());
        private WComment CurrentComment => m_commStack != null && m_commStack.Count > 0 ? m_commStack.Peek() : null;
        private List<AlternateChunk> AltChunkCollection => m_altChunkCollection ?? (m_altChunkCollection = new List<AlternateChunk>());
        private List<BlockContentControl> BlockContentControls { get; } = new List<BlockContentControl>();
        private List<InlineContentControl> InlineContentControls { get; } = new List<InlineContentControl>();
        private List<WTableCell> CellContentControls { get; } = new List<WTableCell>();

        private string W => IsStrict ? m_strictNameSpace : m_nameSpace;
        private string R => IsStrict ? StrictRelNs : RelNs;

        /// <summary>Reads a .docx package into the document; a stream that is not a zip package throws ZipException.</summary>
        internal void Read(Stream stream, WordDocument document)
        {
            // Set first because FindPart and the part readers reach the package through
            // m_doc.DocxPackage.
            m_doc = document;
            Package package = new Package();
            package.Load(stream);
            m_doc.DocxPackage = package;
            Relations rootRelations;
            // The package root relations; without them the package is rejected before any content
            // is read.
            if (!package.Relations.TryGetValue("_rels/.rels", out rootRelations))
                throw new ZipException("The package has no relationships part.");
            Dictionary<string, DictionaryEntry> relations = new Dictionary<string, DictionaryEntry>();
            ParseRelations(UtilityMethods.CreateReader(rootRelations.DataStream), relations);
            string mainPath = null;
            foreach (DictionaryEntry relation in relations.Values)
            {
                // Key is the relationship type, value the target with a leading slash trimmed,
                // e.g. "/word/document.xml" gives "word/document.xml".
                string type = (string)relation.Key, target = ((string)relation.Value).TrimStart('/');
                if (type.EndsWith("/officeDocument"))
                {
                    // Strict packages use relationship types in the strict namespace; setting
                    // IsStrict here decides the namespace of every later Attr call.
                    IsStrict = type.StartsWith("http://purl.oclc.org/");
                    mainPath = target;
                }
                else if (type.EndsWith("/core-properties"))
                    ParseCoreProperties(FindPart(FolderOf(target), target.Substring(FolderOf(target).Length)));
                else if (type.EndsWith("/extended-properties"))
                    ParseAppProperties(FindPart(FolderOf(target), target.Substring(FolderOf(target).Length)));
            }
            // The main part must lie in the word folder and exist there, e.g. "word/document.xml"
            // is looked up as "document.xml" in container "word/"; if several officeDocument
            // relations exist, the one enumerated last is checked.
            if (mainPath == null || !mainPath.StartsWith("word/") || FindPart("word/", mainPath.Substring(5)) == null)
                throw new ZipException("The package has no main document part.");
            // Stored without the word/ prefix so it matches the part names used as keys of
            // m_fileRelations.
            m_documentPath = mainPath.Substring(5);
            ParseDocument(package);
            ImportAlternateChunks();
            // Leaves the document with at least one section holding a paragraph even when nothing
            // produced a section.
            if (m_doc.Sections.Count == 0)
                m_doc.AddSection().AddParagraph();
            // Runs last because it needs every section and its headers and footers in place.
            LinkHeadersFooters();
        }

        /// <summary>
        /// Folder of a path with its trailing slash: "word/media/a.png" gives "word/media/"; a path
        /// without a slash gives an empty string.
        /// </summary>
        private static string FolderOf(string path)
        {
            return path.Substring(0, path.LastIndexOf('/') + 1);
        }

        /// <summary>Reads the main document part: background and body.</summary>
        private void ParseDocument(Stream stream)
        {
            XmlReader reader = UtilityMethods.CreateReader(stream);
            // Set while the body is read so CurrentRelations resolves to the main document
            // relations, then cleared below.
            m_currentFile = m_documentPath;
            if (m_doc.Sections.Count == 0)
                m_doc.AddSection();
            // Children moves a fresh reader onto the root element and yields its children;
            // children other than background and body are skipped.
            foreach (string name in Children(reader))
            {
                if (name == "background")
                    ParseBackground(reader);
                else if (name == "body")
                    ParseBody(reader, null, false, false, false);
            }
            m_currentFile = string.Empty;
            reader.Close();
        }

        /// <summary>Sections without their own header or footer of a kind show the previous section's one.</summary>
        private void LinkHeadersFooters()
        {
            // Walks forward from the second section, so a chain of linked sections fills
            // cumulatively: section 2 copies what section 1 already took from section 0.
            for (int i = 1; i < m_doc.Sections.Count; i++)
            {
                WHeadersFooters current = m_doc.Sections[i].HeadersFooters, previous = m_doc.Sections[i - 1].HeadersFooters;
                foreach (HeaderFooterType type in Enum.GetValues(typeof(HeaderFooterType)))
                {
                    HeaderFooter headerFooter = current[type];
                    // Only a linked and empty header or footer takes content; one with its own
                    // content keeps it even when marked as linked.
                    if (headerFooter.LinkToPrevious && headerFooter.ChildEntities.Count == 0)
                    {
                        foreach (Entity entity in previous[type].ChildEntities)
                            headerFooter.ChildEntities.Add(entity.Clone());
                        // An existing watermark is kept; otherwise the previous section's one is
                        // used.
                        headerFooter.Watermark = headerFooter.Watermark ?? previous[type].Watermark;
                    }
                }
            }
        }

        private void ParseBackground(XmlReader reader)
        {
            // A missing or "auto" colour leaves the background as it is.
            string color = Attr(reader, "color");
            if (!string.IsNullOrEmpty(color) && color != "auto")
            {
                m_doc.Background.Type = BackgroundType.Color;
                m_doc.Background.Color = GetColorValue(color);
            }
            // Looks two levels down: a fill grandchild whose relationship id resolves in the main
            // document relations makes the background a picture, replacing a colour type set
            // above.
            foreach (string name in Children(reader))
            {
                foreach (string fill in Children(reader))
                {
                    ImageRecord image = fill == "fill" ? GetImage(DocumentRelations, reader.GetAttribute("id", R)) : null;
                    if (image != null)
                    {
                        m_doc.Background.Type = BackgroundType.Picture;
                        m_doc.Background.ImageBytes = image.ImageBytes;
                    }
                }
            }
        }

        #region Relations and parts

        /// <summary>Reads a relationships part: relations[id] = (type, target); external targets are marked.</summary>
        private void ParseRelations(XmlReader reader, Dictionary<string, DictionaryEntry> relations)
        {
            foreach (string name in Children(reader))
            {
                // Only Relationship elements that have an Id are recorded.
                if (name != "Relationship")
                    continue;
                string id = reader.GetAttribute("Id");
                if (id == null)
                    continue;
                // A repeated id overwrites the earlier entry; a missing Type or Target becomes an
                // empty string.
                relations[id] = new DictionaryEntry(reader.GetAttribute("Type") ?? string.Empty, reader.GetAttribute("Target") ?? string.Empty);
                IsExternalHyperlink[id] = reader.GetAttribute("TargetMode") == "External";
            }
            // Closes the reader it was given, so callers pass a reader they no longer need.
            reader.Close();
        }

        /// <summary>
        /// Replaces the main document relations and registers the same map under the main part
        /// name, so GetFileRelations returns it whether asked by that name or with an empty name.
        /// </summary>
        private void ParseDocumentRelations(Stream stream)
        {
            m_docRelations = new Dictionary<string, DictionaryEntry>();
            ParseRelations(UtilityMethods.CreateReader(stream), m_docRelations);
            m_fileRelations[m_documentPath] = m_docRelations;
        }

        private void ParseFontTableRelations(Stream stream)
        {
            ParseRelations(UtilityMethods.CreateReader(stream), m_fontTableRelations);
        }

        /// <summary>
        /// Stored under "settings.xml" so GetFileRelations finds these relations without reading
        /// the package again.
        /// </summary>
        private void ParseSettingsRelations(Stream stream)
        {
            Dictionary<string, DictionaryEntry> relations = new Dictionary<string, DictionaryEntry>();
            ParseRelations(UtilityMethods.CreateReader(stream), relations);
            m_fileRelations["settings.xml"] = relations;
        }

        /// <summary>Relations of a part of the word folder (by part name, or by rels name).</summary>
        private Dictionary<string, DictionaryEntry> GetFileRelations(string fileName)
        {
            // An empty name stands for the main document part.
            if (string.IsNullOrEmpty(fileName))
                return m_docRelations;
            // A rels name is reduced to its part name, e.g. "header1.xml.rels" gives
            // "header1.xml".
            if (fileName.EndsWith(".rels"))
                fileName = fileName.Substring(0, fileName.Length - 5);
            Dictionary<string, DictionaryEntry> relations;
            // On first request, reads word/_rels/<name>.rels from the word folder; the result,
            // empty when that part is absent, is cached so the package is searched once per name.
            if (!m_fileRelations.TryGetValue(fileName, out relations))
            {
                relations = new Dictionary<string, DictionaryEntry>();
                Relations part;
                if (m_doc.DocxPackage.FindPartContainer("word/").Relations.TryGetValue("word/_rels/" + fileName + ".rels", out part))
                    ParseRelations(UtilityMethods.CreateReader(part.DataStream), relations);
                m_fileRelations[fileName] = relations;
            }
            return relations;
        }

        /// <summary>The target of a relationship, or null.</summary>
        private static string GetTarget(Dictionary<string, DictionaryEntry> relations, string id)
        {
            DictionaryEntry relation;
            // A null or unknown id gives null.
            return id != null && relations.TryGetValue(id, out relation) ? (string)relation.Value : null;
        }

        /// <summary>Relations of the part being read.</summary>
        private Dictionary<string, DictionaryEntry> CurrentRelations => GetFileRelations(m_currentFile);

        /// <summary>
        /// A part by folder and file name; the result counts only when the container found has
        /// exactly the requested name, otherwise null.
        /// </summary>
        private Part FindPart(string container, string partName)
        {
            PartContainer partContainer = m_doc.DocxPackage.FindPartContainer(container);
            Part part;
            return partContainer.Name == container && partContainer.XmlParts.TryGetValue(partName, out part) ? part : null;
        }

        /// <summary>The part a relationship of the word folder points to, or null.</summary>
        private Part GetRelatedPart(Dictionary<string, DictionaryEntry> relations, string id)
        {
            DictionaryEntry relation;
            // Targets containing "://" are external and have no part in the package.
            if (id == null || relations == null || !relations.TryGetValue(id, out relation) || ((string)relation.Value).Contains("://"))
                return null;
            // Relative targets resolve against word/; a leading slash makes the target
            // package-rooted.
            string path = "word/" + (string)relation.Value;
            if (((string)relation.Value).StartsWith("/"))
                path = ((string)relation.Value).Substring(1);
            // Normalises the path: ".." drops the previous segment, "." and empty segments vanish,
            // e.g. "../customXml/item1.xml" gives "customXml/item1.xml"; a ".." with nothing
            // before it is ignored.
            List<string> segments = new List<string>();
            foreach (string segment in path.Split('/'))
            {
                if (segment == "..")
                {
                    if (segments.Count > 0)
                        segments.RemoveAt(segments.Count - 1);
                }
                else if (segment != "." && segment.Length > 0)
                    segments.Add(segment);
            }
            path = string.Join("/", segments.ToArray());
            string folder = FolderOf(path);
            // E.g. "media/image1.png" is found as part "image1.png" of container "word/media/".
            return FindPart(folder, path.Substring(folder.Length));
        }

        /// <summary>The image of a relationship, shared between items that use the same image part.</summary>
        private ImageRecord GetImage(Dictionary<string, DictionaryEntry> relations, string id)
        {
            Part part = GetRelatedPart(relations, id);
            if (part == null || part.DataStream == null)
                return null;
            // The id is present here because GetRelatedPart returns a part only for a known id.
            string key = (string)relations[id].Value;
            ImageRecord image;
            if (!m_images.TryGetValue(key, out image))
            {
                MemoryStream bytes = new MemoryStream();
                // Rewinds first so a stream read before is still copied from its start.
                part.DataStream.Position = 0;
                part.DataStream.CopyTo(bytes);
                image = new ImageRecord(bytes.ToArray());
                // Later requests for the same target text return this record.
                m_images[key] = image;
            }
            return image;
        }

        #endregion

        #region Document level parts

        private void ParseCoreProperties(Part part)
        {
            // A part that FindPart did not find leaves the properties unchanged.
            if (part == null)
                return;
            XmlReader reader = UtilityMethods.CreateReader(part.DataStream);
            BuiltinDocumentProperties properties = m_doc.BuiltinDocumentProperties;
            foreach (string name in Children(reader))
            {
                // ReadText stops on the element's end tag, which Children then steps past.
                string text = ReadText(reader);
                DateTime date;
                // Parsed for every element; unreadable text leaves date at DateTime.MinValue,
                // which is what created, modified or lastPrinted then receive; values with an
                // offset are converted to UTC.
                DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out date);
                // Matches local names only, so the namespace prefix of each property does not
                // matter.
                switch (name)
                {
                    case "title": properties.Title = text; break;
                    case "subject": properties.Subject = text; break;
                    case "creator": properties.Author = text; break;
                    case "keywords": properties.Keywords = text; break;
                    case "description": properties.Comments = text; break;
                    case "lastModifiedBy": properties.LastAuthor = text; break;
                    case "revision": properties.RevisionNumber = text; break;
                    case "category": properties.Category = text; break;
                    case "contentStatus": properties.ContentStatus = text; break;
                    case "created": properties.CreateDate = date; break;
                    case "modified": properties.LastSaveDate = date; break;
                    case "lastPrinted": properties.LastPrinted = date; break;
                }
            }
            reader.Close();
        }

        private void ParseAppProperties(Part part)
        {
            if (part == null)
                return;
            XmlReader reader = UtilityMethods.CreateReader(part.DataStream);
            foreach (string name in Children(reader))
            {
                // Only AppVersion is kept from the extended properties.
                if (name == "AppVersion")
                    m_appVersion = ReadText(reader);
            }
            reader.Close();
        }

        private void ParseSettings(Stream stream)
        {
            XmlReader reader = UtilityMethods.CreateReader(stream);
            Settings settings = m_doc.Settings;
            foreach (string name in Children(reader))
            {
                switch (name)
                {
                    case "defaultTabStop":
                        // val is in twips, 20 per point: "720" gives 36 pt; zero, negative or
                        // unreadable values keep the current width.
                        float tab = Measure(Attr(reader, "val"), 20);
                        if (tab > 0)
                            settings.DefaultTabWidth = tab;
                        break;
                    case "evenAndOddHeaders": settings.EvenAndOddHeaders = GetBooleanValue(reader, W); break;
                    case "mirrorMargins": settings.MirrorMargins = GetBooleanValue(reader, W); break;
                    // These elements say do-not-surround, so their on/off value is inverted; a
                    // bare element without val turns surrounding off.
                    case "bordersDoNotSurroundHeader": m_doc.BordersSurroundHeader = !GetBooleanValue(reader, W); break;
                    case "bordersDoNotSurroundFooter": m_doc.BordersSurroundFooter = !GetBooleanValue(reader, W); break;
                    case "compat":
                        foreach (string compat in Children(reader))
                        {
                            if (compat == "compatSetting" && Attr(reader, "name") == "compatibilityMode")
                                settings.CompatibilityMode = Attr(reader, "val") == "12" || Attr(reader, "val") == "11" ? CompatibilityMode.Word2007 : Attr(reader, "val") == "14" ? CompatibilityMode.Word2010 : CompatibilityMode.Word2013;
                            else if (compat == "doNotUseHTMLParagraphAutoSpacing")
                                m_doc.DOP.Dop2000.Copts.DontUseHTMLParagraphAutoSpacing = GetBooleanValue(reader, W);
                        }
                        break;
                    case "docVars":
                        foreach (string docVar in Children(reader))
                        {
                            // A variable needs a name; a missing val is stored as an empty string,
                            // and a repeated name overwrites the earlier value.
                            if (docVar == "docVar" && Attr(reader, "name") != null)
                                m_doc.Variables[Attr(reader, "name")] = Attr(reader, "val") ?? string.Empty;
                        }
                        break;
                }
            }
            reader.Close();
        }

        private void ParseWebSettings(Stream stream)
        {
            XmlReader reader = UtilityMethods.CreateReader(stream);
            foreach (string name in Children(reader))
            {
                if (name == "optimizeForBrowser")
                    m_doc.Settings.IsOptimizedForBrowser = GetBooleanValue(reader, W);
            }
            reader.Close();
        }

        /// <summary>Reads fonts: alternative names of fonts that are not installed, and embedded (obfuscated) fonts.</summary>
        private void ParseFontTable(Stream stream)
        {
            XmlReader reader = UtilityMethods.CreateReader(stream);
            // The installed font names are gathered only on the first altName, so a table without
            // one never enumerates system fonts; lookups ignore case.
            HashSet<string> installed = null;
            foreach (string name in Children(reader))
            {
                if (name != "font")
                    continue;
                string fontName = Attr(reader, "name");
                foreach (string child in Children(reader))
                {
                    if (child == "altName")
                    {
                        string alt = Attr(reader, "val");
                        if (installed == null)
                        {
                            installed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                            using (InstalledFontCollection fonts = new InstalledFontCollection())
                            {
                                foreach (FontFamily family in fonts.Families)
                                    installed.Add(family.Name);
                            }
                        }
                        // A substitution is recorded only when the named font is not installed and
                        // its alternative is.
                        if (!string.IsNullOrEmpty(alt) && fontName != null && !installed.Contains(fontName) && installed.Contains(alt))
                            m_doc.FontSubstitutionTable[fontName] = alt;
                    }
                    else if (child.StartsWith("embed") && fontName != null && !m_doc.FontSettings.FontStreams.ContainsKey(fontName))
                    {
                        // Reached for every embed child (embedRegular, embedBold and so on); only
                        // the first stream per font name is stored, since later ones find the key
                        // present.
                        Part part = GetRelatedPart(m_fontTableRelations, reader.GetAttribute("id", R));
                        string key = Attr(reader, "fontKey");
                        // Both a resolvable part and a fontKey are needed.
                        if (part != null && key != null)
                            m_doc.FontSettings.FontStreams[fontName] = DeobfuscateFont(part.DataStream, key);
                    }
                }
            }
            reader.Close();
        }

        /// <summary>Undoes the font obfuscation: the first 32 bytes are XORed with the reversed key GUID bytes.</summary>
        private static Stream DeobfuscateFont(Stream stream, string fontKey)
        {
            MemoryStream font = (MemoryStream)UtilityMethods.CloneStream(stream);
            string hex = fontKey.Replace("{", string.Empty).Replace("}", string.Empty).Replace("-", string.Empty);
            // GetBuffer exposes the MemoryStream's own array, so XORing data changes the returned
            // stream in place.
            byte[] data = font.GetBuffer();
            // Braces and hyphens removed, a GUID key leaves 32 hex digits; other key lengths or
            // fonts shorter than 32 bytes are returned unchanged.
            if (hex.Length == 32 && font.Length >= 32)
            {
                for (int i = 0; i < 32; i++)
                    data[i] ^= Convert.ToByte(hex.Substring(30 - (i % 16) * 2, 2), 16);
            }
            return font;
        }

        /// <summary>Reads the theme: scheme colours, major and minor fonts, line widths of the format scheme.</summary>
        private void ParseThemes(Stream stream)
        {
            // local-name() tests in the queries match elements whatever their namespace, so
            // transitional and strict themes read alike.
            XmlDocument document = new XmlDocument();
            document.Load(UtilityMethods.CreateReader(stream));
            Theme theme = m_doc.Themes;
            foreach (XmlNode scheme in document.SelectNodes("//*[local-name()='clrScheme']/*"))
            {
                // Each scheme entry holds a colour element; sysClr gives its lastClr, others their
                // val, and values not six characters long are skipped.
                XmlElement colour = scheme.FirstChild as XmlElement;
                if (colour == null)
                    continue;
                string value = colour.LocalName == "sysClr" ? colour.GetAttribute("lastClr") : colour.GetAttribute("val");
                if (value.Length == 6)
                    theme.SchemeColor[scheme.LocalName] = GetColorValue(value);
            }
            foreach (string kind in new string[] { "majorFont", "minorFont" })
            {
                XmlNode font = document.SelectSingleNode("//*[local-name()='fontScheme']/*[local-name()='" + kind + "']");
                if (font == null)
                    continue;
                bool major = kind == "majorFont";
                foreach (XmlElement child in font.ChildNodes.OfType<XmlElement>())
                {
                    string typeface = child.GetAttribute("typeface");
                    switch (child.LocalName)
                    {
                        case "latin": if (major) theme.MajorLatin = m_majorLatinFontName = typeface; else theme.MinorLatin = m_minorLatinFontName = typeface; break;
                        case "ea": if (major) theme.MajorEastAsian = m_majorEaFontName = typeface; else theme.MinorEastAsian = m_minorEaFontName = typeface; break;
                        case "cs": if (major) theme.MajorComplexScript = m_majorCsFontName = typeface; else theme.MinorComplexScript = m_minorCsFontName = typeface; break;
                        // latin, ea and cs set both the theme and the parser fields; font entries
                        // are keyed by their script attribute.
                        case "font": (major ? theme.MajorScriptFonts : theme.MinorScriptFonts)[child.GetAttribute("script")] = typeface; break;
                    }
                }
            }
            foreach (XmlElement line in document.SelectNodes("//*[local-name()='lnStyleLst']/*[local-name()='ln']"))
                m_themeLineWidths.Add(Measure(line.GetAttribute("w"), 12700));
        }

        /// <summary>
        /// Each of the four VBA readers stores the part's stream on the document without parsing
        /// it.
        /// </summary>
        private void ParseVbaProject(Stream stream)
        {
            m_doc.VbaProject = UtilityMethods.CloneStream(stream);
        }

        private void ParseVbaProjectSignature(Stream stream)
        {
            m_doc.VbaProjectSignature = UtilityMethods.CloneStream(stream);
        }

        private void ParseVbaProjectSignatureAgile(Stream stream)
        {
            m_doc.VbaProjectSignatureAgile = UtilityMethods.CloneStream(stream);
        }

        private void ParseVbaData(Stream stream)
        {
            m_doc.VbaData = UtilityMethods.CloneStream(stream);
        }

        #endregion

        #region XML helpers

        /// <summary>
        /// Walks the child elements of the reader's current element, yielding each child's local name with the reader
        /// on it. A child the caller leaves unread is skipped; a child the caller reads stays read when the caller
        /// stops on its end tag. Afterwards the reader is on the element's end tag (or on the element when empty).
        /// </summary>
        private static IEnumerable<string> Children(XmlReader reader)
        {
            // A fresh reader starts before the root, so MoveToContent puts it on the root element.
            if (reader.NodeType != XmlNodeType.Element)
                reader.MoveToContent();
            // An empty element yields nothing and the reader stays on it.
            if (reader.IsEmptyElement)
                yield break;
            // Depth marks the parent's end tag; its direct children sit at depth + 1.
            int depth = reader.Depth;
            reader.Read();
            // Stops on the parent's end tag or at end of input.
            while (!reader.EOF && !(reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth))
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Depth == depth + 1)
                {
                    string name = reader.LocalName;
                    yield return name;
                    // After the caller's turn: still on the same child start means the child was
                    // not read, so Skip passes its whole subtree; on the child's end tag means it
                    // was read through, so one Read steps past it; any other position is kept and
                    // the loop continues from there.
                    if (reader.NodeType == XmlNodeType.Element && reader.Depth == depth + 1 && reader.LocalName == name)
                        reader.Skip();
                    else if (reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth + 1)
                        reader.Read();
                }
                else
                    reader.Read();
            }
        }

        /// <summary>The text content of the current element; the reader stops on its end tag.</summary>
        private static string ReadText(XmlReader reader)
        {
            StringBuilder text = new StringBuilder();
            // An empty element gives "" and the reader stays on it.
            if (!reader.IsEmptyElement)
            {
                int depth = reader.Depth;
                // Gathers text from all nested levels, e.g. <a>x<b>y</b></a> gives "xy", and stops
                // on the element's own end tag.
                while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth))
                {
                    if (reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.CDATA || reader.NodeType == XmlNodeType.Whitespace || reader.NodeType == XmlNodeType.SignificantWhitespace)
                        text.Append(reader.Value);
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// Reads an attribute in the namespace chosen by IsStrict; an attribute in no or another
        /// namespace gives null.
        /// </summary>
        private string Attr(XmlReader reader, string name)
        {
            return reader.GetAttribute(name, W);
        }

        /// <summary>Parses a measure in the given units per point (20 for twips, 12700 for EMU ...); strict packages may give a unit suffix.</summary>
        private static float Measure(string value, float unitsPerPoint)
        {
            if (string.IsNullOrEmpty(value))
                return 0;
            // Without a suffix the number is divided by unitsPerPoint, e.g. "240" with 20 gives 12
            // pt.
            float factor = 1f / unitsPerPoint;
            string[] units = { "pt", "in", "cm", "mm", "pc", "pi" };
            float[] points = { 1, 72, 72 / 2.54f, 72 / 25.4f, 12, 12 };
            for (int i = 0; i < units.Length; i++)
            {
                // Every suffix has two characters, so cutting two leaves the number; a suffix
                // replaces the unitsPerPoint factor, e.g. "1in" gives 72 pt and "2.54cm" gives 72
                // pt.
                if (value.EndsWith(units[i]))
                {
                    value = value.Substring(0, value.Length - 2);
                    factor = points[i];
                    break;
                }
            }
            double number;
            // Unreadable text gives 0, as an empty value does.
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? (float)(number * factor) : 0;
        }

        /// <summary>
        /// Parses as a double and truncates toward zero: "12.7" gives 12, "-3.9" gives -3; null or
        /// unreadable text gives 0.
        /// </summary>
        private static int ToInt(string value)
        {
            double number;
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? (int)number : 0;
        }

        /// <summary>
        /// Advances past whitespace, comments, processing instructions and the XML declaration,
        /// leaving the reader on the first other node or where Read reports end of input.
        /// </summary>
        private static void SkipWhitespaces(XmlReader reader)
        {
            while (reader.NodeType == XmlNodeType.Whitespace || reader.NodeType == XmlNodeType.SignificantWhitespace || reader.NodeType == XmlNodeType.Comment
                || reader.NodeType == XmlNodeType.ProcessingInstruction || reader.NodeType == XmlNodeType.XmlDeclaration)
            {
                if (!reader.Read())
                    break;
            }
        }

        /// <summary>Copies the current element with its content into a stream; the reader moves past the element.</summary>
        private static MemoryStream ReadSingleNodeIntoStream(XmlReader reader)
        {
            MemoryStream stream = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            // No byte order mark and no declaration, so the stream holds only the element's
            // markup.
            settings.Encoding = new UTF8Encoding(false);
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
                writer.WriteNode(reader, false);
            // Rewound so the caller reads from the start.
            stream.Position = 0;
            return stream;
        }

        /// <summary>False for "0", "false" and "off"; true otherwise.</summary>
        private static bool GetBoolValue(string value)
        {
            // The comparison is case-sensitive: "False" and "" both count as true.
            return value != "0" && value != "false" && value != "off";
        }

        /// <summary>The on/off value of the element's val attribute; a missing val means on.</summary>
        private static bool GetBooleanValue(XmlReader reader, string nameSpace)
        {
            string value = reader.GetAttribute("val", nameSpace);
            return value == null || GetBoolValue(value);
        }

        /// <summary>A colour from hex RRGGBB; "auto" and unreadable values give Color.Empty.</summary>
        private static Color GetColorValue(string value)
        {
            int rgb;
            // Only six hex digits are accepted, so "auto" gives Color.Empty; "FF8000" gives red
            // 255, green 128, blue 0 with full alpha.
            if (value == null || value.Length != 6 || !int.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb))
                return Color.Empty;
            return Color.FromArgb(255, (rgb >> 16) & 0xFF, (rgb >> 8) & 0xFF, rgb & 0xFF);
        }

        /// <summary>
        /// Ordinal comparison; null text gives false.
        /// </summary>
        private static bool StartsWithExt(string text, string value)
        {
            return text != null && text.StartsWith(value, StringComparison.Ordinal);
        }

        /// <summary>
        /// Counts each non-null value, e.g. ["a", "b", "a", null] gives a: 2 and b: 1.
        /// </summary>
        private static Dictionary<string, int> CountOccurrencesOfValue(List<string> values)
        {
            Dictionary<string, int> counts = new Dictionary<string, int>();
            foreach (string value in values)
            {
                if (value != null)
                    counts[value] = counts.ContainsKey(value) ? counts[value] + 1 : 1;
            }
            return counts;
        }

        #endregion
    }
}
