/*
 * Paints a laid-out widget tree by drawing each widget and then recursing into its children,
 * picking a clip or rotation for each kind of child. Overlapped floating shapes are collected into
 * OverLappedShapeWidgets keyed by order index and taken out of the tree, and behind-text widgets
 * are also taken out, so the recursive pass does not paint them inline. Tables get a second pass
 * that draws cell borders after all their content. Underline and strikethrough rectangles gathered
 * in the shared underLineValues and strikeThroughValues dictionaries are trimmed of trailing
 * spaces and flushed once per line through DrawLine, which uses TransformGraphics to set the
 * transform and clip for each character format. ClipBoundsContainer acts as a stack: each push
 * around a child draw is matched by a pop afterwards, and m_rotateTransform and currParagraph
 * carry state between the recursive calls.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.Layouting;
using System.Diagnostics;
using Syncfusion.DocIO.DLS;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Syncfusion.DocIO;


namespace Syncfusion.DocIO.Rendering
{
    internal partial class DrawingContext : DocumentLayouter
    {
        /// <summary>
        /// Draws the widget itself through the two-argument overload and then walks its children in
        /// order, recursing for most of them. isHaveToInitLayoutInfo is passed down unchanged and
        /// is only read when a behind-text child is removed.
        /// </summary>
        internal void Draw(LayoutedWidget layoutedWidget, bool isHaveToInitLayoutInfo)
        {
            // Skipped widgets return before their children are visited and before the clip pop at
            // the end of this method.
            if (IsNeedToSkip(layoutedWidget.Widget))
                return;
            Draw(layoutedWidget.Widget, layoutedWidget);
            // Bookmark handling applies only to paragraph items, or to split string pieces
            // resolved to their real string widget; any other widget gives null and is skipped.
            Entity entity = layoutedWidget.Widget is ParagraphItem ? layoutedWidget.Widget as Entity : layoutedWidget.Widget is SplitStringWidget ? (layoutedWidget.Widget as SplitStringWidget).RealStringWidget as Entity : null;
            if (entity != null)
            {
                UpdateBookmarkTargetPosition(entity, layoutedWidget);
                CreateBookmarkRerefeceLink(entity, layoutedWidget);
                
            }
            // count is cached, so each removal below lowers both index and count. The sibling that
            // shifts into the freed slot is then visited next. Example: children A, B, C; removing
            // A at index 0 leaves index -1 and count 2, and the loop increment moves back to 0,
            // where B now sits.
            for (int index = 0, count = layoutedWidget.ChildWidgets.Count; index < count; index++)
            {
                LayoutedWidget ltWidget = layoutedWidget.ChildWidgets[index];
                Entity ownerWidget = GetOwnerLayoutedWidget(ltWidget);
                WParagraph para = GetParagraphWidget(ltWidget);
                WTableCell cell = GetCellWidget(ltWidget);
                // An overlapped widget is registered only the first time its order index is seen,
                // so a repeated index keeps the earlier widget. A table also registers the
                // floating items found inside its cells.
                if (IsOverLappedShapeWidget(ltWidget))
                {
                    int index1 = GetOrderIndex(ltWidget.Widget);
                    if (!this.OverLappedShapeWidgets.ContainsKey(index1))
                    {
                        OverLappedShapeWidgets.Add(index1, ltWidget);
                        if (ltWidget.Widget is WTable)
                            AddFloatingItemsOfTable(ltWidget);
                        if (AutoTag)
                        {
                            // Tag numbers come from a running counter and are handed out only on
                            // first registration, so they follow the order in which widgets are
                            // first met.
                            AutoTagIndex.Add(index1, ++autoTagCount);
                        }
                    }
                    if (ltWidget.Widget is WPicture)
                    {
                        WPicture picture = ltWidget.Widget as WPicture;
                        if (currHyperlink != null)
                            AddHyperLink(picture, ltWidget);
                    }
                    // Non-table overlapped widgets leave the child list here. An overlapped table
                    // stays in the list, but this branch does not draw it.
                    if (!(ltWidget.Widget is WTable))
                    {
                        layoutedWidget.ChildWidgets.RemoveAt(index);
                        index--;
                        count--;
                    }
                }
                else if (ltWidget.IsBehindWidget())
                {
                    if (ltWidget.Widget is WPicture)
                    {
                        WPicture picture = ltWidget.Widget as WPicture;
                        if (currHyperlink != null)
                            AddHyperLink(picture, ltWidget);
                    }
                    // Behind-text children are removed from the tree and not drawn here. Their
                    // layout info is reset when the caller asks for it.
                    layoutedWidget.ChildWidgets.RemoveAt(index);
                    if (isHaveToInitLayoutInfo)
                        ltWidget.InitLayoutInfoAll();
                    index--;
                    count--;
                }
                else if (ownerWidget is WTableRow)
                {
                    Draw(ltWidget, isHaveToInitLayoutInfo);
                }
                else if (ownerWidget is WTable && (ownerWidget as WTable).TableFormat.Bidi && ltWidget.Widget is WTableRow)
                {
                    ltWidget.ChildWidgets.Reverse();
                    Draw(ltWidget, isHaveToInitLayoutInfo);
                }
                else if (cell != null && ownerWidget is WTableCell)
                {
                    // The cell clip is widened by the cell margins. Example: bounds X=100,
                    // Width=50 with Left=5 and Right=5 give X=95, Width=60. For vertical text the
                    // Top and Bottom margins widen it horizontally instead, and X is shifted by
                    // Bottom.
                    Spacings spacings = (ltWidget.Widget.LayoutInfo as CellLayoutInfo).Margins;
                    RectangleF cellBounds;
                    if (cell.m_layoutInfo.IsVerticalText)
                    {
                        cellBounds = new RectangleF(ltWidget.Bounds.X - spacings.Bottom, ltWidget.Bounds.Y, ltWidget.Bounds.Width + spacings.Top + spacings.Bottom, ltWidget.Bounds.Height);
                    }
                    else
                        cellBounds = new RectangleF(ltWidget.Bounds.X - spacings.Left, ltWidget.Bounds.Y, ltWidget.Bounds.Width + spacings.Left + spacings.Right, ltWidget.Bounds.Height);
                    Boolean isVerticalText = (ownerWidget as IWidget).LayoutInfo.IsVerticalText;
                    cellBounds = UpdateClipBounds(cellBounds, isVerticalText);
                    // A cell whose clip collapses to zero width or height is skipped whole, so
                    // nothing is pushed and its content is not drawn.
                    if (cellBounds.Width == 0 || cellBounds.Height == 0)
                        continue;
                    // The push and pop bracket the recursion, so nested draws see this cell's clip
                    // at the top of the stack.
                    ClipBoundsContainer.Push(cellBounds);
                    Draw(ltWidget, isHaveToInitLayoutInfo);
                    ClipBoundsContainer.Pop();
                }
                else if (ltWidget != null && para != null && !para.IsInCell && para.ParagraphFormat.IsFrame && !(ownerWidget is WParagraph))
                {
                    RectangleF ltWidgetBounds = ltWidget.Bounds;
                    WParagraphFormat paraFormat = para.ParagraphFormat;
                    ParagraphLayoutInfo paraLayoutInfo = ltWidget.Widget.LayoutInfo as ParagraphLayoutInfo;
                    if (!ltWidgetBounds.IsEmpty
                        && ((paraFormat.FrameHeight != 0 || paraFormat.FrameWidth != 0)
                        && (paraLayoutInfo != null)))
                    {
                        // The tallest widget is looked up from the first child, so this path
                        // expects at least one child. A null result passes 0 as the height.
                        LayoutedWidget maxHeightWidget = GetMaximumHeightWidget(ltWidget.ChildWidgets[0]);
                        RectangleF frameClipBounds = layoutedWidget.GetFrameClipBounds(ltWidgetBounds,
                            paraFormat, paraLayoutInfo, maxHeightWidget == null ? 0 : maxHeightWidget.Bounds.Height);
                        frameClipBounds = UpdateClipBounds(frameClipBounds, false);
                        frameClipBounds = GetClipBounds(frameClipBounds, frameClipBounds.Width, 0);
                        // A frame clip with zero width skips the whole frame paragraph.
                        if (frameClipBounds.Width == 0)
                            continue;

                        ClipBoundsContainer.Push(frameClipBounds);
                        Draw(ltWidget, isHaveToInitLayoutInfo);
                        ClipBoundsContainer.Pop();
                    }
                    else
                    {
                        Draw(ltWidget, isHaveToInitLayoutInfo);
                    }
                }
                else if (ltWidget != null)
                {
                    // Content inside a text box, shape or child shape is drawn with the owner's
                    // rotation and flip values. Text boxes take the rotation from their shape when
                    // one exists, otherwise from their format.
                    if (ownerWidget is WTextBox || ownerWidget is Shape || ownerWidget is ChildShape)
                    {
                        float rotation = 0.0f;
                        bool flipH = false;
                        bool flipV = false;
                        if (ownerWidget is WTextBox)
                        {
                            WTextBox table = ownerWidget as WTextBox;
                            rotation = table.Shape != null ? table.Shape.Rotation : table.TextBoxFormat.Rotation;
                            flipH = table.TextBoxFormat.FlipHorizontal;
                            flipV = table.TextBoxFormat.FlipVertical;
                        }
                        else if (ownerWidget is Shape)
                        {
                            Shape shape = ownerWidget as Shape;
                            rotation = shape.Rotation;
                            flipH = shape.FlipHorizontal;
                            flipV = shape.FlipVertical;
                        }
                        else if (ownerWidget is ChildShape)
                        {
                            ChildShape childShape = ownerWidget as ChildShape;
                            rotation = childShape.RotationToRender;
                            flipH = childShape.FlipHorizantalToRender;
                            flipV = childShape.FlipVerticalToRender;
                        }
                        // The test amounts to "rotated or flipped". While the child draws,
                        // m_rotateTransform holds the parent's bounds, and it is reset to an empty
                        // rectangle right after so later siblings are not affected.
                        if (rotation != 0 || (rotation == 0 && (flipH || flipV)))
                        {
                            m_rotateTransform = new RectangleF(layoutedWidget.Bounds.X, layoutedWidget.Bounds.Y, layoutedWidget.Bounds.Width, layoutedWidget.Bounds.Height);
                            Draw(ltWidget, isHaveToInitLayoutInfo);
                            m_rotateTransform = new RectangleF();
                        }
                        else
                            Draw(ltWidget, isHaveToInitLayoutInfo);
                    }
                    else
                        Draw(ltWidget, isHaveToInitLayoutInfo);
                    // After a shape-like item is drawn, currParagraph points to its owning
                    // paragraph. TransformGraphics reads it later for clipping.
                    if (ltWidget.Widget is Shape || ltWidget.Widget is WTextBox || (ltWidget.Widget is GroupShape) || ltWidget.Widget is ChildShape)
                        currParagraph = (ltWidget.Widget as ParagraphItem).OwnerParagraph;
                    // After drawing a line-level widget, any pending underline or strikethrough is
                    // flushed, so decorations are painted over that line's text.
                    if (IsLineItemDrawn(ltWidget) && (underLineValues != null || strikeThroughValues != null))
                    {
                        // Trailing-space trimming applies only when the last item is a text run or
                        // split string with positive width, the line is neither a right-to-left
                        // paragraph nor holds any bidi run, and this child is not the parent's
                        // last child.
                        LayoutedWidget lastLtWidget = ltWidget.ChildWidgets[ltWidget.ChildWidgets.Count - 1];
                        if (lastLtWidget.Widget is WTextRange || lastLtWidget.Widget is SplitStringWidget)
                        {
                            if (!IsRTLParaLine(ltWidget) && !HasTextRangeBidi(ltWidget.ChildWidgets) && lastLtWidget.Bounds.Width > 0)
                            {
                                WTextRange textRange = lastLtWidget.Widget is WTextRange ? (WTextRange)lastLtWidget.Widget : (lastLtWidget.Widget as SplitStringWidget).RealStringWidget as WTextRange;
                                if (textRange != null && index != count - 1)
                                {
                                    WCharacterFormat key = null;
                                    float spaceEndsWidth = 0;
                                    // Underline styles None and Words are excluded from trimming.
                                    if (this.underLineValues != null && this.underLineValues.Count > 0 && textRange.CharacterFormat.UnderlineStyle != UnderlineStyle.None && textRange.CharacterFormat.UnderlineStyle != UnderlineStyle.Words)
                                    {
                                        // The loop leaves key at the last key enumerated, and only
                                        // that format's last rectangle is trimmed.
                                        foreach (WCharacterFormat charFormat in underLineValues.Keys)
                                            key = charFormat;
                                        RectangleF bounds = underLineValues[key][underLineValues[key].Count - 1];
                                        string text = lastLtWidget.Widget is WTextRange ? textRange.Text : (lastLtWidget.Widget as SplitStringWidget).SplittedText;
                                        spaceEndsWidth = GetSpaceWidthAtEndFromText(textRange, text);
                                        // Example: an underline 40 wide whose text ends in spaces
                                        // measuring 6 becomes 34. If it reaches exactly 0, that
                                        // rectangle is dropped, or the whole key when it was the
                                        // format's only rectangle.
                                        if (spaceEndsWidth > 0)
                                        {
                                            bounds.Width -= spaceEndsWidth;
                                            if (bounds.Width == 0)
                                            {
                                                List<RectangleF> underlines = underLineValues[key];
                                                if (underlines.Count > 1)
                                                    underlines.RemoveAt(underlines.Count - 1);
                                                else
                                                    this.underLineValues.Remove(key);
                                            }
                                            else
                                                underLineValues[key][underLineValues[key].Count - 1] = bounds;
                                        }
                                    }
                                    // Strikethrough keeps one rectangle per format. Its trimming
                                    // runs only when the run is struck out or double-struck, and a
                                    // width of exactly 0 removes the format's entry.
                                    if (strikeThroughValues != null && strikeThroughValues.Count > 0)
                                    {
                                        if (textRange.CharacterFormat.Strikeout || textRange.CharacterFormat.DoubleStrike)
                                        {
                                            foreach (WCharacterFormat charFormat in strikeThroughValues.Keys)
                                                key = charFormat;
                                            RectangleF bounds = strikeThroughValues[key];
                                            string text = lastLtWidget.Widget is WTextRange ? textRange.Text : (lastLtWidget.Widget as SplitStringWidget).SplittedText;
                                            spaceEndsWidth = GetSpaceWidthAtEndFromText(textRange, text);
                                            if (spaceEndsWidth > 0)
                                            {
                                                bounds.Width -= spaceEndsWidth;
                                                if (bounds.Width == 0)
                                                    strikeThroughValues.Remove(key);
                                                else
                                                    strikeThroughValues[key] = bounds;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // DrawLine paints and then empties both collections.
                        DrawLine(underLineValues, strikeThroughValues, ltWidget);
                    }
                }
                else
                    Trace.WriteLine("object is null", "LayoutedWidget.Draw()");
            }
            // The border pass runs after all of the table's content has been drawn. Each row's
            // cells are reversed first when the table is right-to-left.
            if (layoutedWidget.Widget is WTable && layoutedWidget.ChildWidgets.Count > 0)
            {
                for (int index = 0; index < layoutedWidget.ChildWidgets.Count; index++)
                {
                    LayoutedWidget ltRow = layoutedWidget.ChildWidgets[index];
                    if ((layoutedWidget.Widget as WTable).TableFormat.Bidi)
                        ltRow.ChildWidgets.Reverse();
                    LayoutedWidget prevtLWidget = null;
                    // topBorder resets for every row. Across the row it adds up each drawn cell's
                    // UpdatedTopBorders values and passes the total to the next cell. Example: a
                    // first cell with top borders 0.5 and 1 gives the second cell topBorder 1.5.
                    float topBorder = 0;
                    for (int i = 0; i < ltRow.ChildWidgets.Count; i++)
                    {
                        LayoutedWidget ltWidget = ltRow.ChildWidgets[i];
                        WTableCell cell = GetCellWidget(ltWidget);
                        WTableRow row = GetOwnerLayoutedWidget(ltWidget) as WTableRow;
                        bool isRotation = false;
                        bool isNeedToClip = false;

                        if (cell != null)
                        {
                            // When the table sits in a text body, the search steps up one more
                            // owner to reach the enclosing text box or shape.
                            Entity textBoxOrShape = cell.OwnerRow.OwnerTable.Owner;
                            if (textBoxOrShape is WTextBody)
                                textBoxOrShape = textBoxOrShape.Owner;
                            // A rotation is applied only when the container's rotation is
                            // non-zero; flips alone do not set a transform here.
                            if (textBoxOrShape is WTextBox && (textBoxOrShape as WTextBox).TextBoxFormat.Rotation != 0)
                            {
                                isRotation = true;
                                WTextBoxFormat frmt = (textBoxOrShape as WTextBox).TextBoxFormat;
                                SetRotateTransform(m_rotateTransform, frmt.Rotation, frmt.FlipVertical, frmt.FlipHorizontal);
                            }
                            else if (textBoxOrShape is Shape && (textBoxOrShape as Shape).Rotation != 0)
                            {
                                Shape shape = textBoxOrShape as Shape;
                                isRotation = true;
                                SetRotateTransform(m_rotateTransform, shape.Rotation, shape.FlipVertical, shape.FlipHorizontal);
                            }
                            else if (textBoxOrShape is ChildShape && (textBoxOrShape as ChildShape).Rotation != 0)
                            {
                                ChildShape childshape = textBoxOrShape as ChildShape;
                                RectangleF layoutingBounds = childshape.TextLayoutingBounds;
                                // For a rectangle child shape, the laid-out content height
                                // replaces the stored layout height before rotating.
                                if (childshape.AutoShapeType == AutoShapeType.Rectangle)
                                    layoutingBounds.Height = GetLayoutedTextBoxContentHeight(ltWidget);
                                isRotation = true;
                                Rotate(childshape, childshape.Rotation, (childshape).FlipVertical, (childshape).FlipHorizantal, layoutingBounds);
                            }

                            // Borders are clipped to the innermost clip on the stack. Outside Word
                            // 2013 compatibility, a table inside a text box or shape has that clip
                            // narrowed by TextboxClipBounds first.
                            if (ClipBoundsContainer != null && ClipBoundsContainer.Count > 0)
                            {
                                isNeedToClip = true;
                                RectangleF rowBounds = ClipBoundsContainer.Peek();
                                if (row.Document.Settings.CompatibilityMode != CompatibilityMode.Word2013 && IsTableInTextBoxOrShape(ltWidget.Widget as Entity, false))
                                {
                                    WTable table = row.Owner as WTable;
                                    rowBounds = TextboxClipBounds(table, rowBounds);
                                }
                                // The clip grows by 0.2 on each side. Example: X=10, Width=100
                                // becomes X=9.8, Width=100.4.
                                if (rowBounds != RectangleF.Empty)
                                {
                                    //Expanded the clipping bounds to avoid the page splitting in between the rendered graphics.
                                    rowBounds.X -= 0.2f;
                                    rowBounds.Y -= 0.2f;
                                    rowBounds.Width += 0.4f;
                                    rowBounds.Height += 0.4f;
                                }
                                SetClip(rowBounds);
                            }
                            DrawCellBorders(cell, ltWidget, topBorder);
                            prevtLWidget = ltWidget;
                            CellLayoutInfo cellLayout = prevtLWidget.Widget.LayoutInfo as CellLayoutInfo;
                            var borders = new List<float>(cellLayout.UpdatedTopBorders.Values);
                            foreach (float topBor in borders)
                            {
                                topBorder += topBor;
                            }
                        }
                        // Transform and clip are reset per cell, and only when this cell set them.
                        if (isRotation)
                            ResetTransform();
                        if (isNeedToClip)
                            ResetClip();
                    }
                }
            }
            // For a non-table widget the top clip is popped whenever IsNeedToRemoveClipBounds says
            // so. For a table it is popped only when the first paragraph of its first cell is a
            // frame with a set width or height, which requires that cell and paragraph to exist.
            if (IsNeedToRemoveClipBounds(layoutedWidget.Widget))
            {
                if (layoutedWidget.Widget is WTable)
                {
                    WParagraphFormat format = (layoutedWidget.Widget as WTable).Rows[0].Cells[0].Paragraphs[0].ParagraphFormat;
                    if (format.FrameWidth != 0 || format.FrameHeight != 0)
                    {
                        ClipBoundsContainer.Pop();
                        return;
                    }
                }
                else
                    ClipBoundsContainer.Pop();
            }
        }
        /// <summary>
        /// Add floating items from table's position of shape
        /// </summary>
        private void AddFloatingItemsOfTable(LayoutedWidget layoutedWidget)
        {
            // Walks four levels: rows, then cells, then block widgets, then their children. A
            // nested table recurses and is itself registered if overlapped, and a block content
            // control is unwrapped one level before its children are scanned as paragraphs.
            if (layoutedWidget.Widget is WTable && layoutedWidget.ChildWidgets.Count > 0)
            {
                for (int index = 0; index < layoutedWidget.ChildWidgets.Count; index++)
                {
                    LayoutedWidget ltRow = layoutedWidget.ChildWidgets[index];

                    for (int i = 0; i < ltRow.ChildWidgets.Count; i++)
                    {
                        LayoutedWidget rltCellWidget = ltRow.ChildWidgets[i];

                        for (int j = 0; j < rltCellWidget.ChildWidgets.Count; j++)
                        {
                            LayoutedWidget rltBlockWidget = rltCellWidget.ChildWidgets[j];

                            for (int k = 0; k < rltBlockWidget.ChildWidgets.Count; k++)
                            {
                                LayoutedWidget rChildWidget = rltBlockWidget.ChildWidgets[k];
                                if (rChildWidget.Widget is WTable)
                                {
                                    AddFloatingItemsOfTable(rChildWidget);
                                    AddFloatingItemsInCollection(rChildWidget);
                                }
                                else if (rChildWidget.Widget is BlockContentControl)
                                {
                                    for (int iTempCounter = 0; iTempCounter < rChildWidget.ChildWidgets.Count; iTempCounter++)
                                    {
                                        LayoutedWidget rCWidget = rChildWidget.ChildWidgets[iTempCounter];
                                        IterateChildElements(rCWidget);
                                    }
                                }
                                else
                                {
                                    IterateChildElements(rChildWidget);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Help to iterate child elements
        /// </summary>
        private void IterateChildElements(LayoutedWidget para_LtWidget)
        {
            //Iterate the child elements
            for (int iLineCounter = 0; iLineCounter < para_LtWidget.ChildWidgets.Count; iLineCounter++)
            {
                // The outer level is treated as lines and the inner level as items. Every item
                // goes through the overlap check.
                LayoutedWidget rLineWidget = para_LtWidget.ChildWidgets[iLineCounter];
                for (int iLChildCounter = 0; iLChildCounter < rLineWidget.ChildWidgets.Count; iLChildCounter++)
                {
                    LayoutedWidget rChildLWidget = rLineWidget.ChildWidgets[iLChildCounter];
                    //Add the floating objects
                    AddFloatingItemsInCollection(rChildLWidget);
                }
            }
        }
        /// <summary>
        /// Add the floating objects
        /// </summary>
        private void AddFloatingItemsInCollection(LayoutedWidget ltWidget)
        {
            // Uses the same order-index dedupe and tag counting as Draw. It only registers the
            // widget and removes nothing from the tree.
            if (IsOverLappedShapeWidget(ltWidget))
            {
                int index = GetOrderIndex(ltWidget.Widget);
                if (!this.OverLappedShapeWidgets.ContainsKey(index))
                {
                    OverLappedShapeWidgets.Add(index, ltWidget);
                    if (AutoTag)
                    {
                        AutoTagIndex.Add(index, ++autoTagCount);
                    }
                }
            }
        }
        /// <summary>
        /// Gets the trailing-space width as the measured width of the full text minus the width
        /// after TrimEnd. Example: "ab  " measuring 30 with "ab" measuring 20 gives 10. Text not
        /// ending in a space, or a trimmed text that is not narrower, gives 0.
        /// </summary>
        private float GetSpaceWidthAtEndFromText(WTextRange textRange, string text)
        {
            //For highlighting and background color spaces at the end should not in the highlight.
            // To achieve this, space widths at end are minused.
            if (text.EndsWith(" "))
            {
                SizeF textSize = MeasureTextRange(textRange, text);
                float textWidth = textSize.Width;
                string textCut = text.TrimEnd();
                float textWidthCut = MeasureTextRange(textRange, textCut).Width;
                if (textWidth > textWidthCut)
                {
                    return textWidth - textWidthCut; ;
                }
            }
            return 0;
        }

        /// <summary>
        /// Reads the paragraph's Bidi flag, either directly or through a split container's real
        /// paragraph. Any other widget counts as left-to-right.
        /// </summary>
        private bool IsRTLParaLine(LayoutedWidget lineWidget)
        {
            bool isRTLLine = false;
            if (lineWidget.Widget is WParagraph || (lineWidget.Widget is SplitWidgetContainer && (lineWidget.Widget as SplitWidgetContainer).RealWidgetContainer is WParagraph))
            {
                if (lineWidget.Widget is WParagraph)
                {
                    WParagraph paraowner = lineWidget.Widget as WParagraph;
                    isRTLLine = paraowner.ParagraphFormat.Bidi;
                }
                else
                {
                    isRTLLine = ((lineWidget.Widget as SplitWidgetContainer).RealWidgetContainer as WParagraph).ParagraphFormat.Bidi;
                }
            }
            return isRTLLine;
        }

        /// <summary>
        /// Returns true at the first text run, or split string resolved to its real run, whose
        /// character format is bidi.
        /// </summary>
        private bool HasTextRangeBidi(LayoutedWidgetList layoutedWidgets)
        {
            foreach (LayoutedWidget childWidget in layoutedWidgets)
            {
                if (childWidget.Widget is WTextRange || childWidget.Widget is SplitStringWidget)
                {
                    WTextRange textRange = childWidget.Widget is SplitStringWidget ? (childWidget.Widget as SplitStringWidget).RealStringWidget as WTextRange : childWidget.Widget as WTextRange;
                    if (textRange.CharacterFormat.Bidi)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True only for a paragraph, or a split container of one, whose first child is a paragraph
        /// item or split string. That pattern marks a line-level widget; an empty child list gives
        /// false.
        /// </summary>
        private bool IsLineItemDrawn(LayoutedWidget ltWidget)
        {
            if (ltWidget.ChildWidgets.Count > 0)
            {
                if ((ltWidget.Widget is WParagraph) && (ltWidget.ChildWidgets[0].Widget is ParagraphItem || ltWidget.ChildWidgets[0].Widget is SplitStringWidget)
                    || ltWidget.Widget is SplitWidgetContainer && ((ltWidget.Widget as SplitWidgetContainer).RealWidgetContainer is WParagraph)
                    && (ltWidget.ChildWidgets[0].Widget is ParagraphItem || ltWidget.ChildWidgets[0].Widget is SplitStringWidget))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Each character format gets its own transform and clip. All of its rectangles are drawn
        /// before the transform and clip are reset.
        /// </summary>
        private void DrawLine(Dictionary<WCharacterFormat, List<RectangleF>> underLineValues, Dictionary<WCharacterFormat, RectangleF> strikeThroughValues, LayoutedWidget ltWidget)
        {
            if (underLineValues != null)
            {
                foreach (KeyValuePair<WCharacterFormat, List<RectangleF>> pair in underLineValues)
                {
                    List<RectangleF> values = pair.Value;
                    WCharacterFormat characterFormat = pair.Key;
                    bool isNeedToScale = false;
                    TransformGraphics(characterFormat, ref isNeedToScale, ltWidget);
                    foreach (RectangleF bounds in values)
                    {
                        DrawUnderLine(characterFormat, bounds);
                    }
                    ResetTransform();
                    ResetClip();
                }
                // Clear empties the caller's dictionaries. Setting the parameters to null changes
                // only the local copies of the references, so the caller's fields stay as empty
                // dictionaries.
                underLineValues.Clear();
                underLineValues = null;
            }
            if (strikeThroughValues != null)
            {
                foreach (KeyValuePair<WCharacterFormat, RectangleF> pair in strikeThroughValues)
                {
                    RectangleF bounds = pair.Value;
                    WCharacterFormat characterFormat = pair.Key;
                    bool isNeedToScale = false;
                    TransformGraphics(characterFormat, ref isNeedToScale, ltWidget);
                    DrawStrikeThrough(characterFormat, bounds);
                    ResetTransform();
                    ResetClip();
                }
                strikeThroughValues.Clear();
                strikeThroughValues = null;
            }
        }
        /// <summary>
        /// Sets up the transform and clip for drawing one character format's decorations on the
        /// line in ltWidget. Rotation comes from the enclosing text box or shape, and scaling from
        /// the format's Scaling percentage.
        /// </summary>
        void TransformGraphics(WCharacterFormat characterFormat, ref bool isNeedToScale, LayoutedWidget ltWidget)
        {
            // isNeedToScale ends true for any Scaling other than 100.
            float scale = characterFormat.Scaling;

            //When the scale value is 100%, The scale is not needed.
            isNeedToScale = scale != 100 && (scale >= 1 || scale <= 600);

            // The percentage becomes a factor, and 0 falls back to 1. Example: 150 becomes 1.5.
            scale = scale / 100f;
            if (scale == 0)
                scale = 1f;

            PointF center = PointF.Empty;
            float rotationAngle = 0;
            float shapeRotation = 0.0f;
            bool isflipV = false;
            bool isflipH = false;
            bool isWrappNone = false;
            bool isVert = false;
            TextWrappingStyle textWrappingStyle = TextWrappingStyle.Square;
            WTextRange textRange = characterFormat.OwnerBase is WTextRange ? characterFormat.OwnerBase as WTextRange : null;
            WSymbol symbol = characterFormat.OwnerBase is WSymbol ? characterFormat.OwnerBase as WSymbol : null;

            GetTextboxOrShapesRotationValue(ref shapeRotation, ref isflipV, ref isflipH, ref isWrappNone, ref textWrappingStyle, ref isVert, textRange);
            // The transform is reset before the rotation is applied, so earlier formats leave no
            // rotation behind. Vertical text then adjusts the center and angle used by scaling.
            ResetTransform();
            Rotate(shapeRotation, ref isflipH, ref isflipV, textWrappingStyle, isWrappNone, isNeedToScale, ref rotationAngle);
            if ((textRange != null && textRange.m_layoutInfo != null && textRange.m_layoutInfo.IsVerticalText) || (symbol != null && symbol.m_layoutInfo != null && symbol.m_layoutInfo.IsVerticalText))
                TransformGraphicsPosition(ltWidget, isNeedToScale, ref center, ref rotationAngle, currParagraph);
            if (isNeedToScale)
            {
                ScaleTransformMatrix(scale, center, rotationAngle, isflipH, isflipV);
            }
            RectangleF ltWidgetBounds = ltWidget.Bounds;
            // The clip starts from the line widget's own bounds. IsNeedToClip gives the initial
            // decision.
            var currTopPosition = GetClipTopPosition(ltWidgetBounds, false);
            RectangleF clipBounds = GetClipBounds(ltWidgetBounds, ltWidgetBounds.Width, currTopPosition);
            bool isNeedToClip = IsNeedToClip(clipBounds);
            //For TextBox's and Floting paragraph members.
            if (ClipBoundsContainer != null && ClipBoundsContainer.Count > 0)
            {
                RectangleF top = ClipBoundsContainer.Peek();
                if (currParagraph != null && currParagraph.GetOwnerEntity() is WTextBox)
                {
                    WParagraph ownerPara = (currParagraph.GetOwnerEntity() as WTextBox).OwnerParagraph;
                    if (ownerPara != null && ownerPara.ParagraphFormat.IsInFrame())
                    {
                        LayoutedWidget textboxWidget = GetTextBoxWidget(ltWidget);
                        top = textboxWidget != null ? textboxWidget.Bounds : top;
                    }
                    isNeedToClip = !currParagraph.IsInCell && (Math.Round(clipBounds.Bottom, 2) >= Math.Round(top.Bottom, 2) || clipBounds.X < top.X);
                }
            }
            if (isNeedToClip)
            {
                // With a positive top position, the line's own clip is adjusted; otherwise the
                // innermost stacked clip is used as is.
                if (currTopPosition > 0)
                {
                    clipBounds = UpdateClipBounds(clipBounds, false);
                }
                else
                {
                    clipBounds = ClipBoundsContainer.Peek();
                }
                // Only X and width are divided by the factor, matching a horizontal-only scale.
                // Example: factor 2 turns X=100, Width=50 into X=50, Width=25.
                if (isNeedToScale)
                {
                    clipBounds = new RectangleF(clipBounds.X / scale, clipBounds.Y, clipBounds.Width / scale, clipBounds.Height);
                }
                SetClip(clipBounds);
            }
            else
            {
                // Without an overflow, a clip is still set when the top position is positive.
                if (currTopPosition > 0)
                {
                    if (isNeedToScale)
                    {
                        clipBounds = new RectangleF(clipBounds.X / scale, clipBounds.Y, clipBounds.Width / scale, clipBounds.Height);
                    }
                    SetClip(clipBounds);
                }
            }
        }
    }
}
