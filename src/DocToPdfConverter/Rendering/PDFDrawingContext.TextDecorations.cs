using System;
using System.Collections.Generic;
#if NETFULL
using System.Windows.Forms;
#endif
using Syncfusion.Pdf.Graphics;
using System.Drawing;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.Pdf.Graphics.Fonts;
using System.Globalization;
using Syncfusion.Layouting;
using System.Drawing.Text;
using Syncfusion.Office;
using Color = System.Drawing.Color;
using DashStyle = System.Drawing.Drawing2D.DashStyle;
using PointF = System.Drawing.PointF;
using RectangleF = System.Drawing.RectangleF;
using SizeF = System.Drawing.SizeF;
using StringFormat = System.Drawing.StringFormat;
using IOPath = System.IO.Path;
using System.Security.Cryptography;
using System.IO;
using System.Drawing.Drawing2D;
namespace Syncfusion.DocToPdfConverter.Rendering
{
    /// <summary>
    /// Class for DrawingContext.
    /// </summary>
    internal partial class PDFDrawingContext : DocumentLayouter
    {
        #region protected/Public methods
        /// <summary>
        /// Add line to collection.
        /// </summary>        
        private void AddLineToCollection(string text, bool isSubSuperScriptNone, Font font, WCharacterFormat charFormat, RectangleF textBounds,
                bool isSameLine, FontScriptType scriptType)
        {
            Font returnFont = null;
            if (!isSubSuperScriptNone)
                returnFont = charFormat.Document.FontSettings.GetFont(font.Name, (font.Size / DEF_SCRIPT_FACTOR), font.Style, scriptType);
            else
                returnFont = font;

            if (FallbackFonts != null && FallbackFonts.Count > 0 && WordDocument.RenderBaseHelper != null)
                returnFont = WordDocument.RenderBaseHelper.GetFallbackFont(returnFont, text, (charFormat.OwnerBase as WTextRange).ScriptType, charFormat, FallbackFonts, this.FontStreams);

            WCharacterFormat preCharFormat = null;
            StringFormat format = new StringFormat(StringFormat.GenericTypographic);

            format.FormatFlags = StringFormatFlags.MeasureTrailingSpaces;
            format.Trimming = StringTrimming.None;
            RectangleF pre_Bounds = new RectangleF();
            List<RectangleF> lineValue = new List<RectangleF>();
            if (charFormat.UnderlineStyle != UnderlineStyle.None)
            {
                if (underLineValues != null)
                {
                    foreach (WCharacterFormat charFormat1 in underLineValues.Keys)
                        preCharFormat = charFormat1;
                }
                else
                    underLineValues = new Dictionary<WCharacterFormat, List<RectangleF>>();

                if (preCharFormat != null)
                {
                    pre_Bounds = underLineValues[preCharFormat][underLineValues[preCharFormat].Count - 1];

                    if ((charFormat.SubSuperScript == SubSuperScript.SuperScript && preCharFormat.SubSuperScript == SubSuperScript.None)
                        || (charFormat.Position > 0 && preCharFormat.Position == 0))
                    {
                        if (charFormat.UnderlineStyle == UnderlineStyle.Words)
                        {
                            List<RectangleF> textBound = this.CalculateTextBounds(text, textBounds, returnFont, format, charFormat, scriptType);
                            if (textBound != null)
                            {
                                foreach (RectangleF value in textBound)
                                {
                                    if (pre_Bounds.Right >= value.X)
                                    {
                                        pre_Bounds.Width += value.Width;
                                        underLineValues[preCharFormat][underLineValues[preCharFormat].Count - 1] = pre_Bounds;
                                        pre_Bounds = underLineValues[preCharFormat][underLineValues[preCharFormat].Count - 1];
                                    }
                                    else
                                        lineValue.Add(value);
                                }

                                if (lineValue.Count > 0 && !underLineValues.ContainsKey(charFormat))
                                    underLineValues.Add(charFormat, lineValue);
                            }
                        }
                        else if (this.IsSameLine(pre_Bounds.Right, textBounds.X, charFormat, preCharFormat, true) ||
                            this.IsSameLine(pre_Bounds.X, textBounds.Right, charFormat, preCharFormat, true))
                        {
                            pre_Bounds.Width = (textBounds.X + textBounds.Width) - pre_Bounds.X;
                            underLineValues[preCharFormat][underLineValues[preCharFormat].Count - 1] = pre_Bounds;
                        }
                        else if (!underLineValues.ContainsKey(charFormat))
                        {
                            lineValue.Add(textBounds);
                            underLineValues.Add(charFormat, lineValue);
                        }
                    }
                    else if ((charFormat.SubSuperScript == SubSuperScript.None && preCharFormat.SubSuperScript == SubSuperScript.SuperScript)
                        || (charFormat.Position == 0 && preCharFormat.Position > 0))
                    {
                        if (charFormat.UnderlineStyle == UnderlineStyle.Words)
                        {
                            List<RectangleF> textBound = this.CalculateTextBounds(text, textBounds, returnFont, format, charFormat, scriptType);
                            if (textBound != null && !underLineValues.ContainsKey(charFormat))
                                underLineValues.Add(charFormat, textBound);
                        }
                        else if (this.IsSameLine(pre_Bounds.Right, textBounds.X, charFormat, preCharFormat, true) || 
                            this.IsSameLine(pre_Bounds.X, textBounds.Right, charFormat, preCharFormat, true))
                        {
                            pre_Bounds.Width = pre_Bounds.Width + textBounds.Width;                                                        
                            underLineValues.Remove(preCharFormat);
                            lineValue.Add(pre_Bounds);
                            if (!underLineValues.ContainsKey(charFormat))
                                underLineValues.Add(charFormat, lineValue);
                        }
                        else if (!underLineValues.ContainsKey(charFormat))
                        {
                            lineValue.Add(textBounds);
                            underLineValues.Add(charFormat, lineValue);
                        }
                                                    
                    }
                    else
                    {
                        if (isSameLine || IsSameLine(pre_Bounds.Right, textBounds.X, charFormat, preCharFormat, false) 
                            || IsSameLine(pre_Bounds.X, textBounds.Right, charFormat, preCharFormat, false))
                        {
                            if (IsSameLine(pre_Bounds.X, textBounds.Right, charFormat, preCharFormat, false))
                            {
                                pre_Bounds.X = textBounds.X;
                            }
                            pre_Bounds.Width = pre_Bounds.Width + textBounds.Width;
                            if (charFormat.UnderlineStyle == UnderlineStyle.Words)
                            {
                                List<RectangleF> textBound = this.CalculateTextBounds(text, textBounds, returnFont, format, charFormat, scriptType);
                                if (textBound != null && !underLineValues.ContainsKey(charFormat))
                                    underLineValues.Add(charFormat, textBound);
                            }
                            else if (returnFont.Size > preCharFormat.GetFontSizeToRender())
                            {
                                pre_Bounds.Y = textBounds.Y;
                                underLineValues.Remove(preCharFormat);                                
                                lineValue.Add(pre_Bounds);
                                if (!underLineValues.ContainsKey(charFormat))
                                    underLineValues.Add(charFormat, lineValue);
                            }
                            else
                            {
                                lineValue.Add(pre_Bounds);
                                underLineValues[preCharFormat] = lineValue;
                            }
                        }
                        else if (charFormat.UnderlineStyle == UnderlineStyle.Words)
                        {
                            List<RectangleF> textBound = this.CalculateTextBounds(text, textBounds, returnFont, format, charFormat, scriptType);
                            if (textBound != null && !underLineValues.ContainsKey(charFormat))
                                underLineValues.Add(charFormat, textBound);
                        }
                        else if (!underLineValues.ContainsKey(charFormat))
                        {
                            lineValue.Add(textBounds);
                            underLineValues.Add(charFormat, lineValue);
                        }
                    }
                }
                else
                {
                    if (charFormat.UnderlineStyle == UnderlineStyle.Words)
                    {
                        List<RectangleF> textBound = this.CalculateTextBounds(text, textBounds, returnFont, format, charFormat, scriptType);
                        if (textBound != null && !underLineValues.ContainsKey(charFormat))
                            underLineValues.Add(charFormat, textBound);
                    }
                    else if (!underLineValues.ContainsKey(charFormat))
                    {
                        lineValue.Add(textBounds);
                        underLineValues.Add(charFormat, lineValue);
                    }
                }
            }

            preCharFormat = null;
            if (charFormat.Strikeout || charFormat.DoubleStrike)
            {
                if (strikeThroughValues != null)
                {
                    foreach (WCharacterFormat charFormat1 in strikeThroughValues.Keys)
                        preCharFormat = charFormat1;
                }
                else
                    strikeThroughValues = new Dictionary<WCharacterFormat, RectangleF>();

                if (preCharFormat != null && returnFont.Size == preCharFormat.GetFontSizeToRender() && charFormat.Position == preCharFormat.Position
                    && charFormat.SubSuperScript == preCharFormat.SubSuperScript)
                {
                    if (IsSame(strikeThroughValues[preCharFormat].Right, textBounds.X,2))
                    {
                        pre_Bounds = strikeThroughValues[preCharFormat];
                        pre_Bounds.Width += textBounds.Width;
                        strikeThroughValues[preCharFormat] = pre_Bounds;
                        return;
                    }
                }
                if (!strikeThroughValues.ContainsKey(charFormat))
                    strikeThroughValues.Add(charFormat, textBounds);
            }
        }

        /// <summary>
        /// Is the Two values are same node.
        /// </summary>     
        private bool IsSameLine(float boundsRight, float boundsX, WCharacterFormat charFormat, WCharacterFormat preCharFormat, bool isPositionRaisedOrSuperScript)
        {
            if (isPositionRaisedOrSuperScript)
            {
                if (this.IsSame(boundsRight, boundsX,1) &&
                    preCharFormat.UnderlineColor == charFormat.UnderlineColor &&
                    preCharFormat.UnderlineStyle == charFormat.UnderlineStyle &&
                    GetTextColor(preCharFormat) == GetTextColor(charFormat))
                    return true;
            }
            else
            {
                if (this.IsSame(boundsRight, boundsX,1) && preCharFormat.UnderlineColor == charFormat.UnderlineColor &&
                    charFormat.Position == preCharFormat.Position && preCharFormat.UnderlineStyle == charFormat.UnderlineStyle
                    && charFormat.SubSuperScript == SubSuperScript.None && GetTextColor(preCharFormat) == GetTextColor(charFormat))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Is the Two values are same node.
        /// </summary>        
        private bool IsSame(float value1, float value2, int digit)
        {
            if (Math.Round(value1, digit) == Math.Round(value2, digit))
                return true;
            return false;
        }

        /// <summary>
        /// Determines whether the text range has to be drawn with underline or strike through.
        /// </summary>
        private bool HasUnderlineOrStricthrough(WTextRange txtRange, WCharacterFormat charFormat, FontScriptType scriptType)
        {
            bool hasLine = false;
            if (!IsListCharacter && currTextRange != null)
            {
                if (txtRange.CharacterFormat != null)
                {
                    string charStyleName = txtRange.CharacterFormat.CharStyleName;
                    if (!(charStyleName == "Hyperlink") || !IsTOC(txtRange))
                        hasLine = true;
                }
                if (txtRange != null)
                {
                    if (txtRange.Text.Trim(' ') == string.Empty && !(((IWidget)txtRange).LayoutInfo is TabsLayoutInfo)
                        && (charFormat.UnderlineStyle != UnderlineStyle.None || charFormat.GetFontToRender(txtRange.ScriptType).Strikeout))
                    {
                        if (txtRange.NextSibling == null)
                            hasLine = false;
                        else if (txtRange.NextSibling != null)
                        {
                            Entity nextSibling = txtRange.NextSibling as Entity;
                            while (nextSibling is WTextRange && (nextSibling as WTextRange).Text.Trim(' ') == string.Empty
                                && !((nextSibling as WTextRange).m_layoutInfo is TabsLayoutInfo))
                            {
                                nextSibling = nextSibling.NextSibling as Entity;
                                if (nextSibling == null)
                                    break;
                            }
                            if (nextSibling == null || !(nextSibling is WTextRange)
                                || ((nextSibling as WTextRange).Text.Trim(' ') == string.Empty && !((nextSibling as WTextRange).m_layoutInfo is TabsLayoutInfo)))
                            {
                                if (!(nextSibling is InlineContentControl) || !IsContentControlHavingTextRange(nextSibling as InlineContentControl))
                                    hasLine = false;
                            }
                        }
                    }
                }
            }
            else
            {
                if (charFormat.UnderlineStyle != UnderlineStyle.None || charFormat.Strikeout || charFormat.DoubleStrike)
                    hasLine = true;
                if (charFormat.CharStyleName != null && charFormat.CharStyleName.ToLower().Equals("hyperlink"))
                {
                    if ((currTextRange == null || !IsTOC(currTextRange)) && !charFormat.HasKey(7))
                        hasLine = true;
                }
                if (IsListCharacter && currParagraph != null && currParagraph.ListFormat.ListType != ListType.NoList
                    && currParagraph.ListFormat.CurrentListLevel != null)
                {
                    if (currParagraph.ListFormat.CurrentListLevel.CharacterFormat.GetFontToRender(scriptType).Underline)
                        hasLine = true;
                    else if (charFormat.UnderlineStyle != UnderlineStyle.None)
                        hasLine = false;
                }
            }
            return hasLine;
        }

        /// <summary>
        /// Determines whether the inline content control starts with a text range that has text or a tab.
        /// </summary>
        private bool IsContentControlHavingTextRange(InlineContentControl inlineContentControl)
        {
            Entity item = inlineContentControl;
            for (int i = 0; i < inlineContentControl.ParagraphItems.Count; i++)
            {
                item = inlineContentControl.ParagraphItems[i];
                if (item is InlineContentControl)
                    return IsContentControlHavingTextRange(item as InlineContentControl);
                if (!(item is BookmarkStart) && !(item is BookmarkEnd))
                    break;
            }
            WTextRange textRange = item as WTextRange;
            if (textRange != null)
            {
                if (textRange.Text.Trim(' ') != string.Empty || textRange.m_layoutInfo is TabsLayoutInfo)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Creates the pdf font.
        /// </summary>
        /// <param name="styleName">Style of the font.</param>
        /// <param name="fontName">Font Name of the font.</param>
        /// <param name="size">Size of the font.</param>
        /// <param name="style">Style of the font.</param>
        internal PdfFont CreatePdfFont(string styleName, string fontName, float size, PdfFontStyle style)
        {
            Stream fontStream = null;
            string privateFontName = string.Empty;
            if (m_privateFontStream.ContainsKey(styleName))
            {
                privateFontName = styleName;
                fontStream = m_privateFontStream[styleName];
            }
            else if (m_privateFontStream.ContainsKey(fontName))
            {
                privateFontName = fontName;
                fontStream = m_privateFontStream[fontName];
            }
            privateFontName += ";" + size.ToString(CultureInfo.InvariantCulture) + ";" + style.ToString();
            if (fontStream != null && fontStream.CanRead)
            {
                PdfFont font = null;
                if (SubstitutedFonts.ContainsKey(privateFontName))
                    font = SubstitutedFonts[privateFontName];
                else
                {

                    fontStream.Position = 0;
                    byte[] bytes = new byte[fontStream.Length];
                    fontStream.Read(bytes, 0, bytes.Length);
                    MemoryStream stream = new MemoryStream(bytes);
                    font = new PdfTrueTypeFont(stream, size, true, style);
                    SubstitutedFonts.Add(privateFontName, font);
                }
                return font;
            }
            return null;
        }
        
        #region Font Streaming

        /// <summary>
        /// Gets the embed font style.
        /// </summary>
        internal string GetEmbedFontStyle(WCharacterFormat format)
        {
            string str;
            if (format.GetBoldToRender() && format.GetItalicToRender())
                str = "BoldItalic";
            else if (format.GetBoldToRender())
                str = "Bold";
            else if (format.GetItalicToRender())
                str = "Italic";
            else
                str = "Regular";
            return str;
        }

        #endregion

        #endregion

        #region Function
        /// <summary>
        /// Get private fonts.
        /// </summary>
        /// <param name="fontName"></param>
        /// <param name="fontsize"></param>
        /// <param name="style"></param>
        /// <returns></returns>
        private Font GetPrivateFont(string fontName, float fontsize, FontStyle style)
        {
            if (FontNames.ContainsKey(fontName))
                fontName = FontNames[fontName];
            Font font;
            foreach (FontFamily family in PrivateFonts.Families)
            {
                if (family.Name.Equals(fontName, StringComparison.OrdinalIgnoreCase))
                {
                    font = new Font(family, fontsize, style);
                    return font;
                }
            }
            if (string.IsNullOrEmpty(fontName))
                return null;
            return new Font(fontName, fontsize, style);
        }

        /// <summary>
        /// Is tab widget.
        /// </summary>
        /// <param name="ltWidget"></param>
        /// <returns></returns>
        private bool IsTabWidget(LayoutedWidget ltWidget)
        {
            if (ltWidget.Widget is WTextRange)
            {
                if (!((ltWidget.Widget as WTextRange).m_layoutInfo is TabsLayoutInfo))
                    return false;
                else
                    return ((ltWidget.Widget as WTextRange).m_layoutInfo as TabsLayoutInfo).CurrTabLeader == TabLeader.NoLeader;
            }
            else
                return false;
        }

        /// <summary>
        /// Gets the textbox widget.
        /// </summary>
        /// <param name="ltWidget"></param>
        /// <returns></returns>
        private LayoutedWidget GetTextBoxWidget(LayoutedWidget ltWidget)
        {
            LayoutedWidget textBoxWidget = null;
            while (ltWidget != null)
            {
                ltWidget = ltWidget.Owner;
                if (ltWidget != null && ltWidget.Widget is WTextBox)
                {
                    textBoxWidget = ltWidget;
                    break;
                }
            }
            return textBoxWidget;
        }

        /// <summary>
        /// Reverse the text.
        /// </summary>
        /// <param name="text"></param>
        private void ReverseString(ref string text)
        {
            char[] arr = text.ToCharArray();
            string reverseText = string.Empty;
            for (int i = arr.Length - 1; i > -1; i--)
            {
                reverseText += arr[i];
            }
            text = reverseText;
        }

        /// <summary>
        /// Draw Small Cap string
        /// </summary>                
        private void DrawSmallCapString(FontScriptType scriptType, CharacterRangeType characterRangeType, string text, WCharacterFormat charFormat, RectangleF bounds, Font font, 
            StringFormat format, System.Drawing.Brush textBrush,bool isCharacterSpacing)
        {
            Font smallCapsFont = charFormat.Document.FontSettings.GetFont(font.Name, (float)((font.Size * 0.8) > 3 ? (font.Size * 0.8) : 2), font.Style, scriptType);            
            float leftPosition = 0;
            SizeF size = SizeF.Empty;
            float fontAscent = this.GetAscent(font, scriptType);
            fontAscent = (fontAscent > bounds.Height) ? bounds.Height : fontAscent;
            float smallFontAscent = this.GetAscent(smallCapsFont, scriptType);
            smallFontAscent = (smallFontAscent > bounds.Height) ? bounds.Height : smallFontAscent;
            string normalCaps = string.Empty;
            string componentText = string.Empty;
            List<char> characters = new List<char>();
            List<string> strings = new List<string>();
            float textHeight = 0;            
            string fontName = charFormat.GetFontNameToRender(scriptType);            
            if (!IsListCharacter)
            {
                if (fontName == "DIN Offc" || fontName == "DIN OT")
                {
                    if (currParagraph != null)
                    {
                        if (currParagraph.IsContainDinOffcFont())
                            textHeight = bounds.Height * DEF_DINOFFC_TEXT_FACTOR;
                    }
                }
            }
            foreach (char c in text)
            {
                if (char.IsUpper(c) || (!char.IsLetter(c) && !c.Equals(ControlChar.SpaceChar)))
                {
                    if (componentText.Length != 0)
                    {
                        characters.Add('s');
                        strings.Add(componentText.ToUpper());
                        componentText = string.Empty;
                    }                   
                    normalCaps += c.ToString();
                }
                else
                {
                    if (normalCaps.Length != 0)
                    {
                        characters.Add('c');
                        strings.Add(normalCaps);
                        normalCaps = string.Empty;
                    }                    
                    componentText += c.ToString();
                }
            }
            if (componentText.Length != 0)
            {
                characters.Add('s');
                strings.Add(componentText.ToUpper());
                componentText = string.Empty;
            }
            else if (normalCaps.Length != 0)
            {
                characters.Add('c');
                strings.Add(normalCaps);
                normalCaps = string.Empty;                
            }
            for (int i = 0; i < characters.Count; i++)
            {
                if (characters[i] == 'c')
                {
                    size = MeasureString(strings[i], font, format, charFormat, false, true, scriptType);
                    Font font1 = charFormat != null && charFormat.SubSuperScript != SubSuperScript.None ?
                        charFormat.Document.FontSettings.GetFont(font.Name, GetSubSuperScriptFontSize(font), font.Style, scriptType) : font;

                    if (!charFormat.GetFontNameToRender(scriptType).Equals(font1.Name, StringComparison.OrdinalIgnoreCase) && m_privateFontStream != null &&
                        m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType)))
                        font1 = GetPrivateFont(charFormat.GetFontNameToRender(scriptType), font1.Size, font1.Style);
                    if(isCharacterSpacing)
                        DrawStringBasedOnCharSpacing(scriptType, characterRangeType, font1, textBrush, new RectangleF(bounds.X + leftPosition, bounds.Y, size.Width, bounds.Height), strings[i], format, charFormat);                    
                    else
                    {                        
                        PdfFont pdfFont = null;
                        string embeddedFontStyle = this.GetEmbedFontStyle(charFormat);
                        if (!string.IsNullOrEmpty(embeddedFontStyle))
                            embeddedFontStyle = charFormat.GetFontNameToRender(scriptType) + "_" + embeddedFontStyle;
                        if (m_privateFontStream != null)
                        {
                            if ((!string.IsNullOrEmpty(embeddedFontStyle) &&
                                m_privateFontStream.ContainsKey(embeddedFontStyle)) || (!string.IsNullOrEmpty(charFormat.GetFontNameToRender(scriptType)) 
                                && m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType))))
                                pdfFont = CreatePdfFont(embeddedFontStyle, charFormat.GetFontNameToRender(scriptType), font1.Size,
                                    GetFontStyle(font1.Style));
                            else
                                pdfFont = CreatePdfFont(font1, this.EmbedFonts || this.EmbedCompleteFonts, this.EmbedCompleteFonts, text);
                        }
                        else
                            pdfFont = CreatePdfFont(font1, this.EmbedFonts || this.EmbedCompleteFonts, this.EmbedCompleteFonts, text);
                        PdfStringFormat pdfFormat = PDFGraphics.ConvertFormat(format,  charFormat.ComplexScript || this.EnableComplexScript);
                        PdfBrush brush = GetPDFBrush(GetTextColor(charFormat));

                        if (FallbackFonts != null && FallbackFonts.Count > 0)
                            pdfFont = GetFallbackPdfFont(pdfFont, font1, strings[i], scriptType, pdfFormat);
                        
                        PDFGraphics.DrawString(strings[i], pdfFont, brush,
                            new RectangleF(bounds.X + leftPosition, bounds.Y + textHeight, bounds.Width, bounds.Height), pdfFormat, true);
                    }
                    leftPosition += size.Width;
                }
                else
                {
                    size = MeasureString(strings[i].ToLower(), font, format, charFormat, false, true, scriptType);
                    Font font1 = charFormat != null && charFormat.SubSuperScript != SubSuperScript.None ?
                        charFormat.Document.FontSettings.GetFont(smallCapsFont.Name, GetSubSuperScriptFontSize(smallCapsFont), smallCapsFont.Style, scriptType) : smallCapsFont;					
                    if (isCharacterSpacing)
                        DrawStringBasedOnCharSpacing(scriptType, characterRangeType, font1, textBrush, new RectangleF(bounds.X + leftPosition, bounds.Y + (fontAscent - smallFontAscent), size.Width, bounds.Height), strings[i], format, charFormat);
                    else
                    {
                        PdfFont pdfFont = null;
                        string embeddedFontStyle = GetEmbedFontStyle(charFormat);
                        if (!string.IsNullOrEmpty(embeddedFontStyle))
                            embeddedFontStyle = charFormat.GetFontNameToRender(scriptType) + "_" + embeddedFontStyle;
                        if (m_privateFontStream != null)
                        {
                            if ((!string.IsNullOrEmpty(embeddedFontStyle) && m_privateFontStream.ContainsKey(embeddedFontStyle)) ||
                                (!string.IsNullOrEmpty(charFormat.GetFontNameToRender(scriptType)) && m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType))))
                                pdfFont = CreatePdfFont(embeddedFontStyle, charFormat.GetFontNameToRender(scriptType), font1.Size, GetFontStyle(font1.Style));
                            else
                                pdfFont = new PdfTrueTypeFont(font1, true, false, this.EmbedCompleteFonts);
                        }
                        else
                            pdfFont = new PdfTrueTypeFont(font1, true, false, this.EmbedCompleteFonts);
                        PdfStringFormat pdfFormat = PDFGraphics.ConvertFormat(format, charFormat.ComplexScript || this.EnableComplexScript);
                        PdfBrush brush = new PdfSolidBrush(GetTextColor(charFormat));

                        if (FallbackFonts != null && FallbackFonts.Count > 0)
                            pdfFont = GetFallbackPdfFont(pdfFont, font1, strings[i], scriptType, pdfFormat);
                        
                        PDFGraphics.DrawString(strings[i], pdfFont, brush,
                            new RectangleF(bounds.X + leftPosition, bounds.Y + (fontAscent - smallFontAscent) + textHeight, bounds.Width, bounds.Height), pdfFormat, true);
                    }
                    leftPosition += size.Width;
                }
            }
        }

        /// <summary>
        /// Determines whether the text of the layouted widget lies below its row or shape and needs to be clipped.
        /// </summary>
        /// <param name="ltWidget">The layouted widget.</param>
        /// <returns>
        /// 	<c>true</c> if the text needs to be clipped; otherwise, <c>false</c>.
        /// </returns>
        private bool IsTextNeedToClip(LayoutedWidget ltWidget)
        {
            if (ltWidget != null && !ltWidget.Widget.LayoutInfo.IsVerticalText && currParagraph != null)
            {
                if (currParagraph.IsInCell)
                {
                    LayoutedWidget rowWidget = ltWidget.Owner;
                    LayoutedWidget cellWidget = ltWidget.Owner;
                    while (rowWidget != null)
                    {
                        if (!(rowWidget.Widget is WTableRow || rowWidget.Widget is Shape))
                        {
                            if (rowWidget.Widget is WTableCell)
                                cellWidget = rowWidget;
                            rowWidget = rowWidget.Owner;
                        }
                        else
                            break;
                    }
                    if (cellWidget != null && cellWidget.Widget is WTableCell)
                    {
                        bool isMergeStart = (cellWidget.Widget.LayoutInfo is CellLayoutInfo) ? (cellWidget.Widget.LayoutInfo as CellLayoutInfo).IsRowMergeStart : false;
                        if (!isMergeStart && rowWidget != null && rowWidget.Widget is WTableRow)
                        {
                            RectangleF bounds = ltWidget.Bounds;
                            return Math.Round(bounds.Y, 2) >= Math.Round(rowWidget.Bounds.Bottom, 2);
                        }
                    }
                    if (rowWidget != null && rowWidget.Widget is Shape)
                    {
                        RectangleF bounds = ltWidget.Bounds;
                        return Math.Round(bounds.Y, 2) >= Math.Round((rowWidget.Widget as Shape).TextLayoutingBounds.Bottom, 2);
                    }
                    else if (rowWidget != null && rowWidget.Widget is ChildShape)
                    {
                        RectangleF bounds = ltWidget.Bounds;
                        return Math.Round(bounds.Y, 2) >= Math.Round((rowWidget.Widget as ChildShape).TextLayoutingBounds.Bottom, 2);
                    }
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Determines whether the widget need to clip or not using the XPosition.
        /// </summary>
        /// <param name="ltWidget">The layouted widget.</param>
        /// <param name="clipWidth">The clip width.</param>        
        /// <param name="bounds">The bounds of the widget.</param>
        /// <returns>
        /// 	<c>true</c> if the widget need to clip; otherwise, <c>false</c>.
        /// </returns>
        private bool IsWidgetNeedToClipBasedOnXPosition(LayoutedWidget ltWidget, ref float clipWidth, RectangleF bounds)
        {
            float clipXPosition = -1;
            if (ltWidget != null && !ltWidget.Widget.LayoutInfo.IsVerticalText && currParagraph != null)
            {
                LayoutedWidget owner = ltWidget.Owner;
                WTextBox texBox = (owner.Widget is Entity) ? GetBaseEntity((owner.Widget as Entity)) as WTextBox : null;
                if (currParagraph.IsInCell)
                {
                    LayoutedWidget cellWidget = ltWidget.Owner;
                    while (owner != null)
                    {
                        if (!(owner.Widget is WTableRow))
                        {
                            if (owner.Widget is WTableCell)
                                cellWidget = owner;
                            owner = owner.Owner;
                        }
                        else
                            break;
                    }
                    if (cellWidget != null && cellWidget.Widget is WTableCell)
                    {
                        RectangleF cellBounds = cellWidget.Bounds;
                        clipXPosition = cellBounds.Right;
                    }
                }
                else if (this.currParagraph.OwnerTextBody.Owner is Shape)
                {
                    RectangleF shapeBounds = (this.currParagraph.OwnerTextBody.Owner as Shape).TextLayoutingBounds;
                    clipXPosition = shapeBounds.Right;
                }
                else if (texBox != null)
                {
                    RectangleF cellBounds = texBox.TextLayoutingBounds;
                    clipXPosition = cellBounds.Right;
                    if (texBox.TextBoxFormat.Width > 0)
                    {
                        clipXPosition += texBox.TextBoxFormat.InternalMargin.Right;
                    }
                }
                else if (currParagraph.ParagraphFormat.IsInFrame())
                {
                    clipXPosition = bounds.Right;
                }
                else
                {
                    Entity ownerBase = GetBaseEntity(currParagraph as Entity);

                    while (owner != null)
                    {
                        if (owner.Widget is WSection)
                            break;
                        else if (owner.Widget is Syncfusion.Layouting.SplitWidgetContainer)
                        {
                            if ((owner.Widget as SplitWidgetContainer).RealWidgetContainer is WSection)
                                break;
                        }
                        owner = owner.Owner;
                    }
                    if (owner != null && ownerBase is WSection && (ownerBase as WSection).Columns.Count > 1)
                    {
                        int index = this.GetColumnIndex((ownerBase as WSection), owner.Bounds);
                        if (index != (ownerBase as WSection).Columns.Count - 1)
                            clipXPosition = owner.Bounds.X + (ownerBase as WSection).Columns[index].Width + (ownerBase as WSection).Columns[index].Space / 2;
                        ParagraphLayoutInfo info = (currParagraph as IWidget).LayoutInfo as ParagraphLayoutInfo;
                        float indentation = info.Margins.Left + info.Margins.Right + ((info.IsFirstLine) ? info.FirstLineIndent : 0);
                        clipXPosition = (clipXPosition > 0 && owner.Bounds.X + indentation > clipXPosition) ? -1 : clipXPosition;
                    }
                }
            }
            if (clipXPosition > 0 && bounds.X > clipXPosition)
                return true;
            else if (clipXPosition > 0 && bounds.Right > clipXPosition)
                clipWidth = clipXPosition - bounds.X;
            return false;
        }

        /// <summary>
        /// Gets the column index.
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="sectionBounds">The section bounds.</param>
        /// <returns></returns>
        public int GetColumnIndex(WSection section, RectangleF sectionBounds)
        {
            int columnIndex = 0;
            //Initializes the X Position with the page left margin.
            float xPosition = m_pageMarginLeft;
            //loop for calculating the column index of the current column.
            for (int i = 0; i < section.Columns.Count; i++)
            {
                xPosition += section.Columns[i].Width;
                if (sectionBounds.X < xPosition)
                {
                    columnIndex = i;
                    break;
                }
                //To Add next column space
                xPosition += section.Columns[i].Space;
            }
            return columnIndex;
        }

        #endregion
    }
}
