/*
 * Draws one laid-out text run of a Word document onto the PDF page. DrawString first cleans up the
 * text and character format, resolves a GDI font and a direction-aware StringFormat, and works out
 * the band used for the background and highlight, which leaves out paragraph borders and shape
 * outlines. It then applies rotation, scaling and clipping, and draws optional gray emboss and
 * engrave copies before the main text. The main text goes through one of several paths:
 * right-to-left, Unicode, small caps, character spacing, or a direct PdfGraphics.DrawString.
 * Afterwards it records heading bookmarks, queues underline and strikethrough lines, and restores
 * the transform and clip; Rotate, CheckPreOrNextSiblingIsTab and CalculateTextBounds are helpers
 * for this kind of run geometry.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Compression;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO;
using Syncfusion.DocToPDFConverter;
using System.IO;
using Syncfusion.Layouting;
using Syncfusion.Pdf.Barcode;
using Syncfusion.DocIO.Rendering;
using Syncfusion.DocIO.DLS.Rendering;
using System.Windows.Forms;
using Syncfusion.Office;

using Shape = Syncfusion.DocIO.DLS.Shape;
using ChildShape = Syncfusion.DocIO.DLS.ChildShape;
using Path = System.Drawing.Drawing2D.GraphicsPath;
using Syncfusion.Layouting;

namespace Syncfusion.DocToPdfConverter.Rendering
{
	/// <summary>
	/// Drawing context for PDF.
	/// </summary>
	internal partial class PDFDrawingContext : DocumentLayouter
	{
        #region methods

		#region Draw string
        /// <summary>
        /// Renders one run inside bounds, limited by clipWidth. ltWidget may be null, and every use
        /// of it is guarded or sits behind other checks. For bidi or complex-script runs the method
        /// writes Bold and Italic back into charFormat, so the caller's format object is changed.
        /// It always ends by resetting the transform and clearing IsListCharacter, or it returns
        /// early after resetting the transform.
        /// </summary>
        internal void DrawString(FontScriptType scriptType, string text, WCharacterFormat charFormat, WParagraphFormat paraFormat, RectangleF bounds, float clipWidth, LayoutedWidget ltWidget)
        {
            // Nothing can be drawn into a zero-height box or a zero clip width, so these cases
            // leave before any graphics state is touched.
            if (text == null || bounds.Height == 0 || clipWidth == 0)
                return;
            // U+001E is drawn as a plain hyphen, so the character reaches the PDF font as an
            // ordinary glyph.
            text = text.Replace("\u001E", "-");
            // A soft hyphen U+00AD that reaches drawing is shown as a visible hyphen.
            text = text.Replace("\u00AD", "-");
            // The zero-width joiner is removed so it produces no glyph or width in the PDF string.
            text = text.Replace("\u200D", "");

            // Only a tab widget with a highlight colour sets isNoClip to false. This lets an empty
            // tab run continue, so its highlight rectangle is still painted; any other empty text
            // returns at the check below.
            bool isNoClip = true;
            if (ltWidget != null && ltWidget.Widget.LayoutInfo is TabsLayoutInfo)
            {
                if (!charFormat.HighlightColor.IsEmpty)
                    isNoClip = false;
                else
                    isNoClip = true;
            }
            if (text.Length == 0)
            {
                if (isNoClip)
                    return;
            }

            // Bold and Italic are forced to the values from GetBoldToRender and GetItalicToRender.
            // Later font lookups that read charFormat directly then see the effective style for
            // bidi and complex-script text.
            if (charFormat.Bidi || charFormat.ComplexScript)
            {
                if (!charFormat.GetBoldToRender())
                {
                    //Fix to avoid Bold applying by default.
                    charFormat.Bold = false;
                }
                else
                {
                    //Fix to avoid Bold rendering failure.
                    if (charFormat.Bold == false)
                        charFormat.Bold = true;
                }


                if (!charFormat.GetItalicToRender())
                {
                    //Fix to avoid Italic applying by default.
                    charFormat.Italic = false;
                }
                else
                {
                    //Fix to avoid Italic rendering failure.
                    if (charFormat.Italic == false)
                        charFormat.Italic = true;
                }
            }

            Font font = null;
            // The underline or strikethrough decision is taken before the text is changed further;
            // the lines themselves are queued near the end of the method.
            bool isStrikeOrUnderline = this.HasUnderlineOrStricthrough(this.currTextRange, charFormat, scriptType);
            bool isComment = !(this.m_commentId == null);
            // Ordinary runs resolve the font from the current text range. List characters, or
            // calls with no current range, use the overload keyed by script type.
            if (!this.IsListCharacter && this.currTextRange != null)
            {
                font = GetFont(this.currTextRange, charFormat, text);
            }
            else
            {
                font = GetFont(scriptType, charFormat, text);
            }
            Color color = Color.Black;
            // A fresh copy of the shared StringFormt template is made, so the direction flags set
            // here never change the template used by other runs.
            StringFormat format = new StringFormat(StringFormt);
            if (charFormat.Bidi)
            {
                // Bidi text gets the right-to-left flag. The exception is a word-split range
                // containing inversed characters while fonts are not embedded; that text is kept
                // left-to-right.
                if (!(this.currTextRange != null && this.currTextRange.CharacterRange == CharacterRangeType.WordSplit && !(this.EmbedFonts || this.EmbedCompleteFonts) && IsInversedCharacter(text)))
                    format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            }
            else
                format.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;

            //TO handle Arial Narrow Bold space char rendering issue in Graphics. Here we are replacing NonBreakingSpace with Space.
            if (font.Name == "Arial Narrow" && font.Style == FontStyle.Bold)
                text = text.Replace(ControlChar.NonBreakingSpaceChar, ControlChar.SpaceChar);

            // A soft-hyphen widget is drawn as a single hyphen. A zero width is replaced by the
            // widget's width so the later width checks do not skip it.
            if (IsSoftHyphen(ltWidget))
            {
                text = "-";
                if (bounds.Width == 0)
                    bounds.Width = ltWidget.Bounds.Width;
            }
            // TOC runs rebuild the format from the template and take their direction from the
            // paragraph style's character format instead of the run's Bidi flag.
            if (IsTOC(this.currTextRange) && this.currParagraph != null && this.currParagraph.ParaStyle != null)
            {
                format = new StringFormat(StringFormt);
                if (this.currParagraph.ParaStyle.CharacterFormat.Bidi)
                    format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                else
                    format.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
            }
            // For paragraph-layout widgets the paragraph format's Bidi decides direction. This
            // check runs after the TOC check, so it wins when both apply.
            if (ltWidget != null && ltWidget.Widget.LayoutInfo is ParagraphLayoutInfo && this.currParagraph != null)
            {
                format = new StringFormat(StringFormt);
                if (this.currParagraph.ParagraphFormat.Bidi)
                    format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                else
                    format.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
            }

            // The GDI brush is used by the RTL, Unicode, small-caps and character-spacing paths.
            // The direct path below builds its own PDF brush from the same colour.
            color = GetTextColor(charFormat);
            Brush brush = GetBrush(color);
            // itemY and itemH describe the band painted for the background and highlight. It
            // starts as the full run bounds.
            float itemH = bounds.Height;
            float itemY = bounds.Y;
            if (paraFormat != null)
            {
                // Paragraph border widths are taken out of the band. Example: Y=100, H=20, top
                // border 1, bottom border 0.5 gives itemY=101 and itemH=18.5.
                itemH = bounds.Height - paraFormat.Borders.Bottom.LineWidth - paraFormat.Borders.Top.LineWidth;
                itemY = bounds.Y + paraFormat.Borders.Top.LineWidth;

                // If the paragraph sits in a shape whose text layout starts exactly at this Y, the
                // shape outline weight is also skipped. Example: itemY=101 with weight 0.75
                // becomes 101.75, and itemH drops by 0.75.
                if (currParagraph != null && currParagraph.OwnerTextBody.Owner is Shape && (currParagraph.OwnerTextBody.Owner as Shape).TextLayoutingBounds.Y == itemY)
                {
                    itemY += (currParagraph.OwnerTextBody.Owner as Shape).LineFormat.Weight;
                    itemH -= (currParagraph.OwnerTextBody.Owner as Shape).LineFormat.Weight;
                }
                else if (currParagraph != null && currParagraph.OwnerTextBody.Owner is ChildShape && (currParagraph.OwnerTextBody.Owner as ChildShape).TextLayoutingBounds.Y == itemY)
                {
                    itemY += (currParagraph.OwnerTextBody.Owner as ChildShape).LineFormat.Weight;
                    itemH -= (currParagraph.OwnerTextBody.Owner as ChildShape).LineFormat.Weight;
                }
            }

            // Clears any transform left by earlier drawing, so rotation and scaling start from
            // identity for this run.
            this.ResetTransform();

			#region Scaling
            float scalingPercent = charFormat.Scaling;
            // isNeedToScale is true whenever Scaling differs from 100. The percentage is later
            // passed to RotateAndScaleTransform.
            bool isNeedToScale = (scalingPercent != 100 && (scalingPercent >= 1 || scalingPercent <= 600));
            PointF transform = PointF.Empty;
            float rotationAngle = 0;
            #endregion

			#region Rotation
            float angle = 0;
            bool flipV = false;
            bool flipH = false;
            bool doNotRotateText = false;
            TextWrappingStyle textWrappingStyle = TextWrappingStyle.Square;
            // Collects the angle, flips, wrapping style and no-rotate setting from an owning
            // textbox or shape. The call may also update isComment.
            this.GetTextboxOrShapesRotationValue(ref angle, ref flipV, ref flipH, ref doNotRotateText, ref textWrappingStyle, ref isComment,this.currTextRange);
            // Rotate installs a rotation only when scaling is not needed. In every case it reports
            // the angle through rotationAngle so RotateAndScaleTransform can combine the two.
            this.Rotate(angle, ref flipH, ref flipV, textWrappingStyle, doNotRotateText, isNeedToScale, ref rotationAngle);
			#endregion

			#region Clipping

            // bnds tracks the rectangle that underline and strikethrough lines are measured
            // against. Scaling, emboss, engrave and the main drawing each update it.
            RectangleF bnds = bounds;
            // Vertical text moves the graphics origin first; transform and rotationAngle may be
            // updated for the scaling step.
            if (this.currTextRange != null && this.currTextRange.m_layoutInfo != null && this.currTextRange.m_layoutInfo.IsVerticalText)
            {
                this.TransformGraphicsPosition(ltWidget, isNeedToScale, ref transform, ref rotationAngle, this.currParagraph);
            }
            float clipY = this.GetClipTopPosition(bounds, false);
            // IsWidgetNeedToClipBasedOnXPosition may shrink clipWidth by reference. Any of these
            // three conditions drops the run, and the transform set by Rotate is undone before
            // leaving.
            if (clipWidth == 0 || this.IsTextNeedToClip(ltWidget) || this.IsWidgetNeedToClipBasedOnXPosition(ltWidget, ref clipWidth, bounds))
            {
                this.ResetTransform();
                return;
            }


            // textBounds is the clip rectangle derived from the run bounds, the remaining clip
            // width and the clip top.
            RectangleF textBounds = this.GetClipBounds(bounds, clipWidth, clipY);

            bool isTextNeedToClip = this.IsNeedToClip(textBounds);
            // ClipBoundsContainer holds nested clip regions; Peek reads the innermost one without
            // removing it.
            if (this.ClipBoundsContainer != null && this.ClipBoundsContainer.Count > 0)
            {
                RectangleF textClipped = this.ClipBoundsContainer.Peek();

                #region Textbox Clip handling

                // For text inside a textbox, clipping is decided against the textbox. If the
                // textbox's paragraph is in a frame, the laid-out textbox widget bounds replace
                // the stacked clip. Text in a table cell is never clipped here. Elsewhere it is
                // clipped when its rounded bottom reaches the clip bottom or it starts left of the
                // clip. Example: bottoms 119.996 and 120.001 both round to 120.00, so the text is
                // clipped.
                if (this.currParagraph != null && this.currParagraph.GetOwnerEntity() is WTextBox)
                {
                    //[ED: 52701] Text is cropped in the Header and Footer of WORD to PDF Sample

                    WParagraph par = (this.currParagraph.GetOwnerEntity() as WTextBox).OwnerParagraph;
                    if (par != null && par.ParagraphFormat.IsInFrame())
                    {
                        LayoutedWidget textBoxWidget = GetTextBoxWidget(ltWidget);
                        textClipped = textBoxWidget != null ? textBoxWidget.Bounds : textClipped;
                    }

                    //uses math.Round to avoid text cropping when height double bit mismatch.
                    //Here math.Round uses 2 as a round point. It is already default value. Added fix for readability.
                    if (this.currParagraph.IsInCell)
                        isTextNeedToClip = false;
                    else
                        isTextNeedToClip = Math.Round(textBounds.Bottom, 2) >= Math.Round(textClipped.Bottom, 2) || textBounds.X < textClipped.X;
                }
                #endregion
            }

            if (isTextNeedToClip)
            {
                // With a positive clip top the bounds are adjusted by UpdateClipBounds; otherwise
                // the innermost stacked clip is used as is.
                if (clipY > 0)
                    textBounds = UpdateClipBounds(textBounds, false);
                else
                    textBounds = ClipBoundsContainer.Peek();

                //to skip text layout based on clip bounds.
                if (textBounds.Width == 0)
                {
                    this.ResetTransform();
                    return;
                }
            }
            // Scaling runs only for runs with positive width. The scaled clip width and a copy of
            // the scaled bounds replace the earlier values, so the decoration lines follow the
            // scaled text.
            if (bounds.Width > 0f)
            {
                if (isNeedToScale)
                {
                    this.RotateAndScaleTransform(ref bounds, ref textBounds, scalingPercent, transform, rotationAngle, false, flipH, flipV);
                    clipWidth = textBounds.Width;
                    bnds = new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height);
                }

            }
            // The clip is set under the same condition used for ResetClip at the end, so the two
            // must stay paired.
            if (isTextNeedToClip || clipY > 0)
                this.SetClip(textBounds);
			#endregion

			#region TextBackground
            // The background starts at the run's X. For a tab with a leader it starts at the
            // widget's X so the fill covers the leader.
            float textBackgroundX = bounds.X;
            TabsLayoutInfo tabsInfo = this.currTextRange != null && this.currTextRange.m_layoutInfo is TabsLayoutInfo ? this.currTextRange.m_layoutInfo as TabsLayoutInfo : null;
            if (tabsInfo != null && tabsInfo.CurrTabLeader != TabLeader.NoLeader)
            {
                textBackgroundX = ltWidget.Bounds.X;
            }
            // The background is drawn before the highlight, and both before the text, so the
            // highlight covers the background and the text lies on top. Comment runs get neither.
            if (!charFormat.TextBackgroundColor.IsEmpty && !isComment)
                this.PDFGraphics.DrawRectangle(new PdfSolidBrush(charFormat.TextBackgroundColor), textBackgroundX, itemY, bounds.Width, itemH);
            #endregion

            #region Text Highlight
            if (!charFormat.HighlightColor.IsEmpty && !isComment)
            {
                Color color1 = GetHightLightColor(charFormat.HighlightColor);
                this.PDFGraphics.DrawRectangle(GetPDFBrush(color1), textBackgroundX, itemY, bounds.Width, itemH);
            }
            #endregion

            // if it is list character,we need to calculate width again based on text.
            if (this.IsListCharacter)
                bounds.Width = MeasureString(text, font, null, charFormat, true, scriptType).Width;

            // List characters are scaled only after their width has been remeasured from the text
            // just above.
            if (bounds.Width > 0f)
            {
                if (isNeedToScale && this.IsListCharacter)
                {
                    this.RotateAndScaleTransform(ref bounds, ref textBounds, scalingPercent, transform, rotationAngle, this.IsListCharacter, flipH, flipV);
                }
            }

            //when we are dealing with the superscript and subscript, we need to calculate the offset based on the normal font
            bool isSuperSubScript = charFormat.SubSuperScript == SubSuperScript.None;

            // yPosition is a vertical offset added to the drawn text. It is nonzero only for the
            // two font names checked here, and only when the paragraph reports that it contains
            // such a font.
            float yPosition = 0;
            // isSuperSubScript, set above, is true when SubSuperScript is None. So the branches
            // below use a reduced font size only when a sub- or superscript is set.
            string fontName = charFormat.GetFontNameToRender(scriptType);
            if (!this.IsListCharacter && (fontName == "DIN Offc" || fontName == "DIN OT"))
            {               
                if (this.currParagraph != null && this.currParagraph.IsContainDinOffcFont())
                {
                    yPosition = bounds.Height * DEF_DINOFFC_TEXT_FACTOR;
                }
            }            

			#region Text All Caps
            // Upper-casing happens before the emboss and engrave copies are drawn, so those
            // copies match the main text.
            if (charFormat.AllCaps)
                text = text.ToUpper();
			#endregion

            // The emboss copy is drawn in gray, moved up and left by DEF_EMBOSS_ENGRAVE_FACTOR,
            // before the main text. The main text then lies over it and the gray shows along one
            // edge.
            if (charFormat.Emboss)
            {
                Font embossfnt;
                if (!isSuperSubScript)
                {
                    embossfnt = charFormat.Document.FontSettings.GetFont(charFormat.GetFontNameToRender(scriptType), this.GetSubSuperScriptFontSize(charFormat.GetFontToRender(scriptType)), charFormat.GetFontToRender(scriptType).Style, scriptType);
                }
                else
                {
                    embossfnt = charFormat.GetFontToRender(scriptType);
                }
                //if any private fonts are loaded then it will True.
                //embossfnt will set another font for handling Font deletion operations
                //Final Aim is to replace exact stream if font renders from another font installed.
                if (!charFormat.GetFontNameToRender(scriptType).Equals(embossfnt.Name, StringComparison.OrdinalIgnoreCase) && m_privateFontStream != null && this.m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType)))
                {
                    // The font settings may have returned a different family. If a private font
                    // stream exists under the requested name, the font is loaded from that stream
                    // so the glyphs match the document's font.
                    embossfnt = this.GetPrivateFont(charFormat.GetFontNameToRender(scriptType), charFormat.GetFontSizeToRender(), embossfnt.Style);
                }
                PdfFont embossfont = null;

				#region Text Clipping

                // The stream key is the font name plus "_" plus the style string from
                // GetEmbedFontStyle. An empty style string leaves the key empty, so only the plain
                // font name can match below.
                string embossFontKey = this.GetEmbedFontStyle(charFormat);
                if (!string.IsNullOrEmpty(embossFontKey))
                    embossFontKey = charFormat.GetFontNameToRender(scriptType) + "_" + embossFontKey;
                if (m_privateFontStream != null)
                {
                    // A private stream found by styled key or by plain name supplies the PDF font.
                    // Otherwise the installed font is used, embedded when EmbedFonts or
                    // EmbedCompleteFonts is set.
                    if ((m_privateFontStream.ContainsKey(embossFontKey) || m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType))))
                    {
						//if 2010 docx any font is not installed in the system it will rendered from the font stream.
                        embossfont = CreatePdfFont(embossFontKey, charFormat.GetFontNameToRender(scriptType), embossfnt.Size, GetFontStyle(embossfnt.Style));
                    }
                    else
                        embossfont = CreatePdfFont(embossfnt, EmbedFonts || EmbedCompleteFonts, EmbedCompleteFonts, text);
                }
                else
                    embossfont = CreatePdfFont(embossfnt, EmbedFonts || EmbedCompleteFonts, EmbedCompleteFonts, text);
				#endregion

                // The GDI format is converted to a PDF format. Complex-script shaping is on for
                // complex-script runs or when EnableComplexScript is set.
                PdfStringFormat embossformat = this.PDFGraphics.ConvertFormat(format, (charFormat.ComplexScript || EnableComplexScript));
                // When FallbackFonts has entries, GetFallbackPdfFont may replace the chosen font
                // for this text and format.
                if ((this.FallbackFonts != null) && (this.FallbackFonts.Count > 0))
                    embossfont = GetFallbackPdfFont(embossfont, embossfnt, text, scriptType, embossformat);
                PdfBrush embossbrush = new PdfSolidBrush(new PdfColor(System.Drawing.Color.Gray)); //color of the emboss text
                // Unicode text goes through PDFDrawString at a point; other text is drawn into the
                // shifted rectangle.
                if (IsUnicode(text))
                    PDFDrawString(text, embossfont, embossbrush, bounds.X - DEF_EMBOSS_ENGRAVE_FACTOR, bounds.Y - DEF_EMBOSS_ENGRAVE_FACTOR + yPosition, embossformat);
                else
                    this.PDFGraphics.DrawString(text, embossfont, embossbrush, new RectangleF(bounds.X - DEF_EMBOSS_ENGRAVE_FACTOR, bounds.Y - DEF_EMBOSS_ENGRAVE_FACTOR + yPosition, bounds.Width, bounds.Height), embossformat, true);
                // Decoration lines now follow the shifted emboss position, including yPosition.
                bnds = new RectangleF(bounds.X - DEF_EMBOSS_ENGRAVE_FACTOR, bounds.Y - DEF_EMBOSS_ENGRAVE_FACTOR + yPosition, bounds.Width, bounds.Height);
            }
            // The engrave copy follows the same gray, offset pattern as emboss. With a sub- or
            // superscript its size is the rendered size divided by DEF_SCRIPT_FACTOR.
            if (charFormat.Engrave)
            {
                Font engravefnt;
                if (!isSuperSubScript)
                {
                    engravefnt = charFormat.Document.FontSettings.GetFont(charFormat.GetFontNameToRender(scriptType), charFormat.GetFontSizeToRender() / DEF_SCRIPT_FACTOR, charFormat.GetFontToRender(scriptType).Style, scriptType);
                }
                else
                {
                    engravefnt = charFormat.GetFontToRender(scriptType);
                }

                //if any private fonts are loaded then it will True.
                //engravefnt will set another font for handling Font deletion operations
                //Final Aim is to replace exact stream if font renders from another font installed.
                if (!charFormat.GetFontNameToRender(scriptType).Equals(engravefnt.Name, StringComparison.OrdinalIgnoreCase) && m_privateFontStream != null && this.m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType)))
                {
                    engravefnt = this.GetPrivateFont(charFormat.GetFontNameToRender(scriptType), engravefnt.Size, engravefnt.Style);
                }

                PdfStringFormat engraveformat = this.PDFGraphics.ConvertFormat(format, (charFormat.ComplexScript || EnableComplexScript));

                PdfBrush engravebrush = new PdfSolidBrush(new PdfColor(System.Drawing.Color.Gray));
                // In the Unicode branch an installed font is always created with embedding on,
                // whatever EmbedFonts says; the non-Unicode branch follows the embedding settings.
                if (IsUnicode(text))
                {
                    PdfFont engravefont = null;
                    string engraveFontKey = this.GetEmbedFontStyle(charFormat);
                    if (!string.IsNullOrEmpty(engraveFontKey))
                        engraveFontKey = charFormat.GetFontNameToRender(scriptType) + "_" + engraveFontKey;

                    if (this.m_privateFontStream != null)
                    {
                        if ((this.m_privateFontStream.ContainsKey(engraveFontKey) || (this.m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType)))))
                        {
							//if 2010 docx any font is not installed in the system it will rendered from the font stream.
                            engravefont = CreatePdfFont(engraveFontKey, charFormat.GetFontNameToRender(scriptType), engravefnt.Size, GetFontStyle(engravefnt.Style));
                        }
                        else
                            engravefont = CreatePdfFont(engravefnt, true, this.EmbedCompleteFonts, text);
                    }
                    else
                        engravefont = CreatePdfFont(engravefnt, true, this.EmbedCompleteFonts, text);
                    if ((this.FallbackFonts != null) && (this.FallbackFonts.Count > 0))
                        engravefont = this.GetFallbackPdfFont(engravefont, engravefnt, text, scriptType, engraveformat);
                    this.PDFDrawString(text, engravefont, engravebrush, bounds.X - DEF_EMBOSS_ENGRAVE_FACTOR, bounds.Y - DEF_EMBOSS_ENGRAVE_FACTOR, engraveformat);
                }
                else
                {
                    PdfFont engravefont = null;
                    string engraveFontKey = this.GetEmbedFontStyle(charFormat);
                    if (!string.IsNullOrEmpty(engraveFontKey))
                        engraveFontKey = charFormat.GetFontNameToRender(scriptType) + "_" + engraveFontKey;

                    if (this.m_privateFontStream != null)
                    {
                        if ((this.m_privateFontStream.ContainsKey(engraveFontKey) || (this.m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType)))))
                        {
							//if 2010 docx any font is not installed in the system it will rendered from the font stream.
                            engravefont = CreatePdfFont(engraveFontKey, charFormat.GetFontNameToRender(scriptType), engravefnt.Size, GetFontStyle(engravefnt.Style));
                        }
                        else
                            engravefont = CreatePdfFont(engravefnt, this.EmbedFonts || this.EmbedCompleteFonts, this.EmbedCompleteFonts, text);
                    }
                    else
                        engravefont = CreatePdfFont(engravefnt, this.EmbedFonts || this.EmbedCompleteFonts, this.EmbedCompleteFonts, text);


                    if ((this.FallbackFonts != null) && (this.FallbackFonts.Count > 0))
                        engravefont = GetFallbackPdfFont(engravefont, engravefnt, text, scriptType, engraveformat);
                    this.PDFGraphics.DrawString(text, engravefont, engravebrush, new RectangleF(bounds.X - DEF_EMBOSS_ENGRAVE_FACTOR, bounds.Y - DEF_EMBOSS_ENGRAVE_FACTOR, bounds.Width, bounds.Height), engraveformat, true);
                }
                // Decoration lines follow the engrave position including yPosition.
                bnds = new RectangleF(bounds.X - DEF_EMBOSS_ENGRAVE_FACTOR, bounds.Y - DEF_EMBOSS_ENGRAVE_FACTOR + yPosition, bounds.Width, bounds.Height);
            }

			#region Text Drawing

            // The main text is drawn only when IsOwnerParagraphEmpty returns false for this text.
            // Bookmarks and decoration lines below are handled either way.
            if (!IsOwnerParagraphEmpty(text))
            {
                // With no widget the range type is None, which never takes the RTL path.
                CharacterRangeType characterType = ltWidget != null ? ltWidget.CharacterRange : CharacterRangeType.None;
                // An RTL character range always gets the right-to-left flag, whatever the earlier
                // direction decisions were, before DrawRTLText takes over.
                if (characterType == CharacterRangeType.RTL)
                {
                    format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                    this.DrawRTLText(scriptType, characterType, text, charFormat, font, brush, bounds, format);
                }
                else if (IsUnicode(text))
                    this.DrawChineseText(scriptType, characterType, text, charFormat, font, brush, bounds, format);
                else
                {
                    // A right-to-left bidirectional override reverses the characters themselves,
                    // because this path does not apply direction flags of its own.
                    if (charFormat.BiDirectionalOverride == BiDirectionalOverride.RTL && text.Length > 0)
                        ReverseString(ref text);
                    ParagraphLayoutInfo paraLayoutInfo = null;
                    if (ltWidget != null)
                        paraLayoutInfo = ltWidget.Widget.LayoutInfo as ParagraphLayoutInfo;
                    // Small caps are applied to every run except bullet characters of a bulleted
                    // list. Spacing handling is turned on when CharacterSpacing is nonzero.
                    if (charFormat.SmallCaps && !(paraLayoutInfo != null && paraLayoutInfo.CurrentListType == ListType.Bulleted && IsListCharacter))
                        this.DrawSmallCapString(scriptType, characterType, text, charFormat, bounds, font, format, brush, !(charFormat.CharacterSpacing == 0));
                    else
                    {
                        // Subfnt is the run font, or a sub- or superscript sized font from the
                        // font settings when a script position is set.
                        Font Subfnt = null;
                        if (!isSuperSubScript)
                        {
                            Subfnt = charFormat.Document.FontSettings.GetFont(fontName, GetSubSuperScriptFontSize(font), font.Style, scriptType);
                        }
                        else
                        {
                            Subfnt = font;
                        }
                        if (!charFormat.GetFontNameToRender(scriptType).Equals(Subfnt.Name, StringComparison.OrdinalIgnoreCase) && m_privateFontStream != null && this.m_privateFontStream != null && this.m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType)))
                        {
                            Subfnt = this.GetPrivateFont(charFormat.GetFontNameToRender(scriptType), Subfnt.Size, Subfnt.Style);
                        }

                        // Runs with nonzero character spacing are drawn character by character,
                        // except for tab widgets and for paragraph-layout widgets in a bidi
                        // paragraph. With no widget at all, the spacing path is taken.
                        if (charFormat.CharacterSpacing != 0 && (ltWidget == null || (!this.IsTabWidget(ltWidget) && !(this.currParagraph != null && this.currParagraph.ParagraphFormat.Bidi && ltWidget.Widget.LayoutInfo is ParagraphLayoutInfo))))
                            this.DrawStringBasedOnCharSpacing(scriptType, characterType, Subfnt, brush, bounds, text, format, charFormat);
                        else
                        {
							#region Text Clipping

                            PdfFont newFont = null;
                            // Same key rule as for emboss: font name plus "_" plus the style
                            // string, or empty.
                            string unicodeTrueTypeFontKey = this.GetEmbedFontStyle(charFormat);
                            if (!string.IsNullOrEmpty(unicodeTrueTypeFontKey))
                                unicodeTrueTypeFontKey = charFormat.GetFontNameToRender(scriptType) + "_" + unicodeTrueTypeFontKey;

                            //if any private font are loaded then site will enter into the condition.
                            //If given font is installed font ,the site will enter into the condition.
                            //again creation font from the font codition is applied.
                            if (this.m_privateFontStream != null)
                            {
                                // Beyond the embedding settings, a paragraph-layout widget in a
                                // bidi paragraph also forces embedding when an installed font is
                                // used.
                                if ((this.m_privateFontStream.ContainsKey(unicodeTrueTypeFontKey) || (this.m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType)))))
                                {
									//if 2010 docx any font is not installed in the system it will rendered from the font stream.
                                    newFont = CreatePdfFont(unicodeTrueTypeFontKey, charFormat.GetFontNameToRender(scriptType), Subfnt.Size, GetFontStyle(Subfnt.Style));
                                }
                                else
                                    newFont = this.CreatePdfFont(Subfnt, this.EmbedFonts || EmbedCompleteFonts || ((this.currParagraph != null) && (this.currParagraph.ParagraphFormat.Bidi && (ltWidget.Widget.LayoutInfo is ParagraphLayoutInfo))), EmbedCompleteFonts, text);
                            }
                            else
                                newFont = this.CreatePdfFont(Subfnt, this.EmbedFonts || EmbedCompleteFonts || ((this.currParagraph != null) && (this.currParagraph.ParagraphFormat.Bidi && (ltWidget.Widget.LayoutInfo is ParagraphLayoutInfo))), EmbedCompleteFonts, text);

                            PdfStringFormat pdfFormat = this.PDFGraphics.ConvertFormat(format, (charFormat.ComplexScript || EnableComplexScript));
                            // The PDF brush is built from the same colour as the GDI brush created
                            // earlier.
                            PdfBrush brush1 = new PdfSolidBrush((Syncfusion.Pdf.Graphics.PdfColor)color);
							#endregion

                            if ((this.FallbackFonts != null) && (this.FallbackFonts.Count > 0))
                                newFont = GetFallbackPdfFont(newFont, Subfnt, text, scriptType, pdfFormat);
                            // The text is drawn into the run bounds, moved down by yPosition.
                            this.PDFGraphics.DrawString(text, newFont, brush1, new RectangleF(bounds.X, bounds.Y + yPosition, bounds.Width, bounds.Height), pdfFormat, true);
                        }
                        // Both the character-spacing path and the direct path leave bnds at the
                        // drawn position for the decoration lines.
                        bnds = new RectangleF(bounds.X, bounds.Y + yPosition, bounds.Width, bounds.Height);
                    }
                }
            }
            #endregion

            #region Update heading bookmarks collection
            // Heading bookmarks are only collected when the Headings flag is part of
            // ExportBookmarks.
            if ((this.ExportBookmarks & ExportBookmarkType.Headings) != 0)
            {
                if (this.currParagraph != null)
                {
                    if (!this.currParagraph.IsInCell)
                    {
                        WParagraphStyle style = this.currParagraph.ParaStyle as WParagraphStyle;
                        int headingLevel = this.currParagraph.GetHeadingLevel(style, this.currParagraph);
                        // Heading levels 0 to 8 outside table cells qualify. DrawString runs once
                        // per run, so currParagraphIndex makes sure each paragraph adds one
                        // bookmark, at its first drawn run.
                        if (headingLevel >= 0 && headingLevel < 9 && !this.currParagraph.OmitHeadingStyles() && this.currParagraphIndex != this.currParagraph.Index)
                        {
                            // A list heading is prefixed with its list text and a tab. Example:
                            // list text "1." and paragraph text "Scope" give "1.\tScope".
                            string headingText = this.IsListCharacter ? text + "\t" + this.currParagraph.GetDisplayText(this.currParagraph.Items) : this.currParagraph.GetDisplayText(this.currParagraph.Items);
                            Bookmarks.Add(new BookmarkPosition(headingText, DocumentLayouter.PageNumber, bounds, headingLevel));
                            this.currParagraphIndex = this.currParagraph.Index;
                        }
                    }
                }
            }
            #endregion

            // CheckPreOrNextSiblingIsTab may replace charFormat and move bnds so an underline
            // joins an adjacent tab's underline before the line is queued.
            if (isStrikeOrUnderline)
            {
                bool isSameLine = false;
                this.CheckPreOrNextSiblingIsTab(ref charFormat, ref bnds, ltWidget, ref isSameLine);
                AddLineToCollection(text, isSuperSubScript, font, charFormat, bnds, isSameLine, scriptType);
            }

            // The transform and clip are restored so the next run starts clean. IsListCharacter is
            // cleared, so callers must set it again before each list-character call.
            this.ResetTransform();
            if (isTextNeedToClip || clipY > 0)
                this.ResetClip();
            IsListCharacter = false;
        }
		#endregion

        #region Rotation
        /// <summary>
        /// Applies rotation and flips for text in a rotated or flipped textbox or shape. Tight and
        /// Through wrapping never rotate. The angle is reported through rotationAngle even when
        /// scaling or doNotRotateText blocks the transform here.
        /// </summary>
        private void Rotate(float ang, ref bool flipV, ref bool flipH, TextWrappingStyle textWrappingStyle, bool doNotRotateText, bool isNeedToScale, ref float rotationAngle)
        {
            if ((ang != 0 || (ang == 0 && (flipH || flipV))))
            {
                bool isTightOrthrough = (textWrappingStyle == Syncfusion.DocIO.DLS.TextWrappingStyle.Tight || textWrappingStyle == Syncfusion.DocIO.DLS.TextWrappingStyle.Through);
                if (!isTightOrthrough)
                {
                    // Angles above 360 are reduced. Example: 450 becomes 90. 720 becomes 0, and
                    // with no flips that skips rotation altogether.
                    if (ang > 360f)
                        ang %= 360f; //avoid bigger ang
                    if (ang != 0 || flipV || flipH)
                    {
                        // The flags are normalised before use. A vertical flip also sets flipH,
                        // and a horizontal flip alone clears it. These adjusted values go to
                        // SetRotateTransform and back to the caller through ref.
                        if (flipV)
                            flipH = true;
                        else if (flipH)
                            flipH = false;
                        if (!doNotRotateText && !isNeedToScale)
                        {
                            m_rotateTransform = new System.Drawing.RectangleF(m_rotateTransform.X, m_rotateTransform.Y, m_rotateTransform.Width, m_rotateTransform.Height);
                            // The transform is installed only when the text may rotate and no
                            // scaling is pending. RotateAndScaleTransform otherwise combines the
                            // angle with the scale.
                            SetRotateTransform(m_rotateTransform, ang, flipV, flipH);
                        }
                        rotationAngle = ang;
                    }
                }
            }
        }
        #endregion

        #region Other Methods

        /// <summary>
        /// Makes an underline or strikethrough continue across an adjacent tab. It may replace
        /// charFormat with the tab's format and move textBounds. isSameLine is set only when a
        /// matching tab ends where this run begins.
        /// </summary>
        void CheckPreOrNextSiblingIsTab(ref WCharacterFormat charFormat, ref RectangleF textBounds, LayoutedWidget ltWidget, ref bool isSameLine)
        {
            TabsLayoutInfo info = charFormat.OwnerBase is WTextRange ? (charFormat.OwnerBase as WTextRange).m_layoutInfo as TabsLayoutInfo : null;
            if (info != null && info.CurrTabLeader != TabLeader.NoLeader)
            {
                // For a tab with a leader, the line start moves left by the width of one space
                // measured in this run's font.
                SizeF size = MeasureTextRange(charFormat.OwnerBase as WTextRange, " ");
                textBounds.X = textBounds.X - size.Width;
            }
            if (ltWidget != null)
            {
                LayoutedWidget layoutedWidget = ltWidget.Owner;
                // Scans the sibling widgets of the run's owner line. Tabs are considered only when
                // this run has an underline style, and only tabs touching the run's right or left
                // edge, with IsSame given 1, are used.
                for (int i = 0; i < layoutedWidget.ChildWidgets.Count; i++)
                {
                    LayoutedWidget widget = layoutedWidget.ChildWidgets[i];
                    if (widget.Widget.LayoutInfo is WTextRange.LayoutTabInfo && charFormat.UnderlineStyle != UnderlineStyle.None)
                    {
                        if (!IsSame(widget.Bounds.X, textBounds.Right, 1) && !IsSame(widget.Bounds.Right, textBounds.X, 1))
                            continue;
                        WCharacterFormat currentCharFormat = (widget.Widget as WTextRange).CharacterFormat;
                        // Font size has to match only when the run has single or double
                        // strikethrough; otherwise it is treated as matching.
                        bool isSameFontSize = (charFormat.Strikeout || charFormat.DoubleStrike) ? charFormat.GetFontSizeToRender() == currentCharFormat.GetFontSizeToRender() : true;
                        // The tab must share the underline colour, position, underline style and
                        // text colour, and this run must have no sub- or superscript. The first
                        // touching tab that fails stops the search.
                        if (currentCharFormat.UnderlineColor == charFormat.UnderlineColor &&
                            charFormat.Position == currentCharFormat.Position &&
                            currentCharFormat.UnderlineStyle == charFormat.UnderlineStyle &&
                            charFormat.SubSuperScript == SubSuperScript.None &&
                            GetTextColor(currentCharFormat) == GetTextColor(charFormat) && isSameFontSize)
                        {
                            // On a match the tab's format and Y are adopted. A tab after the run
                            // stops the scan without isSameLine; a tab ending at the run's start
                            // sets it and returns.
                            charFormat = currentCharFormat;
                            textBounds.Y = widget.Bounds.Y;
                            if (!IsSame(widget.Bounds.Right, textBounds.X, 1))
                            {
                                break;
                            }
                            isSameLine = true;
                            return;
                        }
                        else
                            break;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Splits the text into one rectangle per space-separated word, keeping Y and height from
        /// textBounds. Returns null when the text has no non-space character.
        /// </summary>
        private List<RectangleF> CalculateTextBounds(string text, RectangleF textBounds, System.Drawing.Font font, StringFormat format, WCharacterFormat charFormat, FontScriptType scriptType)
        {
            WTextRange textRange = charFormat.OwnerBase as WTextRange;
            List<RectangleF> rects = new List<RectangleF>();
            RectangleF textRect = new RectangleF();
            textRect = textBounds;
            string nonSpaceWord = null;
            int spaceCount = 0;

            // Leading spaces move X forward before the first word, and trailing spaces are
            // ignored. Example: "ab  cd" gives [X0, w(ab)] and [X0 + w(ab) + 2 × w(space), w(cd)].
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] != ' ')
                {
                    nonSpaceWord = nonSpaceWord + text[i];

                    if (spaceCount != 0)
                    {
                        // Each pending space adds one space width measured with the English script
                        // type. X moves by the sum, and the count is reset.
                        textRect.Width = 0;
                        for (int j = 0; j < spaceCount; j++)
                        {
                            SizeF spaceSize = MeasureString(" ", font, format, FontScriptType.English);
                            textRect.Width = textRect.Width + spaceSize.Width;
                        }
                        textRect.X = textRect.X + textRect.Width;
                        spaceCount = 0;
                    }
                }
                else if (text[i] == ' ')
                {
                    spaceCount = spaceCount + 1;
                    if (nonSpaceWord != null)
                    {
                        // A word ends at its first following space. It is measured with the run's
                        // script type, stored, and X moves past it.
                        SizeF nonSpaceWordSize = MeasureString(nonSpaceWord, font, format, null, false, scriptType);
                        textRect.Width = nonSpaceWordSize.Width;
                        rects.Add(textRect);
                        textRect.X = textRect.X + textRect.Width;
                        textRect.Width = 0;
                        nonSpaceWord = null;
                    }
                }
            }
            // The last word has no following space, so it is measured and added here.
            if (nonSpaceWord != null) 
            {
                SizeF nonSpaceWordSize = MeasureString(nonSpaceWord, font, format, null, false, scriptType);
                textRect.Width = nonSpaceWordSize.Width;
                rects.Add(textRect);
            }
            if (rects.Count > 0)
                return rects;
            return null;
        }
        #endregion
	}
}
