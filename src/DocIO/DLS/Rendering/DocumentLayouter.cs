using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Syncfusion.DocIO.Rendering;
using Syncfusion.DocToPdfConverter.Rendering;
using Syncfusion.Layouting;

namespace Syncfusion.DocIO.DLS.Rendering
{
    /// <summary>Lays a document out into pages; base of the drawing contexts, which read its state.</summary>
    internal partial class DocumentLayouter
    {
        /// <summary>An EQ field and the equation laid out for it.</summary>
        internal class EquationField
        {
            internal WField EQFieldEntity { get; set; }
            internal LayoutedEQFields LayouttedEQField { get; set; }
        }

        [ThreadStatic] private static List<BookmarkPosition> m_bookmarks;
        [ThreadStatic] private static List<Dictionary<string, BookmarkHyperlink>> m_bookmarkHyperlinks;
        [ThreadStatic] private static List<EquationField> m_equationFields;
        [ThreadStatic] private static DrawingContext m_measurer;

        /// <summary>The number (from 1) of the page being drawn.</summary>
        [ThreadStatic] internal static int PageNumber;
        /// <summary>True where GDI+ metafile playback is not available.</summary>
        internal static bool IsAzureCompatible { get; set; }
        internal static List<BookmarkPosition> Bookmarks => m_bookmarks ?? (m_bookmarks = new List<BookmarkPosition>());
        internal static List<Dictionary<string, BookmarkHyperlink>> BookmarkHyperlinks => m_bookmarkHyperlinks ?? (m_bookmarkHyperlinks = new List<Dictionary<string, BookmarkHyperlink>>());
        internal static List<EquationField> EquationFields => m_equationFields ?? (m_equationFields = new List<EquationField>());
        /// <summary>The System.Drawing context that measures what is laid out.</summary>
        internal static DrawingContext Measurer => m_measurer ?? (m_measurer = new DrawingContext());

        /// <summary>Clears the per-document state before a new document is laid out and drawn.</summary>
        internal static void ClearStatics()
        {
            m_bookmarks = null; m_bookmarkHyperlinks = null; m_equationFields = null; PageNumber = 0; m_fonts = null; m_measurer = null; m_fallbackFonts = null;
        }

        internal float GetSubSuperScriptFontSize(Font font) => font.Size / 1.5f;

        internal SizeF MeasureTextRange(WTextRange textRange, string text)
        {
            WCharacterFormat format = textRange.CharacterFormat;
            return Measurer.MeasureString(text, GetFallbackFont(GetFont(format, textRange.ScriptType), text, format, textRange.ScriptType), null, format, false, textRange.ScriptType);
        }

        [ThreadStatic] private static Dictionary<Font, Dictionary<string, Font>> m_fallbackFonts;

        /// <summary>The font text is drawn in: the given font, or the document's fallback font that has the characters it lacks
        /// (as the drawing chooses it; Latin-1 text keeps its font).</summary>
        internal static Font GetFallbackFont(Font font, string text, WCharacterFormat format, Office.FontScriptType scriptType)
        {
            FontSettings settings = format.Document.FontSettings;
            if (IsLatin(text) || settings.FallbackFonts.Count == 0 || WordDocument.RenderBaseHelper == null)
                return font;
            if (m_fallbackFonts == null)
                m_fallbackFonts = new Dictionary<Font, Dictionary<string, Font>>();
            Dictionary<string, Font> fonts;
            if (!m_fallbackFonts.TryGetValue(font, out fonts))
                m_fallbackFonts[font] = fonts = new Dictionary<string, Font>();
            Font result;
            if (!fonts.TryGetValue(text, out result))
                fonts[text] = result = WordDocument.RenderBaseHelper.GetFallbackFont(font, text, scriptType, format, settings.FallbackFonts, settings.FontStreams);
            return result;
        }

        internal static bool IsLatin(string text)
        {
            foreach (char c in text)
                if (c >= 0x100) return false;
            return true;
        }

        [ThreadStatic] private static Dictionary<KeyValuePair<WCharacterFormat, Office.FontScriptType>, Font> m_fonts;

        /// <summary>The font a character format renders a script with, resolved once per format.</summary>
        internal static Font GetFont(WCharacterFormat format, Office.FontScriptType scriptType)
        {
            if (m_fonts == null)
                m_fonts = new Dictionary<KeyValuePair<WCharacterFormat, Office.FontScriptType>, Font>();
            KeyValuePair<WCharacterFormat, Office.FontScriptType> key = new KeyValuePair<WCharacterFormat, Office.FontScriptType>(format, scriptType);
            Font font;
            if (!m_fonts.TryGetValue(key, out font))
                m_fonts[key] = font = format.GetFontToRender(scriptType);
            return font;
        }

        /// <summary>Runs of small-caps text; the value is true for runs drawn upper-cased at the small size
        /// (lower-case letters and spaces, as the PDF drawing groups them).</summary>
        internal static List<KeyValuePair<string, bool>> SplitByCase(string text)
        {
            List<KeyValuePair<string, bool>> runs = new List<KeyValuePair<string, bool>>();
            Func<char, bool> isSmall = c => !char.IsUpper(c) && (char.IsLetter(c) || c == ' ');
            int start = 0;
            for (int i = 1; i <= text.Length; i++)
                if (i == text.Length || isSmall(text[i]) != isSmall(text[start]))
                {
                    runs.Add(new KeyValuePair<string, bool>(text.Substring(start, i - start), isSmall(text[start])));
                    start = i;
                }
            return runs;
        }

        /// <summary>The tallest item of a line.</summary>
        internal LayoutedWidget GetMaximumHeightWidget(LayoutedWidget line)
        {
            LayoutedWidget max = null;
            foreach (LayoutedWidget child in line.ChildWidgets)
                if (max == null || child.Bounds.Height > max.Bounds.Height) max = child;
            return max;
        }

        internal bool IsTexBoxHaveBackgroundPicture(WTextBox textBox) => textBox.TextBoxFormat.FillEfects.ImageRecord != null;

        internal Bitmap CreateBitmap(int width, int height) => new Bitmap(width, height);
        internal Graphics GetGraphicsFromImage(Image image) => Graphics.FromImage(image);
        internal SolidBrush CreateSolidBrush(Color color) => new SolidBrush(color);
        internal ImageAttributes CreateImageAttributes() => new ImageAttributes();
        internal GraphicsPath CreateGraphicsPath() => new GraphicsPath();

        /// <summary>The colour of a fore colour laid over a back colour at the given percentage.</summary>
        internal Color GetForeColor(Color foreColor, Color backColor, float percent)
        {
            Color fore = foreColor.IsEmpty ? Color.Black : foreColor, back = backColor.IsEmpty ? Color.White : backColor;
            Func<int, int, int> mix = (f, b) => (int)Math.Round(b + (f - b) * percent / 100f);
            return Color.FromArgb(mix(fore.R, back.R), mix(fore.G, back.G), mix(fore.B, back.B));
        }

        /// <summary>The one colour a shading texture is filled with: its dot percentage of fore over back.</summary>
        internal Color GetTextureColor(TextureStyle texture, Color foreColor, Color backColor)
        {
            string name = texture.ToString();
            if (texture == TextureStyle.TextureNone)
                return backColor;
            if (texture == TextureStyle.TextureSolid)
                return foreColor.IsEmpty ? Color.Black : foreColor;
            float percent = name.EndsWith("Percent")
                ? float.Parse(name.Replace("Texture", "").Replace("Percent", "").Replace("Pt", "."), System.Globalization.CultureInfo.InvariantCulture)
                : name.Contains("Dark") ? 50 : 25;
            return GetForeColor(foreColor, backColor, percent);
        }

        /// <summary>The parts of bounds left and right of the given (left-to-right) floating items.</summary>
        internal List<RectangleF> GetUncoveredRegions(RectangleF bounds, List<RectangleF> covered)
        {
            List<RectangleF> regions = new List<RectangleF>();
            float x = bounds.X;
            foreach (RectangleF item in covered)
            {
                if (item.X > x)
                    regions.Add(new RectangleF(x, bounds.Y, Math.Min(item.X, bounds.Right) - x, bounds.Height));
                x = Math.Max(x, item.Right);
            }
            if (x < bounds.Right)
                regions.Add(new RectangleF(x, bounds.Y, bounds.Right - x, bounds.Height));
            return regions;
        }
    }
}
