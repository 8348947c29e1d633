/*
 * Draws the border lines of one laid-out Word table cell into the PDF graphics. The cell's
 * rectangle comes from its layout bounds and is adjusted for vertical merges and cell spacing. The
 * code then draws the left, right, top and bottom edges and finally the two diagonals, in that
 * order. Right-to-left (Bidi) tables swap which stored border goes to which physical side.
 * Single-line borders go through DrawBorder, and multi-line styles go through the DrawMultiLine
 * helpers, which read the same CellLayoutInfo (its top border segments and neighbour borders) to
 * decide where lines start and end. When AutoTag is on, everything drawn is wrapped in a PDF
 * artifact tag that is cleared at the end.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.Layouting;
using Syncfusion.OfficeChart;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;

namespace Syncfusion.DocToPdfConverter.Rendering
{
    internal partial class PDFDrawingContext : DocumentLayouter
    {
        #region drawing methods for table cell
        /// <summary>
        /// Draws Cell Borders
        /// </summary>
        /// <param name="cell">WTableCell cell.</param>
        /// <param name="ltWidget">LayoutedWidget widget.</param>
        /// <param name="previousCellsTopBorderWidth">Previous Cells TopBorder Width.</param>
        internal virtual void DrawCellBorders(WTableCell cell, LayoutedWidget ltWidget, float previousCellsTopBorderWidth)
        {
            // The layout info carries the resolved borders, the skip flags and the per-segment top
            // borders that every later step reads; most of the drawing code below dereferences it
            // directly.
            CellLayoutInfo cellLayoutInfo = ltWidget.Widget.LayoutInfo as CellLayoutInfo;
            RectangleF rect = ltWidget.Bounds;
            // A vertically merged cell that starts the merge and hides its bottom edge is
            // stretched to the full height of its owning row, so its side lines run the whole row
            // instead of stopping at the content height.
            if (cellLayoutInfo != null && cellLayoutInfo.IsRowMergeStart && cellLayoutInfo.SkipBottomBorder)
            {
                RectangleF rowBounds = ltWidget.Owner.Bounds;
                rect.Height = rowBounds.Height;
            }

            bool hasCellSpacing = false;
            // When either the row or the table sets a positive cell spacing, each cell is drawn as
            // a separate box, so the rectangle is pulled inward by half of each side border's
            // rendering width.
            if (cell.OwnerRow.RowFormat.CellSpacing > 0 || cell.OwnerRow.OwnerTable.TableFormat.CellSpacing > 0 && cellLayoutInfo != null)
            {
                hasCellSpacing = true;
                // Half widths are used because a border stroke is centred on its line. For
                // example, a left width of 2 and a right width of 4 give 1 and 2.
                float leftLineWidth = cellLayoutInfo != null && cellLayoutInfo.LeftBorder != null ? cellLayoutInfo.LeftBorder.RenderingLineWidth / 2 : 0;
                float rightLineWidth = cellLayoutInfo != null && cellLayoutInfo.RightBorder != null ? cellLayoutInfo.RightBorder.RenderingLineWidth / 2 : 0;
                if (!cell.OwnerRow.OwnerTable.TableFormat.Bidi && cellLayoutInfo != null)
                {
                    // Left-to-right case: with the widths above and a rectangle at Left 100, Width
                    // 50, the new rectangle is Left 101, Width 47.
                    rect = new RectangleF(rect.Left + leftLineWidth, rect.Top, rect.Width - (leftLineWidth + rightLineWidth), rect.Height);
                }
                else if (cell.OwnerRow.OwnerTable.TableFormat.Bidi && cellLayoutInfo != null)
                {
                    // In a Bidi table the stored right border sits on the physical left, so its
                    // half width moves the left edge: Left 102, Width 47 in the same example.
                    rect = new RectangleF(rect.Left + rightLineWidth, rect.Top, rect.Width - (rightLineWidth + leftLineWidth), rect.Height);
                }
            }

            // Holds the cell's grandparent layout widget (the row's owner), which the rest of the
            // method casts to WTable to read the Bidi flag and walks as the list of laid-out rows.
            LayoutedWidget nextRow = ltWidget.Owner.Owner;

            bool isLastCellInSplittedRow = false;
            // The flag is set only when that owner is a Bidi WTable. It is consumed solely by
            // DrawMultiLineBottomBorder.
            if ((nextRow.Widget is WTable) && (nextRow.Widget as WTable).TableFormat.Bidi)
            {
                isLastCellInSplittedRow = true;
            }

            // Position of this cell's row among the laid-out rows of its owner. It decides whether
            // the cell takes its top border from TopBorder (first row) or from the per-segment
            // UpdatedTopBorders.
            int childIndex = nextRow.ChildWidgets.IndexOf(ltWidget.Owner);
            bool isFirstChildRow = childIndex == 0;
            bool isLastChildRow = childIndex == nextRow.ChildWidgets.Count - 1;
            // First/last column tests compare the cell's index among the row's laid-out children,
            // so they describe the laid-out row, not the document's column count.
            bool isLastChildColumn = ltWidget.Owner.ChildWidgets.IndexOf(ltWidget) == ltWidget.Owner.ChildWidgets.Count - 1;
            bool isFirstChildColumn = ltWidget.Owner.ChildWidgets.IndexOf(ltWidget) == 0;
            RowLayoutInfo rowLayoutInfo = ((IWidget)cell.OwnerRow).LayoutInfo as RowLayoutInfo;

            // When the row laid out just before this one is a header row, the top segments
            // computed for a split are copied into UpdatedTopBorders. This must happen before any
            // drawing, because the left, right and top steps below all read UpdatedTopBorders.
            if (!isFirstChildRow && nextRow.ChildWidgets[childIndex - 1].Widget is WTableRow)
            {
                WTableRow currentTableRow = nextRow.ChildWidgets[childIndex - 1].Widget as WTableRow;
                if (currentTableRow.IsHeader && cellLayoutInfo != null && cellLayoutInfo.UpdatedSplittedTopBorders != null)
                {
                    // The dictionary is emptied and refilled key by key, keeping the same
                    // border-to-length pairs that UpdatedSplittedTopBorders holds.
                    cellLayoutInfo.UpdatedTopBorders.Clear();
                    foreach (CellLayoutInfo.CellBorder b in cellLayoutInfo.UpdatedSplittedTopBorders.Keys)
                    {
                        cellLayoutInfo.UpdatedTopBorders.Add(b, cellLayoutInfo.UpdatedSplittedTopBorders[b]);
                    }
                }
            }
            
            {
                // Everything drawn until the matching ReSetTag near the end of the method is
                // tagged as a PDF artifact, keeping border lines out of the tagged content
                // structure.
                if (AutoTag)
                {
                    PdfArtifact artifact = new PdfArtifact();
                    PDFGraphics.SetTag(artifact);
                }
                { // changed code for table border
                    // checks left border
                    if (!(nextRow.Widget as WTable).TableFormat.Bidi && !cellLayoutInfo.SkipLeftBorder && cellLayoutInfo.LeftBorder != null)
                    {
                        // Multi-line styles get a start point at the outer edge (rect.Left minus
                        // half the rendering width) because the multi-line helper adds each line's
                        // offset inward from there. The last-row flag is also raised for spaced,
                        // non-continuing merged cells, whose bottom is drawn separately.
                        if(IsMultiLineBorder(cellLayoutInfo.LeftBorder.BorderType))
                        {
                            DrawMultiLineLeftBorder(cellLayoutInfo, cellLayoutInfo.LeftBorder, new PointF(rect.Left - cellLayoutInfo.LeftBorder.RenderingLineWidth / 2, rect.Top),
                                new PointF(rect.Left - cellLayoutInfo.LeftBorder.RenderingLineWidth / 2, rect.Bottom), isFirstChildRow, isLastChildRow || hasCellSpacing && !cellLayoutInfo.IsRowMergeContinue, isFirstChildColumn, isLastChildColumn);
                        }
                        else
                        {
                            // For rows after the first, the first key of UpdatedTopBorders is
                            // taken as the segment at this cell's left edge. If there are no
                            // segments, no top border is considered.
                            CellLayoutInfo.CellBorder topBorder = isFirstChildRow ? cellLayoutInfo.TopBorder : (cellLayoutInfo.UpdatedTopBorders.Count > 0) ? new List<CellLayoutInfo.CellBorder>(cellLayoutInfo.UpdatedTopBorders.Keys)[0] : null;
                            // If that top border is multi-line and the cell is not in the first
                            // column, the vertical line starts lower by the top border's rendering
                            // width, so it begins below the stacked top lines rather than crossing
                            // them. For example, a width of 3 moves the start from rect.Top to
                            // rect.Top + 3.
                            float topBorderAdjustment = (topBorder != null) && IsMultiLineBorder(topBorder.BorderType) && !isFirstChildColumn ? topBorder.RenderingLineWidth : 0;
                            DrawBorder(cellLayoutInfo.LeftBorder, new PointF(rect.Left, rect.Top + topBorderAdjustment), new PointF(rect.Left, rect.Bottom));
                        }
                    }
                    else
                    {
                        // Modification for bidirectional table cell
                        if (!cellLayoutInfo.SkipLeftBorder && cellLayoutInfo.LeftBorder != null && (nextRow.Widget as WTable).TableFormat.Bidi)
                        {
                            // In a Bidi table the stored left border is drawn on the physical
                            // right edge, so the multi-line right-border helper is used with
                            // points at rect.Right.
                            if(IsMultiLineBorder(cellLayoutInfo.LeftBorder.BorderType))
                            {
                                DrawMultiLineRightBorder(cellLayoutInfo, cellLayoutInfo.LeftBorder, new PointF(rect.Right - cellLayoutInfo.LeftBorder.RenderingLineWidth / 2, rect.Top),
                                    new PointF(rect.Right - cellLayoutInfo.LeftBorder.RenderingLineWidth / 2, rect.Bottom), isFirstChildRow, isLastChildRow || hasCellSpacing && !cellLayoutInfo.IsRowMergeContinue, isFirstChildColumn, isLastChildColumn);
                            }
                            else
                            {
                                // Same top-border lookup and downward shift as the left-to-right
                                // case, only drawn at rect.Right.
                                CellLayoutInfo.CellBorder topBorder = isFirstChildRow ? cellLayoutInfo.TopBorder : (cellLayoutInfo.UpdatedTopBorders.Count > 0) ? new List<CellLayoutInfo.CellBorder>(cellLayoutInfo.UpdatedTopBorders.Keys)[0] : null;
                                float topBorderAdjustment = (topBorder != null) && IsMultiLineBorder(topBorder.BorderType) && !isFirstChildColumn ? topBorder.RenderingLineWidth : 0;
                                DrawBorder(cellLayoutInfo.LeftBorder, new PointF(rect.Right, rect.Top + topBorderAdjustment), new PointF(rect.Right, rect.Bottom));
                            }
                        }
                        // Modification for bidirectional table cell
                    }
                    {
                        // checks Right border
                        if (!(nextRow.Widget as WTable).TableFormat.Bidi && !cellLayoutInfo.SkipRightBorder && cellLayoutInfo.RightBorder != null)
                        {
                            // Right edge in a left-to-right table: the multi-line helper receives
                            // points half a rendering width inside rect.Right.
                            if(IsMultiLineBorder(cellLayoutInfo.RightBorder.BorderType))
                            {
                                DrawMultiLineRightBorder(cellLayoutInfo, cellLayoutInfo.RightBorder, new PointF(rect.Right - cellLayoutInfo.RightBorder.RenderingLineWidth / 2, rect.Top),
                                    new PointF(rect.Right - cellLayoutInfo.RightBorder.RenderingLineWidth / 2, rect.Bottom), isFirstChildRow, isLastChildRow || hasCellSpacing && !cellLayoutInfo.IsRowMergeContinue, isFirstChildColumn, isLastChildColumn);
                            }
                            else
                            {
                                // The right edge uses the last key of UpdatedTopBorders, the
                                // code's segment at the cell's right end. The shift applies only
                                // when this cell is not the last column.
                                CellLayoutInfo.CellBorder topBorder = isFirstChildRow ? cellLayoutInfo.TopBorder : (cellLayoutInfo.UpdatedTopBorders.Count > 0) ? new List<CellLayoutInfo.CellBorder>(cellLayoutInfo.UpdatedTopBorders.Keys)[cellLayoutInfo.UpdatedTopBorders.Count - 1] : null;
                                float topBorderAdjustment = (topBorder != null) && IsMultiLineBorder(topBorder.BorderType) && !isLastChildColumn ? topBorder.RenderingLineWidth : 0;
                                DrawBorder(cellLayoutInfo.RightBorder, new PointF(rect.Right, rect.Top + topBorderAdjustment), new PointF(rect.Right, rect.Bottom));
                            }
                        }
                        else
                        {
                            // Modification for bidirectional table cell
                            if (!cellLayoutInfo.SkipRightBorder && cellLayoutInfo.RightBorder != null && (nextRow.Widget as WTable).TableFormat.Bidi)
                            {
                                // Bidi case: the stored right border lands on the physical left
                                // edge and is drawn with the left-border helper.
                                if(IsMultiLineBorder(cellLayoutInfo.RightBorder.BorderType))
                                {
                                    DrawMultiLineLeftBorder(cellLayoutInfo, cellLayoutInfo.RightBorder, new PointF(rect.Left - cellLayoutInfo.RightBorder.RenderingLineWidth / 2, rect.Top),
                                        new PointF(rect.Left - cellLayoutInfo.RightBorder.RenderingLineWidth / 2, rect.Bottom), isFirstChildRow, isLastChildRow || hasCellSpacing && !cellLayoutInfo.IsRowMergeContinue, isFirstChildColumn, isLastChildColumn);
                                }
                                else
                                {
                                    // Mirror of the right-edge lookup, drawn at rect.Left.
                                    CellLayoutInfo.CellBorder topBorder = isFirstChildRow ? cellLayoutInfo.TopBorder : (cellLayoutInfo.UpdatedTopBorders.Count > 0) ? new List<CellLayoutInfo.CellBorder>(cellLayoutInfo.UpdatedTopBorders.Keys)[cellLayoutInfo.UpdatedTopBorders.Count - 1] : null;
                                    float topBorderAdjustment = (topBorder != null) && IsMultiLineBorder(topBorder.BorderType) && !isLastChildColumn ? topBorder.RenderingLineWidth : 0;
                                    DrawBorder(cellLayoutInfo.RightBorder, new PointF(rect.Left, rect.Top + topBorderAdjustment), new PointF(rect.Left, rect.Bottom));
                                }
                            }
                            // Modification for bidirectional table cell
                        }
                        // draws top border
                        {
                            // checks top border
                            if (!cellLayoutInfo.SkipTopBorder)
                            {
                                // A cell continuing a vertical merge normally gets no top line,
                                // since it sits inside the merged block. The exception is a
                                // continuing cell in the last column whose top is split into more
                                // than one segment.
                                if (!cellLayoutInfo.IsRowMergeContinue || (isLastChildColumn && cellLayoutInfo.UpdatedTopBorders.Count > 1))
                                {
                                    // Cells continuing a horizontal merge draw no top border of
                                    // their own.
                                    if (!cellLayoutInfo.IsColumnMergeContinue)
                                    {
                                        // Rows after the first draw the top edge piece by piece
                                        // from UpdatedTopBorders, whose values are segment
                                        // lengths. The first row, or a cell with no segments,
                                        // falls through to the single TopBorder branch.
                                        if (cellLayoutInfo.UpdatedTopBorders.Count > 0 && !isFirstChildRow)
                                        {
                                            // j is the running x offset from rect.Left to the
                                            // start of the current segment. With segment lengths
                                            // 30 and 50, the first runs from +0 to +30 and the
                                            // second from +30 to +80.
                                            float j = 0;
                                            List<CellLayoutInfo.CellBorder> borders = new List<CellLayoutInfo.CellBorder>(cellLayoutInfo.UpdatedTopBorders.Keys);
                                            for (int i = 0; i < borders.Count; i++)
                                            {
                                                // Cleared or None segments draw nothing, but j is
                                                // still advanced after the check, so later segments
                                                // keep their positions.
                                                if (borders[i] != null && borders[i].BorderType != BorderStyle.Cleared && borders[i].BorderType != BorderStyle.None)
                                                {

                                                    {
                                                        if (IsMultiLineBorder(borders[i].BorderType))
                                                        {
                                                            // These adjustments extend each end of a multi-line
                                                            // segment by half the width of the vertical border
                                                            // it meets, so the stacked lines reach the outer
                                                            // side of that border.
                                                            float leftCellAdjustment = 0f, rightCellAdjustment = 0f;

                                                            if(!(nextRow.Widget as WTable).TableFormat.Bidi)
                                                            {
                                                                leftCellAdjustment = borders[i].AdjCellLeftBorder != null ? borders[i].AdjCellLeftBorder.RenderingLineWidth / 2 : 0;
                                                                leftCellAdjustment = (i == 0 && cellLayoutInfo.LeftBorder != null && cellLayoutInfo.LeftBorder.RenderingLineWidth / 2 > leftCellAdjustment) ? cellLayoutInfo.LeftBorder.RenderingLineWidth / 2 : leftCellAdjustment;
                                                                rightCellAdjustment = borders[i].AdjCellRightBorder != null ? borders[i].AdjCellRightBorder.RenderingLineWidth / 2 : 0;
                                                                rightCellAdjustment = (i == borders.Count - 1 && cellLayoutInfo.RightBorder != null && cellLayoutInfo.RightBorder.RenderingLineWidth / 2 > rightCellAdjustment) ? cellLayoutInfo.RightBorder.RenderingLineWidth / 2 : rightCellAdjustment;
                                                            }
                                                            else if((nextRow.Widget as WTable).TableFormat.Bidi)
                                                            {
                                                                // Bidi swaps the roles: the adjacent right border
                                                                // feeds the left extension, and the cell's right
                                                                // border is used at the first segment.
                                                                leftCellAdjustment = borders[i].AdjCellRightBorder != null ? borders[i].AdjCellRightBorder.RenderingLineWidth / 2 : 0;
                                                                leftCellAdjustment = (i == 0 && cellLayoutInfo.RightBorder != null && cellLayoutInfo.RightBorder.RenderingLineWidth / 2 > leftCellAdjustment) ? cellLayoutInfo.RightBorder.RenderingLineWidth / 2 : leftCellAdjustment;
                                                                rightCellAdjustment = borders[i].AdjCellLeftBorder != null ? borders[i].AdjCellLeftBorder.RenderingLineWidth / 2 : 0;
                                                                rightCellAdjustment = (i == borders.Count - 1 && cellLayoutInfo.LeftBorder != null && cellLayoutInfo.LeftBorder.RenderingLineWidth / 2 > rightCellAdjustment) ? cellLayoutInfo.LeftBorder.RenderingLineWidth / 2 : rightCellAdjustment;
                                                            }
                                                            // The first/last flags tell the helper whether this
                                                            // segment is at the cell's leading or trailing end.
                                                            DrawMultiLineTopBorder(cellLayoutInfo, borders[i], new PointF(rect.Left - leftCellAdjustment + j, rect.Top), new PointF(rect.Left + j + cellLayoutInfo.UpdatedTopBorders[borders[i]] + rightCellAdjustment, rect.Top), i == 0, i == borders.Count - 1);
                                                        }
                                                        else
                                                        {
                                                            // prevRow is the laid-out row before this one. It
                                                            // exists here because this branch is reached only
                                                            // when the row is not the first.
                                                            LayoutedWidget prevRow = nextRow.ChildWidgets[childIndex - 1];
                                                            // These are the bounds of that same preceding row
                                                            // widget, found through the row's owner; its Left is
                                                            // used as an alternative x anchor below.
                                                            RectangleF prevCellBounds = ltWidget.Owner.Owner.ChildWidgets[ltWidget.Owner.Owner.ChildWidgets.IndexOf(ltWidget.Owner) - 1].Bounds;
                                                            float increaseBorderWidth = 0;
                                                            float decreaseBorderWidth = 0;

                                                            // Scans the previous row from its first cell. Cells
                                                            // that hide their bottom border and start at or left
                                                            // of this row's X are passed over. The loop stops at
                                                            // the first cell that fails either test and leaves
                                                            // its index, or -1 if every cell was passed over.
                                                            int lastSkipBorderCellIndex = -1;

                                                            for (int index = 0; index < prevRow.ChildWidgets.Count; index++)
                                                            {
                                                                CellLayoutInfo cellInfo = prevRow.ChildWidgets[index].Widget.LayoutInfo as CellLayoutInfo;
                                                                if (cellInfo.SkipBottomBorder)
                                                                {
                                                                    RectangleF bounds = prevRow.ChildWidgets[index].Bounds;
                                                                    if (bounds.X <= ltWidget.Owner.Bounds.X)
                                                                    {
                                                                        continue;
                                                                    }
                                                                }
                                                                lastSkipBorderCellIndex = index;
                                                                break;
                                                            }

                                                            if(!(nextRow.Widget as WTable).TableFormat.Bidi)
                                                            {
                                                                //calculates the length need to be reduced if the border has skipped the previous cell
                                                                increaseBorderWidth = borders[i].AdjCellLeftBorder != null ? IsMultiLineBorder(borders[i].AdjCellLeftBorder.BorderType) ? -(borders[i].AdjCellLeftBorder.RenderingLineWidth / 2) : borders[i].AdjCellLeftBorder.RenderingLineWidth / 2 : 0;
                                                                increaseBorderWidth = (i == 0 && cellLayoutInfo.LeftBorder != null && !cellLayoutInfo.SkipLeftBorder && cellLayoutInfo.LeftBorder.RenderingLineWidth / 2 > increaseBorderWidth) ? IsMultiLineBorder(cellLayoutInfo.LeftBorder.BorderType) ? -(cellLayoutInfo.LeftBorder.RenderingLineWidth / 2) : cellLayoutInfo.LeftBorder.RenderingLineWidth / 2 : increaseBorderWidth;
                                                                decreaseBorderWidth = borders[i].AdjCellRightBorder != null ? IsMultiLineBorder(borders[i].AdjCellRightBorder.BorderType) ? -(borders[i].AdjCellRightBorder.RenderingLineWidth / 2) : borders[i].AdjCellRightBorder.RenderingLineWidth / 2 : 0;
                                                                decreaseBorderWidth = (i == borders.Count - 1 && cellLayoutInfo.RightBorder != null && !cellLayoutInfo.SkipRightBorder && cellLayoutInfo.RightBorder.RenderingLineWidth / 2 > decreaseBorderWidth) ? IsMultiLineBorder(cellLayoutInfo.RightBorder.BorderType) ? -(cellLayoutInfo.RightBorder.RenderingLineWidth / 2) : cellLayoutInfo.RightBorder.RenderingLineWidth / 2 : decreaseBorderWidth;
                                                            }
                                                            else if((nextRow.Widget as WTable).TableFormat.Bidi)
                                                            {
                                                                // Bidi mirror: the adjacent right border and the
                                                                // cell's right border control the start, and the
                                                                // left borders control the end.
                                                                increaseBorderWidth = borders[i].AdjCellRightBorder != null ? IsMultiLineBorder(borders[i].AdjCellRightBorder.BorderType) ? -(borders[i].AdjCellRightBorder.RenderingLineWidth / 2) : borders[i].AdjCellRightBorder.RenderingLineWidth / 2 : 0;
                                                                increaseBorderWidth = (i == 0 && cellLayoutInfo.RightBorder != null && !cellLayoutInfo.SkipRightBorder && cellLayoutInfo.RightBorder.RenderingLineWidth / 2 > increaseBorderWidth) ? IsMultiLineBorder(cellLayoutInfo.RightBorder.BorderType) ? -(cellLayoutInfo.RightBorder.RenderingLineWidth / 2) : cellLayoutInfo.RightBorder.RenderingLineWidth / 2 : increaseBorderWidth;
                                                                decreaseBorderWidth = borders[i].AdjCellLeftBorder != null ? IsMultiLineBorder(borders[i].AdjCellLeftBorder.BorderType) ? -(borders[i].AdjCellLeftBorder.RenderingLineWidth / 2) : borders[i].AdjCellLeftBorder.RenderingLineWidth / 2 : 0;
                                                                decreaseBorderWidth = (i == borders.Count - 1 && cellLayoutInfo.LeftBorder != null && !cellLayoutInfo.SkipLeftBorder && cellLayoutInfo.LeftBorder.RenderingLineWidth / 2 > decreaseBorderWidth) ? IsMultiLineBorder(cellLayoutInfo.LeftBorder.BorderType) ? -(cellLayoutInfo.LeftBorder.RenderingLineWidth / 2) : cellLayoutInfo.LeftBorder.RenderingLineWidth / 2 : decreaseBorderWidth;
                                                            }


                                                            PointF startPoint;
                                                            PointF endPoint;
                                                            // If the found previous-row cell starts left of this
                                                            // row, x is measured from the previous row's Left
                                                            // plus previousCellsTopBorderWidth, the width
                                                            // already covered by earlier cells. Otherwise it is
                                                            // measured from rect.Left.
                                                            if (lastSkipBorderCellIndex != -1)
                                                            {
                                                                RectangleF skipBounds = prevRow.ChildWidgets[lastSkipBorderCellIndex].Bounds;
                                                                if (skipBounds.X < ltWidget.Owner.Bounds.X)
                                                                {
                                                                    // y is rect.Top plus half the stroke width, so the
                                                                    // centred line lies fully inside the top of the
                                                                    // cell.
                                                                    startPoint = new PointF(prevCellBounds.Left + j + previousCellsTopBorderWidth - increaseBorderWidth, rect.Top + borders[i].RenderingLineWidth / 2);
                                                                    endPoint = new PointF(prevCellBounds.Left + j + cellLayoutInfo.UpdatedTopBorders[borders[i]] + previousCellsTopBorderWidth + decreaseBorderWidth, rect.Top + borders[i].RenderingLineWidth / 2);
                                                                }
                                                                else
                                                                {
                                                                    startPoint = new PointF(rect.Left + j - increaseBorderWidth, rect.Top + borders[i].RenderingLineWidth / 2);
                                                                    endPoint = new PointF(rect.Left + j + cellLayoutInfo.UpdatedTopBorders[borders[i]] + decreaseBorderWidth, rect.Top + borders[i].RenderingLineWidth / 2);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // No qualifying cell was found in the previous row,
                                                                // so the segment is placed relative to this cell's
                                                                // own left edge.
                                                                startPoint = new PointF(rect.Left + j - increaseBorderWidth, rect.Top + borders[i].RenderingLineWidth / 2);
                                                                endPoint = new PointF(rect.Left + j + cellLayoutInfo.UpdatedTopBorders[borders[i]] + decreaseBorderWidth, rect.Top + borders[i].RenderingLineWidth / 2);
                                                            }


                                                            DrawBorder(borders[i], startPoint, endPoint);
                                                        }
                                                    }
                                                }
                                                // Advances past this segment's length whether or not
                                                // it was drawn, so the next segment starts where
                                                // this one ends.
                                                j += cellLayoutInfo.UpdatedTopBorders[borders[i]];
                                            }
                                        }
                                        else if (cellLayoutInfo.TopBorder != null && cellLayoutInfo.TopBorder.BorderType != BorderStyle.Cleared && cellLayoutInfo.TopBorder.BorderType != BorderStyle.None)
                                        {
                                            if (IsMultiLineBorder(cellLayoutInfo.TopBorder.BorderType))
                                            {
                                                // Modification for Bidirectional table cell
                                                if (!(nextRow.Widget as WTable).TableFormat.Bidi)
                                                {
                                                    // The multi-line top is widened by half of each side
                                                    // border's rendering width and flagged as both first
                                                    // and last, since it spans the whole cell.
                                                    DrawMultiLineTopBorder(cellLayoutInfo, cellLayoutInfo.TopBorder, new PointF(rect.Left - (cellLayoutInfo.LeftBorder != null ? cellLayoutInfo.LeftBorder.RenderingLineWidth / 2 : 0), rect.Top), new PointF(rect.Right + (cellLayoutInfo.RightBorder != null ? cellLayoutInfo.RightBorder.RenderingLineWidth / 2 : 0), rect.Top), true, true);
                                                }
                                                else if ((nextRow.Widget as WTable).TableFormat.Bidi)
                                                {
                                                    DrawMultiLineTopBorder(cellLayoutInfo, cellLayoutInfo.TopBorder, new PointF(rect.Left - (cellLayoutInfo.RightBorder != null ? cellLayoutInfo.RightBorder.RenderingLineWidth / 2 : 0), rect.Top), new PointF(rect.Right + (cellLayoutInfo.LeftBorder != null ? cellLayoutInfo.LeftBorder.RenderingLineWidth / 2 : 0), rect.Top), true, true);
                                                }
                                            }
                                            else
                                            {
                                                // For a single line, the ends are extended only by
                                                // side borders that are present and not skipped, so
                                                // corners meet the vertical lines.
                                                float leftBorderWidth = 0, rightBorderWidth = 0;
                                                // Modification for Bidirectional table cell
                                                if (!(nextRow.Widget as WTable).TableFormat.Bidi)
                                                {
                                                    leftBorderWidth = (cellLayoutInfo.LeftBorder != null && !cellLayoutInfo.SkipLeftBorder) ? cellLayoutInfo.LeftBorder.RenderingLineWidth / 2 : 0;
                                                    rightBorderWidth = (cellLayoutInfo.RightBorder != null && !cellLayoutInfo.SkipRightBorder) ? cellLayoutInfo.RightBorder.RenderingLineWidth / 2 : 0;
                                                }
                                                else if ((nextRow.Widget as WTable).TableFormat.Bidi)
                                                {
                                                    leftBorderWidth = (cellLayoutInfo.RightBorder != null && !cellLayoutInfo.SkipRightBorder) ? cellLayoutInfo.RightBorder.RenderingLineWidth / 2 : 0;
                                                    rightBorderWidth = (cellLayoutInfo.LeftBorder != null && !cellLayoutInfo.SkipLeftBorder) ? cellLayoutInfo.LeftBorder.RenderingLineWidth / 2 : 0;
                                                }

                                                // As with the segments, y is inset by half the line
                                                // width so the stroke stays inside the cell.
                                                PointF startPos = new PointF(rect.Left - leftBorderWidth, rect.Top + cellLayoutInfo.TopBorder.RenderingLineWidth / 2);
                                                PointF endPos = new PointF(rect.Right + rightBorderWidth, rect.Top + cellLayoutInfo.TopBorder.RenderingLineWidth / 2);
                                                DrawBorder(cellLayoutInfo.TopBorder, startPos, endPos);
                                            }
                                        }
                                    }
                                }
                            }
                            // draws Bottom border
                            if (!cellLayoutInfo.SkipBottomBorder)
                            {
                                // A bottom line is drawn for the last laid-out row, for spaced
                                // cells not continuing a vertical merge, or when a floating item
                                // split the row. rowLayoutInfo is dereferenced here without a null
                                // test.
                                if (isLastChildRow || (hasCellSpacing && !cellLayoutInfo.IsRowMergeContinue) || rowLayoutInfo.IsRowSplittedByFloatingItem)
                                {
                                    if (cellLayoutInfo.BottomBorder != null)
                                    {
                                        if (IsMultiLineBorder(cellLayoutInfo.BottomBorder.BorderType))
                                        {
                                            // Modification for Bidirectional table cell
                                            if (!(nextRow.Widget as WTable).TableFormat.Bidi)
                                            {
                                                // Multi-line bottom: the ends are offset by half of
                                                // each side border's width, and the Bidi flag
                                                // computed earlier is passed through as
                                                // isLastCellInSplittedRow.
                                                DrawMultiLineBottomBorder(cellLayoutInfo, new PointF(rect.Left - (cellLayoutInfo.LeftBorder != null ? cellLayoutInfo.LeftBorder.RenderingLineWidth / 2 : 0), rect.Bottom), new PointF(rect.Right - (cellLayoutInfo.RightBorder != null ? cellLayoutInfo.RightBorder.RenderingLineWidth / 2 : 0), rect.Bottom), isLastCellInSplittedRow);
                                            }
                                            else if ((nextRow.Widget as WTable).TableFormat.Bidi)
                                            {
                                                DrawMultiLineBottomBorder(cellLayoutInfo, new PointF(rect.Left - (cellLayoutInfo.RightBorder != null ? cellLayoutInfo.RightBorder.RenderingLineWidth / 2 : 0), rect.Bottom), new PointF(rect.Right - (cellLayoutInfo.LeftBorder != null ? cellLayoutInfo.LeftBorder.RenderingLineWidth / 2 : 0), rect.Bottom), isLastCellInSplittedRow);
                                            }
                                        }
                                        else
                                        {
                                            // Modification for Bidirectional table cell
                                            bool isLastCell = false;
                                            // isLastCell becomes true when the next sibling cell
                                            // hides its bottom border, which makes this cell's
                                            // bottom line also cover the right border's half
                                            // width.
                                            if (cell.NextSibling != null && ((cell.NextSibling as WTableCell).m_layoutInfo as CellLayoutInfo).SkipBottomBorder)
                                            {
                                                isLastCell = true;
                                            }
                                            if (!(nextRow.Widget as WTable).TableFormat.Bidi)
                                            {
                                                // The line is placed half the cell's bottom padding
                                                // below rect.Bottom. The right end is extended by
                                                // half the right border only for the last column,
                                                // spaced cells, or the isLastCell case above.
                                                DrawBorder(cellLayoutInfo.BottomBorder, new PointF(rect.Left - (cellLayoutInfo.LeftBorder != null ? cellLayoutInfo.LeftBorder.RenderingLineWidth / 2 : 0), rect.Bottom + cellLayoutInfo.BottomPadding / 2),
                                            new PointF(rect.Right + ((isLastChildColumn || hasCellSpacing || isLastCell) && cellLayoutInfo.RightBorder != null ? cellLayoutInfo.RightBorder.RenderingLineWidth / 2 : 0), rect.Bottom + cellLayoutInfo.BottomPadding / 2));
                                            }
                                            else if ((nextRow.Widget as WTable).TableFormat.Bidi)
                                            {
                                                // Bidi mirror: the stored right border extends the
                                                // start and the stored left border extends the end.
                                                DrawBorder(cellLayoutInfo.BottomBorder, new PointF(rect.Left - (cellLayoutInfo.RightBorder != null ? cellLayoutInfo.RightBorder.RenderingLineWidth / 2 : 0), rect.Bottom + cellLayoutInfo.BottomPadding / 2),
                                            new PointF(rect.Right + ((isLastChildColumn || hasCellSpacing || isLastCell) && cellLayoutInfo.LeftBorder != null ? cellLayoutInfo.LeftBorder.RenderingLineWidth / 2 : 0), rect.Bottom + cellLayoutInfo.BottomPadding / 2));
                                            }
                                            // Modification for Bidirectional table cell
                                        }
                                    }
                                }
                            }
                            // draws Bottom end

                            #region draw diagonal borders
                            {

                                //draw diagonal down border
                                {
                                    // The diagonals come straight from the cell format, not from
                                    // CellLayoutInfo. They are drawn only when explicitly defined
                                    // and not Cleared or None, corner to corner across the
                                    // adjusted rectangle.
                                    Border border = cell.CellFormat.Borders.DiagonalDown;
                                    if (border.IsBorderDefined && border.BorderType != BorderStyle.Cleared && border.BorderType != BorderStyle.None)
                                    {
                                        DrawBorder(border, new PointF(rect.Left, rect.Top), new PointF(rect.Right, rect.Bottom));
                                    }
                                }

                                //draw diagonal up border
                                {
                                    Border border = cell.CellFormat.Borders.DiagonalUp;
                                    if (border.IsBorderDefined && border.BorderType != BorderStyle.Cleared && border.BorderType != BorderStyle.None)
                                    {
                                        // The up diagonal runs from bottom-left to top-right, the
                                        // reverse of the down diagonal.
                                        DrawBorder(border, new PointF(rect.Left, rect.Bottom), new PointF(rect.Right, rect.Top));
                                    }
                                }
                                // Closes the artifact tag opened at the start of drawing; both
                                // checks read the same AutoTag property.
                                if (AutoTag)
                                    PDFGraphics.ReSetTag();
                            }
                            #endregion
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Routes multi-line left edges by style. Every two-line style listed here shares
        /// DrawDoubleLineLeftBorder. The start and end points it receives mark the outer edge of
        /// the border.
        /// </summary>
        private void DrawMultiLineLeftBorder(CellLayoutInfo cellLayoutInfo,CellLayoutInfo.CellBorder leftBorder, PointF start, PointF end, bool isFirstRow, bool isLastRow,bool isFirstCell, bool isLastCell)
        {
            switch (leftBorder.BorderType)
            {
                case BorderStyle.Double:
                case BorderStyle.ThinThickSmallGap:
                case BorderStyle.ThinThinSmallGap:
                case BorderStyle.ThinThickMediumGap:
                case BorderStyle.ThickThinMediumGap:
                case BorderStyle.ThinThickLargeGap:
                case BorderStyle.ThickThinLargeGap:
                    DrawDoubleLineLeftBorder(cellLayoutInfo,leftBorder, start, end, isFirstRow,isLastRow, isFirstCell, isLastCell);
                    break;
                case BorderStyle.ThinThickThinSmallGap:
                    break;
                case BorderStyle.ThickThickThinMediumGap:
                    break;
            }
        }

        /// <summary>
        /// Draws a two-line vertical border as two strokes. GetBorderLineWidthArray is read as
        /// [first line, gap, second line] widths, and each stroke is centred at its own offset from
        /// start.X. With widths {1, 2, 3}, the outer line is centred at start.X + 0.5 and the inner
        /// line at start.X + 1 + 2 + 1.5 = start.X + 4.5.
        /// </summary>
        private void DrawDoubleLineLeftBorder(CellLayoutInfo cellLayoutInfo,CellLayoutInfo.CellBorder leftBorder, PointF start, PointF end, bool isFirstRow, bool isLastRow,bool isFirstCell, bool isLastCell)
        {
            float[] borderWidth = GetBorderLineWidthArray(leftBorder.BorderType, leftBorder.BorderLineWidth);
            PdfPen pen = GetPen(leftBorder.BorderType, borderWidth[0], leftBorder.BorderColor);
            PointF newStart = new PointF(start.X + borderWidth[0] / 2,start.Y);
            PointF newEnd = new PointF(end.X + borderWidth[0]/2, end.Y);
            
            // When the previous cell's top border has the same style and width as this edge, the
            // outer line starts lower by the first line plus the gap, so the two joined borders
            // meet without overlapping strokes.
            if (cellLayoutInfo.PrevCellTopBorder != null && cellLayoutInfo.PrevCellTopBorder.BorderType == leftBorder.BorderType && cellLayoutInfo.PrevCellTopBorder.RenderingLineWidth == leftBorder.RenderingLineWidth)
            {
                newStart = new PointF(newStart.X, newStart.Y + borderWidth[0] + borderWidth[1]);
            }
            // The outer line is extended down by the full border width (all three array entries)
            // in two cases. The first is a last row whose bottom border matches this edge while
            // the previous cell's bottom border differs in both style and width. The second is a
            // first cell whose bottom border matches this edge.
            if (isLastRow && cellLayoutInfo.PrevCellBottomBorder != null && cellLayoutInfo.PrevCellBottomBorder.BorderType != leftBorder.BorderType && cellLayoutInfo.PrevCellBottomBorder.RenderingLineWidth != leftBorder.RenderingLineWidth && cellLayoutInfo.BottomBorder != null && cellLayoutInfo.BottomBorder.BorderType == leftBorder.BorderType && cellLayoutInfo.BottomBorder.RenderingLineWidth == leftBorder.RenderingLineWidth || isFirstCell && cellLayoutInfo.BottomBorder != null && cellLayoutInfo.BottomBorder.BorderType == leftBorder.BorderType && cellLayoutInfo.BottomBorder.RenderingLineWidth == leftBorder.RenderingLineWidth)
            {
                newEnd = new PointF(newEnd.X, newEnd.Y + borderWidth[0] + borderWidth[1] + borderWidth[2]);
            }
            PDFGraphics.DrawLine(pen, newStart, newEnd);

            // The inner line sits past the outer line and the gap, centred on its own width, and
            // is stroked with a pen of that width.
            PointF newStart2 = new PointF(start.X + borderWidth[0] + borderWidth[1] + borderWidth[2]/2, start.Y);
            PointF newEnd2 = new PointF(end.X + borderWidth[0] + borderWidth[1] + borderWidth[2]/2, end.Y);
            PdfPen linePen = GetPen(leftBorder.BorderType,borderWidth[2], leftBorder.BorderColor);
            // The top border is chosen as in DrawCellBorders: TopBorder in the first row,
            // otherwise the first UpdatedTopBorders segment, or none.
            CellLayoutInfo.CellBorder topBorder = isFirstRow ? cellLayoutInfo.TopBorder : (cellLayoutInfo.UpdatedTopBorders.Count > 0) ? new List<CellLayoutInfo.CellBorder>(cellLayoutInfo.UpdatedTopBorders.Keys)[0] : null;
            // A matching top border shortens only the inner line, starting it lower by the first
            // line plus the gap, so the inner strokes of the top and left borders meet at the
            // corner.
            if (topBorder != null && topBorder.BorderType == leftBorder.BorderType && topBorder.RenderingLineWidth == leftBorder.RenderingLineWidth)
            {
                newStart2 = new PointF(newStart2.X, newStart2.Y + borderWidth[0] + borderWidth[1]);
            }
            PDFGraphics.DrawLine(linePen, newStart2, newEnd2);
        }
        #endregion
    }
}
