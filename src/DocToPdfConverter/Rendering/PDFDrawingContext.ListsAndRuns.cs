/*
 * Draws list labels, tab leaders, text ranges, separators, absolute tabs, comment-mark brackets
 * and editable text-box form fields onto the current PDF page through PDFGraphics. DrawList places
 * a list number or picture bullet relative to the first laid-out line and takes the next Y
 * position from the paragraph's ListYPositions. DrawTextRange prepares the text before handing it
 * to DrawString or DrawJustifiedLine: it resolves tab leaders, footnote IDs, trailing-space
 * trimming and right-to-left mirroring, and afterwards attaches any pending hyperlink. The methods
 * share state on the partial class, including currTextRange, currHyperlink, IsListCharacter,
 * m_commentMarks and m_commentId. AddCommentMark only collects bracket polylines, and
 * DrawCommentMarks strokes them later.
 */
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.Layouting;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Barcode;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Graphics.Fonts;
using Syncfusion.Pdf.Interactive;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using ScriptType = Syncfusion.Office.FontScriptType;
using TabLeader = Syncfusion.Layouting.TabLeader;

namespace Syncfusion.DocToPdfConverter.Rendering
{
    internal partial class PDFDrawingContext : DocumentLayouter
    {
        #region List related methods

        /// <summary>
        /// Draws the list.
        /// </summary>
        /// <param name="paragraph">The paragraph.</param>
        /// <param name="ltWidget">The lt widget.</param>
        /// <param name="listFormat">The list format.</param>
        internal void DrawList(WParagraph paragraph, LayoutedWidget ltWidget, WListFormat listFormat)
        {
            // The layout pass stores the list value, tab, font, alignment and per-line Y positions
            // on ParagraphLayoutInfo. When the widget carries no such info, nothing is drawn.
            ParagraphLayoutInfo paraInfo = ltWidget.Widget.LayoutInfo as ParagraphLayoutInfo;
            if (paraInfo != null)
            {
                // A paragraph with no laid-out lines, or with an empty list value, has no label to
                // draw.
                if (ltWidget.ChildWidgets.Count == 0 || paraInfo.ListValue == string.Empty)
                    return;

                //List tab space value
                float listTabSpace = -Math.Abs(paraInfo.ListTab);

                // listTabSpace starts as a negative offset from the line start. The label size
                // comes from the picture bullet or from the measured list text.
                SizeF listTextSize;

                bool isPicBullet = false;

                Font font = paraInfo.ListFont.GetFont(paragraph.Document, ScriptType.English);
                WListLevel listLevel = paragraph.GetListLevel(listFormat);
                // A picture is used only for a bulleted list whose level has a PicBullet. Its size
                // is computed against the list font.
                if (paraInfo.CurrentListType == ListType.Bulleted && listLevel.PicBullet != null)
                {
                    isPicBullet = true;
                    listTextSize = MeasurePictureBulletSize(listLevel.PicBullet, font);
                }
                else
                    listTextSize = MeasureString(paraInfo.ListValue, font, null, paraInfo.CharacterFormat, true, ScriptType.English);
                // Alignment moves the label further left of the tab position. For a tab of 18 and
                // a label width of 10, left alignment gives -18, center gives -23 and right gives
                // -28.
                if (paraInfo.ListAlignment == ListNumberAlignment.Center)
                    listTabSpace -= listTextSize.Width / 2;
                else if (paraInfo.ListAlignment == ListNumberAlignment.Right)  //Left alignment means measure the original width
                    listTabSpace -= listTextSize.Width;

                // In right-to-left paragraphs the offset changes sign, so the label sits on the
                // right side of the text.
                if (paragraph.ParagraphFormat.Bidi)
                    listTabSpace = -listTabSpace;

                // xPoint is the right-most Right edge among the first line's children. It falls
                // back to the line's own Right when the line has no children. The right-to-left
                // formulas use it as their anchor.
                float xPoint = 0;
                if (ltWidget.ChildWidgets[0].ChildWidgets.Count > 0)
                {
                    foreach (LayoutedWidget child in ltWidget.ChildWidgets[0].ChildWidgets)
                    {
                        if (xPoint < child.Bounds.Right)
                        {
                            xPoint = child.Bounds.Right;
                        }
                    }
                }
                else
                {
                    xPoint = ltWidget.ChildWidgets[0].Bounds.Right;
                }


                // This is the default label position. Left-to-right uses line X + offset.
                // Right-to-left uses xPoint + (offset - width); for example xPoint 400, flipped
                // offset 18 and width 10 give 408.
                float firstGap = paragraph.ParagraphFormat.Bidi ? xPoint + (listTabSpace - listTextSize.Width) : ltWidget.ChildWidgets[0].Bounds.X + listTabSpace;
                float xPos = firstGap;
                string listValueText = paraInfo.ListValue;
                // compare first child of layouted widget with paragraph items
                if (ltWidget.ChildWidgets[0].ChildWidgets.Count > 0)
                {
                    // With line numbering on and more than one child, child 0 is taken to be the
                    // line number, so the first real item is child 1.
                    int itemIndex = 0;
                    if (ltWidget.ChildWidgets[0].ChildWidgets.Count > 1 && paragraph.IsLineNumbersEnabled())
                        itemIndex = 1;

                    // When the first item is neither text nor an inline picture, shape, text box,
                    // chart or group shape, the label follows the first later child that is.
                    IWidget firstItem = ltWidget.ChildWidgets[0].ChildWidgets[itemIndex].Widget;
                    //if first item of the paragraph is neither text nor an inline picture,
                    //then set list tab space as list-x position
                    if (!(firstItem is WTextRange) && !(firstItem is SplitStringWidget)
                        && (!(firstItem is WPicture ||
                            firstItem is Shape ||
                            firstItem is WTextBox ||
                            firstItem is WChart ||
                            firstItem is GroupShape) ||
                            (firstItem as ParagraphItem).GetTextWrappingStyle() != TextWrappingStyle.Inline))
                    {
                        // The scan always starts at child 1. If no child qualifies, xPos keeps
                        // firstGap.
                        for (int i = 1; i < ltWidget.ChildWidgets[0].ChildWidgets.Count; i++)
                        {
                            IWidget currentItem = ltWidget.ChildWidgets[0].ChildWidgets[i].Widget;
                            //draw list-x position based on second item of the paragraph
                            if (currentItem is WTextRange ||
                                    currentItem is SplitStringWidget ||
                                    ((currentItem is WPicture ||
                                    currentItem is Shape ||
                                    currentItem is WTextBox ||
                                    currentItem is WChart ||
                                    currentItem is GroupShape) &&
                                    (currentItem as ParagraphItem).GetTextWrappingStyle() == TextWrappingStyle.Inline))
                            {

                                // This uses the same formula as firstGap, but anchored to the
                                // qualifying child's bounds instead of the line's.
                                xPos = paragraph.ParagraphFormat.Bidi ? ltWidget.ChildWidgets[0].ChildWidgets[i].Bounds.Right + (listTabSpace - listTextSize.Width) : ltWidget.ChildWidgets[0].ChildWidgets[i].Bounds.X + listTabSpace;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // The first item is text or an inline graphic. Left-to-right anchors to
                        // that item's X. Right-to-left still anchors to xPoint.
                        xPos = paragraph.ParagraphFormat.Bidi ? xPoint + (listTabSpace - listTextSize.Width) : ltWidget.ChildWidgets[0].ChildWidgets[itemIndex].Bounds.X + listTabSpace;
                    }
                }
                //calculate y position

                float yPos = 0;
                // Each call takes and removes the front entry, so the positions are consumed in
                // order. If the list is empty, the label is drawn at Y 0.
                if (paraInfo.ListYPositions.Count >= 1)
                {
                    yPos = paraInfo.ListYPositions[0];
                    paraInfo.ListYPositions.RemoveAt(0);
                    // Paragraphs that contain the DIN OFFC font move the label down by a fixed
                    // fraction of its height.
                    if (paragraph.IsContainDinOffcFont())
                    {
                        yPos += listTextSize.Height * DEF_DINOFFC_LISTTEXT_FACTOR;
                    }
                }
                // The flag tells DrawString that it is drawing a list label. The picture branch
                // resets it itself after drawing the image.
                IsListCharacter = true;
                // If the bullet image cannot be decoded, the list text is drawn instead.
                if (isPicBullet && listLevel.PicBullet.GetImage(listLevel.PicBullet.ImageBytes, false) != null)
                {
                    PdfImage pic = GetPdfImage(listLevel.PicBullet.GetImage(listLevel.PicBullet.ImageBytes, false));
                    // With auto-tagging on, the bullet image is tagged as a paragraph element of
                    // the tagged PDF.
                    if (AutoTag)
                        pic.PdfTag = CreateAutoTag(PdfTagType.Paragraph, null, null, false);
                    PDFGraphics.DrawImage(pic, xPos, yPos, listTextSize.Width, listTextSize.Height);
                    this.IsListCharacter = false;
                }
                else
                {
                    // The label rectangle is as wide as the tab offset's absolute value. The tab
                    // leader, if any, is drawn afterwards from the tab stop's leader style.
                    DrawString(ScriptType.English, listValueText, paraInfo.CharacterFormat, paragraph.ParagraphFormat, new RectangleF(xPos, yPos, Math.Abs(listTabSpace), listTextSize.Height), Math.Abs(listTabSpace), ltWidget);
                }

                //Draw list tab leader
                if (paraInfo.ListTabStop != null && paraInfo.ListTabStop.TabLeader != TabLeader.NoLeader)
                    DrawListTabLeader(paragraph, paraInfo, paraInfo.ListTab + listTextSize.Width + listTabSpace, ltWidget.ChildWidgets[0].Bounds.X, yPos);
            }
        }

        /// <summary>
        /// Draws the list tab leader.
        /// </summary>
        /// <param name="paragraph">The paragraph.</param>
        /// <param name="paragraphInfo">The paragraph info.</param>
        /// <param name="listWidth">Width of the list.</param>
        /// <param name="xPosition">The x position.</param>
        /// <param name="yPosition">The y position.</param>
        private void DrawListTabLeader(WParagraph paragraph, ParagraphLayoutInfo paragraphInfo, float listWidth, float xPosition, float yPosition)
        {
            // GetTabLeader returns an empty string for unmapped leader styles, and then nothing is
            // drawn.
            string tabLeader = GetTabLeader(paragraphInfo);
            if (tabLeader != string.Empty)
            {
                Font font = paragraphInfo.ListFont.GetFont(paragraph.Document, ScriptType.English);
                float tabLeaderWidth = MeasureString(tabLeader, font, null, paragraphInfo.CharacterFormat, true, false, ScriptType.English).Width;
                // The leader fills the tab minus the label width, rounded up to whole leader
                // characters. For example, ListTab 36, listWidth 10 and a character width of 3
                // give ceil(3.33)=4, so 12 is used and leaderWidth is 24.
                float leaderWidth = paragraphInfo.ListTab - (float)Math.Ceiling(listWidth / tabLeaderWidth) * tabLeaderWidth;
                string leaderText = string.Empty;
                // With the example above, count is floor(24 / 3) = 8 leader characters.
                int count = (int)Math.Floor(leaderWidth / tabLeaderWidth);
                for (int i = 0; i < count; i++)
                {
                    leaderText += tabLeader;
                }
                SizeF size = MeasureString(leaderText, paragraphInfo.ListFont.GetFont(paragraph.Document, ScriptType.English), null, paragraphInfo.CharacterFormat, true, false, ScriptType.English);
                // The leader ends at xPosition, the line's X, and starts leaderWidth before it.
                DrawString(ScriptType.English, leaderText, paragraphInfo.CharacterFormat, paragraph.ParagraphFormat, new RectangleF(xPosition - leaderWidth, yPosition, size.Width, size.Height), size.Width, null);
            }
        }

        /// <summary>
        /// Gets the tab leader.
        /// </summary>
        /// <param name="paragraphInfo">The paragraph info.</param>
        /// <returns>String of tab leader.</returns>
        private string GetTabLeader(ParagraphLayoutInfo paragraphInfo)
        {
            // Only Dotted, Single and Hyphenated map to a character. Any other leader yields an
            // empty string.
            string tabLeader = string.Empty;
            switch (paragraphInfo.ListTabStop.TabLeader)
            {
                case TabLeader.Dotted:
                    tabLeader = ".";
                    break;

                case TabLeader.Single:
                    tabLeader = "_";
                    break;

                case TabLeader.Hyphenated:
                    tabLeader = "-";
                    break;
            }
            return tabLeader;
        }

        #endregion

        #region Field

        /// <summary>
        /// Gets the ascent value for EQ field.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <returns>Return Ascent value for the EQ Field.</returns>
        public float GetAscentValueForEQField(WField field)
        {
            // The default ascent comes from the field's own font. The first matching entry in
            // EquationFields replaces it with the negated Y of the laid-out equation.
            WCharacterFormat charFormat = field.GetCharacterFormatValue();
            float ascent = GetAscent(charFormat.GetFontToRender(field.ScriptType), field.ScriptType);
            for (int i = 0; i < EquationFields.Count; i++)
            {
                if (EquationFields[i].EQFieldEntity == field)
                {
                    ascent = -EquationFields[i].LayouttedEQField.Bounds.Y;
                    break;
                }
            }
            return ascent;
        }

        /// <summary>
        /// Determines whether the specified lt widget is line contains EQ Field.
        /// </summary>
        /// <param name="ltWidget">The lt widget.</param>
        /// <returns>``true`` if contains; otherwise, ``false``.</returns>
        internal float IsLineContainsEQfield(LayoutedWidget ltWidget)
        {
            // Only the line's direct children are scanned. The first field of type FieldExpression
            // decides the result.
            for (int i = 0; i < ltWidget.ChildWidgets.Count; i++)
            {
                LayoutedWidget ltWid = ltWidget.ChildWidgets[i];
                if (ltWid.Widget is WField && (ltWid.Widget as WField).FieldType == FieldType.FieldExpression)
                {
                    WCharacterFormat charFormat = (ltWid.Widget as WField).GetCharFormat();
                    ScriptType type = (ltWid.Widget as WField).ScriptType;
                    // A space is measured in the field's character format to get a line height for
                    // its font.
                    float spaceHeight = MeasureString(" ", charFormat.GetFontToRender(type), null, charFormat, false, type).Height;
                    // This is the part of the space height beyond the font ascent.
                    float ascent = spaceHeight - GetAscent(charFormat.GetFontToRender(type), type);
                    // The result is the child's height minus (equation ascent + that remainder).
                    // For example, height 20, equation ascent 12 and space height 14 with font
                    // ascent 11 give 20 - (12 + 3) = 5.
                    return ltWidget.ChildWidgets[i].Bounds.Height - (GetAscentValueForEQField((ltWid.Widget as WField)) + ascent);
                }
            }
            // float.MinValue is returned when no equation field is on the line.
            return float.MinValue;
        }

        #endregion

        /// <summary>
        /// Determines whether the specified paragraph is empty.
        /// </summary>
        /// <param name="para">The para.</param>
        /// <returns>
        ///   <c>true</c> if the specified paragraph is empty; otherwise, <c>false</c>.
        /// </returns>
        internal bool IsEmptyParagraph(WParagraph para)
        {
            bool isEmptyParagraph = false;
            // A null paragraph counts as not empty. Both the text and the item collection must be
            // empty.
            if (para != null && para.Text == "" && para.Items.Count == 0)
                isEmptyParagraph = true;
            return isEmptyParagraph;
        }

        /// <summary>
        /// Builds a four-point bracket polyline at the widget's left edge for a comment start or
        /// end. The polyline is stored for DrawCommentMarks, which draws it later.
        /// </summary>
        private void AddCommentMark(WCommentMark commentMark, LayoutedWidget ltWidget)
        {

            RevisionOptions opts = commentMark.Document.RevisionOptions;

            Color color = GetRevisionColor(opts.CommentColor);

            // The list is created on the first mark and then added to for every later mark.
            if (m_commentMarks == null)
                m_commentMarks = new List<PointF[]>();

            float height = ltWidget.Bounds.Height;
            // A zero-height widget, such as a mark on an empty line, uses the height of a space in
            // the paragraph's break character format.
            if (height == 0 && commentMark.OwnerParagraph != null)
            {
                WCharacterFormat charFormat = commentMark.OwnerParagraph.BreakCharacterFormat;
                height = MeasureString(" ", charFormat.GetFontToRender(ScriptType.English), null, ScriptType.English).Height;
            }
            PointF point1 = new PointF(ltWidget.Bounds.X, ltWidget.Bounds.Y);
            PointF point2 = new PointF(ltWidget.Bounds.X, ltWidget.Bounds.Y + height);
            float offset = 0.3f;
            PointF[] commentMarkPoints = new PointF[4];
            // A start mark bends its ends 0.3 to the right, forming "[". An end mark bends them
            // left, forming "]". For example, X 100, Y 50 and height 12 give the start points
            // (100.3,49.7),(100,50),(100,62),(100.3,62.3).
            if (commentMark.Type == CommentMarkType.CommentStart)
            {
                commentMarkPoints[0] = new PointF(point1.X + offset, point1.Y - offset);
                commentMarkPoints[1] = point1;
                commentMarkPoints[2] = point2;
                commentMarkPoints[3] = new PointF(point2.X + offset, point2.Y + offset);
                // Only the first start is recorded while no comment is open. A later start leaves
                // the recorded id unchanged.
                if (m_commentId == null)
                    m_commentId = commentMark.CommentId;
            }
            else
            {
                commentMarkPoints[0] = new PointF(point1.X - offset, point1.Y - offset);
                commentMarkPoints[1] = point1;
                commentMarkPoints[2] = point2;
                commentMarkPoints[3] = new PointF(point2.X - offset, point2.Y + offset);
                // The id is cleared only by the end mark of the same comment.
                if (m_commentId == commentMark.CommentId)
                    m_commentId = null;
            }
            m_commentMarks.Add(commentMarkPoints);
        }

        /// <summary>
        /// Strokes every stored polyline with a 0.2-point pen in the document's comment revision
        /// color.
        /// </summary>
        private void DrawCommentMarks(RevisionOptions revisionOptions)
        {
            Color color = GetRevisionColor(revisionOptions.CommentColor);

            foreach (PointF[] commentMarkPoints in m_commentMarks)
            {
                PdfPen pen = new PdfPen(new PdfColor(color), 0.2f);
                PdfPath path = new PdfPath();
                path.AddLines(commentMarkPoints);
                this.PDFGraphics.DrawPath(pen, path);
            }
        }

        internal void DrawAbsoluteTab(WAbsoluteTab absoluteTab, LayoutedWidget ltWidget)
        {
            // The widget's layout bounds give the start position and the line height.
            float left = ltWidget.Bounds.Left;
            float top = ltWidget.Bounds.Top;
            float height = ltWidget.Bounds.Height;

            // The shared StringFormt is copied so that setting the right-to-left flag does not
            // change other drawing calls.
            StringFormat format = new StringFormat(this.StringFormt);

            if (absoluteTab.CharacterFormat.Bidi)
                format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            else
                format.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;

            string text = string.Empty;

            TabsLayoutInfo info = absoluteTab.m_layoutInfo as TabsLayoutInfo;

            // Leader text is generated only for absolute tabs that are not left-aligned and that
            // have tab layout info. Otherwise the text stays empty.
            if (info != null && absoluteTab.Alignment != HorizontalAbsolutePosition.Left)
                UpdateAbsoluteTabLeader(absoluteTab, ltWidget, ref text);

            SizeF size = MeasureString(text, absoluteTab.CharacterFormat.GetFontToRender(ScriptType.English), format, ScriptType.English);

            // The width is the measured leader text plus the widget's SubWidth, and the height is
            // the laid-out line height.
            RectangleF bounds = new RectangleF(left, top, size.Width + ltWidget.SubWidth, height);

            DrawString(ScriptType.English, text, absoluteTab.CharacterFormat, absoluteTab.GetOwnerParagraphValue().ParagraphFormat, bounds, ltWidget.Bounds.Width, ltWidget);
        }

        /// <summary>
        /// Updates the absolute tab leader.
        /// </summary>
        /// <param name="absoluteTab">The absolute tab.</param>
        /// <param name="ltWidget">The lt widget.</param>
        /// <param name="text">The text.</param>
        private void UpdateAbsoluteTabLeader(WAbsoluteTab absoluteTab, LayoutedWidget ltWidget, ref string text)
        {
            TabsLayoutInfo info = absoluteTab.m_layoutInfo as TabsLayoutInfo;
            // The ref text is reset first, so any leader text is built fresh on each call.
            text = string.Empty;
            // The format is copied and given the right-to-left flag independently of the copy in
            // DrawAbsoluteTab.
            StringFormat format = new StringFormat(this.StringFormt);
            WCharacterFormat charFormat = absoluteTab.CharacterFormat;
            if (charFormat.Bidi)
                format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            else
                format.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;

            WTextRange txtRange = new WTextRange(absoluteTab.Document);
            txtRange.ApplyCharacterFormat(charFormat);

            // For underlined or struck-out text, FillSpace writes into the text first. The leader
            // fill below then writes through the same ref text.
            if (charFormat.GetFontToRender(ScriptType.English).Underline || charFormat.GetFontToRender(ScriptType.English).Strikeout)
                FillSpace(absoluteTab.m_layoutInfo.Font.GetFont(absoluteTab.Document, ScriptType.English), ltWidget, format, ref text);

            if (info != null)
            {
                // Only the dotted, single and hyphenated leaders produce text here.
                switch (info.CurrTabLeader)
                {
                    case TabLeader.Dotted:
                        FillDots(absoluteTab.m_layoutInfo.Font.GetFont(absoluteTab.Document, ScriptType.English), ltWidget, charFormat, format, ref text);
                        break;

                    case TabLeader.Single:
                        FillSingle(absoluteTab.m_layoutInfo.Font.GetFont(absoluteTab.Document, ScriptType.English), ltWidget, charFormat, format, ref text);
                        break;

                    case TabLeader.Hyphenated:

                        FillHyphens(absoluteTab.m_layoutInfo.Font.GetFont(absoluteTab.Document, ScriptType.English), ltWidget, charFormat, format, ref text);
                        break;
                }
            }
        }

        /// <summary>
        /// Draws the separator line.
        /// </summary>
        /// <param name="txtRange">The Text Range</param>
        /// <param name="ltWidget">The Layout Widget</param>
        internal void DrawSeparator(WTextRange txtRange, LayoutedWidget ltWidget)
        {
            // An empty text color falls back to black for the separator line.
            Color color = txtRange.CharacterFormat.TextColor != Color.Empty ? txtRange.CharacterFormat.TextColor : Color.Black;
            //Tagging the footnote to the artifacts
            if (AutoTag)
            {
                // With auto-tagging on, the line is marked as a pagination footer artifact
                // attached to the bottom edge. ReSetTag afterwards returns to untagged content.
                PdfArtifact footnoteArtifact = new PdfArtifact(PdfArtifactType.Pagination, ltWidget.Bounds, new PdfAttached(PdfEdge.Bottom), PdfArtifactSubType.Footer);
                this.PDFGraphics.SetTag(footnoteArtifact);
            }
            PdfPen pen = new PdfPen(new PdfColor(color), 0.5f);
            // A 0.5-point horizontal line runs across the widget's full width at its vertical
            // middle.
            this.PDFGraphics.DrawLine(pen, new PointF(ltWidget.Bounds.X, ltWidget.Bounds.Y + (ltWidget.Bounds.Height) / 2), new PointF(ltWidget.Bounds.Right, ltWidget.Bounds.Y + (ltWidget.Bounds.Height) / 2));
            //Resume untagged content
            if (AutoTag)
                this.PDFGraphics.ReSetTag();
        }

        /// <summary>
        /// Draws Editable TextRange.
        /// </summary>        
        /// <param name="txtRange">The text range.</param>
        /// <param name="ltWidget">The layouted widget.</param>
        internal void DrawEditableTextRange(WTextRange txtRange, LayoutedWidget ltWidget)
        {
            // The form field is taken from the field mark just before m_editableTextFormTextRange.
            // That member and m_editableTextFormBounds must be set before this call.
            WTextFormField field = (((m_editableTextFormTextRange.PreviousSibling as WFieldMark).ParentField) as WTextFormField) as WTextFormField;

            // The PDF text box is created on the current page under the form field's name.
            PdfTextBoxField textbox = new PdfTextBoxField(this.PDFGraphics.Page, field.Name);

            textbox.Text = (((m_editableTextFormTextRange.PreviousSibling as WFieldMark).ParentField) as WTextFormField).Text;

            // The foreground color comes from the range's own text color when set, and otherwise
            // from the form field's.
            textbox.ForeColor = (PdfColor)(m_editableTextFormTextRange.CharacterFormat.TextColor.IsEmpty ? (field.CharacterFormat.TextColor) : m_editableTextFormTextRange.CharacterFormat.TextColor);
            // The font is built from the range's render font and render size.
            textbox.Font = new PdfTrueTypeFont(m_editableTextFormTextRange.CharacterFormat.GetFontToRender(m_editableTextFormTextRange.ScriptType), m_editableTextFormTextRange.CharacterFormat.GetFontSizeToRender());
            // X and Y are kept as they are. Width and height are rounded to whole points.
            textbox.Bounds = new RectangleF(m_editableTextFormBounds.X, m_editableTextFormBounds.Y, (float)Math.Round(m_editableTextFormBounds.Width), (float)Math.Round(m_editableTextFormBounds.Height));
            // The background comes from the range's highlight color when set, and otherwise from
            // the form field's.
            textbox.BackColor = (PdfColor)(m_editableTextFormTextRange.CharacterFormat.HighlightColor.IsEmpty ? (field.CharacterFormat.HighlightColor) : m_editableTextFormTextRange.CharacterFormat.HighlightColor);
            // The border color is set to an empty color.
            textbox.BorderColor = (PdfColor)Color.Empty;
            textbox.DefaultValue = (((m_editableTextFormTextRange.PreviousSibling as WFieldMark).ParentField) as WTextFormField).DefaultText;
            textbox.MaxLength = (((m_editableTextFormTextRange.PreviousSibling as WFieldMark).ParentField) as WTextFormField).MaximumLength;
            textbox.Visible = (((m_editableTextFormTextRange.PreviousSibling as WFieldMark).ParentField) as WTextFormField).Enabled;
            // Default text, maximum length and visibility are copied from the form field. With
            // auto-tagging on, the box is tagged as a form element before it is added to the
            // document's form.
            if (AutoTag)
                textbox.PdfTag = CreateAutoTag(PdfTagType.Form, "", "", IsOverLappedShapeWidget(ltWidget));
            ((this.PDFGraphics.Page as PdfPage).Document).Form.Fields.Add(textbox);

            (this.PDFGraphics.Page as PdfPage).Document.Form.SetDefaultAppearance(false);
        }

        /// <summary>
        /// Inverses the character.
        /// </summary>
        /// <param name="ch">The ch.</param>
        /// <returns>The inverse character.</returns>
        private char InverseCharacter(char ch)
        {
            // Maps each of the four bracket pairs ( ), < >, { } and [ ] to its mirror. Every other
            // character is returned unchanged.
            switch (ch)
            {
                case '(':
                    return ')';
                case ')':
                    return '(';
                case '<':
                    return '>';
                case '>':
                    return '<';
                case '{':
                    return '}';
                case '}':
                    return '{';
                case '[':
                    return ']';
                case ']':
                    return '[';
                default:
                    return ch;
            }
        }

        /// <summary>
        /// Method to identify wether the text is already in reverse pattern.
        /// Ex : ")(" is iveversed, ")" not inversed
        /// </summary>
        /// <param name="text">Text to inverse checking</param>
        /// <returns>True if it is inversed,else returns false</returns>
        private bool IsInversedCharacter(string text)
        {
            // Returns true as soon as any character has a mirror, so any text containing at least
            // one bracket counts. An empty string returns false.
            char[] tempChar = text.ToCharArray();
            for (int i = 0; i < tempChar.Length; i++)
            {
                char oldChar = tempChar[i];
                tempChar[i] = InverseCharacter(tempChar[i]);
                if (oldChar != tempChar[i])
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Draws the text range.
        /// </summary>
        /// <param name="txtRange">The txt range.</param>
        /// <param name="ltWidget">The lt widget.</param>
        internal void DrawTextRange(WTextRange txtRange, LayoutedWidget ltWidget, string text)
        {
            // A text consisting of exactly the character 0x03 or 0x04 is drawn as a separator line
            // instead of glyphs.
            if (text == '\x0003'.ToString() || text == '\x0004'.ToString())
            {
                DrawSeparator(txtRange, ltWidget);
                return;
            }

            // A right-to-left word-split range is reversed and mirrored when fonts are not
            // embedded. For example, "(ab" becomes "ba(" and then "ba)".
            if (txtRange.CharacterRange == Syncfusion.Office.CharacterRangeType.WordSplit && txtRange.CharacterFormat.Bidi && !this.EmbedFonts && !this.EmbedCompleteFonts)
            {
                char[] tempChar = text.ToCharArray();
                Array.Reverse(tempChar);
                for (int i = 0; i < tempChar.Length; i++)
                {
                    char oldChar = tempChar[i];
                    tempChar[i] = InverseCharacter(tempChar[i]);
                }

                text = new string(tempChar);
            }

            // currTextRange records the range being drawn for the drawing helpers.
            currTextRange = txtRange;
            float left = ltWidget.Bounds.Left;
            float top = ltWidget.Bounds.Top;
            float height = ltWidget.Bounds.Height;

            // The format is copied again, so the right-to-left flag set here stays local to this
            // range.
            StringFormat format = new StringFormat(this.StringFormt);

            if (txtRange.CharacterFormat.Bidi)
                format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            else
                format.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;

            // Tab layout info means this range is a tab.
            TabsLayoutInfo info = txtRange.m_layoutInfo as TabsLayoutInfo;

            if (info != null)
            {
                // Leader text is generated unless the tab width was already updated from the
                // indent.
                if (!info.IsTabWidthUpdatedBasedOnIndent)
                {
                    UpdateTabLeader(txtRange, ltWidget, ref text);
                }

                txtRange.Text = ControlChar.Tab;
                // When the tab has a leader, drawing starts one space width to the right.
                if (info.CurrTabLeader != TabLeader.NoLeader)
                {
                    SizeF tabSize = MeasureTextRange(txtRange, " ");
                    left += tabSize.Width;
                }
            }

            // The default size is the laid-out size. It is replaced by a fresh measurement except
            // in the trimmed last-item case below.
            SizeF size = new SizeF(ltWidget.Widget.LayoutInfo.Size);

            // The character 0x02 in a footnote's body is replaced with the footnote's ID from its
            // layout info.
            if (text == '\x0002'.ToString() && (txtRange.GetOwnerParagraphValue().OwnerTextBody.Owner as WFootnote) is WFootnote)
            {
                WFootnote footnote = txtRange.GetOwnerParagraphValue().OwnerTextBody.Owner as WFootnote;
                if (footnote.m_layoutInfo is FootnoteLayoutInfo)
                {
                    FootnoteLayoutInfo footnoteLayoutInfo = footnote.m_layoutInfo as FootnoteLayoutInfo;
                    text = footnoteLayoutInfo.FootnoteID;
                }
            }

            RectangleF bounds = new RectangleF();

            // Trailing whitespace is trimmed only when all of these hold: the range is the last
            // item of a left-to-right paragraph, and its text equals the text being drawn. The
            // laid-out size is kept in that case.
            if (txtRange.Owner is WParagraph && txtRange.Text == text && txtRange.GetIndexInOwnerCollection() == txtRange.OwnerParagraph.Items.Count - 1 && !(txtRange.Owner as WParagraph).ParagraphFormat.Bidi)
            {
                text = GetTrimmedText(text);
            }
            else
            {
                size = MeasureTextRange(txtRange, text);
            }

            // A tab fills the widget's whole laid-out width.
            if (txtRange.Text == "\t")
            {
                bounds = new RectangleF(left, top, ltWidget.Bounds.Width, ltWidget.Bounds.Height);
            }
            else
            {
                // Other text uses the measured width plus SubWidth and the widget's height.
                bounds = new RectangleF(left, top, size.Width + ltWidget.SubWidth, height);
            }

            // This stays null when the range is not owned by a paragraph.
            WParagraphFormat ownerParagraphValue = null;
            if (txtRange.Owner is WParagraph)
            {
                ownerParagraphValue = txtRange.OwnerParagraph.ParagraphFormat;
            }

            WCharacterFormat characterFormat = txtRange.CharacterFormat;

            // Distributed lines, and justified lines other than the last line, are spread by
            // DrawJustifiedLine.
            bool isJustOrDist = ltWidget.HorizontalAlign == HAlignment.Distributed ||
                               ltWidget.HorizontalAlign == HAlignment.Justify;

            // Plain drawing also needs IsOwnerParagraphEmpty to be false. When it is true and the
            // line is not justified or distributed, neither branch draws anything.
            if ((!isJustOrDist || ltWidget.IsLastLine) && ltWidget.HorizontalAlign != HAlignment.Distributed && !IsOwnerParagraphEmpty(text))
                DrawString(txtRange.ScriptType, text, characterFormat, ownerParagraphValue, bounds, ltWidget.Bounds.Width, ltWidget);
            else
                if (isJustOrDist)
                    // Ensure that the text range follow with tab.
                    if (IsTextRangeFollowWithTab(ltWidget))
                        DrawString(txtRange.ScriptType, text, characterFormat, ownerParagraphValue, bounds, ltWidget.Bounds.Width, ltWidget);
                    else
                        DrawJustifiedLine(txtRange, text, characterFormat, ownerParagraphValue, bounds, ltWidget);

            // A pending hyperlink gets a link area over this widget only when the widget lies in
            // the field's result. Otherwise currHyperlink is cleared.
            if (currHyperlink != null)
            {
                if (IsValidFieldResult(currHyperlink.Field, ltWidget.Widget))
                    AddHyperLink(currHyperlink, ltWidget.Bounds);
                else
                    currHyperlink = null;
            }
        }

        internal string GetTrimmedText(string originalText)
        {
            // Trimming stops at a non-breaking space so it is kept. Only ordinary trailing
            // whitespace is removed.
            if (originalText.Contains(ControlChar.NonBreakingSpace))
            {
                string tempText = originalText;
                int length = tempText.Length;
                while (length > 0 && tempText[length - 1] != ControlChar.NonBreakingSpaceChar && char.IsWhiteSpace(tempText[length - 1]))
                    length--;
                tempText = tempText.Substring(0, length);

                return tempText;
            }
            else
            {
                // Text made only of ordinary whitespace is returned unchanged, so it keeps its
                // width. "ab  " becomes "ab".
                if (originalText.Trim() != string.Empty)
                    return originalText.TrimEnd();
                else
                    return originalText;
            }
        }

        /// <summary>
        /// Checks the hyperlink field whether the field present in the result or not.
        /// (This method is useful while LCID mapping with MERGEFORMAT Field)
        /// </summary>
        /// <param name="hyperLinkField">The hyper link field.</param>
        /// <param name="widget">The widget.</param>
        /// <returns>Return true for to add the hyperLink.</returns>
        /// <remarks>If the condition fails for an LCID mapping field then it refers the field history to add the hyperLink for the LCID mapping Field.</remarks>
        private bool IsValidFieldResult(WField hyperLinkField, IWidget widget)
        {
            // A SplitStringWidget resolves to its underlying WTextRange. Any other widget type
            // leaves textRange null, which skips the loop and returns false.
            ParagraphItem textRange = null;
            if (widget is WTextRange || widget is WPicture)
                textRange = widget as ParagraphItem;
            else if (widget is SplitStringWidget)
                textRange = (widget as SplitStringWidget).RealStringWidget as WTextRange;

            // A match is either the range (or picture) itself or its owning paragraph inside the
            // field range. Any other widget never matches.
            for (int i = 0; i < hyperLinkField.Range.Count && textRange != null; i++)
            {
                // Matching uses reference equality, both for the item itself and for a paragraph
                // in the field range that owns it.
                if (hyperLinkField.Range.InnerList[i] is ParagraphItem && hyperLinkField.Range.InnerList[i] == textRange)
                    return true;
                else if (hyperLinkField.Range.InnerList[i] is WParagraph && hyperLinkField.Range.InnerList[i] == textRange.OwnerParagraph)
                    return true;
            }

            return false;
        }
    }
}
