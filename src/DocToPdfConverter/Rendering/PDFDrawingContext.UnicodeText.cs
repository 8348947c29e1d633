/*
 * Draws a text run into the PDF graphics by splitting mixed-script text into runs that each get
 * their own font. DrawChineseText is the entry point for CJK runs. It first handles the
 * character-spacing and small-caps cases, then splits the text by IsUnicodeText, draws one kind of
 * run with a fallback font and hands the other kind to DrawUnicodeText. DrawUnicodeText splits
 * again at code 0xFF, draws the high characters itself and passes the lower ones to
 * DrawUnicodeString. Each splitter draws its pending run when the other kind starts and advances
 * bounds.X by the run's measured width, so the runs sit side by side.
 */
using System;
using Syncfusion.DocIO.DLS.Rendering;
using System.Drawing;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.DocIO.DLS;
using Syncfusion.Office;
using Syncfusion.OfficeChart;
using Syncfusion.OfficeChart.Implementation;
using Syncfusion.DocIO;

namespace Syncfusion.DocToPdfConverter.Rendering
{
    internal partial class PDFDrawingContext : DocumentLayouter
    {
        /// <summary>
        ///  Draws chinese text. This method include implementation for adding space between characters.
        /// </summary>
        private void DrawChineseText(FontScriptType scriptType, CharacterRangeType characterRangeType, string text, WCharacterFormat charFormat, Font font, Brush textBrush, RectangleF bounds, StringFormat format)
        {
            // Zero-width joiners are stripped before anything is measured, so a run made only of
            // them returns here without drawing anything.
            text = text.Replace(Zero_Width_Joiner.ToString(), "");
            if (text.Length == 0)
                return;
            Font alterFont;
            // With non-zero character spacing, the per-run splitting below is skipped entirely.
            // Small caps go to DrawSmallCapString, with its last flag true unlike every other call
            // in this file, and all other text goes to DrawStringBasedOnCharSpacing.
            if (charFormat.CharacterSpacing != 0)
            {
                if (charFormat != null && charFormat.SmallCaps)
                {
                    DrawSmallCapString(scriptType, characterRangeType, text, charFormat, bounds, font, format, textBrush, true);
                    return;
                }
                // Sub- or superscript text uses a font of the same name and style at the size
                // GetSubSuperScriptFontSize gives; otherwise the incoming font is used unchanged.
                alterFont = (charFormat != null && charFormat.SubSuperScript != Syncfusion.DocIO.DLS.SubSuperScript.None) ? charFormat.Document.FontSettings.GetFont(font.Name, GetSubSuperScriptFontSize(font), font.Style, scriptType) : font;

                DrawStringBasedOnCharSpacing(scriptType, characterRangeType, alterFont, textBrush, bounds, text, format, charFormat);
                return;
            }

            char[] chars = text.ToCharArray();
            // These hold the pending run of each kind. Null, not empty, means nothing is pending,
            // and the flush checks below test for exactly that.
            string unicodeText = null;
            string chiniseText = null;
            //New Font for Arial and Times New Roman to get fallback support for Chinese, Japanese and Korean characters
            Font newFont = font;
            //Arial and Times New Roman does not support Chinese, Japanese and Korean characters, so changed here to 'Arial Unicode MS, which supports all kind.
            if (newFont.Name == "Arial" || newFont.Name == "Times New Roman" || newFont.Name == "Trebuchet MS")
                newFont = charFormat.Document.FontSettings.GetFont("Arial Unicode MS", newFont.Size, newFont.Style, scriptType);
            //for DIN OFFC Font
            float yPos = 0.0f;
            // For DIN Offc and DIN OT, the text is pushed down by DEF_DINOFFC_TEXT_FACTOR times
            // the bounds height, but only when the current paragraph contains such a font and this
            // is not a list character. The same rule is repeated in DrawUnicodeText and
            // DrawUnicodeString.
            string rangeOfFont = charFormat.GetFontNameToRender(scriptType);
            if (!IsListCharacter)
            {
                if (rangeOfFont == "DIN Offc" || rangeOfFont == "DIN OT")
                {
                    if (currParagraph != null && currParagraph.IsContainDinOffcFont())
                    {
                        yPos = bounds.Height * DEF_DINOFFC_TEXT_FACTOR;
                    }
                }
            }
            // Complex-script formatting keeps the incoming font; otherwise GetDefaultFont may
            // replace it for this script type. newFont was already derived from the font before
            // this replacement.
            if (!charFormat.ComplexScript)
                font = GetDefaultFont(scriptType, font, charFormat);
            float chineseSize = 0;
            // The ascents of the run font and the fallback font are compared below to line up the
            // baselines of the two kinds of run.
            float cjkFontAscent = GetAscent(font, scriptType);
            float unicodeFontAscent = GetAscent(newFont, scriptType);
            float yPosition = 0;
            float yposVariation = 0;
            // Splitting only happens when the fallback font differs by name from the run font and
            // IsUnicodeText holds for the whole string. Otherwise the whole text goes to
            // DrawUnicodeText in one call.
            bool isUnicodeText = font.Name != newFont.Name && IsUnicodeText(text);
            if (isUnicodeText)
            {
                // The run with the smaller ascent is shifted to match baselines. Example: fallback
                // ascent 12 and run-font ascent 9 give yPosition 3, so original-font runs are
                // drawn 3 lower. With the values reversed, yposVariation 3 lifts fallback runs 3
                // higher. Equal ascents leave both at zero.
                if (unicodeFontAscent > cjkFontAscent)
                    yPosition = unicodeFontAscent - cjkFontAscent;
                if (cjkFontAscent > unicodeFontAscent)
                    yposVariation = cjkFontAscent - unicodeFontAscent;
                for (int i = 0; i < chars.Length; i++)
                {
                    // Characters IsUnicodeText rejects extend the original-font run. Reaching one
                    // closes the pending fallback run, which is drawn first at the current X.
                    if (!IsUnicodeText(chars[i].ToString()))
                    {
                        chiniseText += chars[i];
                        if (unicodeText != null)
                        {
                            // The pending run is measured with the fallback font that draws it;
                            // that width moves bounds.X after drawing, so the next run starts
                            // where this one ends.
                            SizeF unicodeSize = MeasureString(unicodeText, newFont, format, charFormat, false, true, scriptType);
                            chineseSize = unicodeSize.Width;
                            // The small caps branch draws only the pending run with the fallback
                            // font.
                            if (charFormat != null && charFormat.SmallCaps)
                                DrawSmallCapString(scriptType, characterRangeType, unicodeText, charFormat, new RectangleF(new PointF(bounds.X, bounds.Y - yposVariation), bounds.Size), newFont, format, textBrush, false);
                            else
                            {
                                //Draws the string in the graphics
                                Font internalNewFont = (charFormat != null && charFormat.SubSuperScript != Syncfusion.DocIO.DLS.SubSuperScript.None) ? charFormat.Document.FontSettings.GetFont(newFont.Name, GetSubSuperScriptFontSize(newFont), newFont.Style, scriptType) : newFont;
                                // If the rendered font name differs from the chosen font and the
                                // private font stream holds that name, the private font replaces
                                // the chosen one.
                                if (!charFormat.GetFontNameToRender(scriptType).Equals(internalNewFont.Name, StringComparison.OrdinalIgnoreCase)
                                                && m_privateFontStream != null && m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType)))
                                    internalNewFont = GetPrivateFont(charFormat.GetFontNameToRender(scriptType), internalNewFont.Size, internalNewFont.Style);
                                PdfFont pdfFont = null;
                                // GetEmbedFontStyle yields a style suffix; when it is non-empty,
                                // the lookup key becomes the rendered name, an underscore and the
                                // suffix (name Calibri with suffix S gives Calibri_S). A stream
                                // entry matching that key or the plain rendered name builds the
                                // PdfFont from the private stream; otherwise the Font itself is
                                // converted with EmbedCompleteFonts and the run text.
                                string subSetFontName = GetEmbedFontStyle(charFormat);
                                if (!string.IsNullOrEmpty(subSetFontName))
                                {
                                    subSetFontName = charFormat.GetFontNameToRender(scriptType) + "_" + subSetFontName;
                                }
                                if (m_privateFontStream != null)
                                {
                                    if (m_privateFontStream.ContainsKey(subSetFontName) || m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType)))
                                    {
                                        pdfFont = CreatePdfFont(subSetFontName, charFormat.GetFontNameToRender(scriptType), internalNewFont.Size, GetFontStyle(internalNewFont.Style));
                                    }
                                    else
                                    {
                                        pdfFont = CreatePdfFont(internalNewFont, true, EmbedCompleteFonts, unicodeText);
                                    }
                                }
                                else
                                {
                                    pdfFont = CreatePdfFont(internalNewFont, true, EmbedCompleteFonts, unicodeText);    
                                }
                                // The colour comes from GetTextColor for the character format; the
                                // textBrush parameter is only forwarded to the small-caps and
                                // helper calls.
                                PdfBrush brush = new PdfSolidBrush(GetTextColor(charFormat));
                                // The format conversion is told to apply complex script when
                                // either the character format or the EnableComplexScript setting
                                // asks for it.
                                PdfStringFormat stringFormat = PDFGraphics.ConvertFormat(format, charFormat.ComplexScript || EnableComplexScript);
                                // Configured fallback fonts get a final chance to replace the
                                // PdfFont, based on this run's text.
                                if (FallbackFonts != null && FallbackFonts.Count > 0)
                                {
                                    pdfFont = GetFallbackPdfFont(pdfFont, internalNewFont, unicodeText, scriptType, stringFormat);
                                }
                                // The y position combines the DIN offset with the upward baseline
                                // shift for fallback runs.
                                PDFDrawString(unicodeText, pdfFont, brush, bounds.X, bounds.Y + yPos - yposVariation, stringFormat);
                            }
                            // bounds.X advances in both branches, the small-caps one included, by
                            // the width measured with newFont.
                            bounds.X += chineseSize;
                            // Resetting to null lets the next fallback character start a new run
                            // and tells the end-of-loop check that nothing is pending.
                            unicodeText = null;
                        }
                    }
                    else
                    {
                        // Characters IsUnicodeText accepts extend the fallback run. A pending
                        // original-font run is drawn first through DrawUnicodeText, which may
                        // split it again, lowered by yPosition.
                        unicodeText += chars[i];
                        if (chiniseText != null)
                        {
                            // This run is measured with font rather than newFont, because
                            // DrawUnicodeText draws it with that font.
                            chineseSize = MeasureString(chiniseText, font, format, charFormat, false, true, scriptType).Width;
                            DrawUnicodeText(scriptType, characterRangeType, chiniseText, charFormat, font, textBrush, new RectangleF(bounds.X, bounds.Y + yPosition, bounds.Width, bounds.Height), format);
                            bounds.X += chineseSize;
                            chiniseText = null;
                        }
                    }
                }
                // For non-empty text exactly one run is pending here, since every character closes
                // the run of the other kind. A trailing fallback run is drawn the same way as
                // inside the loop, and X is not advanced because nothing follows it.
                if (unicodeText != null)
                {
                    if (charFormat != null && charFormat.SmallCaps)
                        DrawSmallCapString(scriptType, characterRangeType, unicodeText, charFormat, new RectangleF(new PointF(bounds.X, bounds.Y - yposVariation), bounds.Size), newFont, format, textBrush, false);
                    else
                    {
                        //Draws the string in the graphics
                        Font internalNewFont = (charFormat != null && charFormat.SubSuperScript != Syncfusion.DocIO.DLS.SubSuperScript.None) ? charFormat.Document.FontSettings.GetFont(newFont.Name, GetSubSuperScriptFontSize(newFont), newFont.Style, scriptType) : newFont;

                        PdfFont pdfFont = null;
                        string subSetFontName = GetEmbedFontStyle(charFormat);
                        if (!string.IsNullOrEmpty(subSetFontName))
                        {
                            subSetFontName = charFormat.GetFontNameToRender(scriptType) + "_" + subSetFontName;
                        }
                        if (m_privateFontStream != null)
                        {
                            if (m_privateFontStream.ContainsKey(subSetFontName) || m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType)))
                            {
                                pdfFont = CreatePdfFont(subSetFontName, charFormat.GetFontNameToRender(scriptType), internalNewFont.Size, GetFontStyle(internalNewFont.Style));
                            }
                            else
                            {
                                pdfFont = CreatePdfFont(internalNewFont, true, EmbedCompleteFonts, unicodeText);
                            }
                        }
                        else
                        {
                            pdfFont = CreatePdfFont(internalNewFont, true, EmbedCompleteFonts, unicodeText);
                        }
                        PdfBrush brush = new PdfSolidBrush(GetTextColor(charFormat));
                        PdfStringFormat stringFormat = PDFGraphics.ConvertFormat(format, charFormat.ComplexScript || EnableComplexScript);
                        if (FallbackFonts != null && FallbackFonts.Count > 0)
                        {
                            pdfFont = GetFallbackPdfFont(pdfFont, internalNewFont, unicodeText, scriptType, stringFormat);
                        }
                        PDFDrawString(unicodeText, pdfFont, brush, bounds.X, bounds.Y + yPos - yposVariation, stringFormat);
                    }
                }
                else
                {
                    // Otherwise the trailing original-font run goes to DrawUnicodeText with the
                    // same downward baseline shift.
                    if (chiniseText != null)
                        DrawUnicodeText(scriptType, characterRangeType, chiniseText, charFormat, font, textBrush, new RectangleF(bounds.X, bounds.Y + yPosition, bounds.Width, bounds.Height), format);
                }
            }
            else
            {
                // When no split is needed, everything goes to DrawUnicodeText with unchanged
                // bounds, so no ascent correction is applied.
                DrawUnicodeText(scriptType, characterRangeType, text, charFormat, font, textBrush, bounds, format);
            }
        }

        /// <summary>
        /// Draws at a point: the rectangle has zero size, so callers position each run through x
        /// and y and advance X themselves.
        /// </summary>
        void PDFDrawString(string text, PdfFont font, PdfBrush brush, float x, float y, PdfStringFormat stringFormat)
        {
            PointF location = new PointF(x, y);
            SizeF size = new SizeF(0, 0);
            PDFGraphics.DrawString(text, font, brush, new RectangleF(location, size), stringFormat, true);
        }

        /// <summary>
        /// Returns true when every character is '★', and also for an empty string, because the loop
        /// never runs. The first other character returns false. Example: "★★" gives true, "★a"
        /// gives false.
        /// </summary>
        private bool IsInvalidCharacter(string text)
        {
            bool hasChar = true;
            foreach (char chr in text)
            {
                if (chr == '★')
                {
                    hasChar = true;
                    continue;
                }
                else
                    return hasChar = false;
            }
            return hasChar;
        }

        /// <summary>
        /// Draws the unicode text.
        /// </summary>
        private void DrawUnicodeText(FontScriptType scriptType, CharacterRangeType characterRangeType, string text, WCharacterFormat charFormat, Font font, Brush textBrush, RectangleF bounds, StringFormat format)
        {
            char[] chars = text.ToCharArray();
            string unicodeText = null;
            string chineseText = null;
            // newFont starts as font. Once it is switched to Arial Unicode MS below, it stays
            // switched for the later high runs in this call, though the trailing high run after
            // the loop is drawn with font.
            Font newFont = font;
            float chineseSize = 0;
            //for DIN OFFC Font
            float yPos = 0.0f;
            string rangeOfFont = charFormat.GetFontNameToRender(scriptType);
            if (!IsListCharacter)
            {
                if (rangeOfFont == "DIN Offc" || rangeOfFont == "DIN OT")
                {
                    if (currParagraph != null && currParagraph.IsContainDinOffcFont())
                    {
                        yPos = bounds.Height * DEF_DINOFFC_TEXT_FACTOR;
                    }
                }
            }
            // Characters below 0xFF, such as 'a' or 'é' (0xE9), collect in unicodeText and go to
            // DrawUnicodeString; 0xFF and above collect in chineseText and are drawn here. Example
            // "ab中c": at '中', "ab" is drawn and X advances; at 'c', "中" is drawn; after the loop,
            // "c" is drawn.
            for (int i = 0; i < chars.Length; i++)
            {
                if (chars[i] < 0xff)
                {
                    unicodeText += chars[i];
                    if (chineseText != null)
                    {
                        //To change the Arial to Arial Unicode MS, since Arial does not support these characters.
                        if (newFont.Name == "Arial" && IsInvalidCharacter(chineseText))
                        {
                            // Arial is switched to Arial Unicode MS only for runs made entirely of
                            // '★'; a run containing any other character keeps Arial.
                            newFont = charFormat.Document.FontSettings.GetFont("Arial Unicode MS", newFont.Size, newFont.Style, scriptType);
                        }
                        // High runs are measured with newFont, so the X advance matches the font
                        // that draws them.
                        SizeF chineseTextSize = MeasureString(chineseText, newFont, format, charFormat, false, true, scriptType);
                        chineseSize = chineseTextSize.Width;
                        // Small caps are delegated with the run's own bounds, without the DIN
                        // offset.
                        if (charFormat.SmallCaps)
                            DrawSmallCapString(scriptType, characterRangeType, chineseText, charFormat, bounds, newFont, format, textBrush, false);
                        else
                        {
                            //Draws the string in the graphics
                            Font internalNewFont = (charFormat != null && charFormat.SubSuperScript != Syncfusion.DocIO.DLS.SubSuperScript.None) ? charFormat.Document.FontSettings.GetFont(newFont.Name, GetSubSuperScriptFontSize(newFont), newFont.Style, scriptType) : newFont;
                            // For bold Arial Narrow, non-breaking spaces are drawn as ordinary
                            // spaces.
                            if (internalNewFont.Name == "Arial Narrow" && internalNewFont.Style == FontStyle.Bold)
                            {
                                chineseText = chineseText.Replace(ControlChar.NonBreakingSpaceChar, ControlChar.SpaceChar);
                            }
                            if (!charFormat.GetFontNameToRender(scriptType).Equals(internalNewFont.Name, StringComparison.OrdinalIgnoreCase)
                                            && m_privateFontStream != null && m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType)))
                                internalNewFont = GetPrivateFont(charFormat.GetFontNameToRender(scriptType), internalNewFont.Size, internalNewFont.Style);
                            PdfFont pdfFont = null;
                            string subSetFontName = GetEmbedFontStyle(charFormat);
                            if (!string.IsNullOrEmpty(subSetFontName))
                            {
                                subSetFontName = charFormat.GetFontNameToRender(scriptType) + "_" + subSetFontName;
                            }
                            if (m_privateFontStream != null)
                            {
                                if (m_privateFontStream.ContainsKey(subSetFontName) || m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType)))
                                {
                                    pdfFont = CreatePdfFont(subSetFontName, charFormat.GetFontNameToRender(scriptType), internalNewFont.Size, GetFontStyle(internalNewFont.Style));
                                }
                                else
                                {
                                    pdfFont = CreatePdfFont(internalNewFont, true, EmbedCompleteFonts, text);
                                }
                            }
                            else
                            {
                                pdfFont = CreatePdfFont(internalNewFont, true, EmbedCompleteFonts, text);
                            }
                            PdfBrush brush = new PdfSolidBrush(GetTextColor(charFormat));
                            PdfStringFormat stringFormat = PDFGraphics.ConvertFormat(format, charFormat.ComplexScript || EnableComplexScript);
                            if (FallbackFonts != null && FallbackFonts.Count > 0)
                            {
                                pdfFont = GetFallbackPdfFont(pdfFont, internalNewFont, chineseText, scriptType, stringFormat);
                            }
                            // The y position adds only the DIN offset; any baseline shift has
                            // already been applied to bounds by the caller.
                            PDFDrawString(chineseText, pdfFont, brush, bounds.X, bounds.Y + yPos, stringFormat);
                        }
                        bounds.X += chineseSize;
                        chineseText = null;
                    }
                }
                else
                {
                    // A high character closes any pending low run before extending the high one.
                    chineseText += chars[i];
                    if (unicodeText != null)
                    {
                        SizeF chineseTextSize = MeasureString(unicodeText, font, format, charFormat, false, true, scriptType);
                        chineseSize = chineseTextSize.Width;
                        // The box passed down is exactly as wide as the run's measured width,
                        // starting at the current X.
                        DrawUnicodeString(scriptType, characterRangeType, unicodeText, charFormat, font, textBrush, new RectangleF(bounds.X, bounds.Y, chineseSize, bounds.Height), format);
                        bounds.X += chineseSize;
                        unicodeText = null;
                    }
                }
            }
            // For non-empty text exactly one run is pending after the loop. A trailing high run is
            // drawn with the original font, with the same DIN offset and font selection as inside
            // the loop.
            if (chineseText != null)
            {
                if (charFormat.SmallCaps)
                    DrawSmallCapString(scriptType, characterRangeType, chineseText, charFormat, bounds, font, format, textBrush, false);
                else
                {
                    //Draws the string in the graphics
                    Font internalNewFont = (charFormat != null && charFormat.SubSuperScript != Syncfusion.DocIO.DLS.SubSuperScript.None) ? charFormat.Document.FontSettings.GetFont(font.Name, GetSubSuperScriptFontSize(font), font.Style, scriptType) : font;

                    if (internalNewFont.Name == "Arial Narrow" && internalNewFont.Style == FontStyle.Bold)
                    {
                        chineseText = chineseText.Replace(ControlChar.NonBreakingSpaceChar, ControlChar.SpaceChar);
                    }
                    PdfFont pdfFont = null;
                    string subSetFontName = GetEmbedFontStyle(charFormat);
                    if (!string.IsNullOrEmpty(subSetFontName))
                    {
                        subSetFontName = charFormat.GetFontNameToRender(scriptType) + "_" + subSetFontName;
                    }
                    if (m_privateFontStream != null)
                    {
                        if (m_privateFontStream.ContainsKey(subSetFontName) || m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType)))
                        {
                            pdfFont = CreatePdfFont(subSetFontName, charFormat.GetFontNameToRender(scriptType), internalNewFont.Size, GetFontStyle(internalNewFont.Style));
                        }
                        else
                        {
                            pdfFont = CreatePdfFont(internalNewFont, true, EmbedCompleteFonts, chineseText);
                        }
                    }
                    else
                    {
                        pdfFont = CreatePdfFont(internalNewFont, true, EmbedCompleteFonts, chineseText);
                    }
                    PdfBrush brush = new PdfSolidBrush(GetTextColor(charFormat));
                    PdfStringFormat stringFormat = PDFGraphics.ConvertFormat(format, charFormat.ComplexScript || EnableComplexScript);
                    if (FallbackFonts != null && FallbackFonts.Count > 0)
                    {
                        pdfFont = GetFallbackPdfFont(pdfFont, internalNewFont, chineseText, scriptType, stringFormat);
                    }
                    PDFDrawString(chineseText, pdfFont, brush, bounds.X, bounds.Y + yPos, stringFormat);
                }
            }
            else
            {
                // A trailing low run goes to DrawUnicodeString; X is not advanced because nothing
                // follows it.
                if (unicodeText != null)
                {
                    chineseSize = MeasureString(unicodeText, font, format, charFormat, false, true, scriptType).Width;
                    DrawUnicodeString(scriptType, characterRangeType, unicodeText, charFormat, font, textBrush, new RectangleF(bounds.X, bounds.Y, chineseSize, bounds.Height), format);
                }
            }
        }


        /// <summary>
        /// Draws the Unicode string for per word basis.
        /// </summary>        
        internal void DrawUnicodeString(FontScriptType scriptType, CharacterRangeType characterRangeType, string text, WCharacterFormat charFormat, Font font, Brush textBrush, RectangleF bounds, StringFormat format)
        {
            //for DIN OFFC Font
            float yPos = 0.0f;
            // The DIN Offc offset is computed exactly as in the two splitting methods and moves
            // the drawing rectangle down.
            string rangeOfFont = charFormat.GetFontNameToRender(scriptType);
            if (!IsListCharacter)
            {
                if (rangeOfFont == "DIN Offc" || rangeOfFont == "DIN OT")
                {
                    if (currParagraph != null && currParagraph.IsContainDinOffcFont())
                    {
                        yPos = bounds.Height * DEF_DINOFFC_TEXT_FACTOR;
                    }
                }
            }
            // Small caps return before the DIN offset is applied and receive the original bounds
            // and font.
            if (charFormat != null && charFormat.SmallCaps)
            {
                DrawSmallCapString(scriptType, characterRangeType, text, charFormat, bounds, font, format, textBrush, false);
                return;
            }
            //Draws the string in the graphics
            Font newFont = (charFormat != null && charFormat.SubSuperScript != Syncfusion.DocIO.DLS.SubSuperScript.None) ? charFormat.Document.FontSettings.GetFont(font.Name, GetSubSuperScriptFontSize(font), font.Style, scriptType) : font;
            // For bold Arial Narrow, non-breaking spaces are replaced by ordinary spaces before
            // the font is built from the text.
            if (newFont.Name == "Arial Narrow" && newFont.Style == FontStyle.Bold)
            {
                text = text.Replace(ControlChar.NonBreakingSpaceChar, ControlChar.SpaceChar);
            }
            // The private-font swap here checks PrivateFonts and HasPrivateFont, whereas the other
            // methods check m_privateFontStream.
            if (charFormat != null && !charFormat.GetFontNameToRender(scriptType).Equals(newFont.Name, StringComparison.OrdinalIgnoreCase)
                            && PrivateFonts != null && this.HasPrivateFont(charFormat.GetFontNameToRender(scriptType)))
                newFont = GetPrivateFont(charFormat.GetFontNameToRender(scriptType), newFont.Size, newFont.Style);
            // Unlike PDFDrawString, the rectangle keeps the caller's width and height and is only
            // shifted down by the DIN offset.
            RectangleF relativeBounds = new RectangleF(bounds.X, bounds.Y + yPos, bounds.Width, bounds.Height);
            PdfFont pdfFont = null;
            string subSetFontName = GetEmbedFontStyle(charFormat);
            if (!string.IsNullOrEmpty(subSetFontName))
            {
                subSetFontName = charFormat.GetFontNameToRender(scriptType) + "_" + subSetFontName;
            }
            // Each stream key is checked only when it is non-empty, so a missing suffix or
            // rendered name falls through to converting newFont.
            if (m_privateFontStream != null && ((!string.IsNullOrEmpty(subSetFontName) && m_privateFontStream.ContainsKey(subSetFontName)) || (!string.IsNullOrEmpty(charFormat.GetFontNameToRender(scriptType)) && m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType)))))
            {
                pdfFont = CreatePdfFont(subSetFontName, charFormat.GetFontNameToRender(scriptType), newFont.Size, GetFontStyle(newFont.Style));
            }
            else
            {
                pdfFont = CreatePdfFont(newFont, true, EmbedCompleteFonts, text);
            }
            PdfBrush brush = new PdfSolidBrush(GetTextColor(charFormat));
            PdfStringFormat stringFormat = PDFGraphics.ConvertFormat(format, charFormat.ComplexScript || EnableComplexScript);
            if (FallbackFonts != null && FallbackFonts.Count > 0)
            {
                pdfFont = GetFallbackPdfFont(pdfFont, newFont, text, scriptType, stringFormat);
            }
            PDFGraphics.DrawString(text, pdfFont, brush, relativeBounds, stringFormat, true);
        }

        /// <summary>
        /// Returns true only when the text is a single space and the current paragraph exists with
        /// empty text and no items; a null paragraph gives false.
        /// </summary>
        internal bool IsOwnerParagraphEmpty(string text)
        {
            bool isEmpty = false;
            if (text == " " && currParagraph != null && currParagraph.Text == "" && currParagraph.Items.Count == 0)
                isEmpty = true;
            return isEmpty;
        }
    }
}
