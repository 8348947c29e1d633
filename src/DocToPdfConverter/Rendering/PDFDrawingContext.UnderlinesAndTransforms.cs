/*
 * Sets up the transforms and clipping used when drawing text, draws underlines and strikethroughs,
 * and draws laid-out paragraph fragments for a PDF drawing context that renders laid-out Word
 * content onto PDFGraphics. TransformGraphics resets the graphics transform and applies the
 * rotation and flips of the shape, text box or shape-hosted table that owns a text range. It then
 * adds character scaling and sets a clip built from the widget bounds and the top of
 * ClipBoundsContainer. DrawUnderLine and DrawStrikeThrough place their lines from font ascent and
 * descent and draw through pens from CreatePen, with DrawCompoundLine and CreateWavyPath handling
 * double and wavy styles. Draw(WParagraph, LayoutedWidget) stores the paragraph in currParagraph,
 * which TransformGraphics reads for its clip decisions, and adds revision bars, paragraph
 * decoration and comment highlighting. SetClip and the transform setters replace the current clip
 * or matrix rather than combining with it, so call order matters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.DocIO.DLS;
using Syncfusion.Layouting;
using Syncfusion.DocToPdfConverter;
using Syncfusion.DocIO;
using System.IO;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.Office;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.DocToPdfConverter.Rendering
{
    /// <summary>
    /// Represents the PDF drawing context
    /// </summary>
    internal partial class PDFDrawingContext : DocumentLayouter
    {

        /// <summary>
        /// Transform graphics.
        /// </summary>
        /// <param name="characterFormat">The character format.</param>
        /// <param name="isNeedToScale">if set to <c>true</c> [is need to scale].</param>
        /// <param name="ltWidget">The layouted textArea.</param>
        private void TransformGraphics(WCharacterFormat characterFormat, ref bool isNeedToScale, LayoutedWidget ltWidget)
        {
            //Initialize scaling factor.
            float scale = characterFormat.Scaling;
            //Character scaling may be 1 - 600% in word
            isNeedToScale = scale != 100f && scale >= 1 && scale <= 600;
            //Converting to scaling factor.
            scale /= 100f;
            //Default value is zero. Reset to 1.0f (Same as full format)
            if (scale == 0) scale = 1.0f;
            //Initialize the axial point, about that the rotation is applied.
            PointF axialPointF = PointF.Empty;
            //Initialize the angle value.
            float angle = 0f;
            // ang receives the owning shape's rotation from GetTextboxOrShapesRotationValue, while
            // angle is filled by Rotate and passed on to the vertical-text and scaling steps.
            float ang = 0;
            // These defaults stay in effect when the text range is not inside a shape, text box or
            // shape-hosted table, so such text is drawn unrotated and unflipped with Square
            // wrapping.
            bool flipHorizontal = false, flipVertical = false, doNotRotateText = false, hasCommentsHighlighter = false;
            TextWrappingStyle textWrappingStyle = TextWrappingStyle.Square;
            //Get the owner base item for the given character format.
            WTextRange textRange = characterFormat.OwnerBase is WTextRange ? characterFormat.OwnerBase as WTextRange : null;
            // The symbol is only used for the vertical-text check below; rotation lookup is done
            // for text ranges alone.
            WSymbol wsymbol = characterFormat.OwnerBase is WSymbol ? characterFormat.OwnerBase as WSymbol : null;
            // Scaling example: Scaling 150 gives isNeedToScale true and a factor of 1.5, Scaling
            // 100 gives false, and Scaling 0 gives false (below 1) with the factor reset from 0 to
            // 1 so later divisions by scale stay finite.
            GetTextboxOrShapesRotationValue(ref ang, ref flipHorizontal, ref flipVertical, ref doNotRotateText, ref textWrappingStyle, ref hasCommentsHighlighter, textRange);
            //Reset the transform.
            ResetTransform();
            //Sets the transform for rotation.
            Rotate(ang, ref flipVertical, ref flipHorizontal, textWrappingStyle, doNotRotateText, isNeedToScale, ref angle);
            //Gets the vertical text point.
            if ((textRange != null && textRange.m_layoutInfo != null && textRange.m_layoutInfo.IsVerticalText) || (wsymbol != null && wsymbol.m_layoutInfo != null && wsymbol.m_layoutInfo.IsVerticalText))
                TransformGraphicsPosition(ltWidget, isNeedToScale, ref axialPointF, ref angle, currParagraph);
            //Applies the scaling transform.
            if (isNeedToScale)
                ScaleTransformMatrix(scale, axialPointF, angle, flipVertical, flipHorizontal);
            // The clip is computed after the transform is set, so the SetClip calls below act in
            // the rotated and scaled coordinate space.
            RectangleF rect = ltWidget.Bounds;
            // A positive top offset means the widget's top needs clipping; it is the deciding
            // factor when isNeedToClipBounds turns out false.
            float topOffset = GetClipTopPosition(rect, false);
            RectangleF clipBounds = GetClipBounds(rect, rect.Width, topOffset);
            bool isNeedToClipBounds = IsNeedToClip(clipBounds);
            //Adjusting the text overflow when the floating container alignment as outside and the alignment of the text are justify or right.
            //If we don't clip the text within the container, the overflown text will be drawn outside the container.
            //Because clip bounds will be updated from owner. Hence to maintain the original bounds, updated clip bounds of owner can be ignored to draw on base floating item.
            //For example, in textbox case, width of anchor textbox will be greater than its original width, since the line width is greater than the base textbox width because of the text overflow.
            //When we check the QuirksMode of textbox, the textRange clipbounds is intersected with anchor textbox, due to this width of the cilp bounds become larger than basetextbox width.
            if (ClipBoundsContainer != null && ClipBoundsContainer.Count > 0)
            {
                // When the paragraph is not in a text box, the result of IsNeedToClip above is
                // kept as is.
                RectangleF currentTextBody = ClipBoundsContainer.Peek();
                // For text inside a text box, the decision to clip is recomputed against the
                // enclosing clip region instead of using IsNeedToClip.
                if (currParagraph != null && currParagraph.GetOwnerEntity() is WTextBox)
                {
                    WTextBody textBody = (currParagraph.GetOwnerEntity() as WTextBox).TextBoxBody;
                    // A text box inside a frame is compared against its own layouted widget bounds
                    // when one is found, otherwise against the top of the clip stack.
                    if (textBody.IsInFrame())
                    {
                        LayoutedWidget textBoxWidget = GetTextBoxWidget(ltWidget);
                        currentTextBody = (textBoxWidget != null ? textBoxWidget.Bounds : currentTextBody);
                    }
                    // Rounding both bottoms to two decimals keeps tiny float differences from
                    // deciding the result; clipping applies outside table cells when the text
                    // reaches the container bottom or starts left of it.
                    isNeedToClipBounds = (!currParagraph.IsInCell && (Math.Round(clipBounds.Bottom, 2) >= Math.Round(currentTextBody.Bottom, 2) || clipBounds.X < currentTextBody.X));
                }
            }
            if (isNeedToClipBounds)
            {
                // A positive top offset intersects the computed bounds with the enclosing clip
                // region; otherwise the enclosing region itself is used as the clip.
                if (topOffset > 0)
                    clipBounds = UpdateClipBounds(clipBounds, false);
                else
                    clipBounds = ClipBoundsContainer.Peek();
                // Only X and width are divided by the scale factor, so the clip is compensated
                // along the horizontal axis alone; at scale 2, X 100 and width 50 become X 50 and
                // width 25.
                if (isNeedToScale)
                {
                    clipBounds = new RectangleF(clipBounds.X/scale, clipBounds.Y, clipBounds.Width/scale, clipBounds.Height);
                }
                SetClip(clipBounds);
            }
            else if (topOffset > 0)
            {
                // Same horizontal compensation as above, applied when only the top offset requires
                // a clip.
                if (isNeedToScale)
                {
                    clipBounds = new RectangleF(clipBounds.X / scale, clipBounds.Y, clipBounds.Width / scale, clipBounds.Height);
                }
                SetClip(clipBounds);
            }
        }

        /// <summary>
        /// Walks from a text range to its owning paragraph and that paragraph's owner entity, and
        /// copies rotation, flips, wrapping style and the upright-text flag of the first matching
        /// container; references are left unchanged for a null range or an unmatched owner.
        /// </summary>
        private void GetTextboxOrShapesRotationValue(ref float ang, ref bool flipH, ref bool flipV, ref bool doNotRotateText, ref TextWrappingStyle textWrappingStyle, ref bool hasCommentsHighlighter, WTextRange textRange)
        {
            if (textRange != null)
            {
                // A range whose direct owner is not a paragraph, for example one nested in another
                // paragraph item, is resolved through GetOwnerParagraphValue.
                WParagraph owner = textRange.Owner as WParagraph;
                if (owner == null)
                    owner = textRange.GetOwnerParagraphValue();
                if (owner != null)
                {
                    Entity entity = owner.GetOwnerEntity();
                    // Child shapes within a group use their render-time rotation and flips; they
                    // set no wrapping style, so the caller's default is kept.
                    if (entity is ChildShape)
                    {
                        ChildShape shape = entity as ChildShape;
                        ang = shape.RotationToRender;
                        flipH = shape.FlipHorizantalToRender;
                        flipV = shape.FlipVerticalToRender;
                        doNotRotateText = shape.TextFrame.Upright;
                        hasCommentsHighlighter = false;
                    }
                    else if (entity is Shape)
                    {
                        Shape shape = entity as Shape;
                        ang = shape.Rotation;
                        flipH = shape.FlipHorizontal;
                        flipV = shape.FlipVertical;
                        textWrappingStyle = shape.WrapFormat.TextWrappingStyle;
                        doNotRotateText = shape.TextFrame.Upright;
                        hasCommentsHighlighter = false;
                    }
                    else if (entity is WTextBox)
                    {
                        WTextBox shape = entity as WTextBox;
                        // A text box takes its rotation from its backing Shape when it has one,
                        // else from its format; without a Shape the text is never treated as
                        // upright.
                        ang = shape.Shape != null ? shape.Shape.Rotation : shape.TextBoxFormat.Rotation;
                        flipH = shape.TextBoxFormat.FlipHorizontal;
                        flipV = shape.TextBoxFormat.FlipVertical;
                        textWrappingStyle = shape.TextBoxFormat.TextWrappingStyle;
                        doNotRotateText = shape.Shape != null ? shape.Shape.TextFrame.Upright : false;
                        hasCommentsHighlighter = false;
                    }
                    else if (entity is WTableCell)
                    {
                        // For a cell, the loop climbs through nested tables, each step moving to
                        // the owner of the cell's table, until it reaches a non-cell entity,
                        // normally the text body holding the outermost table.
                        Entity cell = entity as WTableCell;
                        while (cell is WTableCell)
                        {
                            cell = (cell as WTableCell).OwnerRow.OwnerTable.Owner;
                        }
                        // The owner of that text body decides the transform, so a table inside a
                        // rotated text box or shape turns with it.
                        if (cell.Owner is WTextBox)
                        {
                            WTextBox shape = cell.Owner as WTextBox;
                            ang = shape.Shape != null ? shape.Shape.Rotation : shape.TextBoxFormat.Rotation;
                            flipH = shape.TextBoxFormat.FlipHorizontal;
                            flipV = shape.TextBoxFormat.FlipVertical;
                            textWrappingStyle = shape.TextBoxFormat.TextWrappingStyle;
                            doNotRotateText = shape.Shape != null ? shape.Shape.TextFrame.Upright : false;
                            hasCommentsHighlighter = false;
                        }
                        else if (cell.Owner is Shape)
                        {
                            Shape shape = cell.Owner as Shape;
                            ang = shape.Rotation;
                            flipH = shape.FlipHorizontal;
                            flipV = shape.FlipVertical;
                            textWrappingStyle = shape.WrapFormat.TextWrappingStyle;
                            doNotRotateText = shape.TextFrame.Upright;
                            hasCommentsHighlighter = false;
                        }
                        else if (cell.Owner is ChildShape)
                        {
                            ChildShape shape = cell.Owner as ChildShape;
                            ang = shape.RotationToRender;
                            flipH = shape.FlipHorizantalToRender;
                            flipV = shape.FlipVerticalToRender;
                            doNotRotateText = shape.TextFrame.Upright;
                            hasCommentsHighlighter = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exact, case-sensitive match against five font names; DrawUnderLine uses it to give bold
        /// text in these fonts a thicker, lower underline.
        /// </summary>
        private bool IsNeedToChangeUnderLineWidth(string fontName)
        {
            if (fontName == "Arial" || fontName == "Times New Roman" || fontName == "Century Gothic" || fontName == "Cambria" || fontName == "Verdana")
                return true;
            return false;
        }

        /// <summary>
        /// Draws the text underline.
        /// </summary>
        /// <param name="characterFormat">The character format.</param>
        /// <param name="textBounds">The text bounds.</param>
        private void DrawUnderLine(WCharacterFormat characterFormat, RectangleF textBounds)
        {
            // x and y start at the top-left of the text bounds; y is moved down to the underline
            // position below.
            float x = textBounds.X;
            float y = textBounds.Y;

            //Draw the underline
            Font font = characterFormat.Font;
            Font tempFont;

            //Check the Character format has superscript or subscript format
            tempFont = characterFormat.SubSuperScript != SubSuperScript.None ? characterFormat.Document.FontSettings.GetFont(font.Name, font.Size / DEF_SCRIPT_FACTOR, font.Style, FontScriptType.English) : font;
            // When fallback fonts are configured, the underline is measured with the font that
            // actually renders the range's text and script type; this path reads OwnerBase as a
            // WTextRange.
            if (FallbackFonts != null && FallbackFonts.Count > 0 && WordDocument.RenderBaseHelper != null)
            {
                tempFont = WordDocument.RenderBaseHelper.GetFallbackFont(tempFont, (characterFormat.OwnerBase as WTextRange).Text, (characterFormat.OwnerBase as WTextRange).ScriptType, characterFormat, FallbackFonts, FontStreams);
            }
            // Base thickness is one fifteenth of the font size: 12 pt text gives 0.8.
            float lineWidth = tempFont.Size / 15.0f;
            float ascent = GetAscent(tempFont, FontScriptType.English);
            float gap = GetDescent(tempFont, FontScriptType.English);
            // The underline sits in the descent area, two line widths above the bottom of the
            // descent.
            float y1 = ascent + gap - (2 * lineWidth);
            // If that leaves less than one line width below the baseline, that is when descent is
            // under three line widths, the line drops to one width above the descent bottom.
            // Example with 0.8 width and descent 2.5: 2.5 − 1.6 = 0.9, which is not below 0.8, so
            // the first position stands.
            if ((y1 - ascent) < lineWidth)
                y1 = ascent + gap - lineWidth;
            y += y1;
            // Bold text in the listed fonts gets a thicker line (12 pt gives about 1.26) placed
            // 0.65 of its width above the bottom of the descent.
            if (characterFormat.Bold && IsNeedToChangeUnderLineWidth(tempFont.Name))
            {
                lineWidth = tempFont.Size / 9.5f;
                y = textBounds.Y + GetAscent(tempFont, FontScriptType.English) + GetDescent(tempFont, FontScriptType.English) - 0.65f * lineWidth;
            }
            // Heavy dashed and double styles replace y with a fixed offset below the baseline
            // scaled by the line width, overriding any bold position but keeping the bold width.
            if (characterFormat.UnderlineStyle == UnderlineStyle.DashLongHeavy)
            {
                y = textBounds.Y + GetAscent(tempFont, FontScriptType.English) + (DEF_SCRIPT_FACTOR * lineWidth);
            }
            else if (characterFormat.UnderlineStyle == UnderlineStyle.DashHeavy || characterFormat.UnderlineStyle == UnderlineStyle.DotDashHeavy)
            {
                y = textBounds.Y + GetAscent(tempFont, FontScriptType.English) + (1.75f * lineWidth);
            }
            else if (characterFormat.UnderlineStyle == UnderlineStyle.Double)
            {
                y = textBounds.Y + GetAscent(tempFont, FontScriptType.English) + (1.25f * lineWidth);
            }
            // points is used only for the compound double line; other styles draw from x and y or
            // from the wavy path.
            PointF[] points = new PointF[] { new PointF(x, y), new PointF(x + textBounds.Width, y) };
            // Pairs of fractions of the pen width: two strokes each 21% of the width, separated by
            // a 58% gap.
            float[] compoundArray = new float[] { 0f, 0.21f, 0.79f, 1f };
            //Create pen to draw underline
            PdfPen pen = CreatePen(characterFormat, lineWidth);
            if (characterFormat.UnderlineStyle == UnderlineStyle.Double)
            {
                DrawCompoundLine(compoundArray, points, pen, PDFGraphics);
            }
            else if (characterFormat.UnderlineStyle == UnderlineStyle.Wavy || characterFormat.UnderlineStyle == UnderlineStyle.WavyHeavy)
            {
                // Wavy styles ignore the computed y and line position; CreateWavyPath places the
                // wave from the bounds and the original font size.
                PDFGraphics.DrawPath(pen, CreateWavyPath(characterFormat, textBounds, font));
            }
            else if (characterFormat.UnderlineStyle == UnderlineStyle.WavyDouble)
            {
                PDFGraphics.DrawPath(pen, CreateWavyPath(characterFormat, textBounds, font));
                // The second wave of WavyDouble is the same path shifted down by lineWidth / 1.8.
                PDFGraphics.DrawPath(pen, CreateWavyPath(characterFormat, new RectangleF(textBounds.X, textBounds.Y + (lineWidth / 1.8f), textBounds.Width, textBounds.Height), font));
            }
            else
                PDFGraphics.DrawLine(pen, new PointF(x, y), new PointF(x + textBounds.Width, y));
        }
        /// <summary>
        /// Draws the compound line.
        /// </summary>
        /// <param name="compoundArray">The compound array.</param>
        /// <param name="points">The points.</param>
        /// <param name="pen">The pen.</param>
        /// <param name="PDFGraphics">The PDF graphics.</param>
        private void DrawCompoundLine(float[] compoundArray, PointF[] points, PdfPen pen, PdfGraphics PDFGraphics)
        {
            // y is the running offset of each stroke from the given line, perpendicular to it.
            float y = 0;
            bool isVerticalLine = false;
            float width = pen.Width;

            // A line whose two points share X is vertical, so strokes are offset along X instead
            // of Y.
            if (points.Length > 1 && compoundArray.Length > 0)
            {
                if (points[0].X == points[1].X)
                    isVerticalLine = true;
            }

            // compoundArray is read as start/end pairs and must have an even length, or index + 1
            // runs past its end.
            for (int index = 0; index < compoundArray.Length; index += 2)
            {
                float baseSize = width;
                // Each stroke's width is its fraction span times the original pen width; the pen's
                // Width is changed in place and keeps the last stroke's value after the call.
                pen.Width = (compoundArray[index + 1] - compoundArray[index]) * baseSize;

                if (!isVerticalLine)
                    PDFGraphics.DrawLine(pen, points[0].X, points[0].Y + y, points[1].X, points[1].Y + y);
                else
                    PDFGraphics.DrawLine(pen, points[0].X + y, points[0].Y, points[1].X + y, points[1].Y);

                // Before the next pair, the offset advances by the gap span times the base width
                // plus the current stroke width. With base 1.6 and the underline array: strokes
                // are 0.336 wide and the second is offset 0.928 + 0.336 = 1.264.
                if (index + 1 < compoundArray.Length - 1)
                    y += (compoundArray[index + 2] - compoundArray[index + 1]) * baseSize + pen.Width;
            }
        }
        /// <summary>
        /// Creates the wavy path.
        /// </summary>
        /// <param name="characterFormat">The character format.</param>
        /// <param name="bounds">The bounds.</param>
        /// <param name="font">The font.</param>
        /// <returns></returns>
        private PdfPath CreateWavyPath(WCharacterFormat characterFormat, RectangleF bounds, Font font)
        {
            PdfPath path = new PdfPath();
            // The cast applies to the width before the integer division, so 31.7 becomes 31 / 3 =
            // 10 waves; widths under 3 give zero waves and an empty path.
            int pointCount = (int)bounds.Width / 3;

            //Check the Character format has superscript or subscript format
            Font tempFont = characterFormat.SubSuperScript != SubSuperScript.None ? characterFormat.Document.FontSettings.GetFont(font.Name, font.Size / DEF_SCRIPT_FACTOR, font.Style, FontScriptType.English) : font;

            float startX = bounds.X;
            // The wave's centre line sits the whole-point font size plus half a point below the
            // top of the bounds: 12 pt text gives Y + 12.5.
            float startY = bounds.Y + (int)tempFont.Size + 0.5f;
            float width = bounds.Width / pointCount;
            // Amplitude grows with the square root of the size: 12 pt gives about 0.87 for single
            // waves and about 0.38 for each wave of WavyDouble, so the two lines of a double wave
            // do not overlap as much.
            float height = characterFormat.UnderlineStyle != UnderlineStyle.WavyDouble ? (float)Math.Sqrt(tempFont.Size) / 4 : (float)Math.Sqrt(tempFont.Size) / 9;

            // Each period is two cubic Beziers whose two control points coincide: the first half
            // bends toward +height and the second toward −height, each ending back on the centre
            // line.
            for (int index = 0; index < pointCount; index++)
            {
                PointF p1 = new PointF(startX, startY);
                PointF p2 = new PointF(startX + width * 0.25f, startY + height);
                PointF p3 = p2;
                PointF p4 = new PointF(startX + width * 0.5f, startY);
                path.AddBezier(p1, p2, p3, p4);

                p1 = p4;
                p2 = new PointF(startX + width * 0.75f, startY - height);
                p3 = p2;
                p4 = new PointF(startX + width, startY);
                path.AddBezier(p1, p2, p3, p4);
                startX += width;
            }
            return path;
        }
        /// <summary>
        /// Draws the strike through.
        /// </summary>
        /// <param name="characterFormat">The character format.</param>
        /// <param name="textBounds">The text bounds.</param>
        private void DrawStrikeThrough(WCharacterFormat characterFormat, RectangleF textBounds)
        {
            float x = textBounds.X;
            float y = textBounds.Y;
            Font font = characterFormat.Font;
            Font tempFont;

            //Check the Character format has superscript or subscript format
            tempFont = characterFormat.SubSuperScript != SubSuperScript.None ? characterFormat.Document.FontSettings.GetFont(font.Name, font.Size / DEF_SCRIPT_FACTOR, font.Style, FontScriptType.English) : font;
            if (FallbackFonts != null && FallbackFonts.Count > 0 && WordDocument.RenderBaseHelper != null)
            {
                tempFont = WordDocument.RenderBaseHelper.GetFallbackFont(tempFont, (characterFormat.OwnerBase as WTextRange).Text, (characterFormat.OwnerBase as WTextRange).ScriptType, characterFormat, FallbackFonts, FontStreams);
            }
            float lineWidth = tempFont.Size / 15.0f;
            // Single strikeout wins when both flags are set; the line sits at ascent minus descent
            // below the top of the bounds.
            if (characterFormat.Strikeout)
            {
                y += GetAscent(tempFont, FontScriptType.English) - GetDescent(tempFont, FontScriptType.English);
                //Create Pen to draw line
                PdfPen pen1 = CreatePen(characterFormat, lineWidth);
                PDFGraphics.DrawLine(pen1, new PointF(x, y), new PointF(x + textBounds.Width, y));
            }
            else if (characterFormat.DoubleStrike)
            {
                x = textBounds.X;
                y = textBounds.Y;
                // The double strike is raised one further line width and drawn by DrawDoubleLine
                // with the Double border style instead of DrawCompoundLine.
                y += GetAscent(tempFont, FontScriptType.English) - (GetDescent(tempFont, FontScriptType.English) + lineWidth);
                PointF starPoint = new PointF(x, y);
                PointF endPoint = new PointF(x + textBounds.Width, y);
                DrawDoubleLine(characterFormat, BorderStyle.Double, lineWidth, starPoint, endPoint);
            }
        }
        /// <summary>
        /// Creates the pen.
        /// </summary>
        /// <param name="charFormat">The character format.</param>
        /// <param name="lineWidth">Width of the line.</param>
        /// <returns>pdfPen</returns>
        private PdfPen CreatePen(WCharacterFormat charFormat, float lineWidth)
        {
            // The text colour is the starting pen colour.
            Color charFormatColor = GetTextColor(charFormat);
            Color charColor = Color.Black;
            if (charFormatColor != Color.Black)
                charColor = charFormatColor;
            PdfPen pen;
            //Checks both text underline color and text color contains full transparency
            Color underLineColor = charFormat.UnderlineColor;
            // An underline colour replaces it only when it is not empty, not ARGB zero and not
            // Color.Black, so a black underline colour falls back to the text colour.
            if (!underLineColor.IsEmpty && charFormat.UnderlineColor.ToArgb() != 0 && charFormat.UnderlineColor != Color.Black)
                charColor = charFormat.UnderlineColor; 
            // GetPen chooses the dash pattern from the underline style at the given width.
            pen = GetPen(charFormat.UnderlineStyle, lineWidth, charColor);
            return pen;
        }
        /// <summary>
        /// Returns true only when a clip region is on the stack and the widget is a text box,
        /// shape, text box or autoshape child shape, or a frame table.
        /// </summary>
        private bool IsNeedToRemoveClipBounds(IWidget widget)
        {
            if (this.ClipBoundsContainer == null || this.ClipBoundsContainer.Count == 0)
                return false;
            if (widget is ChildShape)
            {
                EntityType type = (widget as ChildShape).ElementType;
                // Other child shape types fall through to the checks below and return false.
                if (type == EntityType.TextBox || type == EntityType.AutoShape)
                    return true;
            }
            return widget is WTextBox || widget is Shape || (widget is WTable && (widget as WTable).IsFrame);
        }
        /// <summary>
        /// Widens clip bounds by the table's outer cell padding: the left padding of the first
        /// row's first cell and the largest right padding among each row's last cell.
        /// </summary>
        private RectangleF TextboxClipBounds(WTable table, RectangleF clipBounds)
        {
            float leftPadding = 0;
            float rightPadding = 0;
            // The table must have at least one row with at least one cell, or this indexing
            // throws.
            leftPadding = table.Rows[0].Cells[0].GetLeftPadding();
            for (int i = 0; i < table.Rows.Count; i++)
            {
                if (table.Rows[i].Cells.Count > 0 && (table.Rows[i].Cells.Count - 1) < table.Rows[i].Cells.Count)
                {
                    float right = table.Rows[i].Cells[table.Rows[i].Cells.Count - 1].GetRightPadding();
                    if (right > rightPadding)
                        rightPadding = right;
                }
            }
            // Only X and width change; Y and height are copied as given.
            RectangleF bounds = new RectangleF(clipBounds.X, clipBounds.Y, clipBounds.Width, clipBounds.Height);
            bounds.X -= leftPadding;
            bounds.Width += leftPadding + rightPadding;
            return bounds;
        }
        /// <summary>
        /// Intersects the given bounds with the top of the clip stack without pushing anything;
        /// with an empty stack the bounds come back unchanged, and a missing stack is created
        /// empty.
        /// </summary>
        private RectangleF UpdateClipBounds(RectangleF clipBounds, bool reverseClipping)
        {
            if (this.ClipBoundsContainer == null)
                this.ClipBoundsContainer = new Stack<RectangleF>();
            if (this.ClipBoundsContainer.Count > 0)
            {
                RectangleF stackClipBounds = this.ClipBoundsContainer.Peek();
                if (reverseClipping)
                {
                    // For reverse clipping the stacked region's width and height are swapped
                    // before combining, matching content drawn in a rotated orientation.
                    stackClipBounds = new RectangleF(stackClipBounds.X, stackClipBounds.Y, stackClipBounds.Height, stackClipBounds.Width);
                    clipBounds = UpdateClipBounds(clipBounds, stackClipBounds);
                }
                else
                    clipBounds = UpdateClipBoundsBasedOnOwner(clipBounds, stackClipBounds);
            }
            return clipBounds;
        }
        /// <summary>
        /// An empty rectangle means no clip is set, so a RectangleF.Empty result from
        /// GetClippingBounds leaves the current clip alone.
        /// </summary>
        private void SetClip(RectangleF clippingBounds)
        {
            if (clippingBounds != RectangleF.Empty)
            {
                // Replace mode discards any earlier clip instead of intersecting with it, so
                // callers must pass the already combined region.
                PDFGraphics.SetClip(GetClipBounds(clippingBounds, clippingBounds.Width, 0), System.Drawing.Drawing2D.CombineMode.Replace);
            }
        }

        private void ResetClip()
        {
            PDFGraphics.ResetClip();
        }
        internal void ResetTransform()
        {
            PDFGraphics.ResetTransform();
        }
        /// <summary>
        /// Assigning Transform replaces the whole current matrix with the rotation and flip matrix
        /// for the bounds.
        /// </summary>
        private void SetRotateTransform(RectangleF rotateBounds, float rotation, bool flipV, bool flipH)
        {
            PDFGraphics.Transform = GetTransformMatrix(rotateBounds, rotation, flipH, flipV);
        }

        /// <summary>
        /// Sets the scale transform. 
        /// </summary>
        /// <param name="sx">The scale factor in x direction.</param>
        /// <param name="sy">The scale factor in y direction.</param>
        public void SetScaleTransform(float sx, float sy)
        {
            // A fresh matrix holds only the scale, so any earlier rotation or translation on
            // PDFGraphics is dropped.
            System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
            matrix.Scale(sx, sy);
            PDFGraphics.Transform = matrix;
        }
        /// <summary>
        /// Computes a clip rectangle for a frame: only for the first cell of a row whose first
        /// child is a frame paragraph with a positive frame width or height; every other case
        /// returns RectangleF.Empty.
        /// </summary>
        private RectangleF GetClippingBounds(LayoutedWidget cellltWidget)
        {
            if (cellltWidget.Widget is WTableCell && (cellltWidget.Widget as WTableCell).Index == 0)
            {
                WParagraph paragraph = (cellltWidget.Widget as WTableCell).ChildEntities.Count > 0 ? (cellltWidget.Widget as WTableCell).ChildEntities[0] as WParagraph : null;
                if (paragraph != null && paragraph.ParagraphFormat.IsFrame)
                {
                    if (paragraph.ParagraphFormat.FrameWidth > 0 || paragraph.ParagraphFormat.FrameHeight > 0)
                    {
                        // Frame height is converted to twips (twenty per point) and read as a
                        // 16-bit value whose top bit marks automatic height.
                        ushort attrLineHeight = (ushort)(paragraph.ParagraphFormat.FrameHeight * 20);
                        //Such lineheight value indicates that the frame has automatic height.
                        bool bIsHeightAuto = ((attrLineHeight & 0x8000) != 0);
                        float width = paragraph.ParagraphFormat.FrameWidth;
                        // With a fixed height, the low 15 bits are divided by 20 in integer
                        // arithmetic, so 72.5 pt (1450 twips) gives 72 pt; automatic height gives
                        // 0.
                        float height = bIsHeightAuto ? 0 : ((((attrLineHeight & 0x7fff) / 20)));
                        // Searches the children of the cell widget's great-grandparent, starting
                        // at the grandparent's index, for the first widget in the same frame.
                        LayoutedWidget pwFirstWidgetInFrame = GetFirstItemInFrame(cellltWidget.Owner.Owner.Owner.ChildWidgets, cellltWidget.Owner.Owner.Owner.ChildWidgets.IndexOf(cellltWidget.Owner.Owner), paragraph.ParagraphFormat);
                        // A known width or height takes its X or Y from that first frame widget; a
                        // missing one takes position and size from the cell's grandparent widget.
                        float x = width <= 0 ? cellltWidget.Owner.Owner.Bounds.X : pwFirstWidgetInFrame.Bounds.X;
                        float y = height <= 0 ? cellltWidget.Owner.Owner.Bounds.Y : pwFirstWidgetInFrame.Bounds.Y;
                        if (width <= 0)
                            width = cellltWidget.Owner.Owner.Bounds.Width;
                        if (height <= 0)
                            height = cellltWidget.Owner.Owner.Bounds.Height;
                        return new RectangleF(x, y, width, height);
                    }
                }
            }
            // RectangleF.Empty tells SetClip to leave the clip unchanged.
            return RectangleF.Empty;
        }

        /// <summary>
        /// Draws one laid-out paragraph fragment and its surrounding decoration: revision bars,
        /// paragraph borders and shading only for the fragment that holds the paragraph's start,
        /// and comment highlighting for other fragments.
        /// </summary>
        private void Draw(WParagraph paragraph, LayoutedWidget ltWidget)
        {
            // The fragment's content is drawn before currParagraph is updated.
            DrawImpl(ltWidget);
            currParagraph = paragraph;
            // The paragraph counts as first when the fragment's first child is the paragraph
            // itself and not a split continuation.
            bool isFirstParagraph = ltWidget.ChildWidgets.Count > 0 && ltWidget.ChildWidgets[0].Widget == paragraph;
            WParagraph wParagraph;
            PointF startPointF;
            PointF endPointF;
            float leftIndent;
            WSection wSection;
            LayoutedWidget topBody;

            // Revision bars apply to whole paragraphs or split parts of one.
            if (ltWidget.Widget is WParagraph || ltWidget.Widget is SplitWidgetContainer && (ltWidget.Widget as SplitWidgetContainer).RealWidgetContainer is WParagraph)
            {
                wParagraph = ltWidget.Widget is WParagraph ? ltWidget.Widget as WParagraph : (ltWidget.Widget as SplitWidgetContainer).RealWidgetContainer as WParagraph;
                // A bar is drawn for tracked, inserted or deleted content, or on the first
                // fragment when paragraph or break formatting changed.
                if (ltWidget.IsTrackChanges || wParagraph.IsInsertRevision || wParagraph.IsDeleteRevision || (isFirstParagraph && (wParagraph != null && (wParagraph.IsChangedPFormat || wParagraph.BreakCharacterFormat.IsChangedFormat))))
                {
                    // The bar's X is half the section's left margin, so a 72 pt margin puts it at
                    // 36 pt; it stays 0 outside a section.
                    if (paragraph.Document.RevisionOptions.ShowRevisionBars)
                    {
                        startPointF = new PointF(0, 0);
                        endPointF = new PointF(0, 0);
                        leftIndent = 0;
                        if ((wParagraph.GetOwnerSection(wParagraph) is WSection))
                        {
                            wSection = wParagraph.GetOwnerSection(wParagraph) as WSection;
                            leftIndent = wSection.PageSetup.Margins.Left;
                        }
                        // Text inside an inline, inserted shape or text box gets one bar spanning
                        // the nearest enclosing shape or text box widget.
                        if ((wParagraph.OwnerTextBody.Owner is Shape || wParagraph.OwnerTextBody.Owner is WTextBox) && (wParagraph.OwnerTextBody.Owner as ParagraphItem).IsInsertRevision && !(wParagraph.OwnerTextBody.Owner as ParagraphItem).IsFloatingItem(false))
                        {
                            // topBody stops at that widget or becomes null, in which case both
                            // points stay at the origin.
                            topBody = ltWidget;
                            while (topBody != null)
                            {
                                if (!(topBody.Widget is WTextBox) && !(topBody.Widget is Shape))
                                    topBody = topBody.Owner;
                                else
                                    break;
                            }
                            if (topBody != null)
                            {
                                startPointF = new PointF((leftIndent) / 2, topBody.Bounds.Y);
                                endPointF = new PointF((leftIndent) / 2, topBody.Bounds.Y + (topBody.Bounds.Height));
                            }
                        }
                        else
                        {
                            // Only the first and last fragments in the parent extend the bar over
                            // spacing and borders; a single fragment gets both ends.
                            LayoutedWidget parentLayoutWidget = ltWidget.Owner;
                            bool isFirstValue = false;
                            bool isEndValue = false;
                            if (parentLayoutWidget.ChildWidgets.Count == 1)
                            {
                                isFirstValue = true;
                                isEndValue = true;
                            }
                            else if (parentLayoutWidget.ChildWidgets[0] == ltWidget)
                                isFirstValue = true;
                            else if (parentLayoutWidget.ChildWidgets[parentLayoutWidget.ChildWidgets.Count - 1] == ltWidget)
                                isEndValue = true;
                            float prevBefore;
                            if (wParagraph.PreviousSibling != null)
                                prevBefore = wParagraph.PreviousSibling is WParagraph ? (wParagraph.PreviousSibling as WParagraph).ParagraphFormat.AfterSpacing : 0f;
                            else
                                prevBefore = 0f;
                            // The top extension counts only the part of this paragraph's before
                            // spacing beyond the previous paragraph's after spacing: before 12
                            // with previous after 6 adds 6.
                            float preBefore = wParagraph.ParagraphFormat.BeforeSpacing > prevBefore ? wParagraph.ParagraphFormat.BeforeSpacing - prevBefore : 0f;
                            // The top extension also adds the top border's width and spacing.
                            float topBorderHeight = isFirstValue ? preBefore + wParagraph.ParagraphFormat.Borders.Top.GetLineWidthValue() + wParagraph.ParagraphFormat.Borders.Top.Space : 0;
                            // The bottom extension adds after spacing, omitted inside table cells,
                            // plus the bottom border's width and spacing.
                            float endBorderHeight = isEndValue ? (wParagraph.IsInCell ? 0 : wParagraph.ParagraphFormat.AfterSpacing) + wParagraph.ParagraphFormat.Borders.Bottom.GetLineWidthValue() + wParagraph.ParagraphFormat.Borders.Bottom.Space : 0;
                            startPointF = new PointF((leftIndent) / 2, ltWidget.Bounds.Y - topBorderHeight);
                            // For a first fragment with changed paragraph formatting, the bar ends
                            // after the first child widget instead of the whole fragment.
                            float endHeight = wParagraph.IsChangedPFormat && isFirstParagraph ? ltWidget.ChildWidgets[0].Bounds.Height : ltWidget.Bounds.Height;
                            endPointF = new PointF((leftIndent) / 2, ltWidget.Bounds.Y + endHeight + endBorderHeight);
                        }
                        // Bar colour and width come from the document's revision options.
                        DrawRevisionMark(startPointF, endPointF, GetRevisionColor(wParagraph.Document.RevisionOptions.RevisionBarsColor), wParagraph.Document.RevisionOptions.RevisionMarkWidth);
                    }
                }
            }
            // For a split part, the entity just before the split part's remaining items is
            // checked; with 5 entities and 3 remaining it is index 1.
            if (ltWidget.Widget is SplitWidgetContainer && (ltWidget.Widget as SplitWidgetContainer).RealWidgetContainer is WParagraph)
            {
                WParagraph actualParagraph = (ltWidget.Widget as SplitWidgetContainer).RealWidgetContainer as WParagraph;
                int count = actualParagraph.ChildEntities.Count;
                // This index is count − 1 − remaining items, guarded below to stay within range.
                int index = count - 1 - (ltWidget.Widget as SplitWidgetContainer).Count;
                if (!paragraph.IsInCell && count > (ltWidget.Widget as SplitWidgetContainer).Count && index >= 0 && index < count && actualParagraph.ChildEntities[index] is Break )
                {
                    Entity breakEntity = actualParagraph.ChildEntities[index];
                    Break breakItem = breakEntity as Break;
                    if (breakItem != null && (breakItem.BreakType == BreakType.PageBreak || breakItem.BreakType == BreakType.ColumnBreak))
                    {
                        // After a page or column break the continuation is drawn as if first, but
                        // only once per paragraph, because SplitWidgetContainerDrawn is set on the
                        // first such draw.
                        if(! paragraph.SplitWidgetContainerDrawn)
                        {
                            isFirstParagraph = true;
                            paragraph.SplitWidgetContainerDrawn = true;
                        }
                    }
                }
            }

            // Full paragraph decoration is drawn once; later fragments only repaint line
            // backgrounds where lines meet floating items and the paragraph has shading or a back
            // colour.
            if (isFirstParagraph)
                DrawParagraph(paragraph, ltWidget);
            else if (IsLinesInteresectWithFloatingItems(ltWidget, false))
            {
                WParagraphFormat paraFormat = paragraph.ParagraphFormat;
                bool isEmpty = paraFormat.BackColor.IsEmpty;
                if (paraFormat.TextureStyle != TextureStyle.TextureNone || !isEmpty)
                    DrawLineBackGroundColors(paragraph, ltWidget);
            }
            // Recomputed so a split part of this paragraph also counts as first for the comment
            // check below.
            isFirstParagraph = ltWidget.ChildWidgets.Count > 0 && (ltWidget.ChildWidgets[0].Widget is SplitWidgetContainer ?
                (ltWidget.ChildWidgets[0].Widget as SplitWidgetContainer).RealWidgetContainer == paragraph : ltWidget.ChildWidgets[0].Widget == paragraph);
            // Comment highlighting is drawn only in balloon mode and only for fragments that do
            // not start the paragraph.
            if (!isFirstParagraph && paragraph.Document.RevisionOptions.CommentDisplayMode == CommentDisplayMode.ShowInBalloons && ltWidget.ChildWidgets.Count > 0)
            {
                Entity ownerEntity = GetBaseEntity(paragraph);
                // Paragraphs whose base entity is a shape, text box, group shape or header/footer
                // get no highlighter.
                if (!(ownerEntity is Shape) && !(ownerEntity is WTextBox) && !(ownerEntity is GroupShape) && !(ownerEntity is HeaderFooter))
                {
                    // The list of previous-line comment start marks is created on first use and
                    // kept across calls for DrawCommentHighlighter.
                    if (m_previousLineCommentStartMarks == null)
                        m_previousLineCommentStartMarks = new List<KeyValuePair<string, bool>>();
                    DrawCommentHighlighter(ltWidget, paragraph.Document);
                }
            }
        }
    }
}
