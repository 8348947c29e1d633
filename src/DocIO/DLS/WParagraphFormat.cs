/*
 * Stores paragraph properties as boxed values keyed by the integer constants below, and creates
 * borders, tab stops and raw XML storage on demand. A value the paragraph does not set itself is
 * resolved by TryGetValue. It looks first at the owner's list level, then at the styles or the
 * explicit base format. GetDocDefaults and GetDefValue supply the final fallbacks. The frame
 * helpers compare this format with the paragraph before or after it, stepping into a neighbouring
 * table's edge cell. Import, nested merge and clone copy the stored values and rebuild borders and
 * tabs for the receiving format.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>Paragraph formatting. A value comes from the paragraph, then its style and the style's
    /// basedOn chain (BaseFormat), then the document defaults.</summary>
    internal class WParagraphFormat : FormatBase
    {
        /// <summary>
        /// These numbers are the storage keys, so renumbering one changes which stored value a
        /// property reads. FrameXKey (25) through WrapFrameAroundKey (33) must remain a contiguous
        /// block of frame properties, because IsFrame and IsInSameFrame loop over that range.
        /// FrameHeightRuleKey and DropCapKey are checked separately.
        /// </summary>
        internal const int HorizontalAlignmentKey = 0, LeftIndentKey = 1, RightIndentKey = 2, FirstLineIndentKey = 3,
            BeforeSpacingKey = 4, AfterSpacingKey = 5, LineSpacingKey = 6, LineSpacingRuleKey = 7, KeepKey = 8, KeepFollowKey = 9,
            WidowControlKey = 10, PageBreakBeforeKey = 11, BidiKey = 12, BackColorKey = 13, ForeColorKey = 14, TextureStyleKey = 15,
            OutlineLevelKey = 16, ContextualSpacingKey = 17, SpaceBeforeAutoKey = 18, SpaceAfterAutoKey = 19, BeforeLinesKey = 20,
            AfterLinesKey = 21, SuppressAutoHyphensKey = 22, MirrorIndentsKey = 23, SnapToGridKey = 24, FrameXKey = 25, FrameYKey = 26,
            FrameWidthKey = 27, FrameHeightKey = 28, FrameHorizontalPosKey = 29, FrameVerticalPosKey = 30,
            FrameHorizontalDistanceFromTextKey = 31, FrameVerticalDistanceFromTextKey = 32, WrapFrameAroundKey = 33,
            BackGroundColorKey = 34, AdjustRightIndentKey = 35, WordWrapKey = 36, SuppressLineNumbersKey = 37,
            FrameHeightRuleKey = 38, DropCapKey = 39, LinesToDropKey = 40, TextboxTightWrapKey = 41, AutoSpaceDEKey = 42, AutoSpaceDNKey = 43,
            LeftIndentCharsKey = 44, RightIndentCharsKey = 45, FirstLineIndentCharsKey = 46, BaseLineAlignmentKey = 47;

        /// <summary>
        /// Borders and tab stops stay null until their property is first read. ImportContainer,
        /// NestedParaFormatting and OnCloned skip copying them while they are null.
        /// </summary>
        private Borders m_borders;
        private TabCollection m_tabs;
        /// <summary>
        /// When cloned, this becomes a new dictionary that holds the same stream objects as the
        /// source.
        /// </summary>
        private Dictionary<string, Stream> m_xmlProps;

        /// <summary>
        /// Without an owner, TryGetValue has no paragraph for list-level or style lookups, so
        /// inherited values come only through BaseFormat.
        /// </summary>
        internal WParagraphFormat() : this(null, null) { }

        internal WParagraphFormat(WordDocument doc) : this(doc, null) { }

        internal WParagraphFormat(WordDocument doc, object owner) : base(doc, owner) { }

        internal HorizontalAlignment HorizontalAlignment { get => Get<HorizontalAlignment>(HorizontalAlignmentKey); set => Set(HorizontalAlignmentKey, value); }
        /// <summary>Indents in points; a negative first-line indent is a hanging indent.</summary>
        internal float LeftIndent { get => Get<float>(LeftIndentKey); set => Set(LeftIndentKey, value); }
        internal float RightIndent { get => Get<float>(RightIndentKey); set => Set(RightIndentKey, value); }
        internal float FirstLineIndent { get => Get<float>(FirstLineIndentKey); set => Set(FirstLineIndentKey, value); }
        /// <summary>Indents in hundredths of a character (0: not set).</summary>
        internal float LeftIndentChars { get => Get<float>(LeftIndentCharsKey); set => Set(LeftIndentCharsKey, value); }
        internal float RightIndentChars { get => Get<float>(RightIndentCharsKey); set => Set(RightIndentCharsKey, value); }
        internal float FirstLineIndentChars { get => Get<float>(FirstLineIndentCharsKey); set => Set(FirstLineIndentCharsKey, value); }
        internal float BeforeSpacing { get => Get<float>(BeforeSpacingKey); set => Set(BeforeSpacingKey, value); }
        internal float AfterSpacing { get => Get<float>(AfterSpacingKey); set => Set(AfterSpacingKey, value); }
        /// <summary>Spacing in hundredths of a line (0: not set).</summary>
        internal float BeforeLines { get => Get<float>(BeforeLinesKey); set => Set(BeforeLinesKey, value); }
        internal float AfterLines { get => Get<float>(AfterLinesKey); set => Set(AfterLinesKey, value); }
        internal bool SpaceBeforeAuto { get => Get<bool>(SpaceBeforeAutoKey); set => Set(SpaceBeforeAutoKey, value); }
        internal bool SpaceAfterAuto { get => Get<bool>(SpaceAfterAutoKey); set => Set(SpaceAfterAutoKey, value); }
        /// <summary>Line spacing: with rule Multiple, 12 points mean single spacing (24 double);
        /// with AtLeast and Exactly, the height in points.</summary>
        internal float LineSpacing { get => Get<float>(LineSpacingKey); set => Set(LineSpacingKey, value); }
        internal LineSpacingRule LineSpacingRule { get => Get<LineSpacingRule>(LineSpacingRuleKey); set => Set(LineSpacingRuleKey, value); }
        /// <summary>Keep the lines of the paragraph on one page.</summary>
        internal bool Keep { get => Get<bool>(KeepKey); set => Set(KeepKey, value); }
        /// <summary>Keep with the next paragraph.</summary>
        internal bool KeepFollow { get => Get<bool>(KeepFollowKey); set => Set(KeepFollowKey, value); }
        internal bool WidowControl { get => Get<bool>(WidowControlKey); set => Set(WidowControlKey, value); }
        internal bool PageBreakBefore { get => Get<bool>(PageBreakBeforeKey); set => Set(PageBreakBeforeKey, value); }
        /// <summary>Right-to-left paragraph.</summary>
        internal bool Bidi { get => Get<bool>(BidiKey); set => Set(BidiKey, value); }
        /// <summary>Shading fill colour.</summary>
        internal Color BackColor { get => Get<Color>(BackColorKey); set => Set(BackColorKey, value); }
        /// <summary>Shading pattern colour.</summary>
        internal Color ForeColor { get => Get<Color>(ForeColorKey); set => Set(ForeColorKey, value); }
        internal TextureStyle TextureStyle { get => Get<TextureStyle>(TextureStyleKey); set => Set(TextureStyleKey, value); }
        /// <summary>Background colour given apart from the shading (e.g. by an older format).</summary>
        internal Color BackGroundColor { get => Get<Color>(BackGroundColorKey); set => Set(BackGroundColorKey, value); }
        /// <summary>Outline level 0-8 (heading levels); 9 is body text.</summary>
        internal int OutlineLevel { get => Get<int>(OutlineLevelKey); set => Set(OutlineLevelKey, value); }
        /// <summary>Ignore spacing between paragraphs of the same style.</summary>
        internal bool ContextualSpacing { get => Get<bool>(ContextualSpacingKey); set => Set(ContextualSpacingKey, value); }
        internal bool SuppressAutoHyphens { get => Get<bool>(SuppressAutoHyphensKey); set => Set(SuppressAutoHyphensKey, value); }
        internal bool SuppressLineNumbers { get => Get<bool>(SuppressLineNumbersKey); set => Set(SuppressLineNumbersKey, value); }
        internal bool MirrorIndents { get => Get<bool>(MirrorIndentsKey); set => Set(MirrorIndentsKey, value); }
        internal bool SnapToGrid { get => Get<bool>(SnapToGridKey); set => Set(SnapToGridKey, value); }
        internal bool AdjustRightIndent { get => Get<bool>(AdjustRightIndentKey); set => Set(AdjustRightIndentKey, value); }
        internal bool WordWrap { get => Get<bool>(WordWrapKey); set => Set(WordWrapKey, value); }
        internal bool AutoSpaceDE { get => Get<bool>(AutoSpaceDEKey); set => Set(AutoSpaceDEKey, value); }
        internal bool AutoSpaceDN { get => Get<bool>(AutoSpaceDNKey); set => Set(AutoSpaceDNKey, value); }
        internal bool TextboxTightWrap { get => Get<bool>(TextboxTightWrapKey); set => Set(TextboxTightWrapKey, value); }
        /// <summary>Vertical alignment of the characters of a line: 0 auto, 1 top, 2 center, 3 baseline, 4 bottom.</summary>
        internal byte BaseLineAlignment { get => Get<byte>(BaseLineAlignmentKey); set => Set(BaseLineAlignmentKey, value); }

        /// <summary>Frame position in points, relative to FrameHorizontalPos/FrameVerticalPos (0 margin, 1 page, 2 column/paragraph).</summary>
        internal float FrameX { get => Get<float>(FrameXKey); set => Set(FrameXKey, value); }
        internal float FrameY { get => Get<float>(FrameYKey); set => Set(FrameYKey, value); }
        internal float FrameWidth { get => Get<float>(FrameWidthKey); set => Set(FrameWidthKey, value); }
        /// <summary>Frame height in points (rule given by FrameHeightRule: 0 auto, 1 at least, 2 exact).</summary>
        internal float FrameHeight { get => Get<float>(FrameHeightKey); set => Set(FrameHeightKey, value); }
        internal byte FrameHeightRule { get => Get<byte>(FrameHeightRuleKey); set => Set(FrameHeightRuleKey, value); }
        internal byte FrameHorizontalPos { get => Get<byte>(FrameHorizontalPosKey); set => Set(FrameHorizontalPosKey, value); }
        internal byte FrameVerticalPos { get => Get<byte>(FrameVerticalPosKey); set => Set(FrameVerticalPosKey, value); }
        internal float FrameHorizontalDistanceFromText { get => Get<float>(FrameHorizontalDistanceFromTextKey); set => Set(FrameHorizontalDistanceFromTextKey, value); }
        internal float FrameVerticalDistanceFromText { get => Get<float>(FrameVerticalDistanceFromTextKey); set => Set(FrameVerticalDistanceFromTextKey, value); }
        /// <summary>Frame text wrapping: 0 auto, 1 not beside, 2 around, 3 none, 4 tight, 5 through.</summary>
        internal byte WrapFrameAround { get => Get<byte>(WrapFrameAroundKey); set => Set(WrapFrameAroundKey, value); }
        /// <summary>Drop cap: 0 none, 1 drop, 2 in margin; LinesToDrop lines high.</summary>
        internal byte DropCap { get => Get<byte>(DropCapKey); set => Set(DropCapKey, value); }
        internal int LinesToDrop { get => Get<int>(LinesToDropKey); set => Set(LinesToDropKey, value); }

        /// <summary>
        /// Reading either property creates an empty collection, which from then on counts as
        /// present in the null checks above.
        /// </summary>
        internal Borders Borders => m_borders ?? (m_borders = new Borders(this));
        internal TabCollection Tabs => m_tabs ?? (m_tabs = new TabCollection(this));
        /// <summary>Raw XML kept for later processing, by element name (e.g. "sectPr").</summary>
        internal Dictionary<string, Stream> XmlProps => m_xmlProps ?? (m_xmlProps = new Dictionary<string, Stream>());

        /// <summary>True when the paragraph has frame properties.</summary>
        internal bool IsFrame
        {
            get
            {
                // Any stored frame position, size, distance or wrap value marks a frame. A height
                // rule or a drop cap alone also counts, but IsInFrame then excludes drop caps.
                for (int k = FrameXKey; k <= WrapFrameAroundKey; k++)
                    if (HasValue(k)) return true;
                return HasValue(FrameHeightRuleKey) || HasValue(DropCapKey);
            }
        }

        /// <summary>
        /// A drop-cap paragraph, or a paragraph inside a table cell, is not treated as framed even
        /// when it has frame properties.
        /// </summary>
        internal bool IsInFrame() => IsFrame && DropCap == 0 && !(m_owner is WParagraph p && p.IsInCell);

        /// <summary>True when both formats put their paragraphs into the same frame.</summary>
        internal bool IsInSameFrame(WParagraphFormat other)
        {
            // Both formats must be frames. Every property from FrameX to WrapFrameAround must then
            // be equal, plus the height rule. DropCap itself is not compared.
            if (other == null || !IsFrame || !other.IsFrame) return false;
            for (int k = FrameXKey; k <= WrapFrameAroundKey; k++)
                if (!Equals(GetPropertyValue(k), other.GetPropertyValue(k))) return false;
            return FrameHeightRule == other.FrameHeightRule;
        }

        /// <summary>
        /// Compares with the next paragraph. If the next item is a table, it compares with the
        /// first paragraph of that table's first cell.
        /// </summary>
        internal bool IsNextParagraphInSameFrame() => IsInSameFrame(GetSiblingFormat(true));

        /// <summary>
        /// Compares with the previous paragraph. If the previous item is a table, it compares with
        /// the last paragraph in the first cell of that table's last row.
        /// </summary>
        internal bool IsPreviousParagraphInSameFrame() => IsInSameFrame(GetSiblingFormat(false));

        private WParagraphFormat GetSiblingFormat(bool next)
        {
            // Returns null when the owner is not a paragraph, when the sibling is neither a
            // paragraph nor a table, or when the chosen cell is empty. A null result makes
            // IsInSameFrame false.
            Entity para = m_owner as WParagraph;
            Entity e = para == null ? null : (next ? para.NextSibling : para.PreviousSibling) as Entity;
            if (e is WTable t && t.Rows.Count > 0 && t.Rows[0].Cells.Count > 0)
            {
                WTextBody cell = next ? t.Rows[0].Cells[0] : t.LastRow.Cells[0];
                e = cell.ChildEntities.Count > 0 ? (next ? cell.ChildEntities.FirstItem : cell.ChildEntities.LastItem) : null;
            }
            return (e as WParagraph)?.ParagraphFormat;
        }

        /// <summary>
        /// "Heading 1" and "heading 9" match, because the prefix ignores case. "heading 10" fails
        /// on length and "heading 0" fails on the digit range. GetHeadingLevel reads the digit at
        /// index 8.
        /// </summary>
        internal bool IsBuiltInHeadingStyle(string styleName) =>
            styleName != null && styleName.Length == 9 && styleName.StartsWith("heading ", StringComparison.OrdinalIgnoreCase) && styleName[8] >= '1' && styleName[8] <= '9';

        /// <summary>The alignment as drawn: left and right swap in a right-to-left paragraph.</summary>
        internal HorizontalAlignment GetAlignmentToRender()
        {
            // Only Left and Right are mirrored when Bidi is set. All other alignments pass through
            // unchanged.
            HorizontalAlignment a = HorizontalAlignment;
            if (Bidi && a == HorizontalAlignment.Left) return HorizontalAlignment.Right;
            if (Bidi && a == HorizontalAlignment.Right) return HorizontalAlignment.Left;
            return a;
        }

        /// <summary>Gives the target every property, border and tab stop that it does not set itself.</summary>
        internal void NestedParaFormatting(WParagraphFormat target)
        {
            // Copies stored values, not resolved ones, and only for keys the target lacks, so the
            // target's own values are kept. Each of the eight border positions is merged the same
            // way key by key. Tab stops are copied only into an empty list, and the base format
            // only when the target has none.
            foreach (KeyValuePair<int, object> kv in m_propertiesHash)
                if (!target.m_propertiesHash.ContainsKey(kv.Key)) target.m_propertiesHash[kv.Key] = kv.Value;
            if (m_borders != null)
                for (int i = 0; i < 8; i++)
                {
                    Border src = m_borders[(Border.BorderPositions)i], dst = target.Borders[(Border.BorderPositions)i];
                    foreach (KeyValuePair<int, object> kv in src.m_propertiesHash)
                        if (!dst.m_propertiesHash.ContainsKey(kv.Key)) dst.m_propertiesHash[kv.Key] = kv.Value;
                }
            if (m_tabs != null && m_tabs.Count > 0 && target.Tabs.Count == 0) target.Tabs.ImportContainer(m_tabs);
            if (target.BaseFormat == null) target.BaseFormat = BaseFormat;
        }

        /// <summary>The format inherited from: the explicit base, or the owner paragraph's style.</summary>
        internal WParagraphFormat GetBaseParagraphFormat() => BaseFormat as WParagraphFormat;

        protected override FormatBase GetImplicitBase()
        {
            // A style's format inherits from its basedOn style. A paragraph's format inherits from
            // its resolved style, which falls back to Normal. Any other owner has no implicit
            // base.
            if (m_owner is WParagraphStyle s) return (s.BaseStyle as WParagraphStyle)?.ParagraphFormat;
            return (m_owner as WParagraph)?.ParaStyle?.ParagraphFormat;
        }

        internal override bool TryGetValue(int key, out object value)
        {
            // The format's own values come first. Next come values stored directly on the
            // paragraph's effective list level, so list-level settings override style values but
            // not the paragraph's own.
            if (m_propertiesHash.TryGetValue(key, out value)) return true;
            WParagraph para = m_owner as WParagraph;
            WListLevel level = para?.GetListLevel(null);
            if (level != null && level.ParagraphFormat.m_propertiesHash.TryGetValue(key, out value)) return true;
            // For a paragraph whose base is unset or belongs to a style, the answer comes from the
            // style lookup alone. BaseFormat is then not consulted.
            if (para != null && (m_baseFormat == null || m_baseFormat.OwnerBase is Style))
                return TryGetFromStyles(para, key, s => (s as WParagraphStyle)?.ParagraphFormat ?? (s as WTableStyle)?.ParagraphFormat, c => c.ParagraphFormat, out value);
            // Other owners, and a paragraph whose base is not a style's, read through BaseFormat.
            // The self check keeps a format that is its own base from recursing.
            FormatBase b = BaseFormat;
            return b != null && b != this && b.TryGetValue(key, out value);
        }

        /// <summary>
        /// Returns null when the format has no document.
        /// </summary>
        protected override FormatBase GetDocDefaults() => Document?.DefParaFormat;

        protected override object GetDefValue(int key)
        {
            // These values are used when nothing in the chain sets a key. Line spacing 12 with
            // rule Multiple means single spacing, and outline level 9 means body text.
            switch (key)
            {
                case HorizontalAlignmentKey: return HorizontalAlignment.Left;
                case LineSpacingKey: return 12f;
                case LineSpacingRuleKey: return LineSpacingRule.Multiple;
                case BackColorKey: case ForeColorKey: case BackGroundColorKey: return Color.Empty;
                case TextureStyleKey: return TextureStyle.TextureNone;
                case OutlineLevelKey: return 9;
                case LinesToDropKey: return 1;
                case WordWrapKey: case AutoSpaceDEKey: case AutoSpaceDNKey: case AdjustRightIndentKey: case SnapToGridKey: return true;
                case FrameHorizontalPosKey: case FrameVerticalPosKey: case WrapFrameAroundKey: case FrameHeightRuleKey: case DropCapKey: case BaseLineAlignmentKey: return (byte)0;
                case KeepKey: case KeepFollowKey: case WidowControlKey: case PageBreakBeforeKey: case BidiKey: case ContextualSpacingKey:
                case SpaceBeforeAutoKey: case SpaceAfterAutoKey: case SuppressAutoHyphensKey: case MirrorIndentsKey: case SuppressLineNumbersKey: case TextboxTightWrapKey: return false;
                // The fallback is a boxed float 0, so any key whose property is not a float needs
                // its own case above to return a value of its type. Indents, spacing and frame
                // lengths rely on this default.
                default: return 0f;
            }
        }

        internal override void ImportContainer(FormatBase source)
        {
            // Borders and tab stops live outside the property table, so they are imported
            // separately, and only when the source has created them.
            base.ImportContainer(source);
            if (source is WParagraphFormat pf)
            {
                if (pf.m_borders != null) Borders.ImportContainer(pf.m_borders);
                if (pf.m_tabs != null) Tabs.ImportContainer(pf.m_tabs);
            }
        }

        protected override void OnCloned(FormatBase source)
        {
            WParagraphFormat src = (WParagraphFormat)source;
            // Cleared first so that the clone never keeps border or tab objects taken from the
            // source. They are rebuilt below as objects owned by this format.
            m_borders = null;
            m_tabs = null;
            // A new dictionary holding the same stream objects as the source's, so the streams
            // themselves are shared.
            m_xmlProps = src.m_xmlProps == null ? null : new Dictionary<string, Stream>(src.m_xmlProps);
            if (src.m_borders != null) Borders.ImportContainer(src.m_borders);
            if (src.m_tabs != null) Tabs.ImportContainer(src.m_tabs);
        }
    }
}
