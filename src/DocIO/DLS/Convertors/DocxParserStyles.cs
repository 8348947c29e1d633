/*
 * Reads the styles and numbering parts of a .docx into the document model. Style elements become
 * paragraph, character or table styles. Their based-on, next and linked ids are kept raw until
 * every style is read, because StyleNameId only maps ids to display names as styles arrive.
 * Numbering is read in layers: picture bullets feed list levels, abstract lists become list styles
 * keyed by id, and each num maps a numId to one of them plus an optional override style.
 * ApplyNumbering depends on m_numListNames and m_numOverrideNames, which ParseNumberings fills.
 */
using System.Collections.Generic;
using System.Xml;

namespace Syncfusion.DocIO.DLS.Convertors
{
    /// <summary>The .docx reader: styles and numbering definitions.</summary>
    internal partial class DocxParser
    {
        /// <summary>
        /// Name of the table style marked default in styles.xml. UpdateTableBorders gives it to
        /// tables that name no valid table style, and it stays null when no table style is marked
        /// default.
        /// </summary>
        private string m_defaultTableStyleName;
        /// <summary>
        /// Maps an abstractNumId to its list style. After numStyleLink resolution, an id can point
        /// at the list of a different abstractNum.
        /// </summary>
        private readonly Dictionary<string, ListStyle> m_abstractLists = new Dictionary<string, ListStyle>();
        /// <summary>
        /// Maps a numId to the name of the list style it uses. Only nums whose abstractNumId was
        /// found get an entry, and ApplyNumbering treats a missing numId like "0".
        /// </summary>
        private readonly Dictionary<string, string> m_numListNames = new Dictionary<string, string>();
        /// <summary>
        /// Maps a numId to the name of its list override style; there is an entry only for nums
        /// with at least one lvlOverride.
        /// </summary>
        private readonly Dictionary<string, string> m_numOverrideNames = new Dictionary<string, string>();
        /// <summary>
        /// Maps a numPicBulletId to a picture holding the bullet image. ParseListLevel looks ids up
        /// here, so bullets must be read before the levels that use them.
        /// </summary>
        private readonly Dictionary<string, WPicture> m_picBullets = new Dictionary<string, WPicture>();

        #region Styles

        /// <summary>Reads styles.xml: document defaults and styles; base, next and linked styles are joined at the end.</summary>
        private void ParseStyles(XmlReader reader)
        {
            // Each entry is {style name, basedOn id, next id, link id}. Resolution waits until the
            // loop ends because a style may refer to an id defined later in the file.
            List<string[]> links = new List<string[]>();
            foreach (string name in Children(reader))
            {
                if (name == "docDefaults")
                {
                    // docDefaults holds rPrDefault and pPrDefault, whose rPr or pPr child fills
                    // the document-wide defaults.
                    foreach (string defaults in Children(reader))
                    {
                        foreach (string properties in Children(reader))
                        {
                            if (properties == "rPr")
                                ParseCharacterFormat(reader, m_doc.DefCharFormat, null);
                            else if (properties == "pPr")
                                ParseParagraphFormat(reader, m_doc.DefParaFormat);
                        }
                    }
                }
                else if (name == "style")
                    ParseStyle(reader, links);
            }
            // Ids become display names through StyleNameId, and an id that was never defined
            // leaves that relation unset. A style that was not added because its name already
            // existed is found here by name, so the relations land on the existing style.
            foreach (string[] link in links)
            {
                Style style = m_doc.Styles.FindByName(link[0]);
                string baseName = link[1] != null && StyleNameId.ContainsKey(link[1]) ? StyleNameId[link[1]] : null;
                if (baseName != null && style != null)
                {
                    style.ApplyBaseStyle(baseName);
                    // Table styles also copy the formats of their base table style, not only its
                    // name.
                    if (style is WTableStyle && m_doc.Styles.FindByName(baseName) is WTableStyle)
                        (style as WTableStyle).ImportBase(m_doc.Styles.FindByName(baseName) as WTableStyle);
                }
                if (style is WParagraphStyle && link[2] != null && StyleNameId.ContainsKey(link[2]))
                    (style as WParagraphStyle).NextStyle = StyleNameId[link[2]];
                if (style is WParagraphStyle && link[3] != null && StyleNameId.ContainsKey(link[3]))
                    (style as WParagraphStyle).LinkStyle = StyleNameId[link[3]];
            }
        }

        private void ParseStyle(XmlReader reader, List<string[]> links)
        {
            // The type decides the class: "character" and "table" get their own classes,
            // "numbering" styles are skipped entirely, and any other or missing type becomes a
            // paragraph style.
            string type = Attr(reader, "type"), id = Attr(reader, "styleId");
            // The style counts as default only when the attribute is present and true.
            bool isDefault = Attr(reader, "default") != null && GetBoolValue(Attr(reader, "default"));
            Style style = type == "character" ? new WCharacterStyle(m_doc) : type == "table" ? new WTableStyle(m_doc) : type == "numbering" ? null : (Style)new WParagraphStyle(m_doc);
            if (style == null)
                return;
            style.StyleIdName = id;
            style.IsCustom = GetBoolValue(Attr(reader, "customStyle") ?? "0");
            // Same layout as the entries in ParseStyles' links list; slot 0 is filled once the
            // final name is known.
            string[] link = new string[4];
            foreach (string name in Children(reader))
            {
                string val = Attr(reader, "val");
                switch (name)
                {
                    // Without a val the id is used as the name, and lower-case built-in names get
                    // their capitals.
                    case "name": style.Name = GetBuiltInStyleName(val ?? id); break;
                    case "basedOn": link[1] = val; break;
                    case "next": link[2] = val; break;
                    case "link": link[3] = val; break;
                    case "semiHidden":
                    // Both semiHidden and hidden set IsSemiHidden.
                    case "hidden": style.IsSemiHidden = GetBooleanValue(reader, W); break;
                    case "rPr": ParseCharacterFormat(reader, style.CharacterFormat, null); break;
                    // Only paragraph and table styles take paragraph formatting; a pPr on a
                    // character style is ignored.
                    case "pPr":
                        if (style is WParagraphStyle)
                            ParseParagraphFormat(reader, (style as WParagraphStyle).ParagraphFormat);
                        else if (style is WTableStyle)
                            ParseParagraphFormat(reader, (style as WTableStyle).ParagraphFormat);
                        break;
                    case "tblPr":
                        if (style is WTableStyle)
                            ParseTableFormat(reader, (style as WTableStyle).TableFormat, null);
                        break;
                    case "trPr":
                        if (style is WTableStyle)
                            ParseRowFormat(reader, (style as WTableStyle).TableFormat, null);
                        break;
                    case "tcPr":
                        if (style is WTableStyle)
                            ParseCellFormat(reader, (style as WTableStyle).CellFormat, null);
                        break;
                    case "tblStylePr":
                        if (style is WTableStyle)
                            ParseConditionalFormat(reader, style as WTableStyle);
                        break;
                }
            }
            // With no name element at all, the styleId becomes the name.
            if (style.Name == null)
                style.Name = id;
            // Registered even when the style is not added below, so references to this id still
            // resolve to the name.
            if (id != null)
                StyleNameId[id] = style.Name;
            if (isDefault && style is WTableStyle)
                m_defaultTableStyleName = style.Name;
            link[0] = style.Name;
            links.Add(link);
            // A style whose name and type already exist is not added again; the earlier one is
            // kept.
            if (m_doc.Styles.FindByName(style.Name, style.StyleType) == null)
                m_doc.Styles.Add(style);
        }

        /// <summary>Reads a tblStylePr: the formats a table style gives to its first row, banded rows ...</summary>
        private void ParseConditionalFormat(XmlReader reader, WTableStyle style)
        {
            // When GetConditionalFormat returns null for a type, the whole tblStylePr is skipped.
            ConditionalFormat format = style.GetConditionalFormat(Attr(reader, "type"));
            if (format == null)
                return;
            foreach (string name in Children(reader))
            {
                switch (name)
                {
                    case "pPr": ParseParagraphFormat(reader, format.ParagraphFormat); break;
                    case "rPr": ParseCharacterFormat(reader, format.CharacterFormat, null); break;
                    case "tblPr": ParseTableFormat(reader, format.TableFormat, null); break;
                    case "trPr": ParseRowFormat(reader, format.TableFormat, null); break;
                    case "tcPr": ParseCellFormat(reader, format.CellFormat, null); break;
                }
            }
        }

        /// <summary>Built-in names stored in lower case ("heading 1", "toc 2") get the capitals Word shows.</summary>
        private static string GetBuiltInStyleName(string name)
        {
            // Names that do not begin with a lower-case letter are returned unchanged, e.g.
            // "Normal" or custom names.
            if (string.IsNullOrEmpty(name) || !char.IsLower(name[0]))
                return name;
            // "toc 2" becomes "TOC 2" rather than "Toc 2".
            if (name.StartsWith("toc "))
                return "TOC " + name.Substring(4);
            // Every word gets an upper-case first letter: "heading 1" becomes "Heading 1", and
            // "table of figures" becomes "Table Of Figures".
            string[] words = name.Split(' ');
            for (int i = 0; i < words.Length; i++)
            {
                if (words[i].Length > 0)
                    words[i] = char.ToUpperInvariant(words[i][0]) + words[i].Substring(1);
            }
            return string.Join(" ", words);
        }

        #endregion

        #region Numbering

        /// <summary>Reads numbering.xml: picture bullets, abstract lists (as list styles) and numbering instances.</summary>
        private void ParseNumberings(XmlReader reader)
        {
            // m_currentFile names numbering.xml while this part is read and is put back at the
            // end.
            string file = m_currentFile;
            m_currentFile = "numbering.xml";
            // numStyleLinks maps an abstractNumId to the numbering style named in its
            // numStyleLink. styleLinks maps the style named in a styleLink to the abstract list
            // carrying it. They are matched after the loop because either side may come first.
            Dictionary<string, string> numStyleLinks = new Dictionary<string, string>();
            Dictionary<string, ListStyle> styleLinks = new Dictionary<string, ListStyle>();
            // Each entry is {numId, abstractNumId}. Entries are resolved to list names only after
            // all abstract lists exist.
            List<string[]> nums = new List<string[]>();
            foreach (string name in Children(reader))
            {
                string id;
                switch (name)
                {
                    case "numPicBullet":
                        id = Attr(reader, "numPicBulletId");
                        ImageRecord image;
                        // The bullet's subtree is scanned for the first r:embed or r:id. The image
                        // is stored only when both the bullet id and the image are found.
                        using (XmlReader bullet = reader.ReadSubtree())
                            image = GetImage(CurrentRelations, FindRelationId(bullet));
                        if (id != null && image != null)
                        {
                            WPicture picture = new WPicture(m_doc);
                            picture.ImageBytes = image.ImageBytes;
                            m_picBullets[id] = picture;
                        }
                        break;
                    case "abstractNum":
                        id = Attr(reader, "abstractNumId");
                        // The list starts as "AbstractNumber_" plus the id; a name element below
                        // may replace that.
                        ListStyle list = new ListStyle(m_doc, "AbstractNumber_" + id);
                        foreach (string child in Children(reader))
                        {
                            if (child == "lvl")
                            {
                                int level = ToInt(Attr(reader, "ilvl"));
                                // Only levels 0 to 8 are read into Levels; other ilvl values are
                                // skipped.
                                if (level >= 0 && level < 9)
                                    ParseListLevel(reader, list.Levels[level]);
                            }
                            else if (child == "styleLink")
                                styleLinks[Attr(reader, "val") ?? string.Empty] = list;
                            else if (child == "numStyleLink")
                                numStyleLinks[id] = Attr(reader, "val");
                            else if (child == "name" && Attr(reader, "val") != null && m_doc.ListStyles.FindByName(Attr(reader, "val")) == null)
                                list.Name = Attr(reader, "val");
                        }
                        // An abstractNum without an id is read but not kept.
                        if (id != null)
                        {
                            m_abstractLists[id] = list;
                            m_doc.ListStyles.Add(list);
                        }
                        break;
                    case "num":
                        ParseNum(reader, nums);
                        break;
                }
            }
            // An abstract list that only points at a numbering style is removed from the list
            // styles. Its id is redirected to the list carrying that style, so nums using either
            // id share one list.
            foreach (KeyValuePair<string, string> link in numStyleLinks)
            {
                if (link.Value != null && styleLinks.ContainsKey(link.Value))
                {
                    m_doc.ListStyles.Remove(m_abstractLists[link.Key]);
                    m_abstractLists[link.Key] = styleLinks[link.Value];
                }
            }
            // A num whose abstractNumId matches nothing gets no entry, so ApplyNumbering removes
            // the list for it.
            foreach (string[] num in nums)
            {
                if (m_abstractLists.ContainsKey(num[1]))
                    m_numListNames[num[0]] = m_abstractLists[num[1]].Name;
            }
            // ParseNum stored abstractNumIds in ListStyleName; here they become list style names,
            // so an override holding "3" gets e.g. "AbstractNumber_3".
            foreach (ListOverrideStyle style in m_doc.ListOverrides)
            {
                if (m_abstractLists.ContainsKey(style.ListStyleName))
                    style.ListStyleName = m_abstractLists[style.ListStyleName].Name;
            }
            m_currentFile = file;
        }

        /// <summary>Reads a w:num: its abstract list and level overrides (kept as a list override style).</summary>
        private void ParseNum(XmlReader reader, List<string[]> nums)
        {
            string numId = Attr(reader, "numId");
            // Slot 1 holds the abstractNumId and stays empty until that element is read.
            string[] num = { numId, string.Empty };
            ListOverrideStyle overrides = null;
            foreach (string name in Children(reader))
            {
                if (name == "abstractNumId")
                    num[1] = Attr(reader, "val") ?? string.Empty;
                else if (name == "lvlOverride")
                {
                    int level = ToInt(Attr(reader, "ilvl"));
                    if (overrides == null)
                        overrides = new ListOverrideStyle("LfoStyle_" + numId, num[1]);
                    foreach (string child in Children(reader))
                    {
                        // A startOverride and a replacement lvl are each kept per level in the
                        // override style.
                        if (child == "startOverride")
                            overrides.StartAtOverrides[level] = ToInt(Attr(reader, "val"));
                        else if (child == "lvl")
                        {
                            WListLevel listLevel = new WListLevel(null, level);
                            ParseListLevel(reader, listLevel);
                            overrides.LevelOverrides[level] = listLevel;
                        }
                    }
                }
            }
            // A num without a numId leaves no trace, and its overrides are dropped.
            if (numId == null)
                return;
            nums.Add(num);
            if (overrides != null)
            {
                overrides.ListStyleName = num[1];
                m_doc.ListOverrides.Add(overrides);
                m_numOverrideNames[numId] = overrides.Name;
            }
        }

        private void ParseListLevel(XmlReader reader, WListLevel level)
        {
            foreach (string name in Children(reader))
            {
                string val = Attr(reader, "val");
                switch (name)
                {
                    case "start": level.StartAt = ToInt(val); break;
                    case "numFmt": level.PatternType = GetPatternType(val); break;
                    // The value is stored one lower than in the file: lvlRestart 1 becomes 0, and
                    // 0 becomes -1.
                    case "lvlRestart": level.RestartLevel = ToInt(val) - 1; break;
                    // A known style id becomes its display name, which needs the styles to be read
                    // first. Unknown ids are kept as written.
                    case "pStyle": level.ParaStyleName = val != null && StyleNameId.ContainsKey(val) ? StyleNameId[val] : val; break;
                    case "isLgl": level.IsLegalStyleNumbering = GetBooleanValue(reader, W); break;
                    // Anything other than "space" or "nothing", including a missing value, means a
                    // tab.
                    case "suff": level.FollowCharacter = val == "space" ? LevelFollowCharacter.Space : val == "nothing" ? LevelFollowCharacter.Nothing : LevelFollowCharacter.Tab; break;
                    case "lvlText": level.NumberFormat = val ?? string.Empty; break;
                    case "lvlPicBulletId":
                        // An id with no matching numPicBullet leaves the level without a picture.
                        if (val != null && m_picBullets.ContainsKey(val))
                            level.PicBullet = m_picBullets[val];
                        break;
                    // "end" is treated like "right"; any other or missing value gives left
                    // alignment.
                    case "lvlJc": level.NumberAlignment = val == "center" ? ListNumberAlignment.Center : val == "right" || val == "end" ? ListNumberAlignment.Right : ListNumberAlignment.Left; break;
                    case "pPr": ParseParagraphFormat(reader, level.ParagraphFormat); break;
                    case "rPr": ParseCharacterFormat(reader, level.CharacterFormat, null); break;
                }
            }
        }

        private static ListPatternType GetPatternType(string numFmt)
        {
            switch (numFmt)
            {
                case "decimal": return ListPatternType.Arabic;
                case "upperRoman": return ListPatternType.UpRoman;
                case "lowerRoman": return ListPatternType.LowRoman;
                case "upperLetter": return ListPatternType.UpLetter;
                case "lowerLetter": return ListPatternType.LowLetter;
                case "ordinal": return ListPatternType.Ordinal;
                case "cardinalText": return ListPatternType.Number;
                case "ordinalText": return ListPatternType.OrdinalText;
                case "decimalZero": return ListPatternType.LeadingZero;
                case "bullet": return ListPatternType.Bullet;
                case "none": return ListPatternType.None;
                // A missing numFmt counts as decimal.
                case null: return ListPatternType.Arabic;
                // Other decimal variants such as "decimalEnclosedCircle" are read as Arabic, and
                // every remaining format maps to FarEast.
                default: return numFmt.StartsWith("decimal") ? ListPatternType.Arabic : ListPatternType.FarEast;
            }
        }

        /// <summary>Applies a numPr (numId, ilvl) to a list format; numId 0 removes the list.</summary>
        private void ApplyNumbering(WListFormat listFormat, string numId, int level)
        {
            if (listFormat == null)
                return;
            // A null numId leaves the list itself alone, so only the level can change.
            if (numId != null)
            {
                // A numId of "0", or one that ParseNumberings did not map, removes the numbering
                // and marks the list as empty.
                if (numId == "0" || !m_numListNames.ContainsKey(numId))
                {
                    listFormat.RemoveList();
                    listFormat.IsEmptyList = true;
                }
                else
                {
                    listFormat.ApplyStyle(m_numListNames[numId]);
                    // Nums without a lvlOverride clear any earlier override name.
                    listFormat.LFOStyleName = m_numOverrideNames.ContainsKey(numId) ? m_numOverrideNames[numId] : null;
                }
            }
            // A negative level means no ilvl was given, and the current level is kept.
            if (level >= 0)
                listFormat.ListLevelNumber = level;
        }

        /// <summary>The first relationship id (r:id, r:embed) in the reader's element.</summary>
        private string FindRelationId(XmlReader reader)
        {
            // The check runs before the first Read, so the starting element itself counts, and on
            // each element r:embed wins over r:id. The reader is left on the match, or at the end
            // when null is returned.
            do
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    string id = reader.GetAttribute("embed", R) ?? reader.GetAttribute("id", R);
                    if (id != null)
                        return id;
                }
            }
            while (reader.Read());
            return null;
        }

        #endregion
    }
}
