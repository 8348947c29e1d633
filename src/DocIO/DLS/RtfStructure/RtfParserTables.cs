/*
 * Reads the header tables of an RTF stream into parser-wide maps that later lookups resolve
 * numbers against: font number to name and code page, style number to name, list id and \ls number
 * to list and override names, and the revision authors in order. Styles, list styles and list
 * overrides are also added straight to the document. Each reader takes tokens from Next until the
 * group end that closes its table, or end of input, and skips or walks nested groups. ReadPn keeps
 * an old-style numbering in m_pn for ApplyPn, which turns each distinct numbering into one shared
 * list, and ReadPicture decodes an embedded picture.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

namespace Syncfusion.DocIO.DLS.RtfStructure
{
    /// <summary>The RTF reader: font, colour, style, list and revision tables, old-style numbering and pictures.</summary>
    internal partial class RtfParser
    {
        /// <summary>An old-style (\pn) numbering of a paragraph.</summary>
        private class Pn
        {
            /// <summary>
            /// Level is zero-based and clamped to 0–8 by ReadPn. Pattern is an index into
            /// s_pnPatterns. Start is 1 unless \pnstart is read, and Font stays -1 until \pnf is
            /// read.
            /// </summary>
            internal int Level, Pattern, Start = 1, Font = -1;
            internal bool Bullet;
            /// <summary>
            /// Before and After hold the text of the \pntxtb and \pntxta groups. With a bullet,
            /// only Before is used.
            /// </summary>
            internal string Before = string.Empty, After = string.Empty;
        }

        /// <summary>
        /// The position of a word in this array becomes Pn.Pattern, and ApplyPn casts that index
        /// straight to ListPatternType, so the order of the entries matters.
        /// </summary>
        private static readonly string[] s_pnPatterns = { "pndec", "pnucrm", "pnlcrm", "pnucltr", "pnlcltr", "pnord", "pncard", "pnordt" };

        /// <summary>
        /// Maps a font number to its name and code page. The code page is stored as 0 when it
        /// equals the document's ANSI code page.
        /// </summary>
        private readonly Dictionary<int, KeyValuePair<string, int>> m_fonts = new Dictionary<int, KeyValuePair<string, int>>();
        /// <summary>
        /// Maps a style number to a style name, with separate maps for \s and \cs numbers;
        /// StyleName falls back to "Normal" for an unknown paragraph style number.
        /// </summary>
        private readonly Dictionary<int, string> m_paraStyles = new Dictionary<int, string>(), m_charStyles = new Dictionary<int, string>();
        /// <summary>
        /// Maps a \listid to the name of the list style built for it ("RtfList" + id).
        /// </summary>
        private readonly Dictionary<int, string> m_listNames = new Dictionary<int, string>();
        /// <summary>
        /// Maps an \ls number to a pair: the list style name and the override name, which is null
        /// when the override restarts no level.
        /// </summary>
        private readonly Dictionary<int, string[]> m_overrides = new Dictionary<int, string[]>();
        /// <summary>
        /// Maps a key made of all Pn fields to a list name, so paragraphs with identical old-style
        /// numbering share one list.
        /// </summary>
        private readonly Dictionary<string, string> m_pnLists = new Dictionary<string, string>();
        /// <summary>
        /// Holds the list format of each paragraph style that names a list, with its \ls number and
        /// level; they are collected here and not applied.
        /// </summary>
        private readonly List<Tuple<WListFormat, int, int>> m_listRefs = new List<Tuple<WListFormat, int, int>>();
        /// <summary>
        /// Revision authors in \revtbl order, so an author's position here is its index.
        /// </summary>
        private readonly List<string> m_authors = new List<string>();
        private Pn m_pn;

        private string StyleName(int number) => m_paraStyles.TryGetValue(number, out string name) ? name : "Normal";

        #region Fonts and colours

        /// <summary>Reads \fonttbl: entries in groups or one after another, each ending with ';'.</summary>
        private void ReadFontTable()
        {
            // The current font number; it stays -1 until the first \f, and names read before that
            // are dropped.
            int id = -1;
            // Depth starts at 1 because the \fonttbl group is already open. Fonts may be written
            // one group per entry or in one run, so the loop counts nested groups instead of
            // stopping at the first group end.
            for (int depth = 1; depth > 0;)
            {
                switch (Next())
                {
                    case RtfTokenType.Eof: return;
                    case RtfTokenType.GroupEnd: depth--; break;
                    case RtfTokenType.GroupStart:
                        string word = GroupWord(out bool star);
                        // A starred destination inside a font entry is skipped as a whole.
                        if (star)
                            SkipGroup();
                        else
                        {
                            depth++;
                            if (word != null)
                                FontWord(word, ref id);
                        }
                        break;
                    case RtfTokenType.ControlWord: FontWord(m_lexer.Value, ref id); break;
                    case RtfTokenType.HexByte: AddByte((byte)m_lexer.Param); break;
                    case RtfTokenType.Text:
                        // Name characters are buffered as bytes so TakeText can decode them by the
                        // entry's code page. A ';' ends an entry, and only the first definition of
                        // a font number is kept. For example, "{\f1\fcharset204 Arial;}" stores
                        // font 1 as "Arial" with the code page that Charset gives for 204.
                        foreach (char c in m_lexer.Value)
                        {
                            if (c != ';')
                                AddByte((byte)c);
                            else if (id >= 0 && !m_fonts.ContainsKey(id))
                                m_fonts[id] = new KeyValuePair<string, int>(TakeText().Trim(), m_state.CodePage == m_ansiCp ? 0 : m_state.CodePage);
                            else
                                TakeText();
                        }
                        break;
                }
            }
            // Drops any name text left without a closing ';', then gives the document's default
            // character format the font named by \deff when it was defined.
            TakeText();
            if (m_fonts.TryGetValue(m_deff, out KeyValuePair<string, int> font))
                m_doc.DefCharFormat.FontName = font.Key;
        }

        private void FontWord(string word, ref int id)
        {
            // \f starts a new entry and resets the code page to the ANSI one, so one entry's
            // \fcharset does not carry over to the next.
            if (word == "f")
            {
                id = m_lexer.Param;
                m_state.CodePage = m_ansiCp;
            }
            else if (word == "fcharset" || word == "cpg")
                m_state.CodePage = word == "cpg" ? m_lexer.Param : Charset(m_lexer.Param);
            else if (word == "u")
                AddUnicode(m_lexer.Param);
        }

        /// <summary>
        /// Turns a \fcharset value into a code page; any value not listed falls back to the
        /// document's ANSI code page.
        /// </summary>
        private int Charset(int charset)
        {
            switch (charset)
            {
                case 77: return 10000;
                case 128: return 932;
                case 129: return 949;
                case 134: return 936;
                case 136: return 950;
                case 161: return 1253;
                case 162: return 1254;
                case 163: return 1258;
                case 177: return 1255;
                case 178: return 1256;
                case 186: return 1257;
                case 204: return 1251;
                case 222: return 874;
                case 238: return 1250;
                case 254: return 437;
                case 255: return 850;
                default: return m_ansiCp;
            }
        }

        private void ReadColorTable()
        {
            int[] rgb = new int[3];
            bool set = false;
            // Each ';' closes one colour entry. An entry with no \red, \green or \blue adds
            // Color.Empty, and a missing component counts as 0. For example, "\red255\blue128;"
            // adds (255, 0, 128).
            for (RtfTokenType t = Next(); t != RtfTokenType.GroupEnd && t != RtfTokenType.Eof; t = Next())
            {
                if (t == RtfTokenType.GroupStart)
                    SkipGroup();
                else if (t == RtfTokenType.ControlWord)
                {
                    int i = Array.IndexOf(new[] { "red", "green", "blue" }, m_lexer.Value);
                    if (i >= 0)
                    {
                        // Components are clamped to 0–255, so \red300 gives 255 and a negative
                        // value gives 0.
                        rgb[i] = Math.Min(Math.Max(m_lexer.Param, 0), 255);
                        set = true;
                    }
                }
                else if (t == RtfTokenType.Text)
                {
                    foreach (char c in m_lexer.Value)
                    {
                        if (c != ';')
                            continue;
                        m_colors.Add(set ? Color.FromArgb(rgb[0], rgb[1], rgb[2]) : Color.Empty);
                        rgb = new int[3];
                        set = false;
                    }
                }
            }
        }

        private void ReadRevisionTable()
        {
            // Each nested group holds one author name; the ';' that ends it and the spaces around
            // it are removed.
            for (RtfTokenType t = Next(); t != RtfTokenType.GroupEnd && t != RtfTokenType.Eof; t = Next())
                if (t == RtfTokenType.GroupStart)
                    m_authors.Add(Walk(null).TrimEnd(';').Trim());
        }

        #endregion

        #region Styles

        private void ReadStyleSheet()
        {
            // Base links are kept and resolved after the whole stylesheet has been read, because a
            // style may be based on one that is defined later. Item3 tells whether to look the
            // base number up among the character styles or the paragraph styles, and an unknown
            // number sets no base.
            List<Tuple<Style, int, bool>> bases = new List<Tuple<Style, int, bool>>();
            for (RtfTokenType t = Next(); t != RtfTokenType.GroupEnd && t != RtfTokenType.Eof; t = Next())
                if (t == RtfTokenType.GroupStart)
                    ReadStyle(bases);
            foreach (Tuple<Style, int, bool> item in bases)
                if ((item.Item3 ? m_charStyles : m_paraStyles).TryGetValue(item.Item2, out string name))
                    item.Item1.ApplyBaseStyle(name);
        }

        /// <summary>Reads a style entry: its number, kind (\s, \cs, \ts), base, formatting and name.</summary>
        private void ReadStyle(List<Tuple<Style, int, bool>> bases)
        {
            // The entry's formatting words are read into a fresh state, so they do not mix with
            // the surrounding formatting; the saved state is restored at the end.
            State saved = m_state;
            m_state = NewState();
            int number = 0, kind = 0, basedOn = -1;
            string name = Walk((w, p, h) =>
            {
                switch (w)
                {
                    case "s": number = p; break;
                    case "cs": number = p; kind = 1; break;
                    case "ts":
                    // Table (\ts) and \ds entries only set kind 2, and such styles are not
                    // created.
                    case "ds": kind = 2; break;
                    case "sbasedon": basedOn = p; break;
                    default: Format(w, p, h); break;
                }
            });
            // The name ends at the first ';' or ','; any text after it is dropped.
            int cut = name.IndexOfAny(new[] { ';', ',' });
            name = (cut >= 0 ? name.Substring(0, cut) : name).Trim();
            // A paragraph style numbered 0, which includes an entry with no \s at all, is always
            // named "Normal". Names starting with a lower-case letter are title-cased word by
            // word: "heading 1" becomes "Heading 1", and "toc 2" becomes "TOC 2".
            if (kind == 0 && number == 0)
                name = "Normal";
            else if (name.Length > 0 && char.IsLower(name[0]))
                name = name.StartsWith("toc ") ? "TOC" + name.Substring(3) : string.Join(" ", Array.ConvertAll(name.Split(' '), s => s.Length > 0 ? char.ToUpperInvariant(s[0]) + s.Substring(1) : s));
            // An entry whose name is empty creates no style and records no number.
            if (kind < 2 && name.Length > 0)
            {
                Style style = kind == 1 ? new WCharacterStyle(m_doc) : (Style)new WParagraphStyle(m_doc);
                style.Name = name;
                style.CharacterFormat.ImportContainer(m_state.Char);
                if (style is WParagraphStyle paraStyle)
                {
                    paraStyle.ParagraphFormat.ImportContainer(m_state.Para);
                    if (m_state.List > 0)
                        m_listRefs.Add(Tuple.Create(paraStyle.ListFormat, m_state.List, m_state.Level));
                }
                (kind == 1 ? m_charStyles : m_paraStyles)[number] = name;
                bases.Add(Tuple.Create(style, basedOn, kind == 1));
                if (m_doc.Styles.FindByName(name, style.StyleType) == null)
                    m_doc.Styles.Add(style);
            }
            m_state = saved;
        }

        #endregion

        #region Lists

        private void ReadListTable()
        {
            for (RtfTokenType t = Next(); t != RtfTokenType.GroupEnd && t != RtfTokenType.Eof; t = Next())
            {
                if (t != RtfTokenType.GroupStart)
                    continue;
                // Only \list groups are read; any other group in the list table is skipped.
                if (GroupWord(out bool star) == "list")
                    ReadList();
                else
                    SkipGroup();
            }
        }

        /// <summary>
        /// A list style holds at most nine levels, so a tenth or later \listlevel is skipped. A
        /// list with no \listid is stored under id 0, and a later list with the same id replaces
        /// its name in m_listNames.
        /// </summary>
        private void ReadList()
        {
            ListStyle list = new ListStyle(m_doc, null);
            int level = 0, id = 0;
            for (RtfTokenType t = Next(); t != RtfTokenType.GroupEnd && t != RtfTokenType.Eof; t = Next())
            {
                if (t == RtfTokenType.ControlWord && m_lexer.Value == "listid")
                    id = m_lexer.Param;
                else if (t == RtfTokenType.GroupStart)
                {
                    if (GroupWord(out bool star) == "listlevel" && level < 9)
                        ReadLevel(list.Levels[level++]);
                    else
                        SkipGroup();
                }
            }
            list.Name = "RtfList" + id;
            m_doc.ListStyles.Add(list);
            m_listNames[id] = list.Name;
        }

        /// <summary>Reads a \listlevel: number format, start, alignment, level text and the formats of the number and paragraph.</summary>
        private void ReadLevel(WListLevel level)
        {
            State saved = m_state;
            m_state = NewState();
            string text = null;
            for (RtfTokenType t = Next(); t != RtfTokenType.GroupEnd && t != RtfTokenType.Eof; t = Next())
            {
                if (t == RtfTokenType.GroupStart)
                {
                    if (GroupWord(out bool star) == "leveltext")
                        text = Walk(null);
                    else
                        SkipGroup();
                }
                else if (t == RtfTokenType.ControlWord)
                {
                    int p = m_lexer.Param;
                    switch (m_lexer.Value)
                    {
                        case "levelnfc":
                        case "levelnfcn": level.PatternType = Pattern(p); break;
                        case "leveljc":
                        // Alignment and the follow character are clamped to 0–2 before the cast.
                        case "leveljcn": level.NumberAlignment = (ListNumberAlignment)Math.Min(Math.Max(p, 0), 2); break;
                        case "levelstartat": level.StartAt = p; break;
                        case "levelfollow": level.FollowCharacter = (LevelFollowCharacter)Math.Min(Math.Max(p, 0), 2); break;
                        case "levellegal": level.IsLegalStyleNumbering = p != 0; break;
                        case "levelnorestart":
                            if (p != 0)
                                level.RestartLevel = -1;
                            break;
                        // Any other word builds the paragraph and character formats of the level,
                        // which are imported after the loop.
                        default: Format(m_lexer.Value, p, m_lexer.HasParam); break;
                    }
                }
            }
            StringBuilder format = new StringBuilder();
            // The first character of \leveltext is its length, and characters below 9 stand for
            // level numbers, written as %1 to %9. For example, the characters 2, 0 and '.' give
            // "%1.". The length is capped by the characters actually present.
            for (int i = 1; text != null && i <= Math.Min(text[0], text.Length - 1); i++)
            {
                if (text[i] < 9)
                    format.Append('%').Append((char)('1' + text[i]));
                else
                    format.Append(text[i]);
            }
            level.NumberFormat = format.ToString();
            level.ParagraphFormat.ImportContainer(m_state.Para);
            level.CharacterFormat.ImportContainer(m_state.Char);
            m_state = saved;
        }

        private static ListPatternType Pattern(int nfc)
        {
            // Values 0–7 are cast directly; 22, 23 and 255 map to LeadingZero, Bullet and None,
            // and every other value to Arabic.
            if (nfc >= 0 && nfc <= 7)
                return (ListPatternType)nfc;
            return nfc == 22 ? ListPatternType.LeadingZero : nfc == 23 ? ListPatternType.Bullet : nfc == 255 ? ListPatternType.None : ListPatternType.Arabic;
        }

        /// <summary>Reads \listoverridetable: each \ls names a list and may restart its levels.</summary>
        private void ReadOverrideTable()
        {
            for (RtfTokenType t = Next(); t != RtfTokenType.GroupEnd && t != RtfTokenType.Eof; t = Next())
            {
                if (t != RtfTokenType.GroupStart)
                    continue;
                if (GroupWord(out bool star) == "listoverride")
                    ReadOverride();
                else
                    SkipGroup();
            }
        }

        /// <summary>
        /// \listid names the list and \ls is the number that paragraphs use. For example,
        /// "\listid5\ls1{\lfolevel\listoverridestartat\levelstartat3}" makes override "RtfLfo1"
        /// over "RtfList5", with level 0 starting at 3.
        /// </summary>
        private void ReadOverride()
        {
            int id = 0, number = 0, level = 0;
            Dictionary<int, int> starts = new Dictionary<int, int>();
            for (RtfTokenType t = Next(); t != RtfTokenType.GroupEnd && t != RtfTokenType.Eof; t = Next())
            {
                if (t == RtfTokenType.ControlWord && m_lexer.Value == "listid")
                    id = m_lexer.Param;
                else if (t == RtfTokenType.ControlWord && m_lexer.Value == "ls")
                    number = m_lexer.Param;
                else if (t == RtfTokenType.GroupStart && GroupWord(out bool star) != "lfolevel")
                    SkipGroup();
                else if (t == RtfTokenType.GroupStart)
                {
                    bool restart = false;
                    int start = 1;
                    Walk((w, p, h) =>
                    {
                        if (w == "listoverridestartat")
                            restart = true;
                        else if (w == "levelstartat")
                            start = p;
                    });
                    if (restart)
                        starts[level] = start;
                    // Every \lfolevel group counts as the next level, whether or not it restarts,
                    // so the level numbers follow the order of the groups.
                    level++;
                }
            }
            // An override whose \listid names no list read before is dropped, with nothing
            // recorded.
            if (!m_listNames.TryGetValue(id, out string name))
                return;
            // An override style is created only when at least one level restarts. Otherwise
            // m_overrides records the list with a null override name.
            ListOverrideStyle lfo = starts.Count > 0 ? new ListOverrideStyle("RtfLfo" + number, name) : null;
            foreach (KeyValuePair<int, int> start in starts)
                lfo.StartAtOverrides[start.Key] = start.Value;
            if (lfo != null)
                m_doc.ListOverrides.Add(lfo);
            m_overrides[number] = new[] { name, lfo?.Name };
        }

        /// <summary>Reads an old-style numbering group (\pn): level, number format, start, font and the text around the number.</summary>
        private void ReadPn()
        {
            Pn pn = new Pn();
            for (RtfTokenType t = Next(); t != RtfTokenType.GroupEnd && t != RtfTokenType.Eof; t = Next())
            {
                if (t == RtfTokenType.GroupStart)
                {
                    string word = GroupWord(out bool star);
                    if (word == "pntxtb")
                        pn.Before = Walk(null);
                    else if (word == "pntxta")
                        pn.After = Walk(null);
                    else
                        SkipGroup();
                }
                else if (t == RtfTokenType.ControlWord)
                {
                    int p = m_lexer.Param, i = Array.IndexOf(s_pnPatterns, m_lexer.Value);
                    if (i >= 0)
                        pn.Pattern = i;
                    else if (m_lexer.Value == "pnlvl")
                        pn.Level = Math.Min(Math.Max(p - 1, 0), 8);
                    else if (m_lexer.Value == "pnlvlblt")
                        pn.Bullet = true;
                    else if (m_lexer.Value == "pnstart")
                        pn.Start = p;
                    else if (m_lexer.Value == "pnf")
                        pn.Font = p;
                }
            }
            // The new numbering replaces any earlier one.
            m_pn = pn;
        }

        /// <summary>Numbers a paragraph by its \pn: paragraphs with the same numbering share one list.</summary>
        private void ApplyPn(WParagraph paragraph)
        {
            // m_pn must already be set by ReadPn. A numbering with level 0, no bullet, pattern 0,
            // start 1, no font and After "." gives the key "0|False|0|1|-1||.".
            Pn pn = m_pn;
            string key = string.Join("|", pn.Level, pn.Bullet, pn.Pattern, pn.Start, pn.Font, pn.Before, pn.After);
            if (!m_pnLists.TryGetValue(key, out string name))
            {
                // The name uses the count before this list is added, so the lists are named
                // RtfPn0, RtfPn1 and so on.
                ListStyle list = new ListStyle(m_doc, name = "RtfPn" + m_pnLists.Count);
                // Only the numbering's own level is set; the other levels of the new list keep
                // their defaults.
                WListLevel level = list.Levels[pn.Level];
                level.PatternType = pn.Bullet ? ListPatternType.Bullet : (ListPatternType)pn.Pattern;
                // A bullet uses the Before text alone. Otherwise the level placeholder goes
                // between Before and After, so level 0 with After "." gives "%1.".
                level.NumberFormat = pn.Bullet ? pn.Before : pn.Before + "%" + (pn.Level + 1) + pn.After;
                level.StartAt = pn.Start;
                if (m_fonts.TryGetValue(pn.Font, out KeyValuePair<string, int> font))
                    level.CharacterFormat.FontName = font.Key;
                m_doc.ListStyles.Add(list);
                m_pnLists[key] = name;
            }
            paragraph.ListFormat.ApplyStyle(name);
            paragraph.ListFormat.ListLevelNumber = pn.Level;
        }

        #endregion

        #region Pictures

        /// <summary>Reads a \pict group; a PNG or JPEG picture at its goal size and scale, null for other kinds.</summary>
        private WPicture ReadPicture()
        {
            bool supported = false;
            // The width and height goals are in twips and default to 0, meaning unset; the x and y
            // scales are percentages that default to 100. Only positive values replace them.
            int[] size = { 0, 0, 100, 100 };
            StringBuilder hex = new StringBuilder();
            byte[] data = null;
            for (RtfTokenType t = Next(); t != RtfTokenType.GroupEnd && t != RtfTokenType.Eof; t = Next())
            {
                if (t == RtfTokenType.GroupStart)
                    SkipGroup();
                else if (t == RtfTokenType.Text)
                    hex.Append(m_lexer.Value);
                else if (t == RtfTokenType.Binary)
                    data = m_lexer.Data;
                else if (t == RtfTokenType.ControlWord)
                {
                    int i = Array.IndexOf(new[] { "picwgoal", "pichgoal", "picscalex", "picscaley" }, m_lexer.Value);
                    if (i >= 0 && m_lexer.Param > 0)
                        size[i] = m_lexer.Param;
                    // The picture counts as supported if \pngblip or \jpegblip appears anywhere in
                    // the group.
                    supported |= m_lexer.Value == "pngblip" || m_lexer.Value == "jpegblip";
                }
            }
            if (!supported)
                return null;
            // Binary data from \bin is used when present; otherwise the hex text is decoded.
            // Non-hex characters such as line breaks are ignored, digits are paired high then low,
            // a final unpaired digit is dropped, and the buffer is trimmed to the bytes made.
            if (data == null)
            {
                data = new byte[hex.Length / 2];
                int n = 0, high = -1;
                foreach (char c in hex.ToString())
                {
                    if (!Uri.IsHexDigit(c))
                        continue;
                    if (high < 0)
                        high = Uri.FromHex(c);
                    else
                    {
                        data[n++] = (byte)(high * 16 + Uri.FromHex(c));
                        high = -1;
                    }
                }
                Array.Resize(ref data, n);
            }
            WPicture picture = new WPicture(m_doc) { ImageBytes = data };
            SizeF own = picture.Size;
            // An empty size from the picture's own data means it could not be read, so no picture
            // is returned.
            if (own.IsEmpty)
                return null;
            // Goals are turned into points by dividing by 20, and the picture's own size is used
            // when a goal is unset; then the scale is applied. For example, \picwgoal2880 with
            // \picscalex50 gives 2880 / 20 × 50 / 100 = 72 points.
            picture.Width = (size[0] > 0 ? size[0] / 20f : own.Width) * size[2] / 100;
            picture.Height = (size[1] > 0 ? size[1] / 20f : own.Height) * size[3] / 100;
            return picture;
        }

        #endregion
    }
}
