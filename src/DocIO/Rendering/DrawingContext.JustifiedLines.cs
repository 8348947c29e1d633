/*
 * Draws one text range of a justified line word by word, so that the extra width of the line is
 * spread over the gaps between words. DrawJustifiedLine measures the text, writes the corrected
 * SubWidth and WordSpace back onto the layouted widget, and paints background and highlight. It
 * then works out clipping, applies scaling and rotation, and draws any emboss or engrave shadow
 * before drawing each word and the gap after it. Underline and strikethrough are queued rather
 * than drawn here. RotateAndScaleTransform and ScaleTransformMatrix set Graphics.Transform for
 * horizontal character scaling and divide X coordinates so that text still lands in place once the
 * transform is applied.
 */
using System;
using System.Web;
using System.Drawing;
using System.Drawing.Drawing2D;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO;
using Syncfusion.Office;
using Syncfusion.Layouting;
using Syncfusion.DocIO.Rendering;
using System.Linq;
using System.Drawing.Imaging;
using Syncfusion.DocIO.DLS.Rendering;

namespace Syncfusion.DocIO.Rendering
{
    /// <summary>
    /// Renders the document content using the Graphics object.
    /// </summary>
    internal partial class DrawingContext : DocumentLayouter
    {
        #region Methods

        #region Drawing Only Functions

        /// <summary>
        /// Draw the word-fit justified text without line break
        /// </summary>
        /// <param name="txtRange"> Text inside the <see cref="WTextRange"/> to be drawn</param>
        /// <param name="text"> Text inside the <see cref="WTextRange"/> to be drawn</param>
        /// <param name="charFormat"><see cref="WCharacterFormat"/>Character format of the <see cref="WTextRange"/> to be drawn</param>
        /// <param name="paraFormat"><see cref="WParagraphFormat"/>Paragraph format of the <see cref="WTextRange"/> to be drawn</param>
        /// <param name="bounds"><see cref="RectangleF"/>Bounds where has to be drawn</param>
        /// <param name="ltWidget" ><see cref="LayoutedWidget"/>Layouted widget <see cref="WTextRange"/>to be drawn</param>
        internal void DrawJustifiedLine(WTextRange txtRange, string text, WCharacterFormat charFormat, WParagraphFormat paraFormat, RectangleF bounds, LayoutedWidget ltWidget)
        {
            // Null text draws nothing, and it returns before any graphics state is touched, so
            // there is no transform to reset.
            if (text == null)
                return;
            // The script type is read once and passed to every later measure and draw call, so all
            // of them resolve fonts the same way.
            FontScriptType scriptType = txtRange.ScriptType;
            //Justified text rendering issue
            if (ltWidget.IsContainsSpaceCharAtEnd)
                text = text.TrimEnd(new char[] { ControlChar.SpaceChar });

            //Replace the non-breaking hyphen character with a hyphen
            char chLineChar = NONBREAK_HYPHEN;
            // Non-breaking hyphens are drawn as plain '-' so that the measured and drawn glyphs
            // are the same.
            if (text.Contains(chLineChar.ToString()))
            {
                text = text.Replace(chLineChar.ToString(), "-");
            }

            //Add additional width when the first textrange of a justified line starts with a space.
            float leftIndentDiff = 0f;
            // Splitting on single spaces turns "a b" into ["a","b"]; runs of spaces give empty
            // entries, and each one is still treated as a word with a gap after it in the draw
            // loop.
            string[] sameWords = text.Split(new char[] { ' ' });

            // Check if contains under line or striketh through.
            bool containsUnderlineOrStricthrough = HasUnderlineOrStricthrough(txtRange, charFormat, scriptType);

            // The font comes from the current text range's layout info when that exists; otherwise
            // it is resolved from the character format for this script.
            Font originalFont = currTextRange != null && currTextRange.m_layoutInfo != null ? currTextRange.m_layoutInfo.Font.GetFont(currTextRange.Document, currTextRange.ScriptType) : GetFont(scriptType, charFormat, text);
            // This is a copy, so the direction and LineLimit flags changed below do not touch the
            // shared StringFormt.
            StringFormat strFormat = new StringFormat(StringFormt);
            if (charFormat.Bidi)
                strFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            else
                strFormat.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;

            //Convert from the syncfusion color to the dotnet color
            Color color = GetTextColor(charFormat);
            //Gets brush
            Brush brush = GetBrush(color);

            // The substitute font is kept only for Unicode text; otherwise the original font is
            // used for every measurement and draw.
            Font substituteFont = GetDefaultFont(scriptType, originalFont, charFormat);
            if (originalFont.Name != substituteFont.Name && !IsUnicodeText(text))
                substituteFont = originalFont;

            // A soft-hyphen widget renders as a single '-'; sameWords[0] is replaced too, because
            // the draw loop draws from sameWords and not from text.
            if (IsSoftHyphen(ltWidget))
            {
                // A zero bounds width is widened to the widget's width so the hyphen has room to
                // draw.
                text = "-";
                sameWords[0] = text;
                if (bounds.Width == 0)
                    bounds.Width = ltWidget.Bounds.Width;
            }

            //Bulleted text "." spaces issue
            bool hasSubstituteFont = (originalFont.Name != substituteFont.Name && IsUnicodeText(text));

            EnsureComplexScript(charFormat);

            //Draws the text attribute of the document. 
            //Draws the background color.
            if (!charFormat.TextBackgroundColor.IsEmpty)
            {
                // The background is filled over the full bounds before any text, so the glyphs are
                // painted on top of it.
                SolidBrush brush1 = GetBrush(charFormat.TextBackgroundColor);
                Graphics.FillRectangle(brush1, bounds.X, bounds.Y, bounds.Width, bounds.Height);
            }

            //Left indent difference width calculation.
            if (ltWidget.Owner.ChildWidgets[0] == ltWidget)
            {
                // For the first widget of the line, the text is measured with and without leading
                // whitespace. With widths of 50 and 44, leftIndentDiff becomes 6, X moves right by
                // 6, and the leading whitespace is dropped so it is not drawn. sameWords is
                // rebuilt from the trimmed text even when the two sizes match.
                sameWords = text.TrimStart(new char[0]).Split(new char[] { ' ' });
                SizeF size1 = MeasureString(text, originalFont, substituteFont, strFormat, charFormat, scriptType);
                SizeF size2 = MeasureString(text.TrimStart(new char[0]), originalFont, substituteFont, strFormat, charFormat, scriptType);
                if (size1 != size2)
                {
                    leftIndentDiff = size1.Width - size2.Width;
                    bounds.X += leftIndentDiff;
                    text = text.TrimStart(new char[0]);
                }
            }

            // The highlight uses the bounds width but the measured text height, so it covers the
            // glyph height rather than the whole line box.
            if (!charFormat.HighlightColor.IsEmpty)
            {
                Color highlightColor = GetHightLightColor(charFormat.HighlightColor);
                SolidBrush brush1 = CreateSolidBrush(highlightColor);
                SizeF size = new SizeF();
                if (hasSubstituteFont)
                {
                    //For unicode text with substitute font, measures with the original and substitute fonts
                    size = MeasureString(text, originalFont, substituteFont, strFormat, charFormat, scriptType);
                }
                else
                {
                    //Clipping issue for highlight text over margins
                    //Measures the text width based on bounds while doing word split.
                    size = MeasureString(text, substituteFont, strFormat, charFormat, false, true, scriptType);
                }
                Graphics.FillRectangle(brush1, bounds.X, bounds.Y, bounds.Width, size.Height);
            }

            // Clipping and transforms are computed from an identity transform so nothing left from
            // an earlier draw skews them.
            ResetTransform();

            //It should not allow the super script and sub script text to overlap content
            float clipX = ltWidget.Bounds.Width;
            float clipTopPosition = GetClipTopPosition(bounds, false);
            float scalingValue = charFormat.Scaling;
            bool isTextScaled = (scalingValue != 100 && (scalingValue >= 1 || scalingValue <= 600));
            PointF translatePoints = new PointF();
            float rotateAngle = 0f;

            //Calculates the textbox or shapes rotation for horizontal and vertical flip.
            float rotation = 0f;
            bool flipV = false;
            bool flipH = false;
            bool isTextbuxOrShapes = false;
            bool isInFrame = false;
            TextWrappingStyle textWrappingStyle = TextWrappingStyle.Square;
            // Fills in the rotation, flips, wrapping style and frame state of any textbox or shape
            // that holds currTextRange; these are used by Rotate below.
            GetTextboxOrShapesRotationValue(ref rotation, ref flipV, ref flipH, ref isTextbuxOrShapes, ref textWrappingStyle, ref isInFrame, currTextRange);
            //for bidi, left-indent exceeds clip-rect width -> Left indent diff width reduced from bounds.X before drawing.
            RectangleF boundsWithLeftIndentDiff = leftIndentDiff != 0 ? new RectangleF(bounds.X - leftIndentDiff, bounds.Y, bounds.Width, bounds.Height) : bounds;
            // A widget with zero width, or one judged to be outside the clip area, draws no text;
            // background and highlight have already been painted by this point.
            if ((clipX == 0) || IsWidgetNeedToClipBasedOnXPosition(ltWidget, ref clipX, boundsWithLeftIndentDiff))
            {
                ResetTransform();
                return;
            }
            //Clip bounds updated to clip the text, when it exceeds the container bounds.
            RectangleF clipBounds = GetClipBounds(bounds, clipX, clipTopPosition);

            if (bounds.Width > 0)
            {
                // This first scale pass divides X and width by the scale factor and sets the
                // horizontal scale matrix; clipX takes the scaled clip width.
                if (isTextScaled)
                {
                    RotateAndScaleTransform(ref bounds, ref clipBounds, scalingValue, translatePoints, rotateAngle, false, flipH, flipV);
                    clipX = clipBounds.Width;
                }
            }
            // Apply Subscript and SuperScript, if its available.
            bool isNotSubSuperScript = charFormat.SubSuperScript == SubSuperScript.None;
            // beforeBounds is the position later used for underline and strikethrough lines;
            // emboss and engrave replace it with their offset rectangle.
            RectangleF beforeBounds = bounds;

            // Rotate can change the flips and sets rotateAngle, and both are used by the second
            // scale pass further down.
            Rotate(rotation, ref flipH, ref flipV, textWrappingStyle, isTextbuxOrShapes, isTextScaled, ref rotateAngle);

            //Added space between lines of paragraphs without vertical position
            float bordersLineGap = 0;
            String fontName = charFormat.GetFontNameToRender(scriptType);

            if (!IsListCharacter)
            {
                // DIN Offc and DIN OT text gets extra vertical gap in proportion to its height,
                // but only for non-list text in a paragraph that reports containing that font.
                if (fontName == "DIN Offc" || fontName == "DIN OT")
                {
                    if (currParagraph != null && currParagraph.IsContainDinOffcFont())
                        bordersLineGap = bounds.Height * DEF_DINOFFC_TEXT_FACTOR;
                }
            }

            // Emboss draws a gray copy shifted down and right by DEF_EMBOSS_ENGRAVE_FACTOR before
            // the real text, which is then painted over it. Sub- and superscript use the reduced
            // script size.
            if (charFormat.Emboss)
            {
                Font font = !isNotSubSuperScript ? charFormat.Document.FontSettings.GetFont(charFormat.GetFontNameToRender(scriptType), GetSubSuperScriptFontSize(charFormat.GetFontToRender(scriptType)), charFormat.GetFontToRender(scriptType).Style, scriptType) : charFormat.GetFontToRender(scriptType);
                // When the resolved font name differs from the requested one and a private font
                // stream holds the requested name, that private font is used instead; the same
                // check is repeated for every font picked below.
                if (!charFormat.GetFontNameToRender(scriptType).Equals(font.Name, StringComparison.OrdinalIgnoreCase) && m_privateFontStream != null && m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType)))
                    font = GetPrivateFont(charFormat.GetFontNameToRender(scriptType), font.Size, font.Style);

                SolidBrush brush2 = CreateSolidBrush(Color.Gray);
                if (IsUnicode(text))
                    DrawUnicodeString(text, font, brush2, new RectangleF((bounds.X + DEF_EMBOSS_ENGRAVE_FACTOR), (bounds.Y + DEF_EMBOSS_ENGRAVE_FACTOR + bordersLineGap), bounds.Width, bounds.Height), strFormat, scriptType);
                else
                    Graphics.DrawString(text, font, brush2, new RectangleF((bounds.X + DEF_EMBOSS_ENGRAVE_FACTOR), (bounds.Y + DEF_EMBOSS_ENGRAVE_FACTOR + bordersLineGap), bounds.Width, bounds.Height), strFormat);
                beforeBounds = new RectangleF((bounds.X + DEF_EMBOSS_ENGRAVE_FACTOR), (bounds.Y + DEF_EMBOSS_ENGRAVE_FACTOR + bordersLineGap), bounds.Width, bounds.Height);
            }

            // Engrave mirrors emboss, with the gray copy shifted up and left; its sub- and
            // superscript size is the render size divided by DEF_SCRIPT_FACTOR.
            if (charFormat.Engrave)
            {
                Font font = !isNotSubSuperScript ? charFormat.Document.FontSettings.GetFont(charFormat.GetFontNameToRender(scriptType), (charFormat.GetFontSizeToRender() / DEF_SCRIPT_FACTOR), charFormat.GetFontToRender(scriptType).Style, scriptType) : charFormat.GetFontToRender(scriptType);
                if (!charFormat.GetFontNameToRender(scriptType).Equals(font.Name, StringComparison.OrdinalIgnoreCase) && m_privateFontStream != null && m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType)))
                    font = GetPrivateFont(charFormat.GetFontNameToRender(scriptType), font.Size, font.Style);

                SolidBrush brush2 = CreateSolidBrush(Color.Gray);
                if (IsUnicode(text))
                    DrawUnicodeString(text, font, brush2, new RectangleF((bounds.X - DEF_EMBOSS_ENGRAVE_FACTOR), (bounds.Y - DEF_EMBOSS_ENGRAVE_FACTOR + bordersLineGap), bounds.Width, bounds.Height), strFormat, scriptType);
                else
                    Graphics.DrawString(text, font, brush2, new RectangleF((bounds.X - DEF_EMBOSS_ENGRAVE_FACTOR), (bounds.Y - DEF_EMBOSS_ENGRAVE_FACTOR + bordersLineGap), bounds.Width, bounds.Height), strFormat);

                beforeBounds = new RectangleF((bounds.X - DEF_EMBOSS_ENGRAVE_FACTOR), (bounds.Y - DEF_EMBOSS_ENGRAVE_FACTOR + bordersLineGap), bounds.Width, bounds.Height);
            }

            // All caps should apply only to the rendering of the character
            if (charFormat.AllCaps)
                text = text.ToUpper();

            // The whole text is measured to reconcile the widget's width with what will actually
            // be drawn.
            SizeF textSize = new SizeF();
            
            if(hasSubstituteFont)
            {
                textSize = MeasureString(text, originalFont, substituteFont, strFormat, charFormat, scriptType);
            }
            else
            {
                textSize = MeasureString(text, substituteFont, strFormat, charFormat, false, false, scriptType);
            }
            // Any difference between the widget width and the text width plus SubWidth goes into
            // SubWidth, and WordSpace is that total split over the spaces. For example, width 200,
            // measured 170 and SubWidth 10 give extraWidth 20, so SubWidth becomes 30 and, with 3
            // spaces, WordSpace becomes 10. A negative difference shrinks the gaps, and zero
            // spaces give a WordSpace of 0.
            if (ltWidget.Bounds.Width != Convert.ToSingle(textSize.Width + ltWidget.SubWidth) && text != string.Empty)
            {
                float extraWidth = ltWidget.Bounds.Width - leftIndentDiff - Convert.ToSingle(textSize.Width + ltWidget.SubWidth);
                ltWidget.SubWidth += extraWidth;
                ltWidget.WordSpace = ltWidget.Spaces != 0 ? Convert.ToSingle(ltWidget.SubWidth / ltWidget.Spaces) : 0;
            }

            // Words are drawn with a typographic format that keeps trailing spaces and does not
            // clip, so word widths match their measurements and clipping is left to SetClip.
            StringFormat stringFormat = new StringFormat(StringFormat.GenericTypographic);
            strFormat.FormatFlags &= ~StringFormatFlags.LineLimit;
            stringFormat.FormatFlags &= ~StringFormatFlags.LineLimit;
            stringFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            stringFormat.FormatFlags |= StringFormatFlags.NoClip;
            // textLength is the width of the whole text, used below to find how wide one natural
            // space is.
            float textLength = 0f;
            if (hasSubstituteFont)
            {
                textLength = MeasureString(text, originalFont, substituteFont, strFormat, charFormat, scriptType).Width;
            }
            else
            {
                textLength = MeasureString(text, substituteFont, strFormat, charFormat, false, true, scriptType).Width;
            }
            // sizeofWord adds up the widths of the words alone, with no spaces.
            float sizeofWord = 0f;
            for (int i = 0; i < sameWords.Length; i++)
            {
                if (hasSubstituteFont)
                {
                    sizeofWord += MeasureString(sameWords[i], originalFont, substituteFont, strFormat, charFormat, scriptType).Width;
                }
                else
                {
                    sizeofWord += MeasureString(sameWords[i], substituteFont, strFormat, charFormat, false, true, scriptType).Width;
                }
            }

            float lineSpace = 0f;
            // lineSpace is the natural width of one space. For "ab cd" measured at 30, with words
            // of 12 and 12 and 1 space, lineSpace is (30-24)/1 = 6.
            if (ltWidget.Spaces > 0)
                lineSpace = (textLength - sizeofWord) / ltWidget.Spaces;

            float width = 0f;

            // Multiplying by the factor undoes the division from the first scale pass, putting the
            // bounds back in page units before the second pass divides them again.
            float scaleFactor = scalingValue / 100;
            if (scaleFactor != 1f)
            {
                clipBounds = new RectangleF(clipBounds.X * scaleFactor, clipBounds.Y, clipBounds.Width * scaleFactor, clipBounds.Height);
                bounds = new RectangleF(bounds.X * scaleFactor, bounds.Y, bounds.Width * scaleFactor, bounds.Height);
            }

            //Preserving original location points modified while rotating and scaling, to render the text behind the attached image.
            RectangleF originalClippedBounds = clipBounds;
            // originalBounds moves in unscaled units alongside bounds and is used only for the
            // clipping test of each word.
            RectangleF originalBounds = bounds;

            // For vertical text, the translation and angle used by the second scale transform are
            // computed here.
            if (currTextRange != null && currTextRange.m_layoutInfo != null && currTextRange.m_layoutInfo.IsVerticalText)
                TransformGraphicsPosition(ltWidget, isTextScaled, ref translatePoints, ref rotateAngle, currParagraph);

            if (bounds.Width > 0)
            {
                if (isTextScaled)
                {
                    RotateAndScaleTransform(ref bounds, ref clipBounds, scalingValue, translatePoints, rotateAngle, false, flipH, flipV);
                    clipX = clipBounds.Width;
                }
            }
            // For RTL text, words are placed leftwards from the widget's right edge, and
            // rightPosition tracks where the next word ends.
            float rightPosition = bounds.X + ltWidget.Bounds.Width;
            for (int i = 0; i < sameWords.Length; i++)
            {
                bool isUnicodeText = false;
                //Measures the substitute font text width with original font
                if (originalFont.Name != substituteFont.Name && IsUnicodeText(sameWords[i]))
                {
                    width = MeasureString(sameWords[i], originalFont, substituteFont, strFormat, charFormat, scriptType).Width;
                }
                else
                {
                    width = MeasureString(sameWords[i], substituteFont, strFormat, charFormat, false, true, scriptType).Width;
                }

                if (charFormat.AllCaps)
                    sameWords[i] = sameWords[i].ToUpper();
                // For RTL, rightPosition moves left by the word width and the word is drawn in
                // that slot.
                if ((ltWidget.CharacterRange & CharacterRangeType.RTL) == CharacterRangeType.RTL)//for bidirectional
                {
                    stringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                    rightPosition -= width;
                    DrawRTLText(scriptType, ltWidget.CharacterRange, sameWords[i], charFormat, substituteFont, brush, new RectangleF(rightPosition, bounds.Y, width, bounds.Height), stringFormat);
                }
                else if (IsUnicode(sameWords[i]))//for double-byte language char
                {
                    // Double-byte words are drawn with the original font, and isUnicodeText makes
                    // the gap after them use the same font.
                    DrawChineseText(scriptType, ltWidget.CharacterRange, sameWords[i], charFormat, originalFont, brush,
                                    new RectangleF(bounds.X, bounds.Y, width, bounds.Height), stringFormat);
                    isUnicodeText = true;
                }
                else//for english chars
                {
                    // The clip width for a Latin word is the remaining clip width minus how far X
                    // has already moved, plus the SubWidth allowance, with negatives set to 0. For
                    // clipX 100, X 140, widget X 100, scale 1 and SubWidth 10, that gives
                    // 100-40+10 = 70. availableWidth2 is the same value in unscaled units.
                    float limitBasedOnPos = ltWidget.SubWidth / scaleFactor;
                    if (limitBasedOnPos < 0) { limitBasedOnPos = 0; }
                    float availableWidth = (clipX - ((bounds.X) - ltWidget.Bounds.X / scaleFactor)) + limitBasedOnPos;
                    float availableWidth2 = (clipX - ((bounds.X) - ltWidget.Bounds.X)) + limitBasedOnPos;
                    if (availableWidth < 0) { availableWidth = 0; }

                    clipBounds = new RectangleF(bounds.X, bounds.Y, availableWidth, bounds.Height);
                    originalClippedBounds = new RectangleF(originalBounds.X, originalBounds.Y, availableWidth2, originalBounds.Height);

                    //Checks the rendered text within exceeds the line rectangle. prints the word within the boundary only
                    if (IsNeedToClip(originalClippedBounds))
                        clipBounds = ClipBoundsContainer.Peek();
                    SetClip(clipBounds);
                    // When the clip is empty, the word is skipped: the transform and clip are
                    // reset, and bounds.X and the gap after the word are not advanced or drawn for
                    // this entry.
                    if (Graphics.ClipBounds.Width == 0)
                    {
                        Graphics.ResetTransform();
                        ResetClip();
                        continue;
                    }
                    // Small caps are drawn by their own routine in the word's slot.
                    if (charFormat.SmallCaps)
                    {
                        DrawSmallCapString(scriptType, ltWidget.CharacterRange, sameWords[i], charFormat,
                        new RectangleF(bounds.X, bounds.Y, width, bounds.Height), substituteFont, stringFormat, brush, false);
                    }
                    else
                    {
                        // Sub- and superscript words use the substitute font divided by
                        // DEF_SCRIPT_FACTOR.
                        Font textFont = !isNotSubSuperScript ? charFormat.Document.FontSettings.GetFont(substituteFont.Name, (substituteFont.Size / DEF_SCRIPT_FACTOR), substituteFont.Style, scriptType) : substituteFont;
                        if (!charFormat.GetFontNameToRender(scriptType).Equals(textFont.Name, StringComparison.OrdinalIgnoreCase) && m_privateFontStream != null && m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType)))
                            textFont = GetPrivateFont(charFormat.GetFontNameToRender(scriptType), textFont.Size, textFont.Style);
                        // Non-zero character spacing needs per-character placement, so the word
                        // goes through DrawStringBasedOnCharSpacing instead of a single
                        // DrawString.
                        if (charFormat.CharacterSpacing != 0)
                        {
                            DrawStringBasedOnCharSpacing(scriptType, ltWidget.CharacterRange, textFont, brush, new RectangleF(bounds.X, bounds.Y, width, bounds.Height), sameWords[i], strFormat, charFormat);
                        }
                        else
                        {
                            Graphics.DrawString(sameWords[i], textFont, brush, new RectangleF(bounds.X, bounds.Y + bordersLineGap, width, bounds.Height), stringFormat);
                        }
                    }
                }
                Font textFont1 = isUnicodeText ? originalFont : substituteFont;
                // The gap after a word is its natural space plus the justification share;
                // WordSpace is divided by the scale factor because it is in page units.
                float spaceWidth = lineSpace + ltWidget.WordSpace / scaleFactor;
                // For underlined text, every gap except the last is filled with spaces so the
                // underline runs across it. Spaces are added until the width is covered: a 13-wide
                // gap with 5-wide spaces gives 3 spaces (13, 8, 3, then -2).
                if (textFont1.Underline && i != sameWords.Length - 1)
                {
                    string spaceText = "";
                    while (spaceWidth > 0)
                    {
                        spaceText += " ";
                        spaceWidth -= MeasureString(" ", substituteFont, strFormat, FontScriptType.English).Width;
                    }
                    float spaceLength = MeasureString(spaceText, textFont1, strFormat, FontScriptType.English).Width;
                    Font underlineFont = !isNotSubSuperScript ? charFormat.Document.FontSettings.GetFont(textFont1.Name, (textFont1.Size / DEF_SCRIPT_FACTOR), textFont1.Style, scriptType) : textFont1;
                    if (!charFormat.GetFontNameToRender(scriptType).Equals(underlineFont.Name, StringComparison.OrdinalIgnoreCase) && m_privateFontStream != null && m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType)))
                        underlineFont = GetPrivateFont(charFormat.GetFontNameToRender(scriptType), underlineFont.Size, underlineFont.Style);
                    Graphics.DrawString(spaceText, underlineFont, brush, new RectangleF(bounds.X + width, bounds.Y + bordersLineGap, spaceLength, bounds.Height), stringFormat);
                }

                // On any line but the last, each gap except the final one gets a drawn space. X
                // then moves by the word width plus both gap parts, with WordSpace scaled for
                // bounds and unscaled for originalBounds.
                if (!ltWidget.IsLastLine && i != sameWords.Length - 1)
                {
                    string nextWord = " ";
                    RectangleF boundsNextWord = new RectangleF(bounds.X + width, bounds.Y + bordersLineGap, lineSpace + ltWidget.WordSpace, bounds.Height);
                    Font font = !isNotSubSuperScript ? charFormat.Document.FontSettings.GetFont(textFont1.Name, (textFont1.Size / DEF_SCRIPT_FACTOR), textFont1.Style, scriptType) : textFont1;
                    if (!charFormat.GetFontNameToRender(scriptType).Equals(font.Name, StringComparison.OrdinalIgnoreCase) && m_privateFontStream != null && m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType)))
                        font = GetPrivateFont(charFormat.GetFontNameToRender(scriptType), font.Size, font.Style);
                    if ((ltWidget.CharacterRange & CharacterRangeType.RTL) == CharacterRangeType.RTL)//for bidirectional
                    {
                        // For RTL, the space goes just left of rightPosition, which then moves
                        // past the gap.
                        boundsNextWord = new RectangleF(rightPosition - (lineSpace + ltWidget.WordSpace), bounds.Y + bordersLineGap, lineSpace + ltWidget.WordSpace, bounds.Height);
                        rightPosition -= ((ltWidget.WordSpace) / scaleFactor + lineSpace);
                    }
                    // This call uses the default string format, not the typographic stringFormat
                    // used for the words.
                    Graphics.DrawString(nextWord, font, brush, boundsNextWord);

                    float spaceWidth1 = width + ltWidget.WordSpace / scaleFactor + lineSpace;
                    bounds.X += spaceWidth1;

                    float spaceWidth2 = width + ltWidget.WordSpace + lineSpace;
                    originalBounds.X += spaceWidth2;
                }
                else
                {
                    // On the last line, or after the final word, X moves only by the word width
                    // plus the natural space, with no WordSpace, so that text is not stretched.
                    bounds.X = bounds.X + width + lineSpace;
                    originalBounds.X = originalBounds.X + width + lineSpace;
                    if ((ltWidget.CharacterRange & CharacterRangeType.RTL) == CharacterRangeType.RTL)//for bidirectional
                    {

                        rightPosition -= lineSpace;

                    }
                }
                // The clip is cleared after each word so the next word sets its own clip.
                ResetClip();
            }
            // Underline and strikethrough are queued once for the whole text, starting at
            // beforeBounds. Neighbouring tabs can change the format and bounds used for that line.
            if (containsUnderlineOrStricthrough)
            {
                bool hasPreOrNextTab = false;
                CheckPreOrNextSiblingIsTab(ref charFormat, ref beforeBounds, ltWidget, ref hasPreOrNextTab);
                AddLineToCollection(text, isNotSubSuperScript, originalFont, charFormat, beforeBounds, hasPreOrNextTab, scriptType);
            }

            // The transform is reset so scaling or rotation does not carry over to the next thing
            // drawn.
            ResetTransform();
        }

        /// <summary>
        /// Scaling comes in percent and is turned into a factor, with 0 treated as 1 so it is never
        /// divided by. Outside list characters, the horizontal scale matrix is applied and X and
        /// width are divided by the factor. At 200%, X 100 becomes 50, which the transform draws at
        /// 100 again. List characters only have their width divided, and no transform is set.
        /// </summary>
        private void RotateAndScaleTransform(ref RectangleF bounds, ref RectangleF clipBounds, float scaleFactor, PointF translatePoints, float rotationAngle, bool isListCharacter, bool flipV, bool flipH)
        {
            scaleFactor /= 100;
            if (scaleFactor == 0) { scaleFactor = 1f; }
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
        /// Rotated or flipped text that is not vertical starts from the matrix built from
        /// m_rotateTransform and adds the horizontal scale. Other text is rotated, scaled, then
        /// translated with the translation appended last. Assigning Graphics.Transform replaces
        /// whatever transform was there before.
        /// </summary>
        private void ScaleTransformMatrix(float scaleFactor, PointF translatePoints, float rotationAngle, bool flipV, bool flipH)
        {
            Matrix transform = new Matrix();
            if (((rotationAngle != 0) || flipV || flipH) &&
                ((currTextRange != null) && (currTextRange.m_layoutInfo != null) && (!currTextRange.m_layoutInfo.IsVerticalText)))
            {
                transform = GetTransformMatrix(m_rotateTransform, rotationAngle, flipH, flipV);
                transform.Scale(scaleFactor, 1);
            }
            else
            {
                transform.Rotate(rotationAngle);
                transform.Scale(scaleFactor, 1);
                transform.Translate(translatePoints.X, translatePoints.Y, MatrixOrder.Append);
            }
            Graphics.Transform = transform;
        }
        #endregion

        #endregion
    }
}
