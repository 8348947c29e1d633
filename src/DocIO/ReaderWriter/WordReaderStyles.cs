/*
 * Loads the style sheet and the list tables from the table stream. ReadStyles creates paragraph
 * and character styles, gives each a name unique within its kind, links base and next styles once
 * every name exists, and then applies properties base-first. The name assigned to each style index
 * is kept in m_styleNames so that GetStyleName can resolve later references. ReadLists turns list
 * definitions into list styles named after their ids, and records list instances in two parallel
 * lists that ApplyListInstance reads by instance number. Until ReadLists has run,
 * ApplyListInstance removes every list it is asked to apply.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.ReaderWriter.Biff_Records;

namespace Syncfusion.DocIO.ReaderWriter
{
    /// <summary>The binary document reader: the style sheet and the list tables.</summary>
    internal partial class WordReader
    {
        /// <summary>
        /// Starts empty, so GetStyleName returns null until ReadStyles has run.
        /// </summary>
        private string[] m_styleNames = new string[0];
        /// <summary>
        /// Parallel lists in which entry i belongs to list instance i + 1. An entry is null where
        /// the list id or the override set was not found.
        /// </summary>
        private readonly List<string> m_instanceLists = new List<string>();
        private readonly List<string> m_instanceOverrides = new List<string>();

        /// <summary>
        /// Any index outside the table, or a slot left unnamed, gives null, which callers treat as
        /// no base or next style.
        /// </summary>
        private string GetStyleName(int istd) => istd >= 0 && istd < m_styleNames.Length ? m_styleNames[istd] : null;

        #region Styles

        private void ReadStyles()
        {
            // With fewer than 20 bytes nothing is read, and HasStyleSheets is not set.
            if (m_fib.Lcb(Fib.Stshf) < 20)
                return;
            StyleSheet sheet = new StyleSheet(m_table, m_fib.Fc(Fib.Stshf), m_fib.Lcb(Fib.Stshf));
            List<StyleSheet.StyleDefinition> definitions = sheet.Styles;
            m_styleNames = new string[definitions.Count];
            Style[] styles = new Style[definitions.Count];
            HashSet<string> used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < definitions.Count; i++)
            {
                StyleSheet.StyleDefinition definition = definitions[i];
                // Only kinds 1 (paragraph) and 2 (character) become styles. Null and other kinds
                // leave null slots that the later passes skip.
                if (definition == null || (definition.Kind != 1 && definition.Kind != 2))
                    continue;
                // Only the part before the first comma is kept. For example, "heading 1,h1"
                // becomes "heading 1", and the next step turns it into "Heading 1".
                string name = definition.Name.Split(',')[0].Trim();
                // Built-in styles with a lowercase first letter are capitalised. A "toc " prefix
                // becomes "TOC ", so "toc 2" gives "TOC 2".
                if (definition.Sti == 0)
                    name = "Normal";
                else if (definition.Sti < 4094 && name.Length > 0 && char.IsLower(name[0]))
                    name = name.StartsWith("toc ") ? "TOC " + name.Substring(4) : CapitalizeWords(name);
                // The kind digit prefix lets a paragraph style and a character style share a name,
                // and the check ignores case. An empty or repeated name becomes "Style" plus the
                // index, for example "Style12".
                if (name.Length == 0 || !used.Add(definition.Kind + name))
                    name = "Style" + i;
                Style style = definition.Kind == 1 ? new WParagraphStyle(m_doc) : (Style)new WCharacterStyle(m_doc);
                style.Name = m_styleNames[i] = name;
                style.IsCustom = definition.Sti >= 4094;
                styles[i] = style;
                m_doc.Styles.Add(style);
            }
            // Base and next links are set in a second pass, because they may point at styles
            // defined later in the sheet.
            for (int i = 0; i < styles.Length; i++)
            {
                if (styles[i] == null)
                    continue;
                string baseName = GetStyleName(definitions[i].BaseIndex);
                if (baseName != null)
                    styles[i].ApplyBaseStyle(baseName);
                if (styles[i] is WParagraphStyle && GetStyleName(definitions[i].NextIndex) != null)
                    (styles[i] as WParagraphStyle).NextStyle = GetStyleName(definitions[i].NextIndex);
            }
            // The applied flags make each style's properties be applied once, even when it is
            // reached first as another style's base.
            bool[] applied = new bool[styles.Length];
            for (int i = 0; i < styles.Length; i++)
                ApplyStyleProperties(definitions, styles, applied, i);
            // The three default fonts set the ASCII, far-east and non-far-east font keys in order.
            // A font that does not resolve leaves its key unset.
            string[] fonts = { GetFont(sheet.DefaultFonts[0]), GetFont(sheet.DefaultFonts[1]), GetFont(sheet.DefaultFonts[2]) };
            int[] keys = { WCharacterFormat.FontNameAsciiKey, WCharacterFormat.FontNameFarEastKey, WCharacterFormat.FontNameNonFarEastKey };
            for (int i = 0; i < 3; i++)
                if (fonts[i] != null)
                    m_doc.DefCharFormat.SetPropertyValue(keys[i], fonts[i]);
            m_doc.HasStyleSheets = true;
        }

        /// <summary>
        /// Uppercases the first character and every character after a space. For example, "table of
        /// figures" becomes "Table Of Figures".
        /// </summary>
        private static string CapitalizeWords(string name)
        {
            StringBuilder result = new StringBuilder(name);
            for (int i = 0; i < result.Length; i++)
                if (i == 0 || result[i - 1] == ' ')
                    result[i] = char.ToUpperInvariant(result[i]);
            return result.ToString();
        }

        /// <summary>Applies a style's own properties after those of the style it is based on (toggles depend on them).</summary>
        private void ApplyStyleProperties(List<StyleSheet.StyleDefinition> definitions, Style[] styles, bool[] applied, int i)
        {
            // A base index out of range ends the recursion. Setting the flag before recursing
            // stops a base chain that loops back on itself.
            if (i < 0 || i >= styles.Length || styles[i] == null || applied[i])
                return;
            applied[i] = true;
            ApplyStyleProperties(definitions, styles, applied, definitions[i].BaseIndex);
            byte[] paragraph = definitions[i].ParagraphProperties, character = definitions[i].CharacterProperties;
            // Paragraph properties skip their first 2 bytes, and are only read when something
            // follows those bytes.
            if (styles[i] is WParagraphStyle && paragraph != null && paragraph.Length > 2)
                ApplyParagraphSprms((styles[i] as WParagraphStyle).ParagraphFormat, (styles[i] as WParagraphStyle).ListFormat, Sprm.Parse(paragraph, 2, paragraph.Length - 2));
            if (character != null)
                ApplyCharacterSprms(styles[i].CharacterFormat, Sprm.Parse(character, 0, character.Length));
        }

        #endregion

        #region Lists

        /// <summary>Reads the list definitions (PlfLst) as list styles and the list instances (PlfLfo) with their overrides.</summary>
        private void ReadLists()
        {
            int fc = m_fib.Fc(Fib.PlfLst);
            Dictionary<int, string> names = new Dictionary<int, string>();
            if (m_fib.Lcb(Fib.PlfLst) >= 2)
            {
                // A 16-bit count is followed by 28-byte list records. The level data for all lists
                // follows the last record; for example, a count of 2 puts the first level at fc +
                // 58.
                int count = BitConverter.ToInt16(m_table, fc), levels = fc + 2 + count * 28;
                for (int i = 0; i < count; i++)
                {
                    // The first 4 bytes are the list id. Printing it as unsigned makes the name
                    // positive even for negative ids.
                    int lstf = fc + 2 + i * 28, lsid = BitConverter.ToInt32(m_table, lstf);
                    ListStyle list = new ListStyle(m_doc, "List_" + (uint)lsid);
                    // Bit 1 of byte 26 means one level, otherwise nine. The level cursor carries
                    // on from list to list, so the lists' level data is read in sequence.
                    for (int l = 0; l < ((m_table[lstf + 26] & 1) != 0 ? 1 : 9); l++)
                        levels = ReadListLevel(levels, list.Levels[l]);
                    names[lsid] = list.Name;
                    m_doc.ListStyles.Add(list);
                }
            }
            fc = m_fib.Fc(Fib.PlfLfo);
            if (m_fib.Lcb(Fib.PlfLfo) < 4)
                return;
            // A 32-bit count is followed by 16-byte instance records, and the override data for
            // all instances follows the last record.
            int instances = BitConverter.ToInt32(m_table, fc), pos = fc + 4 + instances * 16;
            for (int i = 0; i < instances; i++)
            {
                // Byte 12 holds the number of level overrides, and the first 4 bytes hold the list
                // id that is resolved to a list style name.
                int lfo = fc + 4 + i * 16, levelCount = m_table[lfo + 12];
                names.TryGetValue(BitConverter.ToInt32(m_table, lfo), out string listName);
                ListOverrideStyle overrides = null;
                // The 4 bytes that come before each instance's override entries are skipped.
                pos += 4;
                for (int l = 0; l < levelCount && pos + 8 <= m_table.Length; l++)
                {
                    // Each entry has a 4-byte start value and 4-byte flags. The level is the low 4
                    // bits. Bit 0x10 sets a start-at override, and bit 0x20 means a full level
                    // record follows.
                    int start = BitConverter.ToInt32(m_table, pos), flags = BitConverter.ToInt32(m_table, pos + 4), level = flags & 0xF;
                    pos += 8;
                    // The override set is created only when the instance has at least one entry.
                    if (overrides == null)
                        overrides = new ListOverrideStyle("LfoStyle_" + (i + 1), listName);
                    if ((flags & 0x10) != 0)
                        overrides.StartAtOverrides[level] = start;
                    if ((flags & 0x20) != 0)
                    {
                        WListLevel listLevel = new WListLevel(null, level);
                        pos = ReadListLevel(pos, listLevel);
                        overrides.LevelOverrides[level] = listLevel;
                    }
                }
                if (overrides != null && listName != null)
                    m_doc.ListOverrides.Add(overrides);
                // An entry is added for every instance, even an unresolved one, so that position i
                // + 1 keeps matching instance number i + 1.
                m_instanceLists.Add(listName);
                m_instanceOverrides.Add(overrides != null && listName != null ? overrides.Name : null);
            }
        }

        /// <summary>Reads a LVL at a position of the table stream into a level; returns the position after it.</summary>
        private int ReadListLevel(int pos, WListLevel level)
        {
            // A truncated record moves the cursor to the end of the stream, so later level reads
            // stop at once.
            if (pos + 28 > m_table.Length)
                return m_table.Length;
            // Layout: the start value is at 0, the number format at 4, flags at 5, the follow
            // character at 15, the character and paragraph property sizes at 24 and 25, and the
            // restart level at 26.
            int flags = m_table[pos + 5], chpx = m_table[pos + 24], papx = m_table[pos + 25];
            level.StartAt = BitConverter.ToInt32(m_table, pos);
            level.PatternType = GetPatternType(m_table[pos + 4]);
            level.NumberAlignment = (flags & 3) == 1 ? ListNumberAlignment.Center : (flags & 3) == 2 ? ListNumberAlignment.Right : ListNumberAlignment.Left;
            level.IsLegalStyleNumbering = (flags & 4) != 0;
            if ((flags & 8) != 0)
                level.RestartLevel = m_table[pos + 26] - 1;
            // 1 gives a space and 2 gives nothing; every other value gives a tab.
            level.FollowCharacter = m_table[pos + 15] == 1 ? LevelFollowCharacter.Space : m_table[pos + 15] == 2 ? LevelFollowCharacter.Nothing : LevelFollowCharacter.Tab;
            pos += 28;
            // The paragraph properties come before the character properties in the stream.
            ApplyParagraphSprms(level.ParagraphFormat, null, Sprm.Parse(m_table, pos, papx));
            ApplyCharacterSprms(level.CharacterFormat, Sprm.Parse(m_table, pos + papx, chpx));
            pos += papx + chpx;
            // The number text is a 16-bit length followed by that many UTF-16 characters.
            int chars = pos + 2 <= m_table.Length ? BitConverter.ToUInt16(m_table, pos) : 0;
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < chars && pos + 4 + i * 2 <= m_table.Length; i++)
            {
                char c = (char)BitConverter.ToUInt16(m_table, pos + 2 + i * 2);
                // A character below 9 marks where a level number goes: 0 becomes "%1" and 1
                // becomes "%2", so the text "\0." becomes "%1.". Bullet levels keep the raw
                // characters.
                if (c < 9 && level.PatternType != ListPatternType.Bullet)
                    text.Append('%').Append((char)('1' + c));
                else
                    text.Append(c);
            }
            level.NumberFormat = text.ToString();
            // The position after the text comes from the declared length, even if reading stopped
            // early at the end of the stream.
            return pos + 2 + chars * 2;
        }

        /// <summary>
        /// Number format codes 0 and any code not listed both map to Arabic.
        /// </summary>
        private static ListPatternType GetPatternType(int nfc)
        {
            switch (nfc)
            {
                case 1: return ListPatternType.UpRoman;
                case 2: return ListPatternType.LowRoman;
                case 3: return ListPatternType.UpLetter;
                case 4: return ListPatternType.LowLetter;
                case 5: return ListPatternType.Ordinal;
                case 6: return ListPatternType.Number;
                case 7: return ListPatternType.OrdinalText;
                case 22: return ListPatternType.LeadingZero;
                case 23: return ListPatternType.Bullet;
                case 255: return ListPatternType.None;
                default: return ListPatternType.Arabic;
            }
        }

        /// <summary>Puts a paragraph (or style) into the list instance numbered from 1; 0 and below remove it from lists.</summary>
        private void ApplyListInstance(WListFormat list, int instance)
        {
            // Instance numbers start at 1. Zero, negative, too-large and unresolved instances all
            // remove the list.
            if (instance <= 0 || instance > m_instanceLists.Count || m_instanceLists[instance - 1] == null)
            {
                list.RemoveList();
                return;
            }
            list.ApplyStyle(m_instanceLists[instance - 1]);
            // The override style name may be null when the instance had no overrides.
            list.LFOStyleName = m_instanceOverrides[instance - 1];
        }

        #endregion
    }
}
