/*
 * Writes PDF files with the Syncfusion.Pdf API, then checks them through command-line tools run by
 * PdfTool. The checks cover metadata, extracted text, image streams, rendered pixels, outlines,
 * links, embedded fonts, string alignment, form fields and structure tags. Each test saves to a
 * temporary path, reads the tool output as text, and deletes its files after its asserts.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Text.RegularExpressions;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using Xunit;

namespace docToPDF.Tests
{
    public class PdfDocumentTests
    {
        /// <summary>
        /// Builds a GDI+ typographic StringFormat with the given alignment and adds the
        /// right-to-left flag when asked. It then converts the format to a PdfStringFormat for
        /// DrawString, passing rtl to ConvertFormat as well.
        /// </summary>
        private static PdfStringFormat Format(PdfGraphics g, StringAlignment align, bool rtl = false)
        {
            StringFormat format = new StringFormat(StringFormat.GenericTypographic) { Alignment = align };
            if (rtl) format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            return g.ConvertFormat(format, rtl);
        }

        /// <summary>A placeable WMF, 200 x 100 units, filling a red rectangle over its left half.</summary>
        private static byte[] Wmf()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(0x9AC6CDD7u);
            foreach (short v in new short[] { 0, 0, 0, 200, 100, 720, 0, 0, 0, 1, 9, 0x300, 39, 0, 1, 7, 0, 0, 4, 0, 0x103, 8,
                5, 0, 0x20C, 100, 200, 7, 0, 0x2FC, 0, 0xFF, 0, 0, 4, 0, 0x12D, 0, 7, 0, 0x41B, 100, 100, 0, 0, 3, 0, 0 }) w.Write(v);
            return ms.ToArray();
        }

        [Fact]
        public void DrawnDocumentReadsBackWithMetadataTextImagesAndOutline()
        {
            string path = PdfTool.TempPdf();
            PdfDocument doc = new PdfDocument();
            // Pages are 300 by 200 points, and the render step later uses 72 dpi, so one pixel
            // equals one point and the pixel checks can use drawing coordinates.
            doc.PageSettings.Size = new SizeF(300, 200);
            PdfPage page = doc.Pages.Add();
            PdfGraphics g = page.Graphics;
            g.DrawLine(new PdfPen(Color.Red, 2), new PointF(10, 10), new PointF(290, 10));
            g.DrawRectangle(new PdfSolidBrush(Color.Yellow), new RectangleF(10, 20, 50, 30));
            PdfFont font = new PdfTrueTypeFont(new Font("DejaVu Sans", 12), true, false, false);
            // The Greek, Cyrillic and Arabic strings must come back unchanged from text
            // extraction, and the Arabic line uses the right-to-left format.
            g.DrawString("Latin Ελληνικά Кириллица", font, PdfBrushes.Black, new RectangleF(10, 60, 280, 20), Format(g, StringAlignment.Near), true);
            g.DrawString("مرحبا", font, PdfBrushes.Black, new RectangleF(10, 80, 280, 20), Format(g, StringAlignment.Near, true), true);
            Bitmap bitmap = new Bitmap(8, 8);
            // One semi-transparent pixel gives the bitmap alpha, so the image list later shows it
            // with a soft mask. The JPEG stream is listed as jpeg data.
            bitmap.SetPixel(0, 0, Color.FromArgb(100, 0, 0, 255));
            g.DrawImage(g.GetImage(bitmap, doc), new RectangleF(10, 100, 20, 20));
            MemoryStream jpeg = new MemoryStream();
            new Bitmap(8, 8).Save(jpeg, ImageFormat.Jpeg);
            g.DrawImage(g.GetImage(jpeg, doc), 40, 100, 20, 20);
            // The metafile loads as a PdfMetafile and is drawn into a 40 by 20 box. The image list
            // later shows it as an 80 by 40 RGB image.
            PdfImage wmf = g.GetImage(new MemoryStream(Wmf()), doc);
            Assert.IsType<PdfMetafile>(wmf);
            g.DrawImage(wmf, new RectangleF(100, 100, 40, 20));
            PdfPage second = doc.Pages.Add();
            second.Graphics.DrawString("Second", font, PdfBrushes.Black, new PointF(10, 10));
            // In the outline, Top points to page 1 and its child Inner points to page 2. The link
            // annotation over the Latin text targets page 2, which the XML shows as an href ending
            // in #2.
            PdfBookmark top = doc.Bookmarks.Add("Top");
            top.Destination = new PdfDestination(page, new PointF(0, 60));
            top.Add("Inner").Destination = new PdfDestination(second, new PointF(0, 10));
            page.Annotations.Add(new PdfDocumentLinkAnnotation(new RectangleF(10, 60, 100, 20), new PdfDestination(second, PointF.Empty)));
            second.Annotations.Add(new PdfUriAnnotation(new RectangleF(10, 10, 60, 15), "http://example.org/"));
            doc.DocumentInformation.Author = "Ann";
            doc.DocumentInformation.Title = "Títle";
            doc.DocumentInformation.Keywords = "k1 k2";
            doc.Save(path);
            doc.Close();

            // The document info is read back from the info tool's text output with regular
            // expressions.
            string info = PdfTool.Run("pdfinfo", path);
            Assert.Matches(@"Title:\s+Títle", info);
            Assert.Matches(@"Author:\s+Ann", info);
            Assert.Matches(@"Keywords:\s+k1 k2", info);
            Assert.Matches(@"Pages:\s+2", info);
            Assert.Matches(@"Page size:\s+300 x 200 pts", info);
            string text = PdfTool.Run("pdftotext", "\"" + path + "\" -");
            Assert.Contains("Latin Ελληνικά Кириллица", text);
            Assert.Contains("Second", text);
            Assert.Contains("مرحبا", text);
            string images = PdfTool.Run("pdfimages", "-list \"" + path + "\"");
            // The first pattern spans two lines of the listing: the RGB image row followed by its
            // smask row.
            Assert.Matches(@"image\s+8\s+8\s+rgb.*\n.*smask", images);
            Assert.Matches(@"image\s+8\s+8\s+rgb\s+3\s+8\s+jpeg", images);
            Assert.Matches(@"image\s+80\s+40\s+rgb", images);
            PdfTool.Run("pdftoppm", "-png -r 72 -singlefile \"" + path + "\" \"" + path + "\"");
            using (Bitmap shot = new Bitmap(path + ".png"))
            {
                // The pixels checked are the red line at y 10 and the yellow rectangle around
                // (35,35). They also include the metafile box from x 100 to 140, red at 110 in its
                // left half and white at 130 in its right half.
                Assert.Equal(Color.FromArgb(255, 0, 0), shot.GetPixel(150, 10));
                Assert.Equal(Color.FromArgb(255, 255, 0), shot.GetPixel(35, 35));
                Assert.Equal(Color.FromArgb(255, 0, 0), shot.GetPixel(110, 110));
                Assert.Equal(Color.FromArgb(255, 255, 255), shot.GetPixel(130, 110));
            }
            File.Delete(path + ".png");
            // The XML output lists the outline nesting and the link targets.
            string xml = PdfTool.Run("pdftohtml", "-xml -i -stdout \"" + path + "\"");
            Assert.Matches("<item page=\"1\">Top</item>\\s*<outline>\\s*<item page=\"2\">Inner</item>", xml);
            Assert.Contains("href=\"http://example.org/\"", xml);
            Assert.Matches("<a href=\"[^\"]*#2\">Latin", xml);
            File.Delete(path);
        }

        [Fact]
        public void FontsAreEmbeddedAsSubsetsUnlessCompleteIsAsked()
        {
            // Two passes build the same page. Pass 0 embeds font subsets, and pass 1 passes true
            // as the fourth font argument to embed the complete fonts.
            string[] paths = { PdfTool.TempPdf(), PdfTool.TempPdf() };
            long fontBytes = 0;
            for (int i = 0; i < 2; i++)
            {
                PdfDocument doc = new PdfDocument();
                doc.PageSettings.Size = new SizeF(300, 60);
                PdfGraphics g = doc.Pages.Add().Graphics;
                PdfTrueTypeFont latin = new PdfTrueTypeFont(new Font("Liberation Serif", 12), true, false, i == 1);
                PdfTrueTypeFont other = new PdfTrueTypeFont(new Font("DejaVu Sans", 12), true, false, i == 1);
                g.DrawString("Café Ünïcödé", latin, PdfBrushes.Black, new PointF(10, 10));
                g.DrawString("Ελληνικά Кириллица", other, PdfBrushes.Black, new PointF(10, 30));
                doc.Save(paths[i]);
                // fontBytes keeps the value from pass 1, the size of the complete font data, and
                // it bounds both file sizes below.
                fontBytes = latin.File.Data.Length + other.File.Data.Length;
                string text = PdfTool.Run("pdftotext", "\"" + paths[i] + "\" -");
                Assert.Contains("Café Ünïcödé", text);
                Assert.Contains("Ελληνικά Кириллица", text);
                PdfTool.Run("pdftoppm", "-png -r 72 -singlefile \"" + paths[i] + "\" \"" + paths[i] + "\"");
            }
            string fonts = PdfTool.Run("pdffonts", paths[0]);
            // Subset fonts carry a six-letter prefix and report embedded, subset and Unicode map
            // all yes. The complete font has no prefix and reports subset as no.
            Assert.Matches(@"\n[A-Z]{6}\+LiberationSerif +CID TrueType +Identity-H +yes yes yes", fonts);
            Assert.Matches(@"\n[A-Z]{6}\+DejaVuSans +CID TrueType +Identity-H +yes yes yes", fonts);
            Assert.Matches(@"\nLiberationSerif +CID TrueType +Identity-H +yes no +yes", PdfTool.Run("pdffonts", paths[1]));
            // The subset file must be under a twentieth of the complete font data, and the
            // complete file between a quarter of it and all of it.
            Assert.InRange(new FileInfo(paths[0]).Length, 0, fontBytes / 20);
            Assert.InRange(new FileInfo(paths[1]).Length, fontBytes / 4, fontBytes);
            // Both passes must render to identical PNG bytes, so subsetting changes no glyph.
            Assert.Equal(File.ReadAllBytes(paths[1] + ".png"), File.ReadAllBytes(paths[0] + ".png"));
            foreach (string path in paths) { File.Delete(path); File.Delete(path + ".png"); }
        }

        [Theory]
        [InlineData(StringAlignment.Near, false, 10)]
        [InlineData(StringAlignment.Center, false, 150)]
        [InlineData(StringAlignment.Far, false, 290)]
        [InlineData(StringAlignment.Near, true, 290)]
        public void StringsAreAlignedInTheirRectangle(StringAlignment align, bool rtl, float anchor)
        {
            string path = PdfTool.TempPdf();
            PdfDocument doc = new PdfDocument();
            doc.PageSettings.Size = new SizeF(300, 100);
            PdfGraphics g = doc.Pages.Add().Graphics;
            PdfTrueTypeFont font = new PdfTrueTypeFont(new Font("Liberation Sans", 10));
            // The rectangle spans x 10 to 290. Near starts at 10, Center centres on 150, Far ends
            // at 290, and right-to-left Near also ends at 290.
            g.DrawString("Wide", font, PdfBrushes.Black, new RectangleF(10, 40, 280, 20), Format(g, align, rtl), true);
            doc.Save(path);
            Match m = Regex.Match(PdfTool.Run("pdftotext", "-bbox \"" + path + "\" -"), "xMin=\"([0-9.]+)\" yMin=\"([0-9.]+)\" xMax=\"([0-9.]+)\"");
            float xMin = float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            // The expected start is derived from the measured width. For a width of 24, Center
            // gives 138 and the rows with anchor 290 give 266, and extraction must match within
            // half a point.
            float width = font.MeasureWidth("Wide", 0), start = align == StringAlignment.Center ? anchor - width / 2 : anchor == 290 ? anchor - width : anchor;
            Assert.InRange(xMin, start - 0.5f, start + 0.5f);
            // The top of the word must fall near the rectangle's top at 40.
            Assert.InRange(float.Parse(m.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture), 39, 42);
            File.Delete(path);
        }

        [Fact]
        public void FieldsAndTagsAreWritten()
        {
            string path = PdfTool.TempPdf();
            PdfDocument doc = new PdfDocument();
            PdfPage page = doc.Pages.Add();
            // SelectedIndex 1 picks the combo box's second item, so the text extracted later
            // contains Two.
            PdfTextBoxField box = new PdfTextBoxField(page, "name") { Bounds = new RectangleF(10, 10, 100, 20), Text = "typed", Font = new PdfTrueTypeFont(new Font("Liberation Sans", 10)) };
            doc.Form.Fields.Add(box);
            PdfComboBoxField combo = new PdfComboBoxField(page, "pick") { Bounds = new RectangleF(10, 40, 100, 20), SelectedIndex = 1 };
            combo.Items.Add(new PdfListFieldItem("One", "1"));
            combo.Items.Add(new PdfListFieldItem("Two", "2"));
            combo.PdfTag = new PdfStructureElement(PdfTagType.Form);
            doc.Form.Fields.Add(combo);
            // The default appearance is set before saving, and the extracted text below then
            // contains both field values.
            doc.Form.SetDefaultAppearance(false);
            PdfStructureElement table = new PdfStructureElement(PdfTagType.Table);
            // A tag set on the graphics applies to what is drawn next. The Cell string becomes a
            // table data cell whose parent is a Table element, and the line drawn after the
            // artifact tag is marked as a header pagination artifact.
            page.Graphics.SetTag(new PdfStructureElement(PdfTagType.TableDataCell) { Parent = table });
            page.Graphics.DrawString("Cell", box.Font, PdfBrushes.Black, new PointF(10, 80));
            page.Graphics.SetTag(new PdfArtifact(PdfArtifactType.Pagination, new RectangleF(0, 0, 100, 20), new PdfAttached(PdfEdge.Top), PdfArtifactSubType.Header));
            page.Graphics.DrawLine(new PdfPen(Color.Black), 0, 0, 10, 0);
            doc.Save(path);
            string info = PdfTool.Run("pdfinfo", path);
            Assert.Matches(@"Tagged:\s+yes", info);
            Assert.Matches(@"Form:\s+AcroForm", info);
            string text = PdfTool.Run("pdftotext", "\"" + path + "\" -");
            Assert.Contains("typed", text);
            Assert.Contains("Two", text);
            Assert.Contains("Cell", text);
            // Latin-1 maps every byte to one character, so the raw file can be searched as text.
            // The searches look for the TD and Table elements with parents, a Form element whose
            // kid is an object reference, and a StructParent entry.
            string raw = File.ReadAllText(path, System.Text.Encoding.GetEncoding("iso-8859-1"));
            Assert.Contains("/S/TD/P ", raw);
            Assert.Contains("/S/Table/P ", raw);
            Assert.Matches(@"/S/Form/P \d+ 0 R/K\[<</Type/OBJR/Obj (\d+) 0 R", raw);
            Assert.Contains("/StructParent 1/", raw);
            File.Delete(path);
        }
    }
}
