/*
 * Loads a TrueType font file, either by family and bold/italic flags or from a stream, and holds
 * it with a size and a requested style. Bold or italic that the file itself lacks is flagged for
 * simulation. Text is split into code points, filtered to the drawn ones, and then checked for
 * glyphs or measured against the file's advances. WriteFont later turns the glyphs the document
 * recorded for a file into a Type0 font: the font program, a descriptor, a CID font with widths,
 * and a ToUnicode CMap. Each of these is queued on the writer, and the top font dictionary is
 * written immediately.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using Syncfusion.Pdf.IO;
using Syncfusion.Pdf.Graphics.Fonts;

namespace Syncfusion.Pdf.Graphics
{
    /// <summary>A TrueType font read from the system font folders (or a stream), embedded as a subset of its used glyphs or whole.</summary>
    public class PdfTrueTypeFont : PdfFont
    {
        public PdfTrueTypeFont(Font font) : this(font, font.SizeInPoints)
        {
        }

        public PdfTrueTypeFont(Font font, float size)
        {
            // The file is looked up by the font's family name and its Bold and Italic flags; the
            // size comes from the caller, not from the font.
            Init(TtfFile.Find(font.FontFamily.Name, font.Bold, font.Italic), size, Convert(font.Style));
        }

        /// <summary>Every text is written as glyph ids with an embedded font; only embedComplete matters: the whole file instead of a subset.</summary>
        public PdfTrueTypeFont(Font font, bool unicode, bool useTrueType, bool embedComplete)
        {
            TtfFile file = TtfFile.Find(font.FontFamily.Name, font.Bold, font.Italic);
            // file.Complete stands in for the file when the whole program is to be embedded;
            // WriteFont later checks EmbedComplete to decide between the full data and a subset.
            Init(embedComplete ? file.Complete : file, font.SizeInPoints, Convert(font.Style));
        }

        public PdfTrueTypeFont(Stream fontStream, float size, bool unicode, PdfFontStyle style)
        {
            // Everything from the stream's current position to its end is read; Read may return
            // fewer bytes than asked, so the loop keeps reading until the buffer is full or Read
            // returns 0.
            byte[] data = new byte[fontStream.Length - fontStream.Position];
            for (int read = 0, n; read < data.Length && (n = fontStream.Read(data, read, data.Length - read)) > 0;) read += n;
            TtfFile file;
            // If the bytes cannot be parsed as a font, TtfFile.Find is called with no family name
            // and the requested bold/italic bits instead.
            try { file = new TtfFile(data); }
            catch (Exception) { file = TtfFile.Find(null, (style & PdfFontStyle.Bold) != 0, (style & PdfFontStyle.Italic) != 0); }
            Init(file, size, style);
        }

        internal TtfFile File { get; private set; }
        internal bool SimulateBold { get; private set; }
        internal bool SimulateItalic { get; private set; }

        /// <summary>Whether the font has a glyph for every drawn character of the text except white space.</summary>
        internal bool HasGlyphs(string text)
        {
            foreach (int ch in DrawnCodePoints(text))
                if (File.GetGlyph(ch) == 0 && !(ch < 0x10000 && char.IsWhiteSpace((char)ch))) return false;
            return true;
        }

        /// <summary>Width of a text in points at this size.</summary>
        internal float MeasureWidth(string text, float characterSpacing)
        {
            float width = 0;
            foreach (int ch in DrawnCodePoints(text))
                width += File.GetAdvance(File.GetGlyph(ch)) * Size / File.UnitsPerEm + characterSpacing;
            return width;
        }

        /// <summary>The characters that are drawn: control and format characters the font has no glyph for are left out.</summary>
        internal IEnumerable<int> DrawnCodePoints(string text)
        {
            foreach (int ch in CodePoints(text))
            {
                // Code points above the BMP cannot be classified through char, so they count as
                // letters and are always kept.
                System.Globalization.UnicodeCategory category = ch < 0x10000 ? char.GetUnicodeCategory((char)ch) : System.Globalization.UnicodeCategory.OtherLetter;
                if (File.GetGlyph(ch) != 0 || category != System.Globalization.UnicodeCategory.Control && category != System.Globalization.UnicodeCategory.Format)
                    yield return ch;
            }
        }

        internal static IEnumerable<int> CodePoints(string text)
        {
            for (int i = 0; i < text.Length; i++)
            {
                // A well-formed surrogate pair becomes one code point and skips its low half; a
                // lone surrogate is yielded as its own char value.
                if (char.IsHighSurrogate(text[i]) && i + 1 < text.Length && char.IsLowSurrogate(text[i + 1]))
                {
                    yield return char.ConvertToUtf32(text[i], text[i + 1]);
                    i++;
                }
                else
                    yield return text[i];
            }
        }

        /// <summary>Writes a Type0 font with Identity-H glyph ids, the font program (whole or a subset of the drawn glyphs), widths and a ToUnicode map.</summary>
        internal static void WriteFont(PdfWriter writer, int id, TtfFile file, SortedDictionary<int, string> glyphs)
        {
            // The glyph keys are the glyph ids recorded by the document, so a subset holds only
            // those glyphs.
            byte[] program = file.EmbedComplete ? file.Data : file.Subset(glyphs.Keys);
            string name = file.PostScriptName;
            if (!file.EmbedComplete)
            {
                // For a subset, a six-letter tag is derived from a 32-bit xor-then-multiply hash
                // (FNV-1a form) over the name and glyph ids. The same font and glyph set therefore
                // always gets the same tag, while different subsets of one font get different
                // names.
                uint hash = 2166136261;
                foreach (char c in name) hash = (hash ^ c) * 16777619;
                foreach (int g in glyphs.Keys) hash = (hash ^ (uint)g) * 16777619;
                char[] tag = new char[6];
                // Each letter is one base-26 digit of the hash, least significant first, mapped
                // onto A to Z; the result is prefixed as "TAG+Name".
                for (int i = 0; i < 6; i++, hash /= 26) tag[i] = (char)('A' + hash % 26);
                name = new string(tag) + "+" + name;
            }
            name = PdfWriter.Name(name);
            // PDF glyph space is 1000 units per em. Example: 2048 units per em and an advance of
            // 1229 gives round(1229 × 1000 / 2048) = 600.
            float scale = 1000f / file.UnitsPerEm;
            StringBuilder widths = new StringBuilder("[");
            StringBuilder map = new StringBuilder();
            // last starts at -2 so the first glyph never counts as consecutive. total leaves out
            // glyph 0, which gets a width but no Unicode mapping, so that the bfchar block counts
            // match the entries actually written.
            int last = -2, count = 0, total = glyphs.Count - (glyphs.ContainsKey(0) ? 1 : 0);
            foreach (KeyValuePair<int, string> g in glyphs)
            {
                // Consecutive ids share one bracketed run. Example: glyphs 3, 4 and 7 give "[3[w3
                // w4]7[w7]]"; with no glyphs the result is "[]".
                widths.Append(g.Key == last + 1 ? " " : (last >= 0 ? "]" : "") + g.Key + "[").Append((int)Math.Round(file.GetAdvance(g.Key) * scale));
                last = g.Key;
                if (g.Key == 0) continue;
                // A new beginbfchar block opens every 100 entries, and its count is the number
                // still to come, capped at 100. Example: 250 mapped glyphs give blocks of 100, 100
                // and 50.
                if (count % 100 == 0) map.Append((count > 0 ? "endbfchar\n" : "") + Math.Min(100, total - count) + " beginbfchar\n");
                count++;
                map.Append("<" + g.Key.ToString("X4") + "><");
                // The text is written as UTF-16 code units, so a surrogate pair becomes eight hex
                // digits in one destination string.
                foreach (char c in g.Value) map.Append(((int)c).ToString("X4"));
                map.Append(">\n");
            }
            // The trailing "]]" closes the last run and the array; if no run was opened, only the
            // array is closed.
            widths.Append(last >= 0 ? "]]" : "]");
            if (count > 0) map.Append("endbfchar\n");
            int[] b = file.BBox;
            Func<int, string> em = v => ((int)Math.Round(v * scale)).ToString();
            // Ref with a null key always allocates a new object number, and its writer runs later
            // from PdfWriter.Finish. The numbers are known now, so the dictionaries below can
            // refer to objects that are not yet written.
            int fontFile = writer.Ref(null, f => writer.WriteStream(f, "/Length1 " + program.Length, program, true));
            // Flag 4 marks a symbolic font and 32 a nonsymbolic one; 64 is added when the file is
            // italic. Box and metric values are scaled to glyph space through em.
            int descriptor = writer.Ref(null, d => writer.WriteObject(d, "<</Type/FontDescriptor/FontName" + name + "/Flags " + ((file.IsSymbol ? 4 : 32) | (file.IsItalic ? 64 : 0))
                + "/FontBBox[" + em(b[0]) + " " + em(b[1]) + " " + em(b[2]) + " " + em(b[3]) + "]/ItalicAngle " + PdfWriter.Num(file.ItalicAngle) + "/Ascent " + em(file.Ascent)
                + "/Descent " + em(file.Descent) + "/CapHeight " + em(file.CapHeight) + "/StemV 80/FontFile2 " + PdfWriter.Ref(fontFile) + ">>"));
            int cidFont = writer.Ref(null, c => writer.WriteObject(c, "<</Type/Font/Subtype/CIDFontType2/BaseFont" + name
                + "/CIDSystemInfo<</Registry(Adobe)/Ordering(Identity)/Supplement 0>>/FontDescriptor " + PdfWriter.Ref(descriptor) + "/CIDToGIDMap/Identity/DW 1000/W" + widths + ">>"));
            string cmap = "/CIDInit/ProcSet findresource begin\n12 dict begin\nbegincmap\n/CIDSystemInfo<</Registry(Adobe)/Ordering(UCS)/Supplement 0>>def\n"
                + "/CMapName/Adobe-Identity-UCS def\n/CMapType 2 def\n1 begincodespacerange\n<0000><FFFF>\nendcodespacerange\n" + map
                + "endcmap\nCMapName currentdict/CMap defineresource pop\nend\nend\n";
            int toUnicode = writer.Ref(null, t => writer.WriteStream(t, "", Encoding.ASCII.GetBytes(cmap), true));
            // Only this top-level Type0 dictionary is written at once, under the id the caller
            // reserved; its descendants follow from the writer's queue.
            writer.WriteObject(id, "<</Type/Font/Subtype/Type0/BaseFont" + name + "/Encoding/Identity-H/DescendantFonts[" + PdfWriter.Ref(cidFont) + "]/ToUnicode " + PdfWriter.Ref(toUnicode) + ">>");
        }

        private void Init(TtfFile file, float size, PdfFontStyle style)
        {
            File = file;
            Name = file.FamilyName;
            Size = size;
            Style = style;
            // Simulation is needed only where the style asks for bold or italic and the file
            // itself is not bold or italic.
            SimulateBold = (style & PdfFontStyle.Bold) != 0 && !file.IsBold;
            SimulateItalic = (style & PdfFontStyle.Italic) != 0 && !file.IsItalic;
        }

        private static PdfFontStyle Convert(FontStyle style)
        {
            // The flag bits are cast unchanged, so each FontStyle bit becomes the PdfFontStyle
            // member with the same numeric value.
            return (PdfFontStyle)(int)style;
        }
    }
}
