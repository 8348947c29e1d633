/*
 * Loads a binary document's compound file into a WordDocument, in a fixed order. Read fetches the
 * main, table and data streams, builds the piece table and the character and paragraph formatting
 * runs, and reads fonts, settings, styles, lists, bookmarks and revision authors before it reads
 * any story. Footnotes, endnotes and comments are indexed by the character position of their
 * reference. ReadParagraphItems can then swap each reference character for a note or comment item
 * while the main text is read. Bookmarks and comment ranges wait in m_bookmarks, keyed by
 * position, until the paragraph holding that position is built. ReadSections walks each section
 * and reads its headers, footers and body through ReadStory, which saves and restores the
 * open-field stack and the story kind so that a nested note story does not disturb the paragraph
 * around it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Syncfusion.CompoundFile.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.ReaderWriter.Biff_Records;

namespace Syncfusion.DocIO.ReaderWriter
{
    /// <summary>Reads a Word 97-2003 binary document (an OLE compound file) into the document model.</summary>
    internal partial class WordReader
    {
        private WordDocument m_doc;
        private byte[] m_main, m_table, m_data;
        private Fib m_fib;
        private PieceTable m_pieces;
        private string m_text;
        /// <summary>
        /// Character (m_chpx) and paragraph (m_papx) property runs, looked up by file offset rather
        /// than by character position.
        /// </summary>
        private FormattingRuns m_chpx, m_papx;
        private readonly List<string> m_fonts = new List<string>();
        /// <summary>
        /// Parsed character modifiers, keyed by array reference and not by contents, so a hit needs
        /// the very array object that m_chpx.Find returned before; cached lists are shared and must
        /// not be changed by callers.
        /// </summary>
        private readonly Dictionary<byte[], List<Sprm>> m_sprmCache = new Dictionary<byte[], List<Sprm>>();
        /// <summary>
        /// Items wait here by character position until a paragraph covering that position takes
        /// them; AddBookmarks removes each entry once it is placed, so no item is added twice.
        /// </summary>
        private readonly SortedDictionary<int, List<ParagraphItem>> m_bookmarks = new SortedDictionary<int, List<ParagraphItem>>();
        /// <summary>
        /// Each value holds the note's story start and end positions, its kind (1 footnote, 2
        /// endnote) and a flag that is nonzero for an auto-numbered reference.
        /// </summary>
        private readonly Dictionary<int, int[]> m_notes = new Dictionary<int, int[]>();
        private readonly Dictionary<int, WComment> m_comments = new Dictionary<int, WComment>();
        /// <summary>
        /// Fields whose begin character has been read but whose end has not; the innermost field is
        /// on top.
        /// </summary>
        private Stack<WField> m_fields = new Stack<WField>();
        /// <summary>
        /// Kind of the story being read, using the codes listed on ReadStory; note and comment
        /// references are only resolved while it is 0.
        /// </summary>
        private int m_storyKind;
        private List<string> m_authors;
        /// <summary>
        /// Last revision created; consecutive items with the same revision type and author are
        /// added to it instead of a new one.
        /// </summary>
        private Revision m_revision;

        /// <summary>Reads the compound file's streams into the document.</summary>
        internal void Read(byte[] data, WordDocument document)
        {
            m_doc = document;
            CompoundStorage file = new CompoundStorage(data);
            // The FIB read from this stream holds every offset used below, including which of the
            // two table streams to open.
            m_main = file.GetStream("WordDocument") ?? throw new InvalidOperationException("The compound file has no WordDocument stream.");
            m_fib = new Fib(m_main);
            m_table = file.GetStream(m_fib.WhichTableStream ? "1Table" : "0Table") ?? throw new InvalidOperationException("The document has no table stream.");
            // The data stream is optional; an empty array makes the bound checks that read from it
            // fail quietly instead of throwing.
            m_data = file.GetStream("Data") ?? new byte[0];
            m_pieces = new PieceTable(m_table, m_fib.Fc(Fib.Clx), m_fib.Lcb(Fib.Clx), m_main);
            m_text = m_pieces.Text;
            m_chpx = new FormattingRuns(m_table, m_fib.Fc(Fib.PlcfBteChpx), m_fib.Lcb(Fib.PlcfBteChpx), m_main, false);
            m_papx = new FormattingRuns(m_table, m_fib.Fc(Fib.PlcfBtePapx), m_fib.Lcb(Fib.PlcfBtePapx), m_main, true);
            ReadFonts();
            ReadSettings();
            ReadStyles();
            ReadLists();
            ReadBookmarks();
            // These names are the revision authors; AddItem picks one by the author index stored
            // with an inserted or deleted run.
            m_authors = ReadStrings(51);
            // Stories lie end to end in the text: main text, footnotes, headers, comments, then
            // endnotes. With CcpText 100, CcpFtn 20, CcpHdd 30 and CcpAtn 10, footnotes start at
            // 100, headers at 120, comments at 150 and endnotes at 160.
            int ftn = m_fib.CcpText, hdd = ftn + m_fib.CcpFtn, edn = hdd + m_fib.CcpHdd + m_fib.CcpAtn;
            ReadNotes(Fib.PlcffndRef, Fib.PlcffndTxt, ftn, 1);
            ReadNotes(Fib.PlcfendRef, Fib.PlcfendTxt, edn, 2);
            // Comment stories are read here, before the main text, so each comment is complete
            // when its reference character is met.
            ReadComments(hdd + m_fib.CcpHdd);
            ReadDrawings(hdd, edn + m_fib.CcpEdn);
            // Sections come last because reading their stories needs the notes, comments and
            // bookmarks gathered above.
            ReadSections(hdd);
            // The model always gets at least one section holding one paragraph, even for a
            // document without text.
            if (m_doc.Sections.Count == 0)
                m_doc.AddSection().AddParagraph();
        }

        #region Document tables

        /// <summary>A PLC of the table stream: its character positions and the offset of its data.</summary>
        private int[] ReadPlc(int index, int dataSize, out int dataOffset)
        {
            int fc = m_fib.Fc(index), lcb = m_fib.Lcb(index);
            // A PLC of n entries holds n+1 positions and n data items, so lcb = 4(n+1) +
            // dataSize·n. With lcb 28 and dataSize 8, n = 24/12 = 2 and three positions are read.
            // An out-of-range or too short PLC gives an empty array.
            int[] cps = new int[lcb >= 4 && fc >= 0 && fc + lcb <= m_table.Length ? (lcb - 4) / (4 + dataSize) + 1 : 0];
            for (int i = 0; i < cps.Length; i++)
                cps[i] = BitConverter.ToInt32(m_table, fc + i * 4);
            // The data items follow straight after the last position.
            dataOffset = fc + cps.Length * 4;
            return cps;
        }

        private void ReadFonts()
        {
            int fc = m_fib.Fc(Fib.SttbfFfn), lcb = m_fib.Lcb(Fib.SttbfFfn);
            if (lcb < 4)
                return;
            // The entry count is the first ushort; the entries begin 4 bytes in, each starting
            // with a size byte that counts the bytes after it.
            int count = BitConverter.ToUInt16(m_table, fc), pos = fc + 4;
            for (int i = 0; i < count && pos < fc + lcb; i++)
            {
                // The name starts 40 bytes into the entry and runs in UTF-16 up to a zero code
                // unit or the entry's end.
                int size = m_table[pos], name = pos + 40, end = name;
                while (end + 1 < pos + 1 + size && (m_table[end] != 0 || m_table[end + 1] != 0))
                    end += 2;
                m_fonts.Add(Encoding.Unicode.GetString(m_table, name, Math.Max(0, end - name)));
                // Moves past the size byte and the size bytes it announces.
                pos += size + 1;
            }
        }

        /// <summary>
        /// Null, not an empty string, for an unknown index or a nameless font, so callers can fall
        /// back to another name.
        /// </summary>
        private string GetFont(int index) => index >= 0 && index < m_fonts.Count && m_fonts[index].Length > 0 ? m_fonts[index] : null;

        /// <summary>Document properties kept by the model: facing pages and the default tab width.</summary>
        private void ReadSettings()
        {
            int fc = m_fib.Fc(Fib.Dop);
            if (m_fib.Lcb(Fib.Dop) < 12)
                return;
            // Bit 0 of the first byte sets facing pages, which later decides
            // DifferentOddAndEvenPages for every section.
            m_doc.Settings.EvenAndOddHeaders = (m_table[fc] & 1) != 0;
            // The default tab width is in twips at offset 10; 720 gives 36 points. Zero keeps the
            // model's default.
            int tab = BitConverter.ToUInt16(m_table, fc + 10);
            if (tab > 0)
                m_doc.Settings.DefaultTabWidth = tab / 20f;
        }

        /// <summary>The strings of an STTB of the table stream (extended strings are UTF-16); extras gets where each string's extra data lies.</summary>
        private List<string> ReadStrings(int index, List<int> extras = null)
        {
            List<string> names = new List<string>();
            int fc = m_fib.Fc(index), lcb = m_fib.Lcb(index);
            if (lcb < 6)
                return names;
            // A leading 0xFFFF marks UTF-16 strings, with 2-byte lengths; otherwise lengths are
            // single bytes and the text is ASCII.
            bool wide = BitConverter.ToUInt16(m_table, fc) == 0xFFFF;
            // After the count comes the size of the extra data that follows every string; it is
            // the same for all strings.
            int pos = fc + (wide ? 2 : 0), count = BitConverter.ToUInt16(m_table, pos), extra = BitConverter.ToUInt16(m_table, pos + 2);
            pos += 4;
            for (int i = 0; i < count && pos < fc + lcb; i++)
            {
                int chars = wide ? BitConverter.ToUInt16(m_table, pos) : m_table[pos];
                pos += wide ? 2 : 1;
                names.Add(wide ? Encoding.Unicode.GetString(m_table, pos, chars * 2) : Encoding.ASCII.GetString(m_table, pos, chars));
                pos += chars * (wide ? 2 : 1);
                // Records where this string's extra data starts, before skipping it; ReadComments
                // uses these offsets to find tags.
                extras?.Add(pos);
                pos += extra;
            }
            return names;
        }

        /// <summary>Bookmark starts and ends by character position, ready to be put into the paragraphs.</summary>
        private void ReadBookmarks()
        {
            List<string> names = ReadStrings(Fib.SttbfBkmk);
            // The first ushort of each 4-byte start entry indexes the end PLC; the final start
            // position is only the PLC's closing bound, hence i + 1 < starts.Length.
            int[] starts = ReadPlc(Fib.PlcfBkf, 4, out int data);
            int[] ends = ReadPlc(Fib.PlcfBkl, 0, out int unused);
            for (int i = 0; i + 1 < starts.Length && i < names.Count; i++)
            {
                int end = BitConverter.ToUInt16(m_table, data + i * 4);
                // A start whose end index lies outside the end PLC gets no items at all, so no
                // unmatched start is placed.
                if (end >= ends.Length)
                    continue;
                AddBookmarkItem(starts[i], new BookmarkStart(m_doc, names[i]));
                AddBookmarkItem(ends[end], new BookmarkEnd(m_doc, names[i]));
            }
        }

        private void AddBookmarkItem(int cp, ParagraphItem item)
        {
            // Several items may share a position; they keep the order in which they were added.
            if (!m_bookmarks.TryGetValue(cp, out List<ParagraphItem> items))
                m_bookmarks[cp] = items = new List<ParagraphItem>();
            items.Add(item);
        }

        /// <summary>Footnote or endnote references by their position in the main text: the note's story range and kind.</summary>
        private void ReadNotes(int refIndex, int textIndex, int storyStart, int kind)
        {
            // The 2-byte data of each reference is nonzero for an auto-numbered note; it becomes
            // the fourth value of the note entry.
            int[] refs = ReadPlc(refIndex, 2, out int data);
            int[] texts = ReadPlc(textIndex, 0, out int unused);
            for (int i = 0; i + 1 < refs.Length && i + 1 < texts.Length; i++)
                m_notes[refs[i]] = new int[] { storyStart + texts[i], storyStart + texts[i + 1], kind, BitConverter.ToInt16(m_table, data + i * 2) };
        }

        /// <summary>Comments by the position of their reference: author, initials, date and text; the commented range becomes comment marks.</summary>
        private void ReadComments(int storyStart)
        {
            // Reference entries are 30 bytes long; their text positions come from the PLC read on
            // the next line.
            int[] refs = ReadPlc(4, 30, out int data);
            int[] texts = ReadPlc(5, 0, out int unused);
            List<string> owners = new List<string>();
            // Owner names are length-prefixed UTF-16 strings; each step moves by the prefix plus
            // twice the length of the name just added, and a length past the block's end is
            // clipped to fit.
            for (int pos = m_fib.Fc(36), end = pos + m_fib.Lcb(36); pos + 2 <= end; pos += 2 + owners[owners.Count - 1].Length * 2)
                owners.Add(Encoding.Unicode.GetString(m_table, pos + 2, Math.Min(BitConverter.ToUInt16(m_table, pos) * 2, end - pos - 2)));
            List<int> tags = new List<int>();
            // Only the extra-data offsets are kept; each holds at offset 2 a 4-byte tag that links
            // a comment to its range.
            ReadStrings(37, tags);
            int[] starts = ReadPlc(42, 4, out int bkf);
            int[] ends = ReadPlc(43, 0, out unused);
            // Date entries are 18 bytes each with the date in the first 4 bytes; comments past
            // extraCount keep the model's default date.
            int extra = m_fib.Fc(112), extraCount = m_fib.Lcb(112) / 18;
            for (int i = 0; i + 1 < refs.Length && i + 1 < texts.Length; i++)
            {
                // In each entry, the ushort at 0 counts the initials' characters, the initials
                // start at 2, the owner index is at 20 and the range tag at 26.
                int atrd = data + i * 30, owner = BitConverter.ToUInt16(m_table, atrd + 20), tag = BitConverter.ToInt32(m_table, atrd + 26);
                WComment comment = new WComment(m_doc);
                // At most 9 characters of initials are read, whatever the stored count.
                comment.Format.UserInitials = Encoding.Unicode.GetString(m_table, atrd + 2, Math.Min(9, (int)BitConverter.ToUInt16(m_table, atrd)) * 2);
                comment.Format.User = owner < owners.Count ? owners[owner] : string.Empty;
                // The comment's index serves as the tag that pairs its range marks with it.
                comment.Format.TagBkmk = i.ToString();
                if (i < extraCount)
                    comment.Format.DateTime = GetDate(BitConverter.ToInt32(m_table, extra + i * 18));
                ReadStory(storyStart + texts[i], storyStart + texts[i + 1], comment.TextBody, 5);
                m_comments[refs[i]] = comment;
                // Tag -1 means no commented range. Otherwise the tag's place among the extra-data
                // entries is the range index, and the ushort in that range's start entry indexes
                // the end positions; a tag found at place 2 reads starts[2] and the ushort at bkf
                // + 8.
                int range = tag == -1 ? -1 : tags.FindIndex(at => BitConverter.ToInt32(m_table, at + 2) == tag), last = range >= 0 && range + 1 < starts.Length ? BitConverter.ToUInt16(m_table, bkf + range * 4) : -1;
                if (last < 0 || last >= ends.Length)
                    continue;
                comment.CommentRangeStart = new WCommentMark(m_doc, comment.Format.TagBkmk) { Comment = comment };
                comment.CommentRangeEnd = new WCommentMark(m_doc, comment.Format.TagBkmk, CommentMarkType.CommentEnd) { Comment = comment };
                // The marks wait in m_bookmarks and are put into paragraphs as the main text is
                // read.
                AddBookmarkItem(starts[range], comment.CommentRangeStart);
                AddBookmarkItem(ends[last], comment.CommentRangeEnd);
            }
        }

        /// <summary>A DTTM date; MinValue when it is empty or invalid.</summary>
        private static DateTime GetDate(int date)
        {
            // DTTM fields: minutes in bits 0-5, hours 6-10, day 11-15, month 16-19 and years since
            // 1900 in 20-28; the weekday bits are ignored. A field out of range, such as month 0,
            // throws and gives MinValue.
            try { return date == 0 ? DateTime.MinValue : new DateTime(1900 + ((date >> 20) & 0x1FF), (date >> 16) & 0xF, (date >> 11) & 0x1F, (date >> 6) & 0x1F, date & 0x3F, 0); }
            catch (ArgumentException) { return DateTime.MinValue; }
        }

        #endregion

        #region Sections and stories

        private void ReadSections(int headerStart)
        {
            // Section entries are 12 bytes; offset 2 holds the main-stream offset of the section's
            // properties, or -1 when there are none.
            int[] cps = ReadPlc(Fib.PlcfSed, 12, out int data);
            int[] headers = ReadPlc(Fib.PlcfHdd, 0, out int unused);
            bool hasTable = cps.Length >= 2;
            // Without a section table the whole main text becomes one section with default
            // properties.
            if (!hasTable)
                cps = new int[] { 0, m_fib.CcpText };
            for (int s = 0; s + 1 < cps.Length; s++)
            {
                WSection section = m_doc.AddSection();
                int sepx = hasTable ? BitConverter.ToInt32(m_table, data + s * 12 + 2) : -1;
                // The properties are a 2-byte length followed by that many bytes of modifiers.
                List<Sprm> sprms = sepx >= 0 && sepx + 2 <= m_main.Length ? Sprm.Parse(m_main, sepx + 2, BitConverter.ToInt16(m_main, sepx)) : new List<Sprm>();
                ApplySectionProperties(section, sprms);
                for (int k = 0; k < 6; k++)
                {
                    // The first six header stories are skipped; each section then owns six, in the
                    // order of s_headerTypes. Section 1 with k = 2 reads story 14, from
                    // headers[14] to headers[15].
                    int story = 6 + s * 6 + k;
                    // An empty or missing story is skipped, so that header or footer keeps
                    // LinkToPrevious.
                    if (story + 1 >= headers.Length || headers[story + 1] <= headers[story])
                        continue;
                    HeaderFooter headerFooter = section.HeadersFooters[s_headerTypes[k]];
                    headerFooter.LinkToPrevious = false;
                    ReadStory(headerStart + headers[story], headerStart + headers[story + 1], headerFooter, 3);
                }
                // The end is clipped to the main text so that a last section position past it
                // cannot run into the footnote story.
                ReadStory(cps[s], Math.Min(cps[s + 1], m_fib.CcpText), section.Body, 0);
            }
        }

        /// <summary>
        /// Indexed by k in ReadSections, this order matches how each section's six header stories
        /// are stored.
        /// </summary>
        private static readonly HeaderFooterType[] s_headerTypes = { HeaderFooterType.EvenHeader, HeaderFooterType.OddHeader,
            HeaderFooterType.EvenFooter, HeaderFooterType.OddFooter, HeaderFooterType.FirstPageHeader, HeaderFooterType.FirstPageFooter };

        /// <summary>Reads the paragraphs and tables of a range of text into a body (kind 0 main text, 1 footnote, 2 endnote, 3 header, 4 text box, 5 comment).
        /// A story other than the main text ends with an extra paragraph mark, which is dropped.</summary>
        private void ReadStory(int start, int end, WTextBody body, int kind)
        {
            // A note or comment story is read while the paragraph holding its reference is open;
            // fresh state keeps that story's field marks off the outer fields.
            Stack<WField> fields = m_fields;
            int storyKind = m_storyKind;
            m_fields = new Stack<WField>();
            m_storyKind = kind;
            List<TableState> tables = new List<TableState>();
            int cp = start;
            // The extra mark is dropped only when the range ends with two paragraph marks.
            if (kind != 0 && end - start > 1 && m_text[end - 1] == '\r' && m_text[end - 2] == '\r')
                end--;
            WParagraph last = null;
            while (cp < end)
            {
                int mark = cp;
                // The search stops at end - 1, so the last character is taken as the paragraph's
                // end even when it is not a mark.
                while (mark < end - 1 && !IsParagraphMark(mark, end))
                    mark++;
                // Paragraph properties are stored with the paragraph's final mark, so they are
                // looked up there.
                List<Sprm> sprms = GetParagraphSprms(mark, out int istd);
                int depth = 0;
                bool rowEnd = false, cellEnd = m_text[mark] == '\a', innerCell = false;
                foreach (Sprm sprm in sprms)
                {
                    switch (sprm.Code)
                    {
                        // This flag sets depth 1 only if no explicit depth was set earlier in the
                        // list; the next modifier sets the depth outright.
                        case 0x2416: if (sprm.Byte != 0 && depth == 0) depth = 1; break;
                        case 0x6649: depth = sprm.Int; break;
                        case 0x2417: rowEnd = sprm.Byte != 0; break;
                        case 0x244C: if (sprm.Byte != 0) rowEnd = innerCell = true; break;
                        case 0x244B: innerCell = sprm.Byte != 0; break;
                    }
                }
                // In a nested table the cell and row ends come from the inner flags. At depth 1 a
                // row end counts only on a cell-mark character. Outside tables neither applies.
                if (depth > 1)
                {
                    cellEnd = innerCell;
                    rowEnd = rowEnd && innerCell;
                }
                else if (depth == 1)
                    rowEnd = rowEnd && cellEnd;
                else
                    cellEnd = rowEnd = false;
                // The depth is clamped to 0-64 before GetTableOwner picks the body that receives
                // this paragraph.
                WTextBody owner = GetTableOwner(tables, body, Math.Max(0, Math.Min(depth, 64)), !rowEnd);
                // A row-end mark creates no paragraph; its modifiers carry the row's properties
                // for EndRow.
                if (rowEnd)
                {
                    EndRow(tables[tables.Count - 1], sprms);
                    cp = mark + 1;
                    continue;
                }
                WParagraph paragraph = new WParagraph(m_doc);
                owner.ChildEntities.Add(paragraph);
                ApplyParagraphProperties(paragraph, istd, sprms);
                ReadParagraphItems(paragraph, cp, mark);
                // A section mark ending the range closes the paragraph and flags it as the
                // section's end.
                if (m_text[mark] == '\f')
                    paragraph.SectionEndMark = true;
                // The paragraph mark's own format comes from the character properties of the mark
                // character.
                ApplyCharacterProperties(paragraph.BreakCharacterFormat, mark);
                // Clearing the innermost table's current cell makes the next paragraph start a new
                // cell.
                if (cellEnd && tables.Count > 0)
                    tables[tables.Count - 1].Cell = null;
                last = paragraph;
                cp = mark + 1;
            }
            CloseTables(tables, 0);
            // Items at the story's end position or one past it would otherwise be lost, so the
            // last paragraph takes them.
            if (last != null)
                AddBookmarks(last, end, end + 1);
            // Restores the enclosing story's field stack and kind after a nested read.
            m_fields = fields;
            m_storyKind = storyKind;
        }

        /// <summary>True for a paragraph end: a paragraph mark, a cell mark or the section mark ending the section.</summary>
        private bool IsParagraphMark(int cp, int end)
        {
            char c = m_text[cp];
            // A section mark ends a paragraph only as the last character of the range; elsewhere
            // it becomes a page break item.
            return c == '\r' || c == '\a' || (c == '\f' && cp == end - 1);
        }

        /// <summary>The style index and property modifiers of the paragraph whose mark is at a position.</summary>
        private List<Sprm> GetParagraphSprms(int mark, out int istd)
        {
            // The file offset, not the character position, selects the paragraph property run.
            int fc = m_pieces.CpToFc(mark, out int size);
            byte[] papx = m_papx.Find(fc, out int end);
            // The first 2 bytes are the style index; the modifiers follow.
            istd = papx.Length >= 2 ? BitConverter.ToUInt16(papx, 0) : 0;
            List<Sprm> sprms = Sprm.Parse(papx, 2, papx.Length - 2);
            // The loop reads Count on each pass, so modifiers appended from the data stream are
            // scanned as well.
            for (int i = 0; i < sprms.Count; i++)
            {
                if (sprms[i].Code != 0x6646)
                    continue;
                int at = sprms[i].Int;
                // This modifier points to a length-prefixed modifier list in the data stream; a
                // pointer outside the stream is ignored.
                if (at >= 0 && at + 2 <= m_data.Length)
                    sprms.AddRange(Sprm.Parse(m_data, at + 2, BitConverter.ToUInt16(m_data, at)));
            }
            // The piece's own modifiers come last, so they override earlier ones when the list is
            // applied in order.
            byte[] grpprl = m_pieces.GetPieceProperties(m_pieces.FindPiece(mark));
            if (grpprl != null)
                sprms.AddRange(Sprm.Parse(grpprl, 0, grpprl.Length));
            return sprms;
        }

        /// <summary>The character property modifiers at a position, and the end of the run that has them.</summary>
        private List<Sprm> GetCharacterSprms(int cp, out int runEnd)
        {
            int fc = m_pieces.CpToFc(cp, out int size);
            byte[] chpx = m_chpx.Find(fc, out int fcEnd);
            int piece = m_pieces.FindPiece(cp);
            // The run covers (fcEnd - fc) / size characters, at least one, cut at the piece's end;
            // with fc 1000, fcEnd 1010 and size 2 it ends 5 characters on. The long arithmetic
            // keeps the sum from overflowing.
            runEnd = (int)Math.Min((long)m_pieces.PieceEnd(piece), cp + Math.Max(1L, ((long)fcEnd - fc) / size));
            byte[] grpprl = m_pieces.GetPieceProperties(piece);
            // Only lists without piece modifiers are cached; mixing in piece modifiers builds a
            // new list on every call.
            if (grpprl == null)
            {
                if (!m_sprmCache.TryGetValue(chpx, out List<Sprm> cached))
                    m_sprmCache[chpx] = cached = Sprm.Parse(chpx, 0, chpx.Length);
                return cached;
            }
            List<Sprm> sprms = Sprm.Parse(chpx, 0, chpx.Length);
            sprms.AddRange(Sprm.Parse(grpprl, 0, grpprl.Length));
            return sprms;
        }

        #endregion

        #region Paragraph items

        private void ReadParagraphItems(WParagraph paragraph, int start, int mark)
        {
            StringBuilder text = new StringBuilder();
            List<Sprm> format = null;
            int cp = start;
            while (cp < mark)
            {
                List<Sprm> sprms = GetCharacterSprms(cp, out int runEnd);
                runEnd = Math.Min(runEnd, mark);
                for (; cp < runEnd; cp++)
                {
                    char c = m_text[cp];
                    // Text gathered so far is flushed first, so a bookmark sits between text
                    // ranges at its exact position.
                    if (m_bookmarks.ContainsKey(cp))
                    {
                        Flush(paragraph, text, format);
                        AddBookmarks(paragraph, cp, cp + 1);
                    }
                    // Printable characters and 0x1E and 0x1F stay text, except a '(' carrying the
                    // symbol modifier, private-use characters from F020 to F0FF, and note
                    // references in the main text, which become items.
                    if ((c >= ' ' || c == '\u001E' || c == '\u001F') && (c != '(' || !sprms.Exists(x => x.Code == 0x6A09)) && (c < '\uF020' || c > '\uF0FF')
                        && (m_storyKind != 0 || !m_notes.ContainsKey(cp)))
                    {
                        // Runs are compared by list reference: a cached list keeps adjacent runs
                        // with the same properties in one text range, and any new list starts
                        // another.
                        if (format != sprms)
                            Flush(paragraph, text, format);
                        format = sprms;
                        text.Append(c);
                        continue;
                    }
                    Flush(paragraph, text, format);
                    format = sprms;
                    ParagraphItem item = CreateSpecialItem(c, cp, sprms);
                    // A control character that shows nothing adds no item but has already ended
                    // the text range before it.
                    if (item == null)
                        continue;
                    AddItem(paragraph, item, sprms);
                    // A symbol read without a font takes the ASCII font from the character format
                    // that AddItem just applied.
                    if (item is WSymbol && (item as WSymbol).FontName == null)
                        (item as WSymbol).FontName = (item as WSymbol).CharacterFormat.FontNameAscii;
                }
            }
            Flush(paragraph, text, format);
            // Items at the mark's position are added after the paragraph's text.
            AddBookmarks(paragraph, mark, mark + 1);
        }

        private void AddBookmarks(WParagraph paragraph, int from, int to)
        {
            for (int cp = from; cp < to; cp++)
                if (m_bookmarks.TryGetValue(cp, out List<ParagraphItem> items))
                {
                    foreach (ParagraphItem item in items)
                        paragraph.Items.Add(item);
                    // Removing the entry ensures each item is placed only once.
                    m_bookmarks.Remove(cp);
                }
        }

        private void Flush(WParagraph paragraph, StringBuilder text, List<Sprm> sprms)
        {
            if (text.Length == 0)
                return;
            WTextRange range = new WTextRange(m_doc);
            range.Text = text.ToString();
            AddItem(paragraph, range, sprms);
            // The builder is emptied so it can collect the next run.
            text.Length = 0;
        }

        /// <summary>Author and date of an insertion, then of a deletion.</summary>
        private static readonly ushort[] s_revisionMarks = { 0x4804, 0x4863, 0x6805, 0x6864 };

        /// <summary>Adds an item with its character format; an inserted or deleted run also gets its revision.</summary>
        private void AddItem(WParagraph paragraph, ParagraphItem item, List<Sprm> sprms)
        {
            paragraph.Items.Add(item);
            ApplyCharacterSprms(item.ParaItemCharFormat, sprms);
            RevisionType type = RevisionType.None;
            int[] marks = new int[4];
            foreach (Sprm sprm in sprms)
            {
                // Deletion wins over insertion, whatever their order in the list.
                if (sprm.Code == 0x0800 && sprm.Byte != 0)
                    type = RevisionType.Deletions;
                else if (sprm.Code == 0x0801 && sprm.Byte != 0 && type == RevisionType.None)
                    type = RevisionType.Insertions;
                int index = Array.IndexOf(s_revisionMarks, sprm.Code);
                if (index >= 0)
                    marks[index] = sprm.Int;
            }
            if (type == RevisionType.None)
                return;
            // Index 1 selects the deletion author and date, index 0 the insertion ones; the author
            // is read as a signed short, so a negative index gives an empty name.
            int deleted = type == RevisionType.Deletions ? 1 : 0, author = (short)marks[deleted], date = marks[2 + deleted];
            string name = author >= 0 && author < m_authors.Count ? m_authors[author] : string.Empty;
            // The date is not compared, so consecutive runs by the same author with the same
            // revision type share one revision.
            if (m_revision == null || m_revision.RevisionType != type || m_revision.Author != name)
            {
                m_revision = m_doc.CreateNewChildRevision(type, name, GetDate(date), null);
            }
            // The item, its format and the revision all record the link, each from its own side.
            item.RevisionsInternal.Add(m_revision);
            item.ParaItemCharFormat.Revisions.Add(m_revision);
            m_revision.Range.Add(item);
        }

        /// <summary>The item for a control or symbol character; null when it shows nothing.</summary>
        private ParagraphItem CreateSpecialItem(char c, int cp, List<Sprm> sprms)
        {
            bool special = false, data = false;
            int picture = -1;
            Sprm symbol = default(Sprm);
            foreach (Sprm sprm in sprms)
            {
                switch (sprm.Code)
                {
                    case 0x0855: special = sprm.Byte != 0; break;
                    case 0x6A03: picture = sprm.Int; break;
                    case 0x0806: data = sprm.Byte != 0; break;
                    case 0x6A09: symbol = sprm; break;
                }
            }
            // Notes are checked first, by position and only in the main text, before the character
            // itself is looked at.
            if (m_storyKind == 0 && m_notes.TryGetValue(cp, out int[] note))
            {
                WFootnote footnote = new WFootnote(m_doc);
                footnote.FootnoteType = note[2] == 1 ? FootnoteType.Footnote : FootnoteType.Endnote;
                footnote.IsAutoNumbered = note[3] != 0;
                // A note that is not auto-numbered keeps its reference character as a custom
                // marker.
                if (!footnote.IsAutoNumbered)
                    footnote.CustomMarker = c.ToString();
                // The note's text is read now, as a nested story of kind 1 or 2.
                ReadStory(note[0], note[1], footnote.TextBody, note[2]);
                return footnote;
            }
            // The comment is added to the document only when its reference is reached in the main
            // text.
            if (c == '\u0005' && m_storyKind == 0 && m_comments.TryGetValue(cp, out WComment comment))
            {
                m_doc.Comments.Add(comment);
                return comment;
            }
            switch (c)
            {
                case '\t':
                    WTextRange tab = new WTextRange(m_doc);
                    tab.Text = "\t";
                    return tab;
                case '\v': return new Break(m_doc, BreakType.LineBreak);
                case '\f': return new Break(m_doc, BreakType.PageBreak);
                case '\u000E': return new Break(m_doc, BreakType.ColumnBreak);
                case '\u0013':
                    WField field = new WField(m_doc);
                    m_fields.Push(field);
                    return field;
                case '\u0014':
                    // A separator or end with no open field adds nothing.
                    if (m_fields.Count == 0)
                        return null;
                    WFieldMark separator = new WFieldMark(m_doc, FieldMarkType.FieldSeparator);
                    m_fields.Peek().FieldSeparator = separator;
                    return separator;
                case '\u0015':
                    if (m_fields.Count == 0)
                        return null;
                    WFieldMark end = new WFieldMark(m_doc, FieldMarkType.FieldEnd);
                    m_fields.Pop().FieldEnd = end;
                    return end;
                case '(':
                    WSymbol sym = new WSymbol(m_doc);
                    // With the symbol modifier, the font index is at byte 0 and the character code
                    // at byte 2; without it, the character itself is the code and the font is left
                    // null.
                    int code = symbol.Length >= 4 ? (ushort)symbol.ShortAt(2) : c;
                    sym.FontName = symbol.Length >= 4 ? GetFont(symbol.ShortAt(0)) ?? "Symbol" : null;
                    // Codes in the private-use range are shifted down by 0xF000, so F0A7 becomes
                    // 0xA7.
                    sym.CharacterCode = code >= 0xF000 ? code - 0xF000 : code;
                    return sym;
                case '\b':
                    return ReadShape(cp);
                case '\u0001':
                    // A picture is read only when the special flag is set, a picture offset is
                    // given and the data flag is off.
                    return special && picture >= 0 && !data ? ReadPicture(picture) : null;
                case '\u0002':
                    // The automatic note number is kept as text only inside footnote and endnote
                    // stories.
                    if (m_storyKind == 1 || m_storyKind == 2)
                    {
                        WTextRange marker = new WTextRange(m_doc);
                        marker.Text = "\u0002";
                        return marker;
                    }
                    return null;
                default:
                    if (c < '\uF020' || c > '\uF0FF')
                        return null;
                    // Only private-use characters reach the symbol branch; the rest show nothing.
                    goto case '(';
            }
        }

        #endregion
    }
}
