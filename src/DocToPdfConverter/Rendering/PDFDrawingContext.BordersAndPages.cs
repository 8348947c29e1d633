/*
 * Draws double and triple border strokes and double text lines into the PDF, and runs the per-page
 * drawing sequence. Every multi-line routine asks GetBorderLineWidthArray for an array in which
 * entries 0, 2 and 4 are used as stroke thicknesses and entries 1 and 3 as the spacing between
 * strokes. Strokes are centered at cumulative offsets from the start point and are shortened where
 * they meet adjoining borders. Draw(page) sets the page margin and bounds, paints background and
 * watermarks, then draws each layouted widget with its behind shapes, notes, tags and revision
 * balloons. Across calls it carries hyperlinks, auto-tag state, the auto-tag count and comment
 * start marks in fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.DocIO.DLS;
using Syncfusion.Layouting;

namespace Syncfusion.DocToPdfConverter.Rendering
{
    internal partial class PDFDrawingContext : DocIO.DLS.Rendering.DocumentLayouter
    {
        #region methods

        /// <summary>
        /// Draws the triple line top border.
        /// </summary>
        /// <param name="topBorder">The top border.</param>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        private void DrawTripleLineTopBorder(Border topBorder, PointF start, PointF end,
           bool isLeftBorderSame, bool isRightBorderSame)
        {
            // Each stroke's Y is its offset plus half its own thickness, because a pen is centered
            // on its line. With widths [1, 2, 1, 2, 1] the three lines sit 0.5, 3.5 and 6.5 below
            // start.Y.
            float[] borderLineWidth = GetBorderLineWidthArray(topBorder.BorderType, topBorder.LineWidth);
            PdfPen pen;
            PointF startPoint;
            PointF endPoint;
            pen = GetPen(topBorder.BorderType, borderLineWidth[0], topBorder.Color);
            // The first, outermost line is never shortened, so it runs the full length and closes
            // the corners against the side borders.
            startPoint = new PointF(start.X, start.Y + borderLineWidth[0] / 2);
            endPoint = new PointF(end.X, end.Y + borderLineWidth[0] / 2);

            PDFGraphics.DrawLine(pen, startPoint, endPoint);

            pen = GetPen(topBorder.BorderType, borderLineWidth[2], topBorder.Color);
            startPoint = new PointF(start.X, start.Y + borderLineWidth[0] + borderLineWidth[1] + borderLineWidth[2] / 2);
            endPoint = new PointF(end.X, end.Y + borderLineWidth[0] + borderLineWidth[1] + borderLineWidth[2] / 2);
            // When the left border has the same style, the middle line starts after the side
            // border's first stroke and gap, so the two borders meet at the corner instead of
            // crossing. With w0 = 1 and w1 = 2 the start moves right by 3.
            if (isLeftBorderSame)
                startPoint = new PointF(startPoint.X + borderLineWidth[0] + borderLineWidth[1], startPoint.Y);
            // On the right, the middle line is pulled back by the sum of entries 3 and 4.
            if (isRightBorderSame)
                endPoint = new PointF(endPoint.X - (borderLineWidth[3] + borderLineWidth[4]), endPoint.Y);
            PDFGraphics.DrawLine(pen, startPoint, endPoint);

            pen = GetPen(topBorder.BorderType, borderLineWidth[4], topBorder.Color);
            startPoint = new PointF(start.X, start.Y + borderLineWidth[0] + borderLineWidth[1] + borderLineWidth[2] + borderLineWidth[3] + borderLineWidth[4] / 2);
            endPoint = new PointF(end.X, end.Y + borderLineWidth[0] + borderLineWidth[1] + borderLineWidth[2] + borderLineWidth[3] + borderLineWidth[4] / 2);
            // The innermost line is inset by four entries on each side, one stroke and gap deeper
            // than the middle line.
            if (isLeftBorderSame)
                startPoint = new PointF(startPoint.X + borderLineWidth[0] + borderLineWidth[1] + borderLineWidth[2] + borderLineWidth[3], startPoint.Y);
            if (isRightBorderSame)
                endPoint = new PointF(endPoint.X - (borderLineWidth[1] + borderLineWidth[2] + borderLineWidth[3] + borderLineWidth[4]), endPoint.Y);
            PDFGraphics.DrawLine(pen, startPoint, endPoint);
        }
        /// <summary>
        /// Draws the multi line bottom border.
        /// </summary>
        /// <param name="bottomBorder">The bottom border.</param>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        private void DrawMultiLineBottomBorder(Border bottomBorder, PointF start, PointF end,
            bool isLeftBorderSame, bool isRightBorderSame)
        {
            // Borders that IsDoubleBorder does not accept all go to the triple-line path.
            if (IsDoubleBorder(bottomBorder))
            {
                DrawDoubleLineBottomBorder(bottomBorder, start, end, isLeftBorderSame, isRightBorderSame);
            }
            else
            {
                DrawTripleLineBottomBorder(bottomBorder, start, end, isLeftBorderSame, isRightBorderSame);
            }
        }
        /// <summary>
        /// This mirrors the top border: the upper, inner line is shortened at matching corners,
        /// while the lower, outermost line keeps the full length and closes the corners. With [1,
        /// 2, 1] the upper line is inset by 3 on each side.
        /// </summary>
        private void DrawDoubleLineBottomBorder(Border bottomBorder, PointF start, PointF end,
            bool isLeftBorderSame, bool isRightBorderSame)
        {
            float[] borderLineWidth = GetBorderLineWidthArray(bottomBorder.BorderType, bottomBorder.LineWidth);
            PdfPen pen;
            PointF startPoint;
            PointF endPoint;
            pen = GetPen(bottomBorder.BorderType, borderLineWidth[0], bottomBorder.Color);
            startPoint = new PointF(start.X, start.Y + borderLineWidth[0] / 2);
            endPoint = new PointF(end.X, end.Y + borderLineWidth[0] / 2);
            if (isLeftBorderSame)
                startPoint = new PointF(startPoint.X + borderLineWidth[0] + borderLineWidth[1], startPoint.Y);
            if (isRightBorderSame)
                endPoint = new PointF(endPoint.X - (borderLineWidth[1] + borderLineWidth[2]), endPoint.Y);
            PDFGraphics.DrawLine(pen, startPoint, endPoint);

            pen = GetPen(bottomBorder.BorderType, borderLineWidth[2], bottomBorder.Color);
            startPoint = new PointF(start.X, start.Y + borderLineWidth[0] + borderLineWidth[1] + borderLineWidth[2] / 2);
            endPoint = new PointF(end.X, end.Y + borderLineWidth[0] + borderLineWidth[1] + borderLineWidth[2] / 2);

            PDFGraphics.DrawLine(pen, startPoint, endPoint);
        }
        /// <summary>
        /// Draws two parallel strokes with no corner trimming, so no adjoining border is needed.
        /// The pen colour comes from GetTextColor, and black is used when that colour is black.
        /// </summary>
        private void DrawDoubleLine(WCharacterFormat charFormat, BorderStyle borderType, float lineWidth, PointF start, PointF end)
        {
            float[] borderLineWidth = GetBorderLineWidthArray(borderType, lineWidth);
            Color textcolor = GetTextColor(charFormat);
            Color color = Color.Black;
            if (textcolor != Color.Black)
            {
                color = textcolor;
            }
            PdfPen pen;
            PointF startPoint;
            PointF endPoint;
            pen = GetPen(borderType, borderLineWidth[0], color);
            startPoint = new PointF(start.X, start.Y + borderLineWidth[0] / 2);
            endPoint = new PointF(end.X, end.Y + borderLineWidth[0] / 2);

            PDFGraphics.DrawLine(pen, startPoint, endPoint);

            pen = GetPen(borderType, borderLineWidth[2], color);
            startPoint = new PointF(start.X, start.Y + borderLineWidth[0] + borderLineWidth[1] + borderLineWidth[2] / 2);
            endPoint = new PointF(end.X, end.Y + borderLineWidth[0] + borderLineWidth[1] + borderLineWidth[2] / 2);
            PDFGraphics.DrawLine(pen, startPoint, endPoint);
        }
        /// <summary>
        /// Only the third, bottom-most line keeps the full length. The top line is inset the most
        /// (entries 0 to 3 on the left, 1 to 4 on the right) and the middle line by one stroke and
        /// gap, giving the stepped corner that the matching side border fills.
        /// </summary>
        private void DrawTripleLineBottomBorder(Border bottomBorder, PointF start, PointF end,
            bool isLeftBorderSame, bool isRightBorderSame)
        {
            float[] borderLineWidth = GetBorderLineWidthArray(bottomBorder.BorderType, bottomBorder.LineWidth);
            PdfPen pen;
            PointF startPoint;
            PointF endPoint;
            pen = GetPen(bottomBorder.BorderType, borderLineWidth[0], bottomBorder.Color);
            startPoint = new PointF(start.X, start.Y + borderLineWidth[0] / 2);
            endPoint = new PointF(end.X, end.Y + borderLineWidth[0] / 2);
            if (isLeftBorderSame)
                startPoint = new PointF(startPoint.X + borderLineWidth[0] + borderLineWidth[1] + borderLineWidth[2] + borderLineWidth[3], startPoint.Y);
            if (isRightBorderSame)
                endPoint = new PointF(endPoint.X - (borderLineWidth[1] + borderLineWidth[2] + borderLineWidth[3] + borderLineWidth[4]), endPoint.Y);
            PDFGraphics.DrawLine(pen, startPoint, endPoint);

            pen = GetPen(bottomBorder.BorderType, borderLineWidth[2], bottomBorder.Color);
            startPoint = new PointF(start.X, start.Y + borderLineWidth[0] + borderLineWidth[1] + borderLineWidth[2] / 2);
            endPoint = new PointF(end.X, end.Y + borderLineWidth[0] + borderLineWidth[1] + borderLineWidth[2] / 2);
            if (isLeftBorderSame)
                startPoint = new PointF(startPoint.X + borderLineWidth[0] + borderLineWidth[1], startPoint.Y);
            if (isRightBorderSame)
                endPoint = new PointF(endPoint.X - (borderLineWidth[1] + borderLineWidth[2]), endPoint.Y);
            PDFGraphics.DrawLine(pen, startPoint, endPoint);

            pen = GetPen(bottomBorder.BorderType, borderLineWidth[4], bottomBorder.Color);
            startPoint = new PointF(start.X, start.Y + borderLineWidth[0] + borderLineWidth[1] + borderLineWidth[2] + borderLineWidth[3] + borderLineWidth[4] / 2);
            endPoint = new PointF(end.X, end.Y + borderLineWidth[0] + borderLineWidth[1] + borderLineWidth[2] + borderLineWidth[3] + borderLineWidth[4] / 2);

            PDFGraphics.DrawLine(pen, startPoint, endPoint);
        }
        /// <summary>
        /// Draws the multi line between border.
        /// </summary>
        /// <param name="betweenBorder">The between border.</param>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        private void DrawMultiLineBetweenBorder(Border betweenBorder, PointF start, PointF end,
            bool isLeftBorderSame, bool isRightBorderSame, Border leftBorder, Border rightBorder, bool isOverlapLeft, bool isOverlapRight)
        {
            // The same double/triple choice as for bottom borders, with the side borders and
            // overlap flags passed through.
            if (IsDoubleBorder(betweenBorder))
            {
                DrawDoubleLineBetweenBorder(betweenBorder, start, end, isLeftBorderSame, isRightBorderSame, leftBorder, rightBorder, isOverlapLeft, isOverlapRight);
            }
            else
            {
                DrawTripleLineBetweenBorder(betweenBorder, start, end, isLeftBorderSame, isRightBorderSame, leftBorder, rightBorder, isOverlapLeft, isOverlapRight);
            }
        }

        /// <summary>
        /// Unlike top and bottom borders, both strokes are shortened. A matching side border trims
        /// each stroke by one stroke and gap. A differing side border trims it by that border's
        /// full thickness, so the between border does not paint over the side border.
        /// </summary>
        private void DrawDoubleLineBetweenBorder(Border betweenBorder, PointF start, PointF end, bool isLeftBorderSame,
           bool isRightBorderSame, Border leftBorder, Border rightBorder, bool isOverlapLeft, bool isOverlapRight)
        {
            float[] borderLineWidth = GetBorderLineWidthArray(betweenBorder.BorderType, betweenBorder.LineWidth);
            // Side-border arrays are built only when the border exists and differs in style. A
            // null array means no trimming on that side, and a matching style is handled by the
            // isLeftBorderSame branch, which takes precedence.
            float[] leftBorderLineWidth = (leftBorder != null && !isLeftBorderSame) ?
                GetBorderLineWidthArray(leftBorder.BorderType, leftBorder.LineWidth) : null;
            float[] rightBorderLineWidth = (rightBorder != null && !isRightBorderSame) ?
                GetBorderLineWidthArray(rightBorder.BorderType, rightBorder.LineWidth) : null;

            PdfPen pen;
            PointF startPoint;
            PointF endPoint;
            pen = GetPen(betweenBorder.BorderType, borderLineWidth[0], betweenBorder.Color);
            // Keeps the first stroke's pen, because pen is reassigned below and the vertical
            // connectors must use the first stroke's thickness.
            PdfPen firstLinePen = pen;
            startPoint = new PointF(start.X, start.Y + borderLineWidth[0] / 2);
            endPoint = new PointF(end.X, end.Y + borderLineWidth[0] / 2);

            if (isLeftBorderSame)
                startPoint = new PointF(startPoint.X + borderLineWidth[0] + borderLineWidth[1], startPoint.Y);
            else if (leftBorderLineWidth != null)
                startPoint = new PointF(startPoint.X + GetLeftRightLineWidht(leftBorderLineWidth, true), startPoint.Y);

            if (isRightBorderSame)
                endPoint = new PointF(endPoint.X - (borderLineWidth[1] + borderLineWidth[2]), endPoint.Y);
            else if (rightBorderLineWidth != null)
                endPoint = new PointF(endPoint.X - GetLeftRightLineWidht(rightBorderLineWidth, false), endPoint.Y);

            PDFGraphics.DrawLine(pen, startPoint, endPoint);

            pen = GetPen(betweenBorder.BorderType, borderLineWidth[2], betweenBorder.Color);
            startPoint = new PointF(start.X, start.Y + borderLineWidth[0] + borderLineWidth[1] + borderLineWidth[2] / 2);
            endPoint = new PointF(end.X, end.Y + borderLineWidth[0] + borderLineWidth[1] + borderLineWidth[2] / 2);

            if (isLeftBorderSame)
                startPoint = new PointF(startPoint.X + borderLineWidth[0] + borderLineWidth[1], startPoint.Y);
            else if (leftBorderLineWidth != null)
                startPoint = new PointF(startPoint.X + GetLeftRightLineWidht(leftBorderLineWidth, true), startPoint.Y);

            if (isRightBorderSame)
                endPoint = new PointF(endPoint.X - (borderLineWidth[1] + borderLineWidth[2]), endPoint.Y);
            else if (rightBorderLineWidth != null)
                endPoint = new PointF(endPoint.X - GetLeftRightLineWidht(rightBorderLineWidth, false), endPoint.Y);

            PDFGraphics.DrawLine(pen, startPoint, endPoint);

            // When the between border overlaps a side, a vertical stroke closes that end. It runs
            // the full depth w0 + w1 + w2, centered half a stroke inside the edge. With [1, 2, 1]
            // the left connector runs from start.Y to start.Y + 4 at start.X + 0.5.
            if (isOverlapRight || isOverlapLeft)
            {
                //Left overlapped borders
                if (isOverlapLeft)
                {
                    PointF verticalStart = new PointF(start.X + borderLineWidth[0] / 2, start.Y);
                    PointF verticalEnd = new PointF(start.X + borderLineWidth[0] / 2, start.Y + borderLineWidth[0] + borderLineWidth[1]
                        + borderLineWidth[2]);
                    PDFGraphics.DrawLine(firstLinePen, verticalStart, verticalEnd);
                }
                //Right overlapped borders
                if (isOverlapRight)
                {
                    PointF verticalStart = new PointF(end.X - borderLineWidth[0] / 2, end.Y);
                    PointF verticalEnd = new PointF(end.X - borderLineWidth[0] / 2, end.Y + borderLineWidth[0] + borderLineWidth[1]
                        + borderLineWidth[2]);
                    PDFGraphics.DrawLine(firstLinePen, verticalStart, verticalEnd);
                }
            }
        }
        /// <summary>
        /// This is the triple-line version of the between border. It uses the same precedence
        /// between matching and differing side borders, and draws two vertical connectors per
        /// overlapping side, which outline the stacked strokes.
        /// </summary>
        private void DrawTripleLineBetweenBorder(Border betweenBorder, PointF start, PointF end, bool isLeftBorderSame,
            bool isRightBorderSame, Border leftBorder, Border rightBorder, bool isOverlapLeft, bool isOverlapRight)
        {
            float[] borderLineWidth = GetBorderLineWidthArray(betweenBorder.BorderType, betweenBorder.LineWidth);
            float[] leftBorderLineWidth = (leftBorder != null && !isLeftBorderSame) ?
                GetBorderLineWidthArray(leftBorder.BorderType, leftBorder.LineWidth) : null;
            float[] rightBorderLineWidth = (rightBorder != null && !isRightBorderSame) ?
                GetBorderLineWidthArray(rightBorder.BorderType, rightBorder.LineWidth) : null;
            PdfPen pen;
            PointF startPoint;
            PointF endPoint;
            pen = GetPen(betweenBorder.BorderType, borderLineWidth[0], betweenBorder.Color);
            PdfPen firstLinePen = pen;
            startPoint = new PointF(start.X, start.Y + borderLineWidth[0] / 2);
            endPoint = new PointF(end.X, end.Y + borderLineWidth[0] / 2);
            // The outer stroke is inset by four entries on a matching side, the same as the
            // innermost stroke below.
            if (isLeftBorderSame)
                startPoint = new PointF(startPoint.X + borderLineWidth[0] + borderLineWidth[1] + borderLineWidth[2] + borderLineWidth[3],
                    startPoint.Y);
            else if (leftBorderLineWidth != null)
                startPoint = new PointF(startPoint.X + GetLeftRightLineWidht(leftBorderLineWidth, true), startPoint.Y);
            if (isRightBorderSame)
                endPoint = new PointF(endPoint.X - (borderLineWidth[1] + borderLineWidth[2] + borderLineWidth[3] + borderLineWidth[4]),
                    endPoint.Y);
            else if (rightBorderLineWidth != null)
                endPoint = new PointF(endPoint.X - GetLeftRightLineWidht(rightBorderLineWidth, false), endPoint.Y);

            PDFGraphics.DrawLine(pen, startPoint, endPoint);

            pen = GetPen(betweenBorder.BorderType, borderLineWidth[2], betweenBorder.Color);
            startPoint = new PointF(start.X, start.Y + borderLineWidth[0] + borderLineWidth[1] + borderLineWidth[2] / 2);
            endPoint = new PointF(end.X, end.Y + borderLineWidth[0] + borderLineWidth[1] + borderLineWidth[2] / 2);

            // When the left side overlaps, the middle stroke is inset only by w0 + w1 so that it
            // reaches the second vertical connector; otherwise it is inset by w0 through w3. On
            // the right, overlap removes w1 + w2 and leaves w3 + w4.
            if (isLeftBorderSame)
                startPoint = new PointF(startPoint.X + borderLineWidth[0] + borderLineWidth[1] + (isOverlapLeft ? 0 : borderLineWidth[2]
                    + borderLineWidth[3]), startPoint.Y);
            else if (leftBorderLineWidth != null)
                startPoint = new PointF(startPoint.X + GetLeftRightLineWidht(leftBorderLineWidth, true), startPoint.Y);

            if (isRightBorderSame)
                endPoint = new PointF(endPoint.X - ((isOverlapRight ? 0 : borderLineWidth[1] + borderLineWidth[2])
                    + borderLineWidth[3] + borderLineWidth[4]), endPoint.Y);
            else if (rightBorderLineWidth != null)
                endPoint = new PointF(endPoint.X - GetLeftRightLineWidht(rightBorderLineWidth, false), endPoint.Y);

            PDFGraphics.DrawLine(pen, startPoint, endPoint);

            pen = GetPen(betweenBorder.BorderType, borderLineWidth[4], betweenBorder.Color);
            startPoint = new PointF(start.X, start.Y + borderLineWidth[0] + borderLineWidth[1] + borderLineWidth[2] + borderLineWidth[3] +
                               borderLineWidth[4] / 2);
            endPoint = new PointF(end.X, end.Y + borderLineWidth[0] + borderLineWidth[1] + borderLineWidth[2] + borderLineWidth[3] +
                               borderLineWidth[4] / 2);

            if (isLeftBorderSame)
                startPoint = new PointF(startPoint.X + borderLineWidth[0] + borderLineWidth[1] + borderLineWidth[2] + borderLineWidth[3],
                    startPoint.Y);
            else if (leftBorderLineWidth != null)
                startPoint = new PointF(startPoint.X + GetLeftRightLineWidht(leftBorderLineWidth, true), startPoint.Y);
            if (isRightBorderSame)
                endPoint = new PointF(endPoint.X - (borderLineWidth[1] + borderLineWidth[2] + borderLineWidth[3] + borderLineWidth[4]),
                    endPoint.Y);
            else if (rightBorderLineWidth != null)
                endPoint = new PointF(endPoint.X - GetLeftRightLineWidht(rightBorderLineWidth, false), endPoint.Y);
            PDFGraphics.DrawLine(pen, startPoint, endPoint);

            // Each overlapping side gets two full-depth verticals, one at half the first stroke
            // and one at the centre of the middle stroke. With [1, 2, 1, 2, 1] the left pair sits
            // at start.X + 0.5 and start.X + 3.5 and spans 7 units.
            if (isOverlapRight || isOverlapLeft)
            {
                //Left overlapped borders
                if (isOverlapLeft)
                {
                    PointF verticalStart = new PointF(start.X + borderLineWidth[0] / 2, start.Y);
                    PointF verticalEnd = new PointF(verticalStart.X, start.Y + borderLineWidth[0] + borderLineWidth[1] + borderLineWidth[2] + borderLineWidth[3]
                        + borderLineWidth[4]);
                    PDFGraphics.DrawLine(firstLinePen, verticalStart, verticalEnd);
                    verticalStart = new PointF(start.X + borderLineWidth[0] + borderLineWidth[1] + borderLineWidth[2] / 2, start.Y);
                    verticalEnd = new PointF(verticalStart.X, verticalEnd.Y);
                    PDFGraphics.DrawLine(firstLinePen, verticalStart, verticalEnd);
                }
                //Right overlapped borders
                if (isOverlapRight)
                {
                    PointF verticalStart = new PointF(end.X - borderLineWidth[0] / 2, end.Y);
                    PointF verticalEnd = new PointF(verticalStart.X, end.Y + borderLineWidth[0] + borderLineWidth[1] + borderLineWidth[2] + borderLineWidth[3]
                        + borderLineWidth[4]);
                    PDFGraphics.DrawLine(firstLinePen, verticalStart, verticalEnd);
                    verticalStart = new PointF(end.X - (borderLineWidth[0] + borderLineWidth[1] + borderLineWidth[2] / 2), end.Y);
                    verticalEnd = new PointF(verticalStart.X, verticalEnd.Y);
                    PDFGraphics.DrawLine(firstLinePen, verticalStart, verticalEnd);
                }
            }
        }

        /// <summary>
        /// Returns how far a side border reaches horizontally. A triple array gives w1 + w2 + w3
        /// plus w0 on the left or w4 on the right. A 3- or 4-entry array gives w1 plus w0 or w2.
        /// Anything shorter gives 0, so single-line side borders cause no trimming. Example: [1, 2,
        /// 1] gives 4; [1, 2, 1, 2, 1] gives 7.
        /// </summary>
        private float GetLeftRightLineWidht(float[] lineArray, bool isLeft)
        {
            float lineHeight = 0;
            if (lineArray.Length > 4)
            {
                lineHeight += lineArray[1] + lineArray[2] + lineArray[3];
                return lineHeight + ((isLeft) ? lineArray[0] : lineArray[4]);
            }
            else if (lineArray.Length > 2)
            {
                lineHeight += lineArray[1];
                return lineHeight + ((isLeft) ? lineArray[0] : lineArray[2]);
            }
            return lineHeight;
        }

        /// <summary>
        /// Fills a rectangle anchored at the page origin; the caller passes page sizes truncated to
        /// int.
        /// </summary>
        internal void DrawBackgroundColor(Color bgColor, int width, int height)
        {
            PDFGraphics.DrawRectangle(GetPDFBrush(bgColor), new Rectangle(0, 0, width, height));
        }

        /// <summary>
        /// Stretches the image to the whole page size, whatever its aspect ratio.
        /// </summary>
        internal void DrawBackgroundImage(Image image, WPageSetup pageSetup)
        {
            PdfImage pdfImage = GetPdfImage(image);
            PDFGraphics.DrawImage(pdfImage, 0, 0, pageSetup.PageSize.Width, pageSetup.PageSize.Height);
            // The source image is disposed only when the PdfImage wraps a different image object;
            // disposing the one it still holds would break the drawn image.
            if (image != null && pdfImage != null && pdfImage.InternalImage != image)
            {
                image.Dispose();
                image = null;
            }
        }
        /// <summary>
        /// Only picture and text watermarks are drawn; any other type falls through and draws
        /// nothing.
        /// </summary>
        internal void DrawWatermark(Watermark watermark, WPageSetup pageSetup,RectangleF bounds)
        {
            switch (watermark.Type)
            {
                case WatermarkType.PictureWatermark:
                    DrawImageWatermark(watermark as PictureWatermark, bounds, pageSetup);
                    break;
                case WatermarkType.TextWatermark:
                    DrawTextWatermark(watermark as TextWatermark, bounds, pageSetup);
                    break;
            }
        }
        /// <summary>
        /// Draw the corresponding Syncfusion.DocIO.DLS.Rendering.Page to the output Pdf document.
        /// </summary>
        /// <param name="page">A Syncfusion.DocIO.DLS.Rendering.Page to draw.</param>
        /// <param name="autoTagsCount">The running count of auto tags, updated after drawing.</param>
        internal void Draw(Syncfusion.DocIO.DLS.Rendering.Page page, ref int autoTagsCount)
        {
            // With mirror margins, even-numbered pages take their left margin from the right
            // margin value, and the result is stored in the field for the rest of this page's
            // drawing.
            m_pageMarginLeft = page.Setup.Margins.Left;
            if (page.DocSection.Document.DOP.MirrorMargins && page.Number % 2 == 0)
                m_pageMarginLeft = page.Setup.Margins.Right;
            PDFGraphics.DocIOPageBounds = new RectangleF(0, 0, (int)page.Setup.PageSize.Width, (int)page.Setup.PageSize.Height);
            // The running tag count is loaded into the field here and written back through the ref
            // parameter at the end, so numbering continues from page to page.
            autoTagCount = autoTagsCount;
            // Snapshot of the auto-tag setting taken before header/footer handling switches
            // AutoTag off. The later restore checks this snapshot, not the toggled property.
            bool autoTag = AutoTag;
            bool isWordArt = false;
            // X position where the revision balloon pane starts, 10 units right of the right
            // margin. Example: page width 612 and right margin 72 give 550.
            float CommentS_MARGIN_RIGHT = page.DocSection.PageSetup.PageSize.Width - page.DocSection.PageSetup.Margins.Right + 10;
            // Backgrounds, watermarks and the balloon pane are painted only when the page has
            // widgets, and before any content, so everything else draws on top.
            if (page.PageWidgets.Count != 0)
            {
                if (page.DocSection.Document.Background.Type == BackgroundType.Picture && page.BackgroundImage != null)
                {
                    DrawBackgroundImage(page.BackgroundImage, page.Setup);
                }
                if (page.DocSection.Document.Background.Type == BackgroundType.Color)
                {
                    DrawBackgroundColor(page.BackgroundColor, (int)page.Setup.PageSize.Width, (int)page.Setup.PageSize.Height);
                }
                // Watermarks come from header/footer widgets and are drawn first so that body text
                // stays readable over them. When isWordArt is set the draw is skipped here and
                // done after the header/footer widget.
                for (int i = 0; i < page.PageWidgets.Count; i++)
                {
                    if (page.PageWidgets[i].Widget is HeaderFooter)
                    {
                        Watermark WaterMark = (page.PageWidgets[i].Widget as HeaderFooter).Watermark;
                        if (((page.PageWidgets[i].Widget as HeaderFooter).WriteWatermark && !IsEmptyWaterMark(WaterMark)))
                        {
                            // Draw the watermark before rendering the body content, so that watermark does not block font if watermark is fully filled with the submitted data
 
                            if (WaterMark != null && WaterMark.OrderIndex != int.MaxValue)
                            {
                                // A watermark with an order index other than int.MaxValue may be
                                // deferred; IsWaterMarkNeedToBeDraw decides, and the result is
                                // read again in the main loop.
                                isWordArt = IsWaterMarkNeedToBeDraw(page, page.PageWidgets[i].Widget as HeaderFooter);
                            }
                            if(!isWordArt)
                            {
                                if (AutoTag)
                                {
                                    // The watermark area takes its X and Y from page widget 2, its
                                    // width from the client width, and its height from widget 1's
                                    // Y minus widget 2's Y, so at least three page widgets are
                                    // needed. Example: Y values 72 and 720 give a height of 648.
                                    PdfArtifact artifact = new PdfArtifact(PdfArtifactType.Pagination, new RectangleF(page.PageWidgets[2].Bounds.X,
                                    page.PageWidgets[2].Bounds.Y, page.Setup.ClientWidth, page.PageWidgets[1].Bounds.Y - page.PageWidgets[2].Bounds.Y), new PdfAttached(PdfEdge.Top), PdfArtifactSubType.Watermark);
                                    PDFGraphics.SetTag(artifact);
                                }
                                DrawWatermark(WaterMark, page.Setup, new RectangleF(page.PageWidgets[2].Bounds.X,
                                    page.PageWidgets[2].Bounds.Y, page.Setup.ClientWidth, page.PageWidgets[1].Bounds.Y - page.PageWidgets[2].Bounds.Y));
                                if (AutoTag)
                                {
                                    PDFGraphics.ReSetTag();
                                }
                            }
                        }
                    }
                }
                // When the document has revision balloons, a light grey pane 250 wide and the full
                // page height is painted from the pane start.
                if (page.DocSection.Document.TrackChangesBalloonCount > 0)
                    PDFGraphics.DrawRectangle(new PdfSolidBrush(System.Drawing.Color.FromArgb(240, 240, 240)), new RectangleF(CommentS_MARGIN_RIGHT, 0, 250,
                        page.DocSection.PageSetup.PageSize.Height));
            }
            // Stays true until behind shapes have been drawn using the combined header and footer
            // count, so that combined draw runs only once per page.
            bool isBehindShapeRendered = true;
            bool isFootEndNotesRendered = false;
            for (int i = 0; i < page.PageWidgets.Count; i++)
            {
                // A hyperlink left open at the end of the previous page is restored at the first
                // non-header/footer widget, so a link that crosses a page break continues.
                if (!(page.PageWidgets[i].Widget is HeaderFooter))
                {
                    if (m_prevPageHyperlink != null)
                    {
                        currHyperlink = m_prevPageHyperlink;
                        m_prevPageHyperlink = null;
                    }
                }
                LayoutedWidget currWidget = page.PageWidgets[i];
                if (currWidget.Widget is HeaderFooter)
                {
                    // With tagging on, non-empty header/footer content becomes a pagination
                    // artifact: widget 0 is tagged as a top header and any other as a bottom
                    // footer. AutoTag is switched off so the content is not tagged as structure,
                    // and it is restored after the widget is drawn.
                    if (autoTag)
                    {
                        if ((currWidget.Widget as HeaderFooter).ChildEntities.Count > 0)
                        {
                            AutoTag = false;
                            PdfEdge pagePart;
                            PdfArtifactSubType textType;
                            if (i == 0)
                            {
                                pagePart = PdfEdge.Top;
                                textType = PdfArtifactSubType.Header;
                            }
                            else
                            {
                                pagePart = PdfEdge.Bottom;
                                textType = PdfArtifactSubType.Footer;
                            }
                            PdfArtifact artifact = new PdfArtifact(PdfArtifactType.Pagination, new RectangleF(currWidget.Bounds.X, currWidget.Bounds.Y, currWidget.Bounds.Width, currWidget.Bounds.Height), new PdfAttached(pagePart), textType);
                            PDFGraphics.SetTag(artifact);
                        }
                    }
                }
                // Header/footer widgets are drawn with rendershape false; body widgets with true.
                bool rendershape = !(currWidget.Widget is HeaderFooter);
                // The first time, behind shapes are drawn with the header plus footer count. After
                // that, each body widget draws all of the page's behind widgets when there are
                // any.
                if ((page.NumberOfBehindWidgetsInHeader > 0 || page.NumberOfBehindWidgetsInFooter > 0) && isBehindShapeRendered)
                {
                    isBehindShapeRendered = false;
                    int nCount = page.NumberOfBehindWidgetsInHeader + page.NumberOfBehindWidgetsInFooter;
                    DrawBehindWidgets(page.BehindWidgets, currWidget.Widget, nCount, rendershape);
                }
                else if (!(currWidget.Widget is HeaderFooter) && page.BehindWidgets.Count > 0)
                    DrawBehindWidgets(page.BehindWidgets, currWidget.Widget, page.BehindWidgets.Count, true);
                if (!(currWidget.Widget is HeaderFooter))
                {
                    // Footnotes and endnotes are drawn once, just before the first body widget.
                    if (!isFootEndNotesRendered)
                    {
                        for (int j = 0; j < page.FootnoteWidgets.Count; j++)
                        {
                            Draw(page.FootnoteWidgets[j], true);
                        }
                        for (int j = 0; j < page.EndnoteWidgets.Count; j++)
                        {
                            Draw(page.EndnoteWidgets[j], true);
                        }
                        isFootEndNotesRendered = true;
                    }
                }
                Draw(currWidget, rendershape);
                DrawOverLappedShapeWidgets(rendershape);
                // A deferred watermark is drawn after its header/footer widget, using the same
                // area and artifact tagging as the early path.
                if (isWordArt && page.PageWidgets[i].Widget is HeaderFooter)
                {
                    if (AutoTag)
                    {
                        PdfArtifact artifact = new PdfArtifact(PdfArtifactType.Pagination, new RectangleF(page.PageWidgets[2].Bounds.X,
                                        page.PageWidgets[2].Bounds.Y, page.Setup.ClientWidth, page.PageWidgets[1].Bounds.Y - page.PageWidgets[2].Bounds.Y), new PdfAttached(PdfEdge.Top), PdfArtifactSubType.Watermark);
                        PDFGraphics.SetTag(artifact);
                    }
                    DrawWatermark((page.PageWidgets[i].Widget as HeaderFooter).Watermark, page.Setup, new RectangleF(page.PageWidgets[2].Bounds.X,
                                    page.PageWidgets[2].Bounds.Y, page.Setup.ClientWidth, page.PageWidgets[1].Bounds.Y - page.PageWidgets[2].Bounds.Y));
                    if (AutoTag)
                    {
                        PDFGraphics.ReSetTag();
                    }
                }
                if (currParagraph != null)
                {
                    currParagraph = null;
                }
                // A hyperlink still open after the last widget is stored for the next page's call.
                if (i == page.PageWidgets.Count - 1 && currHyperlink != null)
                {
                    m_prevPageHyperlink = currHyperlink;
                }
                if (currWidget.Widget is HeaderFooter)
                {
                    // Restores AutoTag and closes the artifact only when the snapshot shows
                    // tagging was on and the artifact was opened for non-empty content.
                    if (autoTag)
                    {
                        if ((currWidget.Widget as HeaderFooter).ChildEntities.Count > 0)
                        {
                            AutoTag = true;
                            PDFGraphics.ReSetTag();
                        }
                    }
                }
                //Add the comments balloon below the underlying text for better visual experience
                //Draw the comment and formatting text in the right side of the page corresponding to word
                if (!(currWidget.Widget is HeaderFooter))
                {
                    if (m_commentMarks != null)
                    {
                        DrawCommentMarks(page.DocSection.Document.RevisionOptions);
                    }

                    for(int j=0;j<page.TrackChangesMarkups.Count;j++)
                    {
                        RevisionOptions ro = page.DocSection.Document.RevisionOptions;
                        TrackChangesMarkups currMarkup = page.TrackChangesMarkups[j];
                        // Each balloon is 210 wide, starts 20 units into the pane, and copies the
                        // Y position and height of the markup's layouted widget.
                        RectangleF drawingBounds = new RectangleF(CommentS_MARGIN_RIGHT + 20, currMarkup.LtWidget.Bounds.Y, 210,
                       currMarkup.LtWidget.Bounds.Height);
                        
                        // For comments the leader line is raised by ExtraSpacing; other markups
                        // use the position as it is.
                        float textHeightDiff = (currMarkup is CommentsMarkups) ?  (currMarkup as CommentsMarkups).ExtraSpacing : 0f;
                        PointF pInit = new PointF(currMarkup.Position.X, currMarkup.Position.Y - textHeightDiff);
                        // The dotted leader runs level from the markup to 5 units before the pane,
                        // then slants to 10 units below the balloon's top. Example: pane at 550
                        // gives a bend at 545 and an end at 570.
                        PointF p1 = new PointF(CommentS_MARGIN_RIGHT - 5, currMarkup.Position.Y - textHeightDiff);
                        PointF p2 = new PointF(CommentS_MARGIN_RIGHT + 20, currMarkup.LtWidget.Bounds.Y + 10);
                        
                        // Red remains for any markup that is not a comment, deletion or formatting
                        // change.
                        Color color = Color.Red;

                        bool isDone = false;

                        if (currMarkup is CommentsMarkups)
                        {
                            // Comments marked done pass extra arguments, so both the outline and
                            // the fill take a different colour.
                            isDone = (currMarkup as CommentsMarkups).Comment.Done;
                            if (isDone)
                                color = GetRevisionColor(ro.CommentColor, false, isDone);
                            else
                                color = GetRevisionColor(ro.CommentColor);
                        }
                        else if (currMarkup.TypeOfMarkup == Syncfusion.DocIO.DLS.RevisionType.Deletions)
                            color = GetRevisionColor(ro.DeletedTextColor);
                        else if (currMarkup.TypeOfMarkup == Syncfusion.DocIO.DLS.RevisionType.Formatting)
                            color = GetRevisionColor(ro.RevisedPropertiesColor);

                        PdfPen pen = new PdfPen(color, 1);
                        PdfPen thinpen = new PdfPen(color, 0.5f);
                        thinpen.DashStyle = PdfDashStyle.Dot;
                        PDFGraphics.DrawLine(thinpen, pInit, p1);
                        PDFGraphics.DrawLine(thinpen, p1, p2);
                        // Comment balloons are filled with a colour derived from the comment
                        // colour; other balloons are white and also get markup triangles at the
                        // text position.
                        PDFGraphics.DrawRoundedRectangle(drawingBounds, 5, pen, (currMarkup is CommentsMarkups) ? new PdfSolidBrush(GetRevisionFillColor(ro.CommentColor, isDone)) : new PdfSolidBrush(Color.White));
                        if (!(currMarkup is CommentsMarkups))
                            DrawMarkupTriangles(currMarkup.Position, color);
                        // Pending comment start marks are moved aside while the balloon content is
                        // drawn and put back afterwards, so drawing the balloon's own text does
                        // not use up marks that belong to the body text.
                        List<KeyValuePair<string, bool>> states = null;
                        if (m_previousLineCommentStartMarks != null && m_previousLineCommentStartMarks.Count > 0)
                        {
                            states = m_previousLineCommentStartMarks;
                            m_previousLineCommentStartMarks = null;
                        }
                        Draw(currMarkup.LtWidget, true);
                        if (states != null)
                            m_previousLineCommentStartMarks = states;
                    }
                }
            }
            // Writes the updated tag count back to the caller for the next page.
            autoTagsCount = autoTagCount;
        }

        #endregion


    }

}
