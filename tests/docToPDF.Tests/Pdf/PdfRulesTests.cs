/*
 * Checks parts of the PDF layer one at a time: the point types a path records, how logical text is
 * reordered for display, how Arabic letters are shaped, clip bounds under transforms, how font
 * files are looked up, and font measurement. Each test builds its own document, path or font, so
 * the tests share no state. The fontconfig comparison runs only on a machine where
 * /usr/bin/fc-match exists; elsewhere it returns without asserting.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Graphics.Fonts;
using Xunit;

namespace docToPDF.Tests
{
    public class PdfRulesTests
    {
        [Fact]
        public void PathLinesJoinOpenFigureAndCloseMarksLastPoint()
        {
            PdfPath path = new PdfPath();
            path.AddLine(0, 0, 10, 0);
            path.AddLine(new PointF(10, 0), new PointF(10, 10));
            path.AddLines(new[] { new PointF(5, 15) });
            path.CloseFigure();
            path.AddBezier(new PointF(20, 20), new PointF(21, 21), new PointF(22, 22), new PointF(23, 23));
            path.AddRectangle(new RectangleF(0, 0, 1, 1));
            // The codes are the usual path point types: 0 starts a figure, 1 is a line point, 3 is
            // a Bezier point and the 0x80 flag closes the figure. Trace: the first line gives 0,1.
            // The second line begins at the last point, so it adds only its end point (1).
            // AddLines adds 1, and CloseFigure turns that last type into 0x81. The Bezier opens a
            // new figure (0,3,3,3), and the rectangle is its own closed figure (0,1,1,0x81).
            Assert.Equal(new byte[] { 0, 1, 1, 0x81, 0, 3, 3, 3, 0, 1, 1, 0x81 }, path.PathTypes);
            // Building a new path from these points and types must give the same point count.
            Assert.Equal(new PdfPath(path.PathPoints, path.PathTypes).PointCount, path.PointCount);
        }

        [Theory]
        [InlineData("abc", false, "abc")]
        [InlineData("אבג", false, "גבא")]
        [InlineData("אבג 12", true, "12 גבא")]
        [InlineData("ab (אב) cd", false, "ab (בא) cd")]
        [InlineData("(אב)", true, "(בא)")]
        public void RightToLeftRunsAreReversed(string text, bool rtl, string visual)
        {
            // With a left-to-right base, only the Hebrew run is reversed. With a right-to-left
            // base, the number moves in front of the Hebrew but keeps its digit order. Parentheses
            // around Hebrew still face the same way on the page.
            Assert.Equal(visual, Bidi.ToVisual(text, rtl));
        }

        [Theory]
        [InlineData("\u0628", "\uFE8F")]
        [InlineData("\u0628\u0628\u0628", "\uFE91\uFE92\uFE90")]
        [InlineData("\u0627\u0628 x", "\uFE8D\uFE8F x")]
        [InlineData("\u0628\u064E\u0628", "\uFE91\u064E\uFE90")]
        [InlineData("\u0628\u0644\u0627", "\uFE91\uFEFC")]
        public void ArabicLettersTakeTheirJoiningForms(string text, string shaped)
        {
            // Shaping takes a font. The rows cover a single letter, three joined letters that each
            // take a different form, a letter before a space and Latin text, a mark between two
            // letters, and two letters that become one ligature (three code points in, two out).
            Assert.Equal(shaped, ArabicShaper.Shape(text, TtfFile.Find("DejaVu Sans", false, false)));
            // BaseText maps the first shaped form back to the first character of the input.
            Assert.Equal(text.Substring(0, 1), ArabicShaper.BaseText(shaped[0]));
        }

        [Fact]
        public void ClipBoundsFollowTransformAndAreEmptyOutsideThePage()
        {
            PdfDocument doc = new PdfDocument();
            PdfGraphics g = doc.Pages.Add().Graphics;
            // This rectangle is what ClipBounds reports before any clip is set.
            g.DocIOPageBounds = new RectangleF(0, 0, 500, 700);
            Assert.Equal(new RectangleF(0, 0, 500, 700), g.ClipBounds);
            g.SetClip(new RectangleF(10, 20, 30, 40), CombineMode.Replace);
            g.TranslateTransform(10, 20);
            // After translating by (10,20), the clip set at (10,20) reads as (0,0) in the new
            // coordinates.
            Assert.Equal(new RectangleF(0, 0, 30, 40), g.ClipBounds);
            g.Save();
            g.SetClip(new RectangleF(1000, 0, 10, 10), CombineMode.Intersect);
            // The intersection with an area 1000 units to the right is empty, so the width is 0.
            Assert.Equal(0, g.ClipBounds.Width);
            // Restore brings back the clip and transform from the Save call.
            g.Restore();
            g.ResetTransform();
            g.ResetClip();
            g.SetClip(new RectangleF(600, 0, 10, 10), CombineMode.Replace);
            // Even a Replace clip is limited to the page: x = 600 lies past the 500-wide page
            // bounds, so the width is 0.
            Assert.Equal(0, g.ClipBounds.Width);
        }

        [Theory]
        [InlineData("Liberation Sans", true, false, "Liberation Sans", true, false)]
        [InlineData("liberation serif", false, true, "Liberation Serif", false, true)]
        [InlineData("No Such Family", false, false, "DejaVu Sans", false, false)]
        public void FontFilesAreFoundByFamilyAndStyle(string family, bool bold, bool italic, string found, bool isBold, bool isItalic)
        {
            TtfFile file = TtfFile.Find(family, bold, italic);
            // The family match ignores case ("liberation serif" finds "Liberation Serif"), and an
            // unknown family falls back to DejaVu Sans.
            Assert.Equal(found, file.FamilyName);
            Assert.Equal(isBold, file.IsBold);
            Assert.Equal(isItalic, file.IsItalic);
        }

        // Where several files carry a family and style (Liberation 1.x and 2.x), the one fontconfig (and so the layout) uses.
        [Theory]
        [InlineData("Liberation Serif", false)]
        [InlineData("Liberation Sans", true)]
        public void FontFileIsTheOneFontconfigPicks(string family, bool bold)
        {
            // Without fc-match the test returns early and passes without checking anything.
            if (!System.IO.File.Exists("/usr/bin/fc-match")) return;
            // The -f %{file} format makes fc-match print only the path of the chosen file. The
            // pattern is the family name, with ":bold" added when bold is asked for.
            var start = new System.Diagnostics.ProcessStartInfo("/usr/bin/fc-match", "-f %{file} \"" + family + (bold ? ":bold" : "") + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
            using (var fc = System.Diagnostics.Process.Start(start))
            {
                string path = fc.StandardOutput.ReadToEnd();
                // The bytes of both files must be identical. The path is the failure message, so a
                // mismatch shows which file fontconfig chose.
                Assert.True(System.Linq.Enumerable.SequenceEqual(System.IO.File.ReadAllBytes(path), TtfFile.Find(family, bold, false).Data), path);
            }
        }

        [Fact]
        public void MissingStyleIsSimulatedAndWidthsComeFromTheFont()
        {
            PdfTrueTypeFont font = new PdfTrueTypeFont(new Font("DejaVu Sans Mono", 10), 10);
            // At 10 pt each monospaced glyph advances 6.0205 units, so "abc" measures three times
            // that. Passing 1 as the second argument makes the three characters 3 units wider.
            Assert.Equal(6.0205f * 3, font.MeasureWidth("abc", 0), 2);
            Assert.Equal(6.0205f * 3 + 3, font.MeasureWidth("abc", 1), 2);
            // Latin, Greek and Cyrillic letters are covered by this font; the CJK character is
            // not.
            Assert.True(font.HasGlyphs("aΩЖ"));
            Assert.False(font.HasGlyphs("中"));
            // The same font data is loaded from a stream with Bold requested. The face itself is
            // regular, so bold must be simulated, and the name is read from the font data.
            PdfTrueTypeFont stream = new PdfTrueTypeFont(new System.IO.MemoryStream(font.File.Data), 10, true, PdfFontStyle.Bold);
            Assert.True(stream.SimulateBold);
            Assert.Equal("DejaVu Sans Mono", stream.Name);
        }
    }
}
