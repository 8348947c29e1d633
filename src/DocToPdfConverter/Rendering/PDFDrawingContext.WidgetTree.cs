/*
 * Renders a tree of laid-out widgets to PDF by drawing each widget and then walking its children,
 * choosing a path by the child's owner: table rows, right-to-left tables, cells clipped to their
 * margins, framed paragraphs, rotated or flipped text boxes and shapes, and plain items.
 * Overlapped shapes are moved into OverLappedShapeWidgets, keyed by order index, and behind-text
 * items are removed from the tree, so the normal pass does not draw them; tables are searched for
 * nested floating items as well. After a paragraph line is drawn, the collected underline and
 * strike-through rectangles lose the width of trailing spaces and are then drawn by DrawLine. When
 * AutoTag is on, paragraph tags and the pdfStructureTable stack are set and popped around the
 * drawing. Table cell borders are drawn after all contents, under any rotation and clip that
 * applies, and a clip bound is popped at the end when IsNeedToRemoveClipBounds says so.
 */
#region Namespaces


using System;
using System.Drawing;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Interactive;
using Syncfusion.DocToPDFConverter;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.Layouting;
using System.Collections.Generic;
#endregion
namespace Syncfusion.DocToPdfConverter.Rendering
{
    internal partial class PDFDrawingContext : DocumentLayouter
    {
        #region Methods

        /// <summary>
        /// Draw the items in a textbody.
        /// </summary>
        internal void Draw(LayoutedWidget layoutedWidget, bool isHaveToInitLayoutInfo)
        {
            // A skipped widget returns before any tagging or drawing, so none of its children are
            // visited either.
            if (IsNeedToSkip(layoutedWidget.Widget))
                return;

            // Only one of these flags is set, depending on IsTextRange(paragraph): either the tag
            // is reset after all children are drawn, or an empty string is drawn right after the
            // widget itself.
            bool isNeedToRestTag = false;
            bool isNeedToDrawEmptyString = false;
            if (AutoTag)
            {
                WParagraph paragraph = GetOwnerParagraph(layoutedWidget);
                // A paragraph structure element is made only when the widget belongs to a
                // paragraph, its first child belongs to that same paragraph and has children, and
                // that first grandchild is not a column break; a line that starts with a column
                // Break gets no tag.
                if (paragraph != null && layoutedWidget.ChildWidgets.Count > 0 && GetOwnerParagraph(layoutedWidget.ChildWidgets[0]) == paragraph
                    && layoutedWidget.ChildWidgets[0].ChildWidgets.Count > 0 && (!(layoutedWidget.ChildWidgets[0].ChildWidgets[0].Widget is Break) || (layoutedWidget.ChildWidgets[0].ChildWidgets[0].Widget as Break).BreakType != BreakType.ColumnBreak))
                {
                    PdfStructureElement element = CreatePdfStructureElement(paragraph, layoutedWidget);
                    PDFGraphics.SetTag(element);
                    if (IsTextRange(paragraph))
                        isNeedToRestTag = true;
                    else
                        isNeedToDrawEmptyString = true;
                }
            }

            // The widget itself is drawn before its children, so the children are painted over it.
            Draw(layoutedWidget.Widget, layoutedWidget);

            // Paragraph items, and split strings whose real widget is an Entity, have their
            // bookmark target position and bookmark reference link recorded from these layout
            // bounds; any other widget gives null and is skipped.
            Entity entity = layoutedWidget.Widget is ParagraphItem ? (layoutedWidget.Widget as Entity) : (layoutedWidget.Widget is SplitStringWidget ? (layoutedWidget.Widget as SplitStringWidget).RealStringWidget as Entity : null);
            if (entity != null)
            {
                UpdateBookmarkTargetPosition(entity, layoutedWidget);
                CreateBookmarkRerefeceLink(entity, layoutedWidget);
            }
            if (AutoTag)
            {
                if (isNeedToDrawEmptyString)
                {
                    // The owner paragraph is looked up again here, and the empty string is drawn
                    // after the widget but before its children.
                    WParagraph paragraph = GetOwnerParagraph(layoutedWidget);
                    DrawEmptyString(layoutedWidget, paragraph);
                }
            }
            // count is cached and adjusted by hand because children are removed inside the loop;
            // after RemoveAt, index-- makes the next pass read the same slot, which now holds the
            // following child.
            for (int index = 0, count = layoutedWidget.ChildWidgets.Count; index < count; index++)
            {
                LayoutedWidget currWidget = layoutedWidget.ChildWidgets[index];
                // These three lookups decide which branch below handles the child.
                Entity ownerWidget = GetOwnerLayoutedWidget(currWidget);
                WParagraph ownerParagraph = GetParagraphWidget(currWidget);
                WTableCell cellWidget = GetCellWidget(currWidget);
                if (AutoTag)
                {
                    // The structure element made here for a row or a table is later popped from
                    // pdfStructureTable in the matching branch.
                    if (currWidget != null)
                        CreatePdfStructureElement(currWidget, ownerWidget, cellWidget);
                }
                // Overlapped shapes are held back from the normal pass and stored once per order
                // index; a later widget with an index that is already stored is not added, and the
                // first one stays.
                if (IsOverLappedShapeWidget(currWidget))
                {
                    int index1 = GetOrderIndex(currWidget.Widget);

                    if (!OverLappedShapeWidgets.ContainsKey(index1))
                    {
                        OverLappedShapeWidgets.Add(index1, currWidget);
                        // For a floating table, the overlapped items nested in its cells are
                        // collected as well, so they join the held-back set.
                        if (currWidget.Widget is WTable)
                            AddFloatingItemsOfTable(currWidget);
                        if (AutoTag)
                        {
                            // The counter is incremented before it is stored, so each newly
                            // held-back index gets a value one higher than the one before it.
                            AutoTagIndex.Add(index1, autoTagCount += 1);
                        }
                    }

                    if (currWidget.Widget is WPicture)
                    {
                        WPicture pic = currWidget.Widget as WPicture;
                        // A hyperlink is attached only while currHyperlink is set by earlier
                        // drawing.
                        if (currHyperlink != null)
                            AddHyperLink(pic, currWidget);
                    }

                    // Non-table overlapped items are taken out of the tree; a table stays among
                    // the children, but this branch does not draw it.
                    if (!(currWidget.Widget is WTable))
                    {
                        layoutedWidget.ChildWidgets.RemoveAt(index);
                        index--;
                        count--;
                    }
                }
                else if (currWidget.IsBehindWidget())
                {
                    // Behind-text items get the same hyperlink handling and are always removed
                    // from the tree, and their layout info is reset through InitLayoutInfoAll when
                    // isHaveToInitLayoutInfo is set.
                    if (currWidget.Widget is WPicture)
                    {
                        WPicture pic = currWidget.Widget as WPicture;
                        if (currHyperlink != null)
                            AddHyperLink(pic, currWidget);
                    }
                    layoutedWidget.ChildWidgets.RemoveAt(index);
                    if (isHaveToInitLayoutInfo)
                        currWidget.InitLayoutInfoAll();
                    index--;
                    count--;
                }
                else if (ownerWidget is WTableRow)
                {
                    // The row is drawn recursively, then the structure element for it is popped so
                    // the tag stack stays paired.
                    Draw(currWidget, isHaveToInitLayoutInfo);
                    if (AutoTag)
                        pdfStructureTable.Pop();
                }
                else if (ownerWidget is WTable && (ownerWidget as WTable).TableFormat.Bidi && currWidget.Widget is WTableRow)
                {
                    // For a right-to-left table the row's cells are reversed in place before
                    // drawing, so they are painted from right to left; this order stays in the
                    // tree after the call.
                    currWidget.ChildWidgets.Reverse();
                    Draw(currWidget, isHaveToInitLayoutInfo);
                    if (AutoTag)
                        pdfStructureTable.Pop();
                }
                else if (cellWidget != null && ownerWidget is WTableCell)
                {
                    // The cell clip is the cell bounds widened by its margins, using Left and
                    // Right, or Bottom and Top when the text is vertical. For example, X=100,
                    // Width=50, Left=5, Right=5 gives a clip from X=95 that is 60 wide.
                    Spacings spacings = (currWidget.Widget.LayoutInfo as CellLayoutInfo).Margins;
                    RectangleF rect;

                    if (cellWidget.m_layoutInfo.IsVerticalText)
                    {
                        rect = new RectangleF(currWidget.Bounds.X - spacings.Bottom, currWidget.Bounds.Y,
                        currWidget.Bounds.Width + spacings.Top + spacings.Bottom, currWidget.Bounds.Height);
                    }
                    else
                    {
                        rect = new RectangleF(currWidget.Bounds.X - spacings.Left, currWidget.Bounds.Y,
                       currWidget.Bounds.Width + spacings.Left + spacings.Right, currWidget.Bounds.Height);
                    }

                    // This vertical-text flag comes from the owning cell's layout info, not from
                    // the cellWidget checked above.
                    bool IsVerticalText = (ownerWidget as IWidget).LayoutInfo.IsVerticalText;
                    rect = UpdateClipBounds(rect, IsVerticalText);
                    // A clip with zero width or zero height skips drawing the cell's content
                    // entirely.
                    if (!(rect.Width == 0 || rect.Height == 0))
                    {
                        // The clip is pushed only for this recursive draw, so nested drawing sees
                        // it on top of the stack and the outer clip returns afterwards.
                        ClipBoundsContainer.Push(rect);
                        Draw(currWidget, isHaveToInitLayoutInfo);
                        ClipBoundsContainer.Pop();
                    }
                }
                else
                {
                    // This branch handles framed paragraphs outside table cells when the owner
                    // itself is not a paragraph.
                    if (currWidget != null && ownerParagraph != null && !ownerParagraph.IsInCell && ownerParagraph.ParagraphFormat.IsFrame && !(ownerWidget is WParagraph))
                    {
                        RectangleF bounds = currWidget.Bounds;
                        WParagraphFormat paraFormat = ownerParagraph.ParagraphFormat;
                        ParagraphLayoutInfo paragraphInfo = currWidget.Widget.LayoutInfo as ParagraphLayoutInfo;
                        // The child is clipped to its frame only when its bounds are not empty,
                        // the frame has an explicit width or height, and paragraph layout info
                        // exists; otherwise it is drawn unclipped.
                        if (!bounds.IsEmpty && (paraFormat.FrameHeight != 0f || paraFormat.FrameWidth != 0f) && paragraphInfo != null)
                        {
                            // The tallest widget in the first child line gives the height passed
                            // to GetFrameClipBounds, or 0 when none is found.
                            LayoutedWidget maxHeightWidget = GetMaximumHeightWidget(currWidget.ChildWidgets[0]);

                            RectangleF rect = layoutedWidget.GetFrameClipBounds(bounds, paraFormat, paragraphInfo, maxHeightWidget != null ? maxHeightWidget.Bounds.Height : 0f);
                            rect = UpdateClipBounds(rect, false);
                            rect = GetClipBounds(rect, rect.Width, 0f);
                            // When the final clip width is 0, nothing is drawn for this framed
                            // child.
                            if (rect.Width != 0)
                            {
                                ClipBoundsContainer.Push(rect);
                                Draw(currWidget, isHaveToInitLayoutInfo);
                                ClipBoundsContainer.Pop();
                                continue;
                            }
                        }
                        else
                            Draw(currWidget, isHaveToInitLayoutInfo);
                    }
                    else if (currWidget != null)
                    {
                        // Text boxes, shapes and child shapes may be rotated or flipped, so their
                        // rotation and flip values are read from the owner before the child is
                        // drawn.
                        if (ownerWidget is WTextBox || ownerWidget is Shape || ownerWidget is ChildShape)
                        {
                            float rotationAngle = 0;
                            bool FlipHorizantal = false;
                            bool FlipVertical = false;
                            if (ownerWidget is WTextBox)
                            {
                                WTextBox textBox = ownerWidget as WTextBox;
                                // A text box takes its rotation from its Shape when it has one,
                                // and from TextBoxFormat otherwise.
                                rotationAngle = textBox.Shape != null ? textBox.Shape.Rotation : textBox.TextBoxFormat.Rotation;
                                FlipHorizantal = textBox.TextBoxFormat.FlipHorizontal;
                                FlipVertical = textBox.TextBoxFormat.FlipVertical;
                            }
                            else if (ownerWidget is Shape)
                            {
                                Shape shape = ownerWidget as Shape;
                                rotationAngle = shape.Rotation;
                                FlipHorizantal = shape.FlipHorizontal;
                                FlipVertical = shape.FlipVertical;
                            }
                            else if (ownerWidget is ChildShape)
                            {
                                ChildShape childShape = ownerWidget as ChildShape;
                                rotationAngle = childShape.RotationToRender;
                                FlipHorizantal = childShape.FlipHorizantalToRender;
                                FlipVertical = childShape.FlipVerticalToRender;
                            }
                            // This is true when there is any rotation or any flip.
                            // m_rotateTransform holds the parent's bounds only during this draw
                            // and is then reset to an empty rectangle; the cell border pass below
                            // also reads it.
                            if (rotationAngle != 0 || rotationAngle == 0 && (FlipHorizantal || FlipVertical))
                            {
                                m_rotateTransform = new RectangleF(layoutedWidget.Bounds.X, layoutedWidget.Bounds.Y, layoutedWidget.Bounds.Width, layoutedWidget.Bounds.Height);
                                Draw(currWidget, isHaveToInitLayoutInfo);
                                m_rotateTransform = new RectangleF();
                            }
                            else
                            {
                                Draw(currWidget, isHaveToInitLayoutInfo);
                            }
                        }
                        else
                            Draw(currWidget, isHaveToInitLayoutInfo);

                        if (currWidget.Widget is Shape || currWidget.Widget is WTextBox || currWidget.Widget is GroupShape || currWidget.Widget is ChildShape)
                        {
                            // After a shape, text box, group shape or child shape is drawn,
                            // currParagraph is set to that item's owner paragraph.
                            currParagraph = (currWidget.Widget as ParagraphItem).OwnerParagraph;
                        }
                        // Underlines and strike-throughs collected while drawing a paragraph line
                        // are flushed once the line, whose first child is an inline item or split
                        // string, has been drawn.
                        if (IsLineItemDrawn(currWidget) && (underLineValues != null || strikeThroughValues != null))
                        {
                            // The last child of the line is the one whose trailing space width may
                            // need to be removed from the line decoration.
                            LayoutedWidget lastTextRangeChild = currWidget.ChildWidgets[currWidget.ChildWidgets.Count - 1];
                            //To calculate and remove additional width of last space in text range bounds which is added at get line width in layouting level.
                            if ((lastTextRangeChild.Widget is WTextRange || lastTextRangeChild.Widget is SplitStringWidget) && !IsRTLParaLine(currWidget) && !HasTextRangeBidi(currWidget.ChildWidgets))
                            {
                                // Zero-width runs and the last child of this parent keep their
                                // full decoration width.
                                if (lastTextRangeChild.Bounds.Width > 0 && index != count - 1)
                                {
                                    WTextRange textRange = lastTextRangeChild.Widget is WTextRange ? (lastTextRangeChild.Widget as WTextRange) : (lastTextRangeChild.Widget as SplitStringWidget).RealStringWidget as WTextRange;
                                    if (textRange != null)
                                    {
                                        WCharacterFormat wCharacterFormat = null;
                                        float SpaceWidth = 0;
                                        if (underLineValues != null && underLineValues.Count != 0)
                                        {
                                            if (!((textRange.CharacterFormat.UnderlineStyle == UnderlineStyle.None) || (textRange.CharacterFormat.UnderlineStyle == UnderlineStyle.Words)))
                                            {
                                                // This loop leaves wCharacterFormat set to the last
                                                // key in the dictionary's order, and only the last
                                                // rectangle of that format is trimmed.
                                                foreach (WCharacterFormat key in underLineValues.Keys)
                                                {
                                                    wCharacterFormat = key;
                                                }
                                                RectangleF rect = underLineValues[wCharacterFormat][underLineValues[wCharacterFormat].Count - 1];
                                                string splittedText = lastTextRangeChild.Widget is WTextRange ? textRange.Text : (lastTextRangeChild.Widget as SplitStringWidget).SplittedText;
                                                // For example, if "word " measures 40 and "word"
                                                // measures 35, SpaceWidth is 5 and an underline 60
                                                // wide becomes 55.
                                                SpaceWidth = GetSpaceWidthAtEndFromText(textRange, splittedText);
                                                if (SpaceWidth > 0)
                                                {
                                                    rect.Width -= SpaceWidth;
                                                    // When trimming leaves exactly zero width, the
                                                    // rectangle is dropped, and when it was the only
                                                    // one, the whole format entry is removed.
                                                    if (rect.Width == 0)
                                                    {
                                                        List<RectangleF> rectList = underLineValues[wCharacterFormat];
                                                        if (rectList.Count > 1)
                                                        {
                                                            rectList.RemoveAt(rectList.Count - 1);
                                                        }
                                                        else
                                                            underLineValues.Remove(wCharacterFormat);
                                                    }
                                                    else
                                                        underLineValues[wCharacterFormat][underLineValues[wCharacterFormat].Count - 1] = rect;
                                                }
                                            }
                                        }

                                        // A strike-through keeps a single rectangle per format,
                                        // and it is trimmed the same way when the last run is
                                        // struck out or double struck.
                                        if (strikeThroughValues != null && strikeThroughValues.Count != 0 && (textRange.CharacterFormat.Strikeout || textRange.CharacterFormat.DoubleStrike))
                                        {
                                            foreach (WCharacterFormat key in strikeThroughValues.Keys)
                                            {
                                                wCharacterFormat = key;
                                            }
                                            RectangleF rect = strikeThroughValues[wCharacterFormat];
                                            string splittedText = lastTextRangeChild.Widget is WTextRange ? textRange.Text : (lastTextRangeChild.Widget as SplitStringWidget).SplittedText;
                                            SpaceWidth = GetSpaceWidthAtEndFromText(textRange, splittedText);
                                            if (SpaceWidth > 0)
                                            {
                                                rect.Width -= SpaceWidth;
                                                if (rect.Width == 0)
                                                    strikeThroughValues.Remove(wCharacterFormat);
                                                else
                                                    strikeThroughValues[wCharacterFormat] = rect;
                                            }
                                        }
                                    }
                                }
                            }
                            // DrawLine draws every collected rectangle and then empties both
                            // dictionaries.
                            DrawLine(underLineValues, strikeThroughValues, currWidget);
                        }

                        if (AutoTag)
                        {
                            // Rows and tables drawn through this general path pop their structure
                            // element here. When the table stack is empty it is set to null, so
                            // the next table starts a new one.
                            if (currWidget.Widget is WTableRow)
                                pdfStructureTable.Pop();
                            else if (currWidget.Widget is WTable)
                            {
                                pdfStructureTable.Pop();
                                if (pdfStructureTable.Count == 0)
                                {
                                    pdfStructureTable.Clear();
                                    pdfStructureTable = null;
                                }
                            }
                        }
                    }

                }
            }
            if (AutoTag)
            {
                // The paragraph tag is reset only after all children are drawn, so their content
                // falls inside it.
                if (isNeedToRestTag)
                    PDFGraphics.ReSetTag();
            }
            // Cell borders are drawn in a second pass after all table contents, so they are
            // painted over cell shading and text.
            if (layoutedWidget.Widget is WTable && layoutedWidget.ChildWidgets.Count > 0)
            {
                for (int i = 0; i < layoutedWidget.ChildWidgets.Count; i++)
                {
                    var tableRow = layoutedWidget.ChildWidgets[i];
                    //To check document is RTL and handle the cell print information in reverse order
                    if ((layoutedWidget.Widget as WTable).TableFormat.Bidi)
                        tableRow.ChildWidgets.Reverse();
                    LayoutedWidget prevChild = null;
                    // previousCellTopBorder adds up the UpdatedTopBorders values of every earlier
                    // cell in the row and starts again at 0 for each row. For example, if the
                    // first cell's values are 0.5 and 1, the second cell gets 1.5.
                    float previousCellTopBorder = 0f;
                    for (int j = 0; j < tableRow.ChildWidgets.Count; j++)
                    {
                        var currChild = tableRow.ChildWidgets[j];
                        WTableCell cellWidget = GetCellWidget(currChild);
                        WTableRow ownerRow = GetOwnerLayoutedWidget(currChild) as WTableRow;
                        bool isIWidgetSetRotation = false;
                        bool isClipBoundsSetted = false;
                        if (cellWidget != null)
                        {
                            // The table's owner is found by stepping over the text body, so a
                            // table inside a text box or shape reaches that container.
                            Entity owner = cellWidget.OwnerRow.OwnerTable.Owner;
                            if (owner is WTextBody)
                                owner = owner.Owner;
                            // Only a non-zero rotation sets a transform here; a flip on its own
                            // does not.
                            if (owner is WTextBox && (owner as WTextBox).TextBoxFormat.Rotation != 0)
                            {
                                isIWidgetSetRotation = true;
                                WTextBoxFormat textBoxFormat = (owner as WTextBox).TextBoxFormat;
                                SetRotateTransform(m_rotateTransform, textBoxFormat.Rotation, textBoxFormat.FlipVertical, textBoxFormat.FlipHorizontal);
                            }
                            else if (owner is Shape && (owner as Shape).Rotation != 0)
                            {
                                Shape shape = owner as Shape;
                                isIWidgetSetRotation = true;
                                SetRotateTransform(m_rotateTransform, shape.Rotation, shape.FlipVertical, shape.FlipHorizontal);
                            }
                            else if (owner is ChildShape && (owner as ChildShape).Rotation != 0)
                            {
                                ChildShape shape = owner as ChildShape;
                                RectangleF textLayoutingBounds = shape.TextLayoutingBounds;
                                // For a rectangle autoshape, the rotation bounds use the laid-out
                                // height of the text content instead of the shape's own text
                                // layout height.
                                if (shape.AutoShapeType == AutoShapeType.Rectangle)
                                    textLayoutingBounds.Height = GetLayoutedTextBoxContentHeight(currChild);
                                isIWidgetSetRotation = true;
                                Rotate(shape, shape.Rotation, shape.FlipVertical, shape.FlipHorizantal, textLayoutingBounds);
                            }
                            // The top clip bound is applied to the borders; outside Word 2013
                            // compatibility mode, it is narrowed for tables inside a text box or
                            // shape.
                            if (ClipBoundsContainer != null && ClipBoundsContainer.Count > 0)
                            {
                                isClipBoundsSetted = true;
                                RectangleF clipBounds = ClipBoundsContainer.Peek();
                                if (ownerRow.Document.Settings.CompatibilityMode != CompatibilityMode.Word2013 && this.IsTableInTextBoxOrShape(currChild.Widget as Entity, false))
                                {
                                    WTable tables = ownerRow.Owner as WTable;
                                    clipBounds = this.TextboxClipBounds(tables, clipBounds);
                                }
                                SetClip(clipBounds);
                            }

                            DrawCellBorders(cellWidget, currChild, previousCellTopBorder);

                            prevChild = currChild;
                            CellLayoutInfo cellInfo = prevChild.Widget.LayoutInfo as CellLayoutInfo;
                            List<float> sortedList = new List<float>(cellInfo.UpdatedTopBorders.Values);
                            foreach (float topBorder in sortedList)
                            {
                                previousCellTopBorder += topBorder;
                            }
                        }
                        // Transform and clip are reset after each cell, so they never carry over
                        // to the next cell's borders.
                        if (isIWidgetSetRotation)
                            ResetTransform();
                        if (isClipBoundsSetted)
                            ResetClip();
                    }
                }
            }
            // When a table's first cell starts with a paragraph that has a frame width or height,
            // the clip bound is popped and the method returns; otherwise the bound is popped the
            // same way.
            if (IsNeedToRemoveClipBounds(layoutedWidget.Widget))
            {
                //Added option to render the shrinked table within the Frame, when the AllowAutoFit option is set true.
                if (layoutedWidget.Widget is WTable && (layoutedWidget.Widget as WTable).Rows[0].Cells[0].Paragraphs[0].ParagraphFormat is WParagraphFormat paraFrame)
                {
                    if (paraFrame.FrameWidth != 0 || paraFrame.FrameHeight != 0)
                    { ClipBoundsContainer.Pop(); return; }
                }
                else
                    ClipBoundsContainer.Pop();
            }
        }

        /// <summary>
        /// Add floating items of table
        /// </summary>
        void AddFloatingItemsOfTable(LayoutedWidget layoutedWidget)
        {
            // Walks the table down through rows, cells, blocks, lines and items. A nested table is
            // first searched recursively and then offered itself as an overlapped item, and each
            // child of a block content control is treated like a paragraph.
            if (layoutedWidget.Widget is WTable && layoutedWidget.ChildWidgets.Count > 0)
            {
                for (int i = 0; i < layoutedWidget.ChildWidgets.Count; i++)
                {
                    var row = layoutedWidget.ChildWidgets[i];
                    for (int j = 0; j < row.ChildWidgets.Count; j++)
                    {
                        var cell = row.ChildWidgets[j];
                        for (int k = 0; k < cell.ChildWidgets.Count; k++)
                        {
                            var paragraph = cell.ChildWidgets[k];
                            for (int l = 0; l < paragraph.ChildWidgets.Count; l++)
                            {
                                var child = paragraph.ChildWidgets[l];
                                if (child.Widget is WTable)
                                {
                                    AddFloatingItemsOfTable(child);
                                    AddFloatingItemsInCollection(child);
                                }
                                else if (child.Widget is BlockContentControl)
                                {
                                    for (int m = 0; m < child.ChildWidgets.Count; m++)
                                    {
                                        LayoutedWidget blockChild = child.ChildWidgets[m];
                                        IterateChildElements(blockChild);
                                    }
                                }
                                else
                                {
                                    IterateChildElements(child);
                                }
                            }
                        }
                    }
                }
            }
        }

        void IterateChildElements(LayoutedWidget para_LtWidget)
        {
            // Each child of the given widget is treated as a line, and every item on each line is
            // offered to AddFloatingItemsInCollection.
            for (int n = 0; n < para_LtWidget.ChildWidgets.Count; n++)
            {
                var line = para_LtWidget.ChildWidgets[n];
                for (int o = 0; o < line.ChildWidgets.Count; o++)
                {
                    var _child = line.ChildWidgets[o];
                    AddFloatingItemsInCollection(_child);
                }
            }
        }

        /// <summary>
        /// Addin shapes in Overlapped collection
        /// </summary>
        void AddFloatingItemsInCollection(LayoutedWidget ltWidget)
        {
            // This uses the same rule as Draw: an order index is stored only once, and a new
            // auto-tag number is given only when an entry is added.
            if (IsOverLappedShapeWidget(ltWidget))
            {
                int i = GetOrderIndex(ltWidget.Widget);
                if (!OverLappedShapeWidgets.ContainsKey(i))
                {
                    OverLappedShapeWidgets.Add(i, ltWidget);
                    if (AutoTag)
                    {
                        AutoTagIndex.Add(i, autoTagCount += 1);
                    }
                }
            }
        }
        /// <summary>
        /// GetSpaceWidthAtEndFromText
        /// </summary>
        float GetSpaceWidthAtEndFromText(WTextRange textRange, string text)
        {
            // Only a text ending in an ordinary space is measured. TrimEnd drops all trailing
            // whitespace, so several spaces are counted together, and the result is 0 unless the
            // full text is wider than the trimmed text.
            if (text.EndsWith(" "))
            {
                float textWidthWithSpace;
                string trimText;
                float textWidthWithoutSpaceEnd;
                SizeF sf = MeasureTextRange(textRange, text);
                textWidthWithSpace = sf.Width;
                trimText = text.TrimEnd();
                textWidthWithoutSpaceEnd = MeasureTextRange(textRange, trimText).Width;
                if (textWidthWithSpace > textWidthWithoutSpaceEnd)
                    return (textWidthWithSpace - textWidthWithoutSpaceEnd);
            }
            return 0;
        }
        /// <summary>
        /// IsRTLParaLine
        /// </summary>
        bool IsRTLParaLine(LayoutedWidget m_currChildLW)
        {
            bool IsRTLPara = false;
            // This is true only for a paragraph, or a split part of one, whose paragraph format is
            // right-to-left; any other widget gives false.
            if (m_currChildLW.Widget is WParagraph || (m_currChildLW.Widget is SplitWidgetContainer && (m_currChildLW.Widget as SplitWidgetContainer).RealWidgetContainer is WParagraph))
            {
                if (m_currChildLW.Widget is WParagraph)
                {
                    WParagraph paragraph = m_currChildLW.Widget as WParagraph;
                    IsRTLPara = paragraph.ParagraphFormat.Bidi;
                }
                else
                {
                    IsRTLPara = ((m_currChildLW.Widget as SplitWidgetContainer).RealWidgetContainer as WParagraph).ParagraphFormat.Bidi;
                }
            }
            return IsRTLPara;
        }
        /// <summary>
        /// HasTextRangeBidi
        /// </summary>
        bool HasTextRangeBidi(LayoutedWidgetList layoutedWidgets)
        {
            foreach (LayoutedWidget layoutedWidget in layoutedWidgets)
            {
                // Returns true at the first text range or split string whose character format is
                // right-to-left; other widgets are ignored.
                if (layoutedWidget.Widget is WTextRange || layoutedWidget.Widget is SplitStringWidget)
                {
                    WTextRange textRange = layoutedWidget.Widget is SplitStringWidget ? (layoutedWidget.Widget as SplitStringWidget).RealStringWidget as WTextRange : layoutedWidget.Widget as WTextRange;
                    if (textRange.CharacterFormat.Bidi)
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// IsLineItemDrawn
        /// </summary>
        bool IsLineItemDrawn(LayoutedWidget ltWidget)
        {
            // This is true when the widget is a paragraph, or a split part of one, with children
            // whose first child is an inline item or split string, so the widget is a drawn line.
            if (ltWidget.ChildWidgets.Count > 0 && (((ltWidget.Widget is WParagraph && (ltWidget.ChildWidgets[0].Widget is ParagraphItem || ltWidget.ChildWidgets[0].Widget is SplitStringWidget))
                || (ltWidget.Widget is SplitWidgetContainer && (ltWidget.Widget as SplitWidgetContainer).RealWidgetContainer is WParagraph && (ltWidget.ChildWidgets[0].Widget is ParagraphItem || ltWidget.ChildWidgets[0].Widget is SplitStringWidget)))))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// DrawLine
        /// </summary>
        void DrawLine(Dictionary<WCharacterFormat, List<RectangleF>> underLineValues, Dictionary<WCharacterFormat, RectangleF> strikeThroughValues, LayoutedWidget ltWidget)
        {
            if (underLineValues != null)
            {
                // For each character format, the graphics are transformed once, all its rectangles
                // are drawn, and then the transform and clip are reset before the next format.
                foreach (KeyValuePair<WCharacterFormat, List<RectangleF>> underLine in underLineValues)
                {
                    List<RectangleF> rects = underLine.Value;
                    WCharacterFormat charFormat = underLine.Key;

                    bool isWrapInText = false;
                    TransformGraphics(charFormat, ref isWrapInText, ltWidget);
                    foreach (RectangleF rect in rects)
                    {
                        DrawUnderLine(charFormat, rect);
                    }
                    ResetTransform();
                    ResetClip();
                }
                // Clearing the dictionaries empties the caller's collections, so the same lines
                // are not drawn again after the next line.
                underLineValues.Clear();
                underLineValues = null;
            }

            if (strikeThroughValues != null)
            {
                // Strike-throughs follow the same per-format transform, draw and reset steps, with
                // one rectangle per format.
                foreach (KeyValuePair<WCharacterFormat, RectangleF> strikeThrough in strikeThroughValues)
                {
                    RectangleF rect = strikeThrough.Value;
                    WCharacterFormat charFormat = strikeThrough.Key;
                    bool isWrapInText = false;
                    TransformGraphics(charFormat, ref isWrapInText, ltWidget);
                    DrawStrikeThrough(charFormat, rect);
                    ResetTransform();
                    ResetClip();
                }
                strikeThroughValues.Clear();
                strikeThroughValues = null;
            }
        }
        #endregion
    }
}
