#region Using NameSpaces

using System;
using Syncfusion.DocIO.DLS;
using System.Drawing;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.Layouting;
using Syncfusion.Pdf.Graphics;
using Syncfusion.DocToPDFConverter;
using Syncfusion.DocIO.ReaderWriter.DataStreamParser.Escher;

#endregion

namespace Syncfusion.DocToPdfConverter.Rendering
{
    internal partial class PDFDrawingContext : DocumentLayouter
    {
        #region Methods

        #region Shape

        #region Begin Arrow Head

        /// <summary>
        /// Draws the stealth begin arrow head.
        /// </summary>
        /// <param name="shape">The shape.</param>
        /// <param name="pen">The pen.</param>
        /// <param name="bounds">The bounds.</param>
        /// <param name="linePoints">The line points.</param>
        /// <param name="endPoint">The end point.</param>
        /// <param name="isArrowHeadExist">if set to <c>true</c> [is arrow head exist].</param>
        /// <param name="path">The path.</param>
        private void DrawStealthBeginArrowHead(Syncfusion.DocIO.DLS.Shape shape, Syncfusion.Pdf.Graphics.PdfPen pen, System.Drawing.RectangleF bounds, PointF[] linePoints, ref PointF endPoint, ref bool isArrowHeadExist, ref PdfPath path)
        {
            PointF[] points = FindArrowHeadPoints(shape, pen, bounds, linePoints, false, true);
            // StartFigure and CloseFigure keep the shaft segment as its own figure within the
            // caller's path.
            path.StartFigure();
            // An endPoint of (0,0) is read as none given, and the shaft then starts at
            // linePoints[1]; any end point at the origin takes this branch. Either way the shaft
            // stops at points[0], the base of the head.
            if (endPoint.X == 0f && endPoint.Y == 0f)
                path.AddLine(linePoints[1].X, linePoints[1].Y, points[0].X, points[0].Y);
            else
                path.AddLine(endPoint.X, endPoint.Y, points[0].X, points[0].Y);
            path.CloseFigure();
            AddStealthArrowHeadPoints(points, pen);
            // This tells the caller a head was drawn for this line.
            isArrowHeadExist = true;
        }

        /// <summary>
        /// Draws the stealth begin arrow head.
        /// </summary>
        /// <param name="shape">The shape.</param>
        /// <param name="pen">The pen.</param>
        /// <param name="bounds">The bounds.</param>
        /// <param name="linePoints">The line points.</param>
        /// <param name="endPoint">The end point.</param>
        /// <param name="isArrowHeadExist">if set to <c>true</c> [is arrow head exist].</param>
        /// <param name="path">The path.</param>
        private void DrawStealthBeginArrowHead(Syncfusion.DocIO.DLS.ChildShape shape, Syncfusion.Pdf.Graphics.PdfPen pen, System.Drawing.RectangleF bounds, PointF[] linePoints, ref PointF endPoint, ref bool isArrowHeadExist, ref PdfPath path)
        {
            // ChildShape overload of the method above, with the same steps and the same (0,0) rule
            // for endPoint.
            PointF[] points = FindArrowHeadPoints(shape, pen, bounds, linePoints, false, true);
            path.StartFigure();
            if (endPoint.X == 0f && endPoint.Y == 0f)
                path.AddLine(linePoints[1].X, linePoints[1].Y, points[0].X, points[0].Y);
            else
                path.AddLine(endPoint.X, endPoint.Y, points[0].X, points[0].Y);
            path.CloseFigure();
            AddStealthArrowHeadPoints(points, pen);
            isArrowHeadExist = true;
        }

        #endregion

        #region Draw Points

        /// <summary>
        /// Adds the close arrow head points.
        /// </summary>
        /// <param name="points">The points.</param>
        private void AddCloseArrowHeadPoints(PointF[] points, Syncfusion.Pdf.Graphics.PdfPen pen)
        {
            Syncfusion.Pdf.Graphics.PdfPath path = new Syncfusion.Pdf.Graphics.PdfPath();
            PointF[] pts = new PointF[3];
            pts[0] = points[1];
            pts[1] = points[2];
            pts[2] = points[3];
            path.AddPolygon(pts);
            path.CloseFigure();
            // The triangle is filled first and then stroked with the same pen, so the outline lies
            // over the fill and both use pen.Color. A new brush is made on every call.
            Graphics.FillPolygon(new SolidBrush(pen.Color), pts);
            PDFGraphics.DrawPath(pen, path);
        }

        /// <summary>
        /// Adds the stealth arrow head points.
        /// </summary>
        /// <param name="points">The points.</param>
        private void AddStealthArrowHeadPoints(PointF[] points, Syncfusion.Pdf.Graphics.PdfPen pen)
        {
            Syncfusion.Pdf.Graphics.PdfPath path = new Syncfusion.Pdf.Graphics.PdfPath();
            System.Drawing.PointF[] pts = new System.Drawing.PointF[4];
            pts[0] = points[1];
            pts[1] = points[2];
            pts[2] = points[3];
            // The fourth point is the centroid of the wing, tip, wing triangle, and closing the
            // polygon through it notches the back of the head. Example: (0,0), (6,3) and (0,6)
            // give (2,3).
            float x = (pts[0].X + pts[1].X + pts[2].X) / 3;
            float y = (pts[0].Y + pts[1].Y + pts[2].Y) / 3;
            pts[3] = new PointF(x, y);
            path.AddPolygon(pts);
            path.CloseFigure();
            Graphics.FillPolygon(new SolidBrush(pen.Color), pts);
            PDFGraphics.DrawPath(pen, path);
        }

        /// <summary>
        /// Adds the open arrow head points.
        /// </summary>
        /// <param name="points">The points.</param>
        /// <param name="path">The path.</param>
        private void AddOpenArrowHeadPoints(PointF[] points, ref Syncfusion.Pdf.Graphics.PdfPath path)
        {
            // Open heads only add two strokes to the caller's path, wing to tip to wing. Nothing
            // is filled and no figure is closed here.
            path.AddLine(points[1], points[2]);
            path.AddLine(points[2], points[3]);
        }
        #endregion

        #region Arrow Default Values

        /// <summary>
        /// Gets the open arrow default values - stroke open logic.
        /// </summary>
        /// <param name="lineFormat">The line format.</param>
        /// <param name="lineWidth">Width of the line.</param>
        /// <param name="arrowLength">Length of the arrow.</param>
        /// <param name="arrowAngle">The arrow angle.</param>
        /// <param name="adjustValue">The adjust value.</param>
        /// <param name="isFromBeginArrow">if set to <c>true</c> [is from begin arrow].</param>
        private void GetOpenArrowDefaultValues(LineFormat lineFormat, float lineWidth, ref float arrowLength, ref float arrowAngle, ref float adjustValue, bool isFromBeginArrow)
        {
            // The begin or end width is picked here and selects the table; GetArrowHeadLength then
            // selects the row. For a width value not listed, arrowLength, arrowAngle and
            // adjustValue keep the values they came in with.
            LineEndWidth endArrowHeadWidth = lineFormat.EndArrowheadWidth;
            if (isFromBeginArrow)
                endArrowHeadWidth = lineFormat.BeginArrowheadWidth;
            LineEndLength endArrowHeadLength;
            switch (endArrowHeadWidth)
            {
                case LineEndWidth.NarrowArrow:
                    endArrowHeadLength = lineFormat.EndArrowheadLength;
                    endArrowHeadLength = GetArrowHeadLength(lineFormat, isFromBeginArrow);
                    GetOpenNarrowArrowDefaultValues(endArrowHeadLength, lineWidth, ref arrowLength, ref arrowAngle, ref adjustValue);
                    break;
                case LineEndWidth.MediumWidthArrow:
                    endArrowHeadLength = GetArrowHeadLength(lineFormat, isFromBeginArrow);
                    GetOpenMediumArrowDefaultValues(endArrowHeadLength, lineWidth, ref arrowLength, ref arrowAngle, ref adjustValue);
                    break;
                case LineEndWidth.WideArrow:
                    endArrowHeadLength = GetArrowHeadLength(lineFormat, isFromBeginArrow);
                    GetOpenWideArrowDefaultValues(endArrowHeadLength, lineWidth, ref arrowLength, ref arrowAngle, ref adjustValue);
                    break;
            }
        }

        /// <summary>
        /// Gets close arrow default values - stroke close logic.
        /// </summary>
        /// <param name="lineFormat">The line format.</param>
        /// <param name="lineWidth">Width of the line.</param>
        /// <param name="arrowLength">Length of the arrow.</param>
        /// <param name="arrowAngle">The arrow angle.</param>
        /// <param name="adjustValue">The adjust value.</param>
        /// <param name="isFromBeginArrow">if set to <c>true</c> [is from begin arrow].</param>
        private void GetCloseArrowDefaultValues(LineFormat lineFormat, float lineWidth, ref float arrowLength, ref float arrowAngle, ref float adjustValue, bool isFromBeginArrow)
        {
            // This picks the table for closed and stealth heads by the same rules as the open
            // case: begin or end width selects the table, length selects the row, and an unlisted
            // width changes nothing.
            LineEndWidth endArrowHeadWidth = lineFormat.EndArrowheadWidth;
            if (isFromBeginArrow)
                endArrowHeadWidth = lineFormat.BeginArrowheadWidth;
            LineEndLength endArrowHeadLength;
            switch (endArrowHeadWidth)
            {
                case LineEndWidth.NarrowArrow:
                    endArrowHeadLength = lineFormat.EndArrowheadLength;
                    endArrowHeadLength = GetArrowHeadLength(lineFormat, isFromBeginArrow);
                    GetCloseNarrowArrowDefaultValues(endArrowHeadLength, lineWidth, ref arrowLength, ref arrowAngle, ref adjustValue);
                    break;
                case LineEndWidth.MediumWidthArrow:
                    endArrowHeadLength = GetArrowHeadLength(lineFormat, isFromBeginArrow);
                    GetCloseMediumArrowDefaultValues(endArrowHeadLength, lineWidth, ref arrowLength, ref arrowAngle, ref adjustValue);
                    break;
                case LineEndWidth.WideArrow:
                    endArrowHeadLength = GetArrowHeadLength(lineFormat, isFromBeginArrow);
                    GetCloseWideArrowDefaultValues(endArrowHeadLength, lineWidth, ref arrowLength, ref arrowAngle, ref adjustValue);
                    break;
            }
        }

        /// <summary>
        /// Gets the length of the arrow head.
        /// </summary>
        /// <param name="lineFormat">The line format.</param>
        /// <param name="isFromBeginArrow">if set to <c>true</c> [is from begin arrow].</param>
        /// <returns></returns>
        private LineEndLength GetArrowHeadLength(LineFormat lineFormat, bool isFromBeginArrow)
        {
            LineEndLength endArrowHeadLength = lineFormat.EndArrowheadLength;
            if (isFromBeginArrow)
                endArrowHeadLength = lineFormat.BeginArrowheadLength;
            return endArrowHeadLength;
        }

        /// <summary>
        /// Gets close narrow arrow default values.
        /// </summary>
        /// <param name="arrowHeadLength">Length of the arrow head.</param>
        /// <param name="lineWidth">Width of the line.</param>
        /// <param name="arrowLength">Length of the arrow.</param>
        /// <param name="arrowAngle">The arrow angle.</param>
        /// <param name="adjustValue">The adjust value.</param>
        private void GetCloseNarrowArrowDefaultValues(LineEndLength arrowHeadLength, float lineWidth, ref float arrowLength, ref float arrowAngle, ref float adjustValue)
        {
            // arrowAngle is the half-opening in degrees on each side of the shaft, arrowLength is
            // the wing length, and adjustValue is how far the base point is pulled back from the
            // line end. Lines of width 1 or less get fixed lengths; wider ones scale with the
            // width. Example: width 3 with medium length gives arrowLength = Math.Round(2.91) = 3
            // and adjustValue = 4.77.
            LineEndLength endArrowHeadLength = arrowHeadLength;
            switch (endArrowHeadLength)
            {
                case LineEndLength.ShortArrow:
                    if (lineWidth <= 1) arrowLength = 2.7f;
                    else arrowLength = lineWidth * .37f;
                    arrowAngle = 26;
                    adjustValue = lineWidth * 1.15f;
                    break;
                case LineEndLength.MediumLenArrow:
                    if (lineWidth <= 1) arrowLength = 4.2f;
                    else arrowLength = (float)Math.Round((lineWidth * .97f));
                    arrowAngle = 18.5f;
                    adjustValue = lineWidth * 1.59f;
                    break;
                case LineEndLength.LongArrow:
                    if (lineWidth <= 1) arrowLength = 9;
                    else arrowLength = (float)Math.Round((lineWidth * 2.05f));
                    arrowAngle = 11.3f;
                    adjustValue = lineWidth * 2.52f;
                    break;
            }
        }

        /// <summary>
        /// Gets close medium arrow default values.
        /// </summary>
        /// <param name="arrowHeadLength">Length of the arrow head.</param>
        /// <param name="lineWidth">Width of the line.</param>
        /// <param name="arrowLength">Length of the arrow.</param>
        /// <param name="arrowAngle">The arrow angle.</param>
        /// <param name="adjustValue">The adjust value.</param>
        private void GetCloseMediumArrowDefaultValues(LineEndLength arrowHeadLength, float lineWidth, ref float arrowLength, ref float arrowAngle, ref float adjustValue)
        {
            LineEndLength endArrowHeadLength = arrowHeadLength;
            switch (endArrowHeadLength)
            {
                case LineEndLength.ShortArrow:
                    if (lineWidth <= 1) arrowLength = 3.5f;
                    else arrowLength = lineWidth * 0.845f;
                    arrowAngle = 37;
                    adjustValue = lineWidth * 0.83f;
                    break;
                case LineEndLength.MediumLenArrow:
                    if (lineWidth <= 1) arrowLength = 5f;
                    else arrowLength = lineWidth * DEF_SCRIPT_FACTOR;
                    arrowAngle = 26.5f;
                    adjustValue = lineWidth * 1.15f;
                    break;
                case LineEndLength.LongArrow:
                    if (lineWidth <= 1) arrowLength = 8f;
                    else arrowLength = (float)Math.Round((lineWidth * 2.87f));
                    arrowAngle = 16.65f;
                    adjustValue = lineWidth * 1.75f;
                    break;
            }
        }

        /// <summary>
        /// Gets close wide arrow default values.
        /// </summary>
        /// <param name="arrowHeadLength">Length of the arrow head.</param>
        /// <param name="lineWidth">Width of the line.</param>
        /// <param name="arrowLength">Length of the arrow.</param>
        /// <param name="arrowAngle">The arrow angle.</param>
        /// <param name="adjustValue">The adjust value.</param>
        private void GetCloseWideArrowDefaultValues(LineEndLength arrowHeadLength, float lineWidth, ref float arrowLength, ref float arrowAngle, ref float adjustValue)
        {
            LineEndLength endArrowHeadLength = arrowHeadLength;
            switch (endArrowHeadLength)
            {
                case LineEndLength.ShortArrow:
                    if (lineWidth <= 1) arrowLength = 4.5f;
                    else arrowLength = lineWidth * 1.36f;
                    arrowAngle = 51.5f;
                    adjustValue = lineWidth * 0.65f;
                    break;
                case LineEndLength.MediumLenArrow:
                    if (lineWidth <= 1) arrowLength = 6.2f;
                    else arrowLength = lineWidth * 2.24f;
                    arrowAngle = 39.7f;
                    adjustValue = lineWidth * 0.78f;
                    break;
                case LineEndLength.LongArrow:
                    if (lineWidth <= 1) arrowLength = 9.45f;
                    else arrowLength = (float)Math.Round((lineWidth * 3.78f));
                    arrowAngle = 26.55f;
                    adjustValue = lineWidth * 1.13f;
                    break;
            }
        }

        /// <summary>
        /// Gets open narrow arrow default values.
        /// </summary>
        /// <param name="arrowHeadLength">Length of the arrow head.</param>
        /// <param name="lineWidth">Width of the line.</param>
        /// <param name="arrowLength">Length of the arrow.</param>
        /// <param name="arrowAngle">The arrow angle.</param>
        /// <param name="adjustValue">The adjust value.</param>
        private void GetOpenNarrowArrowDefaultValues(LineEndLength arrowHeadLength, float lineWidth, ref float arrowLength, ref float arrowAngle, ref float adjustValue)
        {
            // The three outputs mean the same as in the closed tables. At the same width and
            // length setting, every angle here is larger than its closed counterpart.
            LineEndLength endArrowHeadLength = arrowHeadLength;
            switch (endArrowHeadLength)
            {
                case LineEndLength.ShortArrow:
                    if (lineWidth <= 1) arrowLength = 5f;
                    else arrowLength = lineWidth * 2.8f;
                    arrowAngle = 32;
                    adjustValue = lineWidth * 0.9f;
                    break;
                case LineEndLength.MediumLenArrow:
                    // Math.Round rounds halves to even, so a width of 3 gives 10.5, which rounds
                    // to 10, not 11.
                    if (lineWidth <= 1) arrowLength = 7f;
                    else arrowLength = (float)Math.Round((lineWidth * 3.5));
                    arrowAngle = 22;
                    adjustValue = lineWidth * 1.3f;
                    break;
                case LineEndLength.LongArrow:
                    if (lineWidth <= 1) arrowLength = 9.5f;
                    else arrowLength = (float)Math.Round((lineWidth * 5f));
                    arrowAngle = 15.5f;
                    adjustValue = lineWidth * 1.83f;
                    break;
            }
        }

        /// <summary>
        /// Gets open medium arrow default values.
        /// </summary>
        /// <param name="arrowHeadLength">Length of the arrow head.</param>
        /// <param name="lineWidth">Width of the line.</param>
        /// <param name="arrowLength">Length of the arrow.</param>
        /// <param name="arrowAngle">The arrow angle.</param>
        /// <param name="adjustValue">The adjust value.</param>
        private void GetOpenMediumArrowDefaultValues(LineEndLength arrowHeadLength, float lineWidth, ref float arrowLength, ref float arrowAngle, ref float adjustValue)
        {
            LineEndLength endArrowHeadLength = arrowHeadLength;
            switch (endArrowHeadLength)
            {
                case LineEndLength.ShortArrow:
                    if (lineWidth <= 1) arrowLength = 5.5f;
                    else arrowLength = lineWidth * 3f;
                    arrowAngle = 41f;
                    adjustValue = lineWidth * 0.75f;
                    break;
                case LineEndLength.MediumLenArrow:
                    if (lineWidth <= 1) arrowLength = 7f;
                    else arrowLength = (float)Math.Round((lineWidth * 3.8));
                    arrowAngle = 30;
                    adjustValue = lineWidth;
                    break;
                case LineEndLength.LongArrow:
                    if (lineWidth <= 1) arrowLength = DEF_PICBULLET_SCALE_FACTOR;
                    else arrowLength = (float)Math.Round((lineWidth * 5f));
                    arrowAngle = 21f;
                    adjustValue = lineWidth * 1.35f;
                    break;
            }
        }

        /// <summary>
        /// Gets open wide arrow default values.
        /// </summary>
        /// <param name="arrowHeadLength">Length of the arrow head.</param>
        /// <param name="lineWidth">Width of the line.</param>
        /// <param name="arrowLength">Length of the arrow.</param>
        /// <param name="arrowAngle">The arrow angle.</param>
        /// <param name="adjustValue">The adjust value.</param>
        private void GetOpenWideArrowDefaultValues(LineEndLength arrowHeadLength, float lineWidth, ref float arrowLength, ref float arrowAngle, ref float adjustValue)
        {
            LineEndLength endArrowHeadLength = arrowHeadLength;
            switch (endArrowHeadLength)
            {
                case LineEndLength.ShortArrow:
                    if (lineWidth <= 1) arrowLength = 6.5f;
                    else arrowLength = lineWidth * 3.7f;
                    arrowAngle = 52;
                    adjustValue = lineWidth * 0.65f;
                    break;
                case LineEndLength.MediumLenArrow:
                    if (lineWidth <= 1) arrowLength = 8f;
                    else arrowLength = (float)Math.Round((lineWidth * 4.2));
                    arrowAngle = 40;
                    adjustValue = lineWidth;
                    break;
                case LineEndLength.LongArrow:
                    if (lineWidth <= 1) arrowLength = 10.5f;
                    else arrowLength = (float)Math.Round((lineWidth * 5.7f));
                    arrowAngle = 29;
                    adjustValue = lineWidth;
                    break;
            }
        }

        #endregion

        #region Find Angle & Points

        /// <summary>
        /// Finds the angle to left and right head point.
        /// </summary>
        /// <param name="isFlipHorizontal">if set to <c>true</c> [is flip horizontal].</param>
        /// <param name="isFlipVertical">if set to <c>true</c> [is flip vertical].</param>
        /// <param name="width">The width.</param>
        /// <param name="point1">The point1.</param>
        /// <param name="point2">The point2.</param>
        /// <param name="isFromBeginArrow">if set to <c>true</c> [is from begin arrow].</param>
        /// <returns></returns>
        private double FindAngleToLeftAndRightHeadPoint(bool isFlipHorizontal, bool isFlipVertical, float width, PointF point1, PointF point2, bool isFromBeginArrow)
        {
            double angle1 = 0;
            if (isFlipHorizontal && isFlipVertical)
            {
                // For a zero-width line the first Atan2 term collapses to 0 (see
                // FindArrowHeadAngleRadians), so in the doubly flipped case it is measured from
                // 360 rather than 180.
                if (width == 0)
                    angle1 = 360 - RadianToDegree(FindArrowHeadAngleRadians(point1, point2, true));
                else
                    angle1 = 180 - RadianToDegree(FindArrowHeadAngleRadians(point1, point2, true));
                // A begin arrow with non-zero width is turned by 180 degrees so its wings open
                // toward the other end of the line. A zero-width line keeps its angle.
                if (isFromBeginArrow)
                {
                    if (width != 0)
                        angle1 = angle1 - 180;
                }
            }
            else if (isFlipVertical || isFlipHorizontal)
                angle1 = 360 - RadianToDegree(FindArrowHeadAngleRadians(point1, point2, false));
            else
            {
                angle1 = 360 - RadianToDegree(FindArrowHeadAngleRadians(point1, point2, true));
                if (isFromBeginArrow)
                {
                    if (width != 0)
                        angle1 = angle1 - 180;
                }
            }

            return angle1;
        }

        /// <summary>
        /// Finds the angle to left and right head point.
        /// </summary>
        /// <param name="shape">The shape.</param>
        /// <param name="point1">The point1.</param>
        /// <param name="point2">The point2.</param>
        /// <param name="isFromBeginArrow">if set to <c>true</c> [is from begin arrow].</param>
        /// <returns></returns>
        private double FindAngleToLeftAndRightHeadPoint(Syncfusion.DocIO.DLS.Shape shape, PointF point1, PointF point2, bool isFromBeginArrow)
        {
            double angle1 = 0;
            if (shape.FlipHorizontal && shape.FlipVertical)
            {
                if (shape.Width == 0)
                    angle1 = 360 - RadianToDegree(FindArrowHeadAngleRadians(point1, point2, true));
                else
                    angle1 = 180 - RadianToDegree(FindArrowHeadAngleRadians(point1, point2, true));
                if (isFromBeginArrow)
                {
                    if (shape.Width != 0)
                        angle1 = angle1 - 180;
                }
            }
            else if (shape.FlipVertical || shape.FlipHorizontal)
                angle1 = 360 - RadianToDegree(FindArrowHeadAngleRadians(point1, point2, false));
            else
            {
                angle1 = 360 - RadianToDegree(FindArrowHeadAngleRadians(point1, point2, true));
                if (isFromBeginArrow)
                {
                    if (shape.Width != 0)
                        angle1 = angle1 - 180;
                }
            }

            return angle1;
        }

        /// <summary>
        /// Finds the arrow head angle radians.
        /// </summary>
        /// <param name="point1">The point1.</param>
        /// <param name="point2">The point2.</param>
        /// <param name="isFromSeparateOrientation">if set to <c>true</c> [is from separate orientation].</param>
        /// <returns></returns>
        private double FindArrowHeadAngleRadians(PointF point1, PointF point2, bool isFromSeparateOrientation)
        {
            var A = new System.Drawing.PointF(isFromSeparateOrientation ? point1.X : 0.0f, point2.Y);
            var B = point2;
            var O = point2;
            var C = point1;
            // This is the angle between the horizontal ray from point2 and the ray from point2
            // toward point1. When isFromSeparateOrientation is false, the reference point is at x
            // = 0 instead of point1.X. When the flag is true and point1.X equals point2.X, A
            // equals B and Math.Atan2(0, 0) returns 0, which is why callers branch on a zero
            // width.
            return Math.Atan2(B.Y - A.Y, B.X - A.X) - Math.Atan2(C.Y - O.Y, C.X - O.X);
        }
        #endregion

        /// <summary>
        /// Finds the base line end point.
        /// </summary>
        /// <param name="isFlipHorizontal">if set to <c>true</c> [is flip horizontal].</param>
        /// <param name="isFlipVertical">if set to <c>true</c> [is flip vertical].</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="linePoints">The line points.</param>
        /// <param name="adjustValue">The adjust value.</param>
        /// <param name="isFromBeginArrow">if set to <c>true</c> [is from begin arrow].</param>
        /// <returns></returns>
        private PointF FindBaseLineEndPoint(bool isFlipHorizontal, bool isFlipVertical, float width, float height, PointF[] linePoints, float adjustValue, bool isFromBeginArrow)
        {
            float x = 0, y = 0;

            // A horizontal flip, alone or with a vertical one, measures with the flag false and
            // reflects the angle: from 360 for a zero-width line, otherwise from 180. A vertical
            // flip alone always uses 360.
            if ((isFlipHorizontal && isFlipVertical) || isFlipHorizontal)
            {
                double angle = 0;
                if (width == 0)
                    angle = 360 - RadianToDegree(FindAngleRadians(linePoints, false));
                else
                    angle = 180 - RadianToDegree(FindAngleRadians(linePoints, false));
                // The length is the diagonal of width and height, so the base point lands
                // adjustValue short of the far end. Example: width 30 and height 40 give 50; with
                // adjustValue 2.3 the point sits 47.7 along the line.
                GetEndPointForBaseLine(isFromBeginArrow, angle, Math.Sqrt((width * width + height * height)), adjustValue, linePoints, out x, out y);
            }
            else if (isFlipVertical)
            {
                double angle = 360 - RadianToDegree(FindAngleRadians(linePoints, false));
                GetEndPointForBaseLine(isFromBeginArrow, angle, Math.Sqrt((width * width + height * height)), adjustValue, linePoints, out x, out y);
            }
            else
            {
                // Unflipped lines use the angle directly, since FindAngleRadians with true already
                // returns the line's direction.
                double angle = RadianToDegree(FindAngleRadians(linePoints, true));
                GetEndPointForBaseLine(isFromBeginArrow, angle, Math.Sqrt((width * width + height * height)), adjustValue, linePoints, out x, out y);
            }

            return new System.Drawing.PointF(x, y);
        }

        /// <summary>
        /// Gets the end point for base line.
        /// </summary>
        /// <param name="isFromBeginArrow">if set to <c>true</c> [is from begin arrow].</param>
        /// <param name="degree">The degree.</param>
        /// <param name="length">The length.</param>
        /// <param name="adjustValue">The adjust value.</param>
        /// <param name="linePoints">The line points.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        private void GetEndPointForBaseLine(bool isFromBeginArrow, double degree, double length, float adjustValue, PointF[] linePoints, out float x, out float y)
        {
            // A begin arrow starts from linePoints[1] and turns the angle by 180 degrees, so the
            // distance runs back toward linePoints[0]. An end arrow measures forward from
            // linePoints[0].
            if (isFromBeginArrow)
            {
                degree -= 180;
                GetEndPoint(Degree2Radian(degree), (float)length - adjustValue, linePoints[1].X, linePoints[1].Y, out x, out y);
            }
            else
                GetEndPoint(Degree2Radian(degree), (float)length - adjustValue, linePoints[0].X, linePoints[0].Y, out x, out y);
        }

        /// <summary>
        /// Finds the angle radians.
        /// </summary>
        /// <param name="linePoints">The line points.</param>
        /// <param name="isFromBottomToTop">if set to <c>true</c> [is from bottom to top].</param>
        /// <returns></returns>
        private double FindAngleRadians(PointF[] linePoints, bool isFromBottomToTop)
        {
            var O = linePoints[0];
            var A = new System.Drawing.PointF(linePoints[1].X, isFromBottomToTop ? linePoints[1].Y : linePoints[0].Y);
            var U = linePoints[0];
            var B = new System.Drawing.PointF(linePoints[1].X, isFromBottomToTop ? linePoints[0].Y : linePoints[1].Y);
            // With isFromBottomToTop true, the second Atan2 runs along the horizontal and gives 0,
            // or pi when the line runs leftwards. The result is then the line's own angle: (0,0)
            // to (30,40) gives atan2(40,30), about 53.13 degrees. With false the roles of A and B
            // swap and the sign flips.
            return Math.Atan2(A.Y - O.Y, A.X - O.X) - Math.Atan2(B.Y - U.Y, B.X - U.X);
        }

        /// <summary>
        /// Finds the arrow head points.
        /// </summary>
        /// <param name="shape">The shape.</param>
        /// <param name="pen">The pen.</param>
        /// <param name="bounds">The bounds.</param>
        /// <param name="linePoints">The line points.</param>
        /// <param name="isFromOpenArrow">if set to <c>true</c> [is from open arrow].</param>
        /// <param name="isFromBeginArrow">if set to <c>true</c> [is from begin arrow].</param>
        /// <returns></returns>
        private PointF[] FindArrowHeadPoints(Syncfusion.DocIO.DLS.Shape shape, Syncfusion.Pdf.Graphics.PdfPen pen, System.Drawing.RectangleF bounds, PointF[] linePoints, bool isFromOpenArrow, bool isFromBeginArrow)
        {
            PointF[] points = new PointF[4];

            // The outputs start at 0, so a width or length setting that no table lists leaves a
            // zero-size head at the base point.
            float arrowAngle = 0, arrowLength = 0, adjustValue = 0;
            GetArrowDefaultValues(shape.LineFormat, pen, ref arrowLength, ref arrowAngle, ref adjustValue, isFromOpenArrow, isFromBeginArrow);
            // points[0] is the base point on the shaft, pulled back by adjustValue from the
            // arrow's end. FindLeftRightHeadPoints then uses it as the tip, so points[2] always
            // equals points[0], and points[1] and points[3] are the wings. This overload measures
            // with the drawing bounds.
            points[0] = FindBaseLineEndPoint(shape.FlipHorizontal, shape.FlipVertical, bounds.Width, bounds.Height, linePoints, adjustValue, isFromBeginArrow);
            FindLeftRightHeadPoints(shape.FlipHorizontal, shape.FlipVertical, bounds.Width, linePoints, ref points, arrowAngle, arrowLength, isFromBeginArrow);

            return points;
        }

        /// <summary>
        /// Finds the arrow head points.
        /// </summary>
        /// <param name="shape">The shape.</param>
        /// <param name="pen">The pen.</param>
        /// <param name="bounds">The bounds.</param>
        /// <param name="linePoints">The line points.</param>
        /// <param name="isFromOpenArrow">if set to <c>true</c> [is from open arrow].</param>
        /// <param name="isFromBeginArrow">if set to <c>true</c> [is from begin arrow].</param>
        /// <returns></returns>
        private PointF[] FindArrowHeadPoints(Syncfusion.DocIO.DLS.ChildShape shape, Syncfusion.Pdf.Graphics.PdfPen pen, System.Drawing.RectangleF bounds, PointF[] linePoints, bool isFromOpenArrow, bool isFromBeginArrow)
        {
            PointF[] points = new PointF[4];

            float arrowAngle = 0, arrowLength = 0, adjustValue = 0;
            GetArrowDefaultValues(shape.LineFormat, pen, ref arrowLength, ref arrowAngle, ref adjustValue, isFromOpenArrow, isFromBeginArrow);
            // Same layout of points as the Shape overload, but measured with shape.Width and
            // shape.Height instead of the bounds.
            points[0] = FindBaseLineEndPoint(shape.FlipHorizantal, shape.FlipVertical, shape.Width, shape.Height, linePoints, adjustValue, isFromBeginArrow);
            FindLeftRightHeadPoints(shape.FlipHorizantal, shape.FlipVertical, shape.Width, linePoints, ref points, arrowAngle, arrowLength, isFromBeginArrow);

            return points;
        }

        /// <summary>
        /// Finds the left right head points.
        /// </summary>
        /// <param name="isFlipHorizontal">if set to <c>true</c> [is flip horizontal].</param>
        /// <param name="isFlipVertical">if set to <c>true</c> [is flip vertical].</param>
        /// <param name="width">The width.</param>
        /// <param name="linePoints">The line points.</param>
        /// <param name="points">The points.</param>
        /// <param name="arrowAngle">The arrow angle.</param>
        /// <param name="arrowLength">Length of the arrow.</param>
        /// <param name="isFromBeginArrow">if set to <c>true</c> [is from begin arrow].</param>
        private void FindLeftRightHeadPoints(bool isFlipHorizontal, bool isFlipVertical, float width, PointF[] linePoints, ref PointF[] points, float arrowAngle, float arrowLength, bool isFromBeginArrow)
        {
            PointF point1 = new PointF(), point2 = new PointF();
            // point1 is the line end the base point was measured from, and point2 is the base
            // point. The head's direction is therefore taken from the tip back along the shaft.
            ConstrucBasetLine(isFromBeginArrow, points[0], linePoints, out point1, out point2);
            double anglef1 = FindAngleToLeftAndRightHeadPoint(isFlipHorizontal, isFlipVertical, width, point1, point2, isFromBeginArrow);
            float x, y;
            // The wings go out from the tip at anglef1 minus and plus arrowAngle, so the head
            // opens by twice arrowAngle. Example: anglef1 233.13, arrowAngle 26.5 and arrowLength
            // 5 put the wings 5 units out at 206.63 and 259.63 degrees.
            GetEndPoint(Degree2Radian(anglef1 - arrowAngle), arrowLength, point2.X, point2.Y, out x, out y);
            points[1] = new System.Drawing.PointF(x, y);
            points[2] = new System.Drawing.PointF(point2.X, point2.Y);
            GetEndPoint(Degree2Radian(anglef1 + arrowAngle), arrowLength, point2.X, point2.Y, out x, out y);
            points[3] = new System.Drawing.PointF(x, y);
        }

        /// <summary>
        /// Constructs the base line.
        /// </summary>
        /// <param name="isFromBeginArrow">if set to <c>true</c> [is from begin arrow].</param>
        /// <param name="points">The points.</param>
        /// <param name="linePoints">The line points.</param>
        /// <param name="point1">The point1.</param>
        /// <param name="point2">The point2.</param>
        private void ConstrucBasetLine(bool isFromBeginArrow, PointF points, PointF[] linePoints, out PointF point1, out PointF point2)
        {
            if (isFromBeginArrow)
            {
                point1 = new System.Drawing.PointF(linePoints[1].X, linePoints[1].Y);
                point2 = points;
            }
            else
            {
                point1 = new System.Drawing.PointF(linePoints[0].X, linePoints[0].Y);
                point2 = points;
            }
        }

        /// <summary>
        /// Gets the arrow default values.
        /// </summary>
        /// <param name="lineFormat">The line format.</param>
        /// <param name="pen">The pen.</param>
        /// <param name="arrowLength">Length of the arrow.</param>
        /// <param name="arrowAngle">The arrow angle.</param>
        /// <param name="adjustValue">The adjust value.</param>
        /// <param name="isFromOpenArrow">if set to <c>true</c> [is from open arrow].</param>
        /// <param name="isFromBeginArrow">if set to <c>true</c> [is from begin arrow].</param>
        private void GetArrowDefaultValues(LineFormat lineFormat, Syncfusion.Pdf.Graphics.PdfPen pen, ref float arrowLength, ref float arrowAngle, ref float adjustValue, bool isFromOpenArrow, bool isFromBeginArrow)
        {
            // Open heads take the open tables and every other head, stealth included, takes the
            // closed ones. Both scale by the pen width.
            if (isFromOpenArrow)
                GetOpenArrowDefaultValues(lineFormat, pen.Width, ref arrowLength, ref arrowAngle, ref adjustValue, isFromBeginArrow);
            else
                GetCloseArrowDefaultValues(lineFormat, pen.Width, ref arrowLength, ref arrowAngle, ref adjustValue, isFromBeginArrow);
        }

        /// <summary>
        /// Helper method to convert radians to degrees.
        /// 1 radian = 180 / PI or 57.2957795 degrees
        /// </summary>
        /// <param name="angle">angle</param>
        /// <returns>The degrees</returns>
        private double RadianToDegree(double angle)
        {
            return angle * (180.0 / Math.PI);
        }

        /// <summary>
        /// Converts to degree to Radian
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        private double Degree2Radian(double a)
        {
            // 0.017453292519 is pi/180 truncated to twelve decimals.
            return a * 0.017453292519;
        }

        /// <summary>
        /// Gets the end point.
        /// </summary>
        /// <param name="angle">The angle.</param>
        /// <param name="len">The len.</param>
        /// <param name="start_x">The start_x.</param>
        /// <param name="start_y">The start_y.</param>
        /// <param name="end_x">The end_x.</param>
        /// <param name="end_y">The end_y.</param>
        private void GetEndPoint(double angle, float len, float start_x, float start_y, out float end_x, out float end_y)
        {
            // Polar offset: moves len along angle, in radians, from the start point.
            end_x = (float)(start_x + len * Math.Cos(angle));
            end_y = (float)(start_y + len * Math.Sin(angle));
        }

        /// <summary>
        /// Gets the line points based on flip.
        /// </summary>
        /// <param name="isFlipHorizontal">if set to <c>true</c> [is flip horizontal].</param>
        /// <param name="isFlipVertical">if set to <c>true</c> [is flip vertical].</param>
        /// <param name="bounds">The bounds.</param>
        /// <returns></returns>
        private PointF[] GetLinePointsBasedOnFlip(bool isFlipHorizontal, bool isFlipVertical, RectangleF bounds)
        {
            PointF[] linePoints = new PointF[2];
            // This picks the diagonal of the bounds that the line runs along; linePoints[0] is the
            // start and linePoints[1] the end. Example: bounds (10, 20, 30, 40) give (10,20) to
            // (40,60) unflipped, and (10,60) to (40,20) when flipped vertically.
            if (isFlipHorizontal && isFlipVertical)
            {
                linePoints[0] = new System.Drawing.PointF(bounds.Right, bounds.Bottom);
                linePoints[1] = new System.Drawing.PointF(bounds.X, bounds.Y);
            }
            else if (isFlipVertical)
            {
                linePoints[0] = new System.Drawing.PointF(bounds.X, bounds.Bottom);
                linePoints[1] = new System.Drawing.PointF(bounds.Right, bounds.Y);
            }
            else if (isFlipHorizontal)
            {
                linePoints[0] = new System.Drawing.PointF(bounds.Right, bounds.Y);
                linePoints[1] = new System.Drawing.PointF(bounds.X, bounds.Bottom);
            }
            else
            {
                linePoints[0] = new System.Drawing.PointF(bounds.X, bounds.Y);
                linePoints[1] = new System.Drawing.PointF(bounds.Right, bounds.Bottom);
            }
            return linePoints;
        }
        #endregion

        #region Helper
        /// <summary>
        /// Determines whether widget is a soft hyphen widget.
        /// </summary>
        /// <param name="ltWidget">The layouttedWidget.</param>
        /// <returns>
        /// 	<c>true</c> if soft hyphen widget; otherwise, <c>false</c>.
        /// </returns>
        private bool IsSoftHyphen(LayoutedWidget ltWidget)
        {
            bool isSoftHyphen = false;
            if (ltWidget != null)
            {
                // A split text run is resolved to the text range it came from. Any other widget,
                // or a null one, is not treated as a soft hyphen.
                WTextRange widget = ltWidget.Widget is WTextRange ? ltWidget.Widget as WTextRange : ltWidget.Widget is SplitStringWidget ? (ltWidget.Widget as SplitStringWidget).RealStringWidget as WTextRange : null;
                if (widget != null)
                {
                    // Only a range whose whole text is char 31 counts, and only when it was laid
                    // out with a positive width; a zero-width one returns false.
                    if (widget.Text == ((char)31).ToString())
                    {
                        if (ltWidget.Bounds.Width > 0)
                        {
                            isSoftHyphen = true;
                        }
                    }
                }
            }
            return isSoftHyphen;
        }
        /// <summary>
        /// Gets the pdf string format.
        /// </summary>
        /// <param name="charFormat">The char format.</param>
        /// <returns></returns>
        private StringFormat GetStringFormat(WCharacterFormat charFormat)
        {
            // The constructor copies GenericTypographic, so the shared instance is left unchanged.
            // Each call returns a new format that the caller owns.
            StringFormat format = new StringFormat(StringFormat.GenericTypographic);
            // Clearing LineLimit lets a partly visible last line be drawn. MeasureTrailingSpaces
            // makes trailing spaces count in the measured width.
            format.FormatFlags &= ~StringFormatFlags.LineLimit;
            format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            format.FormatFlags |= StringFormatFlags.NoClip;
            format.Trimming = StringTrimming.Word;
            // Right-to-left layout is set only for bidi character formats.
            if (charFormat.Bidi)
                format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            return format;
        }

        /// <summary>
        /// Get the PDF brush.
        /// </summary>
        /// <param name="color">The color.</param>
        /// <returns></returns>
        private System.Drawing.SolidBrush GetBrush(Color color)
        {

            return CreateSolidBrush(color);

        }

        /// <summary>
        /// A new PDF brush is made on every call, unlike GetBrush, which goes through
        /// CreateSolidBrush.
        /// </summary>
        private PdfSolidBrush GetPDFBrush(Color color)
        {
            return new PdfSolidBrush(color);
        }

        #endregion

        #endregion

    }
}
