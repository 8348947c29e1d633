/*
 * Reads RTF bytes into a WordDocument by pulling tokens from RtfLexer and walking the group tree
 * recursively. Each group works on a cloned State, so formatting set inside it ends with the
 * group. Destination words route a group to dedicated readers (tables, fields, notes, headers,
 * shapes, comments) or skip it. Text bytes are buffered and decoded with the code page in effect
 * only when a control word, group boundary or item forces a flush, then added as text ranges to
 * the open paragraph of the current Story. Stories nest for headers, notes and nested table cells,
 * and rows take their formats from the current row definition when they end.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Syncfusion.DocIO.DLS.RtfStructure
{
    /// <summary>Reads an RTF document into the document model: groups, destinations, text and the body's structure.</summary>
    internal partial class RtfParser
    {
        /// <summary>
        /// Destinations whose content is not imported; Destination skips their whole group, as it
        /// does any unhandled \* group.
        /// </summary>
        private static readonly HashSet<string> s_skip = new HashSet<string>(("info pntext listtext nonshppict xe tc tcn ftnsep ftnsepc aftnsep aftnsepc objdata "
            + "objclass fldtype template filetbl falt panose pgdsctbl userprops docvar txe rxe pnseclvl comment nonesttables").Split(' '));
        /// <summary>
        /// Control words that stand for one Unicode character and are added straight to the text
        /// buffer.
        /// </summary>
        private static readonly Dictionary<string, char> s_chars = new Dictionary<string, char>
        {
            { "emdash", '\u2014' }, { "endash", '\u2013' }, { "bullet", '\u2022' }, { "lquote", '\u2018' }, { "rquote", '\u2019' },
            { "ldblquote", '\u201C' }, { "rdblquote", '\u201D' }, { "~", '\u00A0' }, { "emspace", '\u2003' }, { "enspace", '\u2002' },
            { "qmspace", '\u2005' }, { "zwj", '\u200D' }, { "zwnj", '\u200C' }, { "ltrmark", '\u200E' }, { "rtlmark", '\u200F' }
        };

        /// <summary>The formatting in effect in a group; a group starts with a copy of its parent's.</summary>
        private class State
        {
            internal WCharacterFormat Char;
            internal WParagraphFormat Para;
            internal string Style;
            internal int List, Level, Uc = 1, Font = -1, CodePage, Ach, LineSpacing, Rev, Author, Nest;
            internal bool InTable, Rtl, LineMultiple;

            internal State Clone()
            {
                // MemberwiseClone shares the format objects, so they are cloned too; otherwise a
                // change inside a group would leak into the parent after the group ends.
                State s = (State)MemberwiseClone();
                s.Char = (WCharacterFormat)Char.CloneFor(null);
                s.Para = (WParagraphFormat)Para.CloneFor(null);
                return s;
            }
        }

        /// <summary>A text body being filled (main text, header, footnote, a cell holding a nested table) with its open paragraph and table.</summary>
        private class Story
        {
            /// <summary>
            /// Outer is the enclosing story and Depth the table nesting level this story fills, 0
            /// for a main text, header or note body.
            /// </summary>
            internal Story Outer;
            internal int Depth;
            internal WTextBody Body;
            internal WParagraph Para;
            internal WTable Table;
            internal WTableRow Row;
            internal WTableCell Cell;
        }

        /// <summary>A row definition (\trowd): row format, cell formats with their right edges (\cellx, twips).</summary>
        private class RowDef
        {
            internal readonly RowFormat Format;
            /// <summary>
            /// Each entry pairs a cell's right edge in twips with its format, in \cellx order.
            /// </summary>
            internal readonly List<KeyValuePair<int, CellFormat>> Cells = new List<KeyValuePair<int, CellFormat>>();
            internal CellFormat Cell;
            /// <summary>
            /// Left edge of the row in twips; EndRow measures the first cell's width from here.
            /// </summary>
            internal int Left;

            internal RowDef(WordDocument doc)
            {
                Format = new RowFormat(doc, null);
                Cell = new CellFormat(doc, null);
            }
        }

        private WordDocument m_doc;
        private RtfLexer m_lexer;
        /// <summary>
        /// One token of pushback: when set, Next returns the lexer's current token again instead of
        /// reading on.
        /// </summary>
        private bool m_back;
        private State m_state;
        private Story m_story;
        private RowDef m_row;
        /// <summary>
        /// Field started by the innermost open \field group, or null before its start mark is
        /// added.
        /// </summary>
        private WField m_field;
        private int m_fieldDepth, m_depth, m_skip, m_ansiCp = 1252, m_deff;
        /// <summary>
        /// Raw text bytes not yet decoded; m_text holds decoded text not yet added as an item.
        /// </summary>
        private readonly List<byte> m_bytes = new List<byte>();
        private readonly StringBuilder m_text = new StringBuilder();
        /// <summary>
        /// Encodings cached by code page, so each is looked up once.
        /// </summary>
        private readonly Dictionary<int, Encoding> m_encodings = new Dictionary<int, Encoding>();
        /// <summary>
        /// Last revision made; AddItem reuses it while consecutive items share kind and author.
        /// </summary>
        private Revision m_revision;
        private string m_annotationId, m_annotationAuthor;
        /// <summary>
        /// Comment start and end marks in the order read, linked to their comment when its
        /// \annotation group is read.
        /// </summary>
        private readonly List<WCommentMark> m_commentMarks = new List<WCommentMark>();

        /// <summary>Reads the RTF content that starts at the given offset into the document.</summary>
        internal void Read(byte[] data, int start, WordDocument doc)
        {
            m_doc = doc;
            // The RTF content replaces the document's sections; 12 points is the RTF default size
            // when no \fs is given.
            doc.Sections.Clear();
            doc.DefCharFormat.FontSize = 12;
            m_lexer = new RtfLexer(data, start);
            m_defaults = new WSection(doc);
            m_defaults.PageSetup.Margins = new MarginsF(90, 72, 90, 72);
            m_state = NewState();
            m_row = new RowDef(doc);
            m_story = new Story();
            NewSection();
            // The outermost group is read by Body directly rather than ReadGroup, so its
            // formatting stays in the root State.
            if (Next() == RtfTokenType.GroupStart)
                Body();
            // Closes the open paragraph and any tables before Finish runs.
            EndStory();
            Finish();
            doc.ResetCaches();
        }

        /// <summary>
        /// A blank State with style 0, used at the start and for \defchp and \defpap.
        /// </summary>
        private State NewState() => new State { Char = new WCharacterFormat(m_doc), Para = new WParagraphFormat(m_doc), Style = StyleName(0) };

        #region Tokens and groups

        private RtfTokenType Next()
        {
            if (!m_back)
                return m_lexer.Next();
            m_back = false;
            // The lexer has not advanced since the token was pushed back, so its Type is still
            // that token.
            return m_lexer.Type;
        }

        /// <summary>After a group start: the group's first control word (past a \*), or null with the token kept for the next read.</summary>
        private string GroupWord(out bool star)
        {
            RtfTokenType t = Next();
            // \* marks an optional destination: a reader that does not know the word after it
            // skips the group.
            star = t == RtfTokenType.ControlWord && m_lexer.Value == "*";
            if (star)
                t = Next();
            if (t == RtfTokenType.ControlWord)
                return m_lexer.Value;
            // Not a control word, e.g. text or a nested group right after the brace: it is pushed
            // back for the caller's loop.
            m_back = true;
            return null;
        }

        private void SkipGroup()
        {
            // Depth starts at 1 because the opening brace was already read; the loop returns after
            // the matching brace or at end of data.
            for (int depth = 1; depth > 0;)
            {
                RtfTokenType t = Next();
                if (t == RtfTokenType.Eof)
                    return;
                depth += t == RtfTokenType.GroupStart ? 1 : t == RtfTokenType.GroupEnd ? -1 : 0;
            }
        }

        /// <summary>Reads a group (its start already read) with a copy of the current formatting.</summary>
        private void ReadGroup()
        {
            // Text before the brace is added with the outer formatting before the group can change
            // it.
            FlushText();
            // Groups nested deeper than 500 are skipped whole, bounding the recursion between
            // ReadGroup and Body.
            if (m_depth > 500)
            {
                SkipGroup();
                return;
            }
            State saved = m_state;
            m_state = saved.Clone();
            m_skip = 0;
            m_depth++;
            string word = GroupWord(out bool star);
            // Destination returns true when it consumed the group, so nothing more is done here.
            if (word != null && Destination(word, star))
            {
            }
            else if (star)
                SkipGroup();
            else
            {
                // GroupWord already read the first word, so it is applied here before the rest of
                // the group.
                if (word != null)
                    Word(word, m_lexer.Param, m_lexer.HasParam);
                Body();
            }
            // Putting the saved object back undoes every formatting change made inside the group.
            m_state = saved;
            m_skip = 0;
            m_depth--;
        }

        /// <summary>Reads body content up to the end of the current group.</summary>
        private void Body()
        {
            // Binary tokens are ignored here; the loop also stops at end of data, so an unclosed
            // group still ends the read.
            for (RtfTokenType t = Next(); t != RtfTokenType.GroupEnd && t != RtfTokenType.Eof; t = Next())
            {
                switch (t)
                {
                    case RtfTokenType.GroupStart: ReadGroup(); break;
                    case RtfTokenType.Text: AddBytes(); break;
                    case RtfTokenType.HexByte: AddByte((byte)m_lexer.Param); break;
                    case RtfTokenType.ControlWord: Word(m_lexer.Value, m_lexer.Param, m_lexer.HasParam); break;
                }
            }
            // Text at the end of a group is added while the group's formatting still applies,
            // before ReadGroup restores the State.
            FlushText();
        }

        /// <summary>Collects the text of the rest of the group; control words go to the callback, \* groups are skipped.</summary>
        private string Walk(Action<string, int, bool> onWord)
        {
            // Reads the rest of the group, nested groups included, without adding items; only the
            // decoded text is returned. Because ReadGroup flushed before the group, the buffers
            // hold only this group's text.
            for (int depth = 1; depth > 0;)
            {
                RtfTokenType t = Next();
                if (t == RtfTokenType.Eof)
                    break;
                if (t == RtfTokenType.GroupEnd)
                    depth--;
                else if (t == RtfTokenType.GroupStart)
                {
                    string word = GroupWord(out bool star);
                    if (star)
                        SkipGroup();
                    else
                    {
                        depth++;
                        if (word != null)
                            WalkWord(word, onWord);
                    }
                }
                else if (t == RtfTokenType.Text)
                    AddBytes();
                else if (t == RtfTokenType.HexByte)
                    AddByte((byte)m_lexer.Param);
                else if (t == RtfTokenType.ControlWord)
                    WalkWord(m_lexer.Value, onWord);
            }
            // TakeText also empties the buffers, so this text never becomes a text range.
            return TakeText();
        }

        private void WalkWord(string word, Action<string, int, bool> onWord)
        {
            if (word == "u")
                AddUnicode(m_lexer.Param);
            else if (word == "uc")
                m_state.Uc = m_lexer.Param;
            else
                onWord?.Invoke(word, m_lexer.Param, m_lexer.HasParam);
        }

        /// <summary>Handles a group that starts with a destination word; false when the word is ordinary content.</summary>
        private bool Destination(string word, bool star)
        {
            switch (word)
            {
                case "fonttbl": ReadFontTable(); break;
                case "colortbl": ReadColorTable(); break;
                case "stylesheet": ReadStyleSheet(); break;
                case "listtable": ReadListTable(); break;
                case "listoverridetable": ReadOverrideTable(); break;
                case "revtbl": ReadRevisionTable(); break;
                case "defchp":
                case "defpap":
                    // A fresh State means only the properties named in the group are imported as
                    // document defaults; ReadGroup restores the old State afterwards.
                    m_state = NewState();
                    Walk((w, p, h) => Format(w, p, h));
                    if (word == "defchp")
                        m_doc.DefCharFormat.ImportContainer(m_state.Char);
                    else
                        m_doc.DefParaFormat.ImportContainer(m_state.Para);
                    break;
                case "field": ReadField(null); break;
                case "fldinst":
                    // The field code is read as plain text; for SHAPE an unattached WField becomes
                    // m_field, so StartField adds nothing and ReadField, finding no Owner, adds no
                    // end mark.
                    string code = Walk(null);
                    // A SHAPE field only wraps the shape in its result: the result is read as plain content.
                    if (m_fieldDepth > 0 && m_field == null && code.Trim().StartsWith("SHAPE"))
                        m_field = new WField(m_doc);
                    else
                        StartField(code);
                    break;
                case "fldrslt":
                    // A result with no code before it still gets a start and separator with empty
                    // code; after \fldinst this call does nothing.
                    StartField(string.Empty);
                    Body();
                    break;
                case "footnote":
                    WFootnote footnote = new WFootnote(m_doc);
                    // The footnote item goes into the current paragraph before its own text is
                    // read into its body.
                    AddItem(footnote);
                    ReadStory(footnote.TextBody);
                    break;
                case "header":
                case "headerl":
                case "headerr":
                case "headerf":
                case "footer":
                case "footerl":
                case "footerr":
                case "footerf":
                    // The last letter picks the slot: "l" even pages, "f" first page, otherwise
                    // odd; e.g. "headerl" gives EvenHeader and "footer", ending in "r", gives
                    // OddFooter.
                    char kind = word[word.Length - 1];
                    bool isHeader = word[0] == 'h';
                    HeaderFooter headerFooter = m_doc.LastSection.HeadersFooters[kind == 'l' ? (isHeader ? HeaderFooterType.EvenHeader : HeaderFooterType.EvenFooter)
                        : kind == 'f' ? (isHeader ? HeaderFooterType.FirstPageHeader : HeaderFooterType.FirstPageFooter) : isHeader ? HeaderFooterType.OddHeader : HeaderFooterType.OddFooter];
                    // The group's content replaces whatever this slot held and stops it from
                    // following the previous section.
                    headerFooter.LinkToPrevious = false;
                    headerFooter.ChildEntities.Clear();
                    ReadStory(headerFooter);
                    break;
                case "pict":
                    WPicture picture = ReadPicture();
                    if (picture != null)
                        AddItem(picture);
                    break;
                case "shp":
                case "shpgrp": ReadShape(word == "shpgrp"); break;
                case "shpinst": ReadShapeInstance(); break;
                case "background":
                    m_background = true;
                    Body();
                    m_background = false;
                    break;
                case "shprslt":
                    // A top-level shape outside a background gets an item from MakeGroup if it has
                    // none; the \shprslt fallback is read as body only when the shape still has no
                    // item and no parent and no background is being read.
                    if (m_shp != null && m_shp.Parent == null && !m_background)
                        m_shp.Item = m_shp.Item ?? MakeGroup(m_shp);
                    if (m_shp != null && (m_shp.Item != null || m_shp.Parent != null || m_background))
                        SkipGroup();
                    else
                        Body();
                    break;
                case "shppict": Body(); break;
                case "pn": ReadPn(); break;
                case "nesttableprops":
                    // Words inside the group may replace m_row; the outer row definition is put
                    // back afterwards.
                    RowDef outerRow = m_row;
                    Body();
                    m_row = outerRow;
                    break;
                case "atrfstart":
                case "atrfend":
                    // The group text is the mark's comment id, used later to pair it with its
                    // comment.
                    WCommentMark mark = new WCommentMark(m_doc, Walk(null).Trim(), word == "atrfstart" ? CommentMarkType.CommentStart : CommentMarkType.CommentEnd);
                    m_commentMarks.Add(mark);
                    AddItem(mark);
                    break;
                case "atnid": m_annotationId = Walk(null).Trim(); break;
                case "atnauthor": m_annotationAuthor = Walk(null).Trim(); break;
                case "annotation":
                    WComment comment = new WComment(m_doc);
                    // Uses the latest \atnid and \atnauthor values, read from groups before
                    // \annotation.
                    comment.Format.UserInitials = m_annotationId;
                    comment.Format.User = m_annotationAuthor;
                    AddItem(comment);
                    // While the body is read, \atnref sets the comment's TagBkmk, which then
                    // selects the marks with the same id.
                    ReadStory(comment.TextBody);
                    // Only marks read so far are searched, so a mark appearing after the
                    // annotation is not linked to it.
                    foreach (WCommentMark commentMark in m_commentMarks.FindAll(m => m.CommentId == comment.Format.TagBkmk))
                    {
                        commentMark.Comment = comment;
                        if (commentMark.Type == CommentMarkType.CommentStart)
                            comment.CommentRangeStart = commentMark;
                        else
                            comment.CommentRangeEnd = commentMark;
                    }
                    break;
                case "atnref":
                    string tag = Walk(null).Trim();
                    // \atnref takes effect only inside a comment's own body.
                    if (m_story.Body.Owner is WComment annotated)
                        annotated.Format.TagBkmk = tag;
                    break;
                case "bkmkstart":
                case "bkmkend":
                    string name = Walk(null).Trim();
                    // Bookmarks with empty names are dropped.
                    if (name.Length > 0)
                        AddItem(word == "bkmkstart" ? new BookmarkStart(m_doc, name) : (ParagraphItem)new BookmarkEnd(m_doc, name));
                    break;
                default:
                    // An unstarred word not in the skip list is ordinary content: false lets
                    // ReadGroup apply it and read the group as body.
                    if (!star && !s_skip.Contains(word))
                        return false;
                    SkipGroup();
                    break;
            }
            return true;
        }

        #endregion

        #region Text

        private void AddBytes()
        {
            // Value holds one char per byte, so the cast restores each byte exactly.
            foreach (char c in m_lexer.Value)
                AddByte((byte)c);
        }

        /// <summary>A byte of text (decoded later with the current code page), unless it is a \u fallback to skip.</summary>
        private void AddByte(byte b)
        {
            if (m_skip > 0)
                m_skip--;
            else
                m_bytes.Add(b);
        }

        private void AddUnicode(int code)
        {
            FlushBytes();
            m_text.Append((char)code);
            m_skip = m_state.Uc;
        }

        private void FlushBytes()
        {
            if (m_bytes.Count == 0)
                return;
            // The code page in effect at flush time decodes all buffered bytes, which is why Word
            // flushes before any formatting word.
            int cp = CodePage();
            if (!m_encodings.TryGetValue(cp, out Encoding encoding))
            {
                try
                {
                    encoding = Encoding.GetEncoding(cp);
                }
                catch (Exception)
                {
                    // An unavailable code page falls back to ISO-8859-1, mapping each byte to the
                    // same code point; it is cached under the requested page so the lookup fails
                    // only once.
                    encoding = Encoding.GetEncoding(28591);
                }
                m_encodings[cp] = encoding;
            }
            m_text.Append(encoding.GetString(m_bytes.ToArray()));
            m_bytes.Clear();
        }

        /// <summary>The code page of the current text: the font's character set, else the document's \ansicpg.</summary>
        private int CodePage()
        {
            if (m_state.CodePage != 0)
                return m_state.CodePage;
            // m_fonts maps a font number to its name and code page; a font with code page 0, or an
            // unknown font, uses the document code page.
            return m_fonts.TryGetValue(m_state.Font >= 0 ? m_state.Font : m_deff, out KeyValuePair<string, int> font) && font.Value != 0 ? font.Value : m_ansiCp;
        }

        private string TakeText()
        {
            FlushBytes();
            string text = m_text.ToString();
            m_text.Clear();
            return text;
        }

        /// <summary>Adds the pending text as a text range with the current character format.</summary>
        private void FlushText()
        {
            if (m_bytes.Count == 0 && m_text.Length == 0)
                return;
            string text = TakeText();
            if (text.Length > 0)
                AddItem(new WTextRange(m_doc) { Text = text });
        }

        private void AddText(string text)
        {
            m_text.Append(text);
            FlushText();
        }

        /// <summary>Adds an item to the open paragraph with the current character format and revision.</summary>
        private void AddItem(ParagraphItem item)
        {
            // Every item, marks and breaks included, takes the character format in effect.
            item.ApplyCharacterFormat(m_state.Char);
            if (m_state.Rev > 0)
            {
                // Rev 1 (\revised) marks an insertion and 2 (\deleted) a deletion; an author index
                // outside the table gives an empty author.
                RevisionType type = m_state.Rev == 1 ? RevisionType.Insertions : RevisionType.Deletions;
                string author = m_state.Author < m_authors.Count ? m_authors[m_state.Author] : string.Empty;
                // Consecutive items of the same kind and author share one Revision; any item
                // without a revision breaks the run.
                if (m_revision == null || m_revision.RevisionType != type || m_revision.Author != author)
                    m_revision = m_doc.CreateNewChildRevision(type, author, DateTime.MinValue, null);
                item.RevisionsInternal.Add(m_revision);
                item.ParaItemCharFormat.Revisions.Add(m_revision);
                m_revision.Range.Add(item);
            }
            else
                m_revision = null;
            // Adding an item opens a paragraph, and with it a table cell, when none is open.
            EnsureParagraph().Items.Add(item);
        }

        #endregion

        #region Control words of the body

        private void Word(string word, int param, bool hasParam)
        {
            if (word == "u")
                AddUnicode(param);
            else if (word == "uc")
                m_state.Uc = param;
            else
            {
                // Any other control word ends a pending fallback skip.
                m_skip = 0;
                // Special characters join the text buffer without a flush, so "a\emdash b" stays
                // one text range.
                if (s_chars.TryGetValue(word, out char c))
                {
                    FlushBytes();
                    m_text.Append(c);
                    return;
                }
                // Pending text is added before a word can change formatting or structure.
                FlushText();
                // A word with no number or a nonzero number switches on, so "\b" is on and "\b0"
                // off.
                bool on = !hasParam || param != 0;
                // Handlers are tried in order and the first that knows the word takes it;
                // TableWord gets what is left.
                if (!Special(word, param, on) && !Format(word, param, hasParam) && !SectionWord(word, param, on))
                    TableWord(word, param, on);
            }
        }

        private bool Special(string word, int p, bool on)
        {
            switch (word)
            {
                case "par": EndParagraph(); break;
                case "sect":
                    // The open paragraph and tables are closed before the section ends and the
                    // next one starts.
                    EndStory();
                    EndSection();
                    NewSection();
                    break;
                case "cell":
                case "nestcell":
                    // \cell implies table text even without \intbl; clearing Cell makes the next
                    // text open a new cell in the same row.
                    m_state.InTable = true;
                    EndParagraph();
                    m_story.Cell = null;
                    break;
                case "row":
                case "nestrow": EndRow(); break;
                case "line": AddItem(new Break(m_doc, BreakType.LineBreak)); break;
                case "page": AddItem(new Break(m_doc, BreakType.PageBreak)); break;
                case "column": AddItem(new Break(m_doc, BreakType.ColumnBreak)); break;
                case "tab": AddText("\t"); break;
                // \- (optional hyphen) and \_ (non-breaking hyphen) become single control
                // characters in the text.
                case "-": AddText("\u001F"); break;
                case "_": AddText("\u001E"); break;
                case "chftn":
                    // The footnote reference mark is kept only inside a footnote's own text.
                    if (m_story.Body.Owner is WFootnote)
                        AddText("\u0002");
                    break;
                // \chpgn becomes a PAGE field whose result is "1".
                case "chpgn": ReadField("PAGE"); break;
                case "ftnalt":
                    if (m_story.Body.Owner is WFootnote footnote)
                        footnote.FootnoteType = FootnoteType.Endnote;
                    break;
                case "ansi": m_ansiCp = 1252; break;
                case "mac": m_ansiCp = 10000; break;
                case "pc": m_ansiCp = 437; break;
                case "pca": m_ansiCp = 850; break;
                case "ansicpg": m_ansiCp = p; break;
                case "deff": m_deff = p; break;
                // Twips to points: \deftab720 gives 36.
                case "deftab": m_doc.Settings.DefaultTabWidth = p / 20f; break;
                case "viewbksp": m_viewBackground = on; break;
                case "facingp": m_doc.Settings.EvenAndOddHeaders = true; break;
                case "revised": m_state.Rev = on ? 1 : 0; break;
                case "deleted": m_state.Rev = on ? 2 : 0; break;
                case "revauth":
                case "revauthdel": m_state.Author = p; break;
                default: return false;
            }
            return true;
        }

        #endregion

        #region Stories, paragraphs, fields

        /// <summary>Reads the rest of the group into another text body (note, header, footer).</summary>
        private void ReadStory(WTextBody body)
        {
            // Story-level fields are saved and restored around the nested body; the State itself
            // is restored by ReadGroup after the group.
            Story story = m_story;
            RowDef row = m_row;
            WField field = m_field;
            int fieldDepth = m_fieldDepth;
            Pn pn = m_pn;
            m_story = new Story { Body = body };
            m_row = new RowDef(m_doc);
            m_field = null;
            m_fieldDepth = 0;
            m_pn = null;
            // The nested body starts with default paragraph formatting outside any list or table,
            // but keeps the character formatting.
            m_state.Para = new WParagraphFormat(m_doc);
            m_state.Style = StyleName(0);
            m_state.List = 0;
            m_state.InTable = false;
            Body();
            EndStory();
            // A body must hold at least one paragraph, so an empty group still gives one.
            if (body.Count == 0)
                body.AddParagraph();
            m_story = story;
            m_row = row;
            m_field = field;
            m_fieldDepth = fieldDepth;
            m_pn = pn;
        }

        private void EndStory()
        {
            FlushText();
            if (m_story.Para != null)
                EndParagraph();
            // Returns to the top-level story, closing nested tables, before its own table is
            // closed.
            Nest(0);
            EndTable();
        }

        /// <summary>The open paragraph; a new one goes to the body, or to the current table cell (of the table at its \itap level) for table text.</summary>
        private WParagraph EnsureParagraph()
        {
            if (m_story.Para != null)
                return m_story.Para;
            // With \itap n the paragraph sits in a table n deep, so stories down to depth n-1 are
            // opened; \itap2 gives Nest(1), a story in a cell of the outer table. Text outside
            // tables returns to depth 0.
            Nest(m_state.InTable ? Math.Max(m_state.Nest, 1) - 1 : 0);
            WTextBody body = m_story.Body;
            if (m_state.InTable)
                body = Cell();
            else
                EndTable();
            return m_story.Para = (WParagraph)body.AddParagraph();
        }

        /// <summary>The open cell of the story's table; the table, row and cell are made when missing.</summary>
        private WTableCell Cell()
        {
            Story s = m_story;
            // The table, row and cell are made only when table text first needs them.
            if (s.Table == null)
            {
                s.Table = new WTable(m_doc);
                s.Body.ChildEntities.Add(s.Table);
            }
            if (s.Row == null)
                s.Row = s.Table.AddRow(false, false);
            return s.Cell ?? (s.Cell = s.Row.AddCell(false));
        }

        /// <summary>Ends nested tables, or opens a story in the current cell for each, until tables of the given depth are filled.</summary>
        private void Nest(int depth)
        {
            // Going outward ends each inner table; going inward opens a story whose body is the
            // current cell of the outer table.
            for (; m_story.Depth > depth; m_story = m_story.Outer)
                EndTable();
            while (m_story.Depth < depth)
                m_story = new Story { Body = Cell(), Outer = m_story, Depth = m_story.Depth + 1 };
        }

        /// <summary>Ends the open paragraph (an empty one when none is open) with the current paragraph formatting.</summary>
        private void EndParagraph()
        {
            FlushText();
            WParagraph paragraph = EnsureParagraph();
            // Paragraph properties can come anywhere before \par, so they are applied when the
            // paragraph ends: style first, then the explicit properties over it.
            paragraph.ApplyStyle(m_state.Style, false);
            paragraph.ParagraphFormat.ImportContainer(m_state.Para);
            paragraph.BreakCharacterFormat.ImportContainer(m_state.Char);
            // A \ls list is recorded with its level for later linking; old-style \pn numbering
            // applies only when no \ls is set.
            if (m_state.List > 0)
                m_listRefs.Add(Tuple.Create(paragraph.ListFormat, m_state.List, m_state.Level));
            else if (m_pn != null)
                ApplyPn(paragraph);
            // The next text opens a new paragraph.
            m_story.Para = null;
        }

        /// <summary>Reads a \field group (or makes a PAGE field for \chpgn) and closes the field.</summary>
        private void ReadField(string page)
        {
            WField outer = m_field;
            // The inner field starts without a current field so it gets its own start mark; the
            // outer one is restored afterwards.
            m_field = null;
            m_fieldDepth++;
            if (page == null)
                Body();
            else
            {
                StartField(page);
                AddText("1");
            }
            // An end mark is added only when a start mark was added; a placeholder SHAPE field or
            // a group with no code or result gets none.
            if (m_field?.Owner != null)
            {
                WFieldMark end = new WFieldMark(m_doc, FieldMarkType.FieldEnd);
                m_field.FieldEnd = end;
                AddItem(end);
            }
            m_fieldDepth--;
            m_field = outer;
        }

        /// <summary>Adds the field start, its code and the separator, once per \field group.</summary>
        private void StartField(string code)
        {
            // Only inside a \field group and only once, so \fldrslt after \fldinst adds no second
            // start.
            if (m_fieldDepth == 0 || m_field != null)
                return;
            WField field = new WField(m_doc);
            AddItem(field);
            AddItem(new WTextRange(m_doc) { Text = code });
            WFieldMark separator = new WFieldMark(m_doc, FieldMarkType.FieldSeparator);
            field.FieldSeparator = separator;
            AddItem(separator);
            m_field = field;
        }

        #endregion

        #region Tables

        /// <summary>\row: the row definition gives the row and its cells their formats and widths.</summary>
        private void EndRow()
        {
            Story s = m_story;
            WTableRow row = s.Row;
            // \row with no open row does nothing.
            if (row == null)
                return;
            RowDef def = m_row;
            row.RowFormat.ImportContainer(def.Format);
            // The first row's format also becomes the table format, without the height and
            // header-row keys, which belong to rows only.
            if (row.Index == 0)
            {
                RowFormat table = s.Table.TableFormat;
                table.ImportContainer(def.Format);
                foreach (int key in new[] { RowFormat.HeightKey, RowFormat.HeightTypeKey, RowFormat.IsHeaderRowKey })
                    table.PropertiesHash.Remove(key);
            }
            int left = def.Left;
            // The count is the larger of the two, so missing cells are added and cells beyond the
            // definitions keep or get a default width.
            for (int i = 0; i < Math.Max(row.Cells.Count, def.Cells.Count); i++)
            {
                WTableCell cell = i < row.Cells.Count ? row.Cells[i] : row.AddCell(false);
                if (cell.ChildEntities.Count == 0)
                    cell.AddParagraph();
                if (i < def.Cells.Count)
                {
                    cell.CellFormat.ImportContainer(def.Cells[i].Value);
                    // Width is the gap between right edges: Left 0 with \cellx2880 and \cellx5760
                    // gives 144 and 144 points; edges going backwards give 0.
                    cell.Width = Math.Max(def.Cells[i].Key - left, 0) / 20f;
                    left = def.Cells[i].Key;
                }
                else if (cell.Width <= 0)
                    cell.Width = 72;
                cell.PreferredWidth.WidthType = FtsWidth.Point;
                cell.PreferredWidth.Width = cell.Width;
                cell.SetHasPreferredWidth();
            }
            // The next table text starts a new row.
            s.Row = null;
            s.Cell = null;
        }

        private void EndTable()
        {
            Story s = m_story;
            WTable table = s.Table;
            if (table == null)
                return;
            // Ends a row left open when no \row came before the table ended.
            EndRow();
            s.Table = null;
            table.RemoveUnwantedHorizontalMergeCells(table);
            // Each cell got a point preferred width in EndRow; the cell-count flag is cleared
            // below when any row differs from the first.
            table.IsAllCellsHavePointWidth = table.HasOnlyParagraphs = table.HasOnlyHorizontalText = true;
            foreach (WTableRow row in table.Rows)
                if (row.Cells.Count != table.Rows[0].Cells.Count)
                    table.IsAllRowsHaveSameCellCount = false;
            table.UpdateTableGrid(true, false);
            // Only a table not inside a cell has its cell widths updated by partitioning.
            table.IsUpdateCellWidthByPartitioning = !table.IsInCell;
        }

        #endregion
    }
}
