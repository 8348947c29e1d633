/*
 * Records where bookmark targets land and links reference fields to bookmarks, builds tab leader
 * text, and draws symbol characters into the PDF. Bookmark targets are stored in
 * BookmarkHyperlinksList as name-keyed BookmarkHyperlink entries holding bounds and the current
 * page number. Reference field widgets are linked to CurrentBookmarkName until that field's end
 * mark is reached, which clears the shared state. UpdateTabLeader picks a text-direction
 * StringFormat and then a Fill method that repeats one character until its measured width fills
 * the widget. DrawSymbol applies transforms and clipping, resolves a PDF font, draws the
 * character, queues any underline or strike line, then resets the transform and clip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.DocIO.DLS;
using Syncfusion.Layouting;
using System.Drawing;
using System.Windows;
using Syncfusion.Pdf;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;

namespace Syncfusion.DocToPdfConverter.Rendering
{
    /// <summary>
    /// Pdf Drawing Context implementation
    /// </summary> 
    internal partial class PDFDrawingContext : DocumentLayouter
    {
        /// <summary>
        /// method to update the target position for Bookmark navigation
        /// </summary>
        internal void UpdateBookmarkTargetPosition(Entity ent, LayoutedWidget ltWidget)
        {
            bool isExists = false;
            // Only an entity directly preceded by a BookmarkStart is treated as that bookmark's
            // target; otherwise nothing is recorded.
            if (ent.PreviousSibling is BookmarkStart)
            {
                BookmarkStart linkTarget = ent.PreviousSibling as BookmarkStart;
                //Keeps track of the link(s) as a Name-Value pair
                if (BookmarkHyperlinksList.Count != 0)
                {
                    // The scan does not stop at the first match, so every entry with this bookmark
                    // name across all dictionaries gets the same bounds and page.
                    for (int index = 0; index < BookmarkHyperlinksList.Count; index++)
                    {
                        foreach (KeyValuePair<string, BookmarkHyperlink> hyperlink in BookmarkHyperlinksList[index])
                        {
                            if (hyperlink.Key == linkTarget.Name)
                            {
                                isExists = true;
                                hyperlink.Value.TargetBounds = ltWidget.Bounds;
                                // The page comes from the layouter's current page, so this must
                                // run while the page that holds the target is being laid out.
                                hyperlink.Value.TargetPageNumber = DocumentLayouter.PageNumber;
                                if (ent is ParagraphItem)
                                {
                                    UpdateTOCLevel((ent as ParagraphItem).OwnerParagraph, hyperlink.Value);
                                }
                            }
                        }
                    }
                }
                // With no existing entry, a new single-entry dictionary is appended, carrying the
                // hyperlink currently being processed in currHyperlink.
                if (!isExists)
                {
                    Dictionary<string, BookmarkHyperlink> bookmarkHyperlink = new Dictionary<string, BookmarkHyperlink>();
                    BookmarkHyperlink bookmarkHyp = new BookmarkHyperlink();
                    bookmarkHyp.HyperlinkValue = linkTarget.Name;
                    bookmarkHyp.TargetBounds = ltWidget.Bounds;
                    bookmarkHyp.TargetPageNumber = DocumentLayouter.PageNumber;
                    bookmarkHyp.Hyperlink = currHyperlink;
                    bookmarkHyperlink.Add(bookmarkHyp.HyperlinkValue, bookmarkHyp);
                    BookmarkHyperlinksList.Add(bookmarkHyperlink);
                }
            }
        }
        /// <summary>
        /// controls and split the reference fields drawing process
        /// </summary>
        internal void CreateBookmarkRerefeceLink(Entity ent, LayoutedWidget ltWidget)
        {
            // Links are made only while a reference field to a bookmark is active, that is,
            // between setting CurrentBookmarkName and reaching the field's end.
            if (CurrentBookmarkName != null && this.CurrentBookmarkName != null)
            {
                // Zero-width field widgets are skipped so no empty link area is created; every
                // other widget of the field gets its own link to the bookmark.
                if (!(ent is WField) || ltWidget.Bounds.Width > 0)
                {
                    this.CreateAndAddLinkToBookmark(ltWidget.Bounds, this.CurrentBookmarkName, false);
                }
                // Once the widget just before the current reference field's FieldEnd is drawn, the
                // bookmark name and field are cleared, so content after the field is no longer
                // linked.
                if (ent.NextSibling is WFieldMark && ((ent.NextSibling as WFieldMark).Type == FieldMarkType.FieldEnd) && (ent.NextSibling as WFieldMark) == this.CurrentRefField.FieldEnd)
                {
                    this.CurrentBookmarkName = null;
                    this.CurrentRefField = null;
                }
            }
        }

        /// <summary>
        /// Determines tab comes after the textrange, so that dots/lines can be drawn
        /// </summary>
        private bool IsTextRangeFollowWithTab(LayoutedWidget ltWidget)
        {
            // IndexOf returns -1 when the widget is not among its owner's children, and the method
            // then returns false.
            int index = ltWidget.Owner.ChildWidgets.IndexOf(ltWidget);
            if (index >= 0)
            {
                // The scan starts at the widget itself and runs to the end of the line, so any tab
                // after it, not only the next widget, counts.
                for (int x = index; x < ltWidget.Owner.ChildWidgets.Count; x++)
                {
                    if (ltWidget.Owner.ChildWidgets[x].Widget.LayoutInfo is TabsLayoutInfo)
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Update the tab leader for the textrange widget.
        /// </summary>
        private void UpdateTabLeader(WTextRange txtRange, LayoutedWidget ltWidget, ref string text)
        {
            TabsLayoutInfo info = txtRange.m_layoutInfo as TabsLayoutInfo;
            // The text is reset first, so an unsupported leader with no underline or strikeout
            // leaves it empty.
            text = string.Empty;

            // A copy of the shared StringFormt is taken so the direction flag set here does not
            // change the shared format.
            System.Drawing.StringFormat format = new StringFormat(StringFormt);
            //setting DirectionRighttoLeft property for right to left text measurement
            if (txtRange.CharacterFormat.Bidi)
                format.FormatFlags |= System.Drawing.StringFormatFlags.DirectionRightToLeft;
            else
                format.FormatFlags &= ~System.Drawing.StringFormatFlags.DirectionRightToLeft;

            // For TOC ranges whose paragraph has a style, the direction follows the paragraph
            // style's Bidi setting instead of the range's own setting.
            if (IsTOC(txtRange) && txtRange.GetOwnerParagraphValue().ParaStyle != null)
            {
                //setting StringFormat property for Rendering TOC with RightTab.
                format = StringFormt;
                // This branch uses the StringFormt instance itself, not a copy, so the flag change
                // below is applied to that shared object.
                if (txtRange.GetOwnerParagraphValue().ParaStyle.CharacterFormat.Bidi)
                    format.FormatFlags |= System.Drawing.StringFormatFlags.DirectionRightToLeft;
                else
                    format.FormatFlags &= ~System.Drawing.StringFormatFlags.DirectionRightToLeft;
            }
            // Underlined or struck-out tabs first get space text so the line has something to
            // span; a Single, Dotted or Hyphenated leader below then replaces it.
            if (txtRange.CharacterFormat != null && ((txtRange.CharacterFormat.GetFontToRender(txtRange.ScriptType).Underline || txtRange.CharacterFormat.GetFontToRender(txtRange.ScriptType).Strikeout)))
                this.FillSpace(txtRange.m_layoutInfo.Font.GetFont(txtRange.Document, txtRange.ScriptType), ltWidget, format, ref text);

            if (info != null)
            {
                // None and other leader types return here, leaving either the spaces from
                // FillSpace or an empty string.
                switch (info.CurrTabLeader)
                {
                    case Syncfusion.Layouting.TabLeader.Single:
                        this.FillSingle(txtRange.m_layoutInfo.Font.GetFont(txtRange.Document, txtRange.ScriptType), ltWidget, txtRange.CharacterFormat, format, ref text);
                        break;
                    case Syncfusion.Layouting.TabLeader.Dotted:
                        this.FillDots(txtRange.m_layoutInfo.Font.GetFont(txtRange.Document, txtRange.ScriptType), ltWidget, txtRange.CharacterFormat, format, ref text);
                        break;
                    case Syncfusion.Layouting.TabLeader.Hyphenated:
                        this.FillHyphens(txtRange.m_layoutInfo.Font.GetFont(txtRange.Document, txtRange.ScriptType), ltWidget, txtRange.CharacterFormat, format, ref text);
                        break;
                    default:
                        return;
                }
            }
        }
        /// <summary>
        /// Method will fill all the dots.
        /// </summary>
        private void FillDots(Font font, LayoutedWidget ltWidget, WCharacterFormat charFormat, StringFormat format, ref string text)
        {
            text = string.Empty;
            // The dot and space widths are measured with the same font and format used for
            // drawing, so the count matches the rendered width.
            SizeF dotSize1 = MeasureString(".", font, format, charFormat, true, false, Syncfusion.Office.FontScriptType.English);
            float dotSizeWidth = dotSize1.Width;
            float startPos = dotSizeWidth;
            SizeF spaceSize = MeasureString(" ", font, format, charFormat, true, false, Syncfusion.Office.FontScriptType.English);
            // One space width is held back at the end. Example: dot width 3, space width 4 and
            // widget width 20 give a limit of 16; startPos steps 3, 6, 9, 12, 15, adding a dot
            // each time, then 18 ends the loop, giving five dots.
            float limit = ltWidget.Bounds.Width - spaceSize.Width;
            while (startPos <= limit)
            {
                text += ".";
                startPos += dotSizeWidth;
            }
        }

        /// <summary>
        /// Method will fill all the Single.
        /// </summary>
        private void FillSingle(Font font, LayoutedWidget ltWidget, WCharacterFormat charFormat, StringFormat format, ref string text)
        {
            text = string.Empty;
            // Works like FillDots with underscores. The widget width minus one space width sets
            // the limit, and the count is about limit divided by the underscore width.
            SizeF dotSize1 = MeasureString("_", font, format, charFormat, true, false, Syncfusion.Office.FontScriptType.English);
            float dotSizeWidth = dotSize1.Width;
            // A zero or negative measured width is replaced by 0.1, so the loop always advances.
            dotSizeWidth = dotSizeWidth <= 0 ? DEF_DINOFFC_LISTTEXT_FACTOR : dotSizeWidth;
            float startPos = dotSizeWidth;
            SizeF spaceSize = MeasureString(" ", font, format, charFormat, true, false, Syncfusion.Office.FontScriptType.English);
            // When the widget is narrower than one underscore plus one space, the loop never runs
            // and the text stays empty.
            float limit = ltWidget.Bounds.Width - spaceSize.Width;
            while (startPos <= limit)
            {
                text += "_";
                startPos += dotSizeWidth;
            }
        }
        /// <summary>
        /// Method will fill Hyphens as tab leader.
        /// </summary>
        private void FillHyphens(Font font, LayoutedWidget ltWidget, WCharacterFormat charFormat, StringFormat format, ref string text)
        {
            text = string.Empty;
            // Works like FillDots with hyphens; nothing guards a zero or negative width, unlike
            // FillSingle.
            SizeF dotSize1 = MeasureString("-", font, format, charFormat, true, false, Syncfusion.Office.FontScriptType.English);
            float dotSizeWidth = dotSize1.Width;
            float startPos = dotSizeWidth;
            SizeF spaceSize = MeasureString(" ", font, format, charFormat, true, false, Syncfusion.Office.FontScriptType.English);
            // Example: hyphen width 5, space width 4 and widget width 30 give a limit of 26;
            // startPos 5, 10, 15, 20 and 25 each add a hyphen, so five hyphens.
            float limit = ltWidget.Bounds.Width - spaceSize.Width;
            while (startPos <= limit)
            {
                text += "-";
                startPos += dotSizeWidth;
            }
        }
        /// <summary>
        /// Method will fill spaces for an underlined or struck-out tab.
        /// </summary>
        private void FillSpace(Font font, LayoutedWidget ltWidget, StringFormat format, ref string text)
        {
            text = string.Empty;
            // Spaces are added until the measured text is wider than the widget, so the result
            // runs one space past the bounds. Example: width 20 and space width 6 measure 0, 6,
            // 12, 18, then 24 stops at four spaces.
            while (this.MeasureString(text, font, format, Syncfusion.Office.FontScriptType.English).Width <= ltWidget.Bounds.Width)
            {
                text += " ";
            }
        }


        /// <summary>
        /// method to draw symbol for pdf conversion
        /// </summary>
        internal void DrawSymbol(WSymbol symbol, LayoutedWidget ltWidget)
        {
            // The character code is a Unicode code point, so characters outside the basic plane
            // become a surrogate pair; invalid code points make ConvertFromUtf32 throw.
            string text = char.ConvertFromUtf32(symbol.CharacterCode);
            WCharacterFormat charFormat = symbol.CharacterFormat;
            System.Drawing.RectangleF bounds = ltWidget.Bounds;

            float width = ltWidget.Bounds.Width;

            System.Drawing.RectangleF clipRect =
                       new System.Drawing.RectangleF(ltWidget.Bounds.X, ltWidget.Bounds.Y,
                                                width, ltWidget.Bounds.Height
                                                );

            float scaling = charFormat.Scaling;

            bool needScaling = scaling != 100 && (scaling >= 1 || scaling <= 600);
            PointF rotationPoint = new System.Drawing.PointF();
            float rotationAngle = 0;
            // For vertical text the graphics are rotated before the clipping checks, which is why
            // each early return below calls ResetTransform.
            if (symbol != null && symbol.m_layoutInfo != null && symbol.m_layoutInfo.IsVerticalText)
                TransformGraphicsPosition(ltWidget, needScaling, ref rotationPoint, ref rotationAngle, symbol.OwnerParagraph);

            // Nothing is drawn for a zero-width widget or one that
            // IsWidgetNeedToClipBasedOnXPosition reports as needing a clip, after it may narrow
            // width.
            if (width == 0f || IsWidgetNeedToClipBasedOnXPosition(ltWidget, ref width, bounds))
            {
                ResetTransform();
                return;
            }
            bool IsClip = IsNeedToClip(clipRect);
            if (IsClip)
            {

                // When clipping is needed, the innermost clip region from the stack replaces the
                // widget rectangle, and an empty region means the symbol is not drawn.
                clipRect = ClipBoundsContainer.Peek();
                if (clipRect.Width == 0f)
                {
                    ResetTransform();
                    return;
                }
            }

            // Scaling is applied only to widgets with positive width, and it adjusts both bounds
            // and the clip rectangle so they stay aligned.
            if (ltWidget.Bounds.Width > 0)
            {
                if (needScaling)
                    RotateAndScaleTransform(ref bounds, ref clipRect, scaling, new PointF(), 0, false, false, false);
            }
            if (IsClip)
                PDFGraphics.SetClip(clipRect, System.Drawing.Drawing2D.CombineMode.Replace);
            System.Drawing.StringFormat format = new StringFormat(StringFormt);
            //setting DirectionRighttoLeft property for right to left text measurement and drawing.
            if (charFormat.Bidi)
                format.FormatFlags |= System.Drawing.StringFormatFlags.DirectionRightToLeft;
            else
                format.FormatFlags &= ~System.Drawing.StringFormatFlags.DirectionRightToLeft;

            //Getting Font from width. In MultiScriptFormat, it needs to convert to script font.
            if (symbol.m_layoutInfo != null)
            {
                // The symbol is always resolved with the English script font, whatever the
                // surrounding script type.
                Font gdiFont = symbol.m_layoutInfo.Font.GetFont(symbol.Document, Office.FontScriptType.English);

                // Subscript and superscript use the same font name and style at the reduced size
                // from GetSubSuperScriptFontSize; other text keeps the layout font.
                Font actualGdiFont =
                        charFormat != null && charFormat.SubSuperScript != SubSuperScript.None
                        ? charFormat.Document.FontSettings.GetFont(gdiFont.Name, GetSubSuperScriptFontSize(gdiFont), gdiFont.Style, Office.FontScriptType.English)
                        : gdiFont;

                // A private font stream registered under the symbol's font name replaces the
                // system font, at the size and style already chosen.
                if (m_privateFontStream != null && m_privateFontStream.ContainsKey(symbol.FontName))
                {
                    actualGdiFont = this.GetPrivateFont(actualGdiFont.Name, actualGdiFont.Size, actualGdiFont.Style);
                }
                float topSpacing = 0;
                string fontName = charFormat.GetFontNameToRender(Office.FontScriptType.English);
                // DIN Offc and DIN OT text, outside list characters, in a paragraph that uses
                // those fonts is moved down by a fraction of its height.
                if (!this.IsListCharacter && (fontName == "DIN Offc" || fontName == "DIN OT") && currParagraph != null && currParagraph.IsContainDinOffcFont())
                {
                    topSpacing = bounds.Height * DEF_DINOFFC_TEXT_FACTOR;
                }
                System.Drawing.RectangleF rect = new System.Drawing.RectangleF(bounds.X, bounds.Y + topSpacing, bounds.Width, bounds.Height);

                if (charFormat.CharacterSpacing != 0)
                {
                    // Nonzero character spacing takes a separate drawing path that receives
                    // bounds, not rect, so the DIN top spacing is not applied there.
                    DrawStringBasedOnCharSpacing(Syncfusion.Office.FontScriptType.English, ltWidget != null ? ltWidget.CharacterRange : 0, actualGdiFont, GetBrush(GetTextColor(symbol.CharacterFormat)), bounds, text, format, charFormat);
                }
                else
                {
                    PdfFont font = null;

                    string embedFontStyle = GetEmbedFontStyle(charFormat);

                    // Embedded private fonts are keyed as font name plus underscore plus style;
                    // the lookup below tries that key and the bare font name.
                    if (!string.IsNullOrEmpty(embedFontStyle))
                        embedFontStyle = symbol.FontName + "_" + embedFontStyle;
                    //Get PDF font from Keyped PDF font .
                    if (embedFontStyle != null && symbol.FontName != null && m_privateFontStream != null)
                        if (m_privateFontStream.ContainsKey(embedFontStyle) || m_privateFontStream.ContainsKey(symbol.FontName))
                            font = CreatePdfFont(embedFontStyle, symbol.FontName, actualGdiFont.Size, GetFontStyle(actualGdiFont.Style));
                        else
                            font = CreatePdfFont(actualGdiFont, EmbedFonts || EmbedCompleteFonts, EmbedCompleteFonts, text);
                    else
                        font = CreatePdfFont(actualGdiFont, EmbedFonts || EmbedCompleteFonts, EmbedCompleteFonts, text);

                    PdfStringFormat pdfFormat = PDFGraphics.ConvertFormat(format, symbol.CharacterFormat.ComplexScript || EnableComplexScript);
                    PdfBrush brush = new PdfSolidBrush(GetTextColor(symbol.CharacterFormat));

                    // With fallback fonts configured, the PDF font may be swapped for one that
                    // contains the glyph for this text.
                    if (this.FallbackFonts != null && this.FallbackFonts.Count > 0)
                        font = GetFallbackPdfFont(font, actualGdiFont, text, Syncfusion.Office.FontScriptType.English, pdfFormat);

                    this.PDFGraphics.DrawString(text, font, brush, rect, pdfFormat, true);
                }
                // Underline and strike lines are not drawn here; they are added to a collection,
                // with rect and format possibly adjusted when a neighbouring sibling is a tab.
                if (charFormat.UnderlineStyle != UnderlineStyle.None || charFormat.Strikeout || charFormat.DoubleStrike)
                {
                    bool isFollowByTab = false;
                    CheckPreOrNextSiblingIsTab(ref charFormat, ref rect, ltWidget, ref isFollowByTab);

                    AddLineToCollection(text, charFormat.SubSuperScript != SubSuperScript.None, gdiFont, charFormat,
                     rect, isFollowByTab, Syncfusion.Office.FontScriptType.English);
                }
                // The transform and clip set earlier for this symbol are undone so they do not
                // affect the next widget drawn.
                ResetTransform();
                if (IsClip)
                    PDFGraphics.ResetClip();
            }
        }
    }
}
