/*
 * Routes each laid-out widget kind to its drawing routine and holds shared helpers for borders,
 * shading, arrowheads, matrices, font measuring and fallback font choice. The Draw overload is
 * picked by widget type, and several overloads forward to routines elsewhere in the class. Text
 * boxes, shapes and framed tables push clip bounds onto ClipBoundsContainer before drawing.
 * Comment shading keeps open comment ids in m_previousLineCommentStartMarks across calls, so lines
 * must be drawn in order. Fallback font choice reads the FallbackFonts list that the converter
 * sets on the context before drawing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.Layouting;
using Syncfusion.Office;
using Syncfusion.Pdf.Graphics;
using Matrix = System.Drawing.Drawing2D.Matrix;

namespace Syncfusion.DocToPdfConverter.Rendering
{
    /// <summary>The members the PDF pieces call on their own class that no piece holds.</summary>
    internal partial class PDFDrawingContext
    {
        #region Draw per widget kind
        internal void Draw(WPicture picture, LayoutedWidget ltWidget) => DrawPicture(picture, ltWidget);

        internal void Draw(WOleObject oleObject, LayoutedWidget ltWidget)
        {
            // Only the OLE object's picture is drawn; an object with no picture draws nothing.
            if (oleObject != null && oleObject.OlePicture != null)
                DrawPicture(oleObject.OlePicture, ltWidget);
        }

        internal void Draw(WSymbol symbol, LayoutedWidget ltWidget) => DrawSymbol(symbol, ltWidget);
        internal void Draw(WCheckBox checkBox, LayoutedWidget ltWidget) => DrawCheckBox(checkBox, ltWidget);
        internal void Draw(WAbsoluteTab absoluteTab, LayoutedWidget ltWidget) => DrawAbsoluteTab(absoluteTab, ltWidget);
        internal void Draw(WCommentMark commentMark, LayoutedWidget ltWidget) => AddCommentMark(commentMark, ltWidget);
        internal void Draw(ChildShape shape, LayoutedWidget ltWidget) => DrawChildShape(shape, ltWidget);
        /// <summary>
        /// These widget kinds draw nothing of their own here.
        /// </summary>
        internal void Draw(BlockContentControl sdt, LayoutedWidget ltWidget) { }
        internal void Draw(InlineContentControl sdt, LayoutedWidget ltWidget) { }
        internal void Draw(LeafEmtyWidget widget, LayoutedWidget ltWidget) { }
        /// <summary>
        /// A split table is drawn as its whole table widget.
        /// </summary>
        internal void Draw(SplitTableWidget widget, LayoutedWidget ltWidget) => Draw(widget.TableWidget, ltWidget);
        /// <summary>
        /// When the layout has set TextTag, that text is drawn instead of the range's own text.
        /// </summary>
        internal void Draw(WTextRange textRange, LayoutedWidget ltWidget) => Draw(textRange, ltWidget, ltWidget.TextTag ?? textRange.Text);

        /// <summary>
        /// Only the part of the string placed on this line is drawn, with the real text range's
        /// formatting.
        /// </summary>
        internal void Draw(SplitStringWidget splitStringWidget, LayoutedWidget ltWidget)
            => Draw(splitStringWidget.RealStringWidget, ltWidget, splitStringWidget.SplittedText);

        /// <summary>
        /// The drop-down's selected value is drawn with no paragraph format, fitted to the widget's
        /// width.
        /// </summary>
        internal void Draw(WDropDownFormField dropDown, LayoutedWidget ltWidget)
            => DrawString(dropDown.ScriptType, dropDown.DropDownValue, dropDown.CharacterFormat, null, ltWidget.Bounds, ltWidget.Bounds.Width, ltWidget);

        internal void Draw(WChart chart, LayoutedWidget ltWidget)
        {
            // Charts are drawn only when the document has a chart-to-image converter; otherwise
            // nothing appears.
            if (chart.Document.ChartToImageConverter != null)
            {
                chart.InitializeOfficeChartToImageConverter();
                DrawChart(chart, ltWidget);
            }
        }

        /// <summary>Draws the chart as an image made by the chart's own renderer.</summary>
        internal void DrawChart(WChart chart, LayoutedWidget ltWidget)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // The layout size is copied onto the chart before saving, so the image matches the
                // space laid out for it.
                chart.OfficeChart.Width = chart.Width;
                chart.OfficeChart.Height = chart.Height;
                chart.OfficeChart.SaveAsImage(stream);
                // An empty image stream draws nothing.
                if (stream.Length > 0)
                    PDFGraphics.DrawImage(GetPdfImage(stream), ltWidget.Bounds);
            }
        }

        internal void Draw(WTextBox textBox, LayoutedWidget ltWidget)
        {
            RectangleF bounds = ltWidget.Bounds;
            // The internal margins shrink the text area; e.g. Y 100 and height 200 with top and
            // bottom margins of 5 and 10 give Y 105 and height 185.
            bounds.Y += textBox.TextBoxFormat.InternalMargin.Top;
            bounds.Height -= textBox.TextBoxFormat.InternalMargin.Top + textBox.TextBoxFormat.InternalMargin.Bottom;
            // For vertical text, width and height are swapped so the clip fits the turned text.
            if (textBox.TextBoxFormat.TextDirection != TextDirection.Horizontal && textBox.TextBoxFormat.TextDirection != TextDirection.HorizontalFarEast)
                bounds = new RectangleF(bounds.X, bounds.Y, bounds.Height, bounds.Width);
            // The clip is pushed even when the text box is hidden.
            ClipBoundsContainer.Push(UpdateClipBounds(bounds, false));
            if (textBox.Visible)
                DrawTextBox(textBox, ltWidget);
        }

        internal void Draw(Shape shape, LayoutedWidget ltWidget)
        {
            // The text-body area comes from the shape's geometry and its text-frame margins.
            RectangleF bounds = shape.GetBoundsToLayoutShapeTextBody(shape.AutoShapeType, shape.ShapeGuide, ltWidget.Bounds);
            shape.UpdateShapeBoundsToLayoutTextBody(ref bounds, shape.TextFrame.InternalMargin, ltWidget);
            // If the margins collapse the body to zero height or less while the widget has height,
            // the whole widget bounds are used instead.
            if (bounds.Height <= 0 && ltWidget.Bounds.Height > 0)
                bounds = ltWidget.Bounds;
            // Vertical text swaps the widget's own bounds, not the computed body, so in this case
            // the margins are ignored.
            if ((shape as IWidget).LayoutInfo != null && (shape as IWidget).LayoutInfo.IsVerticalText)
                bounds = new RectangleF(ltWidget.Bounds.X, ltWidget.Bounds.Y, ltWidget.Bounds.Height, ltWidget.Bounds.Width);
            ClipBoundsContainer.Push(UpdateClipBounds(bounds, false));
            if (shape.Visible)
                DrawShape(shape, ltWidget);
        }

        internal void Draw(WField field, LayoutedWidget ltWidget)
        {
            // Page and number fields draw their text. Hyperlink and bookmark-ref fields only set
            // state on the context. Every other field kind draws nothing here.
            switch (field.FieldType)
            {
                case FieldType.FieldPage:
                case FieldType.FieldSectionPages:
                case FieldType.FieldNumPages:
                case FieldType.FieldAutoNum:
                case FieldType.FieldAutoNumLegal:
                    currTextRange = field.GetCurrentTextRange();
                    // NUMPAGES with no TextTag falls back to the stored field result; every other
                    // case draws TextTag.
                    string text = field.FieldType == FieldType.FieldNumPages && ltWidget.TextTag == null ? field.FieldResult : ltWidget.TextTag;
                    DrawString(currTextRange.ScriptType, text, currTextRange.CharacterFormat, field.GetOwnerParagraphValue().ParagraphFormat, ltWidget.Bounds, ltWidget.Bounds.Width, ltWidget);
                    break;
                case FieldType.FieldHyperlink:
                    currHyperlink = new Hyperlink(field);
                    break;
                case FieldType.FieldRef:
                case FieldType.FieldPageRef:
                    string bookmarkName = null;
                    // Only ref fields that point to a bookmark set the current ref field and
                    // bookmark name; others leave them as they were.
                    if (field.IsBookmarkCrossRefField(ref bookmarkName))
                    {
                        CurrentRefField = field;
                        CurrentBookmarkName = bookmarkName;
                    }
                    break;
                case FieldType.FieldExpression:
                    // The equation is found by matching its field entity, moved to the widget's
                    // position and drawn; the inner break stops at the first match.
                    foreach (EquationField eqField in EquationFields)
                        if (eqField.EQFieldEntity == field)
                        {
                            AlignEqFieldSwitches(eqField.LayouttedEQField, ltWidget.Bounds.X, ltWidget.Bounds.Y);
                            currTextRange = field.GetCurrentTextRange();
                            DrawEquationField(currTextRange.ScriptType, eqField.LayouttedEQField, currTextRange.CharacterFormat);
                            break;
                        }
                    break;
            }
        }

        internal void Draw(WTable table, LayoutedWidget ltWidget)
        {
            // This applies only to a framed table with non-empty bounds and a first row that holds
            // a cell; the clip is pushed only when the first paragraph's frame has an explicit
            // width or height.
            if (table.IsFrame && !ltWidget.Bounds.IsEmpty && ltWidget.ChildWidgets.Count > 0 && ltWidget.ChildWidgets[0].ChildWidgets.Count > 0)
            {
                WParagraphFormat format = table.Rows[0].Cells[0].Paragraphs[0].ParagraphFormat;
                if (format.FrameHeight != 0 || format.FrameWidth != 0)
                {
                    RectangleF clip = UpdateClipBounds(GetClippingBounds(ltWidget.ChildWidgets[0].ChildWidgets[0]), false);
                    ClipBoundsContainer.Push(GetClipBounds(clip, clip.Width, 0));
                }
            }
            DrawTable(table, ltWidget);
        }

        internal void Draw(WTableRow row, LayoutedWidget ltWidget)
        {
            // Inserted or deleted rows get a bar only when the document shows revision bars.
            if ((row.IsInsertRevision || row.IsDeleteRevision) && row.Document.RevisionOptions.ShowRevisionBars)
                DrawRevisionBar(row, ltWidget);
            DrawTableRow(row, ltWidget);
        }

        internal void Draw(WTableCell cell, LayoutedWidget ltWidget)
        {
            if (cell.CellFormat.IsFormattingChange && cell.Document.RevisionOptions.ShowRevisionBars)
                DrawRevisionBar(cell, ltWidget);
            DrawTableCell(cell, ltWidget);
        }

        private void DrawRevisionBar(Entity entity, LayoutedWidget ltWidget)
        {
            WSection section = entity.GetOwnerSection(entity) as WSection;
            if (section == null) return;
            // The bar sits at half the section's left margin; e.g. a 72-pt margin puts it at x =
            // 36, running from the widget's top to its bottom.
            float x = section.PageSetup.Margins.Left / 2;
            RevisionOptions options = entity.Document.RevisionOptions;
            DrawRevisionMark(new PointF(x, ltWidget.Bounds.Y), new PointF(x, ltWidget.Bounds.Bottom), GetRevisionColor(options.RevisionBarsColor), options.RevisionMarkWidth);
        }

        /// <summary>Fills the table's own shading behind its rows.</summary>
        internal void DrawTable(WTable table, LayoutedWidget ltWidget)
        {
            if (!table.TableFormat.BackColor.IsEmpty)
                PDFGraphics.DrawRectangle(new PdfSolidBrush(table.TableFormat.BackColor), ltWidget.Bounds);
        }

        /// <summary>Fills the row's shading (the row height over the cells it holds).</summary>
        internal void DrawTableRow(WTableRow row, LayoutedWidget ltWidget)
        {
            if (!row.RowFormat.BackColor.IsEmpty)
                PDFGraphics.DrawRectangle(new PdfSolidBrush(row.RowFormat.BackColor), ltWidget.Bounds);
        }

        /// <summary>Fills the cell's shading over the cell box (the cell widget that a row holds); a merged cell's
        /// start cell fills the rows it is stretched over, unless the merge goes on from the previous page.</summary>
        internal void DrawTableCell(WTableCell cell, LayoutedWidget ltWidget)
        {
            // Shading is skipped when the cell widget isn't held by a row widget. It is also
            // skipped for a vertical-merge continuation that is not in its container's first row.
            // A continuation in the first row still fills, since its start cell lies on an earlier
            // page.
            if (ltWidget.Owner == null || !(ltWidget.Owner.Widget is WTableRow)
                || cell.CellFormat.VerticalMerge == CellMerge.Continue && ltWidget.Owner.Owner != null && ltWidget.Owner.Owner.ChildWidgets.IndexOf(ltWidget.Owner) > 0)
                return;
            // A texture takes precedence over the plain back color.
            if (cell.CellFormat.TextureStyle != TextureStyle.TextureNone)
                DrawTextureStyle(cell.CellFormat.TextureStyle, cell.CellFormat.ForeColor, cell.CellFormat.BackColor, ltWidget.Bounds);
            else if (!cell.CellFormat.BackColor.IsEmpty)
                PDFGraphics.DrawRectangle(new PdfSolidBrush(cell.CellFormat.BackColor), ltWidget.Bounds);
        }
        #endregion

        #region Lines, borders, fills
        internal void DrawBorder(Border border, PointF start, PointF end)
        {
            // None and Cleared borders draw nothing.
            if (border.BorderType != BorderStyle.None && border.BorderType != BorderStyle.Cleared)
                PDFGraphics.DrawLine(GetPen(border, false), start, end);
        }

        internal void DrawBorder(CellLayoutInfo.CellBorder border, PointF start, PointF end)
        {
            // A null border also draws nothing; the pen is built from the cell border's own type,
            // width and color.
            if (border != null && border.BorderType != BorderStyle.None && border.BorderType != BorderStyle.Cleared)
                PDFGraphics.DrawLine(GetPen(border.BorderType, border.BorderLineWidth, border.BorderColor), start, end);
        }

        private void DrawParagraphBorder(Border border, PointF start, PointF end)
        {
            // The paragraph variant passes true to GetPen, unlike the plain border overload.
            if (border.BorderType != BorderStyle.None && border.BorderType != BorderStyle.Cleared)
                PDFGraphics.DrawLine(GetPen(border, true), start, end);
        }

        internal void DrawRevisionMark(PointF start, PointF end, Color color, float width)
            => PDFGraphics.DrawLine(new PdfPen(new PdfColor(color), width), start, end);

        internal void DrawTextureStyle(TextureStyle texture, Color foreColor, Color backColor, RectangleF bounds)
        {
            Color color = GetTextureColor(texture, foreColor, backColor);
            // An empty texture color draws nothing.
            if (!color.IsEmpty)
                PDFGraphics.DrawRectangle(new PdfSolidBrush(color), bounds);
        }

        private bool IsLinesInteresectWithFloatingItems(LayoutedWidget ltWidget, bool isLineContainer)
        {
            // A line container scans its own children; otherwise the widget's siblings under its
            // owner are scanned. The result is true when any of them has intersecting bounds.
            LayoutedWidget container = isLineContainer ? ltWidget : ltWidget.Owner;
            foreach (LayoutedWidget line in container.ChildWidgets)
                if (line.IntersectingBounds.Count > 0) return true;
            return false;
        }

        /// <summary>Fills a line's paragraph shading, leaving out the floating items that cross it.</summary>
        private void DrawLineBackGroundColors(WParagraph paragraph, LayoutedWidget ltWidget)
        {
            bool rectChanged = false;
            // rectChanged reports that the bounds call changed the transform; the transform is
            // reset at the end.
            RectangleF bounds = GetBoundsToDrawParagraphBackGroundColor(paragraph, ltWidget, paragraph.BreakCharacterFormat.Hidden, true, ref rectChanged);
            if (bounds.Width <= 0 || bounds.Height <= 0)
                return;
            WParagraphFormat format = paragraph.ParagraphFormat;
            // Only the parts of the line not covered by floating items' bounds are filled.
            foreach (RectangleF region in GetUncoveredRegions(bounds, ltWidget.IntersectingBounds))
            {
                if (format.TextureStyle != TextureStyle.TextureNone)
                    DrawTextureStyle(format.TextureStyle, format.ForeColor, format.BackColor, region);
                else if (!format.BackColor.IsEmpty)
                    PDFGraphics.DrawRectangle(new PdfSolidBrush(format.BackColor), region);
            }
            // The intersecting bounds are cleared after use, so they aren't subtracted again on a
            // later fill.
            ltWidget.IntersectingBounds.Clear();
            if (rectChanged)
                ResetTransform();
        }

        /// <summary>The extent of a line's inline (non-floating) items.</summary>
        internal RectangleF GetInnerItemsRenderingBounds(LayoutedWidget ltWidget)
        {
            // left starts at MaxValue so that any inline item lowers it. Items spanning X 10–40
            // and 50–90 give X 10 and width 80. With no inline item, the result is a zero-width
            // box at the line's X.
            float left = float.MaxValue, right = 0;
            foreach (LayoutedWidget child in ltWidget.ChildWidgets)
            {
                ParagraphItem item = child.Widget as ParagraphItem;
                if (item != null && !item.IsFloatingItem(false))
                {
                    left = Math.Min(left, child.Bounds.X);
                    right = Math.Max(right, child.Bounds.Right);
                }
            }
            return left == float.MaxValue ? new RectangleF(ltWidget.Bounds.X, ltWidget.Bounds.Y, 0, ltWidget.Bounds.Height)
                : new RectangleF(left, ltWidget.Bounds.Y, right - left, ltWidget.Bounds.Height);
        }

        /// <summary>The earliest widget before index that sits in the same frame as the given format.</summary>
        private LayoutedWidget GetFirstItemInFrame(LayoutedWidgetList widgets, int index, WParagraphFormat format)
        {
            // The walk goes backwards while the previous widget is a paragraph, or a table judged
            // by its first cell's paragraph, in the same frame. Any other widget kind stops it,
            // and index 0 returns the first widget.
            for (; index > 0; index--)
            {
                IWidget widget = widgets[index - 1].Widget;
                WParagraphFormat previous = widget is WTable ? (widget as WTable).Rows[0].Cells[0].Paragraphs[0].ParagraphFormat
                    : widget is WParagraph ? (widget as WParagraph).ParagraphFormat : null;
                if (previous == null || !previous.IsInSameFrame(format))
                    break;
            }
            return widgets[index];
        }

        /// <summary>Shades commented text of a line (comments shown in balloons).</summary>
        private void DrawCommentHighlighter(LayoutedWidget ltWidget, WordDocument document)
        {
            PdfBrush brush = new PdfSolidBrush(GetRevisionFillColor(document.RevisionOptions.CommentColor, false));
            foreach (LayoutedWidget child in ltWidget.ChildWidgets)
            {
                WCommentMark mark = child.Widget as WCommentMark;
                if (mark != null)
                {
                    // A start mark adds its id and an end mark removes every entry with that id.
                    // The list outlives this call, so commented text spanning lines stays shaded.
                    if (mark.Type == CommentMarkType.CommentStart)
                        m_previousLineCommentStartMarks.Add(new KeyValuePair<string, bool>(mark.CommentId, true));
                    else
                        m_previousLineCommentStartMarks.RemoveAll(pair => pair.Key == mark.CommentId);
                }
                else if (m_previousLineCommentStartMarks.Count > 0 && child.Bounds.Width > 0 && child.Bounds.Height > 0)
                    PDFGraphics.DrawRectangle(brush, child.Bounds);
            }
        }
        #endregion

        #region Shapes
        private void DrawArrowHead(Shape shape, PdfPen pen, RectangleF bounds, ref bool isArrowHeadExist, ref PdfPath path, PointF[] linePoints)
        {
            ArrowheadStyle begin = shape.LineFormat.BeginArrowheadStyle, end = shape.LineFormat.EndArrowheadStyle;
            // Points are computed only for heads whose style isn't None, with open heads flagged.
            PointF[] beginPoints = begin == ArrowheadStyle.ArrowheadNone ? null : FindArrowHeadPoints(shape, pen, bounds, linePoints, begin == ArrowheadStyle.ArrowheadOpen, true);
            PointF[] endPoints = end == ArrowheadStyle.ArrowheadNone ? null : FindArrowHeadPoints(shape, pen, bounds, linePoints, end == ArrowheadStyle.ArrowheadOpen, false);
            AddArrowHeads(begin, beginPoints, end, endPoints, pen, ref isArrowHeadExist, ref path, linePoints);
        }

        private void DrawArrowHead(ChildShape shape, PdfPen pen, RectangleF bounds, ref bool isArrowHeadExist, ref PdfPath path, PointF[] linePoints)
        {
            ArrowheadStyle begin = shape.LineFormat.BeginArrowheadStyle, end = shape.LineFormat.EndArrowheadStyle;
            PointF[] beginPoints = begin == ArrowheadStyle.ArrowheadNone ? null : FindArrowHeadPoints(shape, pen, bounds, linePoints, begin == ArrowheadStyle.ArrowheadOpen, true);
            PointF[] endPoints = end == ArrowheadStyle.ArrowheadNone ? null : FindArrowHeadPoints(shape, pen, bounds, linePoints, end == ArrowheadStyle.ArrowheadOpen, false);
            AddArrowHeads(begin, beginPoints, end, endPoints, pen, ref isArrowHeadExist, ref path, linePoints);
        }

        /// <summary>Draws the heads and adds the shaft between their bases to the path.</summary>
        private void AddArrowHeads(ArrowheadStyle begin, PointF[] beginPoints, ArrowheadStyle end, PointF[] endPoints, PdfPen pen, ref bool isArrowHeadExist, ref PdfPath path, PointF[] linePoints)
        {
            if (beginPoints == null && endPoints == null)
                return;
            // The shaft starts at a closed head's base point (points[0]) and otherwise at the
            // line's end, so open heads leave the shaft at full length.
            PointF from = beginPoints != null && begin != ArrowheadStyle.ArrowheadOpen ? beginPoints[0] : linePoints[0];
            PointF to = endPoints != null && end != ArrowheadStyle.ArrowheadOpen ? endPoints[0] : linePoints[1];
            path.StartFigure();
            path.AddLine(from, to);
            path.CloseFigure();
            if (beginPoints != null) AddArrowHead(begin, beginPoints, pen, ref path);
            if (endPoints != null) AddArrowHead(end, endPoints, pen, ref path);
            // Reached only when at least one head exists.
            isArrowHeadExist = true;
        }

        private void AddArrowHead(ArrowheadStyle style, PointF[] points, PdfPen pen, ref PdfPath path)
        {
            // Open heads are added to the path as a new figure; stealth and other closed heads are
            // drawn with the pen and not added to the path.
            if (style == ArrowheadStyle.ArrowheadOpen)
            {
                path.StartFigure();
                AddOpenArrowHeadPoints(points, ref path);
            }
            else if (style == ArrowheadStyle.ArrowheadStealth)
                AddStealthArrowHeadPoints(points, pen);
            else
                AddCloseArrowHeadPoints(points, pen);
        }

        private void MatrixTranslate(Matrix matrix, float x, float y, MatrixOrder order) => matrix.Translate(x, y, order);
        private void MatrixMultiply(Matrix matrix, Matrix other, MatrixOrder order) => matrix.Multiply(other, order);
        private void MatrixRotate(Matrix matrix, float angle, PointF center, MatrixOrder order) => matrix.RotateAt(angle, center, order);

        private ColorMatrix CreateColorMatrix() => new ColorMatrix();
        private ColorMatrix CreateColorMatrix(float[][] items) => new ColorMatrix(items);
        #endregion

        #region Fonts
        /// <summary>The size of text drawn with the substitute font (the font that holds its characters).</summary>
        private SizeF MeasureString(string text, Font originalFont, Font substituteFont, StringFormat format, WCharacterFormat charFormat, FontScriptType scriptType)
            => MeasureString(text, substituteFont ?? originalFont, format, charFormat, false, scriptType);

        /// <summary>
        /// Ascent and descent come from FontMetric for the given script type, cast to float.
        /// </summary>
        internal float GetAscent(Font font, FontScriptType scriptType) => (float)FontMetric.Ascent(font, scriptType);
        internal float GetDescent(Font font, FontScriptType scriptType) => (float)FontMetric.Descent(font, scriptType);

        /// <summary>Extra line height (in font sizes) that a font needs over what GDI+ measures.</summary>
        private float GetFactor(string fontName) => 0f;

        /// <summary>Arial Unicode MS has an oversized ascent: its line height (or ascent) as Arial has it.</summary>
        private float GetExceededLineHeightForArialUnicodeMSFont(Font font, bool isAscent)
            => font.SizeInPoints * (isAscent ? 0.905f : 1.149f);

        /// <summary>Width of text in small caps: lower-case letters upper-cased at 80 % of the size.</summary>
        private void MeasureSmallCapString(string text, ref SizeF size, Font font, StringFormat format, WCharacterFormat charFormat, FontScriptType scriptType)
        {
            // The small font is 80 % of the size, or 2 when that is 3 or less; e.g. size 10 gives
            // 8, and size 3 gives 2.4, so 2 is used.
            Font small = charFormat.Document.FontSettings.GetFont(font.Name, font.Size * 0.8f > 3 ? font.Size * 0.8f : 2, font.Style, scriptType);
            float width = 0;
            // Runs flagged true are upper-cased and measured in the small font; the others are
            // measured as they are. Only the width is replaced.
            foreach (KeyValuePair<string, bool> run in SplitByCase(text))
                width += Measurer.MeasureString(run.Value ? run.Key.ToUpper() : run.Key, run.Value ? small : font, format, scriptType).Width;
            size.Width = width;
        }

        internal PdfFont GetFallbackPdfFont(PdfFont pdfFont, Font font, string text, FontScriptType scriptType, PdfStringFormat format)
            => GetFallbackPdfFont(pdfFont, font, text, scriptType, format, FallbackFonts, FontStreams, EmbedFonts || EmbedCompleteFonts, EmbedCompleteFonts);

        /// <summary>The given font when it has glyphs for the text; else the first font of the first fallback whose Unicode range
        /// holds every character of the text that has them all.</summary>
        internal PdfFont GetFallbackPdfFont(PdfFont pdfFont, Font font, string text, FontScriptType scriptType, PdfStringFormat format,
            List<FallbackFont> fallbackFonts, Dictionary<string, Stream> fontStreams, bool embedFont, bool embedCompleteFont)
        {
            // The given font is returned unchanged when there is no list or text, or when it has
            // glyphs for the whole text. A font that isn't TrueType is also returned unchanged,
            // since the null-conditional gives null, which is not false.
            if (fallbackFonts == null || string.IsNullOrEmpty(text) || (pdfFont as PdfTrueTypeFont)?.HasGlyphs(text) != false)
                return pdfFont;
            foreach (FallbackFont fallback in fallbackFonts)
            {
                bool inRange = true;
                foreach (char c in text)
                    if (!char.IsWhiteSpace(c) && (c < fallback.StartUnicodeRange || c > fallback.EndUnicodeRange)) { inRange = false; break; }
                if (!inRange) continue;
                foreach (string name in fallback.FontNames.Split(','))
                {
                    string fontName = name.Trim();
                    // Empty names and the font already in use are skipped.
                    if (fontName.Length == 0 || fontName == pdfFont.Name) continue;
                    PdfFont candidate = CreatePdfFont(new Font(fontName, font.Size, font.Style), embedFont, embedCompleteFont, text);
                    // A candidate is taken when it has all the glyphs, or when it isn't a TrueType
                    // font.
                    if ((candidate as PdfTrueTypeFont)?.HasGlyphs(text) != false)
                        return candidate;
                }
            }
            // When no fallback fits, the original font is kept.
            return pdfFont;
        }
        #endregion

        /// <summary>The header that the page being drawn shows for its section.</summary>
        private HeaderFooter GetCurrentHeader(WSection section) => GetHeaderFooter(section, true, PageNumber);
    }
}
