/*
 * Holds run formatting as keyed values and works out what a run actually shows. TryGetValue looks
 * a key up in the run's own values, then its character style, then the paragraph's styles or the
 * base format. GetImplicitBase, GetDocDefaults and GetDefValue supply the further fallbacks.
 * Script-specific values (far east, bidi) fall back to the general font name, size, bold and
 * italic. The render methods combine these with the script of the text and the document theme to
 * build the font used for drawing.
 */
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Office;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>Run formatting. A value comes from the run, then its character style, then the
    /// base (paragraph style) chain, then the document defaults.</summary>
    internal class WCharacterFormat : FormatBase
    {
        /// <summary>
        /// Keys into the property store; each property below owns one, and GetDefValue switches on
        /// them.
        /// </summary>
        internal const int TextColorKey = 1, FontNameKey = 2, FontSizeKey = 3, BoldKey = 4, ItalicKey = 5, StrikeoutKey = 6,
            UnderlineStyleKey = 7, UnderlineColorKey = 8, DoubleStrikeKey = 9, SubSuperScriptKey = 10, PositionKey = 11,
            CharacterSpacingKey = 12, ScalingKey = 13, AllCapsKey = 14, SmallCapsKey = 15, HiddenKey = 16, HighlightColorKey = 17,
            TextBackgroundColorKey = 18, ShadowKey = 19, EmbossKey = 20, EngraveKey = 21, OutLineKey = 22, BidiKey = 23,
            ComplexScriptKey = 24, BoldBidiKey = 25, ItalicBidiKey = 26, FontSizeBidiKey = 27, FontNameAsciiKey = 28,
            FontNameFarEastKey = 29, FontNameBidiKey = 30, FontNameNonFarEastKey = 31, SpecialKey = 32, KernKey = 33,
            LocaleIdASCIIKey = 34, LocaleIdFarEastKey = 35, LocaleIdBidiKey = 36, BiDirectionalOverrideKey = 37,
            SymExFontNameKey = 38, ForeColorKey = 39, TextureStyleKey = 40, NoProofKey = 41, SnapToGridKey = 42, IdctHintKey = 72;

        /// <summary>
        /// Name of the applied character style; CharStyle resolves it on every read, so a rename or
        /// removal of the style changes the result.
        /// </summary>
        private string m_charStyleName;
        /// <summary>
        /// Created only when Revisions is first read, so a format without revisions carries no
        /// list.
        /// </summary>
        private List<Revision> m_revisions;

        internal WCharacterFormat(WordDocument doc) : base(doc, null) { }

        internal WCharacterFormat(WordDocument doc, object owner) : base(doc, owner) { }

        internal Color TextColor { get => Get<Color>(TextColorKey); set => Set(TextColorKey, value); }
        /// <summary>The font name; setting it sets the names of every script.</summary>
        internal string FontName
        {
            // The general name falls back to the ASCII name and then to Times New Roman.
            get => GetFontName(FontNameKey, FontNameAsciiKey) ?? "Times New Roman";
            // Writing all five keys makes every script's name follow this value until one of them
            // is set on its own.
            set { Set(FontNameKey, value); Set(FontNameAsciiKey, value); Set(FontNameNonFarEastKey, value); Set(FontNameFarEastKey, value); Set(FontNameBidiKey, value); }
        }
        internal string FontNameAscii { get => GetFontName(FontNameAsciiKey, FontNameKey) ?? "Times New Roman"; set => Set(FontNameAsciiKey, value); }
        /// <summary>
        /// Each script-specific name tries its own key, then the general key, then the ASCII name.
        /// For example, with only FontName "Arial" set, FontNameFarEast returns "Arial".
        /// </summary>
        internal string FontNameFarEast { get => GetFontName(FontNameFarEastKey, FontNameKey) ?? FontNameAscii; set => Set(FontNameFarEastKey, value); }
        internal string FontNameBidi { get => GetFontName(FontNameBidiKey, FontNameKey) ?? FontNameAscii; set => Set(FontNameBidiKey, value); }
        internal string FontNameNonFarEast { get => GetFontName(FontNameNonFarEastKey, FontNameKey) ?? FontNameAscii; set => Set(FontNameNonFarEastKey, value); }

        /// <summary>
        /// Returns null rather than a default when neither key resolves, so each caller can pick
        /// its own fallback.
        /// </summary>
        private string GetFontName(int key, int fallbackKey) =>
            TryGetEffectiveValue(key, out object v) || TryGetEffectiveValue(fallbackKey, out v) ? v as string : null;
        internal float FontSize { get => Get<float>(FontSizeKey); set => Set(FontSizeKey, value); }
        /// <summary>
        /// The bidi size, bold and italic use their own key only when it resolves and otherwise
        /// mirror the plain value; for example, FontSize 12 with no bidi size gives FontSizeBidi
        /// 12.
        /// </summary>
        internal float FontSizeBidi { get => TryGetEffectiveValue(FontSizeBidiKey, out object v) ? (float)v : FontSize; set => Set(FontSizeBidiKey, value); }
        internal bool Bold { get => Get<bool>(BoldKey); set => Set(BoldKey, value); }
        internal bool Italic { get => Get<bool>(ItalicKey); set => Set(ItalicKey, value); }
        internal bool BoldBidi { get => TryGetEffectiveValue(BoldBidiKey, out object v) ? (bool)v : Bold; set => Set(BoldBidiKey, value); }
        internal bool ItalicBidi { get => TryGetEffectiveValue(ItalicBidiKey, out object v) ? (bool)v : Italic; set => Set(ItalicBidiKey, value); }
        internal bool Strikeout { get => Get<bool>(StrikeoutKey); set => Set(StrikeoutKey, value); }
        internal bool DoubleStrike { get => Get<bool>(DoubleStrikeKey); set => Set(DoubleStrikeKey, value); }
        internal UnderlineStyle UnderlineStyle { get => Get<UnderlineStyle>(UnderlineStyleKey); set => Set(UnderlineStyleKey, value); }
        internal Color UnderlineColor { get => Get<Color>(UnderlineColorKey); set => Set(UnderlineColorKey, value); }
        internal SubSuperScript SubSuperScript { get => Get<SubSuperScript>(SubSuperScriptKey); set => Set(SubSuperScriptKey, value); }
        /// <summary>Raise (positive) or lowering of the text in points.</summary>
        internal float Position { get => Get<float>(PositionKey); set => Set(PositionKey, value); }
        internal float CharacterSpacing { get => Get<float>(CharacterSpacingKey); set => Set(CharacterSpacingKey, value); }
        /// <summary>Horizontal scaling in percent.</summary>
        internal float Scaling { get => Get<float>(ScalingKey); set => Set(ScalingKey, value); }
        internal bool AllCaps { get => Get<bool>(AllCapsKey); set => Set(AllCapsKey, value); }
        internal bool SmallCaps { get => Get<bool>(SmallCapsKey); set => Set(SmallCapsKey, value); }
        internal bool Hidden { get => Get<bool>(HiddenKey); set => Set(HiddenKey, value); }
        internal Color HighlightColor { get => Get<Color>(HighlightColorKey); set => Set(HighlightColorKey, value); }
        /// <summary>Shading colour behind the text.</summary>
        internal Color TextBackgroundColor { get => Get<Color>(TextBackgroundColorKey); set => Set(TextBackgroundColorKey, value); }
        /// <summary>Pattern colour of the text shading.</summary>
        internal Color ForeColor { get => Get<Color>(ForeColorKey); set => Set(ForeColorKey, value); }
        internal TextureStyle TextureStyle { get => Get<TextureStyle>(TextureStyleKey); set => Set(TextureStyleKey, value); }
        internal bool Shadow { get => Get<bool>(ShadowKey); set => Set(ShadowKey, value); }
        internal bool Emboss { get => Get<bool>(EmbossKey); set => Set(EmbossKey, value); }
        internal bool Engrave { get => Get<bool>(EngraveKey); set => Set(EngraveKey, value); }
        internal bool OutLine { get => Get<bool>(OutLineKey); set => Set(OutLineKey, value); }
        /// <summary>Right-to-left run.</summary>
        internal bool Bidi { get => Get<bool>(BidiKey); set => Set(BidiKey, value); }
        internal bool ComplexScript { get => Get<bool>(ComplexScriptKey); set => Set(ComplexScriptKey, value); }
        internal bool Special { get => Get<bool>(SpecialKey); set => Set(SpecialKey, value); }
        internal bool NoProof { get => Get<bool>(NoProofKey); set => Set(NoProofKey, value); }
        internal bool SnapToGrid { get => Get<bool>(SnapToGridKey); set => Set(SnapToGridKey, value); }
        /// <summary>Font size from which kerning applies (0: none).</summary>
        internal float Kern { get => Get<float>(KernKey); set => Set(KernKey, value); }
        /// <summary>
        /// Kerning applies when a threshold is set and the rendered size reaches it; for example,
        /// Kern 14 gives false for a 12 pt font and true for a 16 pt font.
        /// </summary>
        internal bool IsKernFont => Kern > 0 && GetFontSizeToRender() >= Kern;
        internal short LocaleIdASCII { get => Get<short>(LocaleIdASCIIKey); set => Set(LocaleIdASCIIKey, value); }
        internal short LocaleIdFarEast { get => Get<short>(LocaleIdFarEastKey); set => Set(LocaleIdFarEastKey, value); }
        internal short LocaleIdBidi { get => Get<short>(LocaleIdBidiKey); set => Set(LocaleIdBidiKey, value); }
        internal BiDirectionalOverride BiDirectionalOverride { get => Get<BiDirectionalOverride>(BiDirectionalOverrideKey); set => Set(BiDirectionalOverrideKey, value); }
        /// <summary>Font of a symbol given by a symEx element.</summary>
        internal string SymExFontName { get => Get<string>(SymExFontNameKey); set => Set(SymExFontNameKey, value); }
        /// <summary>Font hint: which script's font renders characters shared by several scripts.</summary>
        internal FontHintType IdctHint { get => Get<FontHintType>(IdctHintKey); set => Set(IdctHintKey, value); }

        internal string CharStyleName { get => m_charStyleName; set => m_charStyleName = value; }
        /// <summary>Style id given when two styles share the name.</summary>
        internal string CharStyleId { get; set; }

        /// <summary>
        /// Finds the character style by name on every read. It is null when no name is set, when
        /// there is no document, or when the match is not a WCharacterStyle.
        /// </summary>
        internal WCharacterStyle CharStyle
        {
            get
            {
                if (string.IsNullOrEmpty(m_charStyleName) || Document == null) return null;
                return Document.Styles.FindByName(m_charStyleName, StyleType.CharacterStyle) as WCharacterStyle;
            }
        }

        /// <summary>
        /// The list is created on first read; HasRevision reads the field directly, so it never
        /// creates the list.
        /// </summary>
        internal List<Revision> Revisions => m_revisions ?? (m_revisions = new List<Revision>());
        /// <summary>
        /// Moved-in text counts as inserted and moved-out text counts as deleted.
        /// </summary>
        internal bool IsInsertRevision => HasRevision(RevisionType.Insertions) || HasRevision(RevisionType.MoveTo);
        internal bool IsDeleteRevision => HasRevision(RevisionType.Deletions) || HasRevision(RevisionType.MoveFrom);
        internal bool IsChangedFormat => HasRevision(RevisionType.Formatting);

        /// <summary>
        /// Checks this format's own revisions first. For a format owned by a paragraph item, it
        /// then checks the item's revisions.
        /// </summary>
        private bool HasRevision(RevisionType type)
        {
            if (m_revisions != null)
                foreach (Revision r in m_revisions)
                    if (r.RevisionType == type) return true;
            Entity owner = m_owner as Entity;
            // owner is only used when m_owner is a ParagraphItem.
            return m_owner is ParagraphItem && owner.m_revisions != null && owner.m_revisions.Exists(r => r.RevisionType == type);
        }

        /// <summary>
        /// ShowMarkup is a set of flags, so each check masks out one revision type.
        /// </summary>
        internal bool IsNeedToShowInsertionMarkups() => Document != null && (Document.RevisionOptions.ShowMarkup & RevisionType.Insertions) != 0;
        internal bool IsNeedToShowDeletionMarkups() => Document != null && (Document.RevisionOptions.ShowMarkup & RevisionType.Deletions) != 0;

        /// <summary>
        /// Theme references start with major, minor, +mj or +mn; any other name is used as a real
        /// font name.
        /// </summary>
        internal bool IsThemeFont(string fontName) => fontName != null && (fontName.StartsWith("major") || fontName.StartsWith("minor") || fontName.StartsWith("+mj") || fontName.StartsWith("+mn"));

        /// <summary>The font name that renders text of the given script, with theme fonts resolved.</summary>
        internal string GetFontNameToRender(FontScriptType scriptType)
        {
            string name;
            // East Asian scripts use the far-east name. Right-to-left runs, complex-script runs
            // and Arabic or Hebrew text use the bidi name. Everything else uses the ASCII name.
            if (TextSplitter.IsEastAsiaScript(scriptType)) name = FontNameFarEast;
            else if (Bidi || ComplexScript || scriptType == FontScriptType.Arabic || scriptType == FontScriptType.Hebrew) name = FontNameBidi;
            else name = FontNameAscii;
            return ResolveFontName(name, scriptType);
        }

        /// <summary>The font name chosen by the font hint for text shared by scripts.</summary>
        internal string GetFontNameFromHint(FontScriptType scriptType)
        {
            // An EastAsia or CS hint overrides the script-based choice; any other hint defers to
            // GetFontNameToRender.
            FontHintType hint = IdctHint;
            if (hint == FontHintType.EastAsia) return ResolveFontName(FontNameFarEast, scriptType);
            if (hint == FontHintType.CS) return ResolveFontName(FontNameBidi, scriptType);
            return GetFontNameToRender(scriptType);
        }

        private string ResolveFontName(string name, FontScriptType scriptType)
        {
            // A theme reference is replaced by the theme's font for this script, with the far-east
            // locale passed on for choosing a script table.
            if (IsThemeFont(name) && Document != null) name = Document.Themes.GetFontName(name, scriptType, LocaleIdFarEast);
            // An empty or null result ends at Times New Roman, so rendering always gets a name.
            return string.IsNullOrEmpty(name) ? "Times New Roman" : name;
        }

        /// <summary>
        /// Right-to-left or complex-script runs render with the bidi size, bold and italic.
        /// </summary>
        internal float GetFontSizeToRender() => Bidi || ComplexScript ? FontSizeBidi : FontSize;
        internal bool GetBoldToRender() => Bidi || ComplexScript ? BoldBidi : Bold;
        internal bool GetItalicToRender() => Bidi || ComplexScript ? ItalicBidi : Italic;

        /// <summary>
        /// Maps the formatting to System.Drawing flags: any underline style other than None sets
        /// Underline, and double strike also sets Strikeout.
        /// </summary>
        internal FontStyle GetFontStyle()
        {
            FontStyle style = FontStyle.Regular;
            if (GetBoldToRender()) style |= FontStyle.Bold;
            if (GetItalicToRender()) style |= FontStyle.Italic;
            if (UnderlineStyle != UnderlineStyle.None) style |= FontStyle.Underline;
            if (Strikeout || DoubleStrike) style |= FontStyle.Strikeout;
            return style;
        }

        /// <summary>
        /// Needs a document, since the font comes from its FontSettings.
        /// </summary>
        internal Font GetFontToRender(FontScriptType scriptType) =>
            Document.FontSettings.GetFont(GetFontNameToRender(scriptType), GetFontSizeToRender(), GetFontStyle(), scriptType);

        /// <summary>
        /// The font for the English script, which uses the ASCII name unless the run is bidi or
        /// complex script.
        /// </summary>
        internal Font Font => GetFontToRender(FontScriptType.English);

        /// <summary>
        /// Lookup order for a key: this format's own values, then the character style's format.
        /// Next comes the paragraph's styles when there is no base format or the base belongs to a
        /// style; otherwise the base format is used.
        /// </summary>
        internal override bool TryGetValue(int key, out object value)
        {
            if (m_propertiesHash.TryGetValue(key, out value)) return true;
            WCharacterStyle style = CharStyle;
            // The style is skipped when its format is this one, so a character style's own format
            // does not look itself up again.
            if (style != null && style.CharacterFormat != this && style.CharacterFormat.TryGetValue(key, out value)) return true;
            WParagraph para = m_owner as WParagraph ?? (m_owner as ParagraphItem)?.GetOwnerParagraphValue();
            // A format tied to a paragraph or paragraph item resolves through TryGetFromStyles,
            // given selectors that pick a character format.
            if (para != null && (m_baseFormat == null || m_baseFormat.OwnerBase is Style))
                return TryGetFromStyles(para, key, s => s.CharacterFormat, c => c.CharacterFormat, out value);
            FormatBase b = BaseFormat;
            // The b != this test stops a format that is its own base from looking itself up again.
            return b != null && b != this && b.TryGetValue(key, out value);
        }

        /// <summary>
        /// A style's format inherits from its base style's format, and a run or paragraph format
        /// inherits from the paragraph style; otherwise there is no implicit base.
        /// </summary>
        protected override FormatBase GetImplicitBase()
        {
            if (m_owner is Style s) return s.BaseStyle?.CharacterFormat;
            WParagraph para = m_owner as WParagraph ?? (m_owner as ParagraphItem)?.GetOwnerParagraphValue();
            return para?.ParaStyle?.CharacterFormat;
        }

        /// <summary>
        /// The document-wide default character format, or null when there is no document.
        /// </summary>
        protected override FormatBase GetDocDefaults() => Document?.DefCharFormat;

        protected override object GetDefValue(int key)
        {
            switch (key)
            {
                // Defaults when nothing is set: 10 pt size, 100 percent scaling, empty colours, no
                // offsets, and locale 1033; the default branch covers the boolean flags.
                case FontSizeKey: return 10f;
                case ScalingKey: return 100f;
                case TextColorKey: case UnderlineColorKey: case HighlightColorKey: case TextBackgroundColorKey: case ForeColorKey: return Color.Empty;
                case UnderlineStyleKey: return UnderlineStyle.None;
                case SubSuperScriptKey: return SubSuperScript.None;
                case BiDirectionalOverrideKey: return BiDirectionalOverride.None;
                case TextureStyleKey: return TextureStyle.TextureNone;
                case IdctHintKey: return FontHintType.Default;
                case PositionKey: case CharacterSpacingKey: case KernKey: case FontSizeBidiKey: return 0f;
                case LocaleIdASCIIKey: case LocaleIdFarEastKey: case LocaleIdBidiKey: return (short)1033;
                // Font names default to null, which the font name getters replace with their own
                // fallbacks.
                case FontNameKey: case FontNameAsciiKey: case FontNameFarEastKey: case FontNameBidiKey: case FontNameNonFarEastKey: case SymExFontNameKey: return null;
                default: return false;
            }
        }

        /// <summary>
        /// Copies the stored values through the base class, then the style name, style id and
        /// revisions. A null style name or id in the source leaves this format's own value in
        /// place.
        /// </summary>
        internal override void ImportContainer(FormatBase source)
        {
            base.ImportContainer(source);
            if (source is WCharacterFormat cf)
            {
                if (cf.m_charStyleName != null) m_charStyleName = cf.m_charStyleName;
                if (cf.CharStyleId != null) CharStyleId = cf.CharStyleId;
                // The source's revisions are appended after any this format already has.
                if (cf.m_revisions != null) Revisions.AddRange(cf.m_revisions);
            }
        }

        /// <summary>
        /// Gives the copy its own list holding the source's revisions, so adding a revision to one
        /// format does not change the other's list.
        /// </summary>
        protected override void OnCloned(FormatBase source)
        {
            m_revisions = null;
            if ((source as WCharacterFormat).m_revisions != null) Revisions.AddRange((source as WCharacterFormat).m_revisions);
        }
    }
}
