/*
 * Reads WordprocessingML property elements from an XmlReader and writes them onto the document
 * model. Run properties go onto a WCharacterFormat, paragraph properties onto a WParagraphFormat,
 * and section properties onto a WSection and its WPageSetup, with shared readers for borders,
 * shading and tabs. The container readers walk child elements with Children and read each child's
 * attributes through Attr; the leaf readers only read attributes of the element the reader is on.
 * Attribute text becomes model values through Measure with a per-attribute scale, and through
 * small string-to-enum mappers whose missing or unknown input falls to a default.
 * ParseParagraphFormat can call ParseCharacterFormat for the paragraph mark and
 * ParseSectionProperties for a section break, which may append a new section to the document.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using Syncfusion.Layouting;

namespace Syncfusion.DocIO.DLS.Convertors
{
    /// <summary>The .docx reader: run, paragraph, section, border and shading properties.</summary>
    internal partial class DocxParser
    {
        /// <summary>
        /// Built on the first rStyle, keyed by style name with the number of StyleNameId entries
        /// that map to that name. It is not rebuilt afterwards, so it reflects StyleNameId as it
        /// stood at that first use.
        /// </summary>
        private Dictionary<string, int> m_styleNameCounts;

        #region Character format

        /// <summary>Reads an rPr into the format; the reader stops on the rPr end tag.</summary>
        private void ParseCharacterFormat(XmlReader reader, WCharacterFormat format, ParagraphItemCollection paraItems)
        {
            // Children yields each child element name while the reader sits on that element, which
            // is why Attr(reader, ...) inside the loop reads the current child's attributes.
            foreach (string name in Children(reader))
            {
                // val is read once per child before the switch; elements without a val attribute
                // get null here, and each case decides whether null is acceptable.
                string val = Attr(reader, "val");
                switch (name)
                {
                    case "rStyle":
                        // Only style ids present in StyleNameId are applied; an unknown id leaves
                        // CharStyleName untouched rather than storing the raw id.
                        if (val != null && StyleNameId.ContainsKey(val))
                        {
                            format.CharStyleName = StyleNameId[val];
                            if (m_styleNameCounts == null)
                                m_styleNameCounts = CountOccurrencesOfValue(new List<string>(StyleNameId.Values));
                            // When two or more ids share one style name, the id itself is also
                            // kept so the style can be told apart. For example, ids "A" and "B"
                            // both mapping to "Emphasis" give a count of 2, so CharStyleId becomes
                            // val.
                            if (m_styleNameCounts[format.CharStyleName] > 1)
                                format.CharStyleId = val;
                        }
                        break;
                    case "rFonts": ParseFonts(reader, format); break;
                    // The on/off toggles pass the reader and W to GetBooleanValue rather than
                    // using val, so their value comes from the current element.
                    case "b": format.Bold = GetBooleanValue(reader, W); break;
                    case "bCs": format.BoldBidi = GetBooleanValue(reader, W); break;
                    case "i": format.Italic = GetBooleanValue(reader, W); break;
                    case "iCs": format.ItalicBidi = GetBooleanValue(reader, W); break;
                    case "caps": format.AllCaps = GetBooleanValue(reader, W); break;
                    case "smallCaps": format.SmallCaps = GetBooleanValue(reader, W); break;
                    case "strike": format.Strikeout = GetBooleanValue(reader, W); break;
                    case "dstrike": format.DoubleStrike = GetBooleanValue(reader, W); break;
                    case "outline": format.OutLine = GetBooleanValue(reader, W); break;
                    case "shadow": format.Shadow = GetBooleanValue(reader, W); break;
                    case "emboss": format.Emboss = GetBooleanValue(reader, W); break;
                    case "imprint": format.Engrave = GetBooleanValue(reader, W); break;
                    case "vanish": format.Hidden = GetBooleanValue(reader, W); break;
                    case "noProof": format.NoProof = GetBooleanValue(reader, W); break;
                    case "snapToGrid": format.SnapToGrid = GetBooleanValue(reader, W); break;
                    case "rtl": format.Bidi = GetBooleanValue(reader, W); break;
                    case "cs": format.ComplexScript = GetBooleanValue(reader, W); break;
                    // A color element without val is skipped, so an existing TextColor is kept.
                    case "color":
                        if (val != null)
                            format.TextColor = GetColorValue(val);
                        break;
                    // sz is in half-points in WordprocessingML, hence the scale of 2: sz="24"
                    // gives a 12-point font. szCs, position and kern use the same unit.
                    case "sz": format.FontSize = Measure(val, 2); break;
                    case "szCs": format.FontSizeBidi = Measure(val, 2); break;
                    // GetHighlightColor returns Color.Empty for "none" or any unlisted name.
                    case "highlight": format.HighlightColor = GetHighlightColor(val); break;
                    case "u":
                        // The style and the colour come from the same element. A colour with a
                        // missing val still sets UnderlineColor while the style falls to None.
                        format.UnderlineStyle = GetUnderlineStyle(val);
                        if (Attr(reader, "color") != null)
                            format.UnderlineColor = GetColorValue(Attr(reader, "color"));
                        break;
                    // Only the two named values are honoured; "baseline", a missing val or
                    // anything else clears sub/superscript.
                    case "vertAlign": format.SubSuperScript = val == "superscript" ? SubSuperScript.SuperScript : val == "subscript" ? SubSuperScript.SubScript : SubSuperScript.None; break;
                    case "position": format.Position = Measure(val, 2); break;
                    // Character spacing is in twentieths of a point, so "40" gives 2 points; a
                    // negative value condenses the text.
                    case "spacing": format.CharacterSpacing = Measure(val, 20); break;
                    // The scale may carry a trailing percent sign, which is stripped before
                    // measuring: "150%" becomes "150" and Scaling 150. With no val the scale is
                    // reset to 100.
                    case "w": format.Scaling = val == null ? 100 : Measure(val.TrimEnd('%'), 1); break;
                    case "kern": format.Kern = Measure(val, 2); break;
                    // ParseShading returns the pattern and hands back both colours; the fill
                    // becomes the text background and the pattern colour becomes ForeColor.
                    case "shd":
                        Color back, fore;
                        format.TextureStyle = ParseShading(reader, out back, out fore);
                        format.TextBackgroundColor = back;
                        format.ForeColor = fore;
                        break;
                    // Each script's language is resolved separately to a locale id; missing or
                    // unrecognised tags give 0.
                    case "lang":
                        format.LocaleIdASCII = GetLocaleId(val);
                        format.LocaleIdFarEast = GetLocaleId(Attr(reader, "eastAsia"));
                        format.LocaleIdBidi = GetLocaleId(Attr(reader, "bidi"));
                        break;
                    case "ins":
                    case "del":
                    case "moveFrom":
                    case "moveTo":
                        // Called before the revision is created, because the creation right after
                        // reads m_revAuthorName and m_revDateTime.
                        UpdateRevAuthorInformation(reader, null);
                        // The four element names share one branch, so the final fallback to MoveTo
                        // can only be reached by moveTo.
                        RevisionType type = name == "ins" ? RevisionType.Insertions : name == "del" ? RevisionType.Deletions : name == "moveFrom" ? RevisionType.MoveFrom : RevisionType.MoveTo;
                        Revision revision = m_doc.CreateNewChildRevision(type, m_revAuthorName, m_revDateTime, null);
                        format.Revisions.Add(revision);
                        // A format with no owner yet gets only the revision entry; when an owner
                        // exists it is added to the revision's range.
                        if (format.OwnerBase != null)
                            revision.Range.Add(format.OwnerBase);
                        break;
                    case "rPrChange":
                        UpdateRevAuthorInformation(reader, null);
                        // A property change is recorded as a Formatting revision with nothing
                        // added to its range, unlike the ins/del branch above.
                        format.Revisions.Add(m_doc.CreateNewChildRevision(RevisionType.Formatting, m_revAuthorName, m_revDateTime, null));
                        break;
                }
            }
        }

        private void ParseFonts(XmlReader reader, WCharacterFormat format)
        {
            // The index of each slot selects the target property in the switch below, so this
            // array and the cases must stay aligned.
            string[] names = { "ascii", "hAnsi", "eastAsia", "cs" };
            for (int i = 0; i < names.Length; i++)
            {
                // A theme reference wins over an explicit name: asciiTheme="minorHAnsi" with
                // ascii="Calibri" stores "minorHAnsi" as FontNameAscii. A missing or empty slot
                // leaves the existing name.
                string font = Attr(reader, names[i] + "Theme") ?? Attr(reader, names[i]);
                if (string.IsNullOrEmpty(font))
                    continue;
                switch (i)
                {
                    case 0: format.FontNameAscii = font; break;
                    case 1: format.FontNameNonFarEast = font; break;
                    case 2: format.FontNameFarEast = font; break;
                    case 3: format.FontNameBidi = font; break;
                }
            }
            // The hint changes only when the attribute exists; any value other than eastAsia or cs
            // becomes Default.
            string hint = Attr(reader, "hint");
            if (hint != null)
                format.IdctHint = hint == "eastAsia" ? FontHintType.EastAsia : hint == "cs" ? FontHintType.CS : FontHintType.Default;
        }

        /// <summary>
        /// Maps a language tag such as "en-US" to its LCID (1033) cast to short; null, empty or
        /// rejected names give 0.
        /// </summary>
        private static short GetLocaleId(string name)
        {
            if (string.IsNullOrEmpty(name))
                return 0;
            try
            {
                return (short)System.Globalization.CultureInfo.GetCultureInfo(name).LCID;
            }
            catch (ArgumentException)
            {
                // An unknown tag ends up here because CultureNotFoundException derives from
                // ArgumentException.
                return 0;
            }
        }

        /// <summary>
        /// Green is built as (0, 255, 0) because Color.Green in System.Drawing is (0, 128, 0),
        /// which is the value used for darkGreen.
        /// </summary>
        private static Color GetHighlightColor(string name)
        {
            switch (name)
            {
                case "black": return Color.Black;
                case "blue": return Color.Blue;
                case "cyan": return Color.Cyan;
                case "green": return Color.FromArgb(0, 255, 0);
                case "magenta": return Color.Magenta;
                case "red": return Color.Red;
                case "yellow": return Color.Yellow;
                case "white": return Color.White;
                case "darkBlue": return Color.DarkBlue;
                case "darkCyan": return Color.DarkCyan;
                case "darkGreen": return Color.FromArgb(0, 128, 0);
                case "darkMagenta": return Color.DarkMagenta;
                case "darkRed": return Color.DarkRed;
                case "darkYellow": return Color.FromArgb(128, 128, 0);
                case "darkGray": return Color.FromArgb(128, 128, 128);
                case "lightGray": return Color.FromArgb(192, 192, 192);
                default: return Color.Empty;
            }
        }

        private static UnderlineStyle GetUnderlineStyle(string val)
        {
            switch (val)
            {
                case "single": return UnderlineStyle.Single;
                case "words": return UnderlineStyle.Words;
                case "double": return UnderlineStyle.Double;
                case "thick": return UnderlineStyle.Thick;
                case "dotted": return UnderlineStyle.Dotted;
                case "dottedHeavy": return UnderlineStyle.DottedHeavy;
                case "dash": return UnderlineStyle.Dash;
                case "dashedHeavy": return UnderlineStyle.DashHeavy;
                case "dashLong": return UnderlineStyle.DashLong;
                case "dashLongHeavy": return UnderlineStyle.DashLongHeavy;
                case "dotDash": return UnderlineStyle.DotDash;
                case "dashDotHeavy": return UnderlineStyle.DotDashHeavy;
                case "dotDotDash": return UnderlineStyle.DotDotDash;
                case "dashDotDotHeavy": return UnderlineStyle.DotDotDashHeavy;
                case "wave": return UnderlineStyle.Wavy;
                case "wavyHeavy": return UnderlineStyle.WavyHeavy;
                case "wavyDouble": return UnderlineStyle.WavyDouble;
                default: return UnderlineStyle.None;
            }
        }

        #endregion

        #region Paragraph format

        /// <summary>Reads a pPr into the format; for a paragraph (or paragraph style) also its style, numbering,
        /// mark format and section break. The reader stops on the pPr end tag.</summary>
        private void ParseParagraphFormat(XmlReader reader, WParagraphFormat format)
        {
            // paragraph is null when the format belongs to something else, such as a style.
            // pStyle, rPr, pPrChange and sectPr are then ignored, while numPr can still reach a
            // paragraph style's list format.
            WParagraph paragraph = format.OwnerBase as WParagraph;
            foreach (string name in Children(reader))
            {
                string val = Attr(reader, "val");
                switch (name)
                {
                    case "pStyle":
                        // A known id is mapped through StyleNameId; otherwise the raw value is
                        // passed as the style name.
                        if (paragraph != null && val != null)
                            paragraph.ApplyStyle(StyleNameId.ContainsKey(val) ? StyleNameId[val] : val, false);
                        break;
                    case "keepNext": format.KeepFollow = GetBooleanValue(reader, W); break;
                    case "keepLines": format.Keep = GetBooleanValue(reader, W); break;
                    case "pageBreakBefore": format.PageBreakBefore = GetBooleanValue(reader, W); break;
                    case "widowControl": format.WidowControl = GetBooleanValue(reader, W); break;
                    case "suppressLineNumbers": format.SuppressLineNumbers = GetBooleanValue(reader, W); break;
                    case "suppressAutoHyphens": format.SuppressAutoHyphens = GetBooleanValue(reader, W); break;
                    case "contextualSpacing": format.ContextualSpacing = GetBooleanValue(reader, W); break;
                    case "mirrorIndents": format.MirrorIndents = GetBooleanValue(reader, W); break;
                    case "snapToGrid": format.SnapToGrid = GetBooleanValue(reader, W); break;
                    case "bidi": format.Bidi = GetBooleanValue(reader, W); break;
                    case "adjustRightInd": format.AdjustRightIndent = GetBooleanValue(reader, W); break;
                    case "wordWrap": format.WordWrap = GetBooleanValue(reader, W); break;
                    case "autoSpaceDE": format.AutoSpaceDE = GetBooleanValue(reader, W); break;
                    case "autoSpaceDN": format.AutoSpaceDN = GetBooleanValue(reader, W); break;
                    // Any value other than "none" turns tight wrap on, so "allLines" gives true.
                    case "textboxTightWrap": format.TextboxTightWrap = val != null && val != "none"; break;
                    case "outlineLvl": format.OutlineLevel = ToInt(val); break;
                    case "textAlignment":
                        // The codes are top 1, center 2, baseline 3 and bottom 4; "auto", null or
                        // unknown values give 0.
                        format.BaseLineAlignment = (byte)(val == "top" ? 1 : val == "center" ? 2 : val == "baseline" ? 3 : val == "bottom" ? 4 : 0);
                        break;
                    case "jc": format.HorizontalAlignment = GetAlignment(val); break;
                    case "numPr":
                        string numId = null;
                        // -1 marks a missing ilvl and null marks a missing numId; ApplyNumbering
                        // receives both as found.
                        int level = -1;
                        foreach (string child in Children(reader))
                        {
                            if (child == "numId")
                                numId = Attr(reader, "val");
                            else if (child == "ilvl")
                                level = ToInt(Attr(reader, "val"));
                        }
                        // The target is the paragraph's list format, else the paragraph style's,
                        // else null when the owner is neither.
                        ApplyNumbering(paragraph != null ? paragraph.ListFormat : format.OwnerBase is WParagraphStyle ? (format.OwnerBase as WParagraphStyle).ListFormat : null, numId, level);
                        break;
                    case "pBdr": ParseBorders(reader, format.Borders); break;
                    case "shd":
                        Color back, fore;
                        format.TextureStyle = ParseShading(reader, out back, out fore);
                        format.BackColor = back;
                        format.ForeColor = fore;
                        break;
                    case "tabs": ParseTabs(reader, format.Tabs); break;
                    case "spacing":
                        ParseSpacing(reader, format);
                        break;
                    case "ind":
                        ParseIndents(reader, format);
                        break;
                    case "framePr": ParseFrame(reader, format); break;
                    case "rPr":
                        // An rPr inside pPr describes the paragraph mark, so it goes to
                        // BreakCharacterFormat rather than to any run.
                        if (paragraph != null)
                            ParseCharacterFormat(reader, paragraph.BreakCharacterFormat, null);
                        break;
                    case "pPrChange":
                        if (paragraph != null)
                            paragraph.IsChangedPFormat = true;
                        break;
                    case "sectPr":
                        if (paragraph == null)
                            break;
                        if (paragraph.OwnerTextBody != null && paragraph.OwnerTextBody.Owner is BlockContentControl)
                        {
                            // Inside a block content control the sectPr is stored as raw XML in
                            // XmlProps instead of being parsed, and IsSDTHasSectionBreak is
                            // raised.
                            format.XmlProps["sectPr"] = ReadSingleNodeIntoStream(reader);
                            IsSDTHasSectionBreak = true;
                        }
                        else if (paragraph.OwnerTextBody != null && paragraph.OwnerTextBody.Owner is WSection)
                        {
                            WSection section = paragraph.OwnerTextBody.Owner as WSection;
                            // In a section body the properties describe the owning section and end
                            // it. The paragraph becomes its end mark, and if this is the
                            // document's last section a new one is appended so that following
                            // content lands there.
                            ParseSectionProperties(reader, section);
                            paragraph.SectionEndMark = true;
                            if (section == m_doc.LastSection)
                                m_doc.AddSection();
                        }
                        break;
                }
            }
        }

        private void ParseSpacing(XmlReader reader, WParagraphFormat format)
        {
            // Each attribute is applied only when present, so a spacing element naming only
            // "after" leaves BeforeSpacing unchanged.
            string value;
            if ((value = Attr(reader, "before")) != null)
                format.BeforeSpacing = Measure(value, 20);
            if ((value = Attr(reader, "after")) != null)
                format.AfterSpacing = Measure(value, 20);
            if ((value = Attr(reader, "beforeLines")) != null)
                format.BeforeLines = Measure(value, 100);
            if ((value = Attr(reader, "afterLines")) != null)
                format.AfterLines = Measure(value, 100);
            if ((value = Attr(reader, "beforeAutospacing")) != null)
                format.SpaceBeforeAuto = GetBoolValue(value);
            if ((value = Attr(reader, "afterAutospacing")) != null)
                format.SpaceAfterAuto = GetBoolValue(value);
            if ((value = Attr(reader, "line")) != null)
            {
                // The rule is read only together with line; a missing lineRule or "auto" gives
                // Multiple. The line value uses the same scale of 20 whatever the rule.
                string rule = Attr(reader, "lineRule");
                format.LineSpacingRule = rule == "exact" ? LineSpacingRule.Exactly : rule == "atLeast" ? LineSpacingRule.AtLeast : LineSpacingRule.Multiple;
                format.LineSpacing = Measure(value, 20);
            }
        }

        private void ParseIndents(XmlReader reader, WParagraphFormat format)
        {
            string value;
            // start and end are the direction-neutral names for left and right; left and right are
            // preferred when both forms appear.
            if ((value = Attr(reader, "left") ?? Attr(reader, "start")) != null)
                format.LeftIndent = Measure(value, 20);
            if ((value = Attr(reader, "right") ?? Attr(reader, "end")) != null)
                format.RightIndent = Measure(value, 20);
            if ((value = Attr(reader, "firstLine")) != null)
                format.FirstLineIndent = Measure(value, 20);
            if ((value = Attr(reader, "hanging")) != null)
                format.FirstLineIndent = -Measure(value, 20);
            if ((value = Attr(reader, "leftChars") ?? Attr(reader, "startChars")) != null)
                format.LeftIndentChars = Measure(value, 100);
            if ((value = Attr(reader, "rightChars") ?? Attr(reader, "endChars")) != null)
                format.RightIndentChars = Measure(value, 100);
            if ((value = Attr(reader, "firstLineChars")) != null)
                format.FirstLineIndentChars = Measure(value, 100);
            if ((value = Attr(reader, "hangingChars")) != null)
                format.FirstLineIndentChars = -Measure(value, 100);
        }

        /// <summary>Reads framePr. FrameX/FrameY hold a position in points, or for an alignment -4 (center/top),
        /// -8 (right/center), -12 (inside/bottom), -16 (outside/inside), -20 (outside, vertical).</summary>
        private void ParseFrame(XmlReader reader, WParagraphFormat format)
        {
            string value;
            // w, h, x, y, hSpace and vSpace are in twentieths of a point like the other lengths in
            // this file.
            if ((value = Attr(reader, "w")) != null) format.FrameWidth = Measure(value, 20);
            if ((value = Attr(reader, "h")) != null) format.FrameHeight = Measure(value, 20);
            value = Attr(reader, "hRule");
            // exact gives 2 and atLeast gives 1. With no hRule, a positive height read just above
            // counts as at-least, otherwise 0, so this line must stay after h is read.
            format.FrameHeightRule = (byte)(value == "exact" ? 2 : value == "atLeast" || (value == null && format.FrameHeight > 0) ? 1 : 0);
            // Numeric x and y are set first so that an alignment read below replaces them:
            // xAlign="center" with x="100" ends with FrameX -4.
            if ((value = Attr(reader, "x")) != null) format.FrameX = Measure(value, 20);
            if ((value = Attr(reader, "y")) != null) format.FrameY = Measure(value, 20);
            switch (Attr(reader, "xAlign"))
            {
                // left alignment is stored as a plain 0 position rather than a negative code.
                case "left": format.FrameX = 0; break;
                case "center": format.FrameX = -4; break;
                case "right": format.FrameX = -8; break;
                case "inside": format.FrameX = -12; break;
                case "outside": format.FrameX = -16; break;
            }
            switch (Attr(reader, "yAlign"))
            {
                case "top": format.FrameY = -4; break;
                case "center": format.FrameY = -8; break;
                case "bottom": format.FrameY = -12; break;
                case "inside": format.FrameY = -16; break;
                case "outside": format.FrameY = -20; break;
            }
            value = Attr(reader, "hAnchor");
            // margin gives 0, page gives 1, and anything else, including a missing anchor, gives
            // 2.
            format.FrameHorizontalPos = (byte)(value == "margin" ? 0 : value == "page" ? 1 : 2);
            value = Attr(reader, "vAnchor");
            // page gives 1, text gives 2, and anything else, including a missing anchor, gives 0.
            format.FrameVerticalPos = (byte)(value == "page" ? 1 : value == "text" ? 2 : 0);
            if ((value = Attr(reader, "hSpace")) != null) format.FrameHorizontalDistanceFromText = Measure(value, 20);
            if ((value = Attr(reader, "vSpace")) != null) format.FrameVerticalDistanceFromText = Measure(value, 20);
            value = Attr(reader, "wrap");
            // notBeside 1, around 2, none 3, tight 4, through 5; auto or a missing value gives 0.
            format.WrapFrameAround = (byte)(value == "notBeside" ? 1 : value == "around" ? 2 : value == "none" ? 3 : value == "tight" ? 4 : value == "through" ? 5 : 0);
            value = Attr(reader, "dropCap");
            if (value != null)
            {
                format.DropCap = (byte)(value == "drop" ? 1 : value == "margin" ? 2 : 0);
                // The line count is raised to at least 1, so lines="0" stores 1.
                format.LinesToDrop = Math.Max(1, ToInt(Attr(reader, "lines")));
            }
        }

        /// <summary>
        /// "end" shares Right with "right"; "left", "start", null and unknown values give Left.
        /// </summary>
        private static HorizontalAlignment GetAlignment(string val)
        {
            switch (val)
            {
                case "center": return HorizontalAlignment.Center;
                case "right":
                case "end": return HorizontalAlignment.Right;
                case "both": return HorizontalAlignment.Justify;
                case "distribute": return HorizontalAlignment.Distribute;
                case "mediumKashida": return HorizontalAlignment.JustifyMedium;
                case "highKashida": return HorizontalAlignment.JustifyHigh;
                case "lowKashida": return HorizontalAlignment.JustifyLow;
                case "thaiDistribute": return HorizontalAlignment.ThaiJustify;
                default: return HorizontalAlignment.Left;
            }
        }

        private void ParseTabs(XmlReader reader, TabCollection tabs)
        {
            foreach (string name in Children(reader))
            {
                // Only tab children count; anything else inside tabs is skipped.
                if (name != "tab")
                    continue;
                // pos is in twentieths of a point: pos="720" gives 36.
                float position = Measure(Attr(reader, "pos"), 20);
                string val = Attr(reader, "val"), leader = Attr(reader, "leader");
                if (val == "clear")
                {
                    // A cleared tab is still added, with DeletePosition set to its own position,
                    // so the removal is kept in the collection instead of being dropped.
                    tabs.AddTab(position, TabJustification.Left, TabLeader.NoLeader).DeletePosition = position;
                    continue;
                }
                // "end" maps like "right" and "num" becomes List; a missing or unknown val gives
                // Left.
                TabJustification justification = val == "center" ? TabJustification.Centered : val == "right" || val == "end" ? TabJustification.Right
                    : val == "decimal" ? TabJustification.Decimal : val == "bar" ? TabJustification.Bar : val == "num" ? TabJustification.List : TabJustification.Left;
                // middleDot shares Dotted, and heavy shares Single with underscore; none or
                // missing gives NoLeader.
                TabLeader tabLeader = leader == "dot" || leader == "middleDot" ? TabLeader.Dotted : leader == "hyphen" ? TabLeader.Hyphenated
                    : leader == "underscore" || leader == "heavy" ? TabLeader.Single : TabLeader.NoLeader;
                tabs.AddTab(position, justification, tabLeader);
            }
        }

        #endregion

        #region Borders and shading

        /// <summary>Reads border elements (top, left/start, bottom, right/end, between, bar, insideH, insideV, tl2br, tr2bl).</summary>
        private void ParseBorders(XmlReader reader, Borders borders)
        {
            // Paragraph, table and page border names share one method. between and insideH both
            // fill Horizontal, bar and insideV both fill Vertical, and start/end alias left/right;
            // unknown names are skipped.
            foreach (string name in Children(reader))
            {
                Border border;
                switch (name)
                {
                    case "top": border = borders.Top; break;
                    case "left":
                    case "start": border = borders.Left; break;
                    case "bottom": border = borders.Bottom; break;
                    case "right":
                    case "end": border = borders.Right; break;
                    case "between":
                    case "insideH": border = borders.Horizontal; break;
                    case "bar":
                    case "insideV": border = borders.Vertical; break;
                    case "tl2br": border = borders.DiagonalDown; break;
                    case "tr2bl": border = borders.DiagonalUp; break;
                    default: continue;
                }
                ParseBorder(reader, border);
            }
        }

        private void ParseBorder(XmlReader reader, Border border)
        {
            // nil and none both give BorderStyle.None, but only nil sets HasNoneStyle, so an
            // explicit nil stays distinguishable from none.
            string val = Attr(reader, "val");
            border.BorderType = GetBorderStyle(val);
            if (val == "nil")
                border.HasNoneStyle = true;
            // sz is in eighths of a point, so sz="4" gives a 0.5-point line; space is already in
            // points, hence the scale of 1.
            border.LineWidth = Measure(Attr(reader, "sz"), 8);
            border.Space = Measure(Attr(reader, "space"), 1);
            border.Color = GetColorValue(Attr(reader, "color"));
            // Shadow is on only when the attribute exists and reads as true.
            border.Shadow = Attr(reader, "shadow") != null && GetBoolValue(Attr(reader, "shadow"));
        }

        /// <summary>
        /// A missing val, nil or none gives None, while any unlisted name falls to Single, so an
        /// unknown border name still draws a line.
        /// </summary>
        private static BorderStyle GetBorderStyle(string val)
        {
            switch (val)
            {
                case "single": return BorderStyle.Single;
                case "thick": return BorderStyle.Thick;
                case "double": return BorderStyle.Double;
                case "dotted": return BorderStyle.Dot;
                case "dashed": return BorderStyle.DashLargeGap;
                case "dashSmallGap": return BorderStyle.DashSmallGap;
                case "dotDash": return BorderStyle.DotDash;
                case "dotDotDash": return BorderStyle.DotDotDash;
                case "triple": return BorderStyle.Triple;
                case "thinThickSmallGap": return BorderStyle.ThinThickSmallGap;
                case "thickThinSmallGap": return BorderStyle.ThinThinSmallGap;
                case "thinThickThinSmallGap": return BorderStyle.ThinThickThinSmallGap;
                case "thinThickMediumGap": return BorderStyle.ThinThickMediumGap;
                case "thickThinMediumGap": return BorderStyle.ThickThinMediumGap;
                case "thinThickThinMediumGap": return BorderStyle.ThickThickThinMediumGap;
                case "thinThickLargeGap": return BorderStyle.ThinThickLargeGap;
                case "thickThinLargeGap": return BorderStyle.ThickThinLargeGap;
                case "thinThickThinLargeGap": return BorderStyle.ThinThickThinLargeGap;
                case "wave": return BorderStyle.Wave;
                case "doubleWave": return BorderStyle.DoubleWave;
                case "dashDotStroked": return BorderStyle.DashDotStroker;
                case "threeDEmboss": return BorderStyle.Emboss3D;
                case "threeDEngrave": return BorderStyle.Engrave3D;
                case "outset": return BorderStyle.Outset;
                case "inset": return BorderStyle.Inset;
                case "nil":
                case "none":
                case null: return BorderStyle.None;
                default: return BorderStyle.Single;
            }
        }

        /// <summary>Reads shd: fill (background), color (pattern colour) and the pattern.</summary>
        private TextureStyle ParseShading(XmlReader reader, out Color back, out Color fore)
        {
            // Both colours are set before the switch, so every return path leaves the out
            // parameters filled.
            back = GetColorValue(Attr(reader, "fill"));
            fore = GetColorValue(Attr(reader, "color"));
            string val = Attr(reader, "val");
            // Named stripe and cross patterns map directly; percentages and everything else fall
            // through to the lookup below.
            switch (val)
            {
                case "solid": return TextureStyle.TextureSolid;
                case "horzStripe": return TextureStyle.TextureDarkHorizontal;
                case "vertStripe": return TextureStyle.TextureDarkVertical;
                case "reverseDiagStripe": return TextureStyle.TextureDarkDiagonalUp;
                case "diagStripe": return TextureStyle.TextureDarkDiagonalDown;
                case "horzCross": return TextureStyle.TextureDarkCross;
                case "diagCross": return TextureStyle.TextureDarkDiagonalCross;
                case "thinHorzStripe": return TextureStyle.TextureHorizontal;
                case "thinVertStripe": return TextureStyle.TextureVertical;
                case "thinReverseDiagStripe": return TextureStyle.TextureDiagonalUp;
                case "thinDiagStripe": return TextureStyle.TextureDiagonalDown;
                case "thinHorzCross": return TextureStyle.TextureCross;
                case "thinDiagCross": return TextureStyle.TextureDiagonalCross;
            }
            TextureStyle style;
            // Percentages are mapped by building an enum member name: "pct12" gives
            // "Texture12Pt5Percent" and "pct25" gives "Texture25Percent". A name with no matching
            // member, "clear", "nil" or null gives TextureNone.
            if (val != null && val.StartsWith("pct") && Enum.TryParse("Texture" + val.Substring(3).Replace("12", "12Pt5").Replace("37", "37Pt5").Replace("62", "62Pt5").Replace("87", "87Pt5") + "Percent", out style))
                return style;
            return TextureStyle.TextureNone;
        }

        #endregion

        #region Section

        /// <summary>Reads a sectPr into the section; the reader stops on the sectPr end tag.</summary>
        private void ParseSectionProperties(XmlReader reader, WSection section)
        {
            WPageSetup setup = section.PageSetup;
            // The odd/even header flag comes from document settings and is copied into each
            // section before its children are read.
            setup.DifferentOddAndEvenPages = m_doc.Settings.EvenAndOddHeaders;
            // Column settings are only collected in the loop and applied after it, so
            // SetEqualColumns sees the ClientWidth left by pgSz and pgMar, whatever order they
            // come in.
            int columnCount = 1;
            float columnSpace = 36;
            bool equalWidth = true;
            List<Column> columns = new List<Column>();
            foreach (string name in Children(reader))
            {
                string val = Attr(reader, "val");
                switch (name)
                {
                    case "headerReference":
                    case "footerReference":
                        // Both reference kinds share one handler, which reads the current element.
                        ParseHeaderFooter(reader, section);
                        break;
                    case "type":
                        // continuous gives NoBreak, and evenPage, oddPage and nextColumn map to
                        // their codes; nextPage or a missing value gives NewPage.
                        section.BreakCode = val == "continuous" ? SectionBreakCode.NoBreak : val == "evenPage" ? SectionBreakCode.EvenPage
                            : val == "oddPage" ? SectionBreakCode.Oddpage : val == "nextColumn" ? SectionBreakCode.NewColumn : SectionBreakCode.NewPage;
                        break;
                    case "pgSz":
                        // The size is in twentieths of a point, so w="12240" gives 612;
                        // orientation is landscape only when stated.
                        setup.PageSize = new SizeF(Measure(Attr(reader, "w"), 20), Measure(Attr(reader, "h"), 20));
                        setup.Orientation = Attr(reader, "orient") == "landscape" ? PageOrientation.Landscape : PageOrientation.Portrait;
                        break;
                    case "pgMar":
                        // Top and bottom may be negative in the file, and only their magnitude is
                        // kept: top="-1440" becomes 72. Left and right keep their sign.
                        setup.Margins = new MarginsF(Measure(Attr(reader, "left"), 20), Math.Abs(Measure(Attr(reader, "top"), 20)), Measure(Attr(reader, "right"), 20), Math.Abs(Measure(Attr(reader, "bottom"), 20)));
                        setup.HeaderDistance = Measure(Attr(reader, "header"), 20);
                        setup.FooterDistance = Measure(Attr(reader, "footer"), 20);
                        setup.Gutter = Measure(Attr(reader, "gutter"), 20);
                        break;
                    case "pgBorders":
                        string offset = Attr(reader, "offsetFrom"), display = Attr(reader, "display");
                        // offsetFrom="page" measures from the page edge, anything else from the
                        // text. display chooses first page, all but first, or all pages, and
                        // borders sit in front unless zOrder is "back".
                        setup.PageBorderOffsetFrom = offset == "page" ? PageBorderOffsetFrom.PageEdge : PageBorderOffsetFrom.Text;
                        setup.PageBordersApplyType = display == "firstPage" ? PageBordersApplyType.FirstPage : display == "notFirstPage" ? PageBordersApplyType.AllExceptFirstPage : PageBordersApplyType.AllPages;
                        setup.IsFrontPageBorder = Attr(reader, "zOrder") != "back";
                        ParseBorders(reader, setup.Borders);
                        break;
                    case "lnNumType":
                        string restart = Attr(reader, "restart");
                        // continuous and newSection map directly; newPage or a missing value gives
                        // RestartPage.
                        setup.LineNumberingMode = restart == "continuous" ? LineNumberingMode.Continuous : restart == "newSection" ? LineNumberingMode.RestartSection : LineNumberingMode.RestartPage;
                        if (Attr(reader, "countBy") != null)
                            setup.LineNumberingStep = Math.Max(1, ToInt(Attr(reader, "countBy")));
                        if (Attr(reader, "start") != null)
                            setup.LineNumberingStartValue = ToInt(Attr(reader, "start")) + 1;
                        setup.LineNumberingDistanceFromText = Measure(Attr(reader, "distance"), 20);
                        break;
                    case "pgNumType":
                        if (Attr(reader, "start") != null)
                        {
                            // A start attribute turns restart numbering on with that number;
                            // without it the restart flag is left as it was.
                            setup.RestartPageNumbering = true;
                            setup.PageStartingNumber = ToInt(Attr(reader, "start"));
                        }
                        string fmt = Attr(reader, "fmt");
                        // The Roman and letter formats map directly; a missing or other fmt gives
                        // Arabic.
                        setup.PageNumberStyle = fmt == "upperRoman" ? PageNumberStyle.RomanUpper : fmt == "lowerRoman" ? PageNumberStyle.RomanLower
                            : fmt == "upperLetter" ? PageNumberStyle.LetterUpper : fmt == "lowerLetter" ? PageNumberStyle.LetterLower : PageNumberStyle.Arabic;
                        break;
                    case "cols":
                        // A missing num means one column, and values below 1 are raised to 1.
                        columnCount = Math.Max(1, ToInt(Attr(reader, "num") ?? "1"));
                        if (Attr(reader, "space") != null)
                            columnSpace = Measure(Attr(reader, "space"), 20);
                        // equalWidth counts as true when absent; the separator line is on only
                        // when sep exists and reads as true.
                        equalWidth = Attr(reader, "equalWidth") == null || GetBoolValue(Attr(reader, "equalWidth"));
                        section.LineBetweenColumns = Attr(reader, "sep") != null && GetBoolValue(Attr(reader, "sep"));
                        // Each col child adds a width and a following space, which are used only
                        // when equalWidth is false.
                        foreach (string column in Children(reader))
                        {
                            if (column == "col")
                                columns.Add(new Column(Measure(Attr(reader, "w"), 20), Measure(Attr(reader, "space"), 20)));
                        }
                        break;
                    case "vAlign":
                        // center gives Middle, both gives Justified and bottom gives Bottom;
                        // anything else gives Top.
                        setup.VerticalAlignment = val == "center" ? PageAlignment.Middle : val == "both" ? PageAlignment.Justified : val == "bottom" ? PageAlignment.Bottom : PageAlignment.Top;
                        break;
                    case "titlePg": setup.DifferentFirstPage = GetBooleanValue(reader, W); break;
                    case "bidi": setup.Bidi = GetBooleanValue(reader, W); break;
                    case "formProt": section.ProtectForm = GetBooleanValue(reader, W); break;
                    case "textDirection": section.TextDirection = GetTextDirection(val); break;
                    case "docGrid":
                        string grid = Attr(reader, "type");
                        // lines, linesAndChars and snapToChars map to their pitch types; default
                        // or a missing type gives NoGrid. linePitch uses the twentieths scale.
                        setup.PitchType = grid == "lines" ? GridPitchType.LinesOnly : grid == "linesAndChars" ? GridPitchType.CharsAndLine : grid == "snapToChars" ? GridPitchType.SnapToChars : GridPitchType.NoGrid;
                        setup.LinePitch = Measure(Attr(reader, "linePitch"), 20);
                        break;
                }
            }
            // Explicit widths are used only when equalWidth is false and at least one col was
            // found. Otherwise columnCount equal columns span ClientWidth: cols num="2"
            // space="720" gives two columns 36 apart.
            section.Columns.Clear();
            if (!equalWidth && columns.Count > 0)
                section.Columns.AddRange(columns);
            else
                section.Columns.SetEqualColumns(columnCount, columnSpace, setup.ClientWidth);
        }

        /// <summary>
        /// tbRl, rl and tbRlV give VerticalTopToBottom; btLr and lr give VerticalBottomToTop;
        /// lrTbV, tbLrV and tbV give VerticalFarEast; anything else gives Horizontal.
        /// </summary>
        private static TextDirection GetTextDirection(string val)
        {
            switch (val)
            {
                case "tbRl":
                case "rl":
                case "tbRlV": return TextDirection.VerticalTopToBottom;
                case "btLr":
                case "lr": return TextDirection.VerticalBottomToTop;
                case "lrTbV":
                case "tbLrV":
                case "tbV": return TextDirection.VerticalFarEast;
                default: return TextDirection.Horizontal;
            }
        }

        #endregion
    }
}
