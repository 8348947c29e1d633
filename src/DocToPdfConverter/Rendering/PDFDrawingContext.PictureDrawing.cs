/*
 * Draws one layouted picture onto the PDF page, producing the final image, position, clip and
 * transform from the picture's crop, wrapping, rotation, owner and color settings. DrawPicture
 * first turns the picture bytes into a GDI+ image, cropping or rebuilding it where needed. It then
 * adjusts the layouted bounds, sets up vertical-text and clipping state, and applies the rotation
 * or flip of the picture and of its owning shape. Finally it emits the image and its border
 * through PDFGraphics. The helpers below build the grayscale color matrix, recolor bitmaps, walk
 * nested tables and compute rotated bounding boxes. Each drawing path that reaches the end resets
 * the transform and clip it changed.
 */
using System;
using System.Linq;
using System.Drawing;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using System.Drawing.Drawing2D;
using Syncfusion.Layouting;
using Syncfusion.Office;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using Syncfusion.Pdf;
using Syncfusion.DocIO;

namespace Syncfusion.DocToPdfConverter.Rendering
{
    internal partial class PDFDrawingContext : DocumentLayouter
    {
        /// <summary>
        /// Draws the picture.
        /// </summary>
        /// <param name="picture">The picture.</param>
        /// <param name="ltwidget">The ltwidget.</param>
        internal void DrawPicture(WPicture picture, LayoutedWidget ltwidget)
        {
            // A null picture draws nothing, but the clip is still reset so state left by earlier
            // drawing does not leak into the next widget.
            if (picture == null)
            {
                ResetClip();
                return;
            }

            // The image is read from the raw bytes here; every later step replaces this variable
            // rather than modifying the picture itself.
            Image image = picture.GetImage(picture.ImageBytes, false);
            //Cropping the image.

            if (picture.FillRectangle.LeftOffset != 0 || picture.FillRectangle.RightOffset != 0 || picture.FillRectangle.TopOffset != 0 || picture.FillRectangle.BottomOffset != 0)
            {
                // Only bitmaps are cropped here by cutting pixels; other image types keep their
                // full content and are cropped later by scaling and clipping.
                if (image is Bitmap)
                {
                    RectangleF region = CropPosition(picture);
                    // An all-zero crop region means nothing remains to show, so the image becomes
                    // null and the method returns after the metafile steps.
                    if (region.X == 0 && region.Y == 0 && region.Height == 0 && region.Width == 0)
                        image = null;
                    else
                    {
                        using (Image newImage = (image as Bitmap).Clone(region, image.PixelFormat))
                        {
                            using (MemoryStream imageStream = new MemoryStream())
                            {
                                // The crop is re-encoded in the original image's raw format so the
                                // encoding of the source is kept.
                                newImage.Save(imageStream, image.RawFormat);
                                imageStream.Position = 0;
                                // GDI+ needs the source stream of Image.FromStream to stay open
                                // for the image's lifetime, so the bytes are copied into a fresh
                                // stream that outlives the disposed using block.
                                image = Image.FromStream(new MemoryStream(imageStream.ToArray()));
                            }
                        }
                    }
                }
            }
            //Under IsAzureCompatible a metafile is replaced by the picture's default image, since exporting
            //a document with tight wrapping to .EMF otherwise runs out of memory.
            if (image is Metafile && IsAzureCompatible)
                image = picture.GetDefaultImage();

            // Recreating meta file in privileged environment, Since license image is not coming in GDI+. 
            if (RecreateNestedMetafile && !IsAzureCompatible && image is Metafile)
            {
                // The original metafile is replayed into a new EMF-only metafile sized to the
                // layouted width and height; a 1x1 bitmap supplies the reference device context.
                Metafile metafile1 = image as Metafile;
                RectangleF dstRect1 = new RectangleF(0, 0, ltwidget.Bounds.Width, ltwidget.Bounds.Height);
                Graphics MetaFileGraphics = Graphics.FromImage(new Bitmap(1, 1));
                IntPtr hdc1 = MetaFileGraphics.GetHdc();
                MemoryStream metafileStream = new MemoryStream();
                Metafile metafile = new Metafile(metafileStream, hdc1, dstRect1, MetafileFrameUnit.Pixel, EmfType.EmfOnly);

                // The bitmap graphics must be disposed before a new Graphics is opened on the
                // metafile that now records the drawing.
                MetaFileGraphics.Dispose();
                MetaFileGraphics = Graphics.FromImage(metafile);
                MetaFileGraphics.DrawImage(metafile1, 0, 0, ltwidget.Bounds.Width, ltwidget.Bounds.Height);

                MetaFileGraphics.Dispose();
                // The original metafile and the stream are disposed once the copy has been
                // recorded; from here on only the new metafile is used.
                metafile1.Dispose();
                metafileStream.Dispose();
                image = metafile;
            }
            if (image == null)
                return;

            // The measured size is the drawn image size, which can differ from the layouted bounds
            // used for position, border and clipping.
            SizeF size = MeasureImage(picture);

            RectangleF rect = ltwidget.Bounds;
            // A NaN X would corrupt every later coordinate, so it is treated as the left edge.
            if (float.IsNaN(rect.X))
                rect.X = 0;

            // Any transform left by earlier drawing is cleared so the vertical-text and rotation
            // transforms below start from identity.
            ResetTransform();

            if (!picture.IsShape)
            {
                if (picture.TextWrappingStyle == TextWrappingStyle.Tight || picture.TextWrappingStyle == TextWrappingStyle.Through)
                {

                    // For tight or through wrapping the bounds exclude the border, so the
                    // rectangle grows by the stroke on each side. Example: stroke 3 and bounds
                    // (10, 10, 100, 50) become (7, 7, 106, 56).
                    float lineStrokeWidth = GetLineWidth(picture);

                    //WML Text wrapping bounds does not contain any border width, Whereas, the execution border is being considered.
                    //If the thickness is greater than 2, Image will be clipped if it is exceeded the layouted bounds.To avoid that, 
                    //We are excluding border size from both the sides.
                    if (lineStrokeWidth > 0)
                        rect = new RectangleF((rect.X - lineStrokeWidth), (rect.Y - lineStrokeWidth), (rect.Width + (lineStrokeWidth * 2)), (rect.Height + (lineStrokeWidth * 2)));
                }
            }


            #region For TextBox

            // Pictures inside vertical text are drawn in a rotated or shifted coordinate space
            // matching their container: a table cell, a text box, a shape, or a child shape.
            if (ltwidget.Widget.LayoutInfo.IsVerticalText && ltwidget.Widget is WPicture)
            {
                WParagraph para = (ltwidget.Widget as WPicture).GetOwnerParagraphValue();
                Entity owner = para.GetOwnerEntity();
                if (para.IsInCell)
                {
                    WTableCell cell = para.GetOwnerEntity() as WTableCell;
                    // Without a layouted cell widget no transform is applied and the picture is
                    // drawn unrotated.
                    LayoutedWidget cellWidget = GetOwnerCellLayoutedWidget(ltwidget);
                    if (cellWidget != null)
                    {
                        RectangleF cellBounds = cellWidget.Owner.Bounds;
                        if (cell.CellFormat.TextDirection == TextDirection.VerticalTopToBottom)
                        {
                            // Top-to-bottom cells rotate 90 degrees after a translation built from
                            // the cell bounds; other vertical directions rotate 270 degrees with a
                            // mirrored translation.
                            PDFGraphics.TranslateTransform(cellBounds.X + cellBounds.Y + cellBounds.Width, cellBounds.Y - cellBounds.X);
                            PDFGraphics.RotateTransform(90);
                        }
                        else
                        {
                            PDFGraphics.TranslateTransform(cellBounds.X - cellBounds.Y, cellBounds.X + cellBounds.Y + cellBounds.Height);
                            PDFGraphics.RotateTransform(270);
                        }
                    }
                }
                else if (owner is WTextBox)
                {
                    WTextBox textBox = owner as WTextBox;
                    float txtBoxLeft = textBox.TextLayoutingBounds.Left;
                    float txtBoxTop = textBox.TextLayoutingBounds.Top;
                    float innerMarginLeft = textBox.TextBoxFormat.InternalMargin.Left;
                    // widthToShift combines the picture's offset from the text area's top and left
                    // with the left inner margin. Example: top 100, rect.Y 120, rect.X 50, left
                    // 40, margin 7 gives -20 + 10 + 7 = -3.
                    float widthToShift = (txtBoxTop - rect.Y) + (rect.X - txtBoxLeft) + innerMarginLeft;
                    if (textBox.TextBoxFormat.TextDirection == TextDirection.VerticalTopToBottom)
                    {
                        float textHeight = GetLayoutedTextBoxContentHeight(ltwidget);
                        // For top-to-bottom text the shift depends on the vertical alignment, the
                        // laid-out content height and the text area height.
                        float heightToShift = GetWidthToShiftVerticalText(textBox.TextBoxFormat.TextVerticalAlignment, textHeight, textBox.TextLayoutingBounds.Height);
                        PDFGraphics.TranslateTransform(textBox.TextLayoutingBounds.X + textBox.TextLayoutingBounds.Y + textBox.TextLayoutingBounds.Height - heightToShift, textBox.TextLayoutingBounds.Y - textBox.TextLayoutingBounds.X);
                        PDFGraphics.RotateTransform(90);
                    }
                    else
                    {
                        PDFGraphics.TranslateTransform(rect.Y - txtBoxTop, widthToShift);
                    }

                }
                else if (owner is Shape)
                {
                    Shape textBox = owner as Shape;
                    float txtBoxLeft = textBox.TextLayoutingBounds.Left;
                    float txtBoxTop = textBox.TextLayoutingBounds.Top;
                    float innerMarginLeft = textBox.TextFrame.InternalMargin.Left;
                    float widthToShift = (txtBoxTop - rect.Y) + (rect.X - txtBoxLeft) + innerMarginLeft;
                    if (textBox.TextFrame.TextDirection == TextDirection.VerticalTopToBottom || textBox.TextFrame.TextDirection == TextDirection.VerticalFarEast)
                    {
                        // The horizontal shift here is the vertical-text cell height plus the text
                        // left, minus the picture's Y, its width and the inner margin.
                        float heightToShift = GetCellHeightForVerticalText(picture) + txtBoxLeft - rect.Y - rect.Width - innerMarginLeft;
                        PDFGraphics.TranslateTransform(heightToShift, widthToShift);
                    }
                    else
                    {
                        PDFGraphics.TranslateTransform(rect.Y - txtBoxTop, widthToShift);
                    }

                }
                else if (para.Owner.Owner is ChildShape)
                {
                    // A child shape is reached through the paragraph's owner's owner, not through
                    // GetOwnerEntity as in the branches above.
                    ChildShape textBox = para.Owner.Owner as ChildShape;
                    float txtBoxLeft = textBox.TextLayoutingBounds.Left;
                    float txtBoxTop = textBox.TextLayoutingBounds.Top;
                    float innerMarginLeft = textBox.TextFrame.InternalMargin.Left;
                    float widthToShift = (txtBoxTop - rect.Y) + (rect.X - txtBoxLeft) + innerMarginLeft;
                    if (textBox.TextFrame.TextDirection == TextDirection.VerticalTopToBottom || textBox.TextFrame.TextDirection == TextDirection.VerticalFarEast)
                    {
                        float heightToShift = GetCellHeightForVerticalText(picture) + txtBoxLeft - rect.Y - rect.Width - innerMarginLeft;
                        PDFGraphics.TranslateTransform(heightToShift, widthToShift);
                    }
                    else
                    {
                        PDFGraphics.TranslateTransform(rect.Y - txtBoxTop, widthToShift);
                    }

                }

            }
            #endregion

            // topValue stays 0 except for inline pictures in plain body paragraphs; only those are
            // clipped against the document clip top.
            float topValue = 0;
            WParagraph paragraph = picture.GetOwnerParagraphValue();
            Entity paragraphOwner = paragraph.GetOwnerEntity();
            if (picture.TextWrappingStyle == TextWrappingStyle.Inline && paragraph != null && !paragraph.IsInCell && !(paragraphOwner is Shape) && !(paragraphOwner is WTextBox))
            {
                //document clipping
                topValue = GetClipTopPosition(rect, true) * 2;

                // image top line will be clipped in PDF, So increased some value to clip length(document clipping)
                // Image and top line will be clipped in printing, So increased descent value to clip length.
                if (topValue > 0)
                    topValue += (float)FontMetric.Descent(picture.GetOwnerParagraphValue().BreakCharacterFormat.GetFontToRender(FontScriptType.English), FontScriptType.English);
            }

            //image clipping
            float bottomValue = rect.Width;
            // bottomValue starts as the width and may be reduced by the X-position check. A zero
            // width or a widget fully clipped by X is skipped, and only the transform is reset.
            if(bottomValue == 0 || IsWidgetNeedToClipBasedOnXPosition(ltwidget, ref bottomValue, rect))
            {
                ResetTransform();
                return;
            }
            RectangleF clipBounds;
            if (paragraph != null)
            {
                // The && binds before the ||, so clipping applies to inline pictures and to
                // layout-in-cell pictures under Word 2013 compatibility.
                if (picture.LayoutInCell && picture.Document.Settings.CompatibilityMode == CompatibilityMode.Word2013
                    || picture.TextWrappingStyle == TextWrappingStyle.Inline)
                {
                    // Pictures in tables nested inside text boxes skip this clipping path.
                    if (!paragraph.IsInCell || !IsTableInTextBoxOrShape(paragraph.GetOwnerEntity(), true))
                    {
                        WTableCell cell = paragraph.GetOwnerEntity() as WTableCell;
                        //Image clipping inside a nested table.
                        if (!paragraph.IsInCell || cell == null || !cell.OwnerRow.OwnerTable.IsInCell || !(rect.Width < ltwidget.Owner.Owner.Owner.Bounds.Width))
                        {
                            //image bottom line is clipped in PDF, So increased some value to clip length(image clipping)
                            // Image bottomline also will be clipped in printing, So increased descent value of 1 to clip length.
                            clipBounds = GetClipBounds(rect, bottomValue, topValue);
                            bool isNeedSetClipRectangle = false;
                            // When a clip is needed, a positive topValue produces updated bounds;
                            // otherwise the innermost bounds on ClipBoundsContainer are reused as
                            // they are.
                            if (IsNeedToClip(clipBounds))
                            {
                                if (topValue > 0)
                                {
                                    clipBounds = UpdateClipBounds(clipBounds, false);
                                }
                                else
                                {
                                    clipBounds = ClipBoundsContainer.Peek();
                                }
                                SetClip(clipBounds);
                                isNeedSetClipRectangle = true;
                            }
                            else if (topValue > 0)
                            {
                                SetClip(clipBounds);
                                isNeedSetClipRectangle = true;
                            }

                            // A zero-width clip after setting it means nothing would be visible,
                            // so drawing stops here.
                            if (isNeedSetClipRectangle && PDFGraphics.ClipBounds.Width == 0)
                            {
                                PDFGraphics.ResetTransform();
                                return;
                            }
                        }
                    }
                }
            }
            //Drawing size of image needs to be changed as per the Picture shape height and width.
            if (picture.Owner is GroupShape || picture.Owner is ChildGroupShape)
                size = new SizeF(rect.Width, rect.Height);

            // This second crop pass handles bitmaps with negative (outward) offsets and all
            // non-bitmap images.
            if (picture.FillRectangle.LeftOffset != 0 || picture.FillRectangle.RightOffset != 0 || picture.FillRectangle.TopOffset != 0 || picture.FillRectangle.BottomOffset != 0)
            {
                if (image is Bitmap)
                {
                    if (picture.FillRectangle.LeftOffset < 0 || picture.FillRectangle.RightOffset < 0 || picture.FillRectangle.TopOffset < 0 || picture.FillRectangle.BottomOffset < 0)
                        CropImageBounds(picture, ref rect, ref size);
                }
                else
                {
                    // Non-bitmap images are cropped by clipping to the bounds and drawing the
                    // image enlarged, so only the kept part shows.
                    PDFGraphics.SetClip(rect, CombineMode.Replace);
                    TileRectangle tileProperties = picture.FillRectangle;
                    // Offsets are percentages. Example: height 100, top 10 and bottom 10 give
                    // newHeight 80, height 125 and proHeight 125. The equal-ratio branch then
                    // moves yPos up by 0.5 * (100 - 125) = 12.5.
                    float newHeight = size.Height - ((size.Height * (tileProperties.TopOffset + tileProperties.BottomOffset)) / 100);
                    float newWidth = size.Width - ((size.Width * (tileProperties.LeftOffset + tileProperties.RightOffset)) / 100);
                    float height = ((size.Height) * 100) / newHeight;
                    float width = ((size.Width) * 100) / newWidth;
                    float proWidth = ((width) * size.Width) / 100;
                    float proHeight = ((height) * size.Height) / 100;
                    float xPos = rect.X;
                    float yPos = rect.Y;
                    if (tileProperties.LeftOffset != 0 && tileProperties.RightOffset != 0)
                    {
                        // When both offsets are set, the overflow is split between the two sides
                        // in proportion to the offsets. A zero sum would give NaN or infinity,
                        // which counts as 0.
                        float ratioValue = tileProperties.LeftOffset / (tileProperties.LeftOffset + tileProperties.RightOffset);
                        xPos += (float.IsNaN(ratioValue) || float.IsInfinity(ratioValue) ? 0 : ratioValue) * (size.Width - proWidth);
                    }
                    else if (tileProperties.LeftOffset != 0)
                        xPos -= tileProperties.LeftOffset * proWidth / 100;
                    if (tileProperties.TopOffset != 0 && tileProperties.BottomOffset != 0)
                    {
                        float ratioValue = tileProperties.TopOffset / (tileProperties.TopOffset + tileProperties.BottomOffset);
                        yPos += (float.IsNaN(ratioValue) || float.IsInfinity(ratioValue) ? 0 : ratioValue) * (size.Height - proHeight);
                    }
                    else if (tileProperties.TopOffset != 0)
                        yPos -= tileProperties.TopOffset * proHeight / 100;
                    // Offsets summing to 100 make newWidth or newHeight 0 and the scaled values
                    // infinite, so non-finite results are ignored and the old position or size is
                    // kept.
                    if (!float.IsNaN(xPos) && !float.IsInfinity(xPos))
                        rect.X = xPos;
                    if (!float.IsNaN(yPos) && !float.IsInfinity(yPos))
                        rect.Y = yPos;
                    if (!float.IsNaN(proWidth) && !float.IsInfinity(proWidth))
                        size.Width = proWidth;
                    if (!float.IsNaN(proHeight) && !float.IsInfinity(proHeight))
                        size.Height = proHeight;
                }

            }
            float rotation = picture.Rotation;



            // This is true whenever the picture is rotated or flipped; the condition is equivalent
            // to the one at the next block.
            if (rotation != 0 || (rotation == 0 && (picture.FlipHorizontal || picture.FlipVertical)))
            {
                #region For text Highlighting position
                // Tight and through wrapping and vertical text are excluded here; tight and
                // through get their matrix in the next block from the border-expanded bounds.
                if (!ltwidget.Widget.LayoutInfo.IsVerticalText && picture.TextWrappingStyle != TextWrappingStyle.Tight
                        && picture.TextWrappingStyle != TextWrappingStyle.Through)
                {

                    if (!(picture.Owner is GroupShape) && !(picture.Owner is ChildGroupShape) && rotation != 0)
                    {
                        // The rotated box is computed at the origin. Its offset is removed from
                        // the layouted bounds and the size reset to the picture's own width and
                        // height before the matrix is built.
                        RectangleF newBound = GetBoundingBoxCoordinates(new RectangleF(0, 0, picture.Width, picture.Height), rotation);
                        rect = new RectangleF((rect.X - newBound.X), (rect.Y - newBound.Y), picture.Width, picture.Height);
                    }

                    PDFGraphics.Transform = GetTransformMatrix(rect, rotation, picture.FlipHorizontal, picture.FlipVertical);
                }
                #endregion
            }
            if (rotation != 0 || picture.FlipHorizontal || picture.FlipVertical)
            {
                if (!ltwidget.Widget.LayoutInfo.IsVerticalText)
                {
                    if (picture.TextWrappingStyle == TextWrappingStyle.Tight
                        || picture.TextWrappingStyle == TextWrappingStyle.Through)
                    {
                        // Tight or through pictures are rotated about their bounds as they stand,
                        // without the bounding-box correction.
                        PDFGraphics.Transform = GetTransformMatrix(rect, rotation, picture.FlipHorizontal, picture.FlipVertical);
                    }
                }
            }
            Entity ownerEntity = picture.GetOwnerParagraphValue().GetOwnerEntity();
            
            // Rotation of the owning container is applied after the picture's own transform and
            // can replace PDFGraphics.Transform.
            if (ownerEntity is ChildShape)
                Rotate(ownerEntity as ChildShape, (ownerEntity as ChildShape).Rotation, (ownerEntity as ChildShape).FlipVertical, (ownerEntity as ChildShape).FlipHorizantal, (ownerEntity as ChildShape).TextLayoutingBounds);
            else if (ownerEntity is WTextBox)
            {
                WTextBox textBox = ownerEntity as WTextBox;
                // An upright text frame keeps its content unrotated, so its rotation is not
                // applied to the picture.
                if (textBox.TextBoxFormat.Rotation != 0 && !(textBox.IsShape && textBox.Shape.TextFrame.Upright))
                    PDFGraphics.Transform = GetTransformMatrix(m_rotateTransform, textBox.TextBoxFormat.Rotation, textBox.TextBoxFormat.FlipHorizontal, textBox.TextBoxFormat.FlipVertical);
                if (textBox.TextBoxFormat.Rotation != 0 && textBox.IsShape && textBox.Shape.TextFrame.Upright && !textBox.TextBoxFormat.AutoFit)
                {
                    // For an upright, non-autofit rotated text box, the picture moves to the
                    // current clip edge when the clip lies strictly inside it on one axis.
                    RectangleF clipBound = Graphics.ClipBounds;
                    //Updating shape rectangle based on the clip rectangle.
                    if (clipBound.Y > rect.Y && clipBound.Bottom < rect.Bottom)
                        rect.Y = clipBound.Y;
                    else if (clipBound.X > rect.X && clipBound.Right < rect.Right)
                        rect.X = clipBound.X;
                }
            }
            else if (ownerEntity is Shape)
            {
                Shape shape = ownerEntity as Shape;
                if (shape.Rotation != 0)
                    PDFGraphics.Transform = GetTransformMatrix(m_rotateTransform, shape.Rotation, shape.FlipHorizontal, shape.FlipVertical);                
            }
            #region Color Transform

            // attributes stays null unless a grayscale bitmap needs recoloring; only then is
            // UpdateColoring called.
            ImageAttributes attributes = null;
            //If the image is a Metafile, the Bitmap will have been disposed before this code runs.
            //Thus, Checking whether the original image is bitmap and Greyscale image exists or not.
            if (image is Bitmap && picture.FillFormat.BlipFormat.BlipTransparency == BlipTransparency.GrayScale)
            {
                // Brightness 0, contrast 1 and saturation 0 give a matrix that maps every pixel to
                // a gray level.
                ColorMatrix colorMatrix = CreateColorMatrix(0.0f, 1.0f, 0.0f);
                attributes = CreateImageAttributes();
                attributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            }
            #endregion

            #region Fill PictureHeader
            if (picture.PictureShape.FillFormat.FillType == FillType.FillPicture && picture.PictureShape.FillFormat.ImageRecord != null)
            {
                // The picture fill is drawn first so the image is painted on top of it.
                DrawPictureFill(picture.PictureShape.FillFormat.ImageRecord, null, rect, picture.PictureShape.FillFormat.BlipFormat.Transparency);
            }
            #endregion

            PdfImage bmp = null;
            if (picture.IsShape)
            {
                // Picture shapes are drawn by DrawInlinePictureShape, so bmp stays null and the
                // image is not disposed below.
                DrawInlinePictureShape(picture, rect, size, image);
            }
            else
            {
                float lineStrokeWidth = GetLineWidth(picture);

                if (attributes != null)
                    image = UpdateColoring(image, attributes);
                // The image is converted only after recoloring, so the PDF receives the grayscale
                // bitmap.
                bmp = GetPdfImage(image);
                if (AutoTag)
                {
                    // Auto-tagging marks the image as a figure with its alternative text and title
                    // for accessible PDFs.
                    bmp.PdfTag = CreateAutoTag(PdfTagType.Figure, picture.AlternativeText, picture.Title, IsOverLappedShapeWidget(ltwidget));
                }
                // The image is inset by the stroke width so the border drawn next surrounds it.
                PDFGraphics.DrawImage(bmp, new RectangleF(rect.X + lineStrokeWidth, rect.Y + lineStrokeWidth, size.Width, size.Height));
                if (lineStrokeWidth > 0f)
                {
                    PdfPen borderPen = CreatePen(picture.PictureShape);
                    borderPen.Width = lineStrokeWidth;
                    // The pen is centered on its path, so insetting by half the stroke keeps the
                    // border inside rect. Example: rect (7, 7, 106, 56) with stroke 3 draws (8.5,
                    // 8.5, 103, 53), spanning 7 to 113 horizontally.
                    PDFGraphics.DrawRectangle(borderPen, rect.X + lineStrokeWidth / 2, rect.Y + lineStrokeWidth / 2, rect.Width - lineStrokeWidth, rect.Height - lineStrokeWidth);
                }
            }
            // The image is disposed only when the PDF image does not hold this same object, so an
            // image still in use is not freed.
            if (image != null && bmp != null && bmp.InternalImage != image)
            {
                image.Dispose();
                image = null;
            }
            if (currHyperlink != null)
            {
                // A current hyperlink is attached to the picture's area.
                AddHyperLink(picture, ltwidget);
            }
            // The transform and clip are both reset so the next widget is unaffected.
            ResetTransform();
            ResetClip();
        }

        ColorMatrix CreateColorMatrix(Single brightness, Single contrast, Single saturation)
        {

            // These per-channel weights decide how much red, green and blue add to the gray level
            // when saturation is reduced.
            Single r = 0.3086f;
            Single g = 0.6094f;
            Single b = 0.0820f;

            // factorT shifts colors so contrast scales around the middle; with contrast 1 it is 0.
            Single factorT = (1.0f - contrast) / 2.0f;
            Single ir = (1.0f - saturation) * r;
            Single ig = (1.0f - saturation) * g;
            Single ib = (1.0f - saturation) * b;
            // Rows are the input R, G, B, A and translation. With saturation 0, contrast 1 and
            // brightness 0, each output channel is r*R + g*G + b*B, identical for R, G and B, with
            // no offset.
            Single[][] matrixItems =
      {
       new Single[5]{
                     contrast*(ir+saturation),
                     contrast*ir,
                     contrast*ir,
                     0.0f,
                     0.0f
                    },
       new Single[5]{
                     contrast*ig,
                     contrast*(ig+saturation),
                     contrast*ig,
                     0.0f,
                     0.0f
                    },
       new Single[5]{
                     contrast*ib,
                     contrast*ib,
                     contrast*(ib+saturation),
                     0.0f,
                     0.0f
                    },
       new Single[5] {        0.0f,         0.0f,        0.0f,       1.0f,  0.0f },
       new Single[5] { factorT+brightness, factorT+brightness, factorT+brightness,  0.0f, 1.0f }
      };
            return CreateColorMatrix(matrixItems);
        }
        Bitmap UpdateColoring(System.Drawing.Image original, ImageAttributes attributes)
        {
            // A new bitmap of the same pixel size is returned; the original image is neither
            // changed nor disposed here.
            Bitmap bitmap = new Bitmap(original.Width, original.Height);
            Graphics gfx = Graphics.FromImage(bitmap);

            // A white background is filled first so transparent pixels come out white after
            // recoloring.
            gfx.FillRectangle(Brushes.White, 0, 0, original.Width, original.Height);
            gfx.DrawImage(original,
                          new Rectangle(0, 0, original.Width, original.Height),
                          0, 0, original.Width, original.Height,
                          GraphicsUnit.Pixel, attributes);

            gfx.Dispose();
            return bitmap;
        }

        /// <summary>
        /// Returns false for anything that is not a table cell.
        /// </summary>
        private bool IsTableInTextBoxOrShape(Entity entity, bool checkTextBoxOnly)
        {
            if (!(entity is WTableCell))
                return false;
            // Walks out of any number of nested tables: each step moves from a cell to the owner
            // of its table, stopping at the first non-cell.
            while (entity is WTableCell)
                entity = (entity as WTableCell).OwnerRow.OwnerTable.Owner;
            // The outermost table's owner body is then checked; checkTextBoxOnly limits the match
            // to text boxes, otherwise shapes also count.
            if (checkTextBoxOnly)
                return entity.Owner is WTextBox;
            return entity.Owner is WTextBox || entity.Owner is Shape;
        }

        /// <summary>
        /// Gets the bounding boxCoordinates of a image for the specified angle.
        /// </summary>
        /// <param name="bounds">image bounds.</param>
        /// <param name="angle">angle.</param>
        /// <returns>Bouding box image bounds.</returns>
        //Works for shapes (e.g. freeform shapes) as well as images.
        public RectangleF GetBoundingBoxCoordinates(RectangleF bounds, float angle)
        {
            //Due to an exception that may be thrown with certain values , we have added the condition to
            //ensure that the image height and width are always greater than zero.
            if (bounds.Width > 0 && bounds.Height > 0)
            {
                // The rectangle is turned into a path so the rotation matrix can move its four
                // corners.
                GraphicsPath imagePath = CreateGraphicsPath();
                // Adds the image bounds in the graphics path.
                imagePath.AddRectangle(bounds);
                // Transform the bounding box.
                imagePath.Transform(GetTransformMatrix(bounds, angle));
                // Gets the transformed image bound.
                PointF[] imageCoordinates = imagePath.PathPoints;
                // Calculates the bounding box of transformed image.
                RectangleF rect = CalculateBoundingBox(imageCoordinates);
                // The path is disposed once its transformed points are read.
                imagePath.Dispose();
                return rect;
            }
            else
                return bounds;
        }


        /// <summary>
        /// Calculates the bounding box dimensions of a image for the specified angle.
        /// </summary>
        /// <param name="imageCoordinates">Transformed Image bounds</param>
        /// <returns>Bouding Box Bounds</returns>
        private RectangleF CalculateBoundingBox(PointF[] imageCoordinates)
        {
            // Initialize minX, maxX, minY and maxY.
            float minX = imageCoordinates[0].X;
            // Max starts from the fourth corner and min from the first. The loop then checks all
            // four points, so any starting corner gives the same result.
            float maxX = imageCoordinates[3].X;
            float minY = imageCoordinates[0].Y;
            float maxY = imageCoordinates[3].Y;

            // Calculates the minimum and maximum value of X and Y.
            for (int i = 0; i < 4; ++i)
            {
                if (imageCoordinates[i].X < minX)
                    minX = imageCoordinates[i].X;

                if (imageCoordinates[i].X > maxX)
                    maxX = imageCoordinates[i].X;

                if (imageCoordinates[i].Y < minY)
                    minY = imageCoordinates[i].Y;

                if (imageCoordinates[i].Y > maxY)
                    maxY = imageCoordinates[i].Y;
            }

            // The result is the axis-aligned box around the four corners. Example: a square of
            // side 10 rotated 45 degrees about its center spans about 14.14 in each direction.
            return new RectangleF(minX, minY, maxX - minX, maxY - minY);
        }
    }
}
