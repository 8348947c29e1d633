/*
 * Decides which borders of one laid-out paragraph to draw and then draws them onto the page with
 * their line ends matched at the corners. The entry method DrawParagraphBorders(paragraph, ...)
 * returns early when every skip flag is set or when the line holds only a trailing page break.
 * Otherwise it adjusts a copy of the widget bounds for cell after-spacing, hidden paragraph marks,
 * page splits, indents, margins and auto-width frames. It then compares the paragraph's borders
 * with its neighbours, looking through block content controls, to decide whether a shared
 * between-border replaces the top and bottom lines, and builds an ordered list of Border objects
 * that is sometimes sorted by color brightness. With the clip and any text box or shape rotation
 * applied, the list overload measures half line widths and multi-line styles, then passes each
 * border to its per-side method. The skip flags on ParagraphLayoutInfo are both read and rewritten
 * here.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Drawing;
using Syncfusion.Compression;

using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.Layouting;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.OfficeChart;
using Syncfusion.Pdf.Barcode;
using Syncfusion.Pdf.Graphics.Fonts;
using System.Linq;

using Syncfusion.Pdf.Interactive;
namespace Syncfusion.DocToPdfConverter.Rendering
{
    internal partial class PDFDrawingContext : DocumentLayouter
    {
        /// <summary>
        /// Draws the paragraph borders.
        /// </summary>
        /// <param name="paragraph">The paragraph.</param>
        /// <param name="paraFormat">The para format.</param>
        /// <param name="ltWidget">The lt widget.</param>
        private void DrawParagraphBorders(WParagraph paragraph,WParagraphFormat paraFormat, LayoutedWidget ltWidget, bool isParagraphMarkIsHidden)
        {
            // RectangleF is a struct, so every adjustment below changes this local copy and never
            // moves ltWidget itself.
            RectangleF bounds = ltWidget.Bounds;
            ParagraphLayoutInfo paragraphLayoutInfo = paragraph.m_layoutInfo as ParagraphLayoutInfo; 
            // When all five skip flags are set nothing could be drawn, so the method returns
            // before doing any layout work.
            if (paragraphLayoutInfo != null && paragraphLayoutInfo.SkipBottomBorder
                && paragraphLayoutInfo.SkipLeftBorder && paragraphLayoutInfo.SkipRightBorder
                && paragraphLayoutInfo.SkipTopBorder && paragraphLayoutInfo.SkipHorizonatalBorder)
            {
                return;
            }
            LayoutedWidget container;
            bool isOnlyBreak;
            int i;
            // A single zero-width line is searched for a page break as its only content. Bookmark
            // starts and ends are ignored, and the loop stops at the first other item unless that
            // item is a page break in the last position. For example, children [BookmarkStart,
            // PageBreak] set isOnlyBreak and return, while [PageBreak, TextRange] stops at index 0
            // and leaves isOnlyBreak false.
            if(ltWidget.ChildWidgets.Count == 1)
            {
               if(ltWidget.ChildWidgets[0].Bounds.Width == 0)
               {
                   container = ltWidget.ChildWidgets[0];
                   isOnlyBreak = false;
                   for (i = 0; i < container.ChildWidgets.Count; i++)
                   {
                       if (!(container.ChildWidgets[i].Widget is BookmarkStart) && !(container.ChildWidgets[i].Widget is BookmarkEnd))
                       {
                           if (!(container.ChildWidgets[i].Widget is Break) || (container.ChildWidgets[i].Widget as Break).BreakType != BreakType.PageBreak || i != container.ChildWidgets.Count - 1)
                           {
                               break;
                           }
                           isOnlyBreak = true;
                       }
                   }
                   if (isOnlyBreak)
                   {
                       return;
                   }                   
               }
            }
            
            // For a paragraph in a table cell whose row height is not exact, the after-spacing is
            // removed from the box so the bottom line sits above the spacing; a height of 30 with
            // AfterSpacing 8 becomes 22.
            WTableCell cell = paragraph.GetOwnerEntity() as WTableCell;
            if (cell != null)
            {
                WTableRow row = cell.Owner as WTableRow;
                if (row != null)
                {
                    RowLayoutInfo rowLayoutInfo = row.m_layoutInfo as RowLayoutInfo;
                    if (rowLayoutInfo != null && paragraph.IsInCell && !rowLayoutInfo.IsExactlyRowHeight)
                    {
                        bounds.Height -= paragraph.ParagraphFormat.AfterSpacing;
                    }
                }
            }
            if (ltWidget.Owner != null)
            {
                // With a hidden paragraph mark, the following body items merge visually with this
                // paragraph, so the box is stretched down over them.
                if (isParagraphMarkIsHidden)
                {
                    AddNextParagraphBounds(ltWidget, ref bounds);
                }
            }
            bool isNextBorderHaveSameHorzLine = false;
            bool isPreviousBorderHaveSameHorLine = false;
            ILayoutInfo info = ltWidget.Widget.LayoutInfo;
            ParagraphLayoutInfo layoutInfo = info as ParagraphLayoutInfo;
            if (layoutInfo != null)
            {
                // A negative (hanging) first-line indent pulls the left edge of the box left, and
                // a positive one is clamped to 0. With Paddings.Left 4, an indent of -18 gives
                // leftPosition -14, and an indent of 18 gives leftPosition 4.
                float firstLineIndent = layoutInfo.FirstLineIndent;
                //if first line indent is positive, then no need to use indent to modify left position.
                if (firstLineIndent > 0)
                {
                    firstLineIndent = 0;
                }
                float leftPosition = layoutInfo.Paddings.Left + firstLineIndent;
                float rightPosition = layoutInfo.Paddings.Right; 
                // The next paragraph is found through block content controls. A paragraph that is
                // last inside a control uses the control's next sibling, and a next sibling that
                // is a control is replaced by its first paragraph.
                IEntity nextEntity = paragraph.NextSibling;
                if (nextEntity == null && paragraph.OwnerTextBody.Owner is BlockContentControl)
                    nextEntity = (paragraph.OwnerTextBody.Owner as BlockContentControl).NextSibling;
                if (nextEntity is BlockContentControl)
                    nextEntity = (nextEntity as BlockContentControl).GetFirstParagraphOfSDTContent();
                // Check if the paragraph is splitted between pages. Draw borders near their split
                if (ltWidget.IsLastItemInPage && ltWidget.TextTag == "Splitted")
                {
                    // A split paragraph that ends a page is treated as continuing, so no bottom
                    // line is drawn and the bottom border's space is taken off the height.
                    isNextBorderHaveSameHorzLine = true;
                    bounds.Height -= paragraph.ParagraphFormat.Borders.Bottom.Space;
                }
                // An unsplit paragraph that ends a page has its bottom skip flag rewritten from
                // the bottom border style alone, so a bottom border that is set is drawn at the
                // page end even if the flag was set before.
                if (ltWidget.IsLastItemInPage && ltWidget.TextTag != "Splitted")
                {
                    paragraphLayoutInfo.SkipBottomBorder = (paragraph.ParagraphFormat.Borders.Bottom.BorderType == BorderStyle.None);
                }
                // The next paragraph is compared only when it is on the same page and has some
                // border. A true result from IsAdjacentParagraphHaveSameBorders, called with the
                // left margin plus the clamped indent, keeps this paragraph's bottom line out of
                // the list.
                if (nextEntity is WParagraph && !ltWidget.IsLastItemInPage)
                {
                    //Borders The flag is needed for checking the entire borders of paragraphs and drawing the horizontal connecting lines. 

                    WParagraphFormat nextParagraphFormat = (nextEntity as WParagraph).ParagraphFormat;
                    Borders nextBorders = nextParagraphFormat.Borders;
                    if (!nextBorders.NoBorder)
                    {
                        // Check if the adjacent paragraph's borders equal
                        isNextBorderHaveSameHorzLine = paragraph.IsAdjacentParagraphHaveSameBorders(nextEntity as WParagraph, layoutInfo.Margins.Left + firstLineIndent);
                    }
                }
                //Borders The flag is needed for checking the entire borders of paragraphs and drawing the horizontal connecting lines.
                IEntity prevSibling = paragraph.PreviousSibling;
                // The previous paragraph is found the same way, using the last paragraph of a
                // preceding block content control.
                if (prevSibling == null && paragraph.OwnerTextBody.Owner is BlockContentControl)
                    prevSibling = (paragraph.OwnerTextBody.Owner as BlockContentControl).PreviousSibling;
                if (prevSibling is BlockContentControl)
                    prevSibling = (prevSibling as BlockContentControl).GetLastParagraphOfSDTContent();
                // previousBorder stays null unless a previous paragraph exists on this page. That
                // null later leaves verticalValue at 0 and is checked again by the left and right
                // drawing methods.
                Borders previousBorder = null;
                //Check if the prev paragraph is exist     
                if (prevSibling is WParagraph && !info.IsFirstItemInPage)
                {
                    WParagraphFormat prevFormat = (prevSibling as WParagraph).ParagraphFormat;
                    previousBorder = prevFormat.Borders;
                    if (!previousBorder.NoBorder)
                    {
                        // Check if the adjacent paragraph's borders equal
                        isPreviousBorderHaveSameHorLine = paragraph.IsAdjacentParagraphHaveSameBorders((prevSibling as WParagraph), layoutInfo.Margins.Left + firstLineIndent);
                    }
                }
                else if (paragraphLayoutInfo != null)
                {
                    // With no previous paragraph on this page, the top skip flag is rewritten from
                    // the top border style, and the between-border is skipped because nothing
                    // above can share it.
                    paragraphLayoutInfo.SkipTopBorder = (paragraph.ParagraphFormat.Borders.Top.BorderType == BorderStyle.None);
                    paragraphLayoutInfo.SkipHorizonatalBorder = true;
                }
                bool isSplittedWidget = false;
                if (ltWidget.ChildWidgets.Count > 0)
                {
                    // When the box's top differs from its first line's top (compared to 2
                    // decimals), the top is rebuilt from that line. The offset is the top border's
                    // width plus space when the top is drawn, the previous horizontal border's
                    // width plus space when only the between-border is used, and 0 when both are
                    // skipped. For example, a line at Y 100 with a top width of 1.5 and space 4
                    // gives Y 94.5. The height is reset so the bottom stays at the widget's
                    // bottom.
                    if (Math.Round(bounds.Y, 2) != Math.Round(ltWidget.ChildWidgets[0].Bounds.Y, 2))
                    {
                        float verticalValue = 0;
                        if (previousBorder != null)
                        {
                            verticalValue = (previousBorder.Horizontal.GetLineWidthValue() + previousBorder.Horizontal.Space);
                        }
                        bounds.Y = ltWidget.ChildWidgets[0].Bounds.Y - (paragraphLayoutInfo.SkipTopBorder ? paragraphLayoutInfo.SkipHorizonatalBorder ? 0 : verticalValue : (paraFormat.Borders.Top.GetLineWidthValue() + paraFormat.Borders.Top.Space));
                        bounds.Height = ltWidget.Bounds.Bottom - bounds.Y;
                        // isSplittedWidget marks that the height was already rebuilt from the
                        // widget's bottom, so the later recalculation is skipped.
                        isSplittedWidget = true;
                    }
                }
                // In a cell whose row height is not exact and whose paragraph has no
                // after-spacing, a positive bottom margin is taken off the box.
                if(paragraph.IsInCell && !paragraph.IsExactlyRowHeight() && paragraphLayoutInfo.BottomMargin > 0 && !(paragraph.ParagraphFormat.AfterSpacing > 0))
                    bounds.Height -= paragraphLayoutInfo.BottomMargin;
                Entity entity = paragraph.GetOwnerEntity();
                // With no bottom line, the bottom margin is added back so the side lines run down
                // to the next content. It is removed again when the paragraph has a background
                // color and is not joined to the next one, which leaves the height unchanged in
                // that case.
                if (paragraphLayoutInfo.SkipBottomBorder)
                {
                    bounds.Height += paragraphLayoutInfo.BottomMargin;
                    if(!paraFormat.BackColor.IsEmpty && !isNextBorderHaveSameHorzLine)
                        bounds.Height -= paragraphLayoutInfo.BottomMargin;
                }
                // With the DontUseHTMLParagraphAutoSpacing compatibility option on and the top
                // skipped, the box grows upward by the top margin while its bottom stays fixed; Y
                // 50, height 20 and TopMargin 6 become Y 44 and height 26.
                if (paragraph.Document.DOP.Dop2000.Copts.DontUseHTMLParagraphAutoSpacing && paragraphLayoutInfo.SkipTopBorder)
                {
                    bounds.Y -= paragraphLayoutInfo.TopMargin;
                    bounds.Height += paragraphLayoutInfo.TopMargin;
                }
               
                // Modifies left and right spacing of the paragraph
                bounds.Width = bounds.Width - ((ILayoutInfo)info as ILayoutSpacingsInfo).Margins.Left - paraFormat.RightIndent;
                // An auto-width frame (FrameWidth 0) with one unsplit line, outside a table and
                // alone in its frame, takes the width of that line, so the border fits the text
                // instead of the column.
                if (ltWidget.ChildWidgets.Count == 1 && ltWidget.TextTag != "Splitted" && !paragraph.IsInCell && paragraph.ParagraphFormat.IsFrame && paragraph.ParagraphFormat.FrameWidth == 0 && !paragraph.ParagraphFormat.IsNextParagraphInSameFrame() && !paragraph.ParagraphFormat.IsPreviousParagraphInSameFrame())
                {
                    bounds.Width = ltWidget.ChildWidgets[0].Bounds.Width;
                }
                // Include the left and modified left position in the width.
                bounds.X += leftPosition;
                // The width grows by the absolute sum of both positions. For example, leftPosition
                // -14 and rightPosition 0 move X from 72 to 58 and grow the width from 400 to 414.
                // With 4 and 4, X becomes 76 and the width becomes 408.
                bounds.Width += Math.Abs(leftPosition + rightPosition);
                if (!isSplittedWidget)
                {
                    bounds.Height = bounds.Bottom - bounds.Y;
                }
                Borders borders = paraFormat.Borders;
                // The list order is the drawing order, so a border later in the list paints over
                // earlier ones where the lines cross.
                List<Border> borderRenderingOrder = new List<Border>();
                // Check if the next paragraph's borders is same. And decides the no draw of the horizontal border.
                if (!paragraphLayoutInfo.SkipHorizonatalBorder)
                {
                    // When the previous paragraph shares this border group, its Horizontal border
                    // is drawn at this paragraph's top in place of a Top line. It is added
                    // together with whichever side borders are not skipped.
                    if (isPreviousBorderHaveSameHorLine)
                    {
                        if (!paragraphLayoutInfo.SkipLeftBorder && !paragraphLayoutInfo.SkipRightBorder)
                        {
                            borderRenderingOrder.Add(previousBorder.Horizontal);
                            borderRenderingOrder.Add(borders.Left);
                            borderRenderingOrder.Add(borders.Right);
                            // When colors differ among the between-border and the two sides, three
                            // equal widths sort all three by brightness. If only the
                            // between-border and one side match in width, that pair is ordered by
                            // SortTwoBorders and the other side is moved to the end.
                            if (!(previousBorder.Horizontal.Color == borders.Left.Color) || !(previousBorder.Horizontal.Color == borders.Right.Color))
                            {
                                if (previousBorder.Horizontal.LineWidth == borders.Left.LineWidth && previousBorder.Horizontal.LineWidth == borders.Right.LineWidth)
                                {
                                    borderRenderingOrder.Sort(new SortByColorBrightness());
                                }
                                else if (previousBorder.Horizontal.LineWidth == borders.Left.LineWidth)
                                {
                                    this.SortTwoBorders(borderRenderingOrder, previousBorder.Horizontal, borders.Left, borders, true);
                                }
                                else if (previousBorder.Horizontal.LineWidth == borders.Right.LineWidth)
                                {
                                    this.SortTwoBorders(borderRenderingOrder, previousBorder.Horizontal, borders.Right, borders, false);
                                }
                            }
                        }
                        else if (!paragraphLayoutInfo.SkipLeftBorder)
                        {
                            borderRenderingOrder.Add(previousBorder.Horizontal);
                            borderRenderingOrder.Add(borders.Left);
                            // With only one side present, null is passed as borders, so
                            // SortTwoBorders sorts the two-item list without setting any border
                            // aside.
                            this.SortTwoBorders(borderRenderingOrder, previousBorder.Horizontal, borders.Left, null, false);
                        }
                        else if (!paragraphLayoutInfo.SkipRightBorder)
                        {
                            borderRenderingOrder.Add(previousBorder.Horizontal);
                            borderRenderingOrder.Add(borders.Right);
                            this.SortTwoBorders(borderRenderingOrder, previousBorder.Horizontal, borders.Right, null, false);
                        }
                        else
                        {
                            borderRenderingOrder.Add(previousBorder.Horizontal);
                        }
                    }
                }
                // Add bottom border
                if (borderRenderingOrder.Count > 0)
                {
                    // On the between-border path a Top line is never added; only the bottom line
                    // is appended, and only when it is not skipped and the next paragraph does not
                    // share the group.
                    if (!paragraphLayoutInfo.SkipBottomBorder && !isNextBorderHaveSameHorzLine)
                    {
                        borderRenderingOrder.Add(borders.Bottom);
                    }
                }
                else
                {
                    // Add left border
                    if (!paragraphLayoutInfo.SkipLeftBorder)
                    {
                        borderRenderingOrder.Add(borders.Left);
                    }
                    // Add right border
                    if (!paragraphLayoutInfo.SkipRightBorder)
                    {
                        borderRenderingOrder.Add(borders.Right);
                    }
                    // Add top border
                    if (!paragraphLayoutInfo.SkipTopBorder && !isPreviousBorderHaveSameHorLine)
                    {
                        borderRenderingOrder.Add(borders.Top);
                    }
                    // Add bottom border
                    if (!paragraphLayoutInfo.SkipBottomBorder && !isNextBorderHaveSameHorzLine)
                    {
                        borderRenderingOrder.Add(borders.Bottom);
                    }
                }
                // Draw paragraph border
                if (borderRenderingOrder.Count > 0)
                {
                    RectangleF clipBounds = RectangleF.Empty;
                    // The innermost clip rectangle on the ClipBoundsContainer stack applies unless
                    // the owner is a text box. Otherwise an empty rectangle is passed, and
                    // ResetClip later runs only when a non-empty one was set.
                    if (ClipBoundsContainer != null && ClipBoundsContainer.Count > 0 && !(entity is WTextBox))
                    {
                        clipBounds = ClipBoundsContainer.Peek();
                    }
                    SetClip(clipBounds);
                    bool isShapeRotated = false;


                    //rotating while drawing borders or rendering background
                    while (entity is WTableCell)
                    {
                        entity = (entity as WTableCell).OwnerRow.OwnerTable.Owner;
                    }
                    if (entity is WTextBody)
                    {
                        entity = entity.Owner;
                    }
                    if (entity is WTextBox && (entity as WTextBox).TextBoxFormat.Rotation != 0)
                    {
                        // The rotation is set just for the border drawing and is undone by
                        // ResetTransform afterward, so later drawing is not rotated.
                        isShapeRotated = true;
                        //set rotation
                        this.SetRotateTransform(m_rotateTransform, (entity as WTextBox).TextBoxFormat.Rotation,
                                                (entity as WTextBox).TextBoxFormat.FlipVertical, (entity as WTextBox).TextBoxFormat.FlipHorizontal);
                    }
                    else if (entity is Shape && (entity as Shape).Rotation != 0)
                    {
                        isShapeRotated = true;
                        //set rotation  
                        this.SetRotateTransform(m_rotateTransform, (entity as Shape).Rotation,
                                                (entity as Shape).FlipVertical, (entity as Shape).FlipHorizontal);
                    }
                    else if (entity is ChildShape && (entity as ChildShape).Rotation != 0)
                    {
                        isShapeRotated = true;
                        ChildShape childShape = (entity as ChildShape);
                        RectangleF rectanglef = childShape.TextLayoutingBounds;
                        // For a rectangle child shape, the height of the text bounds used as the
                        // rotation frame is replaced by the laid-out text content height.
                        if (childShape.AutoShapeType == AutoShapeType.Rectangle)
                        {
                            rectanglef.Height = this.GetLayoutedTextBoxContentHeight(ltWidget);
                        }
                        this.Rotate(childShape, childShape.Rotation, childShape.FlipVertical, childShape.FlipHorizantal, rectanglef);
                    }
                    DrawParagraphBorders(borderRenderingOrder, bounds, borders, previousBorder, paragraph, ltWidget);
                    if (isShapeRotated)
                        this.ResetTransform();
                    if (clipBounds != RectangleF.Empty)
                        ResetClip();
                }
            }
        }
        /// <summary>
        /// Pass one records, for each side in the list, half its line width and whether its style
        /// is multi-line; sides that are not in the list keep width 0 and false. Pass two draws
        /// every border in list order using these values, so each side can trim or extend its ends
        /// to meet its neighbours at the corners.
        /// </summary>
        private void DrawParagraphBorders(List<Border> borderRenderingOrder, RectangleF bounds, Borders borders,
                                          Borders previousBorder, WParagraph paragraph, LayoutedWidget ltWidget)
        {
            // The box is moved left by DEF_SCRIPT_FACTOR and widened by 3 before any side is
            // placed.
            bounds.X -= DEF_SCRIPT_FACTOR;
            bounds.Width += 3;
            float horBorderLineWidth = 0;
            float leftBorderLineWidth = 0;
            float rightBorderLineWidth = 0;
            float bottomBorderLineWidth = 0;
            float topBorderLineWidth = 0;
            bool isTopBorderIsMultiLine = false;
            bool isLeftBorderIsMultiLine = false;
            bool isRightBorderIsMultiLine = false;
            bool isHorizantalBorderIsMultiLine = false;
            bool isBottomBorderIsMultiLine = false;
            foreach (Border border in borderRenderingOrder)
            {
                switch (border.BorderPosition)
                {
                    case Border.BorderPositions.Left:
                        isLeftBorderIsMultiLine = IsMultiLineParagraphBorder(border.BorderType);
                        // Half widths are stored because the drawing methods shift each line by
                        // half its width to keep its outer edge on the box edge; a 3-point border
                        // gives 1.5.
                        leftBorderLineWidth = border.GetLineWidthValue() / 2;
                        break;
                    case Border.BorderPositions.Right:
                        isRightBorderIsMultiLine = IsMultiLineParagraphBorder(border.BorderType);
                        rightBorderLineWidth = border.GetLineWidthValue() / 2;
                        break;
                    case Border.BorderPositions.Bottom:
                        isBottomBorderIsMultiLine = IsMultiLineParagraphBorder(border.BorderType);
                        bottomBorderLineWidth = border.GetLineWidthValue() / 2;
                        break;
                    case Border.BorderPositions.Top:
                        isTopBorderIsMultiLine = IsMultiLineParagraphBorder(border.BorderType);
                        topBorderLineWidth = border.GetLineWidthValue() / 2;
                        break;
                    case Border.BorderPositions.Horizontal:
                        isHorizantalBorderIsMultiLine = IsMultiLineParagraphBorder(border.BorderType);
                        horBorderLineWidth = border.GetLineWidthValue() / 2;
                        break;
                }
            }
            foreach (Border border in borderRenderingOrder)
            {
                switch (border.BorderPosition)
                {
                    case Border.BorderPositions.Horizontal:
                        this.DrawHorizontalBorder(borderRenderingOrder, bounds, borders, border, isLeftBorderIsMultiLine, isRightBorderIsMultiLine, isHorizantalBorderIsMultiLine, horBorderLineWidth, leftBorderLineWidth, rightBorderLineWidth, paragraph, ltWidget);
                        break;
                    case Border.BorderPositions.Left:
                        this.DrawLeftBorder(borderRenderingOrder, bounds, borders, border, previousBorder, isTopBorderIsMultiLine, isBottomBorderIsMultiLine, isLeftBorderIsMultiLine, isHorizantalBorderIsMultiLine, leftBorderLineWidth, topBorderLineWidth, horBorderLineWidth, bottomBorderLineWidth, paragraph, ltWidget);
                        break;
                    case Border.BorderPositions.Right:
                        this.DrawRightBorder(borderRenderingOrder, bounds, borders, border, previousBorder, isTopBorderIsMultiLine, isHorizantalBorderIsMultiLine, isRightBorderIsMultiLine, isBottomBorderIsMultiLine, rightBorderLineWidth, topBorderLineWidth, horBorderLineWidth, bottomBorderLineWidth, paragraph, ltWidget);
                        break;
                    case Border.BorderPositions.Top:
                        this.DrawTopBorder(borderRenderingOrder, bounds, borders, border, isTopBorderIsMultiLine, topBorderLineWidth, leftBorderLineWidth, rightBorderLineWidth);
                        break;
                    case Border.BorderPositions.Bottom:
                        this.DrawBottomBorder(borderRenderingOrder, bounds, borders, border, isBottomBorderIsMultiLine, leftBorderLineWidth, bottomBorderLineWidth, rightBorderLineWidth, paragraph, ltWidget);
                        break;
                }
            }
        }
        /// <summary>
        /// Draws the horzontal border.
        /// </summary>
        /// <param name="borderRenderingOrder">The border rendering order.</param>
        /// <param name="bounds">The bounds.</param>
        /// <param name="borders">The borders.</param>
        /// <param name="border">The border.</param>
        private void DrawHorizontalBorder(List<Border> borderRenderingOrder, RectangleF bounds, Borders borders, Border border,
                                          bool isMultiLineLeftBorder, bool isMultiLineRightBorder, bool isMultiLineHorizontalBorder,
                                          float betweenBorderLineWidth, float leftBorderLineWidth, float rightBorderLineWidth, WParagraph paragraph, LayoutedWidget ltWidget)
        {
            // The between-border spans the box width at its top. Each end is extended outward by
            // the side's half width when a multi-line side has the same style and half width, and
            // pulled inward otherwise. With Left 72 and a half width of 0.75, the start is 71.25
            // when matched and 72.75 when not. A single-line side never counts as matched here.
            bool isSameLeftBorder = false;
            bool isSameRightBorder = false;
            bool isTopBorderToRender = false;
            bool isBottomBorderToRender = false;
            Border leftBorder = null;
            Border rightBorder = null;
            if (borderRenderingOrder.Contains(borders.Left))
            {
                if (isMultiLineLeftBorder)
                {
                    isSameLeftBorder = border.BorderType == borders.Left.BorderType
                                     && betweenBorderLineWidth == leftBorderLineWidth;
                    // The corner flags passed to the multi-line drawing are true when the
                    // between-border comes after that side in the list, meaning it is drawn on top
                    // of it.
                    isTopBorderToRender = borderRenderingOrder.IndexOf(border) > borderRenderingOrder.IndexOf(borders.Left);
                }
                leftBorder = borders.Left;
            }
            if (borderRenderingOrder.Contains(borders.Right))
            {
                if (isMultiLineRightBorder)
                {
                    isSameRightBorder = border.BorderType == borders.Right.BorderType
                                      && betweenBorderLineWidth == rightBorderLineWidth;
                    isBottomBorderToRender = borderRenderingOrder.IndexOf(border) > borderRenderingOrder.IndexOf(borders.Right);                    
                }
                rightBorder = borders.Right;
            }
            float firstPointX = bounds.Left;
            float secondPointX = bounds.Right;
            firstPointX = (isSameLeftBorder) ? firstPointX - leftBorderLineWidth : firstPointX + leftBorderLineWidth;
            secondPointX = (isSameRightBorder) ? secondPointX + rightBorderLineWidth : secondPointX - rightBorderLineWidth;
            if (isMultiLineHorizontalBorder)
            {
                this.DrawMultiLineBetweenBorder(border, new PointF(firstPointX, bounds.Top),
                    new PointF(secondPointX, bounds.Top), isSameLeftBorder, isSameRightBorder, leftBorder, rightBorder,
                    isTopBorderToRender, isBottomBorderToRender);
            }
            else
            {
                // A single-line between-border is drawn half its width below the box top, so its
                // upper edge lies on the top.
                this.DrawParagraphBorder(border, new PointF(firstPointX, bounds.Top + betweenBorderLineWidth), new PointF(secondPointX,
                    bounds.Top + betweenBorderLineWidth));
            }
        }
        /// <summary>
        /// Draws the left paragraph border
        /// </summary>
        private void DrawLeftBorder(List<Border> borderRenderingOrder, RectangleF bounds, Borders borders,
                                    Border border, Borders previousBorder, bool isMultiLineTopBorder, bool isMultiLineBottomBorder,
                                    bool isMultiLineLeftBorder, bool isMultiLineHorizontalBorder,
                                    float leftBorderLineWidth, float topBorderLineWidth, float betweenBorderLineWidth,
                                    float bottomBorderLineWidth, WParagraph paragraph, LayoutedWidget ltWidget)
        {
            float verticalTopBorderLineWidth = 0;
            float verticalBottomBorderLineWidth = 0;
            bool isSameTopBorder = false;
            bool isSameBottomBorder = false;
            bool isTopBorderToRender = false;
            // The last paragraph of a text box or shape stretches its side line to the bottom of
            // the widget two owners up, minus the shape's outline half width and bottom inner
            // margin.
            Entity entity = paragraph.GetOwnerEntity();
            if (((entity is WTextBox && paragraph.Index == (entity as WTextBox).TextBoxBody.ChildEntities.Count - 1)
                || (entity is Shape && paragraph.Index == (entity as Shape).TextBody.ChildEntities.Count - 1)))
            {
                bounds.Height = (ltWidget.Owner.Owner.Bounds.Bottom - bounds.Y) - this.GetSpaceForBottomBorder(entity);
            }
            // With a multi-line top border that matches this side in style and half width, the
            // side starts at the box top so the two lines join. Otherwise it starts below the full
            // top width; a top half width of 1.5 starts it at Top + 3.
            if (borderRenderingOrder.Contains(borders.Top) && isMultiLineTopBorder)
            {
                isSameTopBorder = border.BorderType == borders.Top.BorderType
                                  && leftBorderLineWidth == topBorderLineWidth;
                verticalTopBorderLineWidth = (isSameTopBorder) ? 0 : topBorderLineWidth * 2;
            }
            else if (previousBorder != null && borderRenderingOrder.Contains(previousBorder.Horizontal))
            {
                if (isMultiLineHorizontalBorder)
                {
                    isTopBorderToRender = border.BorderType == previousBorder.Horizontal.BorderType
                                          && leftBorderLineWidth == betweenBorderLineWidth
                                          && (previousBorder.Horizontal.Color == border.Color
                                          || borderRenderingOrder.IndexOf(previousBorder.Horizontal) 
                                          > borderRenderingOrder.IndexOf(border));
                        
                }
            }
            // A multi-line bottom border is checked the same way. A match leaves the side's end at
            // the bottom, and a mismatch stops it a full bottom width above.
            if (borderRenderingOrder.Contains(borders.Bottom))
            {
                if (isMultiLineBottomBorder)
                {
                    isSameBottomBorder = border.BorderType == borders.Bottom.BorderType
                                         && leftBorderLineWidth == bottomBorderLineWidth;
                    verticalBottomBorderLineWidth = (isSameBottomBorder) ? 0 : bottomBorderLineWidth * 2;
                }
            }
            if (isMultiLineLeftBorder)
            {
                // A multi-line left line sits half its width left of the box edge and always ends
                // a full bottom width above the bottom. The single-line branch uses the trim
                // values, which are nonzero only when the top or bottom is multi-line and does not
                // match.
                this.DrawMultiLineLeftBorder(border, new PointF(bounds.Left - leftBorderLineWidth, bounds.Top + verticalTopBorderLineWidth),
                                                new PointF(bounds.Left - leftBorderLineWidth,
                                                bounds.Bottom - (bottomBorderLineWidth * 2)), isSameTopBorder, isTopBorderToRender, isSameBottomBorder);
            }
            else
                this.DrawParagraphBorder(border, new PointF(bounds.Left, bounds.Top + verticalTopBorderLineWidth),
                                             new PointF(bounds.Left, bounds.Bottom - verticalBottomBorderLineWidth));
        }
        /// <summary>
        /// Draws the right paragraph border
        /// </summary>
        private void DrawRightBorder(List<Border> borderRenderingOrder, RectangleF bounds, Borders borders,
                                     Border border, Borders previousBorder, bool isMultiLineTopBorder,
                                     bool isMultiLineHorizontalBorder, bool isMultiLineRightBorder,
                                     bool isMultiLineBottomBorder, float rightBorderLineWidth, float topBorderLineWidth,
                                     float betweenBorderLineWidth, float bottomBorderLineWidth, WParagraph paragraph, LayoutedWidget ltWidget)
        {
            // Mirrors the left-side logic on the box's right edge, with the multi-line line placed
            // half its width inside the right edge.
            float verticalTopBorderLineWidth = 0;
            float verticalBottomBorderLineWidth = 0;
            bool isSameTopBorder = false;
            bool isSameBottomBorder = false;
            bool isTopBorderToRender = false;
            Entity entity = paragraph.GetOwnerEntity();
            if (((entity is WTextBox && paragraph.Index == (entity as WTextBox).TextBoxBody.ChildEntities.Count - 1) 
                || (entity is Shape && paragraph.Index == (entity as Shape).TextBody.ChildEntities.Count - 1)))
            {
                bounds.Height = (ltWidget.Owner.Owner.Bounds.Bottom - bounds.Y) - this.GetSpaceForBottomBorder(entity);
            }
            if (borderRenderingOrder.Contains(borders.Top) && isMultiLineTopBorder)
            {
                isSameTopBorder = border.BorderType == borders.Top.BorderType
                                  && rightBorderLineWidth == topBorderLineWidth;
                verticalTopBorderLineWidth = (isSameTopBorder) ? 0 : topBorderLineWidth * 2;
            }
            else if (previousBorder != null && borderRenderingOrder.Contains(previousBorder.Horizontal))
            {
                if (isMultiLineHorizontalBorder)
                {
                    isTopBorderToRender = border.BorderType == previousBorder.Horizontal.BorderType
                                          && rightBorderLineWidth == betweenBorderLineWidth
                                          && (previousBorder.Horizontal.Color == border.Color
                                          || borderRenderingOrder.IndexOf(previousBorder.Horizontal) 
                                          > borderRenderingOrder.IndexOf(border));
                }
            }
            if (borderRenderingOrder.Contains(borders.Bottom))
            {
                if (isMultiLineBottomBorder)
                {
                    isSameBottomBorder = border.BorderType == borders.Bottom.BorderType
                                         && rightBorderLineWidth == bottomBorderLineWidth;
                    verticalBottomBorderLineWidth = (isSameBottomBorder) ? 0 : bottomBorderLineWidth * 2;
                }
            }
            if (isMultiLineRightBorder)
            {
                this.DrawMultiLineRightBorder(border, new PointF(bounds.Right - rightBorderLineWidth, bounds.Top + verticalTopBorderLineWidth),
                                                new PointF(bounds.Right - rightBorderLineWidth,
                                                bounds.Bottom - (bottomBorderLineWidth * 2)), isSameTopBorder, isTopBorderToRender, isSameBottomBorder);
            }
            else
            this.DrawParagraphBorder(border, new PointF(bounds.Right, bounds.Top + verticalTopBorderLineWidth),
                                       new PointF(bounds.Right, bounds.Bottom - verticalBottomBorderLineWidth));
        }
        /// <summary>
        /// Draws the top paragraph border
        /// </summary>
        private void DrawTopBorder(List<Border> borderRenderingOrder, RectangleF bounds, Borders borders,
                                   Border border, bool isMultiLineTopBorder, float topBorderLineWidth,
                                   float leftBorderLineWidth, float rightBorderLineWidth)
        {
            // Unlike the between-border, the top line checks style and half width against the
            // sides whether or not they are multi-line. Its ends always reach past the box by each
            // side's half width, so the corners are covered.
            bool isSameLeftBorder = false;
            bool isSameRightBorder = false;
            if (borderRenderingOrder.Contains(borders.Left))
            {
                isSameLeftBorder = border.BorderType == borders.Left.BorderType
                                 && topBorderLineWidth == leftBorderLineWidth;
            }
            if (borderRenderingOrder.Contains(borders.Right))
            {
                isSameRightBorder = border.BorderType == borders.Right.BorderType
                                  && topBorderLineWidth == rightBorderLineWidth;
            }
            if (isMultiLineTopBorder)
            {
                this.DrawMultiLineTopBorder(border, new PointF(bounds.Left - leftBorderLineWidth, bounds.Top),
                                            new PointF(bounds.Right + rightBorderLineWidth, bounds.Top), isSameLeftBorder, isSameRightBorder);
            }
            else
            {
                // A single-line top border is drawn half its width below the box top, so its upper
                // edge lies on the top.
                this.DrawParagraphBorder(border, new PointF(bounds.Left - leftBorderLineWidth, bounds.Top + topBorderLineWidth),
                                                    new PointF(bounds.Right + rightBorderLineWidth, bounds.Top + topBorderLineWidth));
            }
        }

        /// <summary>
        /// Draws the bottom paragraph border
        /// </summary>
        private void DrawBottomBorder(List<Border> borderRenderingOrder, RectangleF bounds, Borders borders,
                                      Border border, bool isMultiLineBottomBorder, float leftBorderLineWidth,
                                      float bottomBorderLineWidth, float rightBorderLineWidth, WParagraph paragraph, LayoutedWidget ltWidget)
        {

            bool isSameLeftBorder = false;
            bool isSameRightBorder = false;
            // For the last paragraph of a text box or shape, the box keeps its height but moves
            // down so its bottom sits at the owner widget's bottom, minus the shape's outline half
            // width and bottom inner margin.
            Entity entity = paragraph.GetOwnerEntity();
            if (((entity is WTextBox && paragraph.Index == (entity as WTextBox).TextBoxBody.ChildEntities.Count - 1)
                || (entity is Shape && paragraph.Index == (entity as Shape).TextBody.ChildEntities.Count - 1)))
            {
                bounds.Y = (ltWidget.Owner.Owner.Bounds.Bottom - bounds.Height) - this.GetSpaceForBottomBorder(entity);
            }
            if (borderRenderingOrder.Contains(borders.Left))
            {
                isSameLeftBorder = border.BorderType == borders.Left.BorderType
                                 && leftBorderLineWidth == bottomBorderLineWidth;
            }
            if (borderRenderingOrder.Contains(borders.Right))
            {
                isSameRightBorder = border.BorderType == borders.Right.BorderType
                                  && rightBorderLineWidth == bottomBorderLineWidth;
            }
            // A multi-line bottom line starts a full width above the box bottom, and a single-line
            // one starts half a width above, so both keep the lower edge on the bottom.
            if (isMultiLineBottomBorder)
            {
                this.DrawMultiLineBottomBorder(border, new PointF(bounds.Left - leftBorderLineWidth, bounds.Bottom - (bottomBorderLineWidth * 2)),
                                                new PointF(bounds.Right + rightBorderLineWidth, bounds.Bottom - (bottomBorderLineWidth * 2)), isSameLeftBorder, isSameRightBorder);
            }
            else
            {
                this.DrawParagraphBorder(border, new PointF(bounds.Left - leftBorderLineWidth, bounds.Bottom - bottomBorderLineWidth),
                                                new PointF(bounds.Right + rightBorderLineWidth, bounds.Bottom - bottomBorderLineWidth));
            }
        }
        /// <summary>
        /// Get space for bottom border of textbox or shapes.
        /// </summary>
        private float GetSpaceForBottomBorder(Entity entity)
        {
            // The space is half the outline width plus the bottom inner margin; a line width of 1
            // with a margin of 3.6 gives 4.1. Any other entity returns 0, so no space is taken
            // off.
            if (entity is WTextBox)
            {
                return (entity as WTextBox).TextBoxFormat.LineWidth / 2 + (entity as WTextBox).TextBoxFormat.InternalMargin.Bottom;
            }
            else if (entity is Shape)
            {
                return (entity as Shape).LineFormat.Weight / 2 + (entity as Shape).TextFrame.InternalMargin.Bottom;
            }
            return 0;
        }
        private void SortTwoBorders(List<Border> renderingOrderList, Border firstBorder,
                                    Border secondBorder, Borders borders, bool isLeftBorder)
        {
            // The pair is reordered only when the colors differ and the widths are equal. The side
            // that is not in the pair (Right when isLeftBorder, otherwise Left) is set aside, the
            // rest is sorted by brightness, and it is appended last. For example, [Horizontal,
            // Left, Right] paired with Left becomes a sorted [Horizontal, Left] followed by Right.
            if (!(firstBorder.Color == secondBorder.Color)&& firstBorder.LineWidth == secondBorder.LineWidth)
            {
                if (borders != null)
                    renderingOrderList.Remove(isLeftBorder ? borders.Right : borders.Left);
                renderingOrderList.Sort(new SortByColorBrightness());
                if (borders != null)
                    renderingOrderList.Add(isLeftBorder ? borders.Right : borders.Left);
            }
        }

        /// <summary>
        /// This method used to add the next same paragraph height with current paragraph when paragraph Mark is hidden
        /// </summary>
        /// <param name="layoutedWidget"></param>
        /// <param name="bounds"></param>
        private void AddNextParagraphBounds(LayoutedWidget layoutedWidget, ref RectangleF bounds)
        {
            // Climbs the owner chain until the owner is a section, or a split container of a
            // section, so layoutedWidget becomes the body-level item holding this paragraph.
            while (!(layoutedWidget.Owner.Widget is WSection) && !(layoutedWidget.Owner.Widget is SplitWidgetContainer && (layoutedWidget.Owner.Widget as SplitWidgetContainer).RealWidgetContainer is WSection))
            {
                layoutedWidget = layoutedWidget.Owner;
            }
            LayoutedWidget ownerWidget = layoutedWidget.Owner;
            int index = ownerWidget.ChildWidgets.IndexOf(layoutedWidget);
            // Each following sibling extends the height until the box reaches that sibling's
            // bottom, and the loop continues only while the sibling is a paragraph with a hidden
            // mark. For example, a bottom of 100 with a next bottom of 130 adds 30. If that
            // paragraph's mark is hidden, the next bottom of 150 adds 20 more. The first sibling
            // without a hidden mark is still included before the loop stops.
            for (int i = index + 1; i < ownerWidget.ChildWidgets.Count; i++)
            {
                bounds.Height += (ownerWidget.ChildWidgets[i].Bounds.Bottom - bounds.Bottom);
                if (!(ownerWidget.ChildWidgets[i].Widget is WParagraph) || !(ownerWidget.ChildWidgets[i].Widget as WParagraph).BreakCharacterFormat.Hidden)
                    break;
            }
        }
    }
}
