/*
 * Helpers for drawing text runs and vertical text onto the PDF page. They work out clip
 * rectangles, pick fonts, space characters out to fill a measured width, reverse word order for
 * right-to-left runs, and find the translation and rotation that turns vertical text in table
 * cells, text boxes and shapes. DrawRTLText hands runs on to DrawStringBasedOnCharSpacing, which
 * passes positive spacing to DrawStringBasedOnExpandedCharSpacing. TransformGraphicsPosition
 * combines the cell, text-box-height, position and shift helpers into one transform. They share
 * the drawing context's state: currParagraph, IsListCharacter, m_privateFontStream, FallbackFonts
 * and the PDFGraphics object, whose transform TransformGraphicsPosition changes in place.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.DocIO.Rendering;
using Syncfusion.Layouting;
using Syncfusion.Office;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.DocToPdfConverter.Rendering
{
    /// <summary>
    /// Draw content to PDF graphics context.
    /// </summary>

    internal partial class PDFDrawingContext : DocumentLayouter
    {
        #region Helper Methods


        /// <summary>
        /// Gets the clip top position.
        /// </summary>
        /// <param name="bounds">The bounds.</param>
        /// <param name="isInlinePicture">if set to <c>true</c> [is inline picture].</param>
        /// <returns></returns>
        private float GetClipTopPosition(RectangleF bounds, bool isInlinePicture)
        {
            // Returns how far to push the clip rectangle down. The result stays 0 unless there is
            // a current paragraph and its line-spacing rule calls for a shift.
            float clipTop = 0.0f;
            // Defaults for a missing paragraph: zero spacing with the Multiple rule. The guard on
            // the next condition keeps these defaults from producing a shift.
            float lineSpacing = 0f;
            LineSpacingRule lineSpacingRule = LineSpacingRule.Multiple;
            if (this.currParagraph != null)
            {
                // The absolute value is taken so that a negative spacing value is handled by its
                // magnitude.
                lineSpacing = Math.Abs(this.currParagraph.ParagraphFormat.LineSpacing);
                lineSpacingRule = this.currParagraph.ParagraphFormat.LineSpacingRule;
            }
            // A shift is considered for Exactly spacing, or for Multiple spacing that is not an
            // inline picture. In the Multiple case the bounds height scaled by lineSpacing /
            // DEF_FONT_SIZE must come out below DEF_FONT_SIZE.
            if (this.currParagraph != null && (lineSpacingRule == LineSpacingRule.Exactly || ((bounds.Height * (lineSpacing / DEF_FONT_SIZE) < DEF_FONT_SIZE) && lineSpacingRule == LineSpacingRule.Multiple && !isInlinePicture)))
            {
                // A shift is needed only when the line is taller than the spacing; otherwise
                // clipTop stays 0.
                if (lineSpacing < bounds.Height)
                {
                    //shifts the text location to bottom
                    float topMargin = 0f;
                    // The paragraph's top margin from layout is subtracted as well, so space
                    // already used by the margin is not counted twice; with no layout info the
                    // margin is 0.
                    ParagraphLayoutInfo layoutInfo = ((IWidget)this.currParagraph).LayoutInfo as ParagraphLayoutInfo;
                    if (layoutInfo != null)
                        topMargin = layoutInfo.Margins.Top;
                    // For the Multiple rule the spacing is turned into an absolute height: the
                    // bounds height is scaled by the spacing's ratio to DEF_FONT_SIZE.
                    if ((bounds.Height * (lineSpacing / DEF_FONT_SIZE) < DEF_FONT_SIZE) && lineSpacingRule == LineSpacingRule.Multiple)
                        lineSpacing = bounds.Height * (lineSpacing / DEF_FONT_SIZE);
                    // Half of the leftover height becomes the offset. Example: Exactly spacing 12,
                    // height 20, top margin 2 gives 2+12 < 20, so clipTop = (20-12-2)/2 = 3. If
                    // margin plus spacing reaches the height, the offset stays 0.
                    if (topMargin + lineSpacing < bounds.Height)
                        clipTop = (bounds.Height - lineSpacing - topMargin) / 2;
                }
            }
            return clipTop;
        }

        /// <summary>
        /// Gets and Updates font.
        /// </summary>
        /// <param name="font">The font.</param>
        /// <param name="charFormat">The character format.</param>
        /// <returns></returns>
        public Font GetDefaultFont(FontScriptType scriptType, Font font, WCharacterFormat charFormat)
        {
            //Supports the default font face based upon the font language hint
            if (charFormat.HasValue(72) && !TextSplitter.IsEastAsiaScript(scriptType))
            { // Proceeds the supports the default font face based upon the font language hint
                // Only runs whose character format has value 72 set and whose script is not East
                // Asian get here. The hint-derived name is compared with the non-far-east font
                // name.
                string fontName = charFormat.GetFontNameFromHint(scriptType);
                // If the two names differ and the non-far-east name is not a theme font, a font by
                // that name is fetched with the same size, style and script. In every other case
                // the incoming font is returned unchanged.
                if (charFormat.FontNameNonFarEast != fontName && !charFormat.IsThemeFont(charFormat.FontNameNonFarEast))
                    font = charFormat.Document.FontSettings.GetFont(charFormat.FontNameNonFarEast, font.Size, font.Style, scriptType);
            }
            return font;
        }

        /// <summary>
        /// Draws StringBasedOnCharSpacing.
        /// </summary>
        /// <param name="font">The font.</param>
        /// <param name="textBrush">The text brush.</param>
        /// <param name="bounds">The bounds.</param>
        /// <param name="text">The text.</param>
        /// <param name="format">The format.</param>
        /// <param name="charFormat">The character format.</param>
        internal void DrawStringBasedOnCharSpacing(FontScriptType scriptType, CharacterRangeType characterRangeType, Font font, Brush textBrush, RectangleF bounds, string text, StringFormat format, WCharacterFormat charFormat)
        {
            // The bitwise test passes when scriptType carries no bits outside Arabic and is not
            // English. Such text is shaped into its joined glyph forms before it is measured or
            // drawn.
            if (scriptType != FontScriptType.English && (FontScriptType.Arabic & scriptType) == scriptType)
            {
                ArabicShapeRenderer arabicShapeRenderer = new ArabicShapeRenderer();
                text = arabicShapeRenderer.Shape(text.ToCharArray(), 0);
                arabicShapeRenderer.Dispose();
            }
            // Positive (expanded) spacing is drawn in one call by the expanded-spacing method,
            // which sets PDF character spacing. Zero or negative spacing falls through to the
            // per-character loop below.
            if (charFormat.CharacterSpacing > 0)
            {
                DrawStringBasedOnExpandedCharSpacing(scriptType, font, bounds, text, format, charFormat);
                return;
            }
            // A run is reversed character by character only when the format asks for right-to-left
            // direction and the range itself is RTL. This way the per-character loop, which always
            // walks left to right in X, lays the characters out in visual order.
            if ((format.FormatFlags & StringFormatFlags.DirectionRightToLeft) == StringFormatFlags.DirectionRightToLeft && characterRangeType == CharacterRangeType.RTL)
            {
                char[] chararr = text.ToCharArray();
                Array.Reverse(chararr);
                text = new string(chararr);
            }
            float charWidth = 0f;
            //Space between the chars is calculated, based on total width of the rect
            foreach (char character in text)
            {
                // Each character is measured separately, matching how the loop below places them
                // one by one.
                charWidth += this.MeasureString(character.ToString(), font, format, scriptType).Width;
            }
            // The leftover width is split evenly, one share after each character. Example: bounds
            // width 60 with four characters of 12 each gives (60-48)/4 = 3. Condensed text gives a
            // negative share, so characters overlap. Empty text makes no iterations below, so
            // nothing is drawn.
            float charSpace = (bounds.Width - charWidth) / text.Length;
            float diffWidth = 0f;
            string fontName = charFormat.GetFontNameToRender(scriptType);
            // List characters never get the vertical offset; other runs get it only for the two
            // named font faces in a paragraph that reports containing them. The offset is the
            // bounds height times DEF_DINOFFC_TEXT_FACTOR, added to Y.
            if (!this.IsListCharacter)
            {
                if (fontName == "DIN Offc" || fontName == "DIN OT")
                {
                    if (this.currParagraph != null)
                    {
                        if (this.currParagraph.IsContainDinOffcFont())
                        {
                            diffWidth = bounds.Height * DEF_DINOFFC_TEXT_FACTOR;
                        }
                    }
                }
            }
            float xPos = 0;
            foreach (char ch in text)
            {
                float strWidth = this.MeasureString(ch.ToString(), font, format, scriptType).Width;
                // This code point combined with the named font switches to the symbol font, if
                // font settings actually return it. Because font is reassigned, the switch also
                // applies to every later character of the run.
                if (ch == 0xf06f && font.Name == "Arial")
                {
                    // using 0xf06f for checkBox to make bigger size check box
                    Font arialUnicodeMSFont = charFormat.Document.FontSettings.GetFont("Wingdings", font.Size, font.Style, scriptType);
                    if (arialUnicodeMSFont.Name == "Wingdings")
                        font = arialUnicodeMSFont;
                }
                PdfFont pdfFont = null;
                // The embed style suffix, when present, is joined to the render font name to form
                // a style-specific key into the private font streams.
                string altFontName = GetEmbedFontStyle(charFormat);
                if (!string.IsNullOrEmpty(altFontName))
                    altFontName = charFormat.GetFontNameToRender(scriptType) + "_" + altFontName;

                // A private font stream registered under either the style-specific key or the
                // plain render name wins. Otherwise a PDF font is built from the GDI font,
                // embedded when EmbedFonts or EmbedCompleteFonts is set.
                if (this.m_privateFontStream != null && (this.m_privateFontStream.ContainsKey(altFontName) || this.m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType))))
                {
                    pdfFont = CreatePdfFont(altFontName, charFormat.GetFontNameToRender(scriptType), font.Size, GetFontStyle(font.Style));
                }
                else
                {
                    pdfFont = this.CreatePdfFont(font, this.EmbedFonts || this.EmbedCompleteFonts, this.EmbedCompleteFonts, text);
                }
                PdfBrush textRenderBrush = new PdfSolidBrush(this.GetTextColor(charFormat));
                PdfStringFormat stringFormat = PDFGraphics.ConvertFormat(format, charFormat.ComplexScript || this.EnableComplexScript);
                // With fallback fonts configured, the chosen PDF font may be replaced per
                // character by one that can render this glyph.
                if (this.FallbackFonts != null && this.FallbackFonts.Count > 0)
                    pdfFont = this.GetFallbackPdfFont(pdfFont, font, ch.ToString(), scriptType, stringFormat);
                // This holds while xPos is not negative. With strong condensing the running offset
                // can go below zero; then the glyph is pinned at bounds.X so it never starts left
                // of the run.
                if (bounds.X <= bounds.X + xPos)
                {
                    this.PDFGraphics.DrawString(ch.ToString(), pdfFont, textRenderBrush, new RectangleF(bounds.X + xPos, bounds.Y + diffWidth, strWidth, bounds.Height), stringFormat, true);
                    // With a positive share, a space is drawn in the gap after the glyph, in the
                    // same font and brush.
                    if (charSpace > 0)
                    {
                        this.PDFGraphics.DrawString(" ", pdfFont, textRenderBrush, new RectangleF(bounds.X + xPos + strWidth, bounds.Y + diffWidth, charSpace, bounds.Height), stringFormat, true);
                    }
                }
                else
                    this.PDFGraphics.DrawString(ch.ToString(), pdfFont, textRenderBrush, new RectangleF(bounds.X, bounds.Y + diffWidth, strWidth, bounds.Height), stringFormat, true);
                // The offset advances by the glyph width plus the shared gap, so with the example
                // above each character starts 15 units after the previous one.
                xPos += strWidth + charSpace;
            }
        }

        /// <summary>
        /// Draws StringBasedOnCharSpacing.
        /// </summary>
        /// <param name="font">The font.</param>
        /// <param name="textBrush">The text brush.</param>
        /// <param name="bounds">The bounds.</param>
        /// <param name="text">The text.</param>
        /// <param name="format">The format.</param>
        /// <param name="charFormat">The character format.</param>
        internal void DrawStringBasedOnExpandedCharSpacing(FontScriptType scriptType, Font font, RectangleF bounds, string text, StringFormat format, WCharacterFormat charFormat)
        {
            // The character widths are summed one by one, as in the per-character method, so both
            // paths compute the same gap.
            float charWidth = 0f;
            //Space between the chars is calculated, based on total width of the rect
            foreach (char character in text)
            {
                charWidth += this.MeasureString(character.ToString(), font, format, scriptType).Width;
            }
            // Example: width 80 with five characters summing to 60 gives charSpace = 4. Unlike the
            // per-character method, the gap is applied by the PDF string format, not by placing
            // each glyph.
            float charSpace = (bounds.Width - charWidth) / text.Length;
            float diffWidth = 0f;
            string fontName = charFormat.GetFontNameToRender(scriptType);
            if (!this.IsListCharacter)
            {
                if (fontName == "DIN Offc" || fontName == "DIN OT")
                {
                    if (this.currParagraph != null)
                    {
                        if (this.currParagraph.IsContainDinOffcFont())
                        {
                            diffWidth = bounds.Height * DEF_DINOFFC_TEXT_FACTOR;
                        }
                    }
                }
            }
            PdfFont pdfFont = null;
            string altFontName = GetEmbedFontStyle(charFormat);
            if (!string.IsNullOrEmpty(altFontName))
                altFontName = charFormat.GetFontNameToRender(scriptType) + "_" + altFontName;
            // Here a private font stream is looked up only with non-empty keys. The style-specific
            // key or the plain render name selects a private font; otherwise the GDI font is
            // converted with the current embedding flags.
            if (this.m_privateFontStream != null && ((!string.IsNullOrEmpty(altFontName) && this.m_privateFontStream.ContainsKey(altFontName)) || (!string.IsNullOrEmpty(charFormat.GetFontNameToRender(scriptType)) && this.m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType)))))
            {
                pdfFont = this.CreatePdfFont(altFontName, charFormat.GetFontNameToRender(scriptType), font.Size, GetFontStyle(font.Style));
            }
            else
            {
                pdfFont = this.CreatePdfFont(font, this.EmbedFonts || this.EmbedCompleteFonts, this.EmbedCompleteFonts, text);
            }
            PdfBrush textRenderBrush = new PdfSolidBrush(this.GetTextColor(charFormat));
            PdfStringFormat stringFormat = PDFGraphics.ConvertFormat(format, charFormat.ComplexScript || this.EnableComplexScript);
            // The computed gap goes into the PDF string format, so the whole run is spaced in a
            // single DrawString call.
            stringFormat.CharacterSpacing = charSpace;
            // The fallback font is chosen for the whole text, since the run is drawn as one
            // string.
            if (this.FallbackFonts != null && this.FallbackFonts.Count > 0)
                pdfFont = this.GetFallbackPdfFont(pdfFont, font, text, scriptType, stringFormat);
            this.PDFGraphics.DrawString(text, pdfFont, textRenderBrush, new RectangleF(bounds.X, bounds.Y + diffWidth, bounds.Width, bounds.Height), stringFormat, true);
        }

        /// <summary>
        /// Transform Graphics Position While Graphics is NULL
        /// </summary>
        /// <param name="ltWidget">The layouted widget.</param>
        /// <param name="isNeedToScale">indicates the to Scale the Page when there is no graphics.</param>
        /// <returns></returns>
        private void TransformGraphicsPosition(LayoutedWidget ltWidget, bool isNeedToScale, ref PointF translatePoints, ref float rotationAngle, WParagraph ownerParagraph)
        {
            // Works out the translation and angle that turn vertical text. They are always written
            // to the ref parameters, and applied to PDFGraphics right away only when isNeedToScale
            // is false. Branches are tried in order: table cell, text box, shape, child shape. For
            // any other owner the ref values are left as passed in.
            Entity ownerEntity = ownerParagraph.GetOwnerEntity();
            if (ownerParagraph.IsInCell)
            {

                WTableCell cell = ownerParagraph.GetOwnerEntity() as WTableCell;
                // The cell's layout bounds come from the nearest cell widget above this one. If
                // none is found, nothing is set or applied.
                LayoutedWidget parentLayoutedWidget = GetOwnerCellLayoutedWidget(ltWidget);
                if (parentLayoutedWidget != null)
                {
                    RectangleF cellBounds = parentLayoutedWidget.Owner.Bounds;
                    if (cell.CellFormat.TextDirection == TextDirection.VerticalTopToBottom)
                    {
                        // The X+Y and Y−X terms offset the fact that the rotation turns about the
                        // page origin. Example: a cell at X=100, Y=200, width 50 gives translation
                        // (350, 100). Under a clockwise 90° turn in y-down page space, the point
                        // (100, 200) then lands at (150, 200), the cell's top-right corner.
                        translatePoints = new PointF(cellBounds.X + cellBounds.Y + cellBounds.Width, cellBounds.Y - cellBounds.X);
                        rotationAngle = 90f;
                        if (isNeedToScale == false)
                        {
                            this.PDFGraphics.TranslateTransform(translatePoints.X, translatePoints.Y);
                            this.PDFGraphics.RotateTransform(rotationAngle);
                        }
                    }
                    else
                    {
                        // Every direction other than top-to-bottom is turned by 270°. The
                        // translation is built from the cell height, so the rotated frame is
                        // anchored at the cell's bottom edge.
                        translatePoints = new PointF(cellBounds.X - cellBounds.Y, cellBounds.X + cellBounds.Y + cellBounds.Height);
                        rotationAngle = 270f;
                        if (isNeedToScale == false)
                        {
                            this.PDFGraphics.TranslateTransform(translatePoints.X, translatePoints.Y);
                            this.PDFGraphics.RotateTransform(rotationAngle);
                        }
                    }
                }
            }
            else if (ownerEntity is WTextBox)
            {
                WTextBox txtBox = ownerEntity as WTextBox;
                // The laid-out content height and the text box's alignment give how far to shift
                // the text across the box. Middle alignment shifts by half the unused height and
                // Bottom alignment by all of it.
                float value = GetLayoutedTextBoxContentHeight(ltWidget);
                float txtBoxX, txtBoxY;
                // The position is the text layout origin of the text box. It may be replaced by
                // the header/footer body origin; see UpdateXYPosition.
                UpdateXYPosition(out txtBoxX, out txtBoxY, ownerEntity, ltWidget);
                float shiftWidth = GetWidthToShiftVerticalText(txtBox.TextBoxFormat.TextVerticalAlignment, value, txtBox.TextLayoutingBounds.Height);
                if (txtBox.TextBoxFormat.TextDirection == TextDirection.VerticalTopToBottom || txtBox.TextBoxFormat.TextDirection == TextDirection.VerticalFarEast)
                {
                    // Top-to-bottom and far-east directions turn by 90°. The alignment shift is
                    // subtracted because after this turn the box's height axis runs the opposite
                    // way to the 270° case.
                    translatePoints = new PointF(txtBoxX + txtBoxY + txtBox.TextLayoutingBounds.Height - shiftWidth, txtBoxY - txtBoxX);
                    rotationAngle = 90f;
                    if (isNeedToScale == false)
                    {
                        this.PDFGraphics.TranslateTransform(txtBoxX + txtBoxY + txtBox.TextLayoutingBounds.Height - shiftWidth, txtBoxY - txtBoxX);
                        this.PDFGraphics.RotateTransform(90);
                    }
                }
                else
                {
                    // For 270° the alignment shift is added to X instead. The box width, not its
                    // height, sets the Y anchor.
                    translatePoints = new PointF(txtBoxX - txtBoxY + shiftWidth, txtBoxX + txtBoxY + txtBox.TextLayoutingBounds.Width);
                    rotationAngle = 270f;
                    if (isNeedToScale == false)
                    {
                        this.PDFGraphics.TranslateTransform(txtBoxX - txtBoxY + shiftWidth, txtBoxX + txtBoxY + txtBox.TextLayoutingBounds.Width);
                        this.PDFGraphics.RotateTransform(270);
                    }
                }
            }
            else if (ownerEntity is Shape)
            {
                // Shapes use the same formulas as text boxes but with no alignment shift.
                Shape txtShape = ownerEntity as Shape;
                float txtBoxX, txtBoxY;
                UpdateXYPosition(out txtBoxX, out txtBoxY, ownerEntity, ltWidget);

                if (txtShape.TextFrame.TextDirection == TextDirection.VerticalTopToBottom || txtShape.TextFrame.TextDirection == TextDirection.VerticalFarEast)
                {
                    translatePoints = new PointF(txtBoxX + txtBoxY + txtShape.TextLayoutingBounds.Height, txtBoxY - txtBoxX);
                    rotationAngle = 90f;
                    if (isNeedToScale == false)
                    {
                        this.PDFGraphics.TranslateTransform(txtBoxX + txtBoxY + txtShape.TextLayoutingBounds.Height, txtBoxY - txtBoxX);
                        this.PDFGraphics.RotateTransform(90);
                    }
                }
                else
                {
                    translatePoints = new PointF(txtBoxX - txtBoxY, txtShape.TextLayoutingBounds.Width + txtBoxX + txtBoxY);
                    rotationAngle = 270f;
                    if (isNeedToScale == false)
                    {
                        this.PDFGraphics.TranslateTransform(txtBoxX - txtBoxY, txtShape.TextLayoutingBounds.Width + txtBoxX + txtBoxY);
                        this.PDFGraphics.RotateTransform(270);
                    }
                }
            }
            else if (ownerParagraph.Owner.Owner is ChildShape)
            {
                // Child shapes are matched through the paragraph's owner's owner. Their position
                // is still read from the paragraph's owner entity.
                ChildShape txtShape = ownerParagraph.Owner.Owner as ChildShape;
                float txtBoxX, txtBoxY;
                UpdateXYPosition(out txtBoxX, out txtBoxY, ownerEntity, ltWidget);

                if (txtShape.TextFrame.TextDirection == TextDirection.VerticalTopToBottom || txtShape.TextFrame.TextDirection == TextDirection.VerticalFarEast)
                {
                    translatePoints = new PointF(txtBoxX + txtBoxY + txtShape.TextLayoutingBounds.Height, txtBoxY - txtBoxX);
                    rotationAngle = 90f;
                    if (isNeedToScale == false)
                    {
                        this.PDFGraphics.TranslateTransform(txtBoxX + txtBoxY + txtShape.TextLayoutingBounds.Height, txtBoxY - txtBoxX);
                        this.PDFGraphics.RotateTransform(90);
                    }
                }
                else
                {
                    translatePoints = new PointF(txtBoxX - txtBoxY, txtShape.TextLayoutingBounds.Width + txtBoxX + txtBoxY);
                    rotationAngle = 270f;
                    if (isNeedToScale == false)
                    {
                        this.PDFGraphics.TranslateTransform(txtBoxX - txtBoxY, txtShape.TextLayoutingBounds.Width + txtBoxX + txtBoxY);
                        this.PDFGraphics.RotateTransform(270);
                    }
                }
            }

        }

        /// <summary>
        /// Updates the X and Y position which Origin as Paragraph.
        /// </summary>
        /// <param name="xPosition">X Position of TextBox to Update.</param>
        /// <param name="yPosition">Y Position of Textbox to Update.</param>
        /// <param name="entity">TextBox Entity.</param>
        /// <param name="ltWidget">Layout Information of Textbox.</param>
        void UpdateXYPosition(out float xPosition, out float yPosition, Entity entity, LayoutedWidget ltWidget)
        {
            // Both outputs start at 0, so an entity of any other type yields the origin unless the
            // header/footer rule below applies.
            xPosition = 0f;
            yPosition = 0f;
            if (entity is WTextBox)
            {
                xPosition = (entity as WTextBox).TextLayoutingBounds.X;
                yPosition = (entity as WTextBox).TextLayoutingBounds.Y;
            }
            else if (entity is Shape)
            {
                xPosition = (entity as Shape).TextLayoutingBounds.X;
                yPosition = (entity as Shape).TextLayoutingBounds.Y;
            }
            else if (entity is ChildShape)
            {
                xPosition = (entity as ChildShape).TextLayoutingBounds.X;
                yPosition = (entity as ChildShape).TextLayoutingBounds.Y;
            }
            // The replacement origin is used only for documents with more than one section. The
            // entity must be anchored vertically to a paragraph, directly or, for a child shape,
            // through its group.
            if (entity.Document.Sections.Count > 1)
            {
                if ((entity is WTextBox && (entity as WTextBox).GetVerticalOrigin() == VerticalOrigin.Paragraph) || ((entity is Shape && (entity as Shape).GetVerticalOrigin() == VerticalOrigin.Paragraph || entity is ChildShape && entity.Owner is GroupShape && (entity.Owner as GroupShape).GetVerticalOrigin() == VerticalOrigin.Paragraph)))
                {
                    // It also applies only when the entity sits in a header or footer and the
                    // document has differing page setups. Then the layout's owner text body bounds
                    // give the origin instead of the stored layout bounds.
                    if (entity.GetOwnerTextBody(entity).EntityType == EntityType.HeaderFooter && entity.Document.HasDifferentPageSetup())
                    {
                        RectangleF boundsTemp = ltWidget.GetOwnerTextBodyBounds();
                        xPosition = boundsTemp.X;
                        yPosition = boundsTemp.Y;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the owner layouted widget.
        /// </summary>
        /// <param name="ltWidget">The layouted widget.</param>
        /// <returns></returns>
        private LayoutedWidget GetOwnerCellLayoutedWidget(LayoutedWidget ltWidget)
        {
            // The search starts at the parent, so the widget passed in is never itself returned.
            LayoutedWidget cellLayoutedWidget = null;
            while (ltWidget != null)
            {
                ltWidget = ltWidget.Owner;
                // The search stops at the first ancestor that is a table cell or a split container
                // wrapping one.
                if (ltWidget != null && (ltWidget.Widget is SplitWidgetContainer && (ltWidget.Widget as SplitWidgetContainer).RealWidgetContainer is WTableCell || ltWidget.Widget is WTableCell))
                    break;
            }
            // The loop also ends when the chain runs out, so the match is checked again and null
            // is returned if no cell was found.
            if (ltWidget != null)
            {
                if (ltWidget.Widget is SplitWidgetContainer && (ltWidget.Widget as SplitWidgetContainer).RealWidgetContainer is WTableCell || ltWidget.Widget is WTableCell)
                    cellLayoutedWidget = ltWidget;
            }
            return cellLayoutedWidget;
        }

        /// <summary>
        /// Gets the height of the layouted content in a text box.
        /// </summary>
        /// <param name="tableCellLayoutedWidget">The table cell layouted widget.</param>
        /// <returns></returns>
        private float GetLayoutedTextBoxContentHeight(LayoutedWidget ltWidget)
        {
            // Unlike the cell search, this search starts with the widget itself and walks up to
            // the first text body.
            while (ltWidget != null)
            {
                if (ltWidget.Widget is WTextBody)
                    break;
                ltWidget = ltWidget.Owner;
            }
            if (ltWidget != null && ltWidget.Owner != null && ltWidget.Owner.Widget is WTextBox)
            {
                WTextBox textbox = ltWidget.Owner.Widget as WTextBox;
                // Text box content height is the body height plus top and bottom internal margins
                // minus half the line width. Example: 50 + 3.6 + 3.6 − 0.75/2 = 56.825.
                return ltWidget.Bounds.Height + textbox.TextBoxFormat.InternalMargin.Top + textbox.TextBoxFormat.InternalMargin.Bottom - textbox.TextBoxFormat.LineWidth / 2;
            }
            if (ltWidget != null && ltWidget.Owner != null && ltWidget.Owner.Widget is ChildShape)
            {
                ChildShape childShape = ltWidget.Owner.Widget as ChildShape;
                // For a child shape the shape's own height is used, not the laid-out body height.
                return childShape.Height;
            }
            // When no text body is found, or it belongs to neither a text box nor a child shape,
            // the height is 0.
            return 0f;
        }

        /// <summary>
        /// Widths to shift vertical text.
        /// </summary>
        /// <param name="verticalAlignment">The vertical alignment.</param>
        /// <returns></returns>
        private float GetWidthToShiftVerticalText(VerticalAlignment verticalAlignment, float cellLayoutedHeight, float cellHeight)
        {
            float shiftWidth = 0f;
            // Top and any other alignment leave the shift at 0. Example with cell height 100 and
            // content 60: Middle gives 20, Bottom gives 40.
            switch (verticalAlignment)
            {
                case VerticalAlignment.Middle:
                    shiftWidth = (cellHeight - cellLayoutedHeight) / 2;
                    break;
                case VerticalAlignment.Bottom:
                    shiftWidth = (cellHeight - cellLayoutedHeight);
                    break;
            }
            // Content taller than the space would give a negative shift; it is clamped to 0 so the
            // text is not pulled back past its origin.
            if (shiftWidth < 0)
                shiftWidth = 0;
            return shiftWidth;
        }
        /// <summary>
        /// Gets the clip bounds.
        /// </summary>
        /// <param name="bounds">The bounds.</param>
        /// <param name="clipWidth">Width of the clip.</param>
        /// <param name="clipTop">The clip top.</param>
        /// <returns></returns>
        internal RectangleF GetClipBounds(RectangleF bounds, float clipWidth, float clipTop)
        {
            //PDF clip bounds left begin location is slightly extended in comparison with Word. It is small difference.
            //Because of that some contents overlapped after conversion.
            float left = bounds.X;
            // The top is moved down by the line-spacing offset from GetClipTopPosition before it
            // is snapped.
            float top = bounds.Y + clipTop;
            // Left is snapped down to a multiple of 0.75 when its remainder, rounded to two
            // places, is above 0.02. Example: left = 10 has remainder 0.25, so diff = 9.75, whose
            // remainder is 0, and left becomes 9.75. Remainders of 0.02 or less leave the value
            // untouched.
            if (left % 0.75 != 0 && Math.Round(left % 0.75, 2) > 0.02)
            {
                float diff = (float)(left - Math.Round(left % 0.75, 2));
                // If the snapped value still leaves a remainder of at least 0.03 after the
                // subtraction, left is lowered by a further 0.75, so the result stays at or below
                // the original left.
                if ((diff % 0.75) < 0.03)
                    left = (float)Math.Round(left - Math.Round(left % 0.75, 2), 2);
                else
                    left = (float)Math.Round(left - Math.Round(left % 0.75, 2) - 0.75, 2);
            }
            // Top is snapped down in the same way as left.
            if (top % 0.75 != 0 && Math.Round(top % 0.75, 2) > 0.02)
            {
                float diff = (float)(top - Math.Round(top % 0.75, 2));
                if ((diff % 0.75) < 0.03)
                    top = (float)Math.Round(top - Math.Round(top % 0.75, 2), 2);
                else
                    top = (float)Math.Round(top - Math.Round(top % 0.75, 2) - 0.75, 2);
            }
            // Width and height grow by how far left and top moved, so the right and bottom edges
            // stay where they were. In the example, the width grows by 0.25.
            clipWidth = clipWidth + bounds.X - left;
            float height = bounds.Height + bounds.Y - top;
            return new RectangleF(left, top, clipWidth, height);
        }
        /// <summary>
        /// Updates the clip bounds.
        /// </summary>
        /// <param name="clipBounds">The clip bounds.</param>
        /// <param name="ownerClipBounds">The owner clip bounds.</param>
        /// <returns></returns>
        private RectangleF UpdateClipBounds(RectangleF clipBounds, RectangleF ownerClipBounds)
        {
            // The clip origin is first raised to the owner's origin on each axis.
            if (ownerClipBounds.X > clipBounds.X)
                clipBounds.X = ownerClipBounds.X;
            if (ownerClipBounds.Y > clipBounds.Y)
                clipBounds.Y = ownerClipBounds.Y;
            // The width limit is taken from the owner's Y plus Width and compared with the clip's
            // Y plus Width. The height limit is taken from the owner's X plus Height and compared
            // with the clip's X plus Height. Each extent is thus paired with the other axis's
            // origin.
            if (ownerClipBounds.Y + ownerClipBounds.Width < clipBounds.Y + clipBounds.Width)
                clipBounds.Width = ownerClipBounds.Y + ownerClipBounds.Width - clipBounds.Y;
            if (ownerClipBounds.X + ownerClipBounds.Height < clipBounds.X + clipBounds.Height)
                clipBounds.Height = ownerClipBounds.X + ownerClipBounds.Height - clipBounds.X;
            // Clips that do not overlap the owner end with negative extents; these are clamped to
            // zero rather than returned as negative.
            clipBounds.Width = clipBounds.Width < 0 ? 0 : clipBounds.Width;
            clipBounds.Height = clipBounds.Height < 0 ? 0 : clipBounds.Height;
            return clipBounds;
        }

        /// <summary>
        /// Updates the clip bounds.
        /// </summary>
        /// <param name="clipBounds">The clip bounds.</param>
        /// <param name="ownerClipBounds">The owner clip bounds.</param>
        internal RectangleF UpdateClipBoundsBasedOnOwner(RectangleF clipBounds, RectangleF ownerClipBounds)
        {
            // Intersects the clip with the owner on normal axes. Example: clip (0,0,100,50) with
            // owner (10,5,50,100) gives X=10. The width becomes 60−10 = 50. Y becomes 5 with the
            // height reduced to 45. The bottom is already inside, so the result is (10,5,50,45).
            if (ownerClipBounds.X > clipBounds.X)
                clipBounds.X = ownerClipBounds.X;
            if (ownerClipBounds.Right < clipBounds.Right)
                clipBounds.Width = ownerClipBounds.Right - clipBounds.X;
            // When Y moves down, the height shrinks by the same amount first, so the bottom edge
            // stays put before the owner's bottom is checked.
            if (ownerClipBounds.Y > clipBounds.Y)
            {
                clipBounds.Height -= ownerClipBounds.Y - clipBounds.Y;
                clipBounds.Y = ownerClipBounds.Y;
            }
            if (ownerClipBounds.Bottom < clipBounds.Bottom)
                clipBounds.Height = ownerClipBounds.Bottom - clipBounds.Y;
            // With no overlap the width or height would be negative, so it is clamped to zero.
            clipBounds.Width = clipBounds.Width < 0 ? 0 : clipBounds.Width;
            clipBounds.Height = clipBounds.Height < 0 ? 0 : clipBounds.Height;
            return clipBounds;
        }

        /// <summary>
        /// Gets Cell Height For Vertical Text.
        /// </summary>
        /// <param name="ent">Paragraph in Table Cell.</param>
        /// <returns>Actual Width for Table Cell Content.</returns>
        private float GetCellHeightForVerticalText(Entity ent)
        {
            // The result is 0 unless the entity is a paragraph item whose paragraph sits directly
            // in a table cell.
            float shiftWidth = 0f;
            if (ent is ParagraphItem)
            {
                WTableCell cell = (ent as ParagraphItem).GetOwnerParagraphValue().OwnerTextBody as WTableCell;
                float cellSpacing = 0f;
                if (cell != null)
                {
                    // Table cell spacing is counted twice, once for each side of the cell. Spacing
                    // of 0 or less is ignored.
                    if (cell.OwnerRow != null && cell.OwnerRow.OwnerTable != null && cell.OwnerRow.OwnerTable.TableFormat != null && cell.OwnerRow.OwnerTable.TableFormat.CellSpacing > 0)
                        cellSpacing = cell.OwnerRow.OwnerTable.TableFormat.CellSpacing * 2;
                    shiftWidth = cell.Width;
                    CellLayoutInfo layoutInfo = ((IWidget)cell).LayoutInfo as CellLayoutInfo;
                    if (layoutInfo != null)
                    {
                        // Each side's padding plus margin is reduced by that doubled spacing
                        // before being taken off the cell width. Example: width 100, paddings 5,
                        // margins 0, table spacing 1 gives 100 − 3 − 3 = 94.
                        float left = (float)(layoutInfo.Paddings.Left + layoutInfo.Margins.Left - cellSpacing);
                        float right = (float)(layoutInfo.Paddings.Right + layoutInfo.Margins.Right - cellSpacing);
                        shiftWidth = shiftWidth - left - right;
                    }
                    return shiftWidth;

                }
            }
            return shiftWidth;
        }

        /// <summary>
        /// Render Right to Left text.
        /// </summary>
        private void DrawRTLText(FontScriptType scriptType, CharacterRangeType characterRangeType, string text, WCharacterFormat charFormat, Font font, Brush textBrush, RectangleF bounds, StringFormat format)
        {
            // Any non-zero character spacing takes the spacing path: small caps go to the
            // small-caps drawer, everything else to the per-character spacing drawer. In both
            // cases this method returns straight away.
            if (charFormat.CharacterSpacing != 0)
            {
                if (charFormat != null && charFormat.SmallCaps)
                {
                    DrawSmallCapString(scriptType, characterRangeType, text, charFormat, bounds, font, format, textBrush, true);
                    return;
                }
                // Subscript or superscript runs get a smaller font of the same name and style; the
                // size comes from GetSubSuperScriptFontSize.
                Font ssFont = ((charFormat != null && charFormat.SubSuperScript != SubSuperScript.None)) ?
                     charFormat.Document.FontSettings.GetFont(font.Name, GetSubSuperScriptFontSize(font), font.Style, scriptType) : font;

                DrawStringBasedOnCharSpacing(scriptType, characterRangeType, ssFont, textBrush, bounds, text, format, charFormat);
                return;
            }
            // Non-bidi runs are drawn here as whole words with a PDF font. Bidi runs go word by
            // word through DrawUnicodeString.
            bool isBidi = charFormat.Bidi;
            if (!isBidi)
            {
                font = GetDefaultFont(scriptType, font, charFormat);
                float diffWidth = 0f;
                string fontName = charFormat.GetFontNameToRender(scriptType);
                if (!this.IsListCharacter)
                {
                    if (fontName == "DIN Offc" || fontName == "DIN OT")
                    {
                        if (this.currParagraph != null)
                        {
                            if (this.currParagraph.IsContainDinOffcFont())
                            {
                                diffWidth = bounds.Height * DEF_DINOFFC_TEXT_FACTOR;
                            }
                        }
                    }
                }
                Font newFont =font;
                // Text containing characters judged invalid for the named font is switched to the
                // named Unicode font, if font settings supply one.
                if (newFont.Name == "Arial" && IsInvalidCharacter(text))
                    newFont = charFormat.Document.FontSettings.GetFont("Arial Unicode MS", newFont.Size, newFont.Style, scriptType);
                if (charFormat.SmallCaps)
                {
                    DrawSmallCapString(scriptType, characterRangeType, text, charFormat, bounds, newFont, format, textBrush, false);
                    return;
                }
                Font ssFont = ((charFormat != null && charFormat.SubSuperScript != SubSuperScript.None)) ?
                    charFormat.Document.FontSettings.GetFont(newFont.Name, GetSubSuperScriptFontSize(newFont), newFont.Style, scriptType) : newFont;
                // For this bold face, non-breaking spaces are replaced with ordinary spaces before
                // drawing.
                if (ssFont.Name == "Arial Narrow" && ssFont.Style == FontStyle.Bold)
                    text = text.Replace(ControlChar.NonBreakingSpaceChar, ControlChar.SpaceChar);
                // If the render name has a private font stream but the resolved font has a
                // different name, the private font replaces it at the same size and style.
                if (!charFormat.GetFontNameToRender(scriptType).Equals(ssFont.Name, StringComparison.OrdinalIgnoreCase) && this.m_privateFontStream != null && this.m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType)))
                    ssFont = GetPrivateFont(charFormat.GetFontNameToRender(scriptType), ssFont.Size, ssFont.Style);

                PdfFont dFont = null;
                string altFontName = GetEmbedFontStyle(charFormat);
                if (!string.IsNullOrEmpty(altFontName))
                    altFontName = charFormat.GetFontNameToRender(scriptType) + "_" + altFontName;

                if (this.m_privateFontStream != null && ((!string.IsNullOrEmpty(altFontName) && this.m_privateFontStream.ContainsKey(altFontName)) || (!string.IsNullOrEmpty(charFormat.GetFontNameToRender(scriptType)) && this.m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType)))))
                {
                    dFont = CreatePdfFont(altFontName, charFormat.GetFontNameToRender(scriptType), ssFont.Size, GetFontStyle(ssFont.Style));
                }
                else
                {
                    // Without a matching private stream the GDI font is wrapped directly. Whether
                    // it is embedded completely follows EmbedCompleteFonts.
                    dFont = new PdfTrueTypeFont(ssFont, true, false, this.EmbedCompleteFonts);
                }
                PdfBrush textRenderBrush = new PdfSolidBrush(this.GetTextColor(charFormat));
                PdfStringFormat stringFormat = PDFGraphics.ConvertFormat(format, charFormat.ComplexScript || this.EnableComplexScript);
                if (this.FallbackFonts != null && this.FallbackFonts.Count > 0)
                    dFont = this.GetFallbackPdfFont(dFont, ssFont, text, scriptType, stringFormat);
                // Words are drawn from last to first while X moves right, so the run reads right
                // to left. Every word except the first gets a leading space and the space width.
                // Example: "ab cd ef" is drawn as " ef", " cd", then "ab".
                string[] words = text.Split(' ');
                if (words.Length > 0)
                {
                    // Word and space widths are measured with the font after the default-font
                    // step, and X advances by those widths.
                    SizeF spacewidth = MeasureString(" ", font, format, charFormat, false, true, scriptType);
                    float space = spacewidth.Width;
                    float strWidth = 0;
                    for (int i = words.Length - 1; i >= 0; i--)
                    {
                        string word = words[i];
                        SizeF size = MeasureString(words[i], font, format, charFormat, false, true, scriptType);
                        strWidth = size.Width;
                        if (i != 0)
                        {
                            word = ' ' + word;
                            strWidth += space;
                        }
                        // Each word is drawn into a rectangle as wide as the whole run, starting
                        // at the current X.
                        this.PDFGraphics.DrawString(word, dFont, textRenderBrush, new RectangleF(bounds.X, bounds.Y + diffWidth, bounds.Width, bounds.Height), stringFormat, true);
                        bounds.X = bounds.X + strWidth;
                    }
                }
                else
                    this.PDFGraphics.DrawString(text, dFont, textRenderBrush, new RectangleF(bounds.X, bounds.Y + diffWidth, bounds.Width, bounds.Height), stringFormat, true);
            }
            else
            {
                // Bidi runs use the same reversed word order. Each word goes to DrawUnicodeString
                // in a rectangle exactly as wide as its measured width.
                string[] words = text.Split(' ');
                if (words.Length > 0)
                {
                    SizeF spacewidth =  MeasureString(" ", font, format, charFormat, false, true, scriptType);
                    float space = spacewidth.Width;
                    float strWidth = 0;
                    for (int i = words.Length - 1; i >= 0; i--)
                    {
                        string word = words[i];
                        // The width includes the leading space for every word but the first, so
                        // the next word starts right after it.
                        strWidth = MeasureString(word, font, format, charFormat, false, true, scriptType).Width;
                        if (i != 0)
                        {
                            word = ' ' + word;
                            strWidth += space;
                        }
                        this.DrawUnicodeString(scriptType, characterRangeType, word, charFormat, font, textBrush, new RectangleF(bounds.X, bounds.Y, strWidth, bounds.Height), format);
                        bounds.X = bounds.X + strWidth;
                    }
                }
                else
                    this.DrawUnicodeString(scriptType, characterRangeType, text, charFormat, font, textBrush, bounds, format);
            }
        }
        #endregion

    }
}
