/*
 * Paints one run of text onto a System.Drawing Graphics surface and records where its underline
 * and strikethrough should go. DrawString cleans up hyphen and joiner characters, picks a font and
 * text direction, and takes paragraph borders and shape outlines out of the fill area. It then
 * applies rotation or scaling, decides whether to clip, and fills the background and highlight.
 * Next it draws any emboss or engrave shadow, then the text itself through an RTL, Unicode,
 * small-caps, character-spacing or plain path, and may add a heading bookmark. Last,
 * AddLineToCollection merges the run's line rectangles into the shared underLineValues and
 * strikeThroughValues dictionaries, keyed by character format, so runs that touch yield one
 * continuous line. CheckPreOrNextSiblingIsTab and CalculateTextBounds supply it with bounds and
 * per-word rectangles.
 */
#region Import Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.DLS.Rendering;

using Syncfusion.Office;
using Syncfusion.Layouting;
using System.Linq;
using Syncfusion.DocToPdfConverter.Rendering;

#endregion

namespace Syncfusion.DocIO.Rendering
{
    /// <summary>
    ///  Draws the document as a wp document layout.
    /// </summary>
    internal partial class DrawingContext : DocumentLayouter
    {
        #region Methods


        /// <summary>
        /// Draws text inside bounds, using clipWidth for clipping; ltWidget may be null and is
        /// checked before most uses. When the method runs to its end it resets the transform and
        /// clip and clears IsListCharacter, so a caller drawing a list marker must set that flag
        /// again before each call.
        /// </summary>
        internal void DrawString(FontScriptType scriptType, string text, WCharacterFormat charFormat,
        WParagraphFormat paraFormat, RectangleF bounds, float clipWidth, LayoutedWidget ltWidget)
        {
            // Nothing would be visible, and no transform or clip has been set yet, so returning
            // here needs no cleanup.
            if (text == null || bounds.Height == 0 || clipWidth == 0)
                return;

                        // Non-breaking and soft hyphen characters become a plain '-' so they are
                        // drawn as a visible dash; zero-width joiners are removed outright.
                        text = text.Replace(NONBREAK_HYPHEN.ToString(), "-");

                        text = text.Replace(SOFT_HYPHEN.ToString(), "-");
                        text = text.Replace(Zero_Width_Joiner.ToString(), "");

                        // Stays true unless the widget is a tab with a highlight colour; false
                        // lets empty tab text go on so the highlight over the tab area still gets
                        // painted.
                        bool isDrawText = true;
                        Font font = null;
            bool hasUnderlineOrStricthrough = HasUnderlineOrStricthrough(this.currTextRange, charFormat, scriptType);
            bool isComment = this.m_commentId != null;

            if (ltWidget != null && ltWidget.Widget.LayoutInfo is TabsLayoutInfo)
            {
                Color highlightColor = charFormat.HighlightColor;
                if (highlightColor.IsEmpty)
                    isDrawText = true;
                else
                    isDrawText = false;
            }


            // Empty text is drawn only in the highlighted-tab case; otherwise it returns here,
            // before any transform or clip is touched.
            if (text.Length == 0)
            {
                if (isDrawText)
                    return;
            }



            // For RTL or complex-script runs, Bold and Italic are overwritten with the values
            // GetBoldToRender and GetItalicToRender give. This changes the caller's format object
            // itself, so the new values outlive this call.
            if (charFormat.Bidi || charFormat.ComplexScript)
            {
                if (!charFormat.GetBoldToRender())
                    charFormat.Bold = false;
                else if (!charFormat.Bold)
                    charFormat.Bold = true;

                if (!charFormat.GetItalicToRender())
                    charFormat.Italic = false;
                else if (!charFormat.Italic)
                    charFormat.Italic = true;
            }

            //Measures the text size based on its char format.
            if (!IsListCharacter && (currTextRange != null))
                font = GetFont(currTextRange, charFormat, text);
            else
                font = GetFont(scriptType, charFormat, text);

            // Black is only a placeholder; GetTextColor sets the real colour before the brush is
            // built.
            Color penColor = Color.Black;
            // A copy of the shared StringFormt is taken so the direction flags set below don't
            // change the shared instance for later runs.
            StringFormat strFormat = new StringFormat(this.StringFormt);
            if (charFormat.Bidi)
            {
                strFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            }
            else
            {
                strFormat.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
            }
            // Only for bold Arial Narrow are non-breaking spaces swapped for ordinary spaces
            // before measuring and drawing.
            if (font.Name == "Arial Narrow" && font.Style == FontStyle.Bold)
            {
                text = text.Replace(ControlChar.NonBreakingSpaceChar, ControlChar.SpaceChar);
            }
            #region  Force text to Render

            // A soft-hyphen widget is drawn as a single dash. A zero width would make every later
            // width check skip drawing, so the laid-out widget's width is used instead; ltWidget
            // is dereferenced here without a null check.
            if (IsSoftHyphen(ltWidget))
            {
                text = "-";
                if (bounds.Width == 0)
                {
                    RectangleF boundLayout = ltWidget.Bounds;
                    bounds.Width = boundLayout.Width;
                }
            }

            // Table-of-contents text takes its direction from the paragraph style's character
            // format instead of the run, on a fresh copy of the shared format.
            if (IsTOC(currTextRange) && currParagraph != null && currParagraph.ParaStyle != null)
            {
                strFormat = new StringFormat(this.StringFormt);
                if (currParagraph.ParaStyle.CharacterFormat.Bidi)
                {
                    strFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                }
                else
                {
                    strFormat.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
                }
            }


            // Checked after the TOC case, so for a paragraph-level widget the paragraph's own Bidi
            // setting wins over both the run and the style.
            if (ltWidget != null && ltWidget.Widget.LayoutInfo is ParagraphLayoutInfo && currParagraph != null)
            {
                strFormat = new StringFormat(this.StringFormt);
                if (currParagraph.ParagraphFormat.Bidi)
                {
                    strFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                }
                else
                {
                    strFormat.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
                }
            }
            #endregion

            //Set text color
            penColor = GetTextColor(charFormat);

            // The brush is built once here and shared by every text-drawing path below; the emboss
            // and engrave passes use their own gray brush.
            Brush br = GetBrush(penColor);

            // Fit text using available width & height            
            float boundsHeight = bounds.Height;
            // boundsY and boundsHeight only size the background and highlight fills; the text
            // itself is still drawn in the full bounds.
            float boundsY = bounds.Y;

            if (paraFormat != null)
            {
                // Example: bounds Y=100, height 20, top border 1, bottom border 0.5 gives
                // boundsY=101 and boundsHeight=18.5, so the fills don't paint over the borders.
                boundsHeight = bounds.Height - paraFormat.Borders.Bottom.LineWidth - paraFormat.Borders.Top.LineWidth;
                boundsY = bounds.Y + paraFormat.Borders.Top.LineWidth;
                //If the text is inside a shape, exclude the shape's line weight at the top.
                if (currParagraph != null && currParagraph.OwnerTextBody.Owner is Shape)
                {
                    // When the text area starts exactly at the top of the shape's text layout
                    // bounds, the shape's outline weight is also taken off, so the fill starts
                    // below the outline.
                    RectangleF layoutingBounds = (currParagraph.OwnerTextBody.Owner as Shape).TextLayoutingBounds;
                    if (layoutingBounds.Y == boundsY)
                    {
                        boundsY += (currParagraph.OwnerTextBody.Owner as Shape).LineFormat.Weight;
                        boundsHeight -= (currParagraph.OwnerTextBody.Owner as Shape).LineFormat.Weight;
                    }
                }
                else if (currParagraph != null && currParagraph.OwnerTextBody.Owner is ChildShape)
                {
                    // Same adjustment for a shape that is a child inside a group.
                    RectangleF layoutingBounds = (currParagraph.OwnerTextBody.Owner as ChildShape).TextLayoutingBounds;
                    if (layoutingBounds.Y == boundsY)
                    {
                        boundsY += (currParagraph.OwnerTextBody.Owner as ChildShape).LineFormat.Weight;
                        boundsHeight -= (currParagraph.OwnerTextBody.Owner as ChildShape).LineFormat.Weight;
                    }
                }
            }

            // Clears any transform left by an earlier run before the rotation for this run is
            // worked out.
            ResetTransform();
            float scaling = charFormat.Scaling;
            // Any scaling other than 100 percent marks the run for RotateAndScaleTransform; in
            // that case Rotate does not apply its own transform.
            bool isNeedToScale = (scaling != 100 && (scaling >= 1 || scaling <= 600));

            // These defaults mean no rotation, no flip and no shape owner; they hold when the text
            // is not inside a rotated text box or shape.
            PointF rotateTransformPoint = PointF.Empty;
            float rotationAngle = 0;
            float ang = 0;
            bool flipV = false;
            bool flipH = false;
            bool isShape = false;
            Syncfusion.DocIO.DLS.TextWrappingStyle textWrappingStyle = Syncfusion.DocIO.DLS.TextWrappingStyle.Square;
            // Fills in the angle, flips, shape flag and wrapping style from the enclosing text box
            // or shape, and may also change isComment.
            GetTextboxOrShapesRotationValue(ref ang, ref flipV, ref flipH, ref isShape, ref textWrappingStyle, ref isComment, currTextRange);
            Rotate(ang, ref flipH, ref flipV, textWrappingStyle, isShape, isNeedToScale, ref rotationAngle);
            // strBounds keeps the rectangle later handed to the underline and strikethrough code;
            // it is replaced after scaling or after a plain draw.
            RectangleF strBounds = bounds;
            #region VertCellText
            // Text marked vertical has the graphics moved and rotated first, and
            // rotateTransformPoint and rotationAngle are updated for any later scaling.
            if (currTextRange != null && currTextRange.m_layoutInfo != null && currTextRange.m_layoutInfo.IsVerticalText)
            {
                TransformGraphicsPosition(ltWidget, isNeedToScale, ref rotateTransformPoint, ref rotationAngle, this.currParagraph);
            }
            #endregion

            // The clip top is worked out before the skip test because it also decides, further
            // down, whether a clip is set at all.
            float clipTopPos = GetClipTopPosition(bounds, false);
            // IsWidgetNeedToClipBasedOnXPosition can shrink clipWidth by reference. When the text
            // is skipped, the rotation already applied must be undone, which is why ResetTransform
            // runs before returning.
            if ((clipWidth == 0) || IsTextNeedToClip(ltWidget) || IsWidgetNeedToClipBasedOnXPosition(ltWidget, ref clipWidth, bounds))
            {
                ResetTransform();
                return;
            }

            RectangleF clipBounds = GetClipBounds(bounds, clipWidth, clipTopPos);
            bool isNeedToClip = IsNeedToClip(clipBounds);
            // When an enclosing clip sits on ClipBoundsContainer, the clip decision is replaced.
            // Text inside a text box is clipped only when it reaches the container's bottom or
            // starts left of it. Text elsewhere gets the value IsNeedToClip already returned.
            if (ClipBoundsContainer != null && ClipBoundsContainer.Count > 0)
            {
                RectangleF cliRect = ClipBoundsContainer.Peek();

                bool isTextBoxUnderShape = isNeedToClip;
                if (currParagraph != null && currParagraph.GetOwnerEntity() is WTextBox)
                {
                    WParagraph ownerParagraph = (currParagraph.GetOwnerEntity() as WTextBox).OwnerParagraph;
                    if (ownerParagraph != null && ownerParagraph.ParagraphFormat.IsInFrame())
                    {
                        // For a text box anchored in a framed paragraph, the text box widget's own
                        // bounds stand in for the top of the clip stack.
                        LayoutedWidget textBoxWidget = GetTextBoxWidget(ltWidget);
                        if (textBoxWidget != null)
                            cliRect = textBoxWidget.Bounds;
                    }

                    // Rounding to two decimals hides tiny float differences: bottoms of 200.004
                    // and 200.001 both round to 200.00 and count as reaching the bottom, so the
                    // text is clipped. Text in a table cell is never clipped by this rule.
                    isTextBoxUnderShape = (currParagraph.IsInCell) ? false : Math.Round(clipBounds.Bottom, 2) >= Math.Round(cliRect.Bottom, 2) || clipBounds.X < cliRect.X;
                }


                isNeedToClip = isTextBoxUnderShape;
            }

            if (isNeedToClip)
            {
                // A positive clip top lets UpdateClipBounds trim the rectangle; otherwise the
                // enclosing clip at the top of ClipBoundsContainer is used as it is.
                if (clipTopPos > 0)
                {
                    clipBounds = UpdateClipBounds(clipBounds, false);
                }
                else
                    clipBounds = ClipBoundsContainer.Peek();
                // A zero-width clip would hide everything, so the transform is undone and nothing
                // is drawn.
                if (clipBounds.Width == 0)
                {
                    ResetTransform();
                    return;
                }
            }

            // Scaling is done only for a positive width. RotateAndScaleTransform rewrites bounds
            // and clipBounds by reference, so clipWidth and strBounds are refreshed from them.
            if (bounds.Width > 0)
            {
                if (isNeedToScale)
                {
                    RotateAndScaleTransform(ref bounds, ref clipBounds, scaling, rotateTransformPoint, rotationAngle, false, flipH, flipV);
                    clipWidth = clipBounds.Width;
                    strBounds = new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height);
                }
            }

            // A clip is also set when only clipTopPos is positive; ResetClip at the end uses the
            // same condition so every SetClip is paired.
            if (isNeedToClip || clipTopPos > 0)
            {
                // Set Clip
                SetClip(clipBounds);
            }
            float textBackgroundX = bounds.X;

            // For a tab drawn with a leader, the background and highlight start at the laid-out
            // widget's X, not at the run's bounds.
            TabsLayoutInfo tabInfo = (currTextRange != null && currTextRange.m_layoutInfo is TabsLayoutInfo) ? currTextRange.m_layoutInfo as TabsLayoutInfo : null;

            if (tabInfo != null && tabInfo.CurrTabLeader != TabLeader.NoLeader)
            {
                textBackgroundX = ltWidget.Bounds.X;
            }

            //Fill the text background color
            Color textBkColor = charFormat.TextBackgroundColor;
            // Background and highlight fills are skipped when the text belongs to a comment.
            if (!textBkColor.IsEmpty && !isComment)
            {
                SolidBrush backgroundBrush = GetBrush(charFormat.TextBackgroundColor);
                //Set the background color and draw a filled rectangle
                Graphics.FillRectangle(backgroundBrush, textBackgroundX, boundsY, bounds.Width, boundsHeight);

            }

            // Fill text Highlight Color
            if (!charFormat.HighlightColor.IsEmpty && !isComment)
            {
                // The highlight is painted after the background, so where both are set the
                // highlight covers it.
                Color highlightColor = GetHightLightColor(charFormat.HighlightColor);
                SolidBrush backgroundBrush = CreateSolidBrush(highlightColor);

                //Set the background color and draw a filled rectangle
                Graphics.FillRectangle(backgroundBrush, textBackgroundX, boundsY, bounds.Width, boundsHeight);
            }

            // A list marker's width is measured again from its own text so that clipping and
            // scaling below match the marker's real size.
            if (IsListCharacter)
            {
                //Resets bounds width for list character clipping
                bounds.Width = MeasureString(text, font, null, charFormat, true, scriptType).Width;
            }

            if (bounds.Width > 0)
            {
                // List markers get a second RotateAndScaleTransform call with the list-character
                // flag set, using the width just measured.
                if (isNeedToScale && IsListCharacter)
                {
                    RotateAndScaleTransform(ref bounds, ref clipBounds, scaling, rotateTransformPoint, rotationAngle, IsListCharacter, flipH, flipV);
                }
            }
            // Draw the text starts
            bool isSubSuperScriptNone = charFormat.SubSuperScript == SubSuperScript.None;
            // For DIN Offc or DIN OT in a paragraph that contains such a font, the text moves down
            // by 20 percent of the bounds height; a height of 15 gives 3. Only the emboss, engrave
            // and plain DrawString paths use this offset.
            float DinFontHeight = 0f;
            string fontName = charFormat.GetFontNameToRender(scriptType);
            if (!IsListCharacter)
            {
                if (fontName == "DIN Offc" || fontName == "DIN OT")
                {
                    if (currParagraph != null && currParagraph.IsContainDinOffcFont())
                        DinFontHeight = (bounds.Height * 20) / 100;
                }
            }

            // AllCaps text is upper-cased here with String.ToUpper, so every drawing path and the
            // underline measurement see the upper-cased string.
            EnsureComplexScript(charFormat);
            // Handled AllCaps format
            if (charFormat.AllCaps)
                text = text.ToUpper();
            // Handled Emboss format and Engrave formats
            #region EMboss and Engrave
            if (charFormat.Emboss)
            {
                // The emboss shadow is drawn in gray, moved up and left by
                // DEF_EMBOSS_ENGRAVE_FACTOR, before the main text so the text is painted over it.
                // Sub or superscript gets a smaller size from GetSubSuperScriptFontSize. If font
                // settings returned another family and a private font stream exists for the
                // requested name, that private font is used.
                Font embossFont;
                if (!isSubSuperScriptNone)
                    embossFont = charFormat.Document.FontSettings.GetFont(charFormat.GetFontNameToRender(scriptType),
                        GetSubSuperScriptFontSize(charFormat.GetFontToRender(scriptType)), charFormat.GetFontToRender(scriptType).Style, scriptType);
                else
                    embossFont = charFormat.GetFontToRender(scriptType);
                if (!charFormat.GetFontNameToRender(scriptType).Equals(embossFont.Name, StringComparison.OrdinalIgnoreCase) && m_privateFontStream != null && m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType)))
                    embossFont = GetPrivateFont(charFormat.GetFontNameToRender(scriptType), charFormat.GetFontSizeToRender(), embossFont.Style);

                SolidBrush embossBrush = CreateSolidBrush(Color.Gray);
                // Text for which IsUnicode is true goes through DrawUnicodeString; other text goes
                // straight to Graphics.DrawString.
                if (IsUnicode(text))
                {
                    DrawUnicodeString(text, embossFont, embossBrush, new RectangleF(bounds.X - DEF_EMBOSS_ENGRAVE_FACTOR, bounds.Y - DEF_EMBOSS_ENGRAVE_FACTOR + DinFontHeight, bounds.Width, bounds.Height), strFormat, scriptType);
                }
                else
                {
                    Graphics.DrawString(text, embossFont, embossBrush,
                        new RectangleF(bounds.X - DEF_EMBOSS_ENGRAVE_FACTOR, bounds.Y - DEF_EMBOSS_ENGRAVE_FACTOR + DinFontHeight, bounds.Width, bounds.Height), strFormat);
                }
            }

            // The engrave shadow uses the same gray and the same up-left offset as emboss. Its sub
            // or superscript size is GetFontSizeToRender divided by DEF_SCRIPT_FACTOR, and a
            // private font keeps the size of the font it replaces.
            if (charFormat.Engrave)
            {
                Font engraveFont;
                if (!isSubSuperScriptNone)
                    engraveFont = charFormat.Document.FontSettings.GetFont(charFormat.GetFontNameToRender(scriptType),
                        charFormat.GetFontSizeToRender() / DEF_SCRIPT_FACTOR, charFormat.GetFontToRender(scriptType).Style, scriptType);
                else
                    engraveFont = charFormat.GetFontToRender(scriptType);
                if (!charFormat.GetFontNameToRender(scriptType).Equals(engraveFont.Name, StringComparison.OrdinalIgnoreCase) && m_privateFontStream != null && m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType)))
                    engraveFont = GetPrivateFont(charFormat.GetFontNameToRender(scriptType), engraveFont.Size, engraveFont.Style);

                SolidBrush engraveBrush = CreateSolidBrush(Color.Gray);
                if (IsUnicode(text))
                {
                    DrawUnicodeString(text, engraveFont, engraveBrush, new RectangleF(bounds.X - DEF_EMBOSS_ENGRAVE_FACTOR, bounds.Y - DEF_EMBOSS_ENGRAVE_FACTOR + DinFontHeight, bounds.Width, bounds.Height), strFormat, scriptType);
                }
                else
                {
                    Graphics.DrawString(text, engraveFont, engraveBrush,
                        new RectangleF(bounds.X - DEF_EMBOSS_ENGRAVE_FACTOR, bounds.Y - DEF_EMBOSS_ENGRAVE_FACTOR + DinFontHeight, bounds.Width, bounds.Height), strFormat);
                }

            }
            #endregion
            // The main text pass runs only when IsOwnerParagraphEmpty returns false for this text;
            // the bookmark and line steps below run either way.
            if (!IsOwnerParagraphEmpty(text))
            {
                // With no widget the default range type is used, so the RTL branch is never taken.
                CharacterRangeType characterRange = ltWidget != null ? ltWidget.CharacterRange : default(CharacterRangeType);
                // RTL ranges force right-to-left direction and hand off to DrawRTLText, which gets
                // bounds without the DIN offset.
                if (characterRange == CharacterRangeType.RTL)
                {
                    strFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                    DrawRTLText(scriptType, characterRange, text, charFormat, font, br, bounds, strFormat);
                }
                else if (IsUnicode(text))
                {
                    // Text for which IsUnicode is true is drawn by DrawChineseText, also without
                    // the DIN offset.
                    DrawChineseText(scriptType, characterRange, text, charFormat, font, br, bounds, strFormat);
                }
                else
                {
                    // While drawing negative string need to reverse the text.
                    if (charFormat.BiDirectionalOverride == BiDirectionalOverride.RTL && text.Length > 0)
                    {
                        // The BiDirectionalOverride RTL setting calls ReverseString on the text
                        // first; only this non-Unicode, non-RTL path does so.
                        ReverseString(ref text);
                    }
                    ParagraphLayoutInfo listInfo = null;
                    if (ltWidget != null)
                    {
                        listInfo = ltWidget.Widget.LayoutInfo as ParagraphLayoutInfo;
                    }
                    // Small caps are drawn by DrawSmallCapString, except for the marker of a
                    // bulleted list, which takes the normal path.
                    if (charFormat.SmallCaps && !(listInfo != null && (listInfo.CurrentListType == ListType.Bulleted && this.IsListCharacter)))
                    {
                        DrawSmallCapString(scriptType, characterRange, text, charFormat, bounds, font, strFormat, br, charFormat.CharacterSpacing != 0);
                    }
                    else
                    {
                        // Sub and superscript text is drawn with a smaller font from
                        // GetSubSuperScriptFontSize, looked up by the render font name for this
                        // script.
                        Font charFont = (!isSubSuperScriptNone) ? charFormat.Document.FontSettings.GetFont(fontName,
                        GetSubSuperScriptFontSize(font), font.Style, scriptType) : font;
                        if (!charFormat.GetFontNameToRender(scriptType).Equals(charFont.Name, StringComparison.OrdinalIgnoreCase) && m_privateFontStream != null && m_privateFontStream != null && m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType)))
                            charFont = GetPrivateFont(charFormat.GetFontNameToRender(scriptType), charFont.Size, charFont.Style);
                        // Nonzero character spacing draws through DrawStringBasedOnCharSpacing,
                        // except for tab widgets and for paragraph-level widgets in an RTL
                        // paragraph, which use a single DrawString call.
                        if (charFormat.CharacterSpacing != 0 && !(ltWidget != null && (this.IsTabWidget(ltWidget) || (currParagraph != null && (currParagraph.ParagraphFormat.Bidi && ltWidget.Widget.LayoutInfo is Syncfusion.Layouting.ParagraphLayoutInfo)))))

                            DrawStringBasedOnCharSpacing(scriptType, characterRange, charFont, br, bounds, text, strFormat, charFormat);
                        else
                            Graphics.DrawString(text, charFont, br, new RectangleF(bounds.X, bounds.Y + DinFontHeight, bounds.Width, bounds.Height), strFormat);

                        // Only this path moves strBounds to the drawn rectangle with the DIN
                        // offset; the other paths leave strBounds as it was set earlier.
                        strBounds = new RectangleF(bounds.X, bounds.Y + DinFontHeight, bounds.Width, bounds.Height);
                    }
                }
            }

            // A heading bookmark is added only once per paragraph, because currParagraphIndex
            // records the last paragraph added. The paragraph must be outside a table, have a
            // heading level from 0 to 8, and not omit heading styles. For a list marker, the entry
            // reads marker, tab, then the paragraph's text, such as "1.", a tab, then "Intro".
            if ((this.ExportBookmarks & ExportBookmarkType.Headings) != 0)
            {
                if (this.currParagraph != null)
                {
                    // currParagraph is dereferenced here, so it must be set.
                    if (!this.currParagraph.IsInCell)
                    {
                        WParagraphStyle paraStyle = this.currParagraph.ParaStyle as WParagraphStyle;
                        int level = currParagraph.GetHeadingLevel(paraStyle, currParagraph);
                        if (level >= 0 && level < 9 && !currParagraph.OmitHeadingStyles() && currParagraphIndex != currParagraph.Index)
                        {
                            string str = IsListCharacter ? text + "\t" + currParagraph.GetDisplayText(this.currParagraph.Items) : currParagraph.GetDisplayText(currParagraph.Items);
                            DocumentLayouter.Bookmarks.Add(new BookmarkPosition(str, DocumentLayouter.PageNumber, bounds, level));
                            currParagraphIndex = currParagraph.Index;
                        }
                    }
                }
            }

            // Continue drawing the line
            if (hasUnderlineOrStricthrough)
            {
                // CheckPreOrNextSiblingIsTab may swap charFormat for an adjacent tab's format and
                // move strBounds, so the recorded line joins the tab's underline.
                bool isSameLine = false;
                CheckPreOrNextSiblingIsTab(ref charFormat, ref strBounds, ltWidget, ref isSameLine);
                AddLineToCollection(text, isSubSuperScriptNone, font, charFormat, strBounds, isSameLine, scriptType);
            }

            // Undone in the opposite order to setup, with the same condition as SetClip, so no
            // clip or transform carries over to the next run.
            ResetTransform();
            if (isNeedToClip || clipTopPos > 0)
            {
                ResetClip();
            }

            // Cleared only on the full path; the early returns above leave IsListCharacter as it
            // was.
            IsListCharacter = false;

        }

        /// <summary>
        /// Works only when there is an angle or a flip and the wrapping is neither Tight nor
        /// Through. rotationAngle is written only in that case and keeps its old value otherwise.
        /// </summary>
        private void Rotate(float ang, ref bool flipV, ref bool flipH, Syncfusion.DocIO.DLS.TextWrappingStyle textWrappingStyle, bool doNotRotateText, bool isNeedToScale, ref float rotationAngle)
        {
            if (ang != 0 || (ang == 0 && (flipH || flipV)))
            {
                if (textWrappingStyle != Syncfusion.DocIO.DLS.TextWrappingStyle.Tight && textWrappingStyle != Syncfusion.DocIO.DLS.TextWrappingStyle.Through)
                {
                    // Angles above 360 are reduced: 450 becomes 90, and 720 becomes 0, which with
                    // no flip skips the rest. Negative angles and exactly 360 are kept.
                    if (ang > 360)
                        ang %= 360;

                    if (ang != 0 || flipV || flipH)
                    {
                        // A set vertical flip forces the horizontal flag on; otherwise a set
                        // horizontal flag is cleared. The values SetRotateTransform gets are these
                        // adjusted flags, not the inputs.
                        if (flipV)
                            flipH = true;

                        else if (flipH)
                            flipH = false;

                        // No transform is applied for shapes flagged not to rotate their text, or
                        // when scaling is pending. rotationAngle is still returned so
                        // RotateAndScaleTransform can combine rotation with scaling.
                        if (!doNotRotateText && !isNeedToScale)
                            SetRotateTransform(m_rotateTransform, ang, flipV, flipH);

                        rotationAngle = ang;
                    }
                }
            }
        }

        /// <summary>
        /// Adjusts the run's underline bounds and format so they line up with an underlined tab
        /// next to the run. isSameLine becomes true only when the tab ends where the run starts.
        /// </summary>
        private void CheckPreOrNextSiblingIsTab(ref WCharacterFormat charFormat, ref RectangleF
            textBounds, LayoutedWidget ltWidget, ref bool isSameLine)
        {
            TabsLayoutInfo tabInfo = (charFormat.OwnerBase is WTextRange) ? (charFormat.OwnerBase as WTextRange).m_layoutInfo as TabsLayoutInfo : null;
            // For a tab with a leader, the bounds are moved left by the width of one space
            // measured in the range's font.
            if (tabInfo != null && tabInfo.CurrTabLeader != TabLeader.NoLeader)
            {
                SizeF textSize = MeasureTextRange(charFormat.OwnerBase as WTextRange, " ");
                textBounds.X = textBounds.X - textSize.Width;
            }

            if (ltWidget != null)
            {
                LayoutedWidget owner = ltWidget.Owner;
                // Looks for the first sibling under the widget's owner that is a tab, and only
                // when the run is underlined. Tabs that don't touch the run are skipped;
                // ltWidget.Owner is used without a null check.
                for (int i = 0; i < owner.ChildWidgets.Count; i++)
                {
                    LayoutedWidget childLtWidget = owner.ChildWidgets[i];
                    if (childLtWidget.Widget.LayoutInfo is WTextRange.LayoutTabInfo && charFormat.UnderlineStyle != UnderlineStyle.None)
                    {
                        // Touching means the tab starts at the run's right edge or ends at its
                        // left edge, compared at one decimal: 100.04 and 100.01 both round to
                        // 100.0.
                        if (!IsSame(childLtWidget.Bounds.X, textBounds.Right, 1))
                        {
                            if (!IsSame(childLtWidget.Bounds.Right, textBounds.X, 1))
                                continue;
                        }
                        WCharacterFormat preCharFormat = (childLtWidget.Widget as WTextRange).CharacterFormat;
                        // Font sizes must match only when strikethrough is on; otherwise size is
                        // ignored for the match.
                        bool isSameFontSize = (charFormat.Strikeout || charFormat.DoubleStrike) ?
                            charFormat.GetFontSizeToRender() == preCharFormat.GetFontSizeToRender() : true;
                        if (preCharFormat.UnderlineColor == charFormat.UnderlineColor &&
                            charFormat.Position == preCharFormat.Position &&
                            preCharFormat.UnderlineStyle == charFormat.UnderlineStyle &&
                            charFormat.SubSuperScript == Syncfusion.DocIO.DLS.SubSuperScript.None &&
                            GetTextColor(preCharFormat) == GetTextColor(charFormat) && isSameFontSize)
                        {
                            // A matching tab lends its format and Y, so the run's underline is
                            // recorded under the tab's format and joins its line.
                            charFormat = preCharFormat;
                            textBounds.Y = childLtWidget.Bounds.Y;
                            if (IsSame(childLtWidget.Bounds.Right, textBounds.X, 1))
                            {
                                isSameLine = true;
                            }
                        }
                        // The loop stops after the first touching tab, whether or not its format
                        // matched.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Splits text at ' ' characters into one rectangle per word, for word-only underlines;
        /// spaces move X forward but are never covered. Example with X=10: "ab  cd", "ab" 12 wide
        /// and space 3 wide gives [10..22] and [28..39]. Tabs and other whitespace count as word
        /// characters. Returns null when the text has no non-space character.
        /// </summary>
        private List<RectangleF> CalculateTextBounds(string text, RectangleF textBounds, Font font, StringFormat format, WCharacterFormat charFormat, FontScriptType scriptType)
        {
            WTextRange textRange = charFormat.OwnerBase as WTextRange;
            List<RectangleF> points = new List<RectangleF>();
            RectangleF bounds = new RectangleF();
            bounds = textBounds;
            string temp = null;
            int count = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] != ' ')
                {
                    temp += text[i];
                    // Leading or repeated spaces are measured one at a time, in English script,
                    // only when the next word starts. That width moves X forward, and the
                    // following word's measurement then replaces it.
                    if (count != 0)
                    {
                        //Skip the width of the preceding spaces so that they are not underlined.
                        bounds.Width = 0;
                        for (int j = 0; j < count; j++)
                        {

                            SizeF sizeValue = MeasureString(" ", font, format, FontScriptType.English);
                            bounds.Width += sizeValue.Width;
                        }
                        bounds.X += bounds.Width;
                        count = 0;
                    }
                }
                else if (text[i] == ' ')
                {
                    count += 1;
                    // The word is measured as a whole with the run's script type when it ends; the
                    // width is then cleared so the next word starts fresh.
                    if (temp != null)
                    {
                        SizeF sizeValue = MeasureString(temp, font, format, null, false, scriptType);
                        bounds.Width = sizeValue.Width;

                        points.Add(bounds);
                        bounds.X += bounds.Width;
                        bounds.Width = 0;
                        temp = null;
                    }
                }
            }
            // A final word not followed by a space is added here; trailing spaces add nothing.
            if (temp != null)
            {
                bounds.Width = MeasureString(temp, font, format, null, false, scriptType).Width;
                points.Add(bounds);
            }
            if (points.Count > 0)
                return points;
            else
                return null;
        }

        /// <summary>
        /// Records the run's underline and strikethrough rectangles in underLineValues and
        /// strikeThroughValues. The run is compared with the last key the dictionary enumeration
        /// yields, so touching runs extend one rectangle instead of adding another. A format
        /// already present as a key is never added a second time.
        /// </summary>
        private void AddLineToCollection(string text, bool isSubSuperScriptNone, Font font, WCharacterFormat charFormat, RectangleF textBounds, bool isSameLine, FontScriptType scriptType)
        {
            // Sub and superscript lines are measured with the font size divided by
            // DEF_SCRIPT_FACTOR; a fallback font is swapped in only when fallback fonts and a
            // render helper are both configured.
            Font charFont = !isSubSuperScriptNone ? charFormat.Document.FontSettings.GetFont(font.Name,
               font.Size / DEF_SCRIPT_FACTOR, font.Style, scriptType) : font;
            if (FallbackFonts != null && FallbackFonts.Count > 0 && WordDocument.RenderBaseHelper != null)
                charFont = WordDocument.RenderBaseHelper.GetFallbackFont(charFont, text, (charFormat.OwnerBase as WTextRange).ScriptType, charFormat, FallbackFonts, FontStreams);

            WCharacterFormat value = null;
            // Typographic format with MeasureTrailingSpaces is used so word widths in
            // CalculateTextBounds come without GDI+ padding.
            StringFormat stringFormat = new StringFormat(StringFormat.GenericTypographic);
            stringFormat.FormatFlags = StringFormatFlags.MeasureTrailingSpaces;
            stringFormat.Trimming = StringTrimming.None;
            RectangleF previousBounds = new RectangleF();
            List<RectangleF> points = new List<RectangleF>();
            if (charFormat.UnderlineStyle != UnderlineStyle.None)
            {
                if (underLineValues != null)
                {
                    // value ends as the last key the enumeration yields, and previousBounds is the
                    // last rectangle of that key's list.
                    foreach (KeyValuePair<WCharacterFormat, List<RectangleF>> rect in underLineValues)
                    {
                        value = rect.Key;
                    }
                }
                else
                    underLineValues = new Dictionary<WCharacterFormat, List<RectangleF>>();
                if (value != null)
                {
                    previousBounds = underLineValues[value][underLineValues[value].Count - 1];
                    // The current run is raised (superscript or positive position) while the
                    // previous run is not. Word mode folds each word into the previous rectangle
                    // when that rectangle's right edge reaches the word's X. Otherwise the line
                    // grows to the current right edge: previous X=10 and width 40 with text X=50
                    // and width 20 gives width 60. Position and script are not compared here.
                    if ((charFormat.SubSuperScript == SubSuperScript.SuperScript && value.SubSuperScript == SubSuperScript.None) || (charFormat.Position > 0 && value.Position == 0))
                    {
                        if (charFormat.UnderlineStyle == UnderlineStyle.Words)
                        {
                            List<RectangleF> rectList = CalculateTextBounds(text, textBounds, charFont, stringFormat, charFormat, scriptType);
                            if (rectList != null)
                            {
                                foreach (RectangleF rectL in rectList)
                                {
                                    if (previousBounds.Right >= rectL.X)
                                    {
                                        previousBounds.Width += rectL.Width;
                                        underLineValues[value][underLineValues[value].Count - 1] = previousBounds;
                                        previousBounds = underLineValues[value][underLineValues[value].Count - 1];
                                    }
                                    else
                                    {
                                        points.Add(rectL);
                                    }
                                }
                                if (points.Count > 0 && !underLineValues.ContainsKey(charFormat))
                                {
                                    underLineValues.Add(charFormat, points);
                                }
                            }
                        }
                        else if (IsSameLine(previousBounds.Right, textBounds.X, charFormat, value, true)
                            || IsSameLine(previousBounds.X, textBounds.Right, charFormat, value, true))
                        {
                            previousBounds.Width = (textBounds.X + textBounds.Width) - previousBounds.X;
                            underLineValues[value][underLineValues[value].Count - 1] = previousBounds;
                        }
                        else
                        {
                            if (!underLineValues.ContainsKey(charFormat))
                            {
                                points.Add(textBounds);
                                underLineValues.Add(charFormat, points);
                            }
                        }
                    }
                    else if (charFormat.SubSuperScript == SubSuperScript.None && value.SubSuperScript == SubSuperScript.SuperScript
                          || (charFormat.Position == 0 && value.Position > 0))
                    {
                        if (charFormat.UnderlineStyle == UnderlineStyle.Words)
                        {
                            List<RectangleF> rectList = CalculateTextBounds(text, textBounds, charFont, stringFormat, charFormat, scriptType);
                            if (rectList != null && !underLineValues.ContainsKey(charFormat))
                            {
                                underLineValues.Add(charFormat, rectList);
                            }
                        }
                        else if (IsSameLine(previousBounds.Right, textBounds.X, charFormat, value, true)
                            || IsSameLine(previousBounds.X, textBounds.Right, charFormat, value, true))
                        {
                            previousBounds.Width += textBounds.Width;

                            underLineValues.Remove(value);
                            points.Add(previousBounds);
                            if (!underLineValues.ContainsKey(charFormat))
                            {
                                underLineValues.Add(charFormat, points);
                            }

                        }
                        else
                        {
                            if (!underLineValues.ContainsKey(charFormat))
                            {
                                points.Add(textBounds);
                                underLineValues.Add(charFormat, points);
                            }
                        }
                    }
                    else
                    {
                        // Same level: the stricter IsSameLine also needs equal position and no sub
                        // or superscript. When the text lies before the previous rectangle, that
                        // rectangle's X moves to the text's X before the width is added.
                        if (isSameLine || IsSameLine(previousBounds.Right, textBounds.X, charFormat, value, false)
                            || IsSameLine(previousBounds.X, textBounds.Right, charFormat, value, false))
                        {
                            if (IsSameLine(previousBounds.X, textBounds.Right, charFormat, value, false))
                                previousBounds.X = textBounds.X;
                            previousBounds.Width += textBounds.Width;

                            // Word mode keeps the previous rectangle as it was and adds this run's
                            // word rectangles under its own format.
                            if (charFormat.UnderlineStyle == UnderlineStyle.Words)
                            {
                                List<RectangleF> rectList = CalculateTextBounds(text, textBounds, charFont, stringFormat, charFormat, scriptType);
                                if (rectList != null && !underLineValues.ContainsKey(charFormat))
                                {
                                    underLineValues.Add(charFormat, rectList);
                                }
                            }
                            else if (charFont.Size > value.GetFontSizeToRender())
                            {
                                previousBounds.Y = textBounds.Y;
                                underLineValues.Remove(value);
                                points.Add(previousBounds);
                                if (!underLineValues.ContainsKey(charFormat))
                                {
                                    underLineValues.Add(charFormat, points);
                                }
                            }
                            else
                            {
                                points.Add(previousBounds);
                                underLineValues[value] = points;
                            }
                        }
                        else
                        {
                            if (charFormat.UnderlineStyle == UnderlineStyle.Words)
                            {
                                List<RectangleF> rectList = CalculateTextBounds(text, textBounds, charFont, stringFormat, charFormat, scriptType);
                                if (rectList != null && !underLineValues.ContainsKey(charFormat))
                                {
                                    underLineValues.Add(charFormat, rectList);
                                }
                            }
                            else if (!underLineValues.ContainsKey(charFormat))
                            {
                                points.Add(textBounds);
                                underLineValues.Add(charFormat, points);
                            }
                        }
                    }
                }
                else
                {
                    // With no earlier underline, the run's rectangle, or its word rectangles,
                    // starts a new entry.
                    if (charFormat.UnderlineStyle == UnderlineStyle.Words)
                    {
                        List<RectangleF> rectList = CalculateTextBounds(text, textBounds, charFont, stringFormat, charFormat, scriptType);
                        if (rectList != null && !underLineValues.ContainsKey(charFormat))
                        {
                            underLineValues.Add(charFormat, rectList);
                        }
                    }
                    else if (!underLineValues.ContainsKey(charFormat))
                    {
                        points.Add(textBounds);
                        underLineValues.Add(charFormat, points);
                    }
                }
            }

            value = null;
            // Strikethrough merges only with the last key, and only when the render size, position
            // and script all match and the earlier line ends at this run's X to two decimals. A
            // successful merge returns at once.
            if (charFormat.Strikeout || charFormat.DoubleStrike)
            {
                if (strikeThroughValues != null)
                {
                    foreach (KeyValuePair<WCharacterFormat, RectangleF> rect in strikeThroughValues)
                    {
                        value = rect.Key;
                    }
                }
                else
                    strikeThroughValues = new Dictionary<WCharacterFormat, RectangleF>();

                if (value != null && charFont.Size == value.GetFontSizeToRender() && charFormat.Position == value.Position && charFormat.SubSuperScript == value.SubSuperScript)
                {
                    if (IsSame(strikeThroughValues[value].Right, textBounds.X, 2))
                    {
                        previousBounds = strikeThroughValues[value];
                        previousBounds.Width += textBounds.Width;
                        strikeThroughValues[value] = previousBounds;
                        return;
                    }
                }
                if (!strikeThroughValues.ContainsKey(charFormat))
                {
                    strikeThroughValues.Add(charFormat, textBounds);
                }
            }
        }

        /// <summary>
        /// Two edges touch when they match at one decimal; underline colour, underline style and
        /// text colour must also match. The false mode also requires equal Position and no sub or
        /// superscript on the current run.
        /// </summary>
        private bool IsSameLine(float boundsRight, float boundsX, WCharacterFormat charFormat, WCharacterFormat preCharFormat, bool isPositionRaisedOrSuperScript)
        {
            if (isPositionRaisedOrSuperScript)
            {
                if (IsSame(boundsRight, boundsX, 1) && preCharFormat.UnderlineColor == charFormat.UnderlineColor &&
                          preCharFormat.UnderlineStyle == charFormat.UnderlineStyle && GetTextColor(preCharFormat) == GetTextColor(charFormat))
                    return true;
            }
            else
            {
                if (IsSame(boundsRight, boundsX, 1) && preCharFormat.UnderlineColor == charFormat.UnderlineColor &&
                    charFormat.Position == preCharFormat.Position &&
                    preCharFormat.UnderlineStyle == charFormat.UnderlineStyle && charFormat.SubSuperScript == SubSuperScript.None && GetTextColor(preCharFormat) == GetTextColor(charFormat))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Rounds both values to the given number of decimals before comparing: at 1, 10.04 and
        /// 10.01 match, but 10.06 and 10.04 do not (10.1 against 10.0).
        /// </summary>
        private bool IsSame(float value1, float value2, int digit)
        {
            if (Math.Round(value1, digit) == Math.Round(value2, digit))
            {
                return true;
            }
            return false;
        }

        #endregion
    }
}
