/*
 * Draws inline pictures with their borders and equation fields onto the PDF graphics of the
 * drawing context, and provides the pen, crop and matrix helpers they use. An inline picture can
 * first be rasterised if it is an OLE equation, then have its brightness and contrast adjusted,
 * and is then wrapped as a PdfImage carrying the context's quality and font-embedding settings. It
 * is drawn inset by the left and top border widths, and up to four border lines follow, each with
 * its own color and dash pen. The pen helpers turn shape-container property values into dash
 * patterns, compound lines, joins and caps. Equation fields are drawn by walking a tree of
 * laid-out child fields: text runs and lines are drawn directly, and radical, array and other
 * nested fields are handled by recursion.
 */
using System;
using Syncfusion.Layouting;
using Syncfusion.Pdf.Graphics;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.DocIO.ReaderWriter.Biff_Records;
using Syncfusion.Pdf;
using System.Drawing.Drawing2D;
using Syncfusion.DocIO;
using Syncfusion.Office;


namespace Syncfusion.DocToPdfConverter.Rendering
{
    internal partial class PDFDrawingContext : DocumentLayouter
    {
        #region Function

        #region Drawing Pictures

        /// <summary>
        /// Builds a rotation of the given angle about the centre of the bounds, for example bounds
        /// (0,0,100,50) rotate about (50,25), so a rotated picture stays centred where it was laid
        /// out.
        /// </summary>
        internal Matrix GetTransformMatrix(RectangleF bounds, float angle)
        {
            Matrix matrix = new Matrix();
            PointF point = new PointF(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
            //Sets the transformation, in documents the rotation is around center
            matrix.RotateAt(angle, point, MatrixOrder.Append);

            return matrix;
        }

        /// <summary>
        /// Reads the six input elements as an x-row then a y-row, each ending with its translation,
        /// and rebuilds them in Matrix constructor order (m11, m12, m21, m22, dx, dy); for example
        /// elements {1,2,3,4,5,6} become Matrix(1,4,2,5,3,6).
        /// </summary>
        private Matrix GetMatrixValuesFromSkia(Matrix matrix)
        {
            float[] elements = new float[6];
            elements[0] = matrix.Elements[0];
            elements[1] = matrix.Elements[3];
            elements[2] = matrix.Elements[1];
            elements[3] = matrix.Elements[4];
            elements[4] = matrix.Elements[2];
            elements[5] = matrix.Elements[5];
            Matrix skiaMatrix = new Matrix(elements[0], elements[1], elements[2], elements[3], elements[4], elements[5]);
            return skiaMatrix;
        }

        /// <summary>
        /// Wraps a System.Drawing image for the PDF document; bitmaps take the context's
        /// ImageQuality and metafiles take the EmbedCompleteFonts flag, and any other image type is
        /// returned unchanged.
        /// </summary>
        private Syncfusion.Pdf.Graphics.PdfImage GetPdfImage(System.Drawing.Image image)
        {
            PdfImage img = PDFGraphics.GetImage(image, PdfDocument);
            if (img is PdfBitmap)
            {
                (img as PdfBitmap).Quality = ImageQuality;
            }
            else if (img is PdfMetafile)
            {
                PdfMetafile metaFile = img as PdfMetafile;
                metaFile.IsEmbedCompleteFonts = EmbedCompleteFonts;
            }
            return img;
        }

        /// <summary>
        /// Same as the Image overload, but the PDF image is created from an encoded image stream.
        /// </summary>
        private Syncfusion.Pdf.Graphics.PdfImage GetPdfImage(MemoryStream stream)
        {
            PdfImage img = PDFGraphics.GetImage(stream, PdfDocument);
            if (img is PdfBitmap)
            {
                (img as PdfBitmap).Quality = ImageQuality;
            }
            else if (img is PdfMetafile)
            {
                PdfMetafile metaFile = img as PdfMetafile;
                metaFile.IsEmbedCompleteFonts = EmbedCompleteFonts;
            }
            return img;
        }

        /// <summary>
        /// Returns a new white-backed bitmap only when the picture directly follows a field mark,
        /// preceded by a text range, preceded by an equation OLE object, and the image is WMF; in
        /// every other case the same image instance is returned. The caller's original image is not
        /// disposed here.
        /// </summary>
        private Image ConvertOleEquationAsBitmap(WPicture picture, Image image)
        {
            //To check whether the converted image is a metafile.
            WOleObject ole = picture.PreviousSibling is WFieldMark && picture.PreviousSibling.PreviousSibling is WTextRange &&
                picture.PreviousSibling.PreviousSibling.PreviousSibling is WOleObject ?
                (picture.PreviousSibling.PreviousSibling.PreviousSibling as WOleObject) : null;
            // Filling white before drawing the metafile makes its transparent areas opaque white
            // in the bitmap.
            if (ole != null && ole.OleObjectType == OleObjectType.Equation
                    && image.RawFormat.Equals(ImageFormat.Wmf))
            {
                //Creating the Bitmap object
                Bitmap iBitmap = new Bitmap(image.Width, image.Height);
                //Converting MetaFile to Bitmap
                System.Drawing.Graphics grf = System.Drawing.Graphics.FromImage(iBitmap);
                //Fill with white color
                grf.FillRectangle(Brushes.White, 0, 0, image.Width, image.Height);
                grf.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
                grf.Dispose();
                return iBitmap;
            }
            return image;
        }
        
        // Calculates pen border thickness with bounds and draws boder draw image with padding size
        private void DrawInlinePictureShape(WPicture picture, RectangleF bounds, SizeF size, Image image)
        {
            // Border widths are used both to offset the picture inside the bounds and as pen
            // widths; a width of zero means that side is not drawn.
            float borderLeft = GetLineWidth(picture.PictureShape.PictureDescriptor.BorderLeft);
            float borderTop = GetLineWidth(picture.PictureShape.PictureDescriptor.BorderTop);
            float borderRight = GetLineWidth(picture.PictureShape.PictureDescriptor.BorderRight);
            float borderBottom = GetLineWidth(picture.PictureShape.PictureDescriptor.BorderBottom);

            if (PreserveOleEquationAsBitmap)
            {
                image = ConvertOleEquationAsBitmap(picture, image);
            }

            // Stays null unless AdjustPictureBrightnessAndContrast assigns it through the ref
            // parameter.
            ImageAttributes imgAttrb = null;
            // The brightness and contrast adjustment runs only when image effect property 3 or 4
            // is present; any other image is passed on unchanged.
            if (picture.FillFormat.BlipFormat.ImageEffect.PropertiesHash.ContainsKey(3) ||
                picture.FillFormat.BlipFormat.ImageEffect.PropertiesHash.ContainsKey(4))
            {
                AdjustPictureBrightnessAndContrast(image as Bitmap, picture, ref imgAttrb, false);
            }

            PdfImage pdfImage = GetPdfImage(image);
            if (AutoTag)
            {
                //Create accessible tag.
                pdfImage.PdfTag = CreateAutoTag(PdfTagType.Figure, picture.AlternativeText, picture.Title, false);
            }

            // The picture is placed after the left and top border widths, so size is the picture's
            // own size, not the size of the bordered box.
            PDFGraphics.DrawImage(pdfImage,
                new RectangleF(bounds.X + borderLeft, bounds.Y + borderTop, size.Width, size.Height));

            Color borderBottomColor = picture.PictureShape.PictureDescriptor.BorderBottom.LineColorExt;
            Color borderLeftColor = picture.PictureShape.PictureDescriptor.BorderLeft.LineColorExt;
            Color borderRightColor = picture.PictureShape.PictureDescriptor.BorderRight.LineColorExt;
            Color borderTopColor = picture.PictureShape.PictureDescriptor.BorderTop.LineColorExt;

            // When the shape position holds property 924, 926, 923 or 925, that value replaces the
            // descriptor's left, right, top or bottom color.
            if (picture.PictureShape.ShapeContainer != null && picture.PictureShape.ShapeContainer.ShapePosition != null)
            {
                //To get the border colors in shapePosition.
                if (picture.PictureShape.ShapeContainer.ShapePosition.Properties.ContainsKey(924))
                    borderLeftColor = WordColor.ConvertRGBToColor(picture.PictureShape.ShapeContainer.ShapePosition.GetPropertyValue(924));
                if (picture.PictureShape.ShapeContainer.ShapePosition.Properties.ContainsKey(926))
                    borderRightColor = WordColor.ConvertRGBToColor(picture.PictureShape.ShapeContainer.ShapePosition.GetPropertyValue(926));
                if (picture.PictureShape.ShapeContainer.ShapePosition.Properties.ContainsKey(923))
                    borderTopColor = WordColor.ConvertRGBToColor(picture.PictureShape.ShapeContainer.ShapePosition.GetPropertyValue(923));
                if (picture.PictureShape.ShapeContainer.ShapePosition.Properties.ContainsKey(925))
                    borderBottomColor = WordColor.ConvertRGBToColor(picture.PictureShape.ShapeContainer.ShapePosition.GetPropertyValue(925));
            }

            // A color that is empty or has an ARGB value of zero (fully transparent black) falls
            // back to black on each side.
            if (borderLeftColor.IsEmpty || borderLeftColor.ToArgb() == 0)
                borderLeftColor = Color.Black;
            if (borderRightColor.IsEmpty || borderRightColor.ToArgb() == 0)
                borderRightColor = Color.Black;
            if (borderBottomColor.IsEmpty || borderBottomColor.ToArgb() == 0)
                borderBottomColor = Color.Black;
            if (borderTopColor.IsEmpty || borderTopColor.ToArgb() == 0)
                borderTopColor = Color.Black;

            // One pen is reused for every side; its color, width and dash style are reset before
            // each line, so each side is drawn with its own settings.
            PdfPen pen = new PdfPen(new PdfColor(System.Drawing.Color.Black));

            // Each line sits half its width inside the bounds so the stroke stays within them; for
            // example Left 10 with width 4 puts the line at x = 12, covering 10 to 14. Top and
            // bottom lines span the full width and are drawn after the left line, so they paint
            // over the corners; the right line then paints over the top line's right end.
            if (borderLeft > 0)
            {
                pen.Color = borderLeftColor;
                pen.Width = borderLeft;
                pen = GetPictureBorderPen(picture.PictureShape, picture.PictureShape.PictureDescriptor.BorderLeft, pen);
                PDFGraphics.DrawLine(pen, new PointF(bounds.Left + borderLeft / 2, bounds.Top), new PointF(bounds.Left + borderLeft / 2, bounds.Bottom));
            }

            if (borderTop > 0)
            {
                pen.Color = borderTopColor;
                pen.Width = borderTop;
                pen = GetPictureBorderPen(picture.PictureShape, picture.PictureShape.PictureDescriptor.BorderTop, pen);
                PDFGraphics.DrawLine(pen, new PointF(bounds.Left, bounds.Top + borderTop / 2), new PointF(bounds.Right, bounds.Top + borderTop / 2));
            }

            if (borderRight > 0)
            {
                pen.Color = borderRightColor;
                pen.Width = borderRight;
                pen = GetPictureBorderPen(picture.PictureShape, picture.PictureShape.PictureDescriptor.BorderRight, pen);
                PDFGraphics.DrawLine(pen, new PointF(bounds.Right - borderRight / 2, bounds.Top), new PointF(bounds.Right - borderRight / 2, bounds.Bottom));
            }

            if (borderBottom > 0)
            {
                pen.Color = borderBottomColor;
                pen.Width = borderBottom;
                pen = GetPictureBorderPen(picture.PictureShape, picture.PictureShape.PictureDescriptor.BorderBottom, pen);
                PDFGraphics.DrawLine(pen, new PointF(bounds.Left, bounds.Bottom - borderBottom / 2), new PointF(bounds.Right, bounds.Bottom - borderBottom / 2));
            }
        }

        /// <summary>
        /// Creates the pen with specified line style,
        /// if line style is empty then Solid style will be formatted.
        /// </summary>
        private Syncfusion.Pdf.Graphics.PdfPen CreatePen(InlineShapeObject inlineShapeObject)
        {
            // The color is taken from the shape's options, or black when none is set; dash and
            // compound style come next, then join and cap from properties 470 and 471.
            System.Drawing.Color lineColor = GetColorBorder(inlineShapeObject);
            PdfPen pen = new PdfPen(new PdfColor(lineColor));
            pen = GetDashAndLineStyle(inlineShapeObject, pen);
            pen.LineJoin = GetLineJoin((PdfLineJoin)(int)inlineShapeObject.ShapeContainer.GetPropertyValue(470));
            pen.LineCap = GetLineCap((PdfLineCap)(int)inlineShapeObject.ShapeContainer.GetPropertyValue(471));
            return pen;
        }

        /// <summary>
        /// Gets the border color of the text box and shape object.
        /// </summary>
        private System.Drawing.Color GetColorBorder(InlineShapeObject inlineShapeObject)
        {
            if (inlineShapeObject.ShapeContainer.ShapeOptions.Properties.ContainsKey(448))
                return WordColor.ConvertRGBToColor((inlineShapeObject.ShapeContainer.ShapeOptions.GetPropertyValue(448)));
            else
                return System.Drawing.Color.Black;
        }

        /// <summary>
        /// Square and Round pass through; every other value, including Flat, gives Flat.
        /// </summary>
        private PdfLineCap GetLineCap(PdfLineCap lineCap)
        {
            switch (lineCap)
            {
                case PdfLineCap.Square:
                    return PdfLineCap.Square;
                case PdfLineCap.Round:
                    return PdfLineCap.Round;
                default:
                    return PdfLineCap.Flat;
            }
        }

        /// <summary>
        /// Get line join based on the word LineJoin value.
        /// </summary>
        private PdfLineJoin GetLineJoin(PdfLineJoin lineJoin)
        {
            // Bevel and Miter pass through; any other value gives Round.
            switch (lineJoin)
            {
                case PdfLineJoin.Bevel:
                    return PdfLineJoin.Bevel;
                case PdfLineJoin.Miter:
                    return PdfLineJoin.Miter;
                case PdfLineJoin.Round:
                default:
                    return PdfLineJoin.Round;
            }
        }

        /// <summary>
        /// Only the dash style is used from the border type; the line style returned through the
        /// ref argument is ignored here, so picture borders never get compound lines.
        /// </summary>
        private PdfPen GetPictureBorderPen(InlineShapeObject inlineShape, BorderCode borderCode, PdfPen pen)
        {
            LineDashing lineDashStyle = LineDashing.Solid;
            TextBoxLineStyle lineStyle = TextBoxLineStyle.Simple;
            lineDashStyle = inlineShape.GetDashStyle((BorderStyle)borderCode.BorderType, ref lineStyle);
            return GetDashStyle(lineDashStyle, pen);
        }

        private PdfPen GetDashAndLineStyle(InlineShapeObject inlineShape, PdfPen pen)
        {
            LineDashing lineDashStyle = LineDashing.Solid;
            TextBoxLineStyle lineStyle = TextBoxLineStyle.Simple;
            // Property 462 gives the dash style and 461 the single or compound line style, both
            // read as integers and cast to their enums.
            lineDashStyle = (LineDashing)(int)inlineShape.ShapeContainer.GetPropertyValue(462);
            lineStyle = (TextBoxLineStyle)(int)inlineShape.ShapeContainer.GetPropertyValue(461);
            pen = GetDashStyle(lineDashStyle, pen);
            // CompoundArray lists the edges of the line bands as fractions of the pen width. For
            // example, Double at width 6 gives a 2-unit line, a 2-unit gap and a 2-unit line. Any
            // other line style leaves CompoundArray as it was.
            switch (lineStyle)
            {
                // Double: three equal bands, with the middle one as the gap.
                case TextBoxLineStyle.Double:
                    pen.CompoundArray = new float[] { 0.0f, 0.3333333f, 0.6666667f, 1.0f };
                    break;
                // ThinThick: a thin band from 0 to about 0.17, a gap up to 0.3, then a thick band
                // to the far edge.
                case TextBoxLineStyle.ThinThick:
                    pen.CompoundArray = new float[] { 0.0f, 0.16666f, 0.3f, 1.0f };
                    break;
                // ThickThin: a thick band from 0 to 0.6, a gap up to about 0.73, then a thin band.
                case TextBoxLineStyle.ThickThin:
                    pen.CompoundArray = new float[] { 0.0f, 0.6f, 0.73333f, 1.0f };
                    break;
                // Triple: three lines of one sixth each, separated by two gaps of one sixth.
                case TextBoxLineStyle.Triple:
                    pen.CompoundArray = new float[] { 0.0f, 0.1666667f, 0.3333333f, 0.6666667f, 0.8333333f, 1.0f };
                    break;
            }
            return pen;
        }

        /// <summary>
        /// Prepares the pen based on the word line type.
        /// </summary>
        private PdfPen GetDashStyle(LineDashing lineDashing, PdfPen pen)
        {
            // The style is set to Custom first, so the cases below that only assign DashPattern
            // are drawn as custom dashes. A value not listed stays Custom with whatever pattern
            // the pen already has.
            pen.DashStyle = PdfDashStyle.Custom;
            switch (lineDashing)
            {
                // The first five cases map to the PDF library's built-in dash styles and replace
                // Custom.
                case LineDashing.Solid:
                    pen.DashStyle = PdfDashStyle.Solid;
                    break;
                case LineDashing.Dot:
                    pen.DashStyle = PdfDashStyle.Dot;
                    break;
                case LineDashing.DashGEL:
                    pen.DashStyle = PdfDashStyle.Dash;
                    break;
                case LineDashing.DashDotGEL:
                    pen.DashStyle = PdfDashStyle.DashDot;
                    break;
                case LineDashing.DashDotDot:
                    pen.DashStyle = PdfDashStyle.DashDotDot;
                    break;
                // The remaining cases give alternating dash and gap lengths; for example {3,1} is
                // a dash of three followed by a gap of one.
                case LineDashing.Dash:
                    pen.DashPattern = new float[] { 3f, 1f };
                    break;
                case LineDashing.DotGEL:
                    pen.DashPattern = new float[] { 1f, 3f };
                    break;
                case LineDashing.DashDot:
                    pen.DashPattern = new float[] { 3f, 1f, 1f, 1f };
                    break;
                case LineDashing.LongDashDotDotGEL:
                    pen.DashPattern = new float[] { 8f, 2f, 1f, 2f, 1f, 2f };
                    break;
                case LineDashing.LongDashGEL:
                    pen.DashPattern = new float[] { 8f, 2f };
                    break;
                case LineDashing.LongDashDotGEL:
                    pen.DashPattern = new float[] { 8f, 2f, 1f, 2f };
                    break;
            }
            return pen;
        }

        /// <summary>
        /// Crop the image bounds if the fill rectangle exists.
        /// </summary>
        private void CropImageBounds(WPicture picture, ref RectangleF bounds, ref SizeF size)
        {
            // Fill-rectangle offsets are percentages of the picture's size. Only negative offsets,
            // where the fill reaches beyond the image, change bounds or size here; positive
            // offsets are applied to the source rectangle in CropPosition.
            TileRectangle rect = picture.FillRectangle;
            // height is the size left after removing both offsets; negative offsets enlarge it,
            // for example 100 with -10 and -10 gives 120.
            float height = size.Height - (size.Height * (rect.TopOffset + rect.BottomOffset) / 100);
            float width = size.Width - (size.Width * (rect.LeftOffset + rect.RightOffset) / 100);
            // formatHeight works out to size.Height squared divided by height; for example 100 *
            // 100 / 120 gives about 83.33, the size the picture keeps inside the enlarged frame.
            float formatImageHeight = (size.Height * 100) / height;
            float formatImageWidth = (size.Width * 100) / width;
            float formatWidth = formatImageWidth * size.Width / 100;
            float formatHeight = formatImageHeight * size.Height / 100;
            // With both horizontal offsets negative, the picture shrinks to formatWidth and the
            // spare space is split in proportion to the offsets; for -10 and -10 on width 100 it
            // is shifted by 0.5 * 16.67, about 8.33.
            if (rect.LeftOffset < 0 && rect.RightOffset < 0)
            {
                bounds.X += (rect.LeftOffset / (rect.LeftOffset + rect.RightOffset)) * (size.Width - formatWidth);
                size.Width = formatWidth;
            }
            else if (rect.LeftOffset < 0)
            {
                bounds.X -= (rect.LeftOffset * formatWidth) / 100;
                size.Width += (rect.LeftOffset * formatWidth) / 100;
            }
            else if (rect.RightOffset < 0)
            {
                size.Width += (rect.RightOffset * formatWidth) / 100;
            }
            // The vertical cases mirror the horizontal ones, using top and bottom offsets and
            // formatHeight.
            if (rect.TopOffset < 0 && rect.BottomOffset < 0)
            {
                bounds.Y += (rect.TopOffset / (rect.TopOffset + rect.BottomOffset)) * (size.Height - formatHeight);
                size.Height = formatHeight;
            }
            else if (rect.TopOffset < 0)
            {
                bounds.Y -= (rect.TopOffset * formatHeight) / 100;
                size.Height += (rect.TopOffset * formatHeight) / 100;
            }
            else if (rect.BottomOffset < 0)
            {
                size.Height += (rect.BottomOffset * formatHeight) / 100;
            }
        }

        /// <summary>
        /// Computes the source rectangle in image pixels that remains after positive fill-rectangle
        /// offsets; negative offsets count as zero. For example, a 200x100 image with left 10 and
        /// right 20 gives X 20 and width 200 - (20 + 40) = 140.
        /// </summary>
        private RectangleF CropPosition(WPicture picture)
        {
            RectangleF dstRect = new RectangleF();
            float right = 0; float bottom = 0;
            // Metafiles are replaced by the picture's default image when
            // DocumentLayouter.IsAzureCompatible is set, so the crop is measured against that
            // image's size.
            System.Drawing.Image img = picture.GetImage(picture.ImageBytes, false);
            if ((img is Metafile) && DocumentLayouter.IsAzureCompatible)
                img = picture.GetDefaultImage();
            TileRectangle rect = picture.FillRectangle;
            if (rect.LeftOffset > 0)
                dstRect.X = ((rect.LeftOffset * img.Width) / 100);
            if (rect.TopOffset > 0)
                dstRect.Y = ((rect.TopOffset * img.Height) / 100);
            if (rect.RightOffset > 0)
                right = ((rect.RightOffset * img.Width) / 100);
            if (rect.BottomOffset > 0)
                bottom = ((rect.BottomOffset * img.Height) / 100);
            dstRect.Width = img.Width - (dstRect.X + right);
            dstRect.Height = img.Height - (dstRect.Y + bottom);
            // An empty rectangle is returned when a start offset lies beyond the image, or when
            // the opposite offset alone exceeds the image while the start offset is negative.
            if (dstRect.Y > img.Height || (dstRect.X > img.Width) || (rect.TopOffset < 0 && bottom > img.Height) || (rect.LeftOffset < 0 && right > img.Width))
            {
                dstRect = new RectangleF(0, 0, 0, 0);
            }
            else
            {
                // Otherwise width and height are clamped to between 1 pixel and the full image
                // size.
                dstRect.Width = dstRect.Width < 1 ? 1 : dstRect.Width > img.Width ? img.Width : dstRect.Width;
                dstRect.Height = dstRect.Height < 1 ? 1 : dstRect.Height > img.Height ? img.Height : dstRect.Height;
            }
            // The image loaded here is used only to measure sizes, so it is disposed before
            // returning.
            img.Dispose();
            return dstRect;
        }

        #endregion Drawing Pictures
        
        /// <summary>
        /// Draws each child of a laid-out EQ field in order. Text fields go to DrawString, line
        /// fields become 0.5-point black lines, radical and array switches go to their own drawers,
        /// and any other non-null child is drawn by recursion. Null children are skipped.
        /// </summary>
        internal void DrawEquationField(FontScriptType scriptType, LayoutedEQFields ltEQField, WCharacterFormat
            charFormat)
        {
            System.Drawing.Color textColor = GetTextColor(charFormat);
            GetBrush(textColor);
            System.Drawing.StringFormat strFormat = new System.Drawing.StringFormat(StringFormt);
            // The right-to-left flag is cleared so equation text is always laid out left to right.
            strFormat.FormatFlags &= ~System.Drawing.StringFormatFlags.DirectionRightToLeft;
            for (int i = 0; i < ltEQField.ChildEQFileds.Count; i++)
            {
                if (ltEQField.ChildEQFileds[i] is TextEQField)
                {
                    TextEQField textField = ltEQField.ChildEQFileds[i] as TextEQField;
                    // A font set on the text field takes precedence over the character format's
                    // render font.
                    System.Drawing.Font font = textField.Font != null ? textField.Font : charFormat.GetFontToRender(scriptType);
                    float dinOffcOffset = 0;
                    string fontName = charFormat.GetFontNameToRender(scriptType);
                    if (!IsListCharacter)
                    {
                        // For DIN Offc or DIN OT text outside list characters, and only when the
                        // current paragraph reports that it contains that font, the text is moved
                        // down by a factor of its height.
                        if (fontName == "DIN Offc" || fontName == "DIN OT")
                        {
                            if (currParagraph != null && currParagraph.IsContainDinOffcFont())
                            {
                                dinOffcOffset = textField.Bounds.Height * DEF_DINOFFC_TEXT_FACTOR;
                            }
                        }
                    }
                    RectangleF bounds = new RectangleF(textField.Bounds.X, textField.Bounds.Y + dinOffcOffset, textField.Bounds.Width,textField.Bounds.Height);
                    PdfFont pdfFont = null;
                    // A non-empty embedded style becomes a key of the form "FontName_Style"; the
                    // private font streams are checked first under that key and then under the
                    // bare font name.
                    string fontStyle = GetEmbedFontStyle(charFormat);
                    if (!string.IsNullOrEmpty(fontStyle))
                    {
                        fontStyle = charFormat.GetFontNameToRender(scriptType) + "_" + fontStyle;
                    }
                    if (m_privateFontStream != null && (m_privateFontStream.ContainsKey(fontStyle) || m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType))))
                    {
                        pdfFont = CreatePdfFont(fontStyle, charFormat.GetFontNameToRender(scriptType), font.Size, GetFontStyle(font.Style));
                    }
                    else
                        pdfFont = CreatePdfFont(font, EmbedFonts || EmbedCompleteFonts, EmbedCompleteFonts, textField.Text);
                    PdfStringFormat format = PDFGraphics.ConvertFormat(strFormat, charFormat.ComplexScript || EnableComplexScript);
                    PdfBrush brush = new PdfSolidBrush(textColor);
                    // When fallback fonts are configured, the chosen font may be replaced by one
                    // returned from GetFallbackPdfFont for this field's text.
                    if (FallbackFonts != null && FallbackFonts.Count > 0)
                    {
                        pdfFont = GetFallbackPdfFont(pdfFont, font, textField.Text, scriptType, format);
                    }
                    PDFGraphics.DrawString(textField.Text, pdfFont, brush, bounds, format, true);
                }
                else if (ltEQField.ChildEQFileds[i] is LineEQField)
                {
                    LineEQField lineField = ltEQField.ChildEQFileds[i] as LineEQField;
                    PdfPen border = new Syncfusion.Pdf.Graphics.PdfPen(new PdfColor(System.Drawing.Color.Black), 0.5f);
                    PDFGraphics.DrawLine(border, lineField.Point1, lineField.Point2);
                }
                else if (ltEQField.ChildEQFileds[i] != null)
                {
                    if (ltEQField.ChildEQFileds[i].SwitchType == LayoutedEQFields.EQSwitchType.Radical)
                    {
                        DrawRadicalSwitch(scriptType, ltEQField.ChildEQFileds[i], charFormat);
                    }
                    else if (ltEQField.ChildEQFileds[i].SwitchType == LayoutedEQFields.EQSwitchType.Array)
                    {
                        DrawArraySwitch(scriptType, ltEQField.ChildEQFileds[i], charFormat, ltEQField.ChildEQFileds[i].Alignment);
                    }
                    else
                        DrawEquationField(scriptType, ltEQField.ChildEQFileds[i], charFormat);
                }
            }
        }

        /// <summary>
        /// Works like DrawEquationField, but every text field uses the array switch's alignment.
        /// Every nested non-text, non-line child is also drawn as an array with the same alignment,
        /// including radical switches.
        /// </summary>
        private void DrawArraySwitch(FontScriptType scriptType, LayoutedEQFields ltEQField, WCharacterFormat charFormat, StringAlignment arraySwitchAlignment)
        {
            System.Drawing.Color textColor = GetTextColor(charFormat);
            GetBrush(textColor);
            System.Drawing.StringFormat strFormat = new System.Drawing.StringFormat(StringFormt);
            strFormat.Alignment = arraySwitchAlignment;
            strFormat.FormatFlags &= ~System.Drawing.StringFormatFlags.DirectionRightToLeft;
            for (int i = 0; i < ltEQField.ChildEQFileds.Count; i++)
            {
                if (ltEQField.ChildEQFileds[i] is TextEQField)
                {
                    TextEQField textField = ltEQField.ChildEQFileds[i] as TextEQField;
                    System.Drawing.Font font = textField.Font != null ? textField.Font : charFormat.GetFontToRender(scriptType);
                    float dinOffcOffset = 0;
                    string fontName = charFormat.GetFontNameToRender(scriptType);
                    if (!IsListCharacter)
                    {
                        if (fontName == "DIN Offc" || fontName == "DIN OT")
                        {
                            if (currParagraph != null && currParagraph.IsContainDinOffcFont())
                            {
                                dinOffcOffset = textField.Bounds.Height * DEF_DINOFFC_TEXT_FACTOR;
                            }
                        }
                    }
                    RectangleF bounds = new RectangleF(textField.Bounds.X, textField.Bounds.Y + dinOffcOffset, textField.Bounds.Width, textField.Bounds.Height);
                    PdfFont pdfFont = null;
                    string fontStyle = GetEmbedFontStyle(charFormat);
                    if (!string.IsNullOrEmpty(fontStyle))
                    {
                        fontStyle = charFormat.GetFontNameToRender(scriptType) + "_" + fontStyle;
                    }
                    if (m_privateFontStream != null && (m_privateFontStream.ContainsKey(fontStyle) || m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType))))
                    {
                        pdfFont = CreatePdfFont(fontStyle, charFormat.GetFontNameToRender(scriptType), font.Size, GetFontStyle(font.Style));
                    }
                    else
                        pdfFont = CreatePdfFont(font, EmbedFonts || EmbedCompleteFonts, EmbedCompleteFonts, textField.Text);
                    PdfStringFormat format = PDFGraphics.ConvertFormat(strFormat, charFormat.ComplexScript || EnableComplexScript);
                    PdfBrush brush = new PdfSolidBrush(textColor);
                    if (FallbackFonts != null && FallbackFonts.Count > 0)
                    {
                        pdfFont = GetFallbackPdfFont(pdfFont, font, textField.Text, scriptType, format);
                    }
                    PDFGraphics.DrawString(textField.Text, pdfFont, brush, bounds, format, true);
                }
                else if (ltEQField.ChildEQFileds[i] is LineEQField)
                {
                    LineEQField lineField = ltEQField.ChildEQFileds[i] as LineEQField;
                    PdfPen border = new Syncfusion.Pdf.Graphics.PdfPen(new PdfColor(System.Drawing.Color.Black), 0.5f);
                    PDFGraphics.DrawLine(border, lineField.Point1, lineField.Point2);
                }
                else if (ltEQField.ChildEQFileds[i] != null)
                    DrawArraySwitch(scriptType, ltEQField.ChildEQFileds[i], charFormat,arraySwitchAlignment);
            }
        }

        /// <summary>
        /// Bold sets the style and the other flags are added with OR, so Bold | Italic becomes
        /// PdfFontStyle.Bold | PdfFontStyle.Italic. A style with no flags stays Regular.
        /// </summary>
        internal PdfFontStyle GetFontStyle(FontStyle style)
        {
            PdfFontStyle pdfstyle = PdfFontStyle.Regular;
            if ((style & FontStyle.Bold) == FontStyle.Bold)
                pdfstyle = PdfFontStyle.Bold;
            if ((style & FontStyle.Italic) == FontStyle.Italic)
                pdfstyle |= PdfFontStyle.Italic;
            if ((style & FontStyle.Underline) == FontStyle.Underline)
                pdfstyle |= PdfFontStyle.Underline;
            if ((style & FontStyle.Strikeout) == FontStyle.Strikeout)
                pdfstyle |= PdfFontStyle.Strikeout;
            return pdfstyle;
        }

        #endregion
    }
}
