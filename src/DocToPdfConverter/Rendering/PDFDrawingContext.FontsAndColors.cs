/*
 * Picks the color and the font used to draw one run of document text onto a PDF page. GetTextColor
 * applies a fixed order: revision markup colors first, then paragraph-style colors inside TOC
 * hyperlinks, then an explicit character color, then text box or shape font colors. If none of
 * these applies, it uses an automatic black or white that contrasts with cell shading, fills,
 * paragraph shading or text background. Both GetFont overloads clean up the font name and size,
 * ask the document's FontSettings for a font, swap in substitutes that FontNames does not hold,
 * and resize bidi or complex-script text. GetTextColor reads the shared fields currTextRange and
 * currParagraph, so its answer depends on which run those point to when it is called.
 */
using System;
using System.Drawing;
using System.Globalization;
using Syncfusion.Layouting;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.Office;


namespace Syncfusion.DocToPdfConverter.Rendering
{
    internal partial class PDFDrawingContext : DocumentLayouter
    {
        /// <summary>
        /// Builds the result in stages. Revision colors return at once. Otherwise one source is
        /// picked, and when none applies the color is flagged automatic and chosen by contrast. For
        /// example, a run with an explicit character color outside any TOC link returns that color
        /// as is. A run with no color in a paragraph of a dark-shaded table cell gets white.
        /// </summary>
        public Color GetTextColor(WCharacterFormat charFormat)
        {
            // Black is also the final answer when the color is automatic but no source paragraph
            // could be found, because the contrast block then never runs.
            Color foreColor = Color.Black;
            bool isAutomatic = false;
            // A run inside an inline content control keeps currParagraph as its paragraph. Any
            // other run uses its own owner, which becomes null when that owner is not a
            // WParagraph.
            WParagraph sourceParagraph = currParagraph;
            if (currTextRange != null && !(currTextRange.Owner is InlineContentControl))
                sourceParagraph = currTextRange.Owner as WParagraph;
            // The owner entity (text box, shape, child shape or table cell) decides the later
            // fallbacks and fill checks.
            Entity ownerEntity = null;
            if (sourceParagraph != null)
                ownerEntity = sourceParagraph.GetOwnerEntity();
            // Revision colors apply only while revision marks are shown. Insertion is tested
            // before deletion, and either one returns straight away, so the contrast and
            // transparent rules below never touch revision text.
            if (currTextRange != null && currTextRange.Document.RevisionOptions.ShowRevisionMarks)
            {
                var options = currTextRange.Document.RevisionOptions;
                if (charFormat.IsInsertRevision && charFormat.IsNeedToShowInsertionMarkups())
                {
                    // Passing true makes Auto and ByAuthor give the insertion color instead of the
                    // default revision color.
                    foreColor = GetRevisionColor(options.InsertedTextColor, true);
                    return foreColor;
                }
                else if (charFormat.IsDeleteRevision && charFormat.IsNeedToShowDeletionMarkups())
                {
                    foreColor = GetRevisionColor(options.DeletedTextColor);
                    return foreColor;
                }
            }

            //If current textrange is Inside TOC or In Hyperlink field.
            if (isTOCParagraphInHyperLink(currTextRange))
            {
                // The run's own value under key 1 in PropertiesHash decides whether its character
                // color is looked at. Without that entry, the paragraph style's color is used
                // directly.
                if (charFormat.PropertiesHash.ContainsKey(1))
                {
                    WCharacterStyle charStyle = charFormat.CharStyle;
                    // A run whose color only equals the Hyperlink style's color takes the
                    // paragraph style's text color instead, or black when there is no paragraph or
                    // style. So TOC entries do not show the link color that came from the style.
                    if (charStyle != null && charStyle.Name == "Hyperlink" &&
                        charStyle.CharacterFormat.TextColor == charFormat.TextColor)
                        foreColor = sourceParagraph != null ?
                            (sourceParagraph.ParaStyle != null ? sourceParagraph.ParaStyle.CharacterFormat.TextColor : Color.Black) : Color.Black;
                    else
                        foreColor = charFormat.TextColor;
                }
                else
                    foreColor = sourceParagraph != null ?
                        (sourceParagraph.ParaStyle != null ? sourceParagraph.ParaStyle.CharacterFormat.TextColor : Color.Black) : Color.Black;
                // When either path yields Color.Empty, the color becomes automatic and is settled
                // by the contrast rules below.
                isAutomatic = foreColor == Color.Empty;

            }
            else if (!charFormat.TextColor.IsEmpty)
                foreColor = charFormat.TextColor;
            else if (ownerEntity is WTextBox && !(ownerEntity as WTextBox).TextBoxFormat.TextThemeColor.IsEmpty)
                foreColor = (ownerEntity as WTextBox).TextBoxFormat.TextThemeColor;
            else if (ownerEntity is Shape)
            {
                // A shape's font reference color is used as is unless the run or paragraph has a
                // background. Then black or white is chosen against the text background first,
                // then the paragraph BackGroundColor, then its BackColor.
                var obj = ownerEntity as Shape;
                if (obj.FontRefColor != Color.Empty)
                {
                    foreColor = obj.FontRefColor;
                    if (!charFormat.TextBackgroundColor.IsEmpty)
                        foreColor = (WordColor.IsNotVeryDarkColor(charFormat.TextBackgroundColor) ? Color.Black : Color.White);
                    else if (!sourceParagraph.ParagraphFormat.BackGroundColor.IsEmpty)
                        foreColor = (WordColor.IsNotVeryDarkColor(sourceParagraph.ParagraphFormat.BackGroundColor) ? Color.Black : Color.White);
                    else if (!sourceParagraph.ParagraphFormat.BackColor.IsEmpty)
                        foreColor = (WordColor.IsNotVeryDarkColor(sourceParagraph.ParagraphFormat.BackColor) ? Color.Black : Color.White);
                }
                else
                    isAutomatic = true;
            }
            else if (ownerEntity is ChildShape)
            {
                // A child shape uses its font reference color without any background contrast
                // check. With no such color it falls back to automatic.
                var obj = ownerEntity as ChildShape;
                if (obj.FontRefColor != Color.Empty)
                    foreColor = obj.FontRefColor;
                else
                    isAutomatic = true;
            }
            else
                isAutomatic = true;

            // The checks below overwrite foreColor in turn, so the last one that applies wins:
            // cell color or texture, then text box or shape fill, then paragraph back color, then
            // text background. For example, a dark cell with a light text background ends up
            // black.
            if (isAutomatic && sourceParagraph != null)
            {
                foreColor = Color.Black;
                // The paragraph's owner entity is tested for being a table cell before its
                // CellFormat is read.
                if (sourceParagraph != null && sourceParagraph.IsInCell && sourceParagraph.GetOwnerEntity() is WTableCell)
                {

                    var cellFormat = (sourceParagraph.GetOwnerEntity() as WTableCell).CellFormat;
                    // Only a cell background that WordColor rates as very dark switches the text
                    // to white.
                    if (!cellFormat.BackColor.IsEmpty && !WordColor.IsNotVeryDarkColor(cellFormat.BackColor))
                        foreColor = Color.White;
                    //If cell having textureStyle means need to check its pattern color to decide the text forecolor.
                    TextureStyle texture = cellFormat.TextureStyle;
                    // A texture replaces the plain background result, because both of its branches
                    // assign foreColor.
                    if (texture != TextureStyle.TextureNone)
                    {
                        Color foreColorPattern = cellFormat.ForeColor;
                        Color backColor = cellFormat.BackColor;
                        // Percent textures get their percentage from the enum name. A name such as
                        // Texture12Pt5Percent becomes "12Pt5", then "12.5" and 12.5f. An empty
                        // background counts as white for this step.
                        if (texture.ToString().Contains("Percent"))
                        {
                            if (backColor.IsEmpty)
                                backColor = Color.White;
                            string percent = (texture.ToString().Replace("Texture", "").Replace("Percent", "").Replace("Pt", "."));
                            // Parsing with the invariant culture keeps "." as the decimal
                            // separator whatever the thread culture.
                            var num = Single.Parse(percent, CultureInfo.InvariantCulture);
                            // The color from GetForeColor for that percentage replaces the pattern
                            // color before the darkness test.
                            foreColorPattern = GetForeColor(foreColorPattern, backColor, num);
                        }
                        // White is chosen only for percent or solid textures whose resulting
                        // pattern color is very dark. Any other texture always gives black,
                        // whatever the cell background.
                        if (((!foreColorPattern.IsEmpty && texture.ToString().Contains("Percent")) || texture == TextureStyle.TextureSolid)
                            && !WordColor.IsNotVeryDarkColor(foreColorPattern))
                            foreColor = Color.White;
                        else
                            foreColor = Color.Black;
                    }
                }

                // A very dark fill on the owning text box or shape forces white and overrides the
                // cell result.
                if ((ownerEntity is WTextBox && ((ownerEntity as WTextBox).TextBoxFormat != null) && !((ownerEntity as WTextBox).TextBoxFormat.FillColor.IsEmpty) &&
                !(WordColor.IsNotVeryDarkColor((ownerEntity as WTextBox).TextBoxFormat.FillColor)))
                    || (ownerEntity is Shape && !((ownerEntity as Shape).FillFormat.Color.IsEmpty) && !(WordColor.IsNotVeryDarkColor((ownerEntity as Shape).FillFormat.Color))))
                    foreColor = Color.White;
                // A very dark paragraph back color also forces white.
                if (!sourceParagraph.ParagraphFormat.BackColor.IsEmpty && !WordColor.IsNotVeryDarkColor(sourceParagraph.ParagraphFormat.BackColor))
                    foreColor = Color.White;
                // The run's own text background is checked last and can set either black or white,
                // so it overrides every earlier automatic choice.
                if (!charFormat.TextBackgroundColor.IsEmpty)
                {
                    if (WordColor.IsNotVeryDarkColor(charFormat.TextBackgroundColor))
                        foreColor = Color.Black;
                    else
                        foreColor = Color.White;
                }
            }

            // Transparent is drawn as white. This includes an explicit transparent character
            // color, but not revision colors, which returned earlier.
            if (foreColor == Color.Transparent)
                foreColor = Color.White;

            return foreColor;
        }


        /// <summary>
        /// Takes the font name from the range's own character format for its script type, but the
        /// size and style from charFormat. It then applies the hint, the name and size fixes,
        /// substitution and bidi resizing, in the same order as the script-type overload.
        /// </summary>
        public Font GetFont(WTextRange txtRange, WCharacterFormat charFormat, string text)
        {
            Font font = null;
            string fontName = null;
            float fontSize = 0f;
            FontStyle fontStyle = FontStyle.Regular;
            if (txtRange != null && txtRange.OwnerParagraph != null)
            {
                WParagraph paragraph = txtRange.OwnerParagraph;
                if (paragraph == null)
                    return GetFont(txtRange.ScriptType, charFormat, text);
            }
            if (txtRange != null)
                fontName = txtRange.CharacterFormat.GetFontNameToRender(txtRange.ScriptType);
            fontSize = charFormat.GetFontSizeToRender();
            // The style starts from charFormat. Runs in TOC or TOC-hyperlink paragraphs may have
            // their character style's own style bits removed.
            if (txtRange != null && txtRange.CharacterFormat != null)
            {
                string charStyleName = txtRange.CharacterFormat.CharStyleName;
                FontStyle style = charFormat.GetFontStyle();

                // Outside such paragraphs, or for runs whose style is not named Hyperlink, the
                // full style from charFormat is kept.
                if(charStyleName != "Hyperlink" || !(IsTOC(txtRange)))
                   fontStyle = style;
                // In a TOC paragraph, when the style check holds, the bits set by the character
                // style are cleared. For example, a run styled Bold|Underline whose character
                // style adds Underline is drawn Bold only.
                if (IsTOC(txtRange))
                {
                    fontStyle = (txtRange.CharacterFormat.CharStyle != null && (charStyleName != null && (charStyleName.ToLower() == "hyperlink") || txtRange.CharacterFormat.CharStyle.StyleId == 85)) ?
                        style & ~txtRange.CharacterFormat.CharStyle.CharacterFormat.GetFontStyle() : style;
                }
            }
            if (txtRange != null)
            {
                if (txtRange.Text.Trim(' ') == string.Empty)
                {
                    var layoutInfo = (txtRange as IWidget).LayoutInfo;
                }
            }
            // When property 72 is set and IsUnicodeText accepts the text, the name from
            // GetFontNameFromHint replaces the one taken above.
            if (charFormat.HasValue(72) && IsUnicodeText(text) && txtRange != null)
                fontName = charFormat.GetFontNameFromHint(txtRange.ScriptType);
            // The name "Times New Roman Bold" is replaced by the plain family name before lookup.
            if (fontName == "Times New Roman Bold")
                fontName = "Times New Roman";

            //if no font size is specified, add few default values
            if (fontSize == 0.0f)
                fontSize = 0.5f;

            // ArialUnicodeMS goes through the document's substitution table, or becomes Arial when
            // the table has no entry. This path skips the FontNames check below.
            if (fontName == "ArialUnicodeMS")
            {
                if (charFormat.Document.FontSubstitutionTable.ContainsKey(fontName))
                    fontName = charFormat.Document.FontSubstitutionTable[fontName];
                else
                    fontName = "Arial";
                font = charFormat.Document.FontSettings.GetFont(fontName, fontSize, fontStyle, txtRange.ScriptType);
            }
            else
            {
                font = charFormat.Document.FontSettings.GetFont(fontName, fontSize, fontStyle, txtRange.ScriptType);
                // When FontNames is set and the resolved font's name is not among its values,
                // UpdateAlternateFont retries the lookup through the substitution table.
                if (FontNames != null && !FontNames.ContainsValue(font.Name))
                    UpdateAlternateFont(charFormat, fontName, ref font);
            }
            if (txtRange != null)
            {
                // Bidi or complex-script runs may get the font again at the render size.
                // UpdateBidiFont keeps the resolved font's name and style.
                if (txtRange.CharacterFormat.Bidi || txtRange.CharacterFormat.ComplexScript)
                    font = UpdateBidiFont(txtRange.ScriptType, txtRange.CharacterFormat, font, fontSize, txtRange.CharacterFormat.GetFontStyle());
            }
            return font;
        }


        #region Private Methods

        /// <summary>
        /// Shortcut for a color that is neither an insertion nor a resolved comment.
        /// </summary>
        private Color GetRevisionColor(RevisionColor revisionColor)
        {
            return GetRevisionColor(revisionColor, false);
        }

        /// <summary>
        /// Shortcut that treats the color as an unresolved comment.
        /// </summary>
        private Color GetRevisionColor(RevisionColor revisionColor, bool isInsertText)
        {
            return GetRevisionColor(revisionColor, isInsertText, false);
        }

        private Color GetRevisionColor(RevisionColor revisionColor, bool isInsertText, bool isResolvedComment)
        {
            // Maps each RevisionColor to fixed RGB values. Only Auto and ByAuthor look at
            // isInsertText, and it takes priority over isResolvedComment there. Their default
            // value equals Red, and their insertion value equals Blue's normal value.
            switch (revisionColor)
            {
                case RevisionColor.Auto:
                case RevisionColor.ByAuthor:
                    if (isInsertText == true)
                        return Color.FromArgb(46, 151, 211);
                    else if (isResolvedComment)
                        return Color.FromArgb(252, 177, 194);
                    else
                        return Color.FromArgb(181, 8, 46);
                case RevisionColor.Black:
                    if (isResolvedComment)
                        return Color.FromArgb(191, 191, 191);
                    else
                        return Color.FromArgb(0, 0, 0);
                case RevisionColor.Blue:
                    if (isResolvedComment)
                        return Color.FromArgb(202, 228, 244);
                    else
                        return Color.FromArgb(46, 151, 211);
                case RevisionColor.BrightGreen:
                    if (isResolvedComment)
                        return Color.FromArgb(224, 232, 215);
                    else
                        return Color.FromArgb(132, 163, 91);
                case RevisionColor.DarkBlue:
                    if (isResolvedComment)
                        return Color.FromArgb(199, 220, 235);
                    else
                        return Color.FromArgb(55, 110, 150);
                case RevisionColor.DarkRed:
                    if (isResolvedComment)
                        return Color.FromArgb(244, 198, 202);
                    else
                        return Color.FromArgb(136, 24, 36);
                case RevisionColor.DarkYellow:
                    if (isResolvedComment)
                        return Color.FromArgb(248, 231, 201);
                    else
                        return Color.FromArgb(224, 154, 43);
                case RevisionColor.Gray25:
                    if (isResolvedComment)
                        return Color.FromArgb(231, 232, 233);
                    else
                        return Color.FromArgb(160, 163, 169);
                case RevisionColor.Gray50:
                    if (isResolvedComment)
                        return Color.FromArgb(209, 213, 216);
                    else
                        return Color.FromArgb(80, 86, 94);
                case RevisionColor.Green:
                    if (isResolvedComment)
                        return Color.FromArgb(190, 226, 196);
                    else
                        return Color.FromArgb(44, 98, 52);
                case RevisionColor.Pink:
                    if (isResolvedComment)
                        return Color.FromArgb(242, 204, 227);
                    else
                        return Color.FromArgb(206, 51, 143);
                case RevisionColor.Red:
                    if (isResolvedComment)
                        return Color.FromArgb(252, 177, 194);
                    else
                        return Color.FromArgb(181, 8, 46);
                case RevisionColor.Teal:
                    if (isResolvedComment)
                        return Color.FromArgb(187, 239, 244);
                    else
                        return Color.FromArgb(27, 156, 171);
                case RevisionColor.Turquoise:
                    if (isResolvedComment)
                        return Color.FromArgb(218, 239, 242);
                    else
                        return Color.FromArgb(62, 175, 194);
                case RevisionColor.Violet:
                    if (isResolvedComment)
                        return Color.FromArgb(219, 196, 230);
                    else
                        return Color.FromArgb(99, 50, 119);
                // White returns the same value whether or not the comment is resolved.
                case RevisionColor.White:
                    return Color.FromArgb(255, 255, 255);
                case RevisionColor.Yellow:
                    if (isResolvedComment)
                        return Color.FromArgb(254, 243, 218);
                    else
                        return Color.FromArgb(250, 210, 114);
                case RevisionColor.ClassicRed:
                    if (isResolvedComment)
                        return Color.FromArgb(255, 191, 191);
                    else
                        return Color.FromArgb(255, 0, 0);
                case RevisionColor.ClassicBlue:
                    if (isResolvedComment)
                        return Color.FromArgb(191, 191, 255);
                    else
                        return Color.FromArgb(0, 0, 255);
            }

            // Any RevisionColor not listed above gives Color.Empty.
            return Color.Empty;
        }

        /// <summary>
        /// Gives the fill color for each RevisionColor, with a separate value for resolved
        /// comments. Auto and ByAuthor share Red's values, White shares Black's values, and
        /// unlisted values give Color.Empty.
        /// </summary>
        private Color GetRevisionFillColor(RevisionColor revisionColor, bool isResolvedComment)
        {
            switch (revisionColor)
            {
                case RevisionColor.Auto:
                case RevisionColor.ByAuthor:
                    if (isResolvedComment)
                        return Color.FromArgb(255, 244, 247);
                    else
                        return Color.FromArgb(253, 215, 223);
                case RevisionColor.Black:
                    if (isResolvedComment)
                        return Color.FromArgb(248, 248, 248);
                    else
                        return Color.FromArgb(233, 233, 233);
                case RevisionColor.Blue:
                    if (isResolvedComment)
                        return Color.FromArgb(247, 251, 253);
                    else
                        return Color.FromArgb(220, 237, 248);
                case RevisionColor.BrightGreen:
                    if (isResolvedComment)
                        return Color.FromArgb(251, 252, 248);
                    else
                        return Color.FromArgb(235, 240, 227);
                case RevisionColor.DarkBlue:
                    if (isResolvedComment)
                        return Color.FromArgb(248, 250, 252);
                    else
                        return Color.FromArgb(224, 235, 243);
                case RevisionColor.DarkRed:
                    if (isResolvedComment)
                        return Color.FromArgb(254, 245, 247);
                    else
                        return Color.FromArgb(249, 219, 222);
                case RevisionColor.DarkYellow:
                    if (isResolvedComment)
                        return Color.FromArgb(254, 251, 245);
                    else
                        return Color.FromArgb(250, 238, 218);
                case RevisionColor.Gray25:
                    if (isResolvedComment)
                        return Color.FromArgb(250, 250, 250);
                    else
                        return Color.FromArgb(233, 235, 235);
                case RevisionColor.Gray50:
                    if (isResolvedComment)
                        return Color.FromArgb(250, 250, 250);
                    else
                        return Color.FromArgb(232, 234, 236);
                case RevisionColor.Green:
                    if (isResolvedComment)
                        return Color.FromArgb(248, 252, 249);
                    else
                        return Color.FromArgb(225, 242, 227);
                case RevisionColor.Pink:
                    if (isResolvedComment)
                        return Color.FromArgb(253, 247, 250);
                    else
                        return Color.FromArgb(247, 221, 236);
                case RevisionColor.Red:
                    if (isResolvedComment)
                        return Color.FromArgb(255, 244, 247);
                    else
                        return Color.FromArgb(253, 215, 223);
                case RevisionColor.Teal:
                    if (isResolvedComment)
                        return Color.FromArgb(245, 253, 254);
                    else
                        return Color.FromArgb(218, 247, 250);
                case RevisionColor.Turquoise:
                    if (isResolvedComment)
                        return Color.FromArgb(248, 251, 252);
                    else
                        return Color.FromArgb(223, 241, 244);
                case RevisionColor.Violet:
                    if (isResolvedComment)
                        return Color.FromArgb(251, 248, 252);
                    else
                        return Color.FromArgb(237, 225, 242);
                case RevisionColor.White:
                    if (isResolvedComment)
                        return Color.FromArgb(248, 248, 248);
                    else
                        return Color.FromArgb(233, 233, 233);
                case RevisionColor.Yellow:
                    if (isResolvedComment)
                        return Color.FromArgb(255, 252, 244);
                    else
                        return Color.FromArgb(254, 242, 214);
                case RevisionColor.ClassicRed:
                    if (isResolvedComment)
                        return Color.FromArgb(255, 244, 244);
                    else
                        return Color.FromArgb(255, 213, 213);
                case RevisionColor.ClassicBlue:
                    if (isResolvedComment)
                        return Color.FromArgb(244, 244, 255);
                    else
                        return Color.FromArgb(213, 213, 255);
            }

            return Color.Empty;
        }

        /// <summary>
        /// Replaces font with a new lookup that keeps its size and style. The name is swapped for
        /// its substitute only when the table has an entry and the requested name differs from the
        /// name that was resolved. Without a document, the font is left unchanged.
        /// </summary>
        private void UpdateAlternateFont(WCharacterFormat charFormat, string fontName, ref Font font)
        {
            if (charFormat.Document != null && charFormat.Document.FontSubstitutionTable.ContainsKey(fontName) && fontName != font.Name)
                fontName = charFormat.Document.FontSubstitutionTable[fontName];

            if (charFormat.Document != null)
            {
                // The script type comes from the owning text range. English is used when the
                // format belongs to something else.
                FontScriptType scriptType = charFormat.OwnerBase is WTextRange ? (charFormat.OwnerBase as WTextRange).ScriptType : FontScriptType.English;
                font = charFormat.Document.FontSettings.GetFont(fontName, font.Size, font.Style, scriptType);
            }
        }

        /// <summary>
        /// True when the run's paragraph has a non-empty child list and either holds a
        /// TableOfContent item or starts its field list with a TOC hyperlink. This is broader than
        /// isTOCParagraphInHyperLink, which also requires the run to sit inside that hyperlink.
        /// </summary>
        public bool IsTOC(WTextRange txtRange)
        {
            if (txtRange != null && txtRange.Owner is WParagraph && txtRange.OwnerParagraph.ChildEntities.FirstItem != null)
            {
                if (ParagraphContainsTOC(txtRange) || ParagraphContainsHyperlink(txtRange))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Scans the owning paragraph's items for any TableOfContent. The count comes from
        /// ChildEntities while items are read through Items.
        /// </summary>
        private bool ParagraphContainsTOC(WTextRange txtRange)
        {
            var para = txtRange.OwnerParagraph;
            for (int i = 0; i < para.ChildEntities.Count; i++)
            {
                if (para.Items[i] is TableOfContent)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Looks at the paragraph that owns the given entity. The first WField found decides the
        /// result alone: it is true only for a hyperlink field whose bookmark name is non-null and
        /// starts with "_Toc".
        /// </summary>
        private bool ParagraphContainsHyperlink(Entity entity)
        {
            var para = entity.Owner as WParagraph;
            if (para != null)
            {
                for (int i = 0; i < para.ChildEntities.Count; i++)
                {
                    if (para.ChildEntities[i] is WField)
                        return (para.ChildEntities[i] as WField).FieldType == FieldType.FieldHyperlink && ((!(new Hyperlink(para.ChildEntities[i] as WField).BookmarkName == null)) && new Hyperlink(para.ChildEntities[i] as WField).BookmarkName.StartsWithExt("_Toc"));
                }
            }
            return false;
        }

         /// <summary>
         /// True only when the run is itself one of the text ranges inside a TOC hyperlink field in
         /// its paragraph. GetTextColor uses it to choose between paragraph style colors and the
         /// run's own color.
         /// </summary>
         internal bool isTOCParagraphInHyperLink(WTextRange txtRange)
        {
                IWParagraph para = null;
                if (txtRange != null && txtRange.Owner is WParagraph && txtRange.OwnerParagraph.ChildEntities.FirstItem != null)
                {
                    para = txtRange.Owner as WParagraph;
                    if (ParagraphContainsTOC(txtRange))
                    {
                        // In a paragraph with a TableOfContent, the scan starts at index 1. Each
                        // child's owner is this same paragraph, so ParagraphContainsHyperlink
                        // gives the same answer each time. Only the first field found is tested
                        // for the run, and a miss ends the search with false.
                        for (int i = 1; i < para.ChildEntities.Count; i++)
                        {
                            if (para.ChildEntities[i] is WField)
                            {
                                if (ParagraphContainsHyperlink(para.ChildEntities[i]))
                                {
                                    if (!IsTextRangeFound(para.ChildEntities[i] as WField, txtRange))
                                        break;
                                    
                                    return true;
                                }
                            }
                        }
                    }
                    else if (ParagraphContainsHyperlink(para.ChildEntities.FirstItem))
                    {
                        // Without a TableOfContent, every field child is tested, and the first one
                        // whose range holds the run returns true.
                        for (int i = 0; i < para.ChildEntities.Count; i++)
                        {
                            if (para.ChildEntities[i] is WField && ParagraphContainsHyperlink(para.ChildEntities[i]))
                            {
                                if (IsTextRangeFound(para.ChildEntities[i] as WField, txtRange))
                                    return true;
                            }
                        }
                    }
                }

            return false;
        }

        /// <summary>
        /// Compares by reference: the exact WTextRange instance must appear in the field's range
        /// list. An equal but different range does not match, and a null field gives false.
        /// </summary>
        private bool IsTextRangeFound(WField hyperLinkField, WTextRange textRange)
        {
            if (hyperLinkField != null)
            {
                for (int i = 0; i < hyperLinkField.Range.Count; i++)
                {
                    if (hyperLinkField.Range.InnerList[i] is WTextRange && hyperLinkField.Range.InnerList[i]==(object)textRange)
                            return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Same pipeline as the text-range overload, but the name, size and style all come from
        /// charFormat for the given script type, with no TOC style handling. Bidi resizing uses
        /// charFormat's own Bidi and ComplexScript flags.
        /// </summary>
        public Font GetFont(FontScriptType scriptType, WCharacterFormat charFormat, string text)
        {
            Font font = null;
            string fontName = charFormat.GetFontNameToRender(scriptType);
            float fontSize = charFormat.GetFontSizeToRender();
            FontStyle fontStyle = charFormat.GetFontStyle();
            if (charFormat.HasValue(72) && IsUnicodeText(text))
                fontName = charFormat.GetFontNameFromHint(scriptType);

            if (fontName == "Times New Roman Bold")
                fontName = "Times New Roman";

            //if no font size is specified, add few default values
            if (fontSize == 0.0f)
                fontSize = 0.5f;

            if (fontName == "ArialUnicodeMS")
            {
                if (charFormat.Document.FontSubstitutionTable.ContainsKey(fontName))
                    fontName = charFormat.Document.FontSubstitutionTable[fontName];
                else
                    fontName = "Arial";
                font = charFormat.Document.FontSettings.GetFont(fontName, fontSize, fontStyle, scriptType);
            }
            else
            {
                font = charFormat.Document.FontSettings.GetFont(fontName, fontSize, fontStyle, scriptType);
                if (FontNames != null && !FontNames.ContainsValue(font.Name))
                    UpdateAlternateFont(charFormat, fontName, ref font);
            }

            if (charFormat.Bidi || charFormat.ComplexScript)
                font = UpdateBidiFont(scriptType, charFormat, font, fontSize, fontStyle);

            return font;
        }

        /// <summary>
        /// Asks for the font again only when the stored FontSize differs from the render size. The
        /// new font keeps the existing font's name and style, so the fontSize and fontStyle
        /// arguments do not change the result.
        /// </summary>
        private Font UpdateBidiFont(FontScriptType scriptType, WCharacterFormat charFormat, Font font, float fontSize, FontStyle fontStyle)
        {
            if (charFormat.FontSize != charFormat.GetFontSizeToRender())
                font = charFormat.Document.FontSettings.GetFont(font.Name, charFormat.GetFontSizeToRender(), font.Style, scriptType);

            return font;
        }

        /// <summary>
        /// Matches the name case-insensitively against private font families, or as a key in
        /// FontNames. That key check sits inside the loop, so with no private families, or with an
        /// empty name, the result is false.
        /// </summary>
        private bool HasPrivateFont(string fontName)
        {
            foreach (FontFamily fontFamily in PrivateFonts.Families)
            {
                if (!string.IsNullOrEmpty(fontName))
                {
                    if ((!string.IsNullOrEmpty(fontFamily.Name) && fontFamily.Name.Equals(fontName, StringComparison.OrdinalIgnoreCase))
                    || (FontNames != null && FontNames.ContainsKey(fontName)))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Turns the paragraph's render alignment into a StringAlignment: Right becomes Far, Center
        /// stays Center, and any other value becomes Near.
        /// </summary>
        private StringAlignment GetStringAlignment(WParagraphFormat paraFormat)
        {
            StringAlignment align = StringAlignment.Near;
            HorizontalAlignment alignment = paraFormat.GetAlignmentToRender();
            if (alignment == HorizontalAlignment.Right)
            {
                align = StringAlignment.Far;
            }
            else if (alignment == HorizontalAlignment.Center)
                align = StringAlignment.Center;
            return align;
        }

        #endregion
    }
}
