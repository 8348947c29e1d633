/*
 * Turns Word page-border settings into line endpoints, sizes and draws text and picture
 * watermarks, renders checkbox form fields either as static glyphs or as live PDF fields, and
 * draws autoshapes and group children onto PDFGraphics. DrawChildShape converts each group child
 * into a standalone picture, text box, shape or chart and passes it to the matching draw method,
 * so child shapes go through the same drawing code as top-level ones. DrawShape resets the
 * transform, may change the clip stack and ltWidget.Bounds, and applies a rotation and flip matrix
 * from GetTransformMatrix. It then fills and strokes the path and resets the transform again, so
 * later items are not drawn rotated.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Syncfusion.DocIO;

using Syncfusion.DocIO.DLS;

using Syncfusion.Layouting;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf;
using Syncfusion.DocIO.ReaderWriter;
using Matrix = System.Drawing.Drawing2D.Matrix;

namespace Syncfusion.DocToPdfConverter.Rendering
{
    internal partial class PDFDrawingContext : DocumentLayouter
    {
        #region Borders

        /// <summary>
        /// Gets bottom border points.
        /// </summary>
        private PointF[] GetBottomBorderPoints(WPageSetup pageSetup, RectangleF headerBounds, RectangleF footerBounds, RectangleF pageBounds)
        {
            // The border Space values push the line outward: the left space is subtracted from the
            // start X and the right space is added to the end X.
            float left = pageSetup.Borders.Left.Space;
            float right = pageSetup.Borders.Right.Space;
            float bottom = pageSetup.Borders.Bottom.Space;
            // pageHeight is the page height minus the larger of the bottom margin and the footer
            // height plus footer distance. For example, with a height of 792, a margin of 72 and a
            // footer of 20 plus a distance of 36 (56), 72 wins, pageHeight is 720, and a bottom
            // space of 4 puts the line at Y 724.
            float pageHeight = pageSetup.PageSize.Height - ((pageSetup.Margins.Bottom > (footerBounds.Height + pageSetup.FooterDistance)) ? pageSetup.Margins.Bottom : footerBounds.Height + pageSetup.FooterDistance);
            PointF[] points = new PointF[2];
            // Only the BordersSurroundFooter flag moves the line below footerBounds.Bottom; the
            // header-only branch and the neither branch produce the same pageHeight-based line.
            if ((pageSetup.Document.BordersSurroundHeader && pageSetup.Document.BordersSurroundFooter))
            {
                points[0] = new PointF(headerBounds.X - left, footerBounds.Bottom + bottom);
                // The end X is ClientWidth measured from headerBounds.X, so the header's X acts as
                // the left edge of the text column for both endpoints.
                points[1] = new PointF(pageSetup.ClientWidth + headerBounds.X + right, footerBounds.Bottom + bottom);
            }
            else if (pageSetup.Document.BordersSurroundHeader)
            {
                points[0] = new PointF((headerBounds.X - left), ((pageHeight) + bottom));
                points[1] = new PointF(pageSetup.ClientWidth + headerBounds.X + right, ((pageHeight) + bottom));
            }
            else if (pageSetup.Document.BordersSurroundFooter)
            {
                points[0] = new PointF((headerBounds.X - left), footerBounds.Bottom + bottom);
                points[1] = new PointF(pageSetup.ClientWidth + headerBounds.X + right, footerBounds.Bottom + bottom);
            }
            else
            {
                points[0] = new PointF((headerBounds.X - left), ((pageHeight) + bottom));
                points[1] = new PointF(pageSetup.ClientWidth + headerBounds.X + right, ((pageHeight) + bottom));
            }
            return points;
        }
        /// <summary>
        /// Gets top border points.
        /// </summary>
        private PointF[] GetTopBorderPoints(WPageSetup pageSetup, RectangleF headerBounds, RectangleF footerBounds, RectangleF pageBounds)
        {
            //Topborder was drawn in incorrect position when surround borders not enabled in header footer
            //(Header and footer shape vertical position is incorrect problem) 
            float left = pageSetup.Borders.Left.Space;
            float right = pageSetup.Borders.Right.Space;
            float top = pageSetup.Borders.Top.Space;
            PointF[] points = new PointF[2];
            points[0] = new PointF(headerBounds.X - left, pageBounds.Y - (top));
            // When borders surround the header, the line sits top space above the header's top
            // edge; a header of height 0 falls back to pageBounds.Y, so an empty header does not
            // move the border.
            if (pageSetup.Document.BordersSurroundHeader)
            {
                points[0] = new PointF((headerBounds.X - left), ((headerBounds.Height == 0 ? pageBounds.Y : headerBounds.Y) - top));
                points[1] = new PointF(pageSetup.ClientWidth + headerBounds.X + right, ((headerBounds.Height == 0 ? pageBounds.Y : headerBounds.Y) - top));
            }
            else
            {
                points[0] = new PointF((headerBounds.X - left), pageBounds.Y - (top));
                points[1] = new PointF(pageSetup.ClientWidth + headerBounds.X + right, pageBounds.Y - (top));
            }
            return points;
        }


        #endregion

        #region Watermark
        /// <summary>
        /// Starts at 8 points and grows the size by 1 until the measured text width exceeds
        /// textWatermark.Width, then returns the last size that fit. If even 8 points is too wide,
        /// it still returns 8. A 1x1 bitmap supplies the Graphics object, because only
        /// MeasureString is needed.
        /// </summary>
        private float GetFontSize(TextWatermark textWatermark)
        {
            float fontSize = 8;
            float text_width = 0;
            int size_width = 0;
            float fontSizeCalulated = 8;
            text_width = textWatermark.Width;
            Bitmap bmp = new Bitmap(1, 1);
            Graphics graphics = Graphics.FromImage(bmp);
            while (size_width <= text_width)
            {
                Font font = textWatermark.Document.FontSettings.GetFont(textWatermark.FontName, fontSizeCalulated, FontStyle.Regular, Syncfusion.Office.FontScriptType.English);
                //Watermark text is moved from vertically center to the bottom of the page.
                //Replaces the Non Breaking space into normal space to normalize the text width while rendering into PDF. Applied to "Arial Narrow Bold" font only.
                if (font.Name == "Arial Narrow" && font.Style == FontStyle.Bold)
                    textWatermark.Text = textWatermark.Text.Replace(ControlChar.NonBreakingSpaceChar, ControlChar.SpaceChar);
                // The measured width is truncated to int, so a string that overshoots the target
                // by less than one unit still counts as fitting.
                size_width = (int)graphics.MeasureString(textWatermark.Text, font).Width;
                if (size_width <= text_width)
                {
                    fontSize = fontSizeCalulated;
                    fontSizeCalulated++;
                }
            }


            return fontSize;
        }

        /// <summary>
        /// Pixels change only when isWatermark is true; each pixel is passed through
        /// ChangeColorBrightness with factor 0.8 and written back into the same bitmap, so the
        /// caller's bitmap is modified in place.
        /// </summary>
        private void AdjustPictureBrightnessAndContrast(Bitmap bmp, WPicture picture, ref ImageAttributes imageAttributes, bool isWatermark)
        {
            if (isWatermark)
            {
                for (int x = 0; x < bmp.Width; x++)
                {
                    for (int y = 0; y < bmp.Height; y++)
                    {
                        Color color = bmp.GetPixel(x, y);

                        #region Brightness
                        color = ChangeColorBrightness(color, 0.8F);
                        #endregion

                        bmp.SetPixel(x, y, color);


                    }

                }
            }

        }


        /// <summary>
        /// Draws the image watermark.
        /// </summary>
        /// <param name="pictureWatermark">The picture watermark.</param>
        /// <param name="bounds">Target region.</param>

        private void DrawImageWatermark(PictureWatermark pictureWatermark, RectangleF bounds, WPageSetup pageSetup)
        {
            ImageAttributes imageAttributes = null;
            //Cloning the image came from the Document before use it to change The color and brightness in DrawImageWatermark(). 
            //This will Lock the actual image in the document, as we disposing the image while saving the document(in Windows). 
            //So We cloned the image before change it. 
            Bitmap bmp = new Bitmap(pictureWatermark.Picture);

            #region WatermarkClient Positioning

            // The watermark rectangle is recalculated from the Word picture and the page setup
            // before drawing, replacing the bounds the caller passed in.
            bounds = UpdateWaterMarkPosition(pictureWatermark.WordPicture, pageSetup, bounds);

            #endregion WatermarkClient Positioning

            // Washout draws the brightened clone; otherwise the document's own picture is drawn
            // unchanged. Both branches truncate the bounds to int, so an X of 10.7 becomes 10.
            if (pictureWatermark.Washout)
            {
                AdjustPictureBrightnessAndContrast(bmp, pictureWatermark.WordPicture, ref imageAttributes, true);                
                PdfImage pdfimage = this.GetPdfImage(bmp);
                this.PDFGraphics.DrawImage(pdfimage, new Rectangle((int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)bounds.Height));
            }
            else
            {
                PdfImage pdfimage = this.GetPdfImage(pictureWatermark.Picture);
                this.PDFGraphics.DrawImage(pdfimage, new Rectangle((int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)bounds.Height));
            }

        } 

        #endregion

        #region Form fields
        
        /// <summary>
        /// Creates an interactive PDF checkbox on the current page at the widget's bounds and
        /// copies its state, tooltip (from StatusBarHelp), visibility (from Enabled) and colors
        /// from the Word checkbox. The field is added to the form of the page's document, so
        /// PDFGraphics.Page has to be a PdfPage here.
        /// </summary>
        internal void DrawEditableCheckbox(WCheckBox checkbox, LayoutedWidget ltWidget)
        {
            // The default name is assigned to the Word checkbox itself, so the source document
            // object is changed too.
            if (string.IsNullOrEmpty(checkbox.Name))
                checkbox.Name = "checkboxformfield";//Default Name has to be set to avoid the form field validations,

            PdfCheckBoxField checkBoxField = new PdfCheckBoxField(this.PDFGraphics.Page, checkbox.Name);

            checkBoxField.Bounds = ltWidget.Bounds;
            checkBoxField.Checked = checkbox.Checked;
            checkBoxField.ToolTip = checkbox.StatusBarHelp;
            checkBoxField.Visible = checkbox.Enabled;
            checkBoxField.ForeColor = checkbox.CharacterFormat.TextColor;
            checkBoxField.BackColor = checkbox.CharacterFormat.HighlightColor;
            checkBoxField.BorderColor = Color.White;
            if (this.AutoTag)
                checkBoxField.PdfTag = CreateAutoTag(PdfTagType.Form, "", "", IsOverLappedShapeWidget(ltWidget));
            (this.PDFGraphics.Page as PdfPage).Document.Form.Fields.Add(checkBoxField);
        }

        /// <summary>
        /// Draws a non-interactive checkbox: an outlined square and, when checked, an X made of its
        /// two diagonals.
        /// </summary>
        internal void DrawCheckBox(WCheckBox checkbox, LayoutedWidget ltWidget)
        {
            PdfPen pen = new PdfPen(new PdfColor(GetTextColor(checkbox.CharacterFormat)));
            pen.Width = 0.7F;
            // The rectangle is inset by the pen width on every side so the 0.7-unit stroke stays
            // inside the widget; a 10x10 widget at (0,0) gives the rectangle (0.7, 0.7, 8.6, 8.6).
            RectangleF rect = new RectangleF(ltWidget.Bounds.X + pen.Width, ltWidget.Bounds.Y + pen.Width, ltWidget.Bounds.Width - 2 * pen.Width, ltWidget.Bounds.Height - 2 * pen.Width);
            this.PDFGraphics.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
            if (checkbox.Checked)
            {
                PointF pt1 = new PointF(rect.X, rect.Y);
                PointF pt2 = new PointF(rect.Right, rect.Bottom);
                PDFGraphics.DrawLine(pen, pt1, pt2);

                pt1 = new PointF(rect.Right, rect.Top);
                pt2 = new PointF(rect.Left, rect.Bottom);
                PDFGraphics.DrawLine(pen, pt1, pt2);
            }
        }
        #endregion

        #region Shapes

        internal void DrawShape(Shape shape, LayoutedWidget ltWidget)
        {
            RectangleF bounds = ltWidget.Bounds;

            // Clears any transform left from earlier drawing, so the rotation set below starts
            // from identity.
            ResetTransform();

            // The outline color is LineFormat.Color if set, otherwise ForeColor, otherwise black.
            Color penColor = (shape.LineFormat.Color.IsEmpty) ? (shape.LineFormat.ForeColor.IsEmpty ? Color.Black : shape.LineFormat.ForeColor) : shape.LineFormat.Color;
            PdfPen pen = new PdfPen(new PdfColor(penColor));
            PdfStructureElement element = null;
            // The Figure tag is created before the path exists so it can be attached to the path
            // once GetGraphicsPath returns.
            if (this.AutoTag)
                element = CreateAutoTag(PdfTagType.Figure, shape.AlternativeText, shape.Title, this.IsOverLappedShapeWidget(ltWidget));
            GetDashStyle(shape.LineFormat.DashStyle, pen);
            pen.Width = shape.LineFormat.Weight;
            // For children of a group, the clip bounds are updated (with a different call for
            // rotated shapes), and the widget bounds are pushed onto ClipBoundsContainer.
            if (shape.Owner is GroupShape || shape.Owner is ChildGroupShape)
            {
                RectangleF shapeBounds = ltWidget.Bounds;
                if (shape.Rotation != 0)
                    shapeBounds = this.UpdateClipBounds(shapeBounds);
                else
                    shapeBounds = this.UpdateClipBounds(shapeBounds, false);
                ClipBoundsContainer.Push(ltWidget.Bounds);
            }

            else if (shape.Rotation != 0F)
            {
                // For a rotated standalone shape, ltWidget.Bounds holds the rotated bounding box.
                // The bounding box of the unrotated size at the origin gives that box's offset,
                // and subtracting it recovers the unrotated top-left, with the shape's own width
                // and height.
                RectangleF originalCoordinate = GetBoundingBoxCoordinates(new RectangleF(0, 0, shape.Width, shape.Height), shape.Rotation);
                bounds = new RectangleF(bounds.X - originalCoordinate.X, bounds.Y - originalCoordinate.Y, shape.Width, shape.Height);
                // Writing this back to ltWidget.Bounds means the clip push below and
                // TextLayoutingBounds at the end use the unrotated rectangle.
                ltWidget.Bounds = bounds;
                if (!shape.TextFrame.Upright)
                {
                    //pop the clip bounds assigned for the text portion of the shape which is stored while processing the wtextbody for this shape
                    ClipBoundsContainer.Pop();
                    //push the calculated bounds for the clip
                    ClipBoundsContainer.Push(ltWidget.Bounds);
                }
            }
            float rotationAngle = shape.Rotation;
            bool flipH = shape.FlipHorizontal;
            bool flipV = shape.FlipVertical;
            // This condition amounts to a nonzero rotation or any flip.
            if (rotationAngle != 0F || ((rotationAngle == 0F) && (flipV || flipH)))
            {
                //AutoShape is rendering 90 degree clockwise for the shape with wrapping style - wrapTight
                //and wrapThrough
                if ((shape.WrapFormat.TextWrappingStyle != TextWrappingStyle.Tight)
                    && (shape.WrapFormat.TextWrappingStyle != TextWrappingStyle.Through))//Check for wrapping style
                {
                    // Reduces large angles, so 450 becomes 90; exactly 360 is left as 360.
                    if (rotationAngle > 360)
                        rotationAngle %= 360;
                    //Default flip property of line shape with ShapeType[Line, StraightConnector] is true always.
                    //And in MSWord 2010 Line shape is flipping unpreditably.
                    //So while rendering flipping is disabled for Shape type [Line, StraightConnector].
                    if (shape.AutoShapeType == AutoShapeType.Line || shape.AutoShapeType == AutoShapeType.StraightConnector)
                    {
                        flipH = false;
                        flipV = false;
                    }
                    // The matrix rotates and flips around the centre of bounds; see
                    // GetTransformMatrix.
                    if (rotationAngle != 0 || flipV || flipH)
                        this.PDFGraphics.Transform = GetTransformMatrix(bounds, rotationAngle, flipH, flipV);
                }
            }
            // GetGraphicsPath receives the pen by ref, so it may replace or adjust the pen used
            // for the outline below.
            PdfPath path = GetGraphicsPath(shape, bounds, ref pen);

            if (path != null && element != null) path.PdfTag = element;

            // Handles an empty path where exactly one dimension is zero or negative, as with a
            // line of width 0. That dimension is set to DEF_DINOFFC_LISTTEXT_FACTOR and a
            // rectangle is added so something visible is drawn; if both dimensions are zero or
            // negative, nothing is added.
            if (!shape.IsHorizontalRule && path.PointCount == 0 && bounds.Width <= 0 ^ bounds.Height <= 0)
            {
                if (bounds.Width <= 0)
                {
                    bounds.Width = DEF_DINOFFC_LISTTEXT_FACTOR;
                }
                else if (bounds.Height <= 0)
                {
                    bounds.Height = DEF_DINOFFC_LISTTEXT_FACTOR;
                }
                path.AddRectangle(bounds);
            }

            if (path.PointCount > 0)
            {
                // A fill is applied only when FillFormat.Fill is set and the shape is not a line
                // or connector type; horizontal rules are always filled.
                if (shape.FillFormat.Fill)
                {
                    if (IsShapeNeedToBeFill(shape.AutoShapeType) || shape.IsHorizontalRule)
                    {
                        // Uses FillFormat.Color unless it is empty or fully transparent
                        // (Transparency 100), then falls back to ForeColor; Color.Empty means no
                        // solid fill is drawn.
                        Color fillColor = (!shape.FillFormat.Color.IsEmpty && shape.FillFormat.Transparency != 100) ?
                            shape.FillFormat.Color : ((!shape.FillFormat.ForeColor.IsEmpty) ? shape.FillFormat.ForeColor : Color.Empty);

                        // A gradient is drawn as a solid fill in its last stop's color, so a
                        // red-to-blue gradient appears blue.
                        if (shape.FillFormat.FillType == FillType.FillGradient && shape.FillFormat.GradientFill != null && shape.FillFormat.GradientFill.GradientStops.Count > 0)
                        {
                            GradientStop gradientStop = shape.FillFormat.GradientFill.GradientStops[shape.FillFormat.GradientFill.GradientStops.Count - 1];
                            fillColor = gradientStop.Color;
                        }
                        // A picture fill takes precedence over any solid color worked out above.
                        if (shape.FillFormat.FillType == FillType.FillPicture && shape.FillFormat.ImageRecord != null)
                        {
                            DrawPictureFill(shape.FillFormat.ImageRecord, path, bounds, shape.FillFormat.BlipFormat.Transparency);
                        }
                        else if (fillColor != Color.Empty)
                        {
                            PdfSolidBrush brush = new PdfSolidBrush(fillColor);

                            if (this.AutoTag)
                            {
                                // With AutoTag the brush is also stored on the path, so the tagged
                                // path carries its fill; both branches draw the same thing.
                                path.Brush = brush;
                                this.PDFGraphics.DrawPath(brush, path);
                            }
                            else
                                this.PDFGraphics.DrawPath(brush, path);
                        }
                    }
                }
                // The outline is drawn after the fill so it appears on top of it.
                if (shape.LineFormat.Line)
                {
                    pen.LineJoin = GetLineJoin(GetPdfLineJoin(shape.LineFormat.LineJoin));
                    // Only an unflipped line or straight connector with the ThinThin style and no
                    // triangle or open arrowhead is drawn as a double line; every other shape
                    // strokes the path directly.
                    if ((shape.LineFormat.Style == Syncfusion.DocIO.DLS.LineStyle.ThinThin)
                        && (shape.AutoShapeType == Syncfusion.DocIO.DLS.AutoShapeType.Line
                            || shape.AutoShapeType == Syncfusion.DocIO.DLS.AutoShapeType.StraightConnector)
                        && !shape.FlipHorizontal
                        && !shape.FlipVertical
                        && !IsArrowPreserved(shape))
                        DrawLineShapeBasedOnLineType(shape, bounds, pen);
                    else
                        PDFGraphics.DrawPath(pen, path);
                }
            }
            else if (this.AutoTag)
            {
                // With AutoTag, an empty path is still drawn with the pen, carrying the tag
                // element.
                path.Pen = pen;
                this.PDFGraphics.DrawPath(pen, path);
            }
            // Clears the shape's rotation so that items drawn afterwards are not transformed.
            ResetTransform();
            if (shape.Rotation != 0 && shape.TextFrame.Upright)
            {
                // For upright text in a rotated shape, the text is laid out unrotated inside the
                // rotated shape's bounding box.
                shape.TextLayoutingBounds = GetBoundingBoxCoordinates(ltWidget.Bounds, shape.Rotation);
            }
        }

        /// <summary>
        /// Decodes the fill image from ImageBytes. If the image is narrower or shorter than bounds,
        /// it is rescaled to the bounds size (truncated to ints); otherwise the original is used
        /// and stretched when drawn.
        /// </summary>
        private void DrawPictureFill(ImageRecord imageRecord, PdfPath path, RectangleF bounds, float transparency)
        {
            byte[] bytes = imageRecord.ImageBytes;
            MemoryStream stream = new MemoryStream(bytes);
            Image image = Image.FromStream(stream);
            PdfImage pdfImage = null;
            //Support for shape fill picture
            if (image.Width < bounds.Width || image.Height < bounds.Height)
            {
                Bitmap bitmap = new Bitmap(image, (int)bounds.Width, (int)bounds.Height);
                pdfImage = this.GetPdfImage(bitmap);
            }
            else
            {
                pdfImage = this.GetPdfImage(image);
            }

            // Save and Restore wrap the transparency, clip and translation, so none of them affect
            // later drawing.
            this.PDFGraphics.Save();
            // Transparency is a percentage turned into opacity: 25 gives 0.75.
            this.PDFGraphics.SetTransparency(((100 - transparency) / 100));
            if (path != null)
            {
                // The clip is built from copies of the shape path's points and types, so the
                // picture is cut to the shape's outline.
                PdfPath clip = new PdfPath(path.PathPoints, path.PathTypes);
                this.PDFGraphics.SetClip(clip);
            }
            // After translating to the shape's corner, the image is drawn at the origin with the
            // size of bounds.
            this.PDFGraphics.TranslateTransform(bounds.X, bounds.Y);
            if (pdfImage != null)
                this.PDFGraphics.DrawImage(pdfImage, new RectangleF(PointF.Empty, new SizeF(bounds.Width, bounds.Height)));
            // The decoded image is disposed only when the PdfImage does not wrap that same object.
            if (image != null && pdfImage != null && pdfImage.InternalImage != image)
                image.Dispose();
            this.PDFGraphics.Restore();
            stream.Dispose();
        }

        /// <summary>
        /// Sets the color matrix's alpha scale from a transparency percentage: 40 gives 0.6
        /// opacity. The other matrix entries stay at their identity defaults.
        /// </summary>
        private void ApplyImageTransparency(ImageAttributes imageAttributes, float transparency)
        {
            System.Drawing.Imaging.ColorMatrix matrix = new System.Drawing.Imaging.ColorMatrix();
            matrix.Matrix33 = ((100 - transparency) / 100);
            imageAttributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
        }
        /// <summary>
        /// Bevel and Miter map directly; any other join becomes Round.
        /// </summary>
        private Syncfusion.Pdf.Graphics.PdfLineJoin GetPdfLineJoin(Syncfusion.DocIO.ReaderWriter.DataStreamParser.Escher.LineJoin lineJoin)
        {
            switch (lineJoin)
            {
                case Syncfusion.DocIO.ReaderWriter.DataStreamParser.Escher.LineJoin.Bevel:
                    return Syncfusion.Pdf.Graphics.PdfLineJoin.Bevel;
                case Syncfusion.DocIO.ReaderWriter.DataStreamParser.Escher.LineJoin.Miter:
                    return Syncfusion.Pdf.Graphics.PdfLineJoin.Miter;
                default:
                    return Syncfusion.Pdf.Graphics.PdfLineJoin.Round;
            }
        }

        /// <summary>
        /// Draws a ThinThin double line as two strokes, each one third of the original weight. The
        /// second stroke is shifted right by two pen widths, leaving a gap of one pen width; a
        /// weight of 3 gives two 1-unit lines with a 1-unit gap. The caller's pen width is changed.
        /// </summary>
        private void DrawLineShapeBasedOnLineType(Shape shape, RectangleF bounds, PdfPen pen)
        {
            //To compliment for Thin - Thin pen with black color,drawing two lines.            

            //Pen width must to be divided by 3 because thick-thin rendering line(only visualy shows like the styles we need) need extra two lines width that would
            //lead to different visual compared with others.
            pen.Width /= 3;            
            PdfPath path = new PdfPath();
            PointF[] points = GetLinePointsBasedOnFlip(shape.FlipHorizontal, shape.FlipVertical, bounds);
            path.AddLines(points);            
            this.PDFGraphics.DrawPath(pen, path);
             
            //Adjust X point for creating shape
            PointF pointOne = points[0];
            PointF pointTwo = points[1];
            pointOne.X += pen.Width * 2;
            pointTwo.X += pen.Width * 2;
            points[0] = pointOne;
            points[1] = pointTwo;
            PdfPath weightPath = new PdfPath();
            weightPath.AddLines(points);
            this.PDFGraphics.DrawPath(pen, weightPath);
        }

        /// <summary>
        /// Same double-line drawing as the Shape overload, taking the flip flags from the child
        /// shape.
        /// </summary>
        private void DrawLineShapeBasedOnLineType(ChildShape shape, RectangleF bounds, PdfPen pen)
        {
            //To compliment for Thin - Thin pen with black color,drawing two lines.            

            //Pen width must to be divided by 3 because thick-thin rendering line(only visualy shows like the styles we need) need extra two lines width that would
            //lead to different visual compared with others.
            pen.Width /= 3;
            PdfPath path = new PdfPath();
            PointF[] points = GetLinePointsBasedOnFlip(shape.FlipHorizantal, shape.FlipVertical, bounds);
            path.AddLines(points);
            this.PDFGraphics.DrawPath(pen, path);

            //Adjust X point for creating shape
            PointF pointOne = points[0];
            PointF pointTwo = points[1];
            pointOne.X += pen.Width * 2;
            pointTwo.X += pen.Width * 2;
            points[0] = pointOne;
            points[1] = pointTwo;
            PdfPath weightPath = new PdfPath();
            weightPath.AddLines(points);
            this.PDFGraphics.DrawPath(pen, weightPath);
        }
        /// <summary>
        /// Returns true when either end has a triangle or open arrowhead; the end arrow is checked
        /// first. DrawShape uses this to keep such lines on the normal path stroke.
        /// </summary>
        private bool IsArrowPreserved(Shape shape)
        {
#region Arrow Preserve
            Syncfusion.DocIO.ArrowheadStyle endArrow = shape.LineFormat.EndArrowheadStyle;
            if (endArrow == Syncfusion.DocIO.ArrowheadStyle.ArrowheadTriangle
                || endArrow == Syncfusion.DocIO.ArrowheadStyle.ArrowheadOpen)
            {
                return true;
            }
            Syncfusion.DocIO.ArrowheadStyle startArrow = shape.LineFormat.BeginArrowheadStyle;
            if (startArrow == Syncfusion.DocIO.ArrowheadStyle.ArrowheadTriangle
                || startArrow == Syncfusion.DocIO.ArrowheadStyle.ArrowheadOpen)
            {
                return true;
            }
            return false;
#endregion

        }
        /// <summary>
        /// Same arrowhead check as the Shape overload, applied to a group's child shape.
        /// </summary>
        private bool IsArrowPreserved(ChildShape shape)
        {
#region Arrow Preserve
            Syncfusion.DocIO.ArrowheadStyle endArrow = shape.LineFormat.EndArrowheadStyle;
            if (endArrow == Syncfusion.DocIO.ArrowheadStyle.ArrowheadTriangle
                || endArrow == Syncfusion.DocIO.ArrowheadStyle.ArrowheadOpen)
            {
                return true;
            }
            Syncfusion.DocIO.ArrowheadStyle startArrow = shape.LineFormat.BeginArrowheadStyle;
            if (startArrow == Syncfusion.DocIO.ArrowheadStyle.ArrowheadTriangle
                || startArrow == Syncfusion.DocIO.ArrowheadStyle.ArrowheadOpen)
            {
                return true;
            }
            return false;
#endregion
        }

        /// <summary>
        /// Each case converts the child through its owning group into a standalone object. It sets
        /// that object's owner to the child's owner, so group checks and the Rotate owner walk
        /// still see the group chain, and copies the ToRender flip and rotation values. Element
        /// types without a case are skipped.
        /// </summary>
        internal void DrawChildShape(ChildShape childShape, LayoutedWidget ltWidget)
        {
            switch (childShape.ElementType)
            {
                case Syncfusion.DocIO.DLS.EntityType.Picture:
                    Syncfusion.DocIO.DLS.WPicture pic = childShape.GetOwnerGroupShape().ConvertChildShapeToPicture(childShape);
                    pic.SetOwner(childShape.Owner);
                    pic.FlipHorizontal = childShape.FlipHorizantalToRender;
                    pic.FlipVertical = childShape.FlipVerticalToRender;
                    pic.Rotation = childShape.RotationToRender;
                    this.DrawPicture(pic, ltWidget);
                    break;

                case Syncfusion.DocIO.DLS.EntityType.TextBox:
                    Syncfusion.DocIO.DLS.WTextBox textbox = childShape.GetOwnerGroupShape().ConvertChildShapeToTextbox(childShape);
                    textbox.SetOwner(childShape.Owner);
                    textbox.TextBoxFormat.FlipHorizontal = childShape.FlipHorizantalToRender;
                    textbox.TextBoxFormat.FlipVertical = childShape.FlipVerticalToRender;
                    textbox.TextBoxFormat.Rotation = childShape.RotationToRender;
                    this.DrawTextBox(textbox, ltWidget);
                    break;

                case Syncfusion.DocIO.DLS.EntityType.AutoShape:
                    Syncfusion.DocIO.DLS.Shape shape = childShape.GetOwnerGroupShape().ConvertChildShapeToShape(childShape);
                    shape.SetOwner(childShape.Owner);
                    shape.FlipHorizontal = childShape.FlipHorizantalToRender;
                    shape.FlipVertical = childShape.FlipVerticalToRender;
                    shape.Rotation = childShape.RotationToRender;
                    this.DrawShape(shape, ltWidget);
                    break;
                case Syncfusion.DocIO.DLS.EntityType.Chart:
                    // A chart is drawn only when the document has a chart-to-image converter; its
                    // size is taken from the child shape first.
                    if (childShape.Chart.Document.ChartToImageConverter != null)
                    {
                        childShape.Chart.InitializeOfficeChartToImageConverter();
                        childShape.Chart.Width = childShape.Width;
                        childShape.Chart.Height = childShape.Height;
                        this.DrawChart(childShape.Chart, ltWidget);
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns false for line and connector types, so DrawShape skips their fill; every other
        /// type may be filled.
        /// </summary>
        private bool IsShapeNeedToBeFill(AutoShapeType shapeType)
        {
            switch (shapeType)
            {
                //Line type shapes are not filled while rendering into PDF.
                case AutoShapeType.Line:
                case AutoShapeType.ElbowConnector:
                case AutoShapeType.CurvedConnector:
                case AutoShapeType.StraightConnector:
                case AutoShapeType.BentConnector2:
                case AutoShapeType.BentConnector4:
                case AutoShapeType.BentConnector5:
                case AutoShapeType.CurvedConnector2:
                case AutoShapeType.CurvedConnector4:
                case AutoShapeType.CurvedConnector5:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Adds the rotation of every enclosing group and child group to the item's own angle. For
        /// example, 30 inside 45 inside 300 totals 375, which reduces to 15. A transform is set
        /// only when the total is positive or a flip is requested.
        /// </summary>
        private void Rotate(ParagraphItem shapeFrame, float rotation, bool flipV, bool flipH, RectangleF rect)
        {
            float rotate = rotation;
            ParagraphItem parentGroupShape = shapeFrame;

            while (parentGroupShape.Owner is GroupShape || parentGroupShape.Owner is ChildGroupShape)
            {
                float angle = parentGroupShape.Owner is GroupShape ? (parentGroupShape.Owner as GroupShape).Rotation : (parentGroupShape.Owner as ChildGroupShape).Rotation;
                rotate += angle;
                // The owner is treated as a ParagraphItem so the walk can continue to the next
                // enclosing group.
                parentGroupShape = (parentGroupShape.Owner as ParagraphItem);
            }

            if (rotate > 360)
                rotate %= 360;
            if (rotate > 0 || flipV || flipH)
                PDFGraphics.Transform = GetTransformMatrix(rect, rotate, flipH, flipV);

        }

        /// <summary>
        /// Builds a matrix around the centre of bounds: optional flips first, then rotation by ang.
        /// </summary>
        private Matrix GetTransformMatrix(RectangleF bounds, float ang, bool flipH, bool flipV)
        {
            Matrix matrix = new Matrix();
            Matrix transformFlipV = new Matrix(1, 0, 0, -1, 0, 0);
            Matrix transformFlipH = new Matrix(-1, 0, 0, 1, 0, 0);

            PointF shapeRotationCenter = new PointF(bounds.X + (bounds.Width / 2), bounds.Y + (bounds.Height / 2));

            if (flipV)
            {
                // Scaling y by -1 and then moving by twice the centre Y maps y to 2cy - y, a
                // mirror about the centre line. For Y 100 and height 50, cy is 125 and y 100 maps
                // to 150.
                MatrixMultiply(matrix, transformFlipV, MatrixOrder.Append);
                MatrixTranslate(matrix, 0, shapeRotationCenter.Y * 2, MatrixOrder.Append);
            }
            if (flipH)
            {
                // The same mirroring on the X axis maps x to 2cx - x around the horizontal centre.
                MatrixMultiply(matrix, transformFlipH, MatrixOrder.Append);
                MatrixTranslate(matrix, shapeRotationCenter.X * 2, 0, MatrixOrder.Append);
            }
            // Rotation is appended last, around the same centre, so the shape is flipped before it
            // is rotated.
            MatrixRotate(matrix, ang, shapeRotationCenter, MatrixOrder.Append);
            return matrix;
        }

        #endregion
    }
}
