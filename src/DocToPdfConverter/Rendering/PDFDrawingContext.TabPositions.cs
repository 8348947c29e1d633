/*
 * Moves the child widgets of one laid-out line sideways so that text after right, center and
 * decimal tab stops sits where the stop says, and sizes the tab widgets to fill the gap.
 * UpdateTabPosition makes a right-tab pass and then a center-tab pass over the children. Each pass
 * tracks blockStart, the first child not yet moved, a check flag that lets a new block begin, and
 * leftWidth, the gap given to the tab widget before the block. Later children of that
 * justification are moved right by the same gap. Decimal alignment comes last: GetWidthToShift
 * measures the text before the separator (found by GetIndexOfDecimalseparator and
 * IsDecimalSeparator), and IsDecimalTabStart applies the shift. GetListValue separately computes
 * the horizontal offset of a list label.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.Office;
using Syncfusion.Layouting;
using Syncfusion.OfficeChart;
using System.Globalization;
using Syncfusion.OfficeChart.Implementation;
using TabJustification = Syncfusion.Layouting.TabJustification;

namespace Syncfusion.DocToPdfConverter.Rendering
{
    internal partial class PDFDrawingContext : DocumentLayouter
    {
        #region Public methods
        /// <summary>
        /// Update the position of the right, center and decimal tab alignment.
        /// </summary>
        /// <param name="widget">Line Widget</param>
        public void UpdateTabPosition(LayoutedWidget widget, RectangleF clientArea)
        {
            // A null line widget is left as is, and the decimal passes are not run either.
            if (widget == null)
                return;

            // Gap computed for the current block. It becomes the width of the tab widget before
            // the block and is added to the X of the block's later widgets when the block is
            // flushed.
            float leftWidth = 0;

            // Index of the first child whose position has not yet been settled. The while loops
            // below advance it up to and past i.
            int blockStart = 0;

            // True when the next matching widget may open a new block and compute a fresh gap. It
            // is cleared once a block opens and set again when a block is flushed.
            bool check = true;

			#region Right Tab Alignment

			#region right tabs	            
            
            // Right-tab pass. It finds each block of widgets that follows a right tab, works out
            // how far the block must move so it ends at the tab stop, and widens the preceding tab
            // widget by that much.
            for (int i = 0; i < widget.ChildWidgets.Count; i++)
            {
                // Non-null only when child i is itself a tab widget.
                TabsLayoutInfo layoutInfoPrevious = widget.ChildWidgets[i].Widget.LayoutInfo as TabsLayoutInfo;
                // A block opens at child i in one of two cases. In the first, child i is ordinary
                // content following a right tab (i != 0 guarantees that i - 1 exists). In the
                // second, child i is a tab whose PrevTabJustification is Right and the next child
                // is also a tab, so the right-tab segment has no text.
                if ((widget.ChildWidgets[i].PrevTabJustification == TabJustification.Right && layoutInfoPrevious == null && i != 0)
                    || (layoutInfoPrevious != null && i < (widget.ChildWidgets.Count - 1) && widget.ChildWidgets[i].PrevTabJustification == TabJustification.Right
                    && widget.ChildWidgets[i + 1].Widget.LayoutInfo is TabsLayoutInfo))
                {   
                    // When child i is a tab, the pending block is flushed through i with the old
                    // gap before a new one-widget block starts at i.
                    if (layoutInfoPrevious != null)
                    {
                        // Moves every unsettled right-tab content widget up to i by leftWidth, as
                        // long as IsNeedtoUpdateTabPosition allows it.
                        while (blockStart <= i)
                        {
                            if (widget.ChildWidgets[blockStart].PrevTabJustification == TabJustification.Right 
                                && !(widget.ChildWidgets[blockStart].Widget.LayoutInfo is TabsLayoutInfo)
                                && this.IsNeedtoUpdateTabPosition(widget, blockStart))
                                widget.ChildWidgets[blockStart].Bounds = new RectangleF(widget.ChildWidgets[blockStart].Bounds.X + leftWidth,
                                    widget.ChildWidgets[blockStart].Bounds.Y, widget.ChildWidgets[blockStart].Bounds.Width, widget.ChildWidgets[blockStart].Bounds.Height);

                            blockStart++;
                        }
                        check = true;
                    }
                    // Only the first matching widget after a flush computes a gap. Later matching
                    // widgets in the same run leave check false and just wait to be flushed.
                    if (check)
                    {
                        blockStart = i;
                        check = false;
                        if (widget.ChildWidgets.Count > i - 1)
                        {
                            // The tab stop comes from child i itself in the tab-to-tab case;
                            // otherwise it comes from the tab widget just before the block at i -
                            // 1.
                            TabsLayoutInfo rightLayout = layoutInfoPrevious != null ? (widget.ChildWidgets[i].Widget.LayoutInfo as TabsLayoutInfo) : widget.ChildWidgets[i - 1].Widget.LayoutInfo as TabsLayoutInfo;
                            // In the tab-to-tab case the block is child i alone. Otherwise it runs
                            // to the child before the next tab widget, or to the last child.
                            int end = layoutInfoPrevious != null ? blockStart : this.GetTabEndIndex(widget, blockStart);
                            if (rightLayout != null)
                            {
                                float paraX = (float)rightLayout.PageMarginLeft;
                                // Width of the block, from its left edge to the right edge of its
                                // last widget.
                                float width = widget.ChildWidgets[end].Bounds.Right - widget.ChildWidgets[blockStart].Bounds.X;
                                // GetOwnerParagraph may return null, but the next line reads its
                                // format without checking.
                                WParagraph paragraph = GetOwnerParagraph(widget);
                                // The right limit is PageMarginRight minus the paragraph's right
                                // indent when that indent is negative or the tab stop lies past
                                // PageMarginRight. Otherwise it is PageMarginRight alone.
                                double rightIndent = paragraph.ParagraphFormat.RightIndent < 0 || rightLayout.m_currTab.Position + paraX > rightLayout.PageMarginRight ? (rightLayout.PageMarginRight - paragraph.ParagraphFormat.RightIndent) : rightLayout.PageMarginRight;
                                // The tab stop is measured from PageMarginLeft. In Word2013
                                // compatibility mode a stop beyond the right limit is clamped to
                                // that limit.
                                float tabPosition = (paragraph != null && paragraph.Document.Settings.CompatibilityMode == CompatibilityMode.Word2013 &&
                                    rightLayout.m_currTab.Position + paraX > rightIndent) ? (float)rightIndent : rightLayout.m_currTab.Position + paraX;
                                // Converts the stop to a distance from the block's left edge.
                                // Example: stop 300 plus margin 72 gives 372; a block starting at
                                // X 150 gives 222; a block 50 wide then gets leftWidth 172, so the
                                // block ends at 150 + 172 + 50 = 372.
                                tabPosition -= widget.ChildWidgets[blockStart].Bounds.X;

                                // The block can only be pushed right if it is narrower than the
                                // distance to the stop.
                                if (width < tabPosition)
                                {
                                    leftWidth = tabPosition - width;
                                    // The widget that receives the gap as its width is the tab
                                    // itself in the tab-to-tab case, otherwise the tab widget
                                    // before the block.
                                    if (layoutInfoPrevious != null)
                                    widget.ChildWidgets[blockStart].Bounds = new RectangleF(widget.ChildWidgets[blockStart].Bounds.X, widget.ChildWidgets[blockStart].Bounds.Y, leftWidth,
                                        widget.ChildWidgets[blockStart].Bounds.Height);
                                    else
                                     widget.ChildWidgets[blockStart-1].Bounds = new RectangleF(widget.ChildWidgets[blockStart-1].Bounds.X, widget.ChildWidgets[blockStart-1].Bounds.Y, leftWidth,
                                        widget.ChildWidgets[blockStart-1].Bounds.Height);
                                    // The line widget grows by the same gap so that its bounds
                                    // still cover the moved content.
                                    widget.Bounds = new RectangleF(widget.Bounds.X, widget.Bounds.Y, widget.Bounds.Width + leftWidth, widget.Bounds.Height);
                                }
                                else
                                {
                                    // The block is too wide to reach the stop, so it stays put and
                                    // the tab is given zero width.
                                    leftWidth = 0;  
                                    rightLayout.TabWidth = 0;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Child i does not open a block. Every unsettled right-tab content widget up
                    // to i is moved by the current gap, and check is set so the next match opens a
                    // new block.
                    while (blockStart <= i)
                    {
                        if (widget.ChildWidgets[blockStart].PrevTabJustification == TabJustification.Right
                            && !(widget.ChildWidgets[blockStart].Widget.LayoutInfo is TabsLayoutInfo)
                                && this.IsNeedtoUpdateTabPosition(widget, blockStart))
                            widget.ChildWidgets[blockStart].Bounds = new RectangleF(widget.ChildWidgets[blockStart].Bounds.X + leftWidth,
                                widget.ChildWidgets[blockStart].Bounds.Y, widget.ChildWidgets[blockStart].Bounds.Width, widget.ChildWidgets[blockStart].Bounds.Height);

                        blockStart++;
                        check = true;
                    }
                }
                // On the last child, any block still pending is flushed so that no widget is left
                // unmoved.
                if (i == widget.ChildWidgets.Count - 1)
                {
                    //Update the last blocks left value.
                    while (blockStart <= i)
                    {
                        if (widget.ChildWidgets[blockStart].PrevTabJustification == TabJustification.Right
                            && !(widget.ChildWidgets[blockStart].Widget.LayoutInfo is TabsLayoutInfo)
                                && this.IsNeedtoUpdateTabPosition(widget, blockStart))
                            widget.ChildWidgets[blockStart].Bounds = new RectangleF(widget.ChildWidgets[blockStart].Bounds.X + leftWidth,
                                widget.ChildWidgets[blockStart].Bounds.Y, widget.ChildWidgets[blockStart].Bounds.Width, widget.ChildWidgets[blockStart].Bounds.Height);
                        blockStart++;
                        check = true;
                    }

                    // When the line ends in a right tab widget, that tab is stretched from its X
                    // to the stop (Position + PageMarginLeft).
                    TabsLayoutInfo currLayout = widget.ChildWidgets[i].Widget.LayoutInfo as TabsLayoutInfo;
                    if (currLayout != null && currLayout.m_currTab.Justification == TabJustification.Right)
                    {
                        widget.ChildWidgets[i].Bounds = new RectangleF(widget.ChildWidgets[i].Bounds.X, widget.ChildWidgets[i].Bounds.Y,
                            currLayout.m_currTab.Position + (float)currLayout.PageMarginLeft - widget.ChildWidgets[i].Bounds.X, widget.ChildWidgets[i].Bounds.Height);
                    }
                }
            }

			#endregion

			#region center tabs
            //Update center tabs
            check = true;
            // The center pass reuses blockStart and check and restarts them. leftWidth is not
            // reset here.
            blockStart = 0;
            // Center-tab pass. It uses the same block scheme as the right pass, but the block is
            // centred on the stop instead of ending at it.
            for (int i = 0; i < widget.ChildWidgets.Count; i++)
            {
                TabsLayoutInfo layoutInfoPrevious = widget.ChildWidgets[i].Widget.LayoutInfo as TabsLayoutInfo;

                // The same two block-opening cases as in the right pass, tested for Centered
                // justification.
                if ((widget.ChildWidgets[i].PrevTabJustification == TabJustification.Centered && layoutInfoPrevious == null && i != 0) 
                    || (layoutInfoPrevious != null && i < (widget.ChildWidgets.Count - 1) && widget.ChildWidgets[i].PrevTabJustification == TabJustification.Centered 
                    && widget.ChildWidgets[i + 1].Widget.LayoutInfo is TabsLayoutInfo))
                {   
                    if (layoutInfoPrevious != null)
                    {
                        // Flushes the pending centred block through the tab at i before starting a
                        // new one there.
                        while (blockStart <= i)
                        {
                            if (widget.ChildWidgets[blockStart].PrevTabJustification == TabJustification.Centered 
                                && !(widget.ChildWidgets[blockStart].Widget.LayoutInfo is TabsLayoutInfo) && this.IsNeedtoUpdateTabPosition(widget, blockStart))
                                widget.ChildWidgets[blockStart].Bounds = new RectangleF(widget.ChildWidgets[blockStart].Bounds.X + leftWidth,
                                    widget.ChildWidgets[blockStart].Bounds.Y, widget.ChildWidgets[blockStart].Bounds.Width, widget.ChildWidgets[blockStart].Bounds.Height);
                                                            
                            blockStart++;
                        }
                        check = true;
                    }

                    if (check)
                    {
                        blockStart = i;
                        check = false;
                        if (widget.ChildWidgets.Count > i - 1)
                        { 
                            // The tab stop comes from child i in the tab-to-tab case, otherwise
                            // from the tab widget at i - 1.
                            TabsLayoutInfo centerLayout = layoutInfoPrevious != null ? (widget.ChildWidgets[i].Widget.LayoutInfo as TabsLayoutInfo) : widget.ChildWidgets[i - 1].Widget.LayoutInfo as TabsLayoutInfo;
                            int end = layoutInfoPrevious != null ? blockStart : this.GetTabEndIndex(widget, blockStart);
                            RectangleF startRect = widget.ChildWidgets[end].Bounds;
                            // Half the block width, because the block's midpoint is placed on the
                            // stop. Example: a block 60 wide with the stop 200 from its start
                            // gives leftWidth 170, so the block spans 170 to 230 around 200.
                            float width = (startRect.Right - widget.ChildWidgets[blockStart].Bounds.X) / 2;
                            if (centerLayout != null)
                            {
                                float tabPosition = centerLayout.m_currTab.Position + (float)centerLayout.PageMarginLeft - widget.ChildWidgets[blockStart].Bounds.X;
                                WParagraph paragraph = this.GetOwnerParagraph(widget);
                                // The stop is pulled back to the right limit when Word2013 mode
                                // puts it beyond PageMarginRight, or when the right indent is 0
                                // and half the block would spill past PageMarginRight.
                                if ((paragraph != null) && ((paragraph.Document.Settings.CompatibilityMode == CompatibilityMode.Word2013 && centerLayout.m_currTab.Position + centerLayout.PageMarginLeft > centerLayout.PageMarginRight)
                                    || (paragraph.ParagraphFormat.RightIndent == 0 && centerLayout.m_currTab.Position + centerLayout.PageMarginLeft + width > centerLayout.PageMarginRight)))
                                {
                                    // The new stop is PageMarginRight minus the right indent,
                                    // measured from the block's left edge.
                                    tabPosition = (float)(centerLayout.PageMarginRight - paragraph.ParagraphFormat.RightIndent) - widget.ChildWidgets[blockStart].Bounds.X;
                                    // Doubling the width back to the full block makes the block
                                    // end at the limit, as with a right tab.
                                    width *= 2;
                                }

                                // Same owner paragraph as above, fetched again for the
                                // justification test.
                                WParagraph ownerParagraph = this.GetOwnerParagraph(widget);
                                // The block is moved when it fits before the stop. In a justified
                                // paragraph it is also required that the moved block's right edge
                                // stays left of PageMarginRight.
                                if (width < tabPosition && (ownerParagraph == null || ownerParagraph.ParagraphFormat.GetAlignmentToRender() != HorizontalAlignment.Justify
                                    || widget.ChildWidgets[end].Bounds.Right + tabPosition - width < (float)centerLayout.PageMarginRight))
                                {
                                    leftWidth = tabPosition - width;
                                    if (layoutInfoPrevious != null)
                                        widget.ChildWidgets[blockStart].Bounds = new RectangleF(widget.ChildWidgets[blockStart].Bounds.X, widget.ChildWidgets[blockStart].Bounds.Y, leftWidth,
                                            widget.ChildWidgets[blockStart].Bounds.Height);
                                    else 
                                        widget.ChildWidgets[blockStart-1].Bounds = new RectangleF(widget.ChildWidgets[blockStart-1].Bounds.X, widget.ChildWidgets[blockStart-1].Bounds.Y, leftWidth,
                                            widget.ChildWidgets[blockStart-1].Bounds.Height);
                                }
                                else
                                {
                                    // The block cannot be centred within the limits, so there is
                                    // no gap and the tab is given zero width.
                                    leftWidth = 0;
                                    centerLayout.TabWidth = 0;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Moves every unsettled centred content widget up to i by the current gap and
                    // re-arms check.
                    while (blockStart <= i)
                    {
                        if (widget.ChildWidgets[blockStart].PrevTabJustification == TabJustification.Centered 
                            && !(widget.ChildWidgets[blockStart].Widget.LayoutInfo is TabsLayoutInfo) && this.IsNeedtoUpdateTabPosition(widget, blockStart))
                            widget.ChildWidgets[blockStart].Bounds = new RectangleF(widget.ChildWidgets[blockStart].Bounds.X + leftWidth,
                                widget.ChildWidgets[blockStart].Bounds.Y, widget.ChildWidgets[blockStart].Bounds.Width, widget.ChildWidgets[blockStart].Bounds.Height);
                        
                        blockStart++;
                    }
                    check = true;
                }
                // On the last child, the pending centred block is flushed.
                if (i == widget.ChildWidgets.Count - 1)
                {
                    while (blockStart <= i)
                    {
                        if (widget.ChildWidgets[blockStart].PrevTabJustification == TabJustification.Centered
                            && !(widget.ChildWidgets[blockStart].Widget.LayoutInfo is TabsLayoutInfo) && this.IsNeedtoUpdateTabPosition(widget, blockStart))
                            widget.ChildWidgets[blockStart].Bounds = new RectangleF(widget.ChildWidgets[blockStart].Bounds.X + leftWidth,
                                widget.ChildWidgets[blockStart].Bounds.Y, widget.ChildWidgets[blockStart].Bounds.Width, widget.ChildWidgets[blockStart].Bounds.Height);
                        blockStart++;
                    }
                    check = true;

                    // When the line ends in a centre tab widget, it is stretched from its X to the
                    // stop.
                    TabsLayoutInfo currLayout = widget.ChildWidgets[i].Widget.LayoutInfo as TabsLayoutInfo;
                    if (currLayout != null && currLayout.m_currTab.Justification == TabJustification.Centered)
                    {
                        widget.ChildWidgets[i].Bounds = new RectangleF(widget.ChildWidgets[i].Bounds.X, widget.ChildWidgets[i].Bounds.Y,
                            currLayout.m_currTab.Position + (float)currLayout.PageMarginLeft - widget.ChildWidgets[i].Bounds.X, widget.ChildWidgets[i].Bounds.Height);

                    }
                }
            }

			#endregion

			#endregion

			#region Decimal tabs
            // The decimal passes run after the right and center passes and work on the bounds
            // those passes left behind.
            this.UpdateDecimalTabPosition(widget, clientArea);
            // Acts only on paragraphs in a table cell whose single tab stop is a decimal tab.
            this.UpdateDecimalTabPositionInCell(widget, clientArea);
            #endregion
        }


        /// <summary>
        /// Decimal-tab pass for ordinary lines. check starts false, so a block can only open after
        /// a non-matching child, such as the tab widget before it. This ensures decimalTabStart - 1
        /// is never negative.
        /// </summary>
        private void UpdateDecimalTabPosition(LayoutedWidget ltWidget, RectangleF clientArea)
        {
            bool check = false;
            bool isDecimalTab = false;
            int decimalTabStart = 0;
            float widthToShift = 0;

            for (int i = 0; i < ltWidget.ChildWidgets.Count; i++)
            {
                TabsLayoutInfo layoutInfoPrevious = ltWidget.ChildWidgets[i].Widget.LayoutInfo as TabsLayoutInfo;
                // A content widget that follows a decimal tab. Only the first one after a flush
                // opens a block.
                if (ltWidget.ChildWidgets[i].PrevTabJustification == TabJustification.Decimal && layoutInfoPrevious == null)
                {
                    if (check)
                    {
                        decimalTabStart = i;
                        check = false;
                        isDecimalTab = true;
                        // The shift is worked out once per block, from the block's own children
                        // and the tab stop of the widget before it.
                        widthToShift = GetWidthToShift(ltWidget, decimalTabStart, false, clientArea);
                        // The preceding tab widget is given the shift as its width, which fills
                        // the space up to the aligned text.
                        ltWidget.ChildWidgets[decimalTabStart - 1].Bounds = new RectangleF(ltWidget.ChildWidgets[decimalTabStart - 1].Bounds.X,
                                                              ltWidget.ChildWidgets[decimalTabStart - 1].Bounds.Y, widthToShift, ltWidget.ChildWidgets[decimalTabStart - 1].Bounds.Height);
                    }
                }
                else
                {
                    // A non-matching child flushes the block. When isDecimalTab is true, the
                    // decimal content widgets from decimalTabStart through i are moved; otherwise
                    // nothing moves. The call always returns true, which re-arms check.
                    check = IsDecimalTabStart(ltWidget, decimalTabStart, isDecimalTab, i, widthToShift, false);
                    isDecimalTab = false;
                }
                //For the last columns
                if (i == ltWidget.ChildWidgets.Count - 1)
                {
                    // The last child flushes whatever block is still open.
                    check = IsDecimalTabStart(ltWidget, decimalTabStart, isDecimalTab, i, widthToShift, false);
                    TabsLayoutInfo currLayout = ltWidget.ChildWidgets[i].Widget.LayoutInfo as TabsLayoutInfo;
                    // When the line ends in a decimal tab widget, it is stretched from its X to
                    // the stop.
                    if (currLayout != null && currLayout.m_currTab.Justification == TabJustification.Decimal)
                    {
                        ltWidget.ChildWidgets[i].Bounds = new RectangleF(ltWidget.ChildWidgets[i].Bounds.X, ltWidget.ChildWidgets[i].Bounds.Y,
                            currLayout.m_currTab.Position + (float)currLayout.PageMarginLeft - ltWidget.ChildWidgets[i].Bounds.X, ltWidget.ChildWidgets[i].Bounds.Height);
                    }
                }
            }
        }

        /// <summary>
        /// Decimal alignment inside table cells, measured against the cell's client area instead of
        /// the page.
        /// </summary>
        private void UpdateDecimalTabPositionInCell(LayoutedWidget ltWidget, RectangleF clientArea)
        {
            int decimalTabStart = 0;
            float widthToShift = 0;
            WParagraph paragraph = this.GetOwnerParagraph((LayoutedWidget)ltWidget);
            // Only widgets owned by a paragraph (or a split part of one) are handled.
            if (paragraph == null)
                return;
            for (int i = 0; i < ltWidget.ChildWidgets.Count; i++)
            {
                // This test does not depend on i, so either every child is moved or none is.
                if (paragraph.IsInCell && paragraph.ParagraphFormat.Tabs.Count == 1 && paragraph.ParagraphFormat.Tabs[0].Justification == Syncfusion.DocIO.DLS.TabJustification.Decimal)
                {
                    // decimalTabStart stays 0, so the shift is always computed for the block that
                    // starts at the first child.
                    widthToShift = GetWidthToShift(ltWidget, decimalTabStart, true, clientArea);
                    // Moves child i alone, since the start and end of the range are both i.
                    IsDecimalTabStart(ltWidget, i, false, i, widthToShift, true);
                }
            }
        }

        /// <summary>
        /// Moves the children from decimalTabStart through i by widthToShift. In a cell every child
        /// in the range moves. Elsewhere only content widgets after a decimal tab move, and only
        /// when isDecimalTab is set. decimalTabStart is passed by value, so the caller's index is
        /// unchanged.
        /// </summary>
        private bool IsDecimalTabStart(LayoutedWidget ltWidget, int decimalTabStart, bool isDecimalTab, int i, float widthToShift, bool isInCell)
        {
            while (decimalTabStart <= i)
            {
                if (isInCell)
                {
                    ltWidget.ChildWidgets[decimalTabStart].Bounds = new RectangleF(ltWidget.ChildWidgets[decimalTabStart].Bounds.X + widthToShift,
                                                              ltWidget.ChildWidgets[decimalTabStart].Bounds.Y, ltWidget.ChildWidgets[decimalTabStart].Bounds.Width, ltWidget.ChildWidgets[decimalTabStart].Bounds.Height);
                }
                else if (ltWidget.ChildWidgets[decimalTabStart].PrevTabJustification == TabJustification.Decimal && !(ltWidget.ChildWidgets[decimalTabStart].Widget.LayoutInfo is TabsLayoutInfo))
                {
                    if (isDecimalTab)
                    {
                        ltWidget.ChildWidgets[decimalTabStart].Bounds = new RectangleF(ltWidget.ChildWidgets[decimalTabStart].Bounds.X + widthToShift,
                                                             ltWidget.ChildWidgets[decimalTabStart].Bounds.Y, ltWidget.ChildWidgets[decimalTabStart].Bounds.Width, ltWidget.ChildWidgets[decimalTabStart].Bounds.Height);
                    }
                }
                decimalTabStart++;
            }
            return true;
        }

        /// <summary>
        /// Get the width to shift in decimal tab.
        /// </summary>
        private float GetWidthToShift(LayoutedWidget ltWidget, int decimalTabStart, bool isInCell, RectangleF clientArea)
        {
            float widthToShift = 0;
            float decimalTabWidth = 0;
            float rightWidth;
            // The block ends at the child before the next tab widget, or at the last child.
            int decimalTabEnd = GetTabEndIndex(ltWidget, decimalTabStart);
            WParagraph ownerParagraph = this.GetOwnerParagraph(ltWidget);
            // Width of the text to the left of the decimal separator.
            float leftWidth = GetLeftWidth(ltWidget, decimalTabStart, decimalTabEnd);
            // The paragraph must not be null here. The format is the nearest one in the
            // base-format chain that has tab stops.
            WParagraphFormat paraFormat = GetCurrentTabFormat(ownerParagraph);
            float tabPosition = 0;
            // The first stop of that format is the default position. Outside cells it is replaced
            // by the preceding tab widget's stop when that widget has tab layout info.
            if ((paraFormat != null) && (paraFormat.Tabs.Count > 0))
                tabPosition = paraFormat.Tabs[0].Position;
            float paraX = 0;
            // Total width of the block: the text on both sides of the separator.
            for (int i = decimalTabStart; i <= decimalTabEnd; i++)
            {
                decimalTabWidth += ltWidget.ChildWidgets[i].Bounds.Width;
            }

            if (isInCell)
            {
                // Inside a cell, the space is the client area's width and the origin is its X.
                rightWidth = clientArea.Width;
                paraX = clientArea.X;
            }
            else
            {
                // The available width is the column width when it exceeds the default tab
                // position; otherwise it is the fixed value 1584.
                rightWidth = this.GetColumnWidth(ownerParagraph) > tabPosition ? this.GetColumnWidth(ownerParagraph) : 1584;
                // Reads the tab widget just before the block, so decimalTabStart must be at least
                // 1 on this path.
                TabsLayoutInfo layoutInfo = ltWidget.ChildWidgets[decimalTabStart - 1].Widget.LayoutInfo as TabsLayoutInfo;
                if (layoutInfo != null)
                {
                    paraX = (float)layoutInfo.PageMarginLeft;
                    // The stop is measured from PageMarginLeft. In Word2013 mode a stop beyond
                    // PageMarginRight is clamped to PageMarginRight minus the right indent.
                    tabPosition = (ownerParagraph != null && ownerParagraph.Document.Settings.CompatibilityMode == CompatibilityMode.Word2013 &&
                        layoutInfo.m_currTab.Position + layoutInfo.PageMarginLeft > layoutInfo.PageMarginRight) ? (float)(layoutInfo.PageMarginRight - ownerParagraph.ParagraphFormat.RightIndent) :
                        layoutInfo.m_currTab.Position + paraX;
                    // Converted to a distance from the block's left edge.
                    tabPosition -= ltWidget.ChildWidgets[decimalTabStart].Bounds.X;
                }
            }
            // When the text before the separator is already at least as wide as the distance to
            // the stop, the shift stays 0.
            if (leftWidth < tabPosition)
            {
                // The separator lands on the stop when the part after it fits in the space left
                // after the stop. Example: tabPosition 200, leftWidth 30, block 50, rightWidth 468
                // gives 20 < 268, so the shift is 170.
                if ((decimalTabWidth - leftWidth) < (rightWidth - tabPosition))
                {
                    widthToShift = tabPosition - leftWidth;
                    // Offset of the block's start from the origin.
                    float tabPos = ltWidget.ChildWidgets[decimalTabStart].Bounds.X - paraX;
                    // Outside cells, the shift is cut by however far the block's end would pass
                    // rightWidth. Example: tabPos 100, tabPosition 200, block 50, leftWidth 30
                    // puts the end at 320; with rightWidth 300 the overshoot is 20, so the shift
                    // is 150.
                    if (!isInCell && rightWidth < tabPos + tabPosition + decimalTabWidth - leftWidth)
                    {
                        float tabLength = (tabPos + tabPosition + decimalTabWidth) - leftWidth - rightWidth;
                        widthToShift = widthToShift - tabLength;
                    }
                }
                else
                {
                    // The part after the separator does not fit, so the block is right-aligned to
                    // the available width instead.
                    widthToShift = rightWidth - decimalTabWidth;
                }
            }
            return widthToShift;
        }

        /// <summary>
        /// Gets the current paragraph format.
        /// </summary>
        /// <param name="paragraph">The paragraph</param>
        /// <remarks>If there is a base format for the current paragraph format.
        /// It iterate upto the parent paragraph format to get the used paragraph format</remarks>
        /// <returns> Current paragraph format.</returns>
        public WParagraphFormat GetCurrentTabFormat(WParagraph paragraph)
        {
            // The paragraph must not be null. The walk returns the first format in the BaseFormat
            // chain that has any tab stops, or null when none has.
            WParagraphFormat currentTabFormat = paragraph.ParagraphFormat;
            for (; currentTabFormat != null; currentTabFormat = currentTabFormat.BaseFormat as WParagraphFormat)
            {
                if (currentTabFormat.Tabs.Count > 0)
                    break;
            }
            return currentTabFormat;
        }

        /// <summary>
        /// Climbs the owner chain to the enclosing section and returns its client width minus the
        /// paragraph's laid-out right margin. It returns 0 when there is no section or no
        /// ParagraphLayoutInfo.
        /// </summary>
        private float GetColumnWidth(WParagraph paragraph)
        {
            Entity owner = paragraph;
            float columnWidth = 0;
            while (!(owner is WSection))
            {
                if (owner == null)
                    break;
                owner = owner.Owner;
            }
            if (owner is WSection && paragraph.m_layoutInfo is ParagraphLayoutInfo)
            {
                columnWidth = (owner as WSection).PageSetup.ClientWidth - (float)((paragraph.m_layoutInfo as ParagraphLayoutInfo).Margins.Right);
            }
            return columnWidth;
        }

        /// <summary>
        /// Width of the paragraph's text before the decimal separator. This covers the ranges
        /// wholly before the separator range plus the measured part of that range up to its first
        /// separator character. An empty paragraph gives 0.
        /// </summary>
        public float GetLeftWidth(WParagraph paragraph, int decimalTabStart, int decimalTabEnd)
        {
            float leftWidth = 0;
            if (paragraph.ChildEntities.Count <= 0)
                return leftWidth;
            int indexOfDecimalseparator = 0;
            int decimalSeparator = 0;
            bool isSeparator = false;
            // Sums the widths of the ranges before the separator and reports which range holds it
            // and which character it is.
            indexOfDecimalseparator = GetIndexOfDecimalseparator(paragraph, decimalTabStart, decimalTabEnd, ref leftWidth, ref decimalSeparator, ref isSeparator);

            // If no separator was found, isSeparator stays false and only the summed widths are
            // returned.
            if (paragraph.ChildEntities[indexOfDecimalseparator] is WTextRange)
            {
                if (isSeparator)
                {
                    // Element 0 of the split is the text before the first separator character,
                    // measured with the range's own formatting.
                    string[] strngs = (paragraph.ChildEntities[indexOfDecimalseparator] as WTextRange).Text.Split((char)decimalSeparator);
                    SizeF textSize = this.MeasureTextRange(paragraph.ChildEntities[indexOfDecimalseparator] as WTextRange, strngs[0]);
                    leftWidth += textSize.Width;
                }
            }
            return leftWidth;
        }
        /// <summary>
        /// The same measurement as above, done over a line's child widgets. Split string pieces are
        /// measured against the formatting of the text range they came from.
        /// </summary>
        internal float GetLeftWidth(LayoutedWidget ltWidget, int decimalTabStart, int decimalTabEnd)
        {
            float leftWidth = 0;
            if (ltWidget.ChildWidgets.Count <= 0)
                return leftWidth;
            int indexOfDecimalseparator = 0;
            int decimalSeparator = 0;
            bool isSeparator = false;
            indexOfDecimalseparator = GetIndexOfDecimalseparator(ltWidget, decimalTabStart, decimalTabEnd, ref leftWidth, ref decimalSeparator, ref isSeparator);

            // A whole text range holding the separator: its text before the first separator
            // character is measured and added.
            if ((ltWidget.ChildWidgets[indexOfDecimalseparator].Widget) is WTextRange && isSeparator != false)
            {
                string[] strngs = ((ltWidget.ChildWidgets[indexOfDecimalseparator].Widget) as WTextRange).Text.Split((char)decimalSeparator);
                SizeF textSize = this.MeasureTextRange(ltWidget.ChildWidgets[indexOfDecimalseparator].Widget as WTextRange, strngs[0]);
                leftWidth += textSize.Width;

            }
            else if ((ltWidget.ChildWidgets[indexOfDecimalseparator].Widget) is SplitStringWidget)
            {
                if (isSeparator)
                {
                    string[] strings = ((ltWidget.ChildWidgets[indexOfDecimalseparator].Widget) as SplitStringWidget).SplittedText.Split((char)decimalSeparator);
                    SizeF textSize = this.MeasureTextRange(((ltWidget.ChildWidgets[indexOfDecimalseparator].Widget) as SplitStringWidget).RealStringWidget as WTextRange, strings[0]);
                    leftWidth += textSize.Width;
                }
            }
            return leftWidth;
        }
        private int GetIndexOfDecimalseparator(WParagraph paragraph, int decimalTabStart, int decimalTabEnd,
            ref float leftWidth, ref int decimalSeparator, ref bool isSeparator)
        {
            // Fallback separator: the first character of the current culture's number decimal
            // separator.
            char text = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
            bool isText = false;
            bool isNumber = false;
            int indexOf = 0;
            bool prevTextHasNumber = false;
            for (int i = decimalTabStart; i <= decimalTabEnd; i++)
            {
                // Only text ranges whose layout info is not marked IsSkip are considered.
                if ((paragraph.ChildEntities[i] is WTextRange) && !(paragraph.ChildEntities[i] as WTextRange as IWidget).LayoutInfo.IsSkip)
                {
                    // Reset for each range, so the value kept is the one from the range where the
                    // search stops.
                    decimalSeparator = 0;
                    char[] ch = ((paragraph.ChildEntities[i] as WTextRange).Text).ToCharArray();
                    //Check the text in "text range" has number
                    for (int k = 0; k < ch.Length; k++)
                    {
                        // A single digit anywhere in the range marks it as numeric.
                        if (char.IsNumber(ch[k]))
                        {
                            isNumber = true;
                            break;
                        }
                    }
                    if (isNumber)
                    {
                        // For a numeric range, IsDecimalSeparator decides whether it holds the
                        // separator and which character that is.
                        isText = IsDecimalSeparator(ch, ref decimalSeparator, prevTextHasNumber);
                    }
                    // A range without digits counts as the separator range only if it contains the
                    // culture separator. The culture character is recorded either way.
                    if (!isNumber && !isText)
                    {
                        if ((paragraph.ChildEntities[i] as WTextRange).Text.Contains(text.ToString()))
                            isText = true;
                        decimalSeparator = (int)text;
                    }
                    if (!isText)
                    {
                        (paragraph.ChildEntities[i] as WTextRange as IWidget).LayoutInfo.Size = (paragraph.ChildEntities[i] as WTextRange).GetTextRangeSize();
                        SizeF textSize = (paragraph.ChildEntities[i] as WTextRange as IWidget).LayoutInfo.Size;
                        leftWidth += textSize.Width;
                    }
                    else
                    {
                        // The first range holding a separator ends the search. The caller measures
                        // the part of it before the separator.
                        indexOf = i;
                        isSeparator = true;
                        break;
                    }
                    // Passed on to IsDecimalSeparator for the next range, where it relaxes the
                    // test for a separator.
                    prevTextHasNumber = isNumber;

                }
            }

            // Stays 0 when no separator was found. isSeparator then remains false.
            return indexOf;
        }

        /// <summary>
        /// Same search as the paragraph overload, but over a line's child widgets, including split
        /// string pieces.
        /// </summary>
        private int GetIndexOfDecimalseparator(LayoutedWidget ltWidget, int decimalTabStart, int decimalTabEnd,
            ref float leftWidth, ref int decimalSeparator, ref bool isSeparator)
        {
            char text = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
            bool isText = false;
            bool isNumber = false;
            // Defaults to the block start, so the returned index always names a child in the block
            // even when no separator is found.
            int indexOf = decimalTabStart;
            bool prevTextHasNumber = false;
            for (int i = decimalTabStart; i <= decimalTabEnd; i++)
            {
                // Children that are neither text ranges nor split pieces are skipped and add no
                // width.
                if ((ltWidget.ChildWidgets[i].Widget is WTextRange) || (ltWidget.ChildWidgets[i].Widget is SplitStringWidget))
                {
                    bool isWTextRange = ltWidget.ChildWidgets[i].Widget is WTextRange;
                    decimalSeparator = 0;
                    char[] ch = isWTextRange ? ((ltWidget.ChildWidgets[i].Widget) as WTextRange).Text.ToCharArray() : ((ltWidget.ChildWidgets[i].Widget) as SplitStringWidget).SplittedText.ToCharArray();
                    //Check the text in "text range" has number
                    for (int k = 0; k < ch.Length; k++)
                    {
                        if (char.IsNumber(ch[k]))
                        {
                            isNumber = true;
                            break;
                        }
                    }
                    if (isNumber)
                    {
                        isText = IsDecimalSeparator(ch, ref decimalSeparator, prevTextHasNumber);
                    }
                    if (!isNumber && !isText)
                    {
                        isText = isWTextRange ? (ltWidget.ChildWidgets[i].Widget as WTextRange).Text.Contains(text.ToString()) :
                            (ltWidget.ChildWidgets[i].Widget as SplitStringWidget).SplittedText.Contains(text.ToString());
                        decimalSeparator = (int)text;
                    }
                    if (!isText)
                    {
                        // A whole range uses its stored layout size. A split piece is measured on
                        // its own text with the original range's formatting.
                        SizeF textSize = isWTextRange ? (ltWidget.ChildWidgets[i].Widget as WTextRange as IWidget).LayoutInfo.Size : MeasureTextRange(((ltWidget.ChildWidgets[i].Widget) as SplitStringWidget).RealStringWidget as WTextRange, ((ltWidget.ChildWidgets[i].Widget) as SplitStringWidget).SplittedText);
                        leftWidth += textSize.Width;
                    }
                    else
                    {
                        // First child holding a separator. Later children are not examined.
                        indexOf = i;
                        isSeparator = true;
                        break;
                    }
                    prevTextHasNumber = isNumber;
                }
            }
            return indexOf;
        }

        /// <summary>
        /// Returns true at the first non-digit character that qualifies as a decimal separator and
        /// stores it in decimalSeparator.
        /// </summary>
        private bool IsDecimalSeparator(char[] ch, ref int decimalSeparator, bool isPrevTextHasNumber)
        {
            // Code points compared by value in the test below, alongside printable ASCII (32 to
            // 126).
            int unicodeRightSingleQtn = 8217;
            int unicodeRightDblQtn = 8221;
            for (int j = 0; j < ch.Length; j++)
            {
                int tempDeci = ch[j];

                if (!(char.IsNumber(ch[j])))
                {
                    // A character qualifies if it is printable ASCII or one of the two quote code
                    // points. It must also not be the culture's currency group separator. Unless
                    // the previous range had a digit, it must equal the currency decimal separator
                    // or come right after a digit. Example (en-US): in "12,345.6" the comma is
                    // rejected as the group separator and '.' is accepted.
                    if ((((tempDeci > 31) && (tempDeci < 127)) || tempDeci == unicodeRightSingleQtn || tempDeci == unicodeRightDblQtn)
                        && ((!isPrevTextHasNumber && (tempDeci == CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0] || (j > 0 && (Char.IsNumber(ch[j - 1]))))) || isPrevTextHasNumber)
                        && tempDeci != CultureInfo.CurrentCulture.NumberFormat.CurrencyGroupSeparator[0])
                    {
                        decimalSeparator = tempDeci;
                        return true;
                    }
                }
            }
            // No qualifying character, so the range is treated as ordinary text.
            return false;
        }

        /// <summary>
        /// Resolves the paragraph behind a line: the widget itself, or the real container of a
        /// split container. Any other widget gives null.
        /// </summary>
        private WParagraph GetOwnerParagraph(LayoutedWidget ltWidget)
        {
            WParagraph paragraph = null;
            if (ltWidget.Widget != null)
            {
                if (ltWidget.Widget is WParagraph)
                    paragraph = ltWidget.Widget as WParagraph;
                else if (ltWidget.Widget is SplitWidgetContainer && (ltWidget.Widget as SplitWidgetContainer).RealWidgetContainer is WParagraph)
                    paragraph = (ltWidget.Widget as SplitWidgetContainer).RealWidgetContainer as WParagraph;
            }
            return paragraph;
        }

        /// <summary>
        /// Returns the index just before the first tab widget at or after startIndex, or the last
        /// index when there is none. If startIndex is itself a tab, the result is startIndex - 1.
        /// </summary>
        private int GetTabEndIndex(LayoutedWidget ltWidget, int startIndex)
        {
            for (int i = startIndex; i < ltWidget.ChildWidgets.Count; i++)
            {
                TabsLayoutInfo layoutInfo = ltWidget.ChildWidgets[i].Widget.LayoutInfo as TabsLayoutInfo;
                if (layoutInfo != null)
                {
                    return i - 1;
                }
            }
            return ltWidget.ChildWidgets.Count - 1;
        }

        /// <summary>
        /// Horizontal offset of a list label relative to the list tab. It starts at minus the
        /// absolute ListTab and moves further left for centred or right-aligned labels.
        /// </summary>
        public float GetListValue(WParagraph paragraph, ParagraphLayoutInfo paragraphInfo, WListFormat listFormat)
        {
            float tabPosition = 0;
            tabPosition = -Math.Abs(paragraphInfo.ListTab);
            SizeF textSize = new SizeF();
            Font fnt = paragraphInfo.ListFont.GetFont(paragraph.Document, Syncfusion.Office.FontScriptType.English);
            WListLevel listlevel = paragraph.GetListLevel(listFormat);
            // A picture bullet returns its measured width directly, skipping the alignment and
            // Bidi adjustments below.
            if (paragraphInfo.CurrentListType == ListType.Bulleted && listlevel.PicBullet != null)
            {
                textSize = this.MeasurePictureBulletSize(listlevel.PicBullet, fnt);
                return textSize.Width;
            }

            // The label text is measured with the list font and the paragraph's character format.
            textSize = this.MeasureString(paragraphInfo.ListValue, fnt, null, paragraphInfo.CharacterFormat,true, FontScriptType.English);
            if (paragraphInfo.ListAlignment == ListNumberAlignment.Center)
            {
                // Example: ListTab 18 and a label 10 wide give -18 for left alignment, -23 when
                // centred and -28 when right-aligned.
                tabPosition -= textSize.Width / 2;
            }
            else if (paragraphInfo.ListAlignment == ListNumberAlignment.Right)
            {
                tabPosition -= textSize.Width;
            }
            // In right-to-left paragraphs the offset is mirrored, so -28 becomes 28.
            if (paragraph.ParagraphFormat.Bidi)
                tabPosition = -tabPosition;

            return tabPosition;
        }
        #endregion
    }
}
