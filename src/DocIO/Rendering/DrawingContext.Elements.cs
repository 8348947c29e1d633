/*
 * Paints the individual document elements of a laid-out page, and paints paragraph line
 * backgrounds so that they leave gaps around other items recorded as intersecting a line.
 * DrawLineBackGroundColors gets the paragraph's background bounds and trims them inside table
 * cells. It then has GetBackGroundColorRenderingBounds split them into fill regions, using
 * FindFillColorBounds and GetInnerItemsRenderingBounds, before filling with a texture or a solid
 * color. The element Draw overloads forward to the matching drawing helpers. Table frames, text
 * boxes and shapes first push a clip rectangle onto ClipBoundsContainer. When PreserveFormField is
 * set, form fields are queued in m_editableFormFieldinEMF instead of being drawn, and text form
 * field pieces are gathered across successive Draw calls in shared fields, so those calls must
 * arrive in layout order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.DLS.Rendering;
using System.IO;
using Syncfusion.Layouting;
using System.Diagnostics.CodeAnalysis;

namespace Syncfusion.DocIO.Rendering
{
    /// <summary>
    /// Represents the class to handle the drawing calls.
    /// </summary>
    internal partial class DrawingContext : DocumentLayouter
    {
        #region Public Methods

        /// <summary>
        /// Returns true as soon as any child of the line container has at least one entry in its
        /// IntersectingBounds list. It returns false when no child has any entry, and also when
        /// there are no children.
        /// </summary>
        private bool IsLinesInteresectWithFloatingItems(LayoutedWidget ltWidget, bool isLineContainer)
        {
            // A widget that is not itself a line container is treated as a line, so its owner is
            // scanned instead. The check then covers the line and all of its sibling lines.
            if (!isLineContainer)
                ltWidget = ltWidget.Owner;
            for (int i = 0; i < ltWidget.ChildWidgets.Count; i++)
            {
                if (ltWidget.ChildWidgets[i].IntersectingBounds.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Draws the line back ground colors.
        /// </summary>
        /// <param name="paragraph">The paragraph.</param>
        /// <param name="ltWidget">The line or paragraph.</param>
        private void DrawLineBackGroundColors(WParagraph paragraph, LayoutedWidget ltWidget)
        {
			// GetBoundsToDrawParagraphBackGroundColor sets rectChanged through the ref argument.
			// When it reports a change, the transform is reset at the end of this method.
			bool rectChanged = false;
			RectangleF bounds = GetBoundsToDrawParagraphBackGroundColor(paragraph, ltWidget, paragraph.BreakCharacterFormat.Hidden, true, ref rectChanged);
			// Nothing is painted when the computed background has zero or negative width or
			// height.
			if (bounds.Width <= 0 || bounds.Height <= 0)
				return;
			WParagraphFormat paraFormat = paragraph.ParagraphFormat;
			// The height is adjusted only for the last child of its owner, and only when the
			// paragraph belongs to a table cell.
			if (ltWidget.Owner.ChildWidgets[ltWidget.Owner.ChildWidgets.Count - 1] == ltWidget && paragraph.GetOwnerEntity() is WTableCell)
			{
				WTableCell cell = paragraph.GetOwnerEntity() as WTableCell;
				if (cell != null && cell.OwnerRow != null && (cell.OwnerRow as IWidget).LayoutInfo is RowLayoutInfo)
				{
					RowLayoutInfo rowInfo = (cell.OwnerRow as IWidget).LayoutInfo as RowLayoutInfo;
					// In a row without an exact height, the after spacing is taken off the painted
					// height. For example, a height of 30 with AfterSpacing 6 paints 24.
					if (paragraph.IsInCell && !rowInfo.IsExactlyRowHeight)
					{
						bool skipAdjustingHeight = false;
						// The adjustment is skipped when the next sibling paragraph has no back
						// color and this widget is the last item on the page.
						if (paragraph.NextSibling != null && paragraph.NextSibling is WParagraph)
						{
							Color nextParaBGColor = (paragraph.NextSibling as WParagraph).ParagraphFormat.BackColor;
							if (nextParaBGColor.IsEmpty && ltWidget.IsLastItemInPage)
								skipAdjustingHeight = true;
						}
						if (!skipAdjustingHeight)
							bounds.Height -= paraFormat.AfterSpacing;
					}
				}
			}
			// The background is split into regions so that the color is painted only where the
			// line is not covered by intersecting items.
			List<RectangleF> paintingRegionCollection = GetBackGroundColorRenderingBounds(ltWidget, bounds);
			// A texture style takes precedence over a plain back color. The texture is drawn from
			// the paragraph's ForeColor and BackColor into every region.
			if (paraFormat.TextureStyle != TextureStyle.TextureNone)
			{
				for (int i = 0; i < paintingRegionCollection.Count; i++)
					DrawTextureStyle(paraFormat.TextureStyle, paraFormat.ForeColor, paraFormat.BackColor, paintingRegionCollection[i]);
			}
			else if (!paraFormat.BackColor.IsEmpty)
			{
				// A solid brush is created for each region and filled with the paragraph's back
				// color.
				for (int i = 0; i < paintingRegionCollection.Count; i++)
					Graphics.FillRectangle(CreateSolidBrush(paraFormat.BackColor), paintingRegionCollection[i]);
			}
			paintingRegionCollection.Clear();
			// Undoes the transform change reported by GetBoundsToDrawParagraphBackGroundColor, so
			// that later drawing is not offset.
			if (rectChanged)
				ResetTransform();
		}

		/// <summary>
		/// Builds the list of rectangles to fill for a line. When the widget has no intersecting
		/// bounds the list stays empty, so the caller paints no region in that case.
		/// </summary>
		private List<RectangleF> GetBackGroundColorRenderingBounds(LayoutedWidget ltWidget, RectangleF remaingingBounds)
		{
			List<RectangleF> intersectingBoundsCollection = ltWidget.IntersectingBounds;
			List<RectangleF> paintingRegionCollection = new List<RectangleF>();
			if (intersectingBoundsCollection.Count > 0)
			{
				// First looks for a single gap that holds the line's inline content. If one is
				// found, that gap is the only region.
				RectangleF childItemBounds = GetInnerItemsRenderingBounds(ltWidget);
				bool isNeedToFindFillColorRenderingBounds = true;
				remaingingBounds = FindFillColorBounds(ref isNeedToFindFillColorRenderingBounds, childItemBounds, intersectingBoundsCollection, remaingingBounds);
				// When no single gap was found, the intersecting rectangles are walked in list
				// order. For example, with remaining bounds from 0 to 500 and an item from 100 to
				// 200, the region 0–100 is added and the remaining bounds become 200–500.
				if (isNeedToFindFillColorRenderingBounds)
				{
					for (int j = 0; j < ltWidget.IntersectingBounds.Count; j++)
					{
						RectangleF currentBounds = ltWidget.IntersectingBounds[j];
						if (remaingingBounds.X < currentBounds.X)
						{
							RectangleF newBounds = new RectangleF(remaingingBounds.X, remaingingBounds.Y, ltWidget.IntersectingBounds[j].X - remaingingBounds.X, remaingingBounds.Height);
							paintingRegionCollection.Add(newBounds);
							remaingingBounds = new RectangleF(ltWidget.IntersectingBounds[j].Right, remaingingBounds.Y, remaingingBounds.Right - ltWidget.IntersectingBounds[j].Right, remaingingBounds.Height);
						}
						else if (remaingingBounds.X > currentBounds.Right)
							remaingingBounds = new RectangleF(currentBounds.Right, remaingingBounds.Y, remaingingBounds.Right - currentBounds.Right, remaingingBounds.Height);
					}
				}
				// Whatever is left after the walk, or the single gap found earlier, is always
				// added as the last region.
				paintingRegionCollection.Add(remaingingBounds);
				// The intersecting bounds list taken from the widget is emptied once the regions
				// are built.
				intersectingBoundsCollection.Clear();
			}
			return paintingRegionCollection;
		}

		/// <summary>
		/// Tries to reduce the remaining bounds to one gap that contains the inline content. The
		/// gap can lie left of the first intersecting item, right of the last one, or between two
		/// neighbours in the list. The flag is set to false only when such a gap is found.
		/// Otherwise the remaining bounds come back unchanged.
		/// </summary>
		private RectangleF FindFillColorBounds(ref bool isNeedToFindFillColorRenderingBounds,
				RectangleF childItemBounds, List<RectangleF> intersectingBoundsCollection, RectangleF remaingingBounds)
		{
			// If childItem is in left side of intersectingBoundsCollection[0]
			if (childItemBounds.X < intersectingBoundsCollection[0].X)
			{
				// Content that starts left of the first item but reaches into it is not handled by
				// this branch and falls through. For example, with remaining X 0, first item X 150
				// and content from 20 to 120, the region is 0–150.
				if (childItemBounds.Right < intersectingBoundsCollection[0].X)
				{
					remaingingBounds = new RectangleF(remaingingBounds.X, remaingingBounds.Y,
						intersectingBoundsCollection[0].X - remaingingBounds.X, remaingingBounds.Height);
					isNeedToFindFillColorRenderingBounds = false;
					return remaingingBounds;
				}
			}
			// If childItem is in right side of the last intersectingBoundsCollection
			if (childItemBounds.X >= intersectingBoundsCollection[intersectingBoundsCollection.Count - 1].Right)
			{
				// The region runs from the last item's right edge to the remaining right edge. For
				// example, with the last Right at 300 and the remaining Right at 500, the region
				// is 300–500.
				remaingingBounds = new RectangleF(intersectingBoundsCollection[intersectingBoundsCollection.Count - 1].Right, remaingingBounds.Y,
					remaingingBounds.Right - intersectingBoundsCollection[intersectingBoundsCollection.Count - 1].Right, remaingingBounds.Height);
				isNeedToFindFillColorRenderingBounds = false;
			}
			// If childItem is between the intersectingBoundsCollection
			else
			{
				// Consecutive pairs are taken in list order. The first pair whose gap fully
				// contains the content's span becomes the region.
				for (int i = 0; i + 1 < intersectingBoundsCollection.Count; i++)
				{
					RectangleF LtWidgetbounds1 = intersectingBoundsCollection[i];
					RectangleF LtWidgetbounds2 = intersectingBoundsCollection[i + 1];
					if (childItemBounds.X >= LtWidgetbounds1.Right && childItemBounds.Right < LtWidgetbounds2.X)
					{
						remaingingBounds = new RectangleF(LtWidgetbounds1.Right, remaingingBounds.Y,
							LtWidgetbounds2.X - LtWidgetbounds1.Right, remaingingBounds.Height);
						isNeedToFindFillColorRenderingBounds = false;
						break;
					}
				}
			}
			return remaingingBounds;
		}

        /// <summary>
        /// Returns the backGround region based on paragraph or TextRange items.
        /// </summary>
        /// <param name="ltWidget">The LayoutedWidget</param>
        /// <returns>
        /// Returns the rectangle.
        /// </returns>
        public RectangleF GetInnerItemsRenderingBounds(LayoutedWidget ltWidget)
        {
            // Computes the horizontal span of the children that are non-floating paragraph items,
            // and keeps the widget's own Y and Height. For example, children at 10–50 and 60–120
            // give X 10 and width 110.
            RectangleF rect = ltWidget.Bounds;
			// The left and right edges start from sentinel values, so that the first qualifying
			// child sets both of them.
			float left = float.MaxValue;
			float right = 0;
			for (int i = 0; i < ltWidget.ChildWidgets.Count; i++)
			{
				ParagraphItem pItem = ltWidget.ChildWidgets[i].Widget as ParagraphItem;
				if (pItem != null && !pItem.IsFloatingItem(false))
				{
					if (left > ltWidget.ChildWidgets[i].Bounds.X)
					{
						left = ltWidget.ChildWidgets[i].Bounds.X;
					}

					if (right < ltWidget.ChildWidgets[i].Bounds.Right)
						right = ltWidget.ChildWidgets[i].Bounds.Right;
				}
			}
			// When no child qualifies, left keeps its sentinel value and X falls back to the
			// widget's own X.
			RectangleF rectangle = new RectangleF(left != float.MaxValue ? left : rect.X, rect.Y, right - left, rect.Height);
            return rectangle;
        }
        #endregion

        #region Draw methods

        /// <summary>
        /// Draws the specified block content control
        /// </summary>
        /// <param name="SDT">The Structured Document Tag</param>
        /// <param name="ltWidget">The widget</param>
        private void Draw(BlockContentControl SDT, LayoutedWidget ltWidget)
        {

        }

        /// <summary>
        /// Draws the specified inline content control
        /// </summary>
        /// <param name="SDT">The Structured Document Tag</param>
        /// <param name="ltWidget">The widget</param>
        private void Draw(InlineContentControl SDT, LayoutedWidget ltWidget)
        {

        }

        /// <summary>
        /// Draws the specified WCommentMark.
        /// </summary>
        /// <param name="commentMark">comment mark entity instance.</param>
        /// <param name="ltWidget">The widget instance.</param>
        private void Draw(WCommentMark commentMark, LayoutedWidget ltWidget)
        {
            AddCommentMark(commentMark, ltWidget);
        }

        /// <summary>
        /// Draws the specified absolute tab.
        /// </summary>
        /// <param name="absoluteTab">The absoluteTab.</param>
        /// <param name="ltWidget">The layouted widget.</param>
        private void Draw(WAbsoluteTab absoluteTab, LayoutedWidget ltWidget)
        {
            DrawAbsoluteTab(absoluteTab, ltWidget);
        }

        /// <summary>
        /// Draws the specified chart.
        /// </summary>
        /// <param name="chart">chart.</param>
        /// <param name="ltWidget">The layouted widget.</param>
        internal void Draw(WChart chart, LayoutedWidget ltWidget)
        {
            // A chart is drawn only when the document has a ChartToImageConverter. The converter
            // is initialized before DrawChart calls SaveAsImage on OfficeChart.
            if (chart.Document.ChartToImageConverter != null)
            {
                chart.InitializeOfficeChartToImageConverter();
                DrawChart(chart, ltWidget);
            }
        }

        /// <summary>
        /// Renders the specified chart.
        /// </summary>
        /// <param name="chart">chart.</param>
        /// <param name="widget">The widget.</param>
        internal void DrawChart(WChart chart, LayoutedWidget widget)
        {
            // The chart is rendered at its own Width and Height into a memory stream. The
            // resulting image is then drawn scaled into the widget's bounds.
            RectangleF bounds = widget.Bounds;
            MemoryStream stream = new MemoryStream();
            double width;
            double height;
            width = chart.Width;
            height = chart.Height;
            chart.OfficeChart.Width = width;
            chart.OfficeChart.Height = height;
            chart.OfficeChart.SaveAsImage(stream);
            float width1 = bounds.Width;
            Entity entity = chart.OwnerParagraph != null ? chart.OwnerParagraph.GetOwnerEntity() : null;
            //if the chart is in shape or textbox, then clip the portion of the chart falls outside the shape.
            if (entity is Shape || entity is WTextBox || entity is ChildShape)
            {
                // Clipping applies only to a chart inside a shape, text box or child shape whose
                // layout info is marked as clipped. When IsNeedToClip accepts the computed bounds,
                // the top of ClipBoundsContainer becomes the active clip.
                if (widget.Widget.LayoutInfo.IsClipped)
                {
                    RectangleF clipBounds = GetClipBounds(bounds, width1);
                    if (IsNeedToClip(clipBounds))
                    {
                        clipBounds = ClipBoundsContainer.Peek();
                        SetClip(clipBounds);
                    }
                }
            }

            // When the save produced no bytes, nothing is drawn. After the image is drawn, the
            // graphics transform is reset.
            if (stream.Length > 0)
            {
              Graphics.DrawImage(this.GetImage(CreateImageFromStream(stream)), bounds);
              Graphics.ResetTransform();
            }
            // The stream is disposed whether or not an image was drawn.
            stream.Dispose();
        }
        /// <summary>
        /// Draws the specified check box.
        /// </summary>
        /// <param name="checkBox">Represents the form field check box.</param>
        /// <param name="ltWidget">The layouted widget.</param>
        internal void Draw(WCheckBox checkBox, LayoutedWidget ltWidget)
        {
            // With PreserveFormField set, the check box widget is queued in
            // m_editableFormFieldinEMF and is not drawn here.
            if (PreserveFormField)
            {
                m_editableFormFieldinEMF.Add(ltWidget);
                return;
            }
            DrawCheckBox(checkBox, ltWidget);
        }

        /// <summary>
        /// Draws the specified dropdown from field in pdf document.
        /// </summary>
        /// <param name="dropDownFormField">The drop down form field.</param>
        /// <param name="ltWidget">The layouted widget.</param>
        internal void Draw(WDropDownFormField dropDownFormField, LayoutedWidget ltWidget)
        {
            // With PreserveFormField set, the drop-down widget is queued in
            // m_editableFormFieldinEMF instead of being drawn.
            if (PreserveFormField)
            {
                m_editableFormFieldinEMF.Add(ltWidget);
                return;
            }
            // Draws the selected DropDownValue text in the widget bounds, using the field's
            // character format and no paragraph format.
            DrawString(dropDownFormField.ScriptType, dropDownFormField.DropDownValue, dropDownFormField.CharacterFormat, null, ltWidget.Bounds, ltWidget.Bounds.Width, ltWidget);
        }

        /// <summary>
        /// Draws the specified field in pdf document.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="ltWidget">The layouted widget.</param>
        private void Draw(WField field, LayoutedWidget ltWidget)
        {
            // Only the listed field types draw or record anything. Any other field type falls
            // through the switch with no effect.
            switch (field.FieldType)
            {

                // Auto-number fields draw ltWidget.TextTag with the character format of the
                // field's current text range and the owner paragraph's format.
                case FieldType.FieldAutoNum:
                case FieldType.FieldAutoNumLegal:
                    {
                        WField f = field as WField;
                        currTextRange = field.GetCurrentTextRange();
                        DrawString(currTextRange.ScriptType, ltWidget.TextTag, currTextRange.CharacterFormat,
                            f.GetOwnerParagraphValue().ParagraphFormat, ltWidget.Bounds, ltWidget.Bounds.Width, ltWidget);
                        break;
                    }
                case FieldType.FieldPage:
                    {
                        WField f = field as WField;
                        currTextRange = field.GetCurrentTextRange();
                        DrawString(currTextRange.ScriptType, ltWidget.TextTag, currTextRange.CharacterFormat,
                            f.GetOwnerParagraphValue().ParagraphFormat, ltWidget.Bounds, ltWidget.Bounds.Width, ltWidget);
                        // A PAGE field also adds a bookmark link whose name joins "PAGE-" with the
                        // drawn text, so TextTag "3" gives "PAGE-3".
                        AddLinkToBookmark(ltWidget.Bounds, "PAGE-" + ltWidget.TextTag, true);
                        break;
                    }
                case FieldType.FieldHyperlink:
                    // A hyperlink field paints nothing here. It only stores a new Hyperlink for
                    // the field in currHyperlink.
                    currHyperlink = new Hyperlink(field);
                    break;
                case FieldType.FieldSectionPages:
                    {
                        WField f = field as WField;
                        currTextRange = field.GetCurrentTextRange();
                        DrawString(currTextRange.ScriptType, ltWidget.TextTag, currTextRange.CharacterFormat,
                            f.GetOwnerParagraphValue().ParagraphFormat, ltWidget.Bounds, ltWidget.Bounds.Width, ltWidget);
                        AddLinkToBookmark(ltWidget.Bounds, "SECTIONPAGES-" + ltWidget.TextTag, true);
                        break;
                    }
                case FieldType.FieldNumPages:
                    {
                        WField f = field as WField;
                        currTextRange = field.GetCurrentTextRange();
                        // NUMPAGES draws field.FieldResult instead of TextTag, and uses the same
                        // value in its link name.
                        DrawString(currTextRange.ScriptType, field.FieldResult, currTextRange.CharacterFormat,
                            f.GetOwnerParagraphValue().ParagraphFormat, ltWidget.Bounds, ltWidget.Bounds.Width, ltWidget);
                        AddLinkToBookmark(ltWidget.Bounds, "NUMPAGES-" + field.FieldResult, true);
                        break;
                    }
                case FieldType.FieldDocVariable:
                    {
                        WField f = field as WField;
                        // TextTag is overwritten with the document variable named by the field
                        // value. It is then drawn with the field's own character format and owner
                        // paragraph format.
                        ltWidget.TextTag = field.Document.Variables[f.FieldValue];
                        DrawString(f.ScriptType, ltWidget.TextTag, f.CharacterFormat, f.OwnerParagraph.ParagraphFormat, ltWidget.Bounds, ltWidget.Bounds.Width, ltWidget);
                        break;
                    }
                case FieldType.FieldRef:
                case FieldType.FieldPageRef:
                    {
                        string bkname = null;
                        // REF and PAGEREF fields paint nothing here. When the field is a bookmark
                        // cross-reference, the field and bookmark name are stored in
                        // CurrentRefField and CurrentBookmarkName.
                        if (field.IsBookmarkCrossRefField(ref bkname))
                        {
                            CurrentRefField = field;
                            CurrentBookmarkName = bkname;
                        }
                        break;
                    }
                case FieldType.FieldExpression:
                    {
                        WField innerField = field as WField;
                        // Finds the EquationFields entry whose entity is this field, compared by
                        // reference. Only the first match is aligned at the widget's X and Y and
                        // drawn. When nothing matches, nothing is drawn.
                        for (int i = 0; i < DocumentLayouter.EquationFields.Count; i++)
                        {
                            if (DocumentLayouter.EquationFields[i].EQFieldEntity == innerField)
                            {
                                //Align the EQ field content's in middle case
                                LayoutedEQFields layoutedEQField = DocumentLayouter.EquationFields[i].LayouttedEQField;
                                this.AlignEqFieldSwitches(layoutedEQField, ltWidget.Bounds.X, ltWidget.Bounds.Y);
                                currTextRange = field.GetCurrentTextRange();
                                this.DrawEquationField(currTextRange.ScriptType, DocumentLayouter.EquationFields[i].LayouttedEQField, currTextRange.CharacterFormat);
                                break;
                            }
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Draws the specified OLE object.
        /// </summary>
        /// <param name="ltWidget">The layouted widget.</param>
        /// <param name="oleObject">The OLE object.</param>
        internal void Draw(WOleObject oleObject, LayoutedWidget ltWidget)
        {
            // An OLE object is drawn through its picture, and only when both the object and its
            // picture exist.
            if (oleObject != null && oleObject.OlePicture != null)
            {
                DrawPicture(oleObject.OlePicture, ltWidget);
            }
        }

        /// <summary>
        /// Draws the specified picture.
        /// </summary>
        /// <param name="picture">The picture.</param>
        /// <param name="ltWidget">The layouted widget.</param>
        internal void Draw(WPicture picture, LayoutedWidget ltWidget)
        {
            DrawPicture(picture, ltWidget);
        }

        /// <summary>
        /// Draws the specified symbol.
        /// </summary>
        /// <param name="symbol">The symbol.</param>
        /// <param name="ltWidget">The layouted widget.</param>
        internal void Draw(WSymbol symbol, LayoutedWidget ltWidget)
        {
            DrawSymbol(symbol, ltWidget);
        }

        /// <summary>
        /// Draws the specified table.
        /// </summary>
        /// <param name="table">The table widget.</param>
        /// <param name="ltWidget">The layouted widget.</param>
        private void Draw(WTable table, LayoutedWidget ltWidget)
        {
            if (table.IsFrame)
            {
                // Frame settings are read from the first paragraph of the first cell of the first
                // row.
                WParagraph frameParagraph = table.Rows[0].Cells[0].Paragraphs[0];
                if (!ltWidget.Bounds.IsEmpty)
                {
                    // A clip is pushed only when the frame has an explicit height or width, the
                    // widget bounds are not empty and the paragraph has layout info.
                    if (frameParagraph.ParagraphFormat.FrameHeight != 0.0f ||
                        frameParagraph.ParagraphFormat.FrameWidth != 0.0f)
                    {
                        if (frameParagraph.m_layoutInfo != null)
                        {
                            // The clip starts from the bounds of the first grandchild widget. When
                            // the frame is narrower than the widget, the horizontal distance from
                            // text is added, so a clip width of 200 with distance 9 becomes 209.
                            RectangleF clipBounds = GetClippingBounds(ltWidget.ChildWidgets[0].ChildWidgets[0]);
                            //When getting the clip bounds using the child rect, the frame's clip does not span fully.
                            if (frameParagraph.ParagraphFormat.FrameWidth < ltWidget.Bounds.Width)
                                clipBounds = new RectangleF(clipBounds.X, clipBounds.Y, clipBounds.Width + frameParagraph.ParagraphFormat.FrameHorizontalDistanceFromText, clipBounds.Height);
                            clipBounds = UpdateClipBounds(clipBounds, false);
                            clipBounds = GetClipBounds(clipBounds, clipBounds.Width);
                            // The clip is pushed before DrawTable runs, so that the table is drawn
                            // under it.
                            ClipBoundsContainer.Push(clipBounds);
                        }
                    }
                }
            }
            DrawTable(table, ltWidget);
        }

        /// <summary>
        /// Returns the index of the first item that having same text body as the first item in given range.
        /// </summary>
        private LayoutedWidget GetFirstItemInFrame(LayoutedWidgetList layoutedWidgets, int index, WParagraphFormat originalFormat)
        {
            // Walks backwards from index while the previous widget's paragraph format
            // IsInSameFrame as originalFormat, and returns the earliest widget reached. A widget
            // that is neither a table nor a paragraph is compared using a new default
            // WParagraphFormat. For example, with index 5, where widgets 4 and 3 match and widget
            // 2 does not, widgets[3] is returned. With index 0, widgets[0] is returned.
            while (index - 1 > -1)
            {
                WParagraphFormat format = new WParagraphFormat();
                LayoutedWidget widget = layoutedWidgets[index - 1];
                if (widget.Widget is WTable)
                    format = (widget.Widget as WTable).Rows[0].Cells[0].Paragraphs[0].ParagraphFormat;
                else if (widget.Widget is WParagraph)
                    format = (widget.Widget as WParagraph).ParagraphFormat;
                bool isSameFrame = format.IsInSameFrame(originalFormat);
                if (!isSameFrame)
                    break;
                index--;
            }
            return layoutedWidgets[index];
        }

        /// <summary>
        /// Draws the specified table cell.
        /// </summary>
        /// <param name="cell">The table cell</param>
        /// <param name="ltWidget">The layouted widget.</param>
        private void Draw(WTableCell cell, LayoutedWidget ltWidget)
        {
            // A revision bar is drawn for a cell with a formatting change, but only when revision
            // bars are shown and the owner section is a WSection. The bar is vertical at half the
            // left margin (a margin of 72 puts it at x 36) and spans the widget's height. The cell
            // itself is always drawn afterwards.
            if (cell.CellFormat.IsFormattingChange && cell.Document.RevisionOptions.ShowRevisionBars && cell.GetOwnerSection(cell) is WSection)
            {
                WSection section = cell.GetOwnerSection(cell) as WSection;
                float sectionLeftMargin = section.PageSetup.Margins.Left;
                PointF startPoint = new PointF(sectionLeftMargin / 2, ltWidget.Bounds.Y);
                PointF endPoint = new PointF(sectionLeftMargin / 2, ltWidget.Bounds.Y + ltWidget.Bounds.Height);
                RevisionOptions option = cell.Document.RevisionOptions;
                DrawRevisionMark(startPoint, endPoint, GetRevisionColor(option.RevisionBarsColor), option.RevisionMarkWidth);
            }
            DrawTableCell(cell, ltWidget);
        }

        /// <summary>
        /// Draws the specified table row.
        /// </summary>
        /// <param name="row">The table row</param>
        /// <param name="ltWidget">The layouted widget.</param>
        private void Draw(WTableRow row, LayoutedWidget ltWidget)
        {

            // Rows get the same bar for an inserted row, a changed row format, or a deleted row
            // while deleted text is shown. DrawTableRow runs in every case.
            if ((row.IsInsertRevision || row.RowFormat.IsChangedFormat || (row.IsDeleteRevision && row.Document.RevisionOptions.ShowDeletedText))
                && row.Document.RevisionOptions.ShowRevisionBars && row.GetOwnerSection(row) is WSection)
            {
                WSection section = row.GetOwnerSection(row) as WSection;
                float sectionLeftMargin = section.PageSetup.Margins.Left;
                PointF startPoint = new PointF(sectionLeftMargin / 2, ltWidget.Bounds.Y);
                PointF endPoint = new PointF(sectionLeftMargin / 2, ltWidget.Bounds.Y + ltWidget.Bounds.Height);
                RevisionOptions option = row.Document.RevisionOptions;
                DrawRevisionMark(startPoint, endPoint, GetRevisionColor(option.RevisionBarsColor), option.RevisionMarkWidth);
            }

            DrawTableRow(row, ltWidget);
        }

        /// <summary>
        /// Draws the specified text box.
        /// </summary>
        /// <param name="textBox">The text box</param>
        /// <param name="ltWidget">The layouted widget.</param>
        internal void Draw(WTextBox textBox, LayoutedWidget ltWidget)
        {
            // The text box bounds are inset by the top and bottom internal margins. For example, Y
            // 100 and height 200 with margins of 5 and 5 give Y 105 and height 190.
            RectangleF widgetBounds = ltWidget.Bounds;
            widgetBounds.Y += textBox.TextBoxFormat.InternalMargin.Top;
            widgetBounds.Height -= (textBox.TextBoxFormat.InternalMargin.Top +
                textBox.TextBoxFormat.InternalMargin.Bottom);
            if (textBox.TextBoxFormat.TextDirection != TextDirection.Horizontal &&
                textBox.TextBoxFormat.TextDirection != TextDirection.HorizontalFarEast)
            {
                // For vertical text with no rotation, the bounds restart from the widget bounds,
                // dropping the margin insets, and are recalculated from the line width.
                if (textBox.TextBoxFormat.Rotation == 0 && !textBox.IsNoNeedToConsiderLineWidth())
                {
                    widgetBounds = ltWidget.Bounds;
                    textBox.CalculateBoundsBasedOnLineWidth(ref widgetBounds, textBox.TextBoxFormat);
                }
                RectangleF newTextBoxBounds = widgetBounds;
                // These three lines swap width and height without a temporary. Width 100 and
                // height 40 become width 140, then height 100, then width 40.
                newTextBoxBounds.Width = newTextBoxBounds.Width + newTextBoxBounds.Height;
                newTextBoxBounds.Height = newTextBoxBounds.Width - newTextBoxBounds.Height;
                newTextBoxBounds.Width = newTextBoxBounds.Width - newTextBoxBounds.Height;
                widgetBounds = newTextBoxBounds;
            }
            // The clip is pushed whether or not the text box is visible. Only the drawing itself
            // depends on Visible.
            widgetBounds = UpdateClipBounds(widgetBounds, false);
            ClipBoundsContainer.Push(widgetBounds);
            if (textBox.Visible)
                DrawTextBox(textBox, ltWidget);
        }

        /// <summary>
        /// Draws the specified text form field.
        /// </summary>
        /// <param name="textFormField">The textFormField</param>
        /// <param name="ltWidget">The layouted widget.</param>
        internal void Draw(WTextFormField textFormField, LayoutedWidget ltWidget)
        {
        }

        /// <summary>
        /// Draws the specified leaf empty widget.
        /// </summary>
        /// <param name="leafEmtyWidget">The leaf empty widget.</param>
        /// <param name="layoutedWidget">The layouted widget.</param>
        internal void Draw(LeafEmtyWidget leafEmtyWidget, LayoutedWidget layoutedWidget)
        {

        }

        /// <summary>
        /// Draws the specified Shape.
        /// </summary>
        /// <param name="shape">The Shape</param>
        /// <param name="ltWidget">The layouted widget.</param>
        internal void Draw(Shape shape, LayoutedWidget ltWidget)
        {
            RectangleF bounds = ltWidget.Bounds;
            // The text body area is derived from the auto-shape type and its guides, then adjusted
            // for the text frame's internal margins.
            bounds = shape.GetBoundsToLayoutShapeTextBody(shape.AutoShapeType, shape.ShapeGuide, bounds);
            shape.UpdateShapeBoundsToLayoutTextBody(ref bounds, shape.TextFrame.InternalMargin, ltWidget);
            bounds = UpdateClipBounds(bounds, false);
            // When the text body has no positive height, the clip falls back to the widget bounds,
            // but only if those have height.
            if (bounds.Height <= 0)
            {
                if (ltWidget.Bounds.Height > 0)
                {
                    bounds = UpdateClipBounds(ltWidget.Bounds, false);
                }
            }
            //Swap the bounds to align the text in a shape with vertical text.
            if ((shape as IWidget).LayoutInfo.IsVerticalText)
            {
                // Vertical text replaces the bounds with the widget bounds and swaps width and
                // height, using the same arithmetic as the text box.
                bounds = UpdateClipBounds(ltWidget.Bounds, false);
                RectangleF newTextBoxBounds = bounds;
                newTextBoxBounds.Width = newTextBoxBounds.Width + newTextBoxBounds.Height;
                newTextBoxBounds.Height = newTextBoxBounds.Width - newTextBoxBounds.Height;
                newTextBoxBounds.Width = newTextBoxBounds.Width - newTextBoxBounds.Height;
                bounds = newTextBoxBounds;                
            }
            // The clip is pushed even for a hidden shape. DrawShape runs only when the shape is
            // visible.
            ClipBoundsContainer.Push(bounds);
            if (shape.Visible)
                DrawShape(shape, ltWidget);
        }

        /// <summary>
        /// Draws the specified Child Shape.
        /// </summary>
        /// <param name="shape">The Shape</param>
        /// <param name="ltWidget">The layouted widget.</param>
        internal void Draw(ChildShape shape, LayoutedWidget ltWidget)
        {
            DrawChildShape(shape, ltWidget);
        }

        /// <summary>
        /// Draws the text range using SplittedText.
        /// </summary>
        /// <param name="splitStringWidget">The split string widget.</param>
        /// <param name="layoutedWidget">The layouted widget.</param>
        internal void Draw(SplitStringWidget splitStringWidget, LayoutedWidget layoutedWidget)
        {
            // Draws the underlying text range using only this split piece's text.
            Draw(splitStringWidget.RealStringWidget, layoutedWidget, splitStringWidget.SplittedText);
            DrawImpl(layoutedWidget);
        }

        /// <summary>
        /// Draws the specified text range.
        /// </summary>
        /// <param name="textRange">The text range.</param>
        /// <param name="ltWidget">The layouted widget.</param>
        internal void Draw(WTextRange textRange, LayoutedWidget ltWidget)
        {
            // A text tag on the widget takes precedence over the text range's own text.
            string text = ltWidget.TextTag != null ? ltWidget.TextTag : textRange.Text;
            Draw(textRange, ltWidget, text);
        }

        /// <summary>
        /// Draws the specified string widget with the given text.
        /// </summary>
        /// <param name="stringWidget">The string widget.</param>
        /// <param name="ltWidget">The layouted widget.</param>
        /// <param name="text">The text to draw.</param>
        internal void Draw(IStringWidget stringWidget, LayoutedWidget ltWidget, string text)
        {
            // Without PreserveFormField, the text is drawn directly and no form field state is
            // touched.
            if (!PreserveFormField)
            {
                // added cast to then to differ FormFields.
                DrawTextRange(stringWidget as WTextRange, ltWidget, text);
                DrawImpl(ltWidget);
                return;
            }
            //Handled this to render text inside textbox widget properly.
            WTextRange textrange = ltWidget.Widget is WTextRange ? ltWidget.Widget as WTextRange : (stringWidget as WTextRange);
            // A text form field starts when the range follows a non-end field mark of a
            // WTextFormField and no field is already in progress. The widget, range and bounds are
            // recorded, an empty field name gets a default, and the index of the owner's last text
            // range or split string child is stored.
            if (textrange != null && textrange.PreviousSibling is WFieldMark)
            {
                WFieldMark fieldMark = textrange.PreviousSibling as WFieldMark;
                if (fieldMark.ParentField is WTextFormField)
                {
                    WTextFormField field = fieldMark.ParentField as WTextFormField;
                    if (m_editableTextFormTextRange == null && fieldMark.Type != FieldMarkType.FieldEnd)
                    {
                        m_editableFormFieldinEMF.Add(ltWidget);
                        m_editableTextFormTextRange = textrange;
                        m_editableTextFormBounds = ltWidget.Bounds;
                        if (string.IsNullOrEmpty(field.Name))
                        {
                            field.Name = "Textformfield";
                        }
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
            // While a field is in progress, pieces are not drawn. Each later piece adds its width
            // and text until the gathered text matches the field's text.
            if (m_editableTextFormTextRange != null)
            {
                //Each text range is returned as a separate layouted widget, so the width of each one is added to the editable form field.
                //To get the complete text, the last text range is checked before doing the operation.
                if (m_lastTextRangeIndex != 0 && m_editableTextFormTextRange != textrange)
                {
                    m_editableTextFormBounds.Width += ltWidget.Bounds.Width;
                }
                // Reaching the last text piece of the owner resets the index to 0, which stops
                // further width additions.
                if (ltWidget.Widget == ltWidget.Owner.ChildWidgets[m_lastTextRangeIndex].Widget)
                {
                    m_lastTextRangeIndex = 0;
                }
                if (ltWidget.Widget is SplitStringWidget)
                {
                    m_editableTextFormText += (ltWidget.Widget as SplitStringWidget).SplittedText;
                }
                if (ltWidget.Widget is WTextRange)
                {
                    m_editableTextFormText += (ltWidget.Widget as WTextRange).Text;
                }

                string fieldResult = "";
                if (m_editableTextFormTextRange.PreviousSibling is WFieldMark)
                {
                    WFieldMark field = m_editableTextFormTextRange.PreviousSibling as WFieldMark;
                    if (field.ParentField is WTextFormField)
                    {
                        WTextFormField formField = field.ParentField as WTextFormField;
                        fieldResult = formField.Text;
                    }
                }
                // Spaces are removed from both strings before comparing. For example, a field text
                // of "ab c" matches the pieces "ab" and " c". With piece widths of 30 and 20, the
                // queued widget's width becomes 50.
                fieldResult = fieldResult.Replace(" ", string.Empty);
                m_editableTextFormText = m_editableTextFormText.Replace(" ", string.Empty);
                if (m_editableTextFormText == fieldResult)
                {
                    // On a match, the last queued widget gets the accumulated width. The
                    // in-progress state is then cleared so that the next form field can start.
                    int index = (m_editableFormFieldinEMF.Count - 1);
                    m_editableFormFieldinEMF[index].Bounds = new RectangleF(m_editableFormFieldinEMF[index].Bounds.X, m_editableFormFieldinEMF[index].Bounds.Y,
                        m_editableTextFormBounds.Width, m_editableFormFieldinEMF[index].Bounds.Height);
                    m_editableTextFormBounds.Width = 0f;
                    m_editableTextFormTextRange = null;
                    m_editableTextFormText = string.Empty;
                }
            }
            else
            {
                // added cast to then to differ FormFields.
                DrawTextRange(stringWidget as WTextRange, ltWidget, text);
                DrawImpl(ltWidget);
            }
        }

        /// <summary>
        /// Draws the specified widget impl.
        /// </summary>
        /// <param name="ltWidget">The layouted widget.</param>
        internal void DrawImpl(LayoutedWidget ltWidget)
        {

        }

        /// <summary>
        /// Draws the specified widget impl.
        /// </summary>
        /// <param name="footNote">The foot note.</param>
        /// <param name="ltWidget">The layouted widget.</param>
        internal void DrawImpl(WFootnote footNote, LayoutedWidget ltWidget)
        {
            // A footnote is drawn as its layout text range, using FootnoteID as the text. Nothing
            // is drawn when the layout info is not a FootnoteLayoutInfo.
            FootnoteLayoutInfo footNoteLayInfo = ((IWidget)footNote).LayoutInfo as FootnoteLayoutInfo;
            if (footNoteLayInfo != null)
                DrawTextRange(footNoteLayInfo.TextRange, ltWidget, footNoteLayInfo.FootnoteID);
        }



        private Entity GetOwnerLayoutedWidget(LayoutedWidget ltWidget)
        {
            // Returns the owner's widget as an Entity, unwrapping a SplitWidgetContainer to its
            // real container. Returns null when there is no owner or the owner's widget is neither
            // type.
            Entity widget = ltWidget.Owner != null ? ltWidget.Owner.Widget is Entity ? ltWidget.Owner.Widget as Entity :
                ltWidget.Owner.Widget is SplitWidgetContainer ? (ltWidget.Owner.Widget as SplitWidgetContainer).RealWidgetContainer as Entity : null : null;
            return widget;
        }

        private WParagraph GetParagraphWidget(LayoutedWidget ltWidget)
        {
            // Returns the paragraph directly, or the real container of a split container when that
            // is a paragraph. Returns null otherwise.
            if (ltWidget.Widget is WParagraph)
                return ltWidget.Widget as WParagraph;
            else if (ltWidget.Widget is SplitWidgetContainer)
                return (ltWidget.Widget as SplitWidgetContainer).RealWidgetContainer as WParagraph;
            return null;
        }

        #endregion
    }
}
