using System;
using System.Collections.Generic;
using System.IO;
using Syncfusion.DocIO.DLS.Convertors;
using Syncfusion.OfficeChart;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>A Word document: sections, styles, lists, settings; filled by a reader.</summary>
    internal class WordDocument
    {
        /// <summary>Elements met while reading (bit numbers of the trigger flags).</summary>
        internal enum Elements
        {
            AltChunk = 2,
            Bookmark = 4,
            BookmarkStart = 5,
            Comment = 6,
            EmbComment = 8,
            EditableRangeStart = 21,
            EditableRangeEnd = 22,
            Table = 23
        }

        internal int m_supportedElementFlag_1;
        internal int m_supportedElementFlag_2;
        internal int m_notSupportedElementFlag;
        internal WordDocument m_AltChunkOwner;
        internal string m_metaXmlItem;
        internal List<MetaProperty> m_contentTypeProperties;
        private Dictionary<WParagraph, string> m_listValues;
        private Dictionary<WField, TableOfContent> m_toc;

        internal WordDocument()
        {
            Styles = new StyleCollection();
            Sections = new WSectionCollection(this);
            DefCharFormat = new WCharacterFormat(this);
            DefParaFormat = new WParagraphFormat(this);
            Comments = new CommentsCollection(this);
            DOP = new DOPDescriptor(Settings);
        }

        /// <summary>The fallback-font helper that the converter hands in.</summary>
        internal static IRendererBaseHelper RenderBaseHelper { get; set; }

        internal WSectionCollection Sections { get; }
        internal WSection LastSection => Sections.Count > 0 ? Sections[Sections.Count - 1] : null;
        /// <summary>The last body item of the last section when it is a paragraph.</summary>
        internal WParagraph LastParagraph => LastSection?.Body.ChildEntities.LastItem as WParagraph;
        internal StyleCollection Styles { get; }
        internal ListStyleCollection ListStyles { get; } = new ListStyleCollection();
        internal ListOverrideStyleCollection ListOverrides { get; } = new ListOverrideStyleCollection();
        /// <summary>Document default run and paragraph formats (docDefaults).</summary>
        internal WCharacterFormat DefCharFormat { get; }
        internal WParagraphFormat DefParaFormat { get; }
        internal Settings Settings { get; } = new Settings();
        internal FontSettings FontSettings { get; } = new FontSettings();
        internal RevisionOptions RevisionOptions { get; } = new RevisionOptions();
        internal List<Revision> Revisions { get; } = new List<Revision>();
        internal CommentsCollection Comments { get; }
        internal List<WCommentExtended> CommentsEx { get; } = new List<WCommentExtended>();
        internal Background Background { get; } = new Background();
        internal Theme Themes { get; } = new Theme();
        internal BuiltinDocumentProperties BuiltinDocumentProperties { get; } = new BuiltinDocumentProperties();
        internal DOPDescriptor DOP { get; }
        internal DocVariables Variables { get; } = new DocVariables();
        /// <summary>Font name substitutions (missing font name to the font used instead).</summary>
        internal Dictionary<string, string> FontSubstitutionTable { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>The tables of contents (TOC fields of the main text) by their field.</summary>
        internal Dictionary<WField, TableOfContent> TOC
        {
            get
            {
                if (m_toc == null)
                {
                    m_toc = new Dictionary<WField, TableOfContent>();
                    foreach (WSection s in Sections)
                        foreach (WParagraph p in s.Body.GetAllParagraphs())
                            foreach (Entity e in p.Items)
                                if (e is WField f && f.FieldType == FieldType.FieldTOC) m_toc[f] = new TableOfContent(f);
                }
                return m_toc;
            }
        }
        internal IOfficeChartToImageConverter ChartToImageConverter { get; set; }
        internal Package DocxPackage { get; set; }
        /// <summary>Macro project parts, kept as read.</summary>
        internal Stream VbaProject { get; set; }
        internal Stream VbaProjectSignature { get; set; }
        internal Stream VbaProjectSignatureAgile { get; set; }
        internal Stream VbaData { get; set; }
        internal PartContainer CustomUIPartContainer { get; set; }
        internal PartContainer UserCustomizationPartContainer { get; set; }
        internal PartContainer CustomXMLContainer { get; set; }
        internal FormatType ActualFormatType { get; set; } = FormatType.Docx;
        internal bool HasStyleSheets { get; set; }
        internal bool DocHasThemes { get; set; }
        internal bool HasCoverPage { get; set; }
        internal bool IsCloning { get; set; }
        /// <summary>Page borders enclose the header / the footer.</summary>
        internal bool BordersSurroundHeader { get; set; } = true;
        internal bool BordersSurroundFooter { get; set; } = true;
        /// <summary>Number of markup balloons the layout placed.</summary>
        internal int TrackChangesBalloonCount { get; set; }
        /// <summary>The document's watermark (the first section header's).</summary>
        internal Watermark Watermark { get; set; }

        internal WSection AddSection()
        {
            WSection section = new WSection(this);
            Sections.Add(section);
            return section;
        }

        /// <summary>Reads a document file; the reader is chosen by the file content.</summary>
        internal void Open(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            if (data.Length >= 8 && data[0] == 0xD0 && data[1] == 0xCF && data[2] == 0x11 && data[3] == 0xE0 && data[4] == 0xA1 && data[5] == 0xB1 && data[6] == 0x1A && data[7] == 0xE1)
            {
                Sections.Clear();
                new ReaderWriter.WordReader().Read(data, this);
                ActualFormatType = FormatType.Doc;
                ResetCaches();
                return;
            }
            int start = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
            if (data.Length >= start + 5 && System.Text.Encoding.ASCII.GetString(data, start, 5) == "{\\rtf")
            {
                new RtfStructure.RtfParser().Read(data, start, this);
                return;
            }
            Sections.Clear();
            using (MemoryStream stream = new MemoryStream(data))
                new DocxParser().Read(stream, this);
            ActualFormatType = FormatType.Docx;
            ResetCaches();
        }

        internal void Close()
        {
            Sections.Clear();
            DocxPackage = null;
            ResetCaches();
            FontSettings.Close();
        }

        /// <summary>True when the sections do not all have the same page size and margins.</summary>
        internal bool HasDifferentPageSetup()
        {
            for (int i = 1; i < Sections.Count; i++)
            {
                WPageSetup a = Sections[0].PageSetup, b = Sections[i].PageSetup;
                if (a.PageSize != b.PageSize || a.Margins.Left != b.Margins.Left || a.Margins.Right != b.Margins.Right
                    || a.Margins.Top != b.Margins.Top || a.Margins.Bottom != b.Margins.Bottom) return true;
            }
            return false;
        }

        /// <summary>Records that an element kind was met (sets a bit of the flag).</summary>
        internal void SetTriggerElement(ref int flag, int bit) => flag |= 1 << (bit & 31);

        #region Revisions
        internal Revision CreateNewChildRevision(RevisionType type, string author, DateTime date, string name)
        {
            Revision revision = new Revision(this) { RevisionType = type, Author = author, Date = date, Name = name };
            Revisions.Add(revision);
            return revision;
        }

        /// <summary>Makes the paragraph mark share the revision of the last item when both are the
        /// same kind of change by the same author.</summary>
        internal void UpdateLastItemRevision(IWParagraph paragraph, ParagraphItemCollection items)
        {
            WParagraph p = paragraph as WParagraph;
            Entity last = items.LastItem;
            if (p == null || last == null || last.m_revisions == null) return;
            List<Revision> mark = p.BreakCharacterFormat.Revisions;
            for (int i = 0; i < mark.Count; i++)
                foreach (Revision r in last.m_revisions)
                    if (r != mark[i] && r.RevisionType == mark[i].RevisionType && r.Author == mark[i].Author)
                    {
                        Revisions.Remove(mark[i]);
                        mark[i] = r;
                        if (!r.Range.Contains(p)) r.Range.Add(p);
                        break;
                    }
        }

        /// <summary>Merges the row's revisions with those of the previous row when they are the same change.</summary>
        internal void UpdateTableFormatRevision(WTableRow row)
        {
            WTableRow prev = row.PreviousSibling as WTableRow;
            if (prev == null) return;
            List<Revision> cur = row.RowFormat.Revisions, before = prev.RowFormat.Revisions;
            for (int i = 0; i < cur.Count; i++)
                foreach (Revision r in before)
                    if (r != cur[i] && r.RevisionType == cur[i].RevisionType && r.Author == cur[i].Author)
                    {
                        Revisions.Remove(cur[i]);
                        cur[i] = r;
                        break;
                    }
        }

        /// <summary>Drops the revisions whose items all lie in the text body.</summary>
        internal void RemoveRevisionFromCollection(WTextBody body)
        {
            Revisions.RemoveAll(r => r.Range.Count > 0 && r.Range.TrueForAll(o => o is Entity e && IsInside(e, body)));
        }

        private static bool IsInside(Entity e, Entity body)
        {
            for (; e != null; e = e.Owner)
                if (e == body) return true;
            return false;
        }

        /// <summary>True when no renderable item (anything but bookmarks and editable-range marks)
        /// is found at or before the item in its collection.</summary>
        internal bool HasRenderableItemBefore(ParagraphItem item)
        {
            for (Entity e = item; e != null; e = e.PreviousSibling as Entity)
                if (!(e is BookmarkStart || e is BookmarkEnd || e is EditableRangeStart || e is EditableRangeEnd)) return false;
            return true;
        }
        #endregion

        #region Lists
        /// <summary>The number or bullet text of a list paragraph, counted in document order.</summary>
        internal string GetListText(WParagraph paragraph)
        {
            if (m_listValues == null)
            {
                m_listValues = new Dictionary<WParagraph, string>();
                ListCounter counter = new ListCounter();
                foreach (WSection s in Sections) counter.Count(s.Body, m_listValues);
            }
            if (!m_listValues.TryGetValue(paragraph, out string text))
            {
                WTextBody body = paragraph.OwnerTextBody;
                while (body is WTableCell || body?.Owner is BlockContentControl) body = body.GetOwnerTextBody(body);
                if (body != null) new ListCounter().Count(body, m_listValues);
                if (!m_listValues.TryGetValue(paragraph, out text)) text = string.Empty;
            }
            return text;
        }

        /// <summary>Forgets computed list numbers and tables of contents (after the document changed).</summary>
        internal void ResetCaches()
        {
            m_listValues = null;
            m_toc = null;
        }
        #endregion
    }
}
