/*
 * Finds a substitute font for text the given font may not cover, by wrapping the font as a PDF
 * TrueType font and asking a temporary PDF drawing context for a fallback. If the fallback differs
 * by name, the document's font settings supply it as a drawing font.
 */
using Syncfusion.DocIO.DLS;
using Syncfusion.Office;
using Syncfusion.DocIO.DLS.Rendering;
using System.Text;
using System.Drawing;
using Syncfusion.Pdf.Graphics;
using System.Collections.Generic;
using System.IO;

namespace Syncfusion.DocToPDFConverter
{
    internal class RenderBaseHelper : IRendererBaseHelper
	{
        private bool m_isEmbedFonts;

        private bool m_embedCompleteFonts;

        internal bool EmbedFonts
        {
            get
            {
                return m_isEmbedFonts;
            }
            set
            {
                m_isEmbedFonts = value;
            }
        }

        internal bool EmbedCompleteFonts
        {
            get
            {
                return m_embedCompleteFonts;
            }
            set
            {
                m_embedCompleteFonts = value;
            }
        }

        public Font GetFallbackFont(Font font, string text, FontScriptType scriptType, WCharacterFormat charFormat, List<FallbackFont> fallbackFonts, Dictionary<string, Stream> fontStreams)
        {
            // Embedding is requested when either flag is set or the text has non-ASCII characters:
            // "é" is 2 UTF-8 bytes but 1 char, so the counts differ.
            PdfTrueTypeFont pdfFont = new PdfTrueTypeFont(font, (this.EmbedFonts || this.EmbedCompleteFonts || Encoding.UTF8.GetByteCount(text) != text.Length), false, false);
            // This context exists only for the lookup and is closed before the result is compared.
            Syncfusion.DocToPdfConverter.Rendering.PDFDrawingContext drawingContext = new Syncfusion.DocToPdfConverter.Rendering.PDFDrawingContext(isEmpty: true);
            PdfFont fallbackPdfFont = drawingContext.GetFallbackPdfFont(pdfFont, font, text, scriptType, new PdfStringFormat(), fallbackFonts, fontStreams, (this.EmbedFonts || this.EmbedCompleteFonts || Encoding.UTF8.GetByteCount(text) != text.Length), this.EmbedCompleteFonts);
            drawingContext.Close();
            // Equal names mean no substitute was needed, so the original font is returned.
            if (pdfFont.Name != fallbackPdfFont.Name)
            {
                // The fallback keeps the original size and style.
                return charFormat.Document.FontSettings.GetFont(fallbackPdfFont.Name, font.Size, font.Style, scriptType);
            }
            return font;
        }
	}
}
