/*
 * Draws the two- and three-line border styles of table cells and paragraphs as parallel PDF lines.
 * A style is first expanded by GetBorderLineWidthArray into alternating line and gap widths: three
 * entries for two-line styles and five for three-line styles. Each line is then drawn with a pen
 * as wide as its entry, at an offset equal to the sum of the entries before it plus half its own
 * width. Each line's ends are shortened or lengthened only when the neighbouring border has the
 * same style and width, so the bands of adjoining borders meet. Table-cell borders take a
 * CellLayoutInfo and its CellBorder objects, while paragraph borders take a Border with flags
 * computed by the caller.
 */
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.Layouting;
using Syncfusion.Pdf.Graphics;
using System;
using System.Collections.Generic;
using System.Drawing;
namespace Syncfusion.DocToPdfConverter.Rendering
{
    internal partial class PDFDrawingContext : DocumentLayouter
    {
        #region Multi_LineBorder
        /// <summary>
        /// Routes a table cell's right border to the double-line drawer for the seven two-line
        /// styles.
        /// </summary>
        private void DrawMultiLineRightBorder(CellLayoutInfo cellLayoutInfo, CellLayoutInfo.CellBorder rightBorder, PointF start, PointF end, bool isFirstRow, bool isLastRow, bool isFirstCell, bool isLastCell)
        {
            switch (rightBorder.BorderType)
            {
                case BorderStyle.Double:
                case BorderStyle.ThinThickSmallGap:
                case BorderStyle.ThinThinSmallGap:
                case BorderStyle.ThinThickMediumGap:
                case BorderStyle.ThickThinMediumGap:
                case BorderStyle.ThinThickLargeGap:
                case BorderStyle.ThickThinLargeGap:
                    DrawDoubleLineRightBorder(cellLayoutInfo, rightBorder, start, end, isFirstRow, isLastRow, isFirstCell, isLastCell);
                    break;
                case BorderStyle.ThinThickThinSmallGap:
                    break;
                case BorderStyle.ThickThickThinMediumGap:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Draws a cell's right border as two vertical lines, where widths index 0 and 2 are the
        /// lines and index 1 is the gap between them.
        /// </summary>
        private void DrawDoubleLineRightBorder(CellLayoutInfo cellLayoutInfo, CellLayoutInfo.CellBorder rightBorder, PointF start, PointF end, bool isFirstRow, bool isLastRow, bool isFirstCell, bool isLastCell)
        {
            // For example, ThinThickMediumGap with a line width of 2 yields {2, 1, 1}: a 2-wide
            // line, a 1-wide gap and a 1-wide line.
            float[] lineWidthArray = GetBorderLineWidthArray(rightBorder.BorderType, rightBorder.BorderLineWidth);
            PdfPen borderPen = GetPen(rightBorder.BorderType, lineWidthArray[0], rightBorder.BorderColor);
            // On the first row the cell's own top border is used. On later rows the last key in
            // UpdatedTopBorders is used, taken in the dictionary's enumeration order, or null when
            // that dictionary is empty.
            CellLayoutInfo.CellBorder topBorder = isFirstRow ? cellLayoutInfo.TopBorder : cellLayoutInfo.UpdatedTopBorders.Count > 0 ? new List<CellLayoutInfo.CellBorder>(cellLayoutInfo.UpdatedTopBorders.Keys)[cellLayoutInfo.UpdatedTopBorders.Count - 1] : null;
            // The stroke is centred on the path, so shifting by half the pen width keeps the
            // line's left edge at start.X.
            PointF fromPoint = new PointF(start.X + lineWidthArray[0] / 2, start.Y);
            PointF toPoint = new PointF(end.X + lineWidthArray[0] / 2, end.Y);
            // The top border only counts as matching when both its style and its
            // RenderingLineWidth equal this border's.
            if (topBorder != null && topBorder.BorderType == rightBorder.BorderType && topBorder.RenderingLineWidth == rightBorder.RenderingLineWidth)
            {
                // Moving the start down by the first line plus the gap makes this line begin level
                // with the second line of a matching top border, instead of crossing that border's
                // first line.
                fromPoint = new PointF(fromPoint.X, fromPoint.Y + lineWidthArray[0] + lineWidthArray[1]);
            }
            PDFGraphics.DrawLine(borderPen, fromPoint, toPoint);
            // The second line's centre lies past the first line and the gap. With widths {2, 1,
            // 1}, that is start.X + 2 + 1 + 0.5 = start.X + 3.5.
            fromPoint = new PointF(start.X + lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2] / 2, start.Y);
            toPoint = new PointF(end.X + lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2] / 2, end.Y);
            // The second line gets its own pen, because the two lines of a thin-thick style have
            // different widths.
            borderPen = GetPen(rightBorder.BorderType, lineWidthArray[2], rightBorder.BorderColor);
            // The next cell's top border is compared here rather than this cell's own top border,
            // so the second line steps down when the neighbouring cell's top border matches.
            if (cellLayoutInfo.NextCellTopBorder != null && cellLayoutInfo.NextCellTopBorder.BorderType == rightBorder.BorderType
                && cellLayoutInfo.NextCellTopBorder.RenderingLineWidth == rightBorder.RenderingLineWidth)
            {
                fromPoint = new PointF(fromPoint.X, fromPoint.Y + lineWidthArray[0] + lineWidthArray[1]);
            }
            // The second line is extended in two cases, and both need this cell's bottom border to
            // match the right border in style and width. The first case is the last row where the
            // next cell's bottom border differs in both style and width. The second case is the
            // last cell.
            if (((isLastRow && cellLayoutInfo.NextCellBottomBorder != null
                    && cellLayoutInfo.NextCellBottomBorder.BorderType != rightBorder.BorderType
                    && cellLayoutInfo.NextCellBottomBorder.RenderingLineWidth != rightBorder.RenderingLineWidth
                    && (cellLayoutInfo.BottomBorder != null && cellLayoutInfo.BottomBorder.BorderType == rightBorder.BorderType
                    && cellLayoutInfo.BottomBorder.RenderingLineWidth == rightBorder.RenderingLineWidth))
                || (isLastCell && (cellLayoutInfo.BottomBorder != null && cellLayoutInfo.BottomBorder.BorderType == rightBorder.BorderType
                    && cellLayoutInfo.BottomBorder.RenderingLineWidth == rightBorder.RenderingLineWidth))))

            {
                // Adding the full band thickness (line, gap, line) carries the second line past
                // the bottom of a matching bottom border.
                toPoint = new PointF(toPoint.X, toPoint.Y + lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2]);
            }
            // The first and second lines are stroked separately, so an adjustment to one line's
            // ends never moves the other.
            PDFGraphics.DrawLine(borderPen, fromPoint, toPoint);
        }

        /// <summary>
        /// Chooses the bottom border drawer from the bottom border's own style, so the cell must
        /// have a BottomBorder.
        /// </summary>
        private void DrawMultiLineBottomBorder(CellLayoutInfo cellLayoutInfo, PointF start, PointF end, bool isBiDiTable)
        {
            switch (cellLayoutInfo.BottomBorder.BorderType)
            {
                case BorderStyle.Double:
                case BorderStyle.ThinThickSmallGap:
                case BorderStyle.ThinThinSmallGap:
                case BorderStyle.ThinThickMediumGap:
                case BorderStyle.ThickThinMediumGap:
                case BorderStyle.ThinThickLargeGap:
                case BorderStyle.ThickThinLargeGap:
                    DrawDoubleLineBottomBorder(cellLayoutInfo, start, end, isBiDiTable);
                    break;
                case BorderStyle.ThinThickThinSmallGap:
                    break;
                case BorderStyle.ThickThickThinMediumGap:
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Draws a cell's bottom border as two horizontal lines, offset in Y by the same width
        /// array that the vertical borders use.
        /// </summary>
        private void DrawDoubleLineBottomBorder(CellLayoutInfo cellLayoutInfo, PointF start, PointF end, bool isBiDiTable)
        {
            //Draw first border
            float[] lineWidthArray = GetBorderLineWidthArray(cellLayoutInfo.BottomBorder.BorderType, cellLayoutInfo.BottomBorder.BorderLineWidth);
            // The first line uses the width at index 0, which is the top line of the band.
            PdfPen borderPen = GetPen(cellLayoutInfo.BottomBorder.BorderType, lineWidthArray[0], cellLayoutInfo.BottomBorder.BorderColor);
            // Moving the line down by half the pen width puts its upper edge at start.Y.
            PointF from = new PointF(start.X, start.Y + lineWidthArray[0] / 2);
            PointF to = new PointF(end.X, end.Y + lineWidthArray[0] / 2);
            // In a left-to-right table the left border lies at the line's start. When that left
            // border matches, the first line starts after the left border's first line and gap.
            if (!isBiDiTable && cellLayoutInfo.LeftBorder != null && cellLayoutInfo.LeftBorder.BorderType == cellLayoutInfo.BottomBorder.BorderType
                && cellLayoutInfo.LeftBorder.RenderingLineWidth == cellLayoutInfo.BottomBorder.RenderingLineWidth)
            {
                from = new PointF(from.X + lineWidthArray[0] + lineWidthArray[1], from.Y);
            }
            else if (isBiDiTable && cellLayoutInfo.RightBorder != null && cellLayoutInfo.RightBorder.BorderType == cellLayoutInfo.BottomBorder.BorderType
                && cellLayoutInfo.RightBorder.RenderingLineWidth == cellLayoutInfo.BottomBorder.RenderingLineWidth)
            {
                // In a right-to-left table the cell's right border lies at the start side, so it
                // takes the place of the left border in the check.
                from = new PointF(from.X + lineWidthArray[0] + lineWidthArray[1], from.Y);
            }

            // The end side uses the opposite border from the start side: the left border in a
            // right-to-left table and the right border otherwise.
            if (isBiDiTable && cellLayoutInfo.LeftBorder != null && cellLayoutInfo.LeftBorder.BorderType == cellLayoutInfo.BottomBorder.BorderType
                && cellLayoutInfo.LeftBorder.RenderingLineWidth == cellLayoutInfo.BottomBorder.RenderingLineWidth)
            {
                // At the end, the line is extended only by the width of the first line, not by the
                // whole band.
                to = new PointF(to.X + lineWidthArray[0], to.Y);
            }
            else if (!isBiDiTable && cellLayoutInfo.RightBorder != null && cellLayoutInfo.RightBorder.BorderType == cellLayoutInfo.BottomBorder.BorderType
                && cellLayoutInfo.RightBorder.RenderingLineWidth == cellLayoutInfo.BottomBorder.RenderingLineWidth)
            {
                // This is the same extension as the right-to-left case, applied to the right
                // border of a left-to-right table.
                to = new PointF(to.X + lineWidthArray[0], to.Y);
            }
            PDFGraphics.DrawLine(borderPen, from, to);
            //Draw Second border
            borderPen = GetPen(cellLayoutInfo.BottomBorder.BorderType, lineWidthArray[2], cellLayoutInfo.BottomBorder.BorderColor);
            // The second line's Y is the first line plus the gap plus half the second line's
            // width. For a Double style at width 0.5, that is start.Y + 0.5 + 0.5 + 0.25.
            from = new PointF(start.X, start.Y + lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2] / 2);
            // Both endpoints take their Y from start.Y, so the second line is horizontal at
            // start.Y's level.
            to = new PointF(end.X, start.Y + lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2] / 2);
            // At the end side, a matching border lengthens the second line by the full band
            // thickness, so it reaches the far edge of that border's band.
            if (!isBiDiTable && cellLayoutInfo.RightBorder != null && cellLayoutInfo.RightBorder.BorderType == cellLayoutInfo.BottomBorder.BorderType
                && cellLayoutInfo.RightBorder.RenderingLineWidth == cellLayoutInfo.BottomBorder.RenderingLineWidth)
            {
                to = new PointF(to.X + lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2], to.Y);
            }
            else if (isBiDiTable && cellLayoutInfo.RightBorder != null && cellLayoutInfo.LeftBorder != null && cellLayoutInfo.LeftBorder.BorderType == cellLayoutInfo.BottomBorder.BorderType
                && cellLayoutInfo.LeftBorder.RenderingLineWidth == cellLayoutInfo.BottomBorder.RenderingLineWidth)
            {
                // This branch is for right-to-left tables. It requires a non-null RightBorder but
                // compares the LeftBorder, and it extends the line by the same full band.
                to = new PointF(to.X + lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2], to.Y);
            }
            // The second line is drawn after its endpoints have been adjusted, using the pen sized
            // from width index 2.
            PDFGraphics.DrawLine(borderPen, from, to);
        }

        /// <summary>
        /// Routes a cell's top-border segment to the double-line drawer for the seven two-line
        /// styles. The border is passed in, so the caller chooses which segment is drawn.
        /// </summary>
        private void DrawMultiLineTopBorder(CellLayoutInfo cellLayoutInfo, CellLayoutInfo.CellBorder topBorder, PointF start, PointF end, bool isStart, bool isEnd)
        {
            switch (topBorder.BorderType)
            {
                case BorderStyle.Double:
                case BorderStyle.ThinThickSmallGap:
                case BorderStyle.ThinThinSmallGap:
                case BorderStyle.ThinThickMediumGap:
                case BorderStyle.ThickThinMediumGap:
                case BorderStyle.ThinThickLargeGap:
                case BorderStyle.ThickThinLargeGap:
                    DrawDoubleLineTopBorder(cellLayoutInfo, topBorder, start, end, isStart, isEnd);
                    break;
                case BorderStyle.ThinThickThinSmallGap:
                    break;
                case BorderStyle.ThickThickThinMediumGap:
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Draws a cell's top border as two horizontal lines. The first line is trimmed against the
        /// adjacent cells' borders, and the second against this cell's own side borders.
        /// </summary>
        private void DrawDoubleLineTopBorder(CellLayoutInfo cellLayoutInfo, CellLayoutInfo.CellBorder topBorder, PointF start, PointF end, bool isStart, bool isEnd)
        {
            //Draw first border
            float[] lineWidthArray = GetBorderLineWidthArray(topBorder.BorderType, topBorder.BorderLineWidth);
            PdfPen borderPen = GetPen(topBorder.BorderType, lineWidthArray[0], topBorder.BorderColor);
            // As on the bottom border, the first line is moved down half its width so its upper
            // edge sits at start.Y.
            PointF from = new PointF(start.X, start.Y + lineWidthArray[0] / 2);
            PointF to = new PointF(end.X, end.Y + lineWidthArray[0] / 2);
            // AdjCellLeftBorder is stored on the top border itself. When it matches, the first
            // line starts after that border's first line and gap.
            if (topBorder.AdjCellLeftBorder != null && topBorder.AdjCellLeftBorder.BorderType == topBorder.BorderType
                && topBorder.AdjCellLeftBorder.RenderingLineWidth == topBorder.RenderingLineWidth)
            {
                from = new PointF(from.X + lineWidthArray[0] + lineWidthArray[1], from.Y);
            }
            // AdjCellRightBorder is checked in the same way for the end of the first line.
            if (topBorder.AdjCellRightBorder != null && topBorder.AdjCellRightBorder.BorderType == topBorder.BorderType
              && topBorder.AdjCellRightBorder.RenderingLineWidth == topBorder.RenderingLineWidth)
            {
                // The end is pulled back by the gap plus the second line's width. It is not pulled
                // back by the first line's width, so the end trim differs from the start trim.
                to = new PointF(to.X - (lineWidthArray[1] + lineWidthArray[2]), to.Y);
            }
            PDFGraphics.DrawLine(borderPen, from, to);
            //Draw Second border
            borderPen = GetPen(topBorder.BorderType, lineWidthArray[2], topBorder.BorderColor);
            // The second line lies one first line plus one gap below start.Y, centred on its own
            // pen width.
            from = new PointF(start.X, start.Y + lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2] / 2);
            to = new PointF(end.X, end.Y + lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2] / 2);
            // The second line is trimmed against the cell's own left border only when isStart is
            // set, meaning the segment begins at the cell's left edge.
            if (isStart && cellLayoutInfo.LeftBorder != null && cellLayoutInfo.LeftBorder.BorderType == topBorder.BorderType
              && cellLayoutInfo.LeftBorder.RenderingLineWidth == topBorder.RenderingLineWidth)
            {
                from = new PointF(from.X + lineWidthArray[0] + lineWidthArray[1], from.Y);
            }
            // The second line's end is trimmed only when isEnd is set and the cell's right border
            // matches. It uses the same pull-back as the first line.
            if (isEnd && cellLayoutInfo.RightBorder != null && cellLayoutInfo.RightBorder.BorderType == topBorder.BorderType
                && cellLayoutInfo.RightBorder.RenderingLineWidth == topBorder.RenderingLineWidth)
            {
                to = new PointF(to.X - (lineWidthArray[1] + lineWidthArray[2]), to.Y);
            }
            PDFGraphics.DrawLine(borderPen, from, to);
        }
        #endregion Multi_LineBorder

        /// <summary>
        /// Determines whether the given border type is multi-line or not.
        /// </summary>
        private bool IsMultiLineBorder(BorderStyle borderType)
        {
            // Only the seven two-line styles return true, so any three-line style is rejected by
            // this check.
            switch (borderType)
            {
                case BorderStyle.Double:
                case BorderStyle.ThinThickSmallGap:
                case BorderStyle.ThinThinSmallGap:
                case BorderStyle.ThinThickMediumGap:
                case BorderStyle.ThickThinMediumGap:
                case BorderStyle.ThinThickLargeGap:
                case BorderStyle.ThickThinLargeGap:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Determines whether the given paragraph border type is multi-line or not.
        /// </summary>
        private bool IsMultiLineParagraphBorder(BorderStyle borderType)
        {
            // The paragraph check accepts the seven two-line styles plus four three-line styles,
            // 11 in total. Every accepted style expands to three or five widths in
            // GetBorderLineWidthArray.
            switch (borderType)
            {
                case BorderStyle.Double:
                case BorderStyle.Triple:
                case BorderStyle.ThinThickSmallGap:
                case BorderStyle.ThinThinSmallGap:
                case BorderStyle.ThinThickThinSmallGap:
                case BorderStyle.ThinThickMediumGap:
                case BorderStyle.ThickThinMediumGap:
                case BorderStyle.ThickThickThinMediumGap:
                case BorderStyle.ThinThickLargeGap:
                case BorderStyle.ThickThinLargeGap:
                case BorderStyle.ThinThickThinLargeGap:
                    return true;
                default:
                    return false;
            }
        }

        #region GetBorderLineWidthArray

        /// <summary>
        /// Gets the border line width array.
        /// </summary>
        /// <param name="borderType">Type of the border.</param>
        /// <param name="lineWidth">Width of the line.</param>
        private float[] GetBorderLineWidthArray(BorderStyle borderType, float lineWidth)
        {
            // The one-element default stands for any style that the switch does not expand.
            float[] lineWidthArray = new float[] { lineWidth };
            int i;
            // Each factor that is zero or positive is scaled by lineWidth, and each negative entry
            // is used as a fixed absolute width. This lets a thin line keep its width when the
            // border grows thicker.
            switch (borderType)
            {
                // Double scales all three entries, so at width 1.5 it yields {1.5, 1.5, 1.5}.
                case BorderStyle.Double:
                    lineWidthArray = new float[] { 1f, 1f, 1f };
                    break;
                // Only the first entry scales here. At width 3 this gives {3, 0.75, 0.75}.
                case BorderStyle.ThinThickSmallGap:
                    lineWidthArray = new float[] { 1f, -0.75f, -0.75f };
                    break;
                case BorderStyle.ThinThinSmallGap:
                    lineWidthArray = new float[] { -0.75f, -0.75f, 1f };
                    break;
                case BorderStyle.ThinThickMediumGap:
                    lineWidthArray = new float[] { 1f, 0.5f, 0.5f };
                    break;
                case BorderStyle.ThickThinMediumGap:
                    lineWidthArray = new float[] { 0.5f, 0.5f, 1f };
                    break;
                case BorderStyle.ThinThickLargeGap:
                    lineWidthArray = new float[] { -1.5f, 1f, -0.75f };
                    break;
                case BorderStyle.ThickThinLargeGap:
                    lineWidthArray = new float[] { -0.75f, 1f, -1.5f };
                    break;
                // The five-entry arrays are three lines separated by two gaps, read by the
                // triple-line drawers at indexes 0, 2 and 4.
                case BorderStyle.Triple:
                    lineWidthArray = new float[] { 1f, 1f, 1f, 1f, 1f };
                    break;
                case BorderStyle.ThinThickThinSmallGap:
                    lineWidthArray = new float[] { -0.75f, -0.75f, 1f, -0.75f, -0.75f };
                    break;
                case BorderStyle.ThickThickThinMediumGap:
                    lineWidthArray = new float[] { 0.5f, 0.5f, 1f, 0.5f, 0.5f };
                    break;
                case BorderStyle.ThinThickThinLargeGap:
                    lineWidthArray = new float[] { -0.75f, 1f, -1.5f, 1f, -0.75f };
                    break;
            }
            // When the style was not expanded, the method returns lineWidth directly without
            // running the scaling loop. Callers that read index 1 or higher therefore need a
            // multi-line style.
            if (lineWidthArray.Length == 1)
                return new float[] { lineWidth };
            // The loop changes the newly created array in place, so the literal values in the
            // switch are never shared between calls.
            for (i = 0; i < lineWidthArray.Length; i++)
            {
                // For example, ThinThickLargeGap at width 2 maps {-1.5, 1, -0.75} to {1.5, 2,
                // 0.75}, because only the positive middle entry scales.
                if (lineWidthArray[i] >= 0)
                    lineWidthArray[i] *= lineWidth;
                else
                    lineWidthArray[i] = Math.Abs(lineWidthArray[i]);
            }
            // The array has 3 entries for two-line styles and 5 for three-line styles, in the
            // order line, gap, line, and so on.
            return lineWidthArray;
        }

        #endregion GetBorderLineWidthArray

        #region Render Paragraph Borders

        /// <summary>
        /// Determines whether [is double border] [the specified border].
        /// </summary>
        /// <param name="border">The border.</param>
        /// <returns>
        ///   <c>true</c> if [is double border] [the specified border]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsDoubleBorder(Border border)
        {
            // This is the same set as IsMultiLineBorder, applied to a paragraph Border. Everything
            // else is treated as three-line by the paragraph drawers.
            switch (border.BorderType)
            {
                case BorderStyle.Double:
                case BorderStyle.ThinThickSmallGap:
                case BorderStyle.ThinThinSmallGap:
                case BorderStyle.ThinThickMediumGap:
                case BorderStyle.ThickThinMediumGap:
                case BorderStyle.ThinThickLargeGap:
                case BorderStyle.ThickThinLargeGap:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Draws the multi line left border.
        /// </summary>
        /// <param name="leftBorder">The left border.</param>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        private void DrawMultiLineLeftBorder(Border leftBorder, PointF start, PointF end, bool isTopBorderSame, bool isBetweenBorderSame, bool isBottomBorderSame)
        {
            // Any border that is not two-line goes to the triple drawer, which reads five widths.
            // The style must therefore be one accepted by IsMultiLineParagraphBorder.
            if (IsDoubleBorder(leftBorder))
            {
                DrawDoubleLineLeftBorder(leftBorder, start, end, isTopBorderSame, isBetweenBorderSame, isBottomBorderSame);
            }
            else
            {
                // Three-line styles go to the triple drawer, which lays out lines at width indexes
                // 0, 2 and 4.
                DrawTripleLineLeftBorder(leftBorder, start, end, isTopBorderSame, isBetweenBorderSame, isBottomBorderSame);
            }
        }

        /// <summary>
        /// Draws the double line left border.
        /// </summary>
        /// <param name="leftBorder">The left border.</param>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        private void DrawDoubleLineLeftBorder(Border leftBorder, PointF start, PointF end, bool isTopBorderSame,
            bool isBetweenBorderSame, bool isBottomBorderSame)
        {
            //Draw first border
            float[] lineWidthArray = GetBorderLineWidthArray(leftBorder.BorderType, leftBorder.LineWidth);
            // The first line of a paragraph's left border is its outermost line, at start.X.
            PdfPen borderPen = GetPen(leftBorder.BorderType, lineWidthArray[0], leftBorder.Color);
            // Shifting by half the pen width puts the line's outer edge at start.X.
            PointF from = new PointF(start.X + lineWidthArray[0] / 2, start.Y);
            PointF to = new PointF(end.X + lineWidthArray[0] / 2, end.Y);
            // When the bottom border matches, the outer line is extended by the full band
            // thickness so it runs past the bottom border's lines.
            if (isBottomBorderSame)
            {
                to = new PointF(to.X, to.Y + lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2]);
            }
            PDFGraphics.DrawLine(borderPen, from, to);
            //Draw Second border
            borderPen = GetPen(leftBorder.BorderType, lineWidthArray[2], leftBorder.Color);
            // The second, inner line lies the first line plus the gap to the right of start.X.
            from = new PointF(start.X + lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2] / 2, start.Y);
            to = new PointF(end.X + lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2] / 2, end.Y);
            // A matching top border, or a matching between-paragraph border, shortens the inner
            // line's start. The inner line then begins level with the other border's second line.
            if (isTopBorderSame || isBetweenBorderSame)
            {
                from = new PointF(from.X, from.Y + lineWidthArray[0] + lineWidthArray[1]);
            }
            PDFGraphics.DrawLine(borderPen, from, to);
        }

        /// <summary>
        /// Draws the triple line left border.
        /// </summary>
        /// <param name="leftBorder">The left border.</param>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        private void DrawTripleLineLeftBorder(Border leftBorder, PointF start, PointF end, bool isTopBorderSame,
            bool isBetweenBorderSame, bool isBottomBorderSame)
        {
            //Draw first border
            float[] lineWidthArray = GetBorderLineWidthArray(leftBorder.BorderType, leftBorder.LineWidth);
            // In the triple drawer, the first pen uses width index 0. The middle and inner lines
            // use indexes 2 and 4.
            PdfPen borderPen = GetPen(leftBorder.BorderType, lineWidthArray[0], leftBorder.Color);
            PointF from = new PointF(start.X + lineWidthArray[0] / 2, start.Y);
            PointF to = new PointF(end.X + lineWidthArray[0] / 2, end.Y);
            // With a matching bottom border, the outer line is extended by the whole five-part
            // band: three lines and two gaps.
            if (isBottomBorderSame)
            {
                to = new PointF(to.X, to.Y + lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2] + lineWidthArray[3] + lineWidthArray[4]);
            }
            PDFGraphics.DrawLine(borderPen, from, to);
            //Draw Second border
            borderPen = GetPen(leftBorder.BorderType, lineWidthArray[2], leftBorder.Color);
            // The middle line is centred after the first line and the first gap.
            from = new PointF(start.X + (lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2] / 2), start.Y);
            to = new PointF(end.X + (lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2] / 2), end.Y);
            // Only a matching top border trims the middle line's start. A matching
            // between-paragraph border does not, unlike the inner line below.
            if (isTopBorderSame)
                from = new PointF(from.X, from.Y + lineWidthArray[0] + lineWidthArray[1]);
            // The middle line is extended by the first three widths, which reaches the middle line
            // of a matching bottom border.
            if (isBottomBorderSame)
                to = new PointF(to.X, to.Y + lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2]);
            PDFGraphics.DrawLine(borderPen, from, to);
            //Draw Third Border
            borderPen = GetPen(leftBorder.BorderType, lineWidthArray[4], leftBorder.Color);
            // For Triple at width 1, the widths are {1, 1, 1, 1, 1}, so the inner line is centred
            // at start.X + 4.5.
            from = new PointF(start.X + lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2] + lineWidthArray[3] + lineWidthArray[4] / 2, start.Y);
            to = new PointF(end.X + lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2] + lineWidthArray[3] + lineWidthArray[4] / 2, end.Y);
            // The inner line starts after the first four widths, which matches the position of the
            // other border's innermost line.
            if (isTopBorderSame || isBetweenBorderSame)
            {
                from = new PointF(from.X, from.Y + lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2] + lineWidthArray[3]);
            }
            PDFGraphics.DrawLine(borderPen, from, to);
        }

        /// <summary>
        /// Draws the multi line right border.
        /// </summary>
        /// <param name="rightBorder">The right border.</param>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        private void DrawMultiLineRightBorder(Border rightBorder, PointF start, PointF end, bool isTopBorderSame,
            bool isBetweenBorderSame, bool isBottomBorderSame)
        {
            // This paragraph overload of DrawMultiLineRightBorder has the same two-way split as
            // the left border. The triple path needs a five-entry width array.
            if (IsDoubleBorder(rightBorder))
            {
                DrawDoubleLineRightBorder(rightBorder, start, end, isTopBorderSame, isBetweenBorderSame, isBottomBorderSame);
            }
            else
            {
                DrawTripleLineRightBorder(rightBorder, start, end, isTopBorderSame, isBetweenBorderSame, isBottomBorderSame);
            }
        }

        /// <summary>
        /// Draws the double line right border.
        /// </summary>
        /// <param name="rightBorder">The right border.</param>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        private void DrawDoubleLineRightBorder(Border rightBorder, PointF start, PointF end, bool isTopBorderSame,
            bool isBetweenBorderSame, bool isBottomBorderSame)
        {
            //Draw first border
            float[] lineWidthArray = GetBorderLineWidthArray(rightBorder.BorderType, rightBorder.LineWidth);
            // For a right border, the first line is the one nearest start.X. It is trimmed at the
            // top rather than extended at the bottom.
            PdfPen borderPen = GetPen(rightBorder.BorderType, lineWidthArray[0], rightBorder.Color);
            PointF from = new PointF(start.X + lineWidthArray[0] / 2, start.Y);
            PointF to = new PointF(end.X + lineWidthArray[0] / 2, end.Y);
            // A matching top border or between-paragraph border makes the first line start after
            // the first line plus the gap.
            if (isTopBorderSame || isBetweenBorderSame)
            {
                from = new PointF(from.X, from.Y + lineWidthArray[0] + lineWidthArray[1]);
            }
            PDFGraphics.DrawLine(borderPen, from, to);
            //Draw Second border
            borderPen = GetPen(rightBorder.BorderType, lineWidthArray[2], rightBorder.Color);
            // The second line is centred past the first line and the gap, as on the left border.
            from = new PointF(start.X + lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2] / 2, start.Y);
            to = new PointF(end.X + lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2] / 2, end.Y);
            // Only the second line is extended by the full band when the bottom border matches.
            // This mirrors the left border, where the first line is the one extended.
            if (isBottomBorderSame)
            {
                to = new PointF(to.X, to.Y + lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2]);
            }
            PDFGraphics.DrawLine(borderPen, from, to);
        }

        /// <summary>
        /// Draws the triple line right border.
        /// </summary>
        /// <param name="rightBorder">The right border.</param>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        private void DrawTripleLineRightBorder(Border rightBorder, PointF start, PointF end, bool isTopBorderSame,
            bool isBetweenBorderSame, bool isBottomBorderSame)
        {
            //Draw first border
            float[] lineWidthArray = GetBorderLineWidthArray(rightBorder.BorderType, rightBorder.LineWidth);
            // On the right border, the first line is the innermost of the three. Its top trim
            // spans the first four widths.
            PdfPen borderPen = GetPen(rightBorder.BorderType, lineWidthArray[0], rightBorder.Color);
            PointF from = new PointF(start.X + lineWidthArray[0] / 2, start.Y);
            PointF to = new PointF(end.X + lineWidthArray[0] / 2, end.Y);
            // The line is trimmed when either the top border or the between-paragraph border
            // matches.
            if (isTopBorderSame || isBetweenBorderSame)
                from = new PointF(from.X, from.Y + lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2] + lineWidthArray[3]);
            PDFGraphics.DrawLine(borderPen, from, to);
            //Draw Second border
            borderPen = GetPen(rightBorder.BorderType, lineWidthArray[2], rightBorder.Color);
            // The middle line is trimmed at the top only for a matching top border, and extended
            // at the bottom by the first three widths.
            from = new PointF(start.X + lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2] / 2, start.Y);
            to = new PointF(end.X + lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2] / 2, end.Y);
            // A matching between-paragraph border leaves the middle line's start unchanged.
            if (isTopBorderSame)
                from = new PointF(from.X, from.Y + lineWidthArray[0] + lineWidthArray[1]);
            // The bottom extension brings the middle line level with the middle line of a matching
            // bottom border.
            if (isBottomBorderSame)
                to = new PointF(to.X, to.Y + lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2]);
            PDFGraphics.DrawLine(borderPen, from, to);
            //Draw Third border
            borderPen = GetPen(rightBorder.BorderType, lineWidthArray[4], rightBorder.Color);
            // The third line is centred after the first four widths plus half its own width. This
            // is the same X as its end point.
            from = new PointF(start.X + lineWidthArray[0] + lineWidthArray[1] + (lineWidthArray[2] + lineWidthArray[3] + lineWidthArray[4] / 2), start.Y);
            to = new PointF(end.X + lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2] + lineWidthArray[3] + lineWidthArray[4] / 2, end.Y);
            // The outermost line alone is extended by the whole five-part band when the bottom
            // border matches.
            if (isBottomBorderSame)
                to = new PointF(to.X, to.Y + lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2] + lineWidthArray[3] + lineWidthArray[4]);
            PDFGraphics.DrawLine(borderPen, from, to);
        }

        /// <summary>
        /// Draws the multi line top border.
        /// </summary>
        /// <param name="topBorder">The top border.</param>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        private void DrawMultiLineTopBorder(Border topBorder, PointF start, PointF end, bool isLeftBorderSame,
            bool isRightBorderSame)
        {
            // Chooses the top-border drawer in the same way as the side borders, using
            // IsDoubleBorder.
            if (IsDoubleBorder(topBorder))
            {
                DrawDoubleLineTopBorder(topBorder, start, end, isLeftBorderSame, isRightBorderSame);
            }
            else
            {
                DrawTripleLineTopBorder(topBorder, start, end, isLeftBorderSame, isRightBorderSame);
            }
        }

        /// <summary>
        /// Draws the double line top border.
        /// </summary>
        /// <param name="topBorder">The top border.</param>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        private void DrawDoubleLineTopBorder(Border topBorder, PointF start, PointF end, bool isLeftBorderSame,
            bool isRightBorderSame)
        {
            //Draw first border
            float[] lineWidthArray = GetBorderLineWidthArray(topBorder.BorderType, topBorder.LineWidth);
            // The first line of a paragraph's top border always spans the full segment, whatever
            // the flags say.
            PdfPen borderPen = GetPen(topBorder.BorderType, lineWidthArray[0], topBorder.Color);
            // Shifting down by half the pen width keeps the line's upper edge at start.Y.
            PointF from = new PointF(start.X, start.Y + lineWidthArray[0] / 2);
            PointF to = new PointF(end.X, end.Y + lineWidthArray[0] / 2);
            PDFGraphics.DrawLine(borderPen, from, to);
            //Draw Second border
            borderPen = GetPen(topBorder.BorderType, lineWidthArray[2], topBorder.Color);
            // The second line lies one first line plus one gap below start.Y.
            from = new PointF(start.X, start.Y + lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2] / 2);
            to = new PointF(end.X, end.Y + lineWidthArray[0] + lineWidthArray[1] + lineWidthArray[2] / 2);
            // A matching left border moves the start of the second line right by the first line
            // plus the gap.
            if (isLeftBorderSame)
                from = new PointF(from.X + lineWidthArray[0] + lineWidthArray[1], from.Y);
            // A matching right border pulls the end back by the gap plus the second line's width.
            // This is the same amount as the cell top border's end trim.
            if (isRightBorderSame)
                to = new PointF(to.X - (lineWidthArray[1] + lineWidthArray[2]), to.Y);
            PDFGraphics.DrawLine(borderPen, from, to);
        }
        #endregion Render Paragraph Borders
    }
}
