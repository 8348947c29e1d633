/*
 * Draws text ranges, editable text form fields, text watermarks and page borders onto the PDF
 * page. Draw either passes a piece of text straight to DrawTextRange or, when PreserveFormFields
 * is set, gathers the layouted pieces that follow a text form field's mark until their text
 * matches the field's text, and then draws them as one editable range. That gathering spans
 * several Draw calls and is carried in m_editableTextFormTextRange, m_editableTextFormBounds,
 * m_editableTextFormText and m_lastTextRangeIndex. DrawTextWatermark turns the watermark text into
 * a bitmap, places it with UpdateWaterMarkPosition, optionally rotates it, and draws it as a PNG
 * image. DrawPageBorder draws the four border lines, measured either from the page edge or,
 * through the point helpers, from the text area and header/footer bounds.
 */
using System;
using System.Drawing;
using Syncfusion.Layouting;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
namespace Syncfusion.DocToPdfConverter.Rendering
{
    /// <summary>
    /// Class PDFDrawingContext
    /// </summary>
    /// <seealso cref="Syncfusion.DocIO.DLS.Rendering.DocumentLayouter" />
    partial class PDFDrawingContext : Syncfusion.DocIO.DLS.Rendering.DocumentLayouter
    {
        #region Methods
        /// <summary>
        /// Draws one layouted piece of text. With form fields preserved, a piece that directly
        /// follows a text form field's non-end mark starts a capture, and later calls add to it.
        /// While a capture is open, pieces that do not complete the field's text are not drawn on
        /// their own; they only add to the gathered text and width.
        /// </summary>
        internal void Draw(IStringWidget stringWidget, LayoutedWidget ltWidget, string text)
        {
            if (PreserveFormFields == true)
            {
                // Prefers the layouted widget when it is a WTextRange, otherwise tries the string
                // widget; for a SplitStringWidget piece this can leave textRange null, which skips
                // the capture-start check.
                var textRange = (ltWidget.Widget is WTextRange) ? ltWidget.Widget as WTextRange : stringWidget as WTextRange;
                if (textRange != null && textRange.PreviousSibling is WFieldMark)
                {
                    var fieldMark = textRange.PreviousSibling as WFieldMark;
                    if (fieldMark.ParentField is WTextFormField)
                    {
                        var textFormField = fieldMark.ParentField as WTextFormField;
                        // A new capture starts only when none is open and the preceding mark is
                        // not the field end, so pieces after the end mark never open one.
                        if (m_editableTextFormTextRange == null && fieldMark.Type != FieldMarkType.FieldEnd)
                        {
                            m_editableTextFormTextRange = textRange;
                            m_editableTextFormBounds = ltWidget.Bounds;
                            // An unnamed field gets a fixed name before it is drawn as editable.
                            if (String.IsNullOrEmpty(textFormField.Name))
                            {
                                textFormField.Name = "Textformfield";
                            }
                            // Scans the owning line's children from the last one backwards to
                            // record the index of the last text piece (a WTextRange or
                            // SplitStringWidget); later calls compare against it to detect the
                            // line's final piece.
                            for (int i = ltWidget.Owner.ChildWidgets.Count - 1; i >= 0; i--)
                            {
                                if (ltWidget.Owner.ChildWidgets[i].Widget is WTextRange || ltWidget.Owner.ChildWidgets[i].Widget is SplitStringWidget)
                                {
                                    m_lastTextRangeIndex = i;
                                    break;
                                }
                            }
                        }
                    }
                }
                if (m_editableTextFormTextRange != null)
                {
                    // The first captured piece's width is already in the stored bounds, so only
                    // later pieces add their widths, and only while the last-piece index is still
                    // non-zero.
                    if (m_lastTextRangeIndex != 0 && m_editableTextFormTextRange != textRange)
                    {
                        m_editableTextFormBounds.Width = m_editableTextFormBounds.Width + ltWidget.Bounds.Width;
                    }
                    // Once the line's last text piece is reached, the index drops to 0, so pieces
                    // drawn after it no longer widen the box.
                    if (ltWidget.Widget == ltWidget.Owner.ChildWidgets[m_lastTextRangeIndex].Widget)
                    {
                        m_lastTextRangeIndex = 0;
                    }
                    if (ltWidget.Widget is SplitStringWidget)
                    {
                        m_editableTextFormText = m_editableTextFormText + (ltWidget.Widget as SplitStringWidget).SplittedText;
                    }
                    if (ltWidget.Widget is WTextRange)
                    {
                        m_editableTextFormText = m_editableTextFormText + (ltWidget.Widget as WTextRange).Text;
                    }
                    // The field's text is read through the captured range's preceding mark, which
                    // the capture-start check guaranteed to be a WFieldMark of a WTextFormField.
                    string fieldtext = "";
                    fieldtext = (((m_editableTextFormTextRange.PreviousSibling as WFieldMark).ParentField as WTextFormField)).Text;
                    fieldtext = fieldtext.Replace(" ", string.Empty);
                    // Both sides are compared with spaces removed, so splitting does not matter:
                    // field text "John Smith" and pieces "John " and "Smith" both become
                    // "JohnSmith".
                    m_editableTextFormText = m_editableTextFormText.Replace(" ", string.Empty);
                    if (m_editableTextFormText == fieldtext)
                    {
                        // On a match, the whole field is drawn once as an editable range. Width,
                        // range and text are then reset so the next form field can start its own
                        // capture.
                        DrawEditableTextRange(stringWidget as WTextRange, ltWidget);
                        m_editableTextFormBounds.Width = 0;
                        m_editableTextFormTextRange = null;
                        m_editableTextFormText = "";
                        return;
                    }
                }
                else
                {
                    // No capture is open, so the piece is drawn as ordinary text.
                    DrawTextRange(stringWidget as WTextRange, ltWidget, text);
                    DrawImpl(ltWidget);
                    return;
                }
            }
            else
            {
                DrawTextRange(stringWidget as WTextRange, ltWidget, text);
                DrawImpl(ltWidget);
            }
        }

        internal void DrawImpl(LayoutedWidget ltWidget)
        {
        }
        /// <summary>
        /// Draws a footnote's reference mark, using the text range and ID kept in its layout info;
        /// nothing is drawn when the layout info is not a FootnoteLayoutInfo.
        /// </summary>
        internal void DrawImpl(WFootnote footNote, LayoutedWidget ltWidget)
        {
            FootnoteLayoutInfo layoutInfo = ((IWidget)footNote).LayoutInfo as FootnoteLayoutInfo;
            if (layoutInfo != null)
                this.DrawTextRange(layoutInfo.TextRange, ltWidget, layoutInfo.FootnoteID);
        }

        /// <summary>
        /// Returns the owner's widget as an Entity, unwrapping a SplitWidgetContainer to its real
        /// container. Returns null when there is no owner or the owner is neither an Entity nor a
        /// split container.
        /// </summary>
        private Entity GetOwnerLayoutedWidget(LayoutedWidget ltWidget)
        {
            Entity widget = ltWidget.Owner != null ? (ltWidget.Owner.Widget is Entity
                ? ltWidget.Owner.Widget as Entity
                : ltWidget.Owner.Widget is SplitWidgetContainer ? (ltWidget.Owner.Widget as SplitWidgetContainer).RealWidgetContainer as Entity : null) : null;
            return widget;
        }

        /// <summary>
        /// Same unwrapping as the owner lookup, but for the widget itself, yielding a WParagraph or
        /// null.
        /// </summary>
        private WParagraph GetParagraphWidget(LayoutedWidget ltWidget)
        {
            return (ltWidget.Widget is WParagraph ? ltWidget.Widget as WParagraph : ltWidget.Widget is SplitWidgetContainer ? (ltWidget.Widget as SplitWidgetContainer).RealWidgetContainer as WParagraph : null);
        }

        /// <summary>
        /// Same unwrapping, yielding a WTableCell or null.
        /// </summary>
        private WTableCell GetCellWidget(LayoutedWidget ltWidget)
        {
            return (ltWidget.Widget is WTableCell ? ltWidget.Widget as WTableCell : ltWidget.Widget is SplitWidgetContainer ? (ltWidget.Widget as SplitWidgetContainer).RealWidgetContainer as WTableCell : null);
        }

        /// <summary>
        /// True for a picture, chart, shape, group shape or text box that is neither inline nor
        /// behind text, and that also is in Word2013 compatibility mode, not below text, or in
        /// front of text. A table counts only when it wraps text around it and the document is in
        /// Word2013 mode.
        /// </summary>
        private bool IsOverLappedShapeWidget(LayoutedWidget ltWidget)
        {
            bool isOverlapped = ltWidget.Widget is WPicture && (ltWidget.Widget as WPicture).TextWrappingStyle != TextWrappingStyle.Inline && (ltWidget.Widget as WPicture).TextWrappingStyle != TextWrappingStyle.Behind && (((ltWidget.Widget as WPicture).Document.Settings.CompatibilityMode == CompatibilityMode.Word2013 || !((ltWidget.Widget as WPicture).IsBelowText) || ((ltWidget.Widget as WPicture).TextWrappingStyle == TextWrappingStyle.InFrontOfText))) ||
                ltWidget.Widget is WChart && (ltWidget.Widget as WChart).WrapFormat.TextWrappingStyle != TextWrappingStyle.Inline && (ltWidget.Widget as WChart).WrapFormat.TextWrappingStyle != TextWrappingStyle.Behind && (((ltWidget.Widget as WChart).Document.Settings.CompatibilityMode == CompatibilityMode.Word2013 || !((ltWidget.Widget as WChart).IsBelowText) || ((ltWidget.Widget as WChart).WrapFormat.TextWrappingStyle == TextWrappingStyle.InFrontOfText))) ||
                ltWidget.Widget is Shape && (ltWidget.Widget as Shape).WrapFormat.TextWrappingStyle != TextWrappingStyle.Inline && (ltWidget.Widget as Shape).WrapFormat.TextWrappingStyle != TextWrappingStyle.Behind && (((ltWidget.Widget as Shape).Document.Settings.CompatibilityMode == CompatibilityMode.Word2013 || !((ltWidget.Widget as Shape).IsBelowText) || ((ltWidget.Widget as Shape).WrapFormat.TextWrappingStyle == TextWrappingStyle.InFrontOfText))) ||
                ltWidget.Widget is GroupShape && (ltWidget.Widget as GroupShape).WrapFormat.TextWrappingStyle != TextWrappingStyle.Inline && (ltWidget.Widget as GroupShape).WrapFormat.TextWrappingStyle != TextWrappingStyle.Behind && (((ltWidget.Widget as GroupShape).Document.Settings.CompatibilityMode == CompatibilityMode.Word2013 || !((ltWidget.Widget as GroupShape).IsBelowText) || ((ltWidget.Widget as GroupShape).WrapFormat.TextWrappingStyle == TextWrappingStyle.InFrontOfText))) ||
                ltWidget.Widget is WTextBox && (ltWidget.Widget as WTextBox).TextBoxFormat.TextWrappingStyle != TextWrappingStyle.Inline && (ltWidget.Widget as WTextBox).TextBoxFormat.TextWrappingStyle != TextWrappingStyle.Behind && (((ltWidget.Widget as WTextBox).Document.Settings.CompatibilityMode == CompatibilityMode.Word2013 || !((ltWidget.Widget as WTextBox).TextBoxFormat.IsBelowText) || ((ltWidget.Widget as WTextBox).TextBoxFormat.TextWrappingStyle == TextWrappingStyle.InFrontOfText))) ||
                ltWidget.Widget is WTable && (ltWidget.Widget as WTable).TableFormat.WrapTextAround && (ltWidget.Widget as WTable).Document.Settings.CompatibilityMode == CompatibilityMode.Word2013;
            return isOverlapped;
        }
        /// <summary>
        /// Computes the page rectangle of a floating picture or text watermark from its origin,
        /// offset and alignment. Any other item keeps width and height 0 and the Behind style.
        /// Inline items keep bounds' position; only the size is replaced.
        /// </summary>
        private RectangleF UpdateWaterMarkPosition(ParagraphItem pItem, WPageSetup pageSetup, RectangleF bounds)
        {
            float width = 0, height = 0;
            TextWrappingStyle wrappingStyle = TextWrappingStyle.Behind;
            if (pItem is WPicture)
            {
                WPicture tempShape = pItem as WPicture;
                width = tempShape.Width;
                height = tempShape.Height;
                wrappingStyle = tempShape.TextWrappingStyle;
            }
            else if (pItem is TextWatermark)
            {
                TextWatermark tempWater = pItem as TextWatermark;
                width = tempWater.Width;
                height = tempWater.Height;
                wrappingStyle = tempWater.TextWrappingStyle;
            }
            if (wrappingStyle != TextWrappingStyle.Inline)
            {
                float verticalPosition = 0;
                float horizontalPosition = 0;
                VerticalOrigin verticalOrigin = VerticalOrigin.Margin;
                HorizontalOrigin horizontalOrigin = HorizontalOrigin.Margin;
                ShapeVerticalAlignment shapeVerticalAlignment = ShapeVerticalAlignment.None;
                ShapeHorizontalAlignment shapeHorizontalAlignment = ShapeHorizontalAlignment.None;

                if (pItem is WPicture)
                {
                    WPicture tempShape = pItem as WPicture;
                    verticalPosition = tempShape.VerticalPosition;
                    horizontalPosition = tempShape.HorizontalPosition;
                    verticalOrigin = tempShape.VerticalOrigin;
                    horizontalOrigin = tempShape.HorizontalOrigin;
                    shapeVerticalAlignment = tempShape.VerticalAlignment;
                    shapeHorizontalAlignment = tempShape.HorizontalAlignment;
                }
                else if (pItem is TextWatermark)
                {
                    TextWatermark tempWater = pItem as TextWatermark;
                    verticalPosition = tempWater.VerticalPosition;
                    horizontalPosition = tempWater.HorizontalPosition;
                    verticalOrigin = tempWater.VerticalOrigin;
                    horizontalOrigin = tempWater.HorizontalOrigin;
                    shapeVerticalAlignment = tempWater.VerticalAlignment;
                    shapeHorizontalAlignment = tempWater.HorizontalAlignment;
                }

                // Default placement is the offset from the passed bounds; this stays in effect for
                // vertical origins without a case below, such as Paragraph.
                float top = bounds.Top + verticalPosition;
                float left = bounds.Left + horizontalPosition;

                switch (verticalOrigin)
                {
                    // TopMargin and Page origins are both treated as page-relative. For example,
                    // Center on a 792-point-high page with a 200-point-high item gives top = (792
                    // - 200) / 2 = 296.
                    case VerticalOrigin.TopMargin:
                    case VerticalOrigin.Page:
                        top = verticalPosition;

                        switch (shapeVerticalAlignment)
                        {
                            case ShapeVerticalAlignment.None:

                                break;
                            case ShapeVerticalAlignment.Top:
                                top = 0;
                                break;
                            case ShapeVerticalAlignment.Center:
                                top = (pageSetup.PageSize.Height - height) / 2;
                                break;
                            case ShapeVerticalAlignment.Bottom:
                                top = pageSetup.PageSize.Height - height;
                                break;
                        }
                        break;

                    // Margin alignment works within bounds; with None, the item stays at the
                    // offset from bounds.
                    case VerticalOrigin.Margin:
                        switch (shapeVerticalAlignment)
                        {
                            case ShapeVerticalAlignment.Top:
                                top = bounds.Y;
                                break;
                            case ShapeVerticalAlignment.Center:
                                // An item taller than the page is centred on the page instead and
                                // shifted by half the top/bottom margin difference. For example,
                                // with a page height of 792, an item height of 900 and margins of
                                // 72 and 36, top = -54 + 18 = -36.
                                if (height <= pageSetup.PageSize.Height)
                                    top = bounds.Y + (bounds.Height - height) / 2;
                                else
                                {
                                    top = (pageSetup.PageSize.Height - height) / 2;
                                    top += (pageSetup.Margins.Top - pageSetup.Margins.Bottom) / 2;
                                }
                                break;
                            case ShapeVerticalAlignment.Bottom:
                                top = bounds.Y + bounds.Height - height;
                                break;
                        }
                        break;
                }

                switch (horizontalOrigin)
                {
                    // Page-relative: the offset is absolute and None keeps it. Center with page
                    // width 612 and item width 400 gives left = 106.
                    case HorizontalOrigin.Page:
                        left = horizontalPosition;
                        switch (shapeHorizontalAlignment)
                        {
                            case ShapeHorizontalAlignment.Center:
                                left = (pageSetup.PageSize.Width - width) / 2;
                                break;
                            case ShapeHorizontalAlignment.Left:
                                left = 0;
                                break;
                            case ShapeHorizontalAlignment.Right:
                                left = pageSetup.PageSize.Width - width;
                                break;
                        }
                        break;
                    // Column and Margin origins both align within bounds.
                    case HorizontalOrigin.Column:
                    case HorizontalOrigin.Margin:
                        switch (shapeHorizontalAlignment)
                        {
                            case ShapeHorizontalAlignment.None:
                                break;
                            case ShapeHorizontalAlignment.Center:
                                left = bounds.X + (bounds.Width - width) / 2;
                                break;
                            case ShapeHorizontalAlignment.Left:
                                left = bounds.Left;
                                break;
                            case ShapeHorizontalAlignment.Right:
                                left = bounds.Left + bounds.Width - width;
                                break;
                        }
                        break;
                }

                // For Square, Tight and Through wrapping anchored to a paragraph, outside Word2013
                // compatibility mode, negative coordinates are clamped to 0 so the item starts on
                // the page.
                if ((wrappingStyle == TextWrappingStyle.Square || wrappingStyle == TextWrappingStyle.Tight || wrappingStyle == TextWrappingStyle.Through) && verticalOrigin == VerticalOrigin.Paragraph &&
                    pItem.Document.Settings.CompatibilityMode != CompatibilityMode.Word2013)
                {
                    if (left < 0)
                        left = 0;
                    if (top < 0)
                        top = 0;
                }

                bounds.X = left;
                bounds.Y = top;
            }
            // Size is always taken from the item, even when the position was left unchanged.
            bounds.Height = height;
            bounds.Width = width;
            return bounds;
        }

        /// <summary>
        /// Draws a text watermark as a raster image. The font size comes from GetFontSize when Size
        /// equals 1 or HasKey(1) is false; otherwise Size is used.
        /// </summary>
        private void DrawTextWatermark(TextWatermark textWatermark, RectangleF bounds, WPageSetup pageSetup)
        {
            Font font = textWatermark.Document.FontSettings.GetFont(textWatermark.FontName, (textWatermark.Size == 1 || !textWatermark.HasKey(1)) ? GetFontSize(textWatermark) : textWatermark.Size, FontStyle.Regular, Office.FontScriptType.English);
            // For bold Arial Narrow, non-breaking spaces in the watermark's own Text are replaced
            // with plain spaces; this changes the document object, not just the rendering.
            if (font.Name == "Arial Narrow" && font.Style == FontStyle.Bold)
                textWatermark.Text = textWatermark.Text.Replace(ControlChar.NonBreakingSpaceChar, ControlChar.SpaceChar);
            // A width or height of -1 makes the watermark compute its default size before it is
            // positioned.
            if (textWatermark.Width == -1 || textWatermark.Height == -1)
                textWatermark.SetDefaultSize();
            bounds = UpdateWaterMarkPosition(textWatermark, pageSetup, bounds);
            // Position comes from UpdateWaterMarkPosition, size from the watermark; the integer
            // rect truncates both, so 10.7 becomes 10.
            bounds = new RectangleF(bounds.X, bounds.Y, textWatermark.Width, textWatermark.Height);
            Rectangle rect = new Rectangle((int)bounds.X, (int)bounds.Y, (int)textWatermark.Width, (int)textWatermark.Height);
            Bitmap imageWater = ConvertAsImage(textWatermark, font);
            System.Drawing.Imaging.ColorMatrix colorMatrix = CreateColorMatrix();
            if (textWatermark.Semitransparent)
                colorMatrix.Matrix33 = 0.5f;
            System.Drawing.Imaging.ImageAttributes imageAttributes = CreateImageAttributes();
            imageAttributes.SetColorMatrix(colorMatrix, System.Drawing.Imaging.ColorMatrixFlag.Default,
                System.Drawing.Imaging.ColorAdjustType.Bitmap);
            // For a rotated watermark, the graphics transform is built around the bounds before
            // drawing and is reset afterwards, so later drawing is not rotated.
            if (textWatermark.Rotation != 0)
            {
                bounds = new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height);
                PDFGraphics.Transform = GetTransformMatrix(bounds, textWatermark.Rotation);
                rect = new Rectangle((int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)bounds.Height);
            }
            // The bitmap is encoded as PNG in memory and rewound to position 0 so GetPdfImage
            // reads it from the start; the stream is disposed once the PdfImage exists.
            System.IO.MemoryStream m_memoryStream = new System.IO.MemoryStream();
            imageWater.Save(m_memoryStream, System.Drawing.Imaging.ImageFormat.Png);
            m_memoryStream.Position = 0;
            PdfImage image = GetPdfImage(m_memoryStream);
            m_memoryStream.Dispose();
            PDFGraphics.DrawImage(image, rect);
            if (textWatermark.Rotation != 0)
                ResetTransform();
            imageWater.Dispose();
        }
        /// <summary>
        /// Measures the text with a Graphics on a throwaway 1x1 bitmap, then creates a bitmap of
        /// the measured size (truncated to whole pixels) and draws the text at its origin with
        /// anti-aliasing.
        /// </summary>
        private Bitmap ConvertAsImage(TextWatermark textWatermark, Font font)
        {
            Bitmap btmap = new Bitmap(1, 1);
            Graphics g = Graphics.FromImage(btmap);
            int width;
            int height;
            Color textColor = textWatermark.Color;

            SizeF sizef = g.MeasureString(textWatermark.Text, font);
            width = (int)sizef.Width;
            height = (int)g.MeasureString(textWatermark.Text, font).Height;
            btmap = new Bitmap(width, height);
            g = Graphics.FromImage(btmap);
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            // Semitransparent watermarks are drawn in a colour moved halfway toward white.
            if (textWatermark.Semitransparent)
                textColor = ChangeColorBrightness(textColor, 0.5f);
            g.DrawString(textWatermark.Text, font, new SolidBrush(textColor), 0, 0);
            g.Dispose();

            return btmap;
        }

        /// <summary>
        /// Shifts a colour's brightness while keeping its alpha. A negative factor scales each
        /// channel toward 0: -0.25 turns 200 into 150. A non-negative factor moves each channel
        /// toward 255: 0.5 turns 100 into 177.5, truncated to 177.
        /// </summary>
        private Color ChangeColorBrightness(Color color, float correctionFactor)
        {
            float red = color.R;
            float green = color.G;
            float blue = color.B;

            if (correctionFactor < 0)
            {
                correctionFactor = 1 + correctionFactor;
                red *= correctionFactor;
                green *= correctionFactor;
                blue *= correctionFactor;
            }
            else
            {
                red = (255f - red) * correctionFactor + red;
                green = (255f - green) * correctionFactor + green;
                blue = (255f - blue) * correctionFactor + blue;
            }
            return Color.FromArgb(color.A, (int)red, (int)green, (int)blue);
        }


        #endregion
        /// <summary>
        /// Draws the page's four border lines, each only when its style is not None. Offset values
        /// other than PageEdge and Text draw nothing.
        /// </summary>
        internal void DrawPageBorder(WPageSetup pageSetup, RectangleF headerBounds, RectangleF footerBounds, RectangleF pageBounds)
        {
            float leftSpace, rightSpace, topSpace, bottomSpace;
            switch (pageSetup.PageBorderOffsetFrom)
            {
                default:
                    break;
                // Measured from the page edges; the right inset also includes half the right line
                // width. For example, page width 612, space 24 and line width 4 put the right line
                // at x = 586.
                case PageBorderOffsetFrom.PageEdge:
                    leftSpace = pageSetup.Borders.Left.Space;
                    rightSpace = pageSetup.Borders.Right.Space + pageSetup.Borders.Right.LineWidth / 2;
                    topSpace = pageSetup.Borders.Top.Space;
                    bottomSpace = pageSetup.Borders.Bottom.Space;
                    if (pageSetup.Borders.Left.BorderType != BorderStyle.None)
                        DrawBorder(pageSetup.Borders.Left, new PointF(leftSpace, topSpace), new PointF(leftSpace, pageSetup.PageSize.Height - bottomSpace));
                    if (pageSetup.Borders.Right.BorderType != BorderStyle.None)
                        DrawBorder(pageSetup.Borders.Right, new PointF(pageSetup.PageSize.Width - rightSpace, topSpace), new PointF(pageSetup.PageSize.Width - rightSpace, pageSetup.PageSize.Height - bottomSpace));
                    if (pageSetup.Borders.Top.BorderType != BorderStyle.None)
                        DrawBorder(pageSetup.Borders.Top, new PointF(leftSpace, topSpace), new PointF(pageSetup.PageSize.Width - rightSpace, topSpace));
                    if (pageSetup.Borders.Bottom.BorderType != BorderStyle.None)
                        DrawBorder(pageSetup.Borders.Bottom, new PointF(leftSpace, pageSetup.PageSize.Height - bottomSpace), new PointF(pageSetup.PageSize.Width - rightSpace, pageSetup.PageSize.Height - bottomSpace));
                    break;

                // Measured from the text area: each side's endpoints come from a helper that
                // accounts for the header and footer.
                case PageBorderOffsetFrom.Text:
                    PointF[] points = new PointF[2];
                    if (pageSetup.Borders.Left.BorderType != BorderStyle.None)
                    {
                        points = GetLeftBorderPoints(pageSetup, headerBounds, footerBounds, pageBounds);
                        DrawBorder(pageSetup.Borders.Left, points[0], points[1]);
                    }
                    if (pageSetup.Borders.Right.BorderType != BorderStyle.None)
                    {
                        points = GetRightBorderPoints(pageSetup, headerBounds, footerBounds, pageBounds);
                        DrawBorder(pageSetup.Borders.Right, points[0], points[1]);
                    }
                    if (pageSetup.Borders.Top.BorderType != BorderStyle.None)
                    {
                        points = GetTopBorderPoints(pageSetup, headerBounds, footerBounds, pageBounds);
                        DrawBorder(pageSetup.Borders.Top, points[0], points[1]);
                    }
                    if (pageSetup.Borders.Bottom.BorderType != BorderStyle.None)
                    {
                        points = GetBottomBorderPoints(pageSetup, headerBounds, footerBounds, pageBounds);
                        DrawBorder(pageSetup.Borders.Bottom, points[0], points[1]);
                    }
                    break;
            }
        }

        /// <summary>
        /// Endpoints of the left border line when borders are measured from text: x =
        /// headerBounds.X - left space.
        /// </summary>
        private PointF[] GetLeftBorderPoints(WPageSetup pageSetup, RectangleF headerBounds, RectangleF footerBounds, RectangleF pageBounds)
        {
            float leftSpace = pageSetup.Borders.Left.Space;
            float topSpace = pageSetup.Borders.Top.Space;
            float bottomSpace = pageSetup.Borders.Bottom.Space;
            // footerValue is the bottom of the body area: page height minus the larger of the
            // bottom margin and the footer height plus footer distance. For example, 792 - max(72,
            // 20 + 36) = 720.
            float footerValue = pageSetup.PageSize.Height - ((pageSetup.Margins.Bottom > (footerBounds.Height + pageSetup.FooterDistance)) ? pageSetup.Margins.Bottom : (footerBounds.Height + pageSetup.FooterDistance));
            PointF[] points = new PointF[2];
            // When the header is surrounded and has height, the line starts above the header; an
            // empty header falls back to above pageBounds. When the footer is surrounded, the line
            // ends below footerBounds.Bottom; otherwise it ends below footerValue.
            if (pageSetup.Document.BordersSurroundHeader && pageSetup.Document.BordersSurroundFooter)
            {
                points[0] = new PointF(headerBounds.X - leftSpace, headerBounds.Height == 0 ? pageBounds.Y - topSpace : headerBounds.Y - topSpace);
                points[1] = new PointF(headerBounds.X - leftSpace, (footerBounds.Bottom + bottomSpace));
            }
            else if (pageSetup.Document.BordersSurroundHeader)
            {
                points[0] = new PointF(headerBounds.X - leftSpace, headerBounds.Height == 0 ? pageBounds.Y - topSpace : headerBounds.Y - topSpace);
                points[1] = new PointF((headerBounds.X - leftSpace), (footerValue + bottomSpace));
            }
            else if (pageSetup.Document.BordersSurroundFooter)
            {
                points[0] = new PointF(headerBounds.X - leftSpace, pageBounds.Y - topSpace);
                points[1] = new PointF(headerBounds.X - leftSpace, footerBounds.Bottom + bottomSpace);
            }
            else
            {
                points[0] = new PointF(headerBounds.X - leftSpace, pageBounds.Y - topSpace);
                points[1] = new PointF(headerBounds.X - leftSpace, footerValue + bottomSpace);
            }
            return points;
        }

        /// <summary>
        /// Endpoints of the right border line: x = ClientWidth + headerBounds.X + right space. The
        /// top and bottom ends follow the same header and footer rules as the left border.
        /// </summary>
        private PointF[] GetRightBorderPoints(WPageSetup pageSetup, RectangleF headerBounds, RectangleF footerBounds, RectangleF pageBounds)
        {
            float rightSpace = pageSetup.Borders.Right.Space;
            float topSpace = pageSetup.Borders.Top.Space;
            float bottomSpace = pageSetup.Borders.Bottom.Space;
            // Same body-bottom value as for the left border: page height minus the larger of the
            // bottom margin and the footer height plus footer distance.
            float footerValue = pageSetup.PageSize.Height - ((pageSetup.Margins.Bottom > (footerBounds.Height + pageSetup.FooterDistance)) ? pageSetup.Margins.Bottom : (footerBounds.Height + pageSetup.FooterDistance));
            PointF[] points = new PointF[2];

            if (pageSetup.Document.BordersSurroundHeader && pageSetup.Document.BordersSurroundFooter)
            {
                points[0] = new PointF((pageSetup.ClientWidth + headerBounds.X + rightSpace), headerBounds.Height == 0 ? pageBounds.Y - topSpace : headerBounds.Y - topSpace);
                points[1] = new PointF((pageSetup.ClientWidth + headerBounds.X + rightSpace), (footerBounds.Bottom + bottomSpace));
            }
            else if (pageSetup.Document.BordersSurroundHeader)
            {
                points[0] = new PointF((pageSetup.ClientWidth + headerBounds.X + rightSpace), headerBounds.Height == 0 ? pageBounds.Y - topSpace : headerBounds.Y - topSpace);
                points[1] = new PointF((pageSetup.ClientWidth + headerBounds.X + rightSpace), (footerValue + bottomSpace));
            }
            else if (pageSetup.Document.BordersSurroundFooter)
            {
                points[0] = new PointF((pageSetup.ClientWidth + headerBounds.X + rightSpace), pageBounds.Y - topSpace);
                points[1] = new PointF((pageSetup.ClientWidth + headerBounds.X + rightSpace), (footerBounds.Bottom + bottomSpace));
            }
            else
            {
                points[0] = new PointF((pageSetup.ClientWidth + headerBounds.X + rightSpace), pageBounds.Y - topSpace);
                points[1] = new PointF((pageSetup.ClientWidth + headerBounds.X + rightSpace), (footerValue + bottomSpace));
            }
            return points;
        }
    }
}
