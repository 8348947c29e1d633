/*
 * Draws one justified line of a Word text range onto the PDF graphics. The text is split at spaces
 * and each word is placed on its own, so the extra width the layouter gave the line is spread
 * across the gaps. DrawJustifiedLine first paints the background and highlight and draws gray
 * offset copies for emboss or engrave. It then walks the words, moving an x position by each
 * word's measured width plus a per-gap width, and queues underline or strikethrough lines after
 * the loop. RotateAndScaleTransform and ScaleTransformMatrix put horizontal character scaling,
 * rotation or flips into the PDF transform and divide x coordinates to match it. The method also
 * relies on currTextRange, currParagraph, m_privateFontStream and the clip stack, and it resets
 * the transform before drawing and again at each later return.
 */
namespace Syncfusion.DocToPdfConverter.Rendering
{
    using Syncfusion.DocIO;
    using Syncfusion.DocIO.DLS;
    using Syncfusion.DocIO.DLS.Rendering;
    using Syncfusion.Layouting;
    using Syncfusion.Office;
    using Syncfusion.Pdf.Graphics;
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    /// <summary>
    /// Represents the class which is used to perform draw operation for Word
    /// document elements in PDF.
    /// </summary>
    internal partial class PDFDrawingContext : DocumentLayouter
    {
        #region Draw Methods

        /// <summary>
        /// Draws the text of a justified line.
        /// </summary>
        internal void DrawJustifiedLine(WTextRange txtRange, string text, WCharacterFormat charFormat, WParagraphFormat paraFormat, RectangleF bounds, LayoutedWidget ltWidget)
        {
            // A null string draws nothing; an empty string still goes through the rest of the
            // method.
            if (text == null)
                return;
            // Trailing spaces are trimmed only when the widget flags them, so they don't turn into
            // extra empty words and gaps when the text is split below.
            if (ltWidget.IsContainsSpaceCharAtEnd)
                text = text.TrimEnd(ControlChar.SpaceChar);
            char ch = NONBREAK_HYPHEN;
            // The 0x1E control character is drawn as '-'.
            if (text.Contains(ch.ToString()))
                text = text.Replace(ch.ToString(), "-");
            float diffWidth = 0;
            // Splitting on single spaces keeps empty entries, so "a  b" gives three words, the
            // middle one empty with zero width. The word list is taken before any leading-space
            // trim; for the first widget of a line it is rebuilt below.
            string[] texts = text.Split(' ');
            // Decided from the range and format before the text is changed, and used only after
            // the word loop to queue line decorations.
            bool hasUnderLineOrStricktThrough = HasUnderlineOrStricthrough(txtRange, charFormat, txtRange.ScriptType);
            Font font;
            // The font resolved during layout for the current range takes precedence, so measuring
            // here matches the widths the layouter used.
            if (currTextRange != null && currTextRange.m_layoutInfo != null)
                font = currTextRange.m_layoutInfo.Font.GetFont(currTextRange.Document, currTextRange.ScriptType);
            else
                font = GetFont(txtRange.ScriptType, charFormat, text);
            // A copy of the shared StringFormt, so setting or clearing the right-to-left flag here
            // doesn't change formatting for other draws.
            StringFormat format = new StringFormat(StringFormt);
            if (charFormat.Bidi)
                format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            else
                format.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
            Color textColor = GetTextColor(charFormat);
            Brush brush = GetBrush(textColor);
            // When the default font differs from the range font and the text is not Unicode, the
            // range font is used as the default. Non-Unicode text is therefore always measured and
            // drawn with the range's own font.
            Font defaultFont = GetDefaultFont(txtRange.ScriptType, font, charFormat);
            if (font.Name != defaultFont.Name && !IsUnicodeText(text))
                defaultFont = font;
            // A soft-hyphen widget renders only "-". Only the first word entry is replaced, and a
            // zero width takes the widget width so the later width checks still see a drawable
            // area.
            if (IsSoftHyphen(ltWidget))
            {
                text = "-";
                texts[0] = text;
                if (bounds.Width == 0)
                    bounds.Width = ltWidget.Bounds.Width;
            }
            // True only when the two fonts still differ and the text is Unicode; such text is then
            // measured with both fonts instead of the default alone.
            bool symbolFont = font.Name != defaultFont.Name && IsUnicodeText(text) ? true : false;
            if (!charFormat.TextBackgroundColor.IsEmpty)
                PDFGraphics.DrawRectangle(new PdfSolidBrush(charFormat.TextBackgroundColor), bounds);
            // Only for the first widget on its line: leading whitespace is dropped and the bounds
            // move right by its measured width. For example, if "  word" measures 30 and "word"
            // measures 22, diffWidth is 8 and X moves 8 to the right.
            if (ltWidget.Owner.ChildWidgets[0] == ltWidget)
            {
                texts = text.TrimStart().Split(' ');
                SizeF size = MeasureString(text, font, defaultFont, format, charFormat, txtRange.ScriptType);
                SizeF size1 = MeasureString(text.TrimStart(), font, defaultFont, format, charFormat, txtRange.ScriptType);
                if (size != size1)
                {
                    diffWidth = size.Width - size1.Width;
                    bounds.X += diffWidth;
                    text = text.TrimStart();
                }
            }
            // The highlight rectangle spans the full bounds width, but its height comes from
            // measuring the text rather than from the bounds.
            if (!charFormat.HighlightColor.IsEmpty)
            {
                Color color = GetHightLightColor(charFormat.HighlightColor);
                CreateSolidBrush(color);
                SizeF bkSize = new SizeF();
                if (symbolFont)
                    bkSize = MeasureString(text, font, defaultFont, format, charFormat, txtRange.ScriptType);
                else
                    bkSize = MeasureString(text, defaultFont, format, charFormat, false, true, txtRange.ScriptType);
                PDFGraphics.DrawRectangle(new PdfSolidBrush(color), bounds.X, bounds.Y, bounds.Width, bkSize.Height);
            }
            // Clears any transform left from earlier drawing, so the scale and rotation set below
            // start from identity.
            ResetTransform();
            // The widget's layout width acts as the available text width. A zero width, or an
            // x-based clip of the widget, ends drawing below.
            float textWidth = ltWidget.Bounds.Width;
            float topPosition = GetClipTopPosition(bounds, false);
            float scaleFactor = charFormat.Scaling;
            // Scaling is a percentage, and 100 means unscaled, so no scale transform is needed in
            // that case.
            bool canScale = (scaleFactor != 100 && (scaleFactor >= 1 || scaleFactor <= 600));
            PointF translatePoints = PointF.Empty;
            float rotationAngle = 0;
            float rotationValue = 0;
            bool flipV = false;
            bool flipH = false;
            bool is3DElement = false;
            bool isZAxisVerticalElements = false;
            TextWrappingStyle textWrappingStyle = TextWrappingStyle.Square;

            // Fills the rotation, flip, 3D and wrapping values from the current text range; Rotate
            // uses them below.
            GetTextboxOrShapesRotationValue(ref rotationValue, ref flipV, ref flipH, ref is3DElement, ref textWrappingStyle, ref isZAxisVerticalElements, currTextRange);

            // Undoes the leading-space shift, so the x-clip check sees the widget's original left
            // edge.
            RectangleF textBounds = diffWidth != 0 ? new RectangleF(bounds.X - diffWidth, bounds.Y, bounds.Width, bounds.Height) : bounds;
            // Nothing is drawn when the widget has no width or falls outside the clip
            // horizontally; the transform is reset before returning.
            if (textWidth == 0 || IsWidgetNeedToClipBasedOnXPosition(ltWidget, ref textWidth, textBounds))
            {
                ResetTransform();
                return;
            }
            RectangleF newBounds = GetClipBounds(bounds, textWidth, topPosition);
            // First scaling pass: the transform is set and bounds and clip X and width are divided
            // by the scale. textWidth takes the scaled clip width.
            if (bounds.Width > 0)
            {
                if (canScale)
                {
                    RotateAndScaleTransform(ref bounds, ref newBounds, scaleFactor, translatePoints, rotationAngle, false, flipH, flipV);
                    textWidth = newBounds.Width;
                }
            }
            // When the text is superscript or subscript, the fonts used below are fetched again at
            // a reduced size.
            bool isNormal = charFormat.SubSuperScript == SubSuperScript.None;
            // Bounds passed to the underline and strikethrough queue; emboss or engrave replace
            // them with their offset bounds.
            RectangleF newBoundsForEmboss = bounds;

            Rotate(rotationValue, ref flipH, ref flipV, textWrappingStyle, is3DElement, canScale, ref rotationAngle);
            // Extra vertical offset, added to the y of every string drawn below.
            float extraSpace = 0;
            string fontName = charFormat.GetFontNameToRender(txtRange.ScriptType);
            if (!IsListCharacter)
            {
                // For these two font names, outside list characters, text in a paragraph that uses
                // that font is pushed down by a fraction of the line height.
                if (fontName == "DIN Offc" || fontName == "DIN OT")
                {
                    if (currParagraph != null && currParagraph.IsContainDinOffcFont())
                        extraSpace = bounds.Height * DEF_DINOFFC_TEXT_FACTOR;
                }
            }
            // Emboss draws a gray copy of the whole text shifted right and down by
            // DEF_EMBOSS_ENGRAVE_FACTOR. The normal words drawn later sit over it.
            if (charFormat.Emboss)
            {
                Font boldFont = !isNormal ? charFormat.Document.FontSettings.GetFont(charFormat.GetFontNameToRender(txtRange.ScriptType), GetSubSuperScriptFontSize(charFormat.GetFontToRender(txtRange.ScriptType)), charFormat.GetFontToRender(txtRange.ScriptType).Style, txtRange.ScriptType) :
                    charFormat.GetFontToRender(txtRange.ScriptType);
                // If the font resolved to a different name than the one requested and the private
                // font streams hold the requested name, the private font is used instead.
                if (!charFormat.GetFontNameToRender(txtRange.ScriptType).Equals(boldFont.Name, StringComparison.OrdinalIgnoreCase) && m_privateFontStream != null && m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(txtRange.ScriptType)))
                {
                    boldFont = GetPrivateFont(charFormat.GetFontNameToRender(txtRange.ScriptType), boldFont.Size, boldFont.Style);
                }
                PdfFont pdfFont = null;
                // Private fonts are looked up under "name_style" first and then under the plain
                // name. Otherwise a system font is built and embedded when EmbedFonts or
                // EmbedCompleteFonts is set.
                string embeddedName = GetEmbedFontStyle(charFormat);
                if (!string.IsNullOrEmpty(embeddedName))
                {
                    embeddedName = charFormat.GetFontNameToRender(txtRange.ScriptType) + "_" + embeddedName;
                }
                if (m_privateFontStream != null && (m_privateFontStream.ContainsKey(embeddedName) || m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(txtRange.ScriptType))))
                {
                    pdfFont = CreatePdfFont(embeddedName, charFormat.GetFontNameToRender(txtRange.ScriptType), boldFont.Size, GetFontStyle(boldFont.Style));
                }
                else
                {
                    pdfFont = CreatePdfFont(boldFont, EmbedFonts || EmbedCompleteFonts, EmbedCompleteFonts, text);
                }
                PdfBrush solidBrush = new PdfSolidBrush(Color.Gray);
                PdfStringFormat stringFormat = PDFGraphics.ConvertFormat(format, charFormat.ComplexScript || EnableComplexScript);
                // With fallback fonts configured, a fallback may replace the font for glyphs the
                // chosen font can't show.
                if (FallbackFonts != null && FallbackFonts.Count > 0)
                {
                    pdfFont = GetFallbackPdfFont(pdfFont, boldFont, text, txtRange.ScriptType, stringFormat);
                }
                // Unicode text is drawn through PDFDrawString at a point; other text is drawn into
                // a rectangle the size of the bounds.
                if (IsUnicode(text))
                    PDFDrawString(text, pdfFont, solidBrush, bounds.X + DEF_EMBOSS_ENGRAVE_FACTOR, bounds.Y + DEF_EMBOSS_ENGRAVE_FACTOR + extraSpace, stringFormat);
                else
                    PDFGraphics.DrawString(text, pdfFont, solidBrush, new RectangleF(bounds.X + DEF_EMBOSS_ENGRAVE_FACTOR, bounds.Y + DEF_EMBOSS_ENGRAVE_FACTOR + extraSpace, bounds.Width, bounds.Height), stringFormat, true);
                newBoundsForEmboss = new RectangleF(bounds.X + DEF_EMBOSS_ENGRAVE_FACTOR, bounds.Y + DEF_EMBOSS_ENGRAVE_FACTOR + extraSpace, bounds.Width, bounds.Height);
            }
            // Engrave draws the same gray copy, shifted left and up by the same factor. Its
            // sub/superscript size is the rendered font size divided by DEF_SCRIPT_FACTOR.
            if (charFormat.Engrave)
            {
                Font boldFont = !isNormal ? charFormat.Document.FontSettings.GetFont(charFormat.GetFontNameToRender(txtRange.ScriptType), charFormat.GetFontSizeToRender() / DEF_SCRIPT_FACTOR, charFormat.GetFontToRender(txtRange.ScriptType).Style, txtRange.ScriptType) :
                    charFormat.GetFontToRender(txtRange.ScriptType);
                if (!charFormat.GetFontNameToRender(txtRange.ScriptType).Equals(boldFont.Name, StringComparison.OrdinalIgnoreCase) && m_privateFontStream != null && m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(txtRange.ScriptType)))
                {
                    boldFont = GetPrivateFont(charFormat.GetFontNameToRender(txtRange.ScriptType), boldFont.Size, boldFont.Style);
                }
                PdfFont pdfFont = null;
                string embeddedName = GetEmbedFontStyle(charFormat);
                if (!string.IsNullOrEmpty(embeddedName))
                {
                    embeddedName = charFormat.GetFontNameToRender(txtRange.ScriptType) + "_" + embeddedName;
                }
                if (m_privateFontStream != null && (m_privateFontStream.ContainsKey(embeddedName) || m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(txtRange.ScriptType))))
                {
                    pdfFont = CreatePdfFont(embeddedName, charFormat.GetFontNameToRender(txtRange.ScriptType), boldFont.Size, GetFontStyle(boldFont.Style));
                }
                else
                {
                    pdfFont = CreatePdfFont(boldFont, EmbedFonts || EmbedCompleteFonts, EmbedCompleteFonts, text);
                }
                PdfBrush solidBrush = new PdfSolidBrush(Color.Gray);
                PdfStringFormat stringFormat = PDFGraphics.ConvertFormat(format, charFormat.ComplexScript || EnableComplexScript);
                if (FallbackFonts != null && FallbackFonts.Count > 0)
                {
                    pdfFont = GetFallbackPdfFont(pdfFont, boldFont, text, txtRange.ScriptType, stringFormat);
                }
                if (IsUnicode(text))
                    PDFDrawString(text, pdfFont, solidBrush, bounds.X - DEF_EMBOSS_ENGRAVE_FACTOR, bounds.Y - DEF_EMBOSS_ENGRAVE_FACTOR + extraSpace, stringFormat);
                else
                    PDFGraphics.DrawString(text, pdfFont, solidBrush, new RectangleF(bounds.X - DEF_EMBOSS_ENGRAVE_FACTOR, bounds.Y - DEF_EMBOSS_ENGRAVE_FACTOR + extraSpace, bounds.Width, bounds.Height), stringFormat, true);
                newBoundsForEmboss = new RectangleF(bounds.X - DEF_EMBOSS_ENGRAVE_FACTOR, bounds.Y - DEF_EMBOSS_ENGRAVE_FACTOR + extraSpace, bounds.Width, bounds.Height);
            }

            // Upper-casing here affects the whole-text measurements and the queued lines; each
            // word is upper-cased separately inside the loop.
            if (charFormat.AllCaps)
            {
                text = text.ToUpper();
            }
            SizeF width = new SizeF();

            if (symbolFont)
                width = MeasureString(text, font, defaultFont, format, charFormat, txtRange.ScriptType);
            else
                width = MeasureString(text, defaultFont, format, charFormat, false, false, txtRange.ScriptType);
            // Recomputes SubWidth so that the measured text plus SubWidth fills the widget width
            // less the leading-space shift, and spreads it across the spaces. For example, width
            // 200, measured 170 and SubWidth 20 give difference 10, SubWidth 30, and with 3 spaces
            // WordSpace 10.
            if (ltWidget.Bounds.Width != Convert.ToSingle(width.Width + ltWidget.SubWidth) && text != string.Empty)
            {

                float difference = ltWidget.Bounds.Width - diffWidth - Convert.ToSingle(width.Width + ltWidget.SubWidth);
                ltWidget.SubWidth += difference;
                ltWidget.WordSpace = ltWidget.Spaces != 0 ? Convert.ToSingle(ltWidget.SubWidth / ltWidget.Spaces) : 0;
            }
            // Typographic format for the word draws. Trailing spaces are measured and nothing is
            // clipped by the format itself; only the clip rectangles set per word limit the
            // output.
            StringFormat format2 = new StringFormat(StringFormat.GenericTypographic);
            format.FormatFlags &= ~StringFormatFlags.LineLimit;
            format2.FormatFlags &= ~StringFormatFlags.LineLimit;
            format2.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            format2.FormatFlags |= StringFormatFlags.NoClip;
            if (charFormat.Bidi)
            {
                //For non-embed word documents, direction is need to be changed explicitly. 
                if (txtRange.CharacterRange == CharacterRangeType.WordSplit ? (this.EmbedFonts || EmbedCompleteFonts || !IsInversedCharacter(text)) : true)
                    format2.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            }
            // The whole text is measured and compared with the sum of its words to find how wide
            // one space is in this font.
            float notSpacedTextWidth = 0;
            if (symbolFont)
                notSpacedTextWidth = MeasureString(text, font, defaultFont, format, charFormat, txtRange.ScriptType).Width;
            else
                notSpacedTextWidth = MeasureString(text, defaultFont, format, charFormat, false, true, txtRange.ScriptType).Width;

            float splitTotalwidth = 0;
            for (int i = 0; i < texts.Length; i++)
            {
                if (symbolFont)
                    splitTotalwidth += MeasureString(texts[i], font, defaultFont, format, charFormat, txtRange.ScriptType).Width;
                else
                    splitTotalwidth += MeasureString(texts[i], defaultFont, format, charFormat, false, true, txtRange.ScriptType).Width;
            }
            float actualSpace = 0;
            // The natural width of one space. For example, "ab cd" measuring 50 with words of 22
            // and 23 and one space gives actualSpace 5. With no spaces it stays 0.
            if (ltWidget.Spaces > 0)
                actualSpace = (notSpacedTextWidth - splitTotalwidth) / ltWidget.Spaces;
            float differenceSpace = 0;
            // If the first scaling pass ran, multiplying by the scale restores the original
            // coordinates. The second RotateAndScaleTransform call below then divides them again.
            float scaling = scaleFactor / 100;
            if (scaling != 1)
            {
                newBounds = new RectangleF(newBounds.X * scaling, newBounds.Y, newBounds.Width * scaling, newBounds.Height);
                bounds = new RectangleF(bounds.X * scaling, bounds.Y, bounds.Width * scaling, bounds.Height);
            }
            
            // Copies kept in page units; tempBounds advances with unscaled gaps and feeds the
            // IsNeedToClip check for each word.
            RectangleF tempInnerClip = newBounds;
            RectangleF tempBounds = bounds;

            // Vertical text sets the translation and rotation that the scale transform below uses.
            if (currTextRange != null && currTextRange.m_layoutInfo != null
                && currTextRange.m_layoutInfo.IsVerticalText)
                TransformGraphicsPosition(ltWidget, canScale, ref translatePoints, ref rotationAngle, currParagraph);
            if (bounds.Width > 0)
            {
                if (canScale)
                {
                    RotateAndScaleTransform(ref bounds, ref newBounds, scaleFactor, translatePoints, rotationAngle, false, flipH, flipV);
                    textWidth = newBounds.Width;
                }
            }
            // Right edge of the widget; right-to-left words are placed from here leftwards, moving
            // originalX down by each word and gap.
            float originalX = bounds.X + ltWidget.Bounds.Width;
            for (int i = 0; i < texts.Length; i++)
            {
                bool isUniCodeWord = false;
                // Width of the current word, used as its draw width and as the basis for moving x.
                if (font.Name != defaultFont.Name && IsUnicodeText(texts[i]))
                {
                    differenceSpace = MeasureString(texts[i], font, defaultFont, format, charFormat, txtRange.ScriptType).Width;
                }
                else
                    differenceSpace = MeasureString(texts[i], defaultFont, format, charFormat, false, true, txtRange.ScriptType).Width;
                if (charFormat.AllCaps)
                {
                    texts[i] = texts[i].ToUpper();
                }
                // Right-to-left ranges draw each word ending at originalX rather than starting at
                // bounds.X.
                if (ltWidget.CharacterRange == CharacterRangeType.RTL)
                {
                    format2.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                    originalX -= differenceSpace;
                    DrawRTLText(txtRange.ScriptType, ltWidget.CharacterRange, texts[i], charFormat, defaultFont, brush, new RectangleF(originalX, bounds.Y, differenceSpace, bounds.Height), format2);
                }
                else if (IsUnicode(texts[i]))
                {
                    // Unicode words are drawn with the range font, and the flag makes the gap
                    // underline use that font too.
                    DrawChineseText(txtRange.ScriptType, ltWidget.CharacterRange, texts[i], charFormat, font, brush, new RectangleF(bounds.X, bounds.Y, differenceSpace, bounds.Height), format2);
                    isUniCodeWord = true;
                }
                else
                {
                    // The clip width is the space left in the widget from the current x, plus the
                    // justification width SubWidth in unscaled units (negative values count as 0).
                    // destAdd is the same value in page units for the clip test.
                    double width1 = (ltWidget.SubWidth / scaling);
                    if (width1 < 0)
                        width1 = 0;
                    float sourceAdd = (float)(textWidth - (bounds.X - (ltWidget.Bounds.X / scaling))) + (float)width1;
                    float destAdd = (textWidth - (bounds.X - (ltWidget.Bounds.X))) + (float)width1;
                    if (sourceAdd < 0)
                        sourceAdd = 0;
                    newBounds = new RectangleF(bounds.X, bounds.Y, sourceAdd, bounds.Height);
                    tempInnerClip = new RectangleF(tempBounds.X, tempBounds.Y, destAdd, tempBounds.Height);
                    // When the word would pass the enclosing clip, the rectangle on top of the
                    // clip stack is used instead.
                    if (IsNeedToClip(tempInnerClip))
                        newBounds = ClipBoundsContainer.Peek();
                    SetClip(newBounds);
                    // A zero-width clip means nothing of this word can show. The word is skipped
                    // without running the x update at the end of the loop body.
                    if (PDFGraphics.ClipBounds.Width == 0)
                    {
                        PDFGraphics.ResetTransform();
                        ResetClip();
                        continue;
                    }

                    if (charFormat.SmallCaps)
                    {

                        DrawSmallCapString(txtRange.ScriptType, ltWidget.CharacterRange, texts[i] , charFormat, new RectangleF(bounds.X, bounds.Y, differenceSpace, bounds.Height), defaultFont, format2, brush, false);
                    }
                    else
                    {
                        // Sub/superscript words use the default font at size divided by
                        // DEF_SCRIPT_FACTOR, switched to a private font when the requested name is
                        // held there.
                        Font subSupFont = !isNormal ? charFormat.Document.FontSettings.GetFont(defaultFont.Name, defaultFont.Size / DEF_SCRIPT_FACTOR, defaultFont.Style, txtRange.ScriptType) : defaultFont;
                        if (!charFormat.GetFontNameToRender(txtRange.ScriptType).Equals(subSupFont.Name, StringComparison.OrdinalIgnoreCase) && m_privateFontStream != null && m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(txtRange.ScriptType)))
                        {
                            subSupFont = GetPrivateFont(charFormat.GetFontNameToRender(txtRange.ScriptType), subSupFont.Size, subSupFont.Style);
                        }
                        // A nonzero character spacing draws the word character by character
                        // through DrawStringBasedOnCharSpacing instead of one DrawString.
                        if (charFormat.CharacterSpacing != 0)
                            DrawStringBasedOnCharSpacing(txtRange.ScriptType, ltWidget.CharacterRange, subSupFont, brush, new RectangleF(bounds.X, bounds.Y, differenceSpace, bounds.Height), texts[i], format, charFormat);
                        else
                        {
                            PdfFont pdfFont = null;
                            string embeddedName = GetEmbedFontStyle(charFormat);
                            if (!string.IsNullOrEmpty(embeddedName))
                            {
                                embeddedName = charFormat.GetFontNameToRender(txtRange.ScriptType) + "_" + embeddedName;
                            }
                            if (m_privateFontStream != null && (m_privateFontStream.ContainsKey(embeddedName) || m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(txtRange.ScriptType))))
                            {
                                pdfFont = CreatePdfFont(embeddedName, charFormat.GetFontNameToRender(txtRange.ScriptType), subSupFont.Size, GetFontStyle(subSupFont.Style));
                            }
                            else
                            {
                                pdfFont = CreatePdfFont(subSupFont, EmbedFonts || EmbedCompleteFonts, EmbedCompleteFonts,text);
                            }
                            PdfBrush pdfBrush = new PdfSolidBrush(textColor);
                            PdfStringFormat pdfFormat = PDFGraphics.ConvertFormat(format2, charFormat.ComplexScript || EnableComplexScript);
                            if (FallbackFonts != null && FallbackFonts.Count > 0)
                            {
                                pdfFont = GetFallbackPdfFont(pdfFont, subSupFont, texts[i], txtRange.ScriptType, pdfFormat);
                            }
                            PDFGraphics.DrawString(texts[i], pdfFont, pdfBrush, new RectangleF(bounds.X, bounds.Y + extraSpace, differenceSpace, bounds.Height), pdfFormat, true);
                        }
                    }
                }
                Font uFont = isUniCodeWord ? font : defaultFont;
                // Gap width in unscaled units: one natural space plus the justification extra
                // divided by the scale.
                float spc = actualSpace + (ltWidget.WordSpace / scaling);
                // With an underlined font, the gap after each word except the last is filled with
                // enough spaces to cover it, so the underline runs on. For example, gap 12 and
                // space width 5 give three spaces (12, 7, 2, then -3).
                if (uFont.Underline && (i != texts.Length - 1))
                {
                    string str = "";
                    while (spc > 0)
                    {
                        str += " ";
                        spc -= MeasureString(" ", defaultFont, format, FontScriptType.English).Width;
                    }
                    float uWidth = MeasureString(str, uFont, format, FontScriptType.English).Width;
                    Font ufont1 = !isNormal ? charFormat.Document.FontSettings.GetFont(uFont.Name, uFont.Size / DEF_SCRIPT_FACTOR, uFont.Style, txtRange.ScriptType) :
                        uFont;
                    if (!charFormat.GetFontNameToRender(txtRange.ScriptType).Equals(ufont1.Name, StringComparison.OrdinalIgnoreCase) && m_privateFontStream != null && m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(txtRange.ScriptType)))
                    {
                        ufont1 = GetPrivateFont(charFormat.GetFontNameToRender(txtRange.ScriptType), ufont1.Size, ufont1.Style);
                    }
                    PdfFont pdfFont = null;
                    string embeddedName = GetEmbedFontStyle(charFormat);
                    if (!string.IsNullOrEmpty(embeddedName))
                    {
                        embeddedName = charFormat.GetFontNameToRender(txtRange.ScriptType) + "_" + embeddedName;
                    }
                    if (m_privateFontStream != null && (m_privateFontStream.ContainsKey(embeddedName) || m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(txtRange.ScriptType))))
                    {
                        pdfFont = CreatePdfFont(embeddedName, charFormat.GetFontNameToRender(txtRange.ScriptType), ufont1.Size, GetFontStyle(ufont1.Style));
                    }
                    else
                    {
                        pdfFont = CreatePdfFont(font, EmbedFonts || EmbedCompleteFonts, EmbedCompleteFonts, text);
                    }
                    PdfBrush pdfBrush = new PdfSolidBrush(GetTextColor(charFormat));
                    PdfStringFormat pdfFormat = PDFGraphics.ConvertFormat(format, charFormat.ComplexScript || EnableComplexScript);
                    if (FallbackFonts != null && FallbackFonts.Count > 0)
                    {
                        pdfFont = GetFallbackPdfFont(pdfFont, ufont1, str, txtRange.ScriptType, pdfFormat);
                    }
                    PDFGraphics.DrawString(str, pdfFont, pdfBrush, new RectangleF(bounds.X + differenceSpace, bounds.Y + extraSpace, uWidth, bounds.Height), pdfFormat, true);
                }
                // On a line that is not the paragraph's last, a space fills the gap after each
                // word but the last. X then moves by word width + WordSpace/scale + actualSpace,
                // while tempBounds moves by the unscaled WordSpace.
                if (!ltWidget.IsLastLine && (i != texts.Length - 1))
                {
                    string secondWord = " ";
                    RectangleF bounds1 = new RectangleF(bounds.X + differenceSpace, bounds.Y + extraSpace, actualSpace + ltWidget.WordSpace, bounds.Height);
                    Font font1 = !isNormal ? charFormat.Document.FontSettings.GetFont(uFont.Name, uFont.Size / DEF_SCRIPT_FACTOR, uFont.Style, txtRange.ScriptType) : uFont;
                    if (!charFormat.GetFontNameToRender(txtRange.ScriptType).Equals(font1.Name, StringComparison.OrdinalIgnoreCase) && m_privateFontStream != null && m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(txtRange.ScriptType)))
                    {
                        font1 = GetPrivateFont(charFormat.GetFontNameToRender(txtRange.ScriptType), font1.Size, font1.Style);
                    }
                    // Right-to-left gaps sit just left of originalX, which then moves left by the
                    // gap width.
                    if ((ltWidget.CharacterRange & CharacterRangeType.RTL) == CharacterRangeType.RTL)
                    {
                        bounds1 = new RectangleF(originalX - (actualSpace + ltWidget.WordSpace), bounds.Y + extraSpace, actualSpace + ltWidget.WordSpace, bounds.Height);
                        originalX -= ((ltWidget.WordSpace / scaling) + actualSpace);
                    }
                    PdfFont pdfFont = null;
                    string embeddedName = GetEmbedFontStyle(charFormat);
                    if (!string.IsNullOrEmpty(embeddedName))
                    {
                        embeddedName = charFormat.GetFontNameToRender(txtRange.ScriptType) + "_" + embeddedName;
                    }
                    if (m_privateFontStream != null && (m_privateFontStream.ContainsKey(embeddedName) || m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(txtRange.ScriptType))))
                    {
                        pdfFont = CreatePdfFont(embeddedName, charFormat.GetFontNameToRender(txtRange.ScriptType), font1.Size, GetFontStyle(font1.Style));
                    }
                    else
                    {
                        pdfFont = CreatePdfFont(font, EmbedFonts || EmbedCompleteFonts, EmbedCompleteFonts, text);
                    }
                    PdfBrush pdfBrush = new PdfSolidBrush(GetTextColor(charFormat));
                    PdfStringFormat pdfFormat = PDFGraphics.ConvertFormat(format, charFormat.ComplexScript || EnableComplexScript);
                    if (FallbackFonts != null && FallbackFonts.Count > 0)
                    {
                        pdfFont = GetFallbackPdfFont(pdfFont, font1, secondWord, txtRange.ScriptType, new PdfStringFormat());
                    }
                    PDFGraphics.DrawString(secondWord, pdfFont, pdfBrush, bounds1, pdfFormat, true);
                    float diff = differenceSpace + (ltWidget.WordSpace / scaling) + actualSpace;
                    bounds.X += diff;
                    float diff1 = differenceSpace + ltWidget.WordSpace + actualSpace;
                    tempBounds.X += diff1;
                }
                else
                {
                    bounds.X = bounds.X + differenceSpace + actualSpace;
                    tempBounds.X = tempBounds.X + differenceSpace + actualSpace;
                    if ((ltWidget.CharacterRange & CharacterRangeType.RTL) == CharacterRangeType.RTL)
                        originalX -= actualSpace;
                }
                // Clears any clip set for this word before the next one, so each word's clip is
                // computed on its own.
                ResetClip();
            }
            // Underline and strikethrough are queued once for the whole text, using the
            // emboss/engrave bounds. A neighbouring tab may adjust those bounds and the format
            // first.
            if (hasUnderLineOrStricktThrough)
            {
                bool isTabIncluded = false;
                CheckPreOrNextSiblingIsTab(ref charFormat, ref newBoundsForEmboss, ltWidget, ref isTabIncluded);
                AddLineToCollection(text, isNormal, font, charFormat, newBoundsForEmboss, isTabIncluded, txtRange.ScriptType);
            }
            // Leaves the graphics without the scale or rotation set for this line.
            ResetTransform();

        }

        /// <summary>
        /// Turns the percentage into a factor, treating 0 as 1 so the divisions can't fail. For
        /// ordinary text it sets the scaled transform and divides X and width of both rectangles,
        /// so that drawing through the transform lands at the original page position. For example,
        /// at 50% an X of 100 becomes 200, which maps back to 100. List characters get no
        /// transform, and only their width is divided.
        /// </summary>
        private void RotateAndScaleTransform(ref RectangleF bounds, ref RectangleF clipBounds, float scaleFactor, PointF translatePoints, float rotationAngle, bool isListCharacter, bool flipV, bool flipH)
        {
            scaleFactor = scaleFactor / 100;
            if (scaleFactor == 0)
                scaleFactor = 1;
            if (!isListCharacter)
            {
                ScaleTransformMatrix(scaleFactor, translatePoints, rotationAngle, flipV, flipH);
                bounds = new RectangleF(bounds.X / scaleFactor, bounds.Y, bounds.Width / scaleFactor, bounds.Height);
                clipBounds = new RectangleF(clipBounds.X / scaleFactor, clipBounds.Y, clipBounds.Width / scaleFactor, clipBounds.Height);
            }
            else
            {
                bounds = new RectangleF(bounds.X, bounds.Y, bounds.Width / scaleFactor, bounds.Height);
            }
        }

        /// <summary>
        /// Builds the transform that scales x only. Horizontal text that is rotated or flipped
        /// builds on the existing m_rotateTransform through GetTransformMatrix before scaling. In
        /// every other case it rotates, scales x and then appends the translation. The result
        /// replaces PDFGraphics.Transform rather than adding to it.
        /// </summary>
        private void ScaleTransformMatrix(float scaleFactor, PointF translatePoints, float rotationAngle, bool flipV, bool flipH)
        {
            Matrix matrix = new Matrix();
            if ((rotationAngle != 0 || flipV || flipH) )
            {
                if (currTextRange != null && currTextRange.m_layoutInfo != null && !currTextRange.m_layoutInfo.IsVerticalText)
                {
                    matrix = GetTransformMatrix(m_rotateTransform, rotationAngle, flipH, flipV);
                    matrix.Scale(scaleFactor, 1);
                }
                else
                {
                    matrix.Rotate(rotationAngle);
                    matrix.Scale(scaleFactor, 1);
                    matrix.Translate(translatePoints.X, translatePoints.Y, MatrixOrder.Append);
                    //Transformes orign point of x and y axis. 
                }
            }
            else
            {
                matrix.Rotate(rotationAngle);
                matrix.Scale(scaleFactor, 1);
                matrix.Translate(translatePoints.X, translatePoints.Y, MatrixOrder.Append);
            }
            PDFGraphics.Transform = matrix;
        }

        /// <summary>
        /// Wraps a System.Drawing matrix as a PDF matrix. The page scale with y negated is applied,
        /// then multiplied by the input matrix, then y is flipped again, moving between y-down
        /// drawing coordinates and the PDF's y-up space.
        /// </summary>
        private PdfTransformationMatrix PrepareMatrix(Matrix matrix, float pageScale)
        {
            PdfTransformationMatrix resultMatrix = new PdfTransformationMatrix();
            PdfTransformationMatrix input = new PdfTransformationMatrix();
            input.Matrix = matrix;
            resultMatrix.Scale(pageScale, -pageScale);
            resultMatrix.Multiply(input);
            resultMatrix.Scale(1, -1);
            return resultMatrix;
        }

        #endregion
    }
}
