/*
 * Draws the runs of a laid-out paragraph line: text ranges, separator characters and symbols, and
 * records where bookmark targets and cross-reference links land on the page. DrawTextRange is the
 * main path. For a tab range it builds a leader string through UpdateTabLeader and the Fill
 * helpers, then trims or measures the text and picks plain or justified drawing from the line's
 * alignment. Hyperlink areas are added only while the shared currHyperlink field stays valid for
 * the widget. The bookmark methods read and update the shared BookmarkHyperlinksList,
 * CurrentBookmarkName and CurrentRefField as widgets are visited in order. DrawSymbol applies any
 * vertical-text rotation, scaling and clipping around its drawing and resets the transform and
 * clip before it returns.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Syncfusion.Layouting;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.DocIO.DLS;
using Syncfusion.Office;
using System.Collections.Generic;

namespace Syncfusion.DocIO.Rendering
{
    /// <summary>
    /// Drawing context class.
    /// </summary>
    internal partial class DrawingContext : DocumentLayouter
    {
        #region Methods

        #region Public Methods

        /// <summary>
        /// Builds the leader string for an absolute tab in the English script font and always
        /// starts from an empty text. Without TabsLayoutInfo, only the space fill for underline or
        /// strikeout can set it.
        /// </summary>
        private void UpdateAbsoluteTabLeader(WAbsoluteTab absoluteTab, LayoutedWidget ltWidget, ref string text)
        {

            TabsLayoutInfo tab = absoluteTab.m_layoutInfo as TabsLayoutInfo;
            text = string.Empty;

            // The StringFormat copy constructor lets the right-to-left flag be toggled here
            // without touching the StringFormt field.
            StringFormat tabformat = new StringFormat(StringFormt);
            WCharacterFormat charFormat = absoluteTab.CharacterFormat;
            if (charFormat.Bidi)
                tabformat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            else
                tabformat.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
            WTextRange textRange = new WTextRange(absoluteTab.Document);
            textRange.ApplyCharacterFormat(charFormat);
            // Underlined or struck-out tabs are filled with spaces first, so the decoration has
            // characters running across the tab's width.
            if (charFormat.GetFontToRender(FontScriptType.English).Underline || charFormat.GetFontToRender(FontScriptType.English).Strikeout)
            {
                FillSpace(absoluteTab.m_layoutInfo.Font.GetFont(absoluteTab.Document, FontScriptType.English), ltWidget, tabformat, ref text);
            }



            // Each Fill method clears text before filling, so a leader replaces the space run.
            // NoLeader and any other value keep whatever FillSpace produced.
            if (tab != null)
                switch (tab.CurrTabLeader)
                {
                    case TabLeader.Dotted:
                        FillDots(absoluteTab.m_layoutInfo.Font.GetFont(absoluteTab.Document, FontScriptType.English), ltWidget, charFormat, tabformat, ref text);
                        break;
                    case TabLeader.Single:
                        FillSingle(absoluteTab.m_layoutInfo.Font.GetFont(absoluteTab.Document, FontScriptType.English), ltWidget, charFormat, tabformat, ref text);
                        break;
                    case TabLeader.Hyphenated:
                        FillHyphens(absoluteTab.m_layoutInfo.Font.GetFont(absoluteTab.Document, FontScriptType.English), ltWidget, charFormat, tabformat, ref text);
                        break;
                }
        }


        /// <summary>
        /// Draws a half-point line across the full widget width at its vertical middle. A TextColor
        /// of Color.Empty falls back to black.
        /// </summary>
        internal void DrawSeparator(WTextRange txtRange, LayoutedWidget ltWidget)
        {
            Color color = txtRange.CharacterFormat.TextColor != Color.Empty ? txtRange.CharacterFormat.TextColor : Color.Black;
            Pen pen = CreatePen(color, 0.5f);
            Graphics.DrawLine(pen, new PointF(ltWidget.Bounds.X, ltWidget.Bounds.Y + ltWidget.Bounds.Height / 2), new PointF(ltWidget.Bounds.Right, ltWidget.Bounds.Y + ltWidget.Bounds.Height / 2));
        }

        internal void DrawTextRange(WTextRange txtRange, LayoutedWidget ltWidget, string text)
        {
            // A text made of the single character U+0003 or U+0004 is drawn as a separator line
            // instead of glyphs.
            if ((text == '\u0003'.ToString() || text == '\u0004'.ToString()))
            {
                DrawSeparator(txtRange, ltWidget);
                return;
            }

            this.currTextRange = txtRange;
            float x = ltWidget.Bounds.Left;
            float y = ltWidget.Bounds.Top;
            float height = ltWidget.Bounds.Height;

            //Measure string using the format. To avoid MeasureString API which always underestimates the number of
            //characters that can be fitted for RightToLeft text
            StringFormat format = new StringFormat(StringFormt);
            if (txtRange.CharacterFormat.Bidi)
                format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            else
                format.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;

            TabsLayoutInfo tabs = txtRange.m_layoutInfo as TabsLayoutInfo;
            // Tab ranges get their leader text unless the tab width was already updated from the
            // indent. The range text becomes ControlChar.Tab, which the later "\t" check relies
            // on. With a leader, drawing starts one measured space to the right, so a 3pt space
            // moves x from 72 to 75.
            if (tabs != null)
            {
                if (!tabs.IsTabWidthUpdatedBasedOnIndent)
                    UpdateTabLeader(txtRange, ltWidget, ref text);
                txtRange.Text = ControlChar.Tab;
                if (tabs.CurrTabLeader != TabLeader.NoLeader)
                {
                    SizeF tabLeaderWidth = MeasureTextRange(txtRange, " ");
                    x = x + tabLeaderWidth.Width;
                }
            }
            // Starts from the laid-out size. Only the trimming branch below keeps it; every other
            // case re-measures.
            SizeF stringSize = new SizeF(ltWidget.Widget.LayoutInfo.Size);
            // Text U+0002 inside a footnote body is replaced by the footnote's ID, but only when
            // its layout info is a FootnoteLayoutInfo.
            if (text == '\u0002'.ToString() && txtRange.GetOwnerParagraphValue().OwnerTextBody.Owner is WFootnote)
            {
                WFootnote footnote = txtRange.GetOwnerParagraphValue().OwnerTextBody.Owner as WFootnote;
                if (footnote.m_layoutInfo is FootnoteLayoutInfo)
                {
                    FootnoteLayoutInfo layoutInfo = footnote.m_layoutInfo as FootnoteLayoutInfo;
                    text = layoutInfo.FootnoteID;
                }
            }
            RectangleF bounds = new RectangleF();
            // Trailing spaces are dropped only for the last item of a non-bidi paragraph whose
            // whole text is drawn here. In that case the laid-out width is kept rather than
            // measuring the trimmed string.
            if (txtRange.Owner is WParagraph && txtRange.Text == text && txtRange.GetIndexInOwnerCollection() == txtRange.OwnerParagraph.Items.Count - 1
                /*Bidi paragraphs are getting trimmed double from right margin to char, hence avoided to trim the spaces*/
                && !(txtRange.Owner as WParagraph).ParagraphFormat.Bidi)
                text = GetTrimmedText(text);
            else
                stringSize = MeasureTextRange(txtRange, text);
            // A tab takes the full widget width so its leader spans it. Other text uses the
            // measured width plus SubWidth.
            if (txtRange.Text == "\t")
            {
                bounds = new RectangleF(x, y, ltWidget.Bounds.Width, ltWidget.Bounds.Height);
            }
            else
            {
                bounds = new RectangleF(x, y, stringSize.Width + ltWidget.SubWidth, height);
            }

            WParagraphFormat paragraphFormat = null;
            if (txtRange.Owner is WParagraph)
                paragraphFormat = (txtRange.OwnerParagraph).ParagraphFormat;
            WCharacterFormat charFormat = txtRange.CharacterFormat;

            // Non-justified lines and last lines draw plainly, except Distributed lines or an
            // empty owner paragraph. Those fall to the second branch. For example, a Distributed
            // last line skips the first branch and goes to DrawJustifiedLine unless a tab follows.
            bool isJustified = ltWidget.HorizontalAlign == HAlignment.Distributed || ltWidget.HorizontalAlign == HAlignment.Justify;
            bool isDrawn = false;
            if (!isJustified || ltWidget.IsLastLine)
            {
                if (ltWidget.HorizontalAlign != HAlignment.Distributed && !IsOwnerParagraphEmpty(text))
                {
                    DrawString(txtRange.ScriptType, text, charFormat, paragraphFormat, bounds, ltWidget.Bounds.Width, ltWidget);
                    isDrawn = true;
                }
            }
            if (!isDrawn && isJustified)
            {
                //Checking whether the text range is float with tab, then return false to no need to justify.
                if (IsTextRangeFollowWithTab(ltWidget))
                {
                    DrawString(txtRange.ScriptType, text, charFormat, paragraphFormat, bounds, ltWidget.Bounds.Width, ltWidget);
                }
                else
                    DrawJustifiedLine(txtRange, text, charFormat, paragraphFormat, bounds, ltWidget);
            }

            // The hyperlink area is added only while the widget belongs to the current hyperlink
            // field's range. Otherwise the field is cleared, so later ranges stop adding link
            // areas.
            if (currHyperlink != null)
            {
                if (IsValidFieldResult(currHyperlink.Field, ltWidget.Widget))
                {
                    AddHyperLink(currHyperlink, ltWidget.Bounds);
                }
                else currHyperlink = null;
            }
        }

        /// <summary>
        /// Get trimmed string value while switching from combined <see cref="SplitWidthContainer"/> to <see cref="StringWidget"/>
        /// </summary>
        internal string GetTrimmedText(string originalText)
        {
            string modifiedText = originalText;
            if ((originalText.Contains(ControlChar.NonBreakingSpace)))
            {
                string tempText = originalText;
                int end = tempText.Length;
                // char.IsWhiteSpace is true for the non-breaking space, so it is excluded
                // explicitly to stop the loop there.
                while (end > 0 && char.IsWhiteSpace(tempText[end - 1]) && tempText[end - 1] != ControlChar.NonBreakingSpaceChar)
                    end--;
                tempText = tempText.Substring(0, end);

                modifiedText = tempText;
            }
            else
            {
                if (originalText.Trim() != string.Empty)
                    modifiedText = originalText.TrimEnd();
            }
            return modifiedText;
        }

        /// <summary>
        /// Resolves the widget to a text range, either directly or through
        /// SplitStringWidget.RealStringWidget. It then scans the field range for that exact range
        /// or its owner paragraph by reference. Other widget types return false without scanning.
        /// </summary>
        private bool IsValidFieldResult(WField hyperLinkField, IWidget widget)
        {
            WTextRange txtRange = null;

            if (widget is WTextRange)
                txtRange = widget as WTextRange;
            else if (widget is SplitStringWidget)
                txtRange = (widget as SplitStringWidget).RealStringWidget as WTextRange;

            // The txtRange null check in the loop condition ends the scan at once when the widget
            // could not be resolved.
            for (int i = 0; i < hyperLinkField.Range.Count && txtRange != null; i++)
            {
                if (hyperLinkField.Range.InnerList[i] is WTextRange && hyperLinkField.Range.InnerList[i] == txtRange)
                {
                    return true;
                }
                else if (hyperLinkField.Range.InnerList[i] is WParagraph && hyperLinkField.Range.InnerList[i] == txtRange.OwnerParagraph)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Acts only when the entity directly follows a BookmarkStart. It refreshes the target
        /// bounds and current page number of every stored entry whose key is the bookmark name.
        /// Paragraph items also update the TOC level.
        /// </summary>
        internal void UpdateBookmarkTargetPosition(Entity ent, LayoutedWidget ltWidget)
        {
            bool exists = false;
            if (ent.PreviousSibling is BookmarkStart)
            {
                BookmarkStart bkmk = ent.PreviousSibling as BookmarkStart;
                if (BookmarkHyperlinksList.Count > 0)
                {
                    for (int i = 0; i < BookmarkHyperlinksList.Count; i++)
                    {
                        foreach (KeyValuePair<string, BookmarkHyperlink> kvpair in BookmarkHyperlinksList[i])
                        {
                            if (kvpair.Key == bkmk.Name)
                            {
                                exists = true;
                                kvpair.Value.TargetBounds = ltWidget.Bounds;
                                kvpair.Value.TargetPageNumber = DocumentLayouter.PageNumber;
                                if (ent is ParagraphItem)
                                {
                                    UpdateTOCLevel((ent as ParagraphItem).OwnerParagraph, kvpair.Value);
                                }
                            }
                        }
                    }
                }
                // If no entry matched, a new single-entry dictionary is appended, tied to the
                // current hyperlink. This path does not update the TOC level.
                if (!exists)
                {
                    Dictionary<string, BookmarkHyperlink> dictBookmarklink = new Dictionary<string, BookmarkHyperlink>();
                    BookmarkHyperlink bookmarkLink = new BookmarkHyperlink();
                    bookmarkLink.HyperlinkValue = bkmk.Name;
                    bookmarkLink.TargetBounds = ltWidget.Bounds;
                    bookmarkLink.TargetPageNumber = DocumentLayouter.PageNumber;
                    bookmarkLink.Hyperlink = currHyperlink;
                    dictBookmarklink.Add(bookmarkLink.HyperlinkValue, bookmarkLink);
                    BookmarkHyperlinksList.Add(dictBookmarklink);
                }
            }
        }

        /// <summary>
        /// While a cross-reference bookmark name is set, each visited widget adds a link rectangle.
        /// Field widgets are skipped when they have zero width.
        /// </summary>
        internal void CreateBookmarkRerefeceLink(Entity ent, LayoutedWidget ltWidget)
        {
            if (CurrentBookmarkName != null && CurrentBookmarkName != null)
            {
                if (!(ent is WField) || ltWidget.Bounds.Width > 0)
                    CreateAndAddLinkToBookmark(ltWidget.Bounds, CurrentBookmarkName, false);

                // Reaching the FieldEnd mark of the current reference field clears both the name
                // and the field. Link rectangles therefore cover only widgets up to that field
                // end.
                if (ent.NextSibling is WFieldMark && (ent.NextSibling as WFieldMark).Type == FieldMarkType.FieldEnd
                    && (ent.NextSibling as WFieldMark) == CurrentRefField.FieldEnd)
                {
                    CurrentBookmarkName = null;
                    CurrentRefField = null;
                }
            }
        }

        /// <summary>
        /// Scans the owner's child widgets from this widget's own index, inclusive, to the end. A
        /// tab widget itself therefore returns true. A widget not found among its owner's children
        /// returns false.
        /// </summary>
        private bool IsTextRangeFollowWithTab(LayoutedWidget ltWidget)
        {
            int index = ltWidget.Owner.ChildWidgets.IndexOf(ltWidget);
            if (index >= 0)
            {
                for (int i = index; i < ltWidget.Owner.ChildWidgets.Count; i++)
                {
                    if (ltWidget.Owner.ChildWidgets[i].Widget.LayoutInfo is TabsLayoutInfo)
                        return true;

                }
            }
            return false;
        }


        #endregion

        #region Non-Public Methods

        /// <summary>
        /// Same leader building as UpdateAbsoluteTabLeader, but it uses the range's own script type
        /// for fonts and measurement.
        /// </summary>
        private void UpdateTabLeader(WTextRange txtRange, LayoutedWidget ltWidget, ref string text)
        {

            TabsLayoutInfo tab = txtRange.m_layoutInfo as TabsLayoutInfo;
            text = string.Empty;

            StringFormat tabformat = new StringFormat(StringFormt);
            if ((txtRange.CharacterFormat.Bidi))
                tabformat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            else
                tabformat.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;

            // For table-of-contents paragraphs with a paragraph style, the StringFormt field is
            // used and its direction comes from the style's character format instead of the
            // range's.
            if (IsTOC(txtRange) && txtRange.GetOwnerParagraphValue().ParaStyle != null)
            {
                tabformat = StringFormt;
                if (txtRange.GetOwnerParagraphValue().ParaStyle.CharacterFormat.Bidi)
                    tabformat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                else
                    tabformat.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
            }

            // Underlined or struck-out tabs get a space fill first. A following leader replaces
            // it.
            if (txtRange.CharacterFormat != null)
            {
                if (txtRange.CharacterFormat.GetFontToRender(txtRange.ScriptType).Underline || txtRange.CharacterFormat.GetFontToRender(txtRange.ScriptType).Strikeout)
                {
                    FillSpace(txtRange.m_layoutInfo.Font.GetFont(txtRange.Document, txtRange.ScriptType), ltWidget, tabformat, ref text);
                }
            }


            // Only Dotted, Single and Hyphenated produce leader characters. Other leader values
            // leave the text as set above.
            if (tab != null)
                switch (tab.CurrTabLeader)
                {
                    case TabLeader.Dotted:
                        FillDots(txtRange.m_layoutInfo.Font.GetFont(txtRange.Document, txtRange.ScriptType), ltWidget, txtRange.CharacterFormat, tabformat, ref text);
                        break;
                    case TabLeader.Single:
                        FillSingle(txtRange.m_layoutInfo.Font.GetFont(txtRange.Document, txtRange.ScriptType), ltWidget, txtRange.CharacterFormat, tabformat, ref text);
                        break;
                    case TabLeader.Hyphenated:
                        FillHyphens(txtRange.m_layoutInfo.Font.GetFont(txtRange.Document, txtRange.ScriptType), ltWidget, txtRange.CharacterFormat, tabformat, ref text);
                        break;
                }
        }

        /// <summary>
        /// To fill the dots in a particular tab element.
        /// </summary>
        private void FillDots(Font font, LayoutedWidget ltWidget, WCharacterFormat charFormat, StringFormat format, ref string text)
        {
            // Appends dots while the running width stays within the widget width minus one space.
            // For a width of 50 with 3pt dots and spaces, the limit is 47, and widths 3 through 45
            // pass, giving 15 dots.
            text = string.Empty;
            float charWidth = MeasureString(".", font, format, charFormat, true, false, FontScriptType.English).Width;
            float width = charWidth;
            float charSpaceWidth = MeasureString(" ", font, format, charFormat, true, false, FontScriptType.English).Width;
            // Keeping one space width free leaves a gap between the leader and the text that
            // follows the tab.
            float originalWidth = ltWidget.Bounds.Width - charSpaceWidth;
            while (width <= originalWidth)
            {
                text = text + ".";
                width = width + charWidth;
            }
        }


        /// <summary>
        /// To fill the under lines in a particular tab element.
        /// </summary>
        private void FillSingle(Font font, LayoutedWidget ltWidget, WCharacterFormat charFormat, StringFormat format, ref string text)
        {
            // Works like FillDots with underscores, so the run draws as a solid line across the
            // tab.
            float factor = DEF_DINOFFC_LISTTEXT_FACTOR;
            text = string.Empty;
            float charWidth = MeasureString("_", font, format, charFormat, true, false, FontScriptType.English).Width;
            // A zero or negative measured width falls back to a fixed factor so the loop cannot
            // run forever.
            charWidth = charWidth <= 0 ? factor : charWidth;
            float width = charWidth;
            float charSpaceWidth = MeasureString(" ", font, format, charFormat, true, false, FontScriptType.English).Width;
            // The limit is the widget width minus one space, as in the other leader fills.
            float originalWidth = ltWidget.Bounds.Width - charSpaceWidth;
            while (width <= originalWidth)
            {
                text = text + "_";

                width = width + charWidth;
            }
        }

        /// <summary>
        /// To fill the dash symbols in a particular tab element.
        /// </summary>
        private void FillHyphens(Font font, LayoutedWidget ltWidget, WCharacterFormat charFormat, StringFormat format, ref string text)
        {
            // Works like FillDots with hyphens, leaving one space width free at the end.
            text = string.Empty;
            float charWidth = MeasureString("-", font, format, charFormat, true, false, FontScriptType.English).Width;
            float width = charWidth;
            float charSpaceWidth = MeasureString(" ", font, format, charFormat, true, false, FontScriptType.English).Width;
            float originalWidth = ltWidget.Bounds.Width - charSpaceWidth;

            while (width <= originalWidth)
            {
                text = text + "-";
                width = width + charWidth;
            }
        }

        /// <summary>
        /// To fill a particular tab element with space.
        /// </summary>
        private void FillSpace(Font font, LayoutedWidget ltWidget, StringFormat format, ref string text)
        {
            // Starts by measuring the empty string and adds spaces until the measured width
            // exceeds the widget width. The result is one space wider than the tab. With 3pt
            // spaces and a 10pt tab, "   " measures 9 and passes, and four spaces are returned.
            text = string.Empty;
            while (MeasureString(text, font, format, FontScriptType.English).Width <= ltWidget.Bounds.Width)
            {
                text = text + " ";
            }
        }

        /// <summary>
        /// Draws one symbol character from its code point, applying any vertical rotation, scaling
        /// and clip. The transform is reset on every early return and after drawing.
        /// </summary>
        internal void DrawSymbol(WSymbol symbol, LayoutedWidget ltWidget)
        {
            // char.ConvertFromUtf32 yields a surrogate pair for code points above U+FFFF. It
            // throws for surrogate or out-of-range values.
            string charCode = char.ConvertFromUtf32(symbol.CharacterCode);
            WCharacterFormat charFormat = symbol.CharacterFormat;

            RectangleF orginalBounds = ltWidget.Bounds;
            float x = ltWidget.Bounds.Width;
            RectangleF bounds = new RectangleF(ltWidget.Bounds.X, ltWidget.Bounds.Y, x, ltWidget.Bounds.Height);
            float scale = charFormat.Scaling;
            bool ShouldScale = scale != 100 && (scale >= 1 || scale <= 600);
            PointF contourcenter = PointF.Empty;
            float angle = 0;
            if (symbol != null && symbol.m_layoutInfo != null && symbol.m_layoutInfo.IsVerticalText)
                TransformGraphicsPosition(ltWidget, ShouldScale, ref contourcenter, ref angle, symbol.OwnerParagraph);

            // Zero-width symbols, or ones clipped away by their x position, are not drawn. The
            // transform is reset because the vertical-text rotation may already be applied.
            if (x == 0 || IsWidgetNeedToClipBasedOnXPosition(ltWidget, ref x, orginalBounds))
            {
                ResetTransform();
                return;
            }
            // When clipping is needed, the top of ClipBoundsContainer replaces the bounds. A
            // zero-width clip means nothing is visible.
            bool shouldClip = IsNeedToClip(bounds);
            if (shouldClip)
            {
                bounds = ClipBoundsContainer.Peek();
                if (bounds.Width == 0)
                {
                    ResetTransform();
                    return;
                }
            }

            // Scaling is applied only to widgets with a positive width.
            if (ltWidget.Bounds.Width > 0)
                if (ShouldScale)
                    RotateAndScaleTransform(ref orginalBounds, ref bounds, scale, PointF.Empty as PointF?, 0, false, false, false);
            if (shouldClip)
                Graphics.SetClip(bounds, CombineMode.Replace);

            StringFormat format = new StringFormat(StringFormt);
            if (charFormat.Bidi)
                format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            else
                format.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;

            if (symbol.m_layoutInfo != null)
            {
                Font font = symbol.m_layoutInfo.Font.GetFont(symbol.Document, FontScriptType.English);
                // Sub- and superscript symbols use the same font name and style at the size from
                // GetSubSuperScriptFontSize. A private font stream registered under the symbol's
                // font name then replaces the font.
                Font textFont = charFormat != null && charFormat.SubSuperScript != SubSuperScript.None ? charFormat.Document.FontSettings.GetFont(font.Name, GetSubSuperScriptFontSize(font), font.Style, FontScriptType.English) : font;
                if (m_privateFontStream != null && m_privateFontStream.ContainsKey(symbol.FontName))
                {
                    textFont = GetPrivateFont(textFont.Name, textFont.Size, textFont.Style);
                }
                float diff = 0f;
                string fontName = charFormat.GetFontNameToRender(FontScriptType.English);
                // For DIN Offc or DIN OT outside list characters, the symbol moves down by its
                // height times DEF_DINOFFC_TEXT_FACTOR, but only when the current paragraph
                // contains that font.
                if (!IsListCharacter)
                {
                    if (fontName == "DIN Offc" || fontName == "DIN OT")
                    {
                        if (currParagraph != null && currParagraph.IsContainDinOffcFont())
                            diff = (orginalBounds.Height * DEF_DINOFFC_TEXT_FACTOR);
                    }
                }

                EnsureComplexScript(charFormat);

                RectangleF symbolBounds = new RectangleF(orginalBounds.X, orginalBounds.Y + diff, orginalBounds.Width, orginalBounds.Height);
                // Non-zero character spacing goes through DrawStringBasedOnCharSpacing with
                // orginalBounds. The plain path draws into symbolBounds, which carries the DIN
                // offset.
                if (charFormat.CharacterSpacing != 0)
                    DrawStringBasedOnCharSpacing(FontScriptType.English, (ltWidget == null ? CharacterRangeType.None : (ltWidget.CharacterRange)), textFont, GetBrush(GetTextColor(symbol.CharacterFormat)), orginalBounds, charCode, format, charFormat);
                else
                    Graphics.DrawString(charCode, textFont, GetBrush(GetTextColor(symbol.CharacterFormat)), symbolBounds, format);

                // Underline and strike lines are collected from symbolBounds, adjusted when a
                // neighbouring sibling is a tab. They pass the base font together with a flag for
                // sub- or superscript.
                if (charFormat.UnderlineStyle != UnderlineStyle.None || charFormat.Strikeout || charFormat.DoubleStrike)
                {
                    bool isTabPresent = false;
                    CheckPreOrNextSiblingIsTab(ref charFormat, ref symbolBounds, ltWidget, ref isTabPresent);
                    AddLineToCollection(charCode, charFormat.SubSuperScript != SubSuperScript.None, font, charFormat, symbolBounds, isTabPresent, FontScriptType.English);
                }
                // The transform is reset before the clip set above is released.
                ResetTransform();
                if (shouldClip)
                {
                    Graphics.ResetClip();
                }
            }
        }
        #endregion
        #endregion
    }
}
