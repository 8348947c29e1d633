/*
 * Turns RTF control words into the document model's formatting: character and paragraph
 * properties, borders, tab stops, section page setup and columns, and table row and cell
 * definitions. Format, SectionWord and TableWord each take a word and its numeric parameter, and
 * each returns false for a word it does not handle; Format passes unknown words on to FrameWord
 * and then BorderWord. Border style, width and colour words act on m_border, which the most recent
 * border-selector word set (paragraph, page, row or cell), so a selector must come before its
 * border words. Tab kind and leader wait in fields until a \tx or \tb position uses them. Column
 * settings also collect in fields until EndSection writes them into the last section, and Finish
 * calls EndSection before it tidies sections, attaches list styles and copies linked headers and
 * footers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Layouting;

namespace Syncfusion.DocIO.DLS.RtfStructure
{
    /// <summary>The RTF reader: character, paragraph, border, section and table properties.</summary>
    internal partial class RtfParser
    {
        /// <summary>
        /// Each word's position is cast straight to UnderlineStyle at the lookup in Format, so the
        /// order must follow that enum's values; for example "uldb" at index 3 becomes
        /// (UnderlineStyle)3.
        /// </summary>
        private static readonly string[] s_underlines = { "ulnone", "ul", "ulw", "uldb", "uld", "ulthd", "ulth", "uldash", "ulthdash", "ulldash",
            "ulthldash", "uldashd", "ulthdashd", "uldashdd", "ulthdashdd", "ulwave", "ulhwave", "ululdbwave" };
        /// <summary>
        /// Parallel to s_borderStyles: the word at index i selects the style at index i, so
        /// "brdrdot" at index 3 gives BorderStyle.Dot; both arrays hold 26 entries and must stay
        /// aligned.
        /// </summary>
        private static readonly string[] s_borders = { "brdrs", "brdrth", "brdrdb", "brdrdot", "brdrdash", "brdrdashsm", "brdrdashd", "brdrdashdd",
            "brdrtriple", "brdrtnthsg", "brdrthtnsg", "brdrtnthtnsg", "brdrtnthmg", "brdrthtnmg", "brdrtnthtnmg", "brdrtnthlg", "brdrthtnlg",
            "brdrtnthtnlg", "brdrwavy", "brdrwavydb", "brdrdashdotstr", "brdremboss", "brdrengrave", "brdroutset", "brdrinset", "brdrhair" };
        private static readonly BorderStyle[] s_borderStyles = { BorderStyle.Single, BorderStyle.Thick, BorderStyle.Double, BorderStyle.Dot,
            BorderStyle.DashLargeGap, BorderStyle.DashSmallGap, BorderStyle.DotDash, BorderStyle.DotDotDash, BorderStyle.Triple, BorderStyle.ThinThickSmallGap,
            BorderStyle.ThinThinSmallGap, BorderStyle.ThinThickThinSmallGap, BorderStyle.ThinThickMediumGap, BorderStyle.ThickThinMediumGap,
            BorderStyle.ThickThickThinMediumGap, BorderStyle.ThinThickLargeGap, BorderStyle.ThickThinLargeGap, BorderStyle.ThinThickThinLargeGap,
            BorderStyle.Wave, BorderStyle.DoubleWave, BorderStyle.DashDotStroker, BorderStyle.Emboss3D, BorderStyle.Engrave3D, BorderStyle.Outset,
            BorderStyle.Inset, BorderStyle.Hairline };
        /// <summary>
        /// The first seven words are document-wide and the next seven are their per-section forms
        /// in the same order, so SectionWord maps index i to i - 7 for the section words; "headery"
        /// (14) and "footery" (15) become 7 and 8, which SetPage reads as header and footer
        /// distance.
        /// </summary>
        private static readonly string[] s_page = { "paperw", "paperh", "margl", "margr", "margt", "margb", "gutter",
            "pgwsxn", "pghsxn", "marglsxn", "margrsxn", "margtsxn", "margbsxn", "guttersxn", "headery", "footery" };
        /// <summary>
        /// The index of each of these words is cast to the matching enum (break code, page number
        /// style, vertical alignment), so their order must follow those enums.
        /// </summary>
        private static readonly string[] s_breaks = { "sbknone", "sbkcol", "sbkpage", "sbkeven", "sbkodd" };
        private static readonly string[] s_pageNumbers = { "pgndec", "pgnucrm", "pgnlcrm", "pgnucltr", "pgnlcltr" };
        private static readonly string[] s_pageAlign = { "vertalt", "vertalc", "vertalj", "vertalb" };

        /// <summary>
        /// The colour table; colour parameters such as \cf index into it through Col.
        /// </summary>
        private readonly List<Color> m_colors = new List<Color>();
        /// <summary>
        /// Per-column width and space from \colw and \colsr, grown on demand up to m_column;
        /// EndSection uses it only when there is more than one column.
        /// </summary>
        private readonly List<Column> m_columns = new List<Column>();
        /// <summary>
        /// Document-level page setup; \sectd copies it into the current section, and NewSection
        /// copies it when there is no previous section.
        /// </summary>
        private WSection m_defaults;
        /// <summary>
        /// The border or borders that the next border style, width and colour words change; \box
        /// selects four at once, and it stays null until some selector word runs.
        /// </summary>
        private Border[] m_border;
        /// <summary>
        /// The pending tab kind and leader. A \tx or \tb consumes them and resets them, and \pard
        /// resets them too.
        /// </summary>
        private TabJustification m_tab;
        private TabLeader m_leader;
        /// <summary>
        /// m_cols is the column count, never below 1 after \cols; m_column is the zero-based column
        /// index that \colno sets.
        /// </summary>
        private int m_cols = 1, m_column;
        /// <summary>
        /// The default gap between columns, in points (36 points is 720 twips); \sectd restores it
        /// and \colsx replaces it.
        /// </summary>
        private float m_columnSpace = 36;

        /// <summary>
        /// Any index outside the colour table, including a negative one, gives Color.Empty instead
        /// of throwing.
        /// </summary>
        private Color Col(int index) => index >= 0 && index < m_colors.Count ? m_colors[index] : Color.Empty;

        /// <summary>Applies a character or paragraph formatting word to the current state; false for other words.</summary>
        private bool Format(string w, int p, bool hasParam)
        {
            WCharacterFormat c = m_state.Char;
            WParagraphFormat f = m_state.Para;
            // A word with no parameter switches its property on, a parameter of 0 switches it off
            // and any other value switches it on; for example \b turns bold on and \b0 turns it
            // off.
            bool on = !hasParam || p != 0;
            int underline = Array.IndexOf(s_underlines, w);
            if (underline >= 0)
            {
                c.UnderlineStyle = on ? (UnderlineStyle)underline : UnderlineStyle.None;
                return true;
            }
            switch (w)
            {
                // \plain gives the state a new character format and clears the font number (-1),
                // the character set (Ach 0) and right-to-left mode.
                case "plain":
                    m_state.Char = new WCharacterFormat(m_doc);
                    m_state.Font = -1;
                    m_state.Ach = 0;
                    m_state.Rtl = false;
                    break;
                case "b": c.Bold = on; break;
                case "ab": c.BoldBidi = on; break;
                case "i": c.Italic = on; break;
                case "ai": c.ItalicBidi = on; break;
                case "strike": c.Strikeout = on; break;
                case "striked": c.DoubleStrike = on; break;
                case "caps": c.AllCaps = on; break;
                case "scaps": c.SmallCaps = on; break;
                case "v": c.Hidden = on; break;
                case "outl": c.OutLine = on; break;
                case "shad": c.Shadow = on; break;
                case "embo": c.Emboss = on; break;
                case "impr": c.Engrave = on; break;
                case "super": c.SubSuperScript = on ? SubSuperScript.SuperScript : SubSuperScript.None; break;
                case "sub": c.SubSuperScript = on ? SubSuperScript.SubScript : SubSuperScript.None; break;
                case "nosupersub": c.SubSuperScript = SubSuperScript.None; break;
                case "up": c.Position = (hasParam ? p : 6) / 2f; break;
                case "dn": c.Position = -(hasParam ? p : 6) / 2f; break;
                // \expnd is in quarter points and \expndtw is in twips; for example \expndtw40
                // gives 2 points of spacing.
                case "expnd": c.CharacterSpacing = p / 4f; break;
                case "expndtw": c.CharacterSpacing = p / 20f; break;
                case "charscalex": c.Scaling = p; break;
                case "kerning": c.Kern = p / 2f; break;
                case "ulc": c.UnderlineColor = Col(p); break;
                case "cf": c.TextColor = Col(p); break;
                case "highlight": c.HighlightColor = Col(p); break;
                case "chcbpat": c.TextBackgroundColor = Col(p); break;
                case "chcfpat": c.ForeColor = Col(p); break;
                case "chshdng": c.TextureStyle = Texture(p); break;
                // The size is in half points, so \fs24 gives 12 points; zero or negative sizes are
                // ignored and the current size is kept.
                case "fs":
                    if (p > 0)
                        c.FontSize = p / 2f;
                    break;
                case "afs":
                    if (p > 0)
                        c.FontSizeBidi = p / 2f;
                    break;
                // The font number is kept in the state, and the font's name goes into the general,
                // ASCII and non-far-east name keys; a number missing from the font table leaves
                // the names unchanged.
                case "f":
                    m_state.Font = p;
                    SetFont(p, WCharacterFormat.FontNameKey, WCharacterFormat.FontNameAsciiKey, WCharacterFormat.FontNameNonFarEastKey);
                    break;
                // \af sets the far-east name while \dbch is active (Ach 2), otherwise the bidi
                // name while \rtlch is in effect, and otherwise does nothing.
                case "af":
                    if (m_state.Ach == 2)
                        SetFont(p, WCharacterFormat.FontNameFarEastKey);
                    else if (m_state.Rtl)
                        SetFont(p, WCharacterFormat.FontNameBidiKey);
                    break;
                case "loch": m_state.Ach = 0; break;
                case "hich": m_state.Ach = 1; break;
                case "dbch": m_state.Ach = 2; break;
                case "rtlch":
                case "ltrch":
                    // The run's Bidi flag and the state's Rtl flag change together, and \af reads
                    // that flag.
                    c.Bidi = m_state.Rtl = w == "rtlch";
                    break;
                case "lang": c.LocaleIdASCII = (short)p; break;
                case "langfe": c.LocaleIdFarEast = (short)p; break;
                case "alang": c.LocaleIdBidi = (short)p; break;
                // A style number not found among the character styles clears the style name.
                case "cs": c.CharStyleName = m_charStyles.TryGetValue(p, out string style) ? style : null; break;
                // \pard resets the paragraph format, the style (to number 0), list, level, line
                // spacing, nesting, the table flag, the list-numbering state and any pending tab
                // kind and leader.
                case "pard":
                    m_state.Para = new WParagraphFormat(m_doc);
                    m_state.Style = StyleName(0);
                    m_state.List = m_state.Level = m_state.LineSpacing = m_state.Nest = 0;
                    m_state.InTable = m_state.LineMultiple = false;
                    m_pn = null;
                    m_tab = TabJustification.Left;
                    m_leader = TabLeader.NoLeader;
                    break;
                case "s": m_state.Style = StyleName(p); break;
                case "ql":
                case "qc":
                case "qr":
                case "qj":
                // The second letter is looked up in "lcrjd" to get the enum value; for example \ql
                // in a right-to-left paragraph is swapped to 'r' and gives index 2.
                case "qd":
                    // RTF aligns left and right as seen; the model holds a right-to-left paragraph's start (right) as Left.
                    f.HorizontalAlignment = (HorizontalAlignment)"lcrjd".IndexOf(w[1] == 'l' && f.Bidi ? 'r' : w[1] == 'r' && f.Bidi ? 'l' : w[1]);
                    break;
                case "li": f.LeftIndent = p / 20f; break;
                case "ri": f.RightIndent = p / 20f; break;
                case "fi": f.FirstLineIndent = p / 20f; break;
                case "sb": f.BeforeSpacing = p / 20f; break;
                case "sa": f.AfterSpacing = p / 20f; break;
                case "sbauto": f.SpaceBeforeAuto = on; break;
                case "saauto": f.SpaceAfterAuto = on; break;
                // \sl stores the spacing value and \slmult stores the multiple flag, both in the
                // state, so either word can come first. The rule is worked out again whenever the
                // spacing is nonzero or the word is \sl: zero gives Multiple at 12, a positive
                // value gives AtLeast, and a negative value gives Exactly, with twips turned into
                // points. For example, \sl360\slmult1 gives Multiple at 18.
                case "sl":
                case "slmult":
                    if (w == "sl")
                        m_state.LineSpacing = p;
                    else
                        m_state.LineMultiple = on;
                    int sl = m_state.LineSpacing;
                    if (sl != 0 || w == "sl")
                    {
                        f.LineSpacingRule = sl == 0 || m_state.LineMultiple ? LineSpacingRule.Multiple : sl > 0 ? LineSpacingRule.AtLeast : LineSpacingRule.Exactly;
                        f.LineSpacing = sl == 0 ? 12 : Math.Abs(sl) / 20f;
                    }
                    break;
                case "keep": f.Keep = on; break;
                case "keepn": f.KeepFollow = on; break;
                // Widow control ignores any parameter; only \nowidctlpar turns it off.
                case "widctlpar": f.WidowControl = true; break;
                case "nowidctlpar": f.WidowControl = false; break;
                case "pagebb": f.PageBreakBefore = on; break;
                case "contextualspace": f.ContextualSpacing = on; break;
                // A paragraph that is already right-to-left is left alone. Otherwise the alignment
                // is mirrored so it matches the swap the alignment words make: Left, or no
                // explicit alignment, becomes Right, and Right becomes Left. Because of this,
                // \ql\rtlpar and \rtlpar\ql end with the same value.
                case "rtlpar":
                    if (f.HasKey(WParagraphFormat.BidiKey) && f.Bidi)
                        break;
                    HorizontalAlignment seen = f.HasKey(WParagraphFormat.HorizontalAlignmentKey) ? f.HorizontalAlignment : HorizontalAlignment.Left;
                    f.HorizontalAlignment = seen == HorizontalAlignment.Left ? HorizontalAlignment.Right : seen == HorizontalAlignment.Right ? HorizontalAlignment.Left : seen;
                    f.Bidi = true;
                    break;
                case "ltrpar": f.Bidi = false; break;
                case "outlinelevel": f.OutlineLevel = p; break;
                case "noline": f.SuppressLineNumbers = true; break;
                case "intbl": m_state.InTable = true; break;
                // \itap gives the nesting depth; 0 takes the paragraph out of any table.
                case "itap":
                    m_state.Nest = p;
                    m_state.InTable = p > 0;
                    break;
                case "ls": m_state.List = p; break;
                case "ilvl": m_state.Level = p; break;
                // The tab kind and leader words only set pending values; nothing is added until
                // the position word arrives.
                case "tqr": m_tab = TabJustification.Right; break;
                case "tqc": m_tab = TabJustification.Centered; break;
                case "tqdec": m_tab = TabJustification.Decimal; break;
                case "tldot":
                case "tlmdot": m_leader = TabLeader.Dotted; break;
                case "tlhyph": m_leader = TabLeader.Hyphenated; break;
                case "tlul":
                case "tlth":
                case "tleq": m_leader = TabLeader.Single; break;
                // The position is in twips and becomes points. \tb always makes a bar tab but uses
                // the pending leader. For example, \tqr\tldot\tx720 adds a right tab at 36 points
                // with a dotted leader, and the next tab starts again from Left with no leader.
                case "tx":
                case "tb":
                    f.Tabs.AddTab(p / 20f, w == "tb" ? TabJustification.Bar : m_tab, m_leader);
                    m_tab = TabJustification.Left;
                    m_leader = TabLeader.NoLeader;
                    break;
                case "cbpat": f.BackColor = Col(p); break;
                case "cfpat": f.ForeColor = Col(p); break;
                case "shading": f.TextureStyle = Texture(p); break;
                // Each selector replaces m_border, so border words that follow change only this
                // edge until another selector runs.
                case "brdrt": m_border = new[] { f.Borders.Top }; break;
                case "brdrb": m_border = new[] { f.Borders.Bottom }; break;
                case "brdrl": m_border = new[] { f.Borders.Left }; break;
                case "brdrr": m_border = new[] { f.Borders.Right }; break;
                case "brdrbtw": m_border = new[] { f.Borders.Horizontal }; break;
                case "brdrbar": m_border = new[] { f.Borders.Vertical }; break;
                case "box": m_border = new[] { f.Borders.Top, f.Borders.Left, f.Borders.Bottom, f.Borders.Right }; break;
                // Words not handled here are tried as frame words and then as border words; false
                // comes back only when neither handles the word.
                default: return FrameWord(w, p) || BorderWord(w, p);
            }
            return true;
        }

        private void SetFont(int id, params int[] keys)
        {
            // Writes the name from the font table into each given key; an unknown id changes
            // nothing.
            if (m_fonts.TryGetValue(id, out KeyValuePair<string, int> font))
                foreach (int key in keys)
                    m_state.Char.SetPropertyValue(key, font.Key);
        }

        /// <summary>Shading in hundredths of a percent as the nearest texture.</summary>
        private static TextureStyle Texture(int n)
        {
            // The parameter is in hundredths of a percent, so 10000 or more means fully solid.
            if (n >= 10000)
                return TextureStyle.TextureSolid;
            // Builds an enum name from the whole percent, plus "Pt5" when the remainder is at
            // least 50; for example, 1250 gives "Texture12Pt5Percent" and 1000 gives
            // "Texture10Percent". A name the enum does not have, such as the one for 1300, falls
            // back to TextureNone.
            return Enum.TryParse("Texture" + (n / 100) + (n % 100 >= 50 ? "Pt5" : "") + "Percent", out TextureStyle texture) ? texture : TextureStyle.TextureNone;
        }

        /// <summary>A border word (style, width, colour, space) for the border chosen last (\brdrt, \clbrdrl, \pgbrdrb ...).</summary>
        private bool BorderWord(string w, int p)
        {
            // Every word that starts with "brdr", and also \brsp, counts as handled: true comes
            // back even when no border is selected or the word is not known.
            if (!w.StartsWith("brdr") && w != "brsp")
                return false;
            // With nothing selected, the loop does not run and the word is consumed without
            // effect.
            foreach (Border border in m_border ?? new Border[0])
            {
                switch (w)
                {
                    case "brdrw": border.LineWidth = p / 20f; break;
                    case "brdrcf": border.Color = Col(p); break;
                    case "brsp": border.Space = p / 20f; break;
                    case "brdrsh": border.Shadow = true; break;
                    case "brdrnone":
                    case "brdrnil":
                        // Besides clearing the style, the border is flagged as explicitly set to
                        // none.
                        border.BorderType = BorderStyle.None;
                        border.HasNoneStyle = true;
                        break;
                    default:
                        // Any other border word is looked up in the parallel style arrays; an
                        // unknown one leaves the border unchanged.
                        int i = Array.IndexOf(s_borders, w);
                        if (i >= 0)
                            border.BorderType = s_borderStyles[i];
                        break;
                }
            }
            return true;
        }

        #region Sections

        /// <summary>
        /// Handles section and page words for the last section in the document and returns false
        /// for any other word; on is the usual switch value from the parameter.
        /// </summary>
        private bool SectionWord(string w, int p, bool on)
        {
            WSection section = m_doc.LastSection;
            WPageSetup setup = section.PageSetup;
            int i = Array.IndexOf(s_page, w);
            // Page sizes and margins are in twips, so \paperw12240 gives 612 points.
            if (i >= 0)
            {
                // The seven document-wide words also update m_defaults, so later \sectd words and
                // new sections inherit them.
                if (i < 7)
                    SetPage(m_defaults.PageSetup, i, p / 20f);
                SetPage(setup, i < 7 ? i : i - 7, p / 20f);
                return true;
            }
            // Break, page number and vertical alignment words are cast from their index in their
            // tables.
            if ((i = Array.IndexOf(s_breaks, w)) >= 0)
                section.BreakCode = (SectionBreakCode)i;
            else if ((i = Array.IndexOf(s_pageNumbers, w)) >= 0)
                setup.PageNumberStyle = (PageNumberStyle)i;
            else if ((i = Array.IndexOf(s_pageAlign, w)) >= 0)
                setup.VerticalAlignment = (PageAlignment)i;
            else
            {
                switch (w)
                {
                    // \sectd restores the document defaults and resets the column count, spacing
                    // and per-column list, but not the current column index.
                    case "sectd":
                        CopySetup(m_defaults, section);
                        m_cols = 1;
                        m_columnSpace = 36;
                        m_columns.Clear();
                        break;
                    case "landscape":
                        // \landscape is document-wide, so it sets both the defaults and the
                        // current section; \lndscpsxn sets only the section.
                        m_defaults.PageSetup.Orientation = setup.Orientation = PageOrientation.Landscape;
                        break;
                    case "lndscpsxn": setup.Orientation = PageOrientation.Landscape; break;
                    case "titlepg": setup.DifferentFirstPage = on; break;
                    // Zero or negative counts are raised to 1.
                    case "cols": m_cols = Math.Max(p, 1); break;
                    case "colsx": m_columnSpace = p / 20f; break;
                    // \colno is one-based; it is stored zero-based, and \colno0 also gives 0.
                    case "colno": m_column = Math.Max(p - 1, 0); break;
                    case "colw":
                    case "colsr":
                        // Pads the list with zero-width columns that use the current spacing. For
                        // example, \colno3\colw2880 creates three entries, and the third is 144
                        // points wide.
                        while (m_columns.Count <= m_column)
                            m_columns.Add(new Column(0, m_columnSpace));
                        if (w == "colw")
                            m_columns[m_column].Width = p / 20f;
                        else
                            m_columns[m_column].Space = p / 20f;
                        break;
                    case "linebetcol": section.LineBetweenColumns = on; break;
                    case "pgnstart":
                    case "pgnstarts": setup.PageStartingNumber = p; break;
                    case "pgnrestart": setup.RestartPageNumbering = true; break;
                    case "pgbrdrt": m_border = new[] { setup.Borders.Top }; break;
                    case "pgbrdrb": m_border = new[] { setup.Borders.Bottom }; break;
                    case "pgbrdrl": m_border = new[] { setup.Borders.Left }; break;
                    case "pgbrdrr": m_border = new[] { setup.Borders.Right }; break;
                    case "pgbrdropt":
                        // The low three bits choose the pages (1 for the first page, 2 for all but
                        // the first, anything else for all). A zero in bits 3 and 4 puts the
                        // border in front, and bit 5 measures from the page edge. For example, 33
                        // gives the first page, in front, measured from the page edge.
                        setup.PageBordersApplyType = (p & 7) == 1 ? PageBordersApplyType.FirstPage : (p & 7) == 2 ? PageBordersApplyType.AllExceptFirstPage : PageBordersApplyType.AllPages;
                        setup.IsFrontPageBorder = (p & 24) == 0;
                        setup.PageBorderOffsetFrom = (p & 32) != 0 ? PageBorderOffsetFrom.PageEdge : PageBorderOffsetFrom.Text;
                        break;
                    default: return false;
                }
            }
            return true;
        }

        /// <summary>Sets page width, height, margins (left, right, top, bottom), gutter, header or footer distance.</summary>
        private static void SetPage(WPageSetup setup, int k, float v)
        {
            MarginsF m = setup.Margins;
            // 0 is width, 1 is height, 2 to 5 are the left, right, top and bottom margins, 6 is
            // the gutter and 7 is the header distance; any other value sets the footer distance.
            switch (k)
            {
                case 0: setup.PageSize = new SizeF(v, setup.PageSize.Height); break;
                case 1: setup.PageSize = new SizeF(setup.PageSize.Width, v); break;
                case 2: m.Left = v; break;
                case 3: m.Right = v; break;
                // Top and bottom margins are stored as their magnitude, so a negative value gives
                // the same margin as a positive one.
                case 4: m.Top = Math.Abs(v); break;
                case 5: m.Bottom = Math.Abs(v); break;
                case 6: setup.Gutter = v; break;
                case 7: setup.HeaderDistance = v; break;
                default: setup.FooterDistance = v; break;
            }
        }

        private static void CopySetup(WSection from, WSection to)
        {
            // Copies page size, orientation, margins, gutter, header and footer distances,
            // first-page and vertical alignment settings, the break code and the column line. Page
            // numbering, page borders and columns are not copied.
            WPageSetup a = from.PageSetup, b = to.PageSetup;
            b.PageSize = a.PageSize;
            b.Orientation = a.Orientation;
            // Margins are rebuilt from the four values instead of assigning the source's object.
            b.Margins = new MarginsF(a.Margins.Left, a.Margins.Top, a.Margins.Right, a.Margins.Bottom);
            b.Gutter = a.Gutter;
            b.HeaderDistance = a.HeaderDistance;
            b.FooterDistance = a.FooterDistance;
            b.DifferentFirstPage = a.DifferentFirstPage;
            b.VerticalAlignment = a.VerticalAlignment;
            to.BreakCode = from.BreakCode;
            to.LineBetweenColumns = from.LineBetweenColumns;
        }

        /// <summary>A new section with the properties of the one before (or the document's).</summary>
        private void NewSection()
        {
            // With no section yet, the document defaults are used. The story body is redirected so
            // later content goes into the new section.
            WSection previous = m_doc.LastSection;
            WSection section = m_doc.AddSection();
            CopySetup(previous ?? m_defaults, section);
            m_story.Body = section.Body;
        }

        /// <summary>
        /// Writes the collected column settings and the even/odd header setting into the last
        /// section.
        /// </summary>
        private void EndSection()
        {
            WSection section = m_doc.LastSection;
            section.PageSetup.DifferentOddAndEvenPages = m_doc.Settings.EvenAndOddHeaders;
            // Explicit columns are used only when there is more than one column and some widths
            // were given. Otherwise equal columns fill the client width; for example,
            // \cols2\colsx720 gives two equal columns 36 points apart.
            if (m_cols > 1 && m_columns.Count > 0)
            {
                section.Columns.Clear();
                foreach (Column column in m_columns)
                    section.Columns.Add(new Column(column.Width, column.Space));
            }
            else
                section.Columns.SetEqualColumns(m_cols, m_columnSpace, section.PageSetup.ClientWidth);
        }

        /// <summary>Drops an empty last section, gives empty sections a paragraph, joins lists and headers.</summary>
        private void Finish()
        {
            // The last section never reaches another section break, so its columns are written
            // here.
            EndSection();
            WSectionCollection sections = m_doc.Sections;
            // An empty last section is removed only when at least one other section stays.
            if (sections.Count > 1 && m_doc.LastSection.Body.Count == 0)
                sections.RemoveAt(sections.Count - 1);
            foreach (WSection section in sections)
                if (section.Body.Count == 0)
                    section.AddParagraph();
            // Each tuple holds a list format, an override number and a level. When the override is
            // known, its list style and its override style name are applied with the level, and
            // unknown numbers are left as they are.
            foreach (Tuple<WListFormat, int, int> item in m_listRefs)
            {
                if (m_overrides.TryGetValue(item.Item2, out string[] list))
                {
                    item.Item1.ApplyStyle(list[0]);
                    item.Item1.LFOStyleName = list[1];
                    item.Item1.ListLevelNumber = item.Item3;
                }
            }
            // Goes forward from the second section, so content copied into one linked, empty
            // header or footer is passed on to the next linked section as well.
            for (int i = 1; i < sections.Count; i++)
            {
                foreach (HeaderFooterType type in Enum.GetValues(typeof(HeaderFooterType)))
                {
                    HeaderFooter headerFooter = sections[i].HeadersFooters[type];
                    if (headerFooter.LinkToPrevious && headerFooter.ChildEntities.Count == 0)
                    {
                        foreach (Entity entity in sections[i - 1].HeadersFooters[type].ChildEntities)
                            headerFooter.ChildEntities.Add(entity.Clone());
                        // A watermark is inherited only when the header or footer does not already
                        // have one.
                        headerFooter.Watermark = headerFooter.Watermark ?? sections[i - 1].HeadersFooters[type].Watermark;
                    }
                }
            }
            // The page background shows only when the document says so (\viewbksp).
            if (!m_viewBackground)
                m_doc.Background.Type = BackgroundType.None;
        }

        #endregion

        #region Tables

        private bool TableWord(string w, int p, bool on)
        {
            // These locals are taken before the switch, so a \trowd that replaces m_row does not
            // change them for this word.
            RowDef def = m_row;
            RowFormat row = def.Format;
            CellFormat cell = def.Cell;
            switch (w)
            {
                case "trowd": m_row = new RowDef(m_doc); break;
                case "trleft":
                    // The row's left edge is kept in twips on the definition and in points as the
                    // row indent.
                    def.Left = p;
                    row.LeftIndent = p / 20f;
                    break;
                // \trgaph sets both side paddings, and a later \trpaddl or \trpaddr overrides one
                // side.
                case "trgaph": row.Paddings.Left = row.Paddings.Right = p / 20f; break;
                case "trql":
                case "trqc":
                case "trqr":
                    // The fourth letter (l, c or r) gives the alignment's index.
                    row.HorizontalAlignment = (RowAlignment)"lcr".IndexOf(w[3]);
                    break;
                case "trrh":
                    row.Height = Math.Abs(p) / 20f;
                    // The sign chooses the rule: negative means exactly, positive means at least,
                    // zero means auto. For example, \trrh-400 gives exactly 20 points.
                    row.HeightType = p < 0 ? TableRowHeightType.Exactly : p > 0 ? TableRowHeightType.AtLeast : TableRowHeightType.Auto;
                    break;
                case "trhdr": row.IsHeaderRow = on; break;
                case "rtlrow":
                case "ltrrow":
                    row.Bidi = w == "rtlrow";
                    break;
                case "trautofit": row.IsAutoResized = on; break;
                case "trpaddl": row.Paddings.Left = p / 20f; break;
                case "trpaddt": row.Paddings.Top = p / 20f; break;
                case "trpaddr": row.Paddings.Right = p / 20f; break;
                case "trpaddb": row.Paddings.Bottom = p / 20f; break;
                case "trcbpat": row.BackColor = Col(p); break;
                case "trbrdrt": m_border = new[] { row.Borders.Top }; break;
                case "trbrdrl": m_border = new[] { row.Borders.Left }; break;
                case "trbrdrb": m_border = new[] { row.Borders.Bottom }; break;
                case "trbrdrr": m_border = new[] { row.Borders.Right }; break;
                case "trbrdrh": m_border = new[] { row.Borders.Horizontal }; break;
                case "trbrdrv": m_border = new[] { row.Borders.Vertical }; break;
                case "clvmgf": cell.VerticalMerge = CellMerge.Start; break;
                case "clvmrg": cell.VerticalMerge = CellMerge.Continue; break;
                case "clmgf": cell.HorizontalMerge = CellMerge.Start; break;
                case "clmrg": cell.HorizontalMerge = CellMerge.Continue; break;
                case "clvertalt":
                case "clvertalc":
                case "clvertalb":
                    // The ninth letter (t, c or b) gives the alignment's index.
                    cell.VerticalAlignment = (VerticalAlignment)"tcb".IndexOf(w[8]);
                    break;
                case "clcbpat": cell.BackColor = Col(p); break;
                case "clcfpat": cell.ForeColor = Col(p); break;
                case "clshdng": cell.TextureStyle = Texture(p); break;
                case "clbrdrt": m_border = new[] { cell.Borders.Top }; break;
                case "clbrdrl": m_border = new[] { cell.Borders.Left }; break;
                case "clbrdrb": m_border = new[] { cell.Borders.Bottom }; break;
                case "clbrdrr": m_border = new[] { cell.Borders.Right }; break;
                // \clpadl is the top margin and \clpadt the left one, as Word writes them.
                case "clpadl": cell.Paddings.Top = p / 20f; break;
                case "clpadt": cell.Paddings.Left = p / 20f; break;
                case "clpadr": cell.Paddings.Right = p / 20f; break;
                case "clpadb": cell.Paddings.Bottom = p / 20f; break;
                case "cellx":
                    // Stores the cell's right edge in twips with the format built so far. It then
                    // starts a new format, so cell words describe the cell whose \cellx follows
                    // them.
                    def.Cells.Add(new KeyValuePair<int, CellFormat>(p, cell));
                    def.Cell = new CellFormat(m_doc, null);
                    break;
                default: return false;
            }
            return true;
        }

        #endregion
    }
}
