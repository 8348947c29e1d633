/*
 * Renders the background and outline of text boxes into the PDF page and works out the rectangles
 * used for paragraph shading, clipping and bar tab lines. DrawTextBox first settles the clip
 * rectangle on the shared ClipBoundsContainer stack, then sets a rotation or flip transform on
 * PDFGraphics, fills the box, strokes its border and finally resets the transform. Rotated boxes
 * also rewrite ltWidget.Bounds and textBox.TextLayoutingBounds, so text laid out later reads the
 * adjusted geometry. GetBoundsToDrawParagraphBackGroundColor picks a shading rectangle by walking
 * up to the paragraph's nearest section, table cell, text box or shape. The smaller helpers detect
 * leading page or column breaks, find container ancestors and measure where drawn text begins.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.Rendering;
using Syncfusion.Layouting;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using Syncfusion.DocToPdfConverter;

namespace Syncfusion.DocToPdfConverter.Rendering
{
    internal partial class PDFDrawingContext : DocIO.DLS.Rendering.DocumentLayouter
    {
        #region Internal Implementation

        /// <summary>
        /// Mutates ltWidget.Bounds and textBox.TextLayoutingBounds when the box is rotated, and
        /// leaves a pushed clip rectangle on ClipBoundsContainer for text boxes inside group
        /// shapes; the graphics transform is always reset before returning.
        /// </summary>
        internal void DrawTextBox(WTextBox textBox, Syncfusion.Layouting.LayoutedWidget ltWidget)
        {
            Color fillColor = new Color();
            WTextBoxFormat textboxFormat = textBox.TextBoxFormat;
            // A shape with a solid fill uses its own colour only when fill is on, the fill is not
            // a default one with non-inline style, and transparency is not 100; otherwise the
            // colour is Color.Empty, which later suppresses the custom-path fill. Any other text
            // box takes TextBoxFormat.FillColor.
            fillColor = textBox.IsShape && textBox.Shape.FillFormat.FillType == DocIO.DLS.FillType.FillSolid ? textBox.Shape.FillFormat.Fill && !(textBox.Shape.FillFormat.IsDefaultFill && !textBox.Shape.IsFillStyleInline) && textBox.Shape.FillFormat.Transparency != 100 ? textBox.Shape.FillFormat.Color : Color.Empty : textboxFormat.FillColor;
            Borders borders = new Borders();
            float rotation = textBox.Shape != null ? textBox.Shape.Rotation : textBox.TextBoxFormat.Rotation;
            // Text boxes inside a group get a clip rectangle pushed on top of the group's clip
            // rather than replacing it.
            if (textBox.Owner is GroupShape || textBox.Owner is ChildGroupShape)
            {
                RectangleF bounds = Syncfusion.DocToPdfConverter.Rendering.RectangleExt.FromLTRB(ltWidget.Bounds.X, ltWidget.Bounds.Y, ltWidget.Bounds.Right, ltWidget.Bounds.Bottom);
                // Vertical text lays out along the other axis, so width and height are swapped,
                // e.g. a 100x40 widget clips as 40x100.
                if (textBox.TextBoxFormat.TextDirection != DocIO.DLS.TextDirection.Horizontal && textBox.TextBoxFormat.TextDirection != DocIO.DLS.TextDirection.HorizontalFarEast)
                    bounds = new RectangleF(bounds.X, bounds.Y, bounds.Height, bounds.Width);
                // The single-argument overload clamps the swapped size against the parent clip;
                // the rotated case is the only one that uses it here.
                if (textboxFormat.Rotation != 0)
                {
                    bounds = UpdateClipBounds(bounds);
                }
                else
                {
                    bounds = UpdateClipBounds(bounds, false);
                }
                this.ClipBoundsContainer.Push(bounds);
            }
            else
            {
                // For a standalone rotated box the widget is moved from its rotated bounding box
                // back to the unrotated size, offset by the bounding box origin, so the rotation
                // transform below is built around the true box.
                if (textboxFormat.Rotation != 0)
                {
                    RectangleF boundingBox = RectangleF.Empty;
                    // Auto-fit or non-wrapping text sizes the box from the laid-out text plus
                    // internal margins instead of the stored width and height.
                    if (rotation != 0 && (textboxFormat.AutoFit || textboxFormat.WrappingMode == DocIO.WrapMode.None || textBox.IsShape && textBox.Shape.TextFrame.NoWrap))
                    {
                        float width = textboxFormat.Width;
                        float height = textboxFormat.Height;

                        if (textboxFormat.WrappingMode == DocIO.WrapMode.None || textBox.IsShape && textBox.Shape.TextFrame.NoWrap)
                        {
                            RectangleF bounds = textBox.TextLayoutingBounds;
                            // Example: text 80 wide with left and right margins of 7.2 gives a
                            // width of 94.4.
                            width = bounds.Width + textboxFormat.InternalMargin.Left + textboxFormat.InternalMargin.Right;
                        }
                        if (textboxFormat.AutoFit)
                        {
                            RectangleF bounds = textBox.TextLayoutingBounds;
                            height = bounds.Height + textboxFormat.InternalMargin.Top + textboxFormat.InternalMargin.Bottom;
                        }
                        boundingBox = GetBoundingBoxCoordinates(new RectangleF(0, 0, width, height), rotation);
                        ltWidget.Bounds = new RectangleF(ltWidget.Bounds.X - boundingBox.X, ltWidget.Bounds.Y - boundingBox.Y, width, height);
                        textBox.TextLayoutingBounds = ltWidget.Bounds;
                    }
                    else
                    {
                        boundingBox = GetBoundingBoxCoordinates(new RectangleF(0, 0, textboxFormat.Width, textboxFormat.Height), rotation);
                        ltWidget.Bounds = new RectangleF(ltWidget.Bounds.X - boundingBox.X, ltWidget.Bounds.Y - boundingBox.Y, textboxFormat.Width, textboxFormat.Height);
                        textBox.TextLayoutingBounds = ltWidget.Bounds;
                    }
                    // Upright text frames that are not auto-fit keep the existing clip; otherwise
                    // the top clip is replaced by the new widget bounds. This relies on a clip
                    // already being on the stack, since Stack.Pop throws InvalidOperationException
                    // when empty.
                    if (!(textBox.IsShape && textBox.Shape.TextFrame.Upright && !textboxFormat.AutoFit))
                    {

                        this.ClipBoundsContainer.Pop();
                        this.ClipBoundsContainer.Push(new RectangleF(ltWidget.Bounds.X, ltWidget.Bounds.Y, ltWidget.Bounds.Width, ltWidget.Bounds.Height));
                    }
                }
            }
            bool flipHorizontal = textboxFormat.FlipHorizontal;
            bool flipVertical = textboxFormat.FlipVertical;
            // Equivalent to rotation or any flip being present; Tight and Through wrapping never
            // get a transform here.
            if (rotation != 0 || rotation == 0 && (flipHorizontal || flipVertical))
            {
                if (textboxFormat.TextWrappingStyle != DocIO.DLS.TextWrappingStyle.Tight && textboxFormat.TextWrappingStyle != DocIO.DLS.TextWrappingStyle.Through)
                {
                    // Only angles above 360 are reduced, e.g. 450 becomes 90; 360 itself and
                    // negative angles pass through unchanged.
                    if (rotation > 360)
                    {
                        rotation = rotation % 360;
                    }
                    if (rotation != 0 || flipVertical || flipHorizontal)
                    {
                        // Built from the already adjusted ltWidget.Bounds; it stays active for
                        // both the fill and the border and is cleared by ResetTransform at the
                        // end.
                        this.PDFGraphics.Transform = this.GetTransformMatrix(ltWidget.Bounds, rotation, flipHorizontal, flipVertical);
                    }
                }
            }
            // With no fill effect the colour from the shape is overridden: in-front-of-text boxes
            // use the format's fill colour, all others draw transparent.
            if (textboxFormat.FillEfects.Type == BackgroundType.None)
            {
                if (textboxFormat.TextWrappingStyle == TextWrappingStyle.InFrontOfText)
                    fillColor = textboxFormat.FillColor;
                else
                    fillColor = Color.Transparent;
            }
            PdfPath path = null;
            // Without VML path points the box is a plain rectangle; a gradient is approximated by
            // a 30 percent texture pattern using the theme colour and the gradient's second
            // colour.
            if (textboxFormat.VMLPathPoints == null)
            {
                if (textboxFormat.FillEfects.Type == BackgroundType.Gradient)
                {
                    fillColor = textboxFormat.FillEfects.Gradient.Color2;
                    this.DrawTextureStyle(DocIO.TextureStyle.Texture30Percent, textboxFormat.TextThemeColor, fillColor, ltWidget.Bounds);
                }
                else if (textboxFormat.FillEfects.Type == BackgroundType.Picture && IsTexBoxHaveBackgroundPicture(textBox))
                    this.DrawPictureFill(textboxFormat.FillEfects.ImageRecord, path, ltWidget.Bounds, textBox.IsShape ? textBox.Shape.FillFormat.BlipFormat.Transparency : 0);
                else
                    PDFGraphics.DrawRectangle(new PdfSolidBrush(fillColor), ltWidget.Bounds);
            }
            else
            {
                // A VML custom shape is converted into a path scaled to the widget bounds; that
                // path is also reused for the outline below.
                Syncfusion.DocIO.Rendering.ShapePath shapePath = new Syncfusion.DocIO.Rendering.ShapePath(ltWidget.Bounds, null);
                path = shapePath.GetVMLCustomShapePath(textboxFormat.VMLPathPoints);
                // A path with no points draws no fill at all; a picture fill takes priority over a
                // solid colour, and an empty colour leaves the shape unfilled.
                if (!(path.PointCount <= 0))
                {
                    if (textboxFormat.FillEfects.Type == BackgroundType.Picture && IsTexBoxHaveBackgroundPicture(textBox))
                        this.DrawPictureFill(textboxFormat.FillEfects.ImageRecord, path, ltWidget.Bounds, textBox.IsShape ? textBox.Shape.FillFormat.BlipFormat.Transparency : 0);
                    else if (!fillColor.IsEmpty)
                    {
                        PdfBrush brush = new PdfSolidBrush(fillColor);
                        this.PDFGraphics.DrawPath(brush, path);
                    }
                }
            }
            // Dashing comes from the shape's line format when the text box is a shape, otherwise
            // from the text box format.
            borders.Color = textboxFormat.LineColor;
            borders.BorderType = textBox.GetBordersStyle(textboxFormat.LineStyle);
            DocIO.LineDashing dashPattern = textBox.IsShape ? textBox.Shape.LineFormat.DashStyle : textboxFormat.LineDashing;
            if (!textboxFormat.NoLine)
            {
                float lineWidth = textboxFormat.LineWidth;
                if (textboxFormat.LineStyle == TextBoxLineStyle.Double)
                    lineWidth /= 3;
                else if (textboxFormat.LineStyle == TextBoxLineStyle.Triple)
                    lineWidth /= 5;
                borders.LineWidth = lineWidth;
                borders.Color = textboxFormat.LineColor;
                PdfPen pen = this.GetPen(borders.Left, false);
                if (textBox.Shape != null)
                    pen.LineJoin = this.GetLineJoin(this.GetPdfLineJoin(textBox.Shape.LineFormat.LineJoin));
                // Dash patterns apply only to single lines, and flat caps keep the dashes from
                // running into each other at the ends.
                if (textboxFormat.LineStyle == TextBoxLineStyle.Single && dashPattern != DocIO.LineDashing.Solid)
                {
                    pen = this.GetDashStyle(dashPattern, pen);
                    pen.StartCap = PdfLineCap.Flat;
                    pen.EndCap = PdfLineCap.Flat;
                }
                // A custom path is outlined as a path; otherwise, when tagging is on, the
                // rectangle is emitted as a tagged Figure carrying the shape's alternative text
                // and title, else as a plain rectangle.
                if (path != null && path.PointCount > 0)
                    PDFGraphics.DrawPath(pen, path);
                else if (AutoTag)
                {
                    string alternativeText = textBox.Shape != null ? textBox.Shape.AlternativeText : null;
                    string title = textBox.Shape != null ? textBox.Shape.Title : null;
                    PdfRectangle rectangle = new PdfRectangle(ltWidget.Bounds);
                    rectangle.Pen = pen;
                    rectangle.PdfTag = CreateAutoTag(PdfTagType.Figure, alternativeText, title, IsOverLappedShapeWidget(ltWidget));
                    rectangle.Draw(PDFGraphics);
                }
                else
                {
                    PDFGraphics.DrawRectangle(pen, ltWidget.Bounds.X, ltWidget.Bounds.Y, ltWidget.Bounds.Width, ltWidget.Bounds.Height);
                }
            }
            PDFGraphics.ResetTransform();
            // For upright text in a rotated shape the text area becomes the rotated box's bounding
            // rectangle, so the text is laid out unrotated inside it.
            if (rotation != 0 && textBox.Shape != null && textBox.Shape.TextFrame.Upright)
                textBox.TextLayoutingBounds = GetBoundingBoxCoordinates(ltWidget.Bounds, rotation);
        }
        /// <summary>
        /// Creates the clip stack on first use and, when a parent clip exists, limits the swapped
        /// dimensions against it: width by the parent's height and height by the parent's width.
        /// Example: parent 200x50 and child 100x80 give 50x80. It does not push the result.
        /// </summary>
        private RectangleF UpdateClipBounds(RectangleF clipBounds)
        {
            if (this.ClipBoundsContainer == null)
            {
                this.ClipBoundsContainer = new System.Collections.Generic.Stack<RectangleF>();
            }
            if (this.ClipBoundsContainer.Count > 0)
            {
                RectangleF parentClipBounds = this.ClipBoundsContainer.Peek();
                {
                    if (parentClipBounds.Height < clipBounds.Width)
                    {
                        clipBounds.Width = parentClipBounds.Height;
                    }
                    if (parentClipBounds.Width < clipBounds.Height)
                    {
                        clipBounds.Height = parentClipBounds.Width;
                    }
                }
            }
            return clipBounds;
        }

        /// <summary>
        /// Draws a black vertical line for each bar tab, at the tab position relative to the
        /// widget's left edge, from the widget top down to its bottom plus the paragraph's after
        /// spacing; e.g. a tab at 36 with X at 72 draws at 108.
        /// </summary>
        private void DrawBarTabStop(WParagraph paragraph, Syncfusion.Layouting.LayoutedWidget ltWidget)
        {
            Syncfusion.DocIO.DLS.TabCollection tabs = paragraph.ParagraphFormat.Tabs;

            for (int i = 0; i < tabs.Count; i++)
            {
                if (tabs[i].Justification == Syncfusion.DocIO.DLS.TabJustification.Bar)
                {
                    PointF startPoint = new PointF(tabs[i].Position + ltWidget.Bounds.X, ltWidget.Bounds.Y);
                    PointF endPoint = new PointF(tabs[i].Position + ltWidget.Bounds.X, ltWidget.Bounds.Bottom + paragraph.ParagraphFormat.AfterSpacing);
                    PdfPen barPen = new PdfPen(Color.Black);
                    PDFGraphics.DrawLine(barPen, startPoint, endPoint);
                }
            }
        }

        /// <summary>
        /// Returns the rectangle that paragraph shading should cover. isLineDrawing means ltWidget
        /// is a single line, and resetTransform is set true when the graphics transform was reset
        /// for vertical text, so the caller knows the transform changed.
        /// </summary>
        private RectangleF GetBoundsToDrawParagraphBackGroundColor(WParagraph paragraph, Syncfusion.Layouting.LayoutedWidget ltWidget, bool isParagraphMarkIsHidden, bool isLineDrawing, ref bool resetTransform)
        {
            RectangleF bounds = ltWidget.Bounds;
            bool isFirst = false;
            bool isLast = false;
            // For one line, its position among the paragraph's lines decides which edge
            // adjustments apply: only the first line gets top adjustments and only the last gets
            // bottom ones. The paragraph widget is then used for the checks, while bounds keep the
            // line's rectangle.
            if (isLineDrawing && ltWidget.Owner.ChildWidgets.Count > 0)
            {
                Syncfusion.Layouting.LayoutedWidget owner;
                owner = ltWidget.Owner;
                if (owner.ChildWidgets.Count == 1)
                {
                    isFirst = true;
                    isLast = true;
                }
                else if (owner.ChildWidgets[0] == ltWidget)
                    isFirst = true;
                else if (owner.ChildWidgets[owner.ChildWidgets.Count - 1] == ltWidget)
                    isLast = true;
                ltWidget = owner;
            }

            if (ltWidget.Owner != null)
            {
                // A hidden paragraph mark joins this paragraph with the next, so the shading grows
                // to cover the next paragraph's bounds.
                if (isParagraphMarkIsHidden)
                {
                    if (isLineDrawing ? isLast : true)
                        this.AddNextParagraphBounds(ltWidget, ref bounds);
                }
            }

            Syncfusion.Layouting.ParagraphLayoutInfo layoutInfo = paragraph.m_layoutInfo as Syncfusion.Layouting.ParagraphLayoutInfo;

            if (ltWidget.ChildWidgets.Count > 0)
            {
                // When the paragraph top differs from its first line top to two decimals (for
                // example because of space before), shading starts at the first line minus the top
                // or horizontal border spacing, depending on which borders layout skipped.
                if (Math.Round(ltWidget.Bounds.Y, 2) != Math.Round(ltWidget.ChildWidgets[0].Bounds.Y, 2))
                {
                    if ((isLineDrawing ? isFirst : true) && layoutInfo != null)
                    {
                        bounds.Y = ltWidget.ChildWidgets[0].Bounds.Y - (layoutInfo.SkipTopBorder ? (layoutInfo.SkipHorizonatalBorder ? 0 : paragraph.ParagraphFormat.Borders.Horizontal.Space) : paragraph.ParagraphFormat.Borders.Top.Space);
                        bounds.Height = ltWidget.Bounds.Bottom - bounds.Y;
                    }
                }
            }
            bool isBorderDrawnSeperately = false;
            WParagraph nextPara = paragraph.NextSibling as WParagraph;

            // Adjacent paragraphs sharing the same borders are shaded through the bottom margin so
            // no gap shows between them; the flag prevents adding the spacing again for a shaded
            // next paragraph.
            if (layoutInfo != null && nextPara != null && !paragraph.ParagraphFormat.Borders.NoBorder)
            {
                if (paragraph.IsAdjacentParagraphHaveSameBorders(nextPara, layoutInfo.Margins.Left + (layoutInfo.FirstLineIndent > 0 ? 0 : layoutInfo.FirstLineIndent)))
                {
                    if (!ltWidget.IsLastItemInPage)
                    {
                        if (isLineDrawing ? isLast : true)
                        {
                            bounds.Height += layoutInfo.Margins.Bottom;
                            isBorderDrawnSeperately = true;
                        }
                    }
                }
            }

            // Finds the nearest section, cell, text box, shape or footnote ancestor; if none is
            // found baseEntity ends as null and the bounds are returned unchanged at the end.
            Entity baseEntity = paragraph.Owner;
            WSection section = null;
            if (!(baseEntity is WSection))
            {
                while (baseEntity != null)
                {
                    if (baseEntity is WSection || baseEntity is WTableCell || baseEntity is WTextBox || baseEntity is Shape || baseEntity is WFootnote)
                        break;
                    baseEntity = baseEntity.Owner;
                }
            }

            // A positive first-line indent is ignored, so only a hanging indent widens the shading
            // to the left.
            float firstLineIndent = layoutInfo.FirstLineIndent;
            if (firstLineIndent > 0)
                firstLineIndent = 0;
            IEntity previousSibling = paragraph.PreviousSibling;
            WParagraph previousParagraph = previousSibling is WParagraph ? previousSibling as WParagraph : null;
            // When the previous bordered paragraph has a bottom border and this one has no top
            // border, shading starts half that border's width lower so it does not paint over it;
            // e.g. a 1.5 border shifts down by 0.75.
            if (previousParagraph != null && !previousParagraph.ParagraphFormat.Borders.NoBorder && !previousParagraph.SectionEndMark)
            {
                if (isLineDrawing ? isFirst : true)
                {
                    float add = 0.0f;
                    if ((paragraph.ParagraphFormat.Borders.Top.BorderType == BorderStyle.None) && (previousParagraph.ParagraphFormat.Borders.Bottom.BorderType != BorderStyle.None))
                        add += previousParagraph.ParagraphFormat.Borders.Bottom.LineWidth / 2;
                    bounds.Y += add;
                    bounds.Height -= add;
                }
            }

            ILayoutSpacingsInfo info = ltWidget.Widget.LayoutInfo is ILayoutSpacingsInfo ? ltWidget.Widget.LayoutInfo as ILayoutSpacingsInfo : null;
            float height = bounds.Height;

            // If the next paragraph is also shaded, the bottom margin is added so the two shaded
            // areas meet, unless the border case above already extended the height or this is the
            // last item on the page.
            IEntity nextSibling = paragraph.NextSibling;
            if (nextSibling != null && nextSibling is WParagraph)
            {
                if (!(nextSibling as WParagraph).ParagraphFormat.BackColor.IsEmpty && !ltWidget.IsLastItemInPage && !isBorderDrawnSeperately)
                {
                    if (isLineDrawing ? isLast : true)
                        height += info != null ? info.Margins.Bottom : 0;
                }
            }
            // In the body, horizontal extent comes from the page's client width and left margin,
            // not from the widget; with several columns the column is found from the owner's
            // bounds.
            if (baseEntity is WSection)
            {
                section = baseEntity as WSection;
                float rectWidth = section.PageSetup.ClientWidth;
                float rectXpos = Syncfusion.Layouting.Layouter.GetLeftMargin(section);
                if (section.Columns.Count > 1)
                {
                    int colIndex = this.GetColumnIndex(section, ltWidget.Owner.Bounds);
                    if (colIndex > -1 && colIndex < section.Columns.Count)
                    {
                        rectWidth = section.Columns[colIndex].Width;
                        // X moves past every earlier column's width and spacing, e.g. column 1
                        // after a 200-wide column with 36 spacing starts 236 further right.
                        for (; colIndex > 0; colIndex--)
                        {
                            rectXpos += section.Columns[colIndex - 1].Width + section.Columns[colIndex - 1].Space;
                        }
                    }
                }
                // Framed paragraphs use the frame width (or the widget width when it is 0) and the
                // first line's inner Y, and drop the bottom border width when the next paragraph
                // is outside the frame.
                if (paragraph.ParagraphFormat.IsInFrame())
                {
                    RectangleF bindRect = GetInnerItemsRenderingBounds(ltWidget.ChildWidgets[0]);
                    float height1 = paragraph.ParagraphFormat.FrameWidth != 0 ? paragraph.ParagraphFormat.FrameWidth : ltWidget.Bounds.Width;
                    bool isFrameFollowedByParaAgraph = !paragraph.ParagraphFormat.IsNextParagraphInSameFrame();
                    float add = isFrameFollowedByParaAgraph ? paragraph.ParagraphFormat.Borders.Bottom.GetLineWidthValue() : 0;
                    float y = bindRect.Y;
                    return new RectangleF(ltWidget.Bounds.X, y, height1, ltWidget.Bounds.Height - add);
                }
                else
                {
                    Borders borders = paragraph.ParagraphFormat.Borders;
                    // Right-to-left paragraphs swap which margin and first-line indent act as left
                    // or right padding; border spacing is subtracted unless layout skipped those
                    // borders.
                    float leftSpecialPadding = (paragraph.ParagraphFormat.Bidi ? layoutInfo.Margins.Right : layoutInfo.Margins.Left + firstLineIndent) - (!layoutInfo.SkipLeftBorder && !layoutInfo.SkipRightBorder ? borders.Right.Space : 0);
                    float rightSpecialPadding = (paragraph.ParagraphFormat.Bidi ? layoutInfo.Margins.Left + firstLineIndent : layoutInfo.Margins.Right) - (!layoutInfo.SkipRightBorder ? borders.Right.Space : 0);
                    RectangleF rect = new RectangleF(rectXpos + leftSpecialPadding, bounds.Y, rectWidth - leftSpecialPadding - rightSpecialPadding, height);
                    // The rectangle is nudged left by DEF_SCRIPT_FACTOR and widened by 3.
                    rect.X -= DEF_SCRIPT_FACTOR;
                    rect.Width += 3;

                    return rect;
                }
            }
            else if (baseEntity is WTableCell && paragraph.IsInCell)
            {
                WTableCell cell = baseEntity as WTableCell;
                Syncfusion.Layouting.CellLayoutInfo cellInfo = cell.m_layoutInfo as Syncfusion.Layouting.CellLayoutInfo;
                Syncfusion.Layouting.LayoutedWidget ownerCell = this.GetOwnerCellLayoutedWidget(ltWidget);
                if (ownerCell != null)
                {
                    // In a cell whose row height is not exact, the layout's bottom margin is
                    // removed when there is no after spacing.
                    if (paragraph.IsInCell && !paragraph.IsExactlyRowHeight() && layoutInfo.BottomMargin > 0 && !(paragraph.ParagraphFormat.AfterSpacing > 0))
                    {
                        bounds.Height -= layoutInfo.BottomMargin;
                    }
                    // The left edge is never allowed to fall outside the cell; it snaps to the
                    // cell's left plus its padding.
                    float x = bounds.X + firstLineIndent + layoutInfo.Paddings.Left;
                    if (x <= ownerCell.Owner.Bounds.X)
                        x = ownerCell.Owner.Bounds.X + cellInfo.Paddings.Left;
                    float width = 0f;
                    // The right edge is measured from whichever is reached first of the cell
                    // owner's right edge, the line's right edge or the cell's right edge, less
                    // margins and padding.
                    if (bounds.Right > ownerCell.Owner.Bounds.Right)
                        width = ownerCell.Owner.Bounds.Right - x - layoutInfo.Margins.Right - layoutInfo.Paddings.Left;
                    else if (bounds.Right > ownerCell.Bounds.Right)
                        width = bounds.Right - x - layoutInfo.Margins.Right - layoutInfo.Paddings.Left;
                    else
                        width = ownerCell.Bounds.Right - x - layoutInfo.Margins.Right - layoutInfo.Paddings.Left;
                    // The top and bottom are clamped to the cell's own bounds.
                    float y1 = bounds.Y;
                    if (y1 < ownerCell.Bounds.Top)
                        y1 = ownerCell.Bounds.Top;
                    float height1 = bounds.Bottom - y1;
                    if (bounds.Bottom > ownerCell.Bounds.Bottom)
                        height1 = ownerCell.Bounds.Bottom - y1;
                    return RectangleExt.FromLTRB(x, y1, x + width, y1 + height1);                    
                }                
                else
                    return bounds;
            }
            else if (baseEntity is WTextBox || baseEntity is Shape)
            {
                // Vertical text resets the transform and reapplies the text box's positioning
                // transform before shading is drawn; horizontal text extends the shading to the
                // enclosing box's inner right edge, and for the last part also to its inner bottom
                // edge, both less internal margins.
                bool isVertical = ltWidget.Widget.LayoutInfo.IsVerticalText;
                if (isVertical)
                {
                    this.ResetTransform();
                    resetTransform = true;
                    PointF point = PointF.Empty;
                    float rotationAngle = 0;
                    this.TransformGraphicsPosition(ltWidget, false, ref point, ref rotationAngle, paragraph);
                }
                else
                {
                    for (Syncfusion.Layouting.LayoutedWidget tmp = ltWidget.Owner; tmp != null; tmp = tmp.Owner)
                    {
                        if (tmp.Widget is WTextBox || tmp.Widget is Shape)
                        {
                            RectangleF tmpBounds = tmp.Bounds;
                            Shape shape = baseEntity as Shape;
                            WTextBox txtbox = baseEntity as WTextBox;
                            tmpBounds = RectangleExt.FromLTRB(tmpBounds.X, tmpBounds.Y, tmpBounds.Right - (baseEntity is Shape ? shape.TextFrame.InternalMargin.Right : txtbox.TextBoxFormat.InternalMargin.Right), tmpBounds.Bottom - (baseEntity is Shape ? shape.TextFrame.InternalMargin.Bottom : txtbox.TextBoxFormat.InternalMargin.Bottom));
                            if (tmpBounds.Right > bounds.Right)
                                bounds = RectangleExt.FromLTRB(bounds.X, bounds.Y, bounds.Right + (tmpBounds.Right - bounds.Right), bounds.Bottom);
                            if ((isLast || !(isLineDrawing || paragraph.NextSibling != null)) && tmpBounds.Bottom > bounds.Bottom)
                                bounds = RectangleExt.FromLTRB(bounds.X, bounds.Y, bounds.Right, bounds.Bottom + (tmpBounds.Bottom - bounds.Bottom));
                            break;
                        }
                    }
                }
                return bounds;
            }
            return bounds;
        }

        /// <summary>
        /// Returns true only when the first non-bookmark item on the first line is a break other
        /// than a line or text-wrapping break and the paragraph is not in a table cell; empty or
        /// null widgets give false.
        /// </summary>
        internal bool IsParagraphContainingListHasBreak(Syncfusion.Layouting.LayoutedWidget ltWidget)
        {
            if (ltWidget != null && ltWidget.ChildWidgets.Count > 0)
            {
                for (int x = 0; x < ltWidget.ChildWidgets[0].ChildWidgets.Count; x++)
                {

                    if (ltWidget.ChildWidgets[0].ChildWidgets[x].Widget is DocIO.DLS.BookmarkStart || ltWidget.ChildWidgets[0].ChildWidgets[x].Widget is DocIO.DLS.BookmarkEnd)
                        continue;

                    else if (!(ltWidget.ChildWidgets[0].ChildWidgets[x].Widget is Break) || (ltWidget.ChildWidgets[0].ChildWidgets[x].Widget as Break).BreakType == BreakType.LineBreak || (ltWidget.ChildWidgets[0].ChildWidgets[x].Widget as Break).BreakType == BreakType.TextWrappingBreak || GetOwnerParagraph(ltWidget).IsInCell)
                        break;
                    else
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks up from the owner and returns the first section, header/footer, text box, shape or
        /// group shape; when the chain runs out it returns the topmost entity, including the entity
        /// itself when it has no owner.
        /// </summary>
        private Entity GetBaseEntity(Entity entity)
        {
            Entity baseEntity = entity;
            do
            {
                if (baseEntity.Owner == null)
                    return baseEntity;
                baseEntity = baseEntity.Owner;
            } while (!(baseEntity is WSection || baseEntity is HeaderFooter || baseEntity is WTextBox || baseEntity is Shape || baseEntity is GroupShape));
            return baseEntity;
        }

        /// <summary>
        /// Draws the text in black on a white bitmap of the given size and scans rows top-down,
        /// returning the first row with any non-white pixel, or -1 when nothing was drawn. Sizes
        /// are truncated to whole pixels.
        /// </summary>
        public int GetTextTopPosition(string text, Font font, SizeF size)
        {
            int topPos = -1;
            Bitmap bitmap = new Bitmap((int)size.Width, (int)size.Height);
            Graphics graphics = System.Drawing.Graphics.FromImage(bitmap);
            Brush brush = new SolidBrush(Color.White);
            graphics.FillRectangle(brush, new Rectangle(0, 0, (int)size.Width, (int)size.Height));
            brush = new SolidBrush(Color.Black);
            graphics.DrawString(text, font, brush, 0, 0, StringFormat.GenericTypographic);

            for (int y = 0; y < (int)size.Height && topPos == -1; y++)
            {
                for (int x = 0; x < (int)size.Width; x++)
                {
                    Color color = bitmap.GetPixel(x, y);
                    if (color.R != 255 || color.G != 255 || color.B != 255)
                    {                        
                        topPos = y;
                        break;
                    }
                }
            }
            bitmap.Dispose();
            graphics.Dispose();
            brush.Dispose();

            return topPos;
        }

        /// <summary>
        /// True only for a child that is an Entity and not floating; any other widget type gives
        /// false.
        /// </summary>
        private bool IsNeedtoUpdateTabPosition(Syncfusion.Layouting.LayoutedWidget widget, int index)
        {
            return widget.ChildWidgets[index].Widget is Entity && !(widget.ChildWidgets[index].Widget as Entity).IsFloatingItem(false);
        }



        #endregion

    }
}
