/*
 * Tests page layout and PDF conversion of Word documents. Each test builds a minimal .docx from
 * XML strings, lays it out with DocumentLayouter and checks the bounds of the resulting widget
 * tree in points. Layout writes a temporary package with an optional header and footer and a
 * Letter-size section whose top margin can vary. Items, Lines, Texts and All walk a page's body
 * widget down to paragraphs, lines and text pieces. Most expected numbers follow from the fixed
 * page: 612 by 792 pt with 72 pt margins, so text runs from x 72 to 540, a 468 pt width. Other
 * tests open documents through the Docx helper, or convert to PDF and inspect the output bytes or
 * extracted text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.Layouting;
using docToPDF.Tests.Reader;
using Xunit;

namespace docToPDF.Tests.Layout
{
    public class LayoutTests
    {
        /// <summary>
        /// WordprocessingML main namespace, used only as the root namespace of the header and
        /// footer parts that Layout writes.
        /// </summary>
        private const string W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        /// <summary>
        /// Section properties for a 12240 by 15840 twip page (612 by 792 pt) with 1440 twip (72 pt)
        /// side and bottom margins and 720 twip (36 pt) header and footer distances. Placeholder
        /// {0} takes header/footer references and extra section XML, and {1} takes the top margin
        /// in twips.
        /// </summary>
        private const string Sect = "<w:sectPr><w:pgSz w:w=\"12240\" w:h=\"15840\"/><w:pgMar w:top=\"{1}\" w:right=\"1440\" w:bottom=\"1440\" w:left=\"1440\" w:header=\"720\" w:footer=\"720\"/>{0}</w:sectPr>";

        /// <summary>
        /// One paragraph holding one run. The props string goes inside pPr unescaped, so callers
        /// pass raw XML such as a jc or framePr element. xml:space="preserve" keeps leading and
        /// trailing spaces in the text.
        /// </summary>
        private static string P(string text, string props = "") => "<w:p><w:pPr>" + props + "</w:pPr><w:r><w:t xml:space=\"preserve\">" + text + "</w:t></w:r></w:p>";

        /// <summary>Writes a .docx with the given body (and header/footer parts) and lays it out.</summary>
        private static PageCollection Layout(string body, string sectExtra = "", string header = null, string footer = null, int top = 1440)
        {
            // A fresh GUID in the name gives every call its own temporary file, so no two layouts
            // share a path.
            string path = Path.Combine(Path.GetTempPath(), "layout_" + Guid.NewGuid().ToString("N") + ".docx");
            // Declared outside the zip block because the document relationships part is written
            // only after the header/footer loop has filled it.
            string rels = "";
            using (ZipArchive zip = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
            {
                // Writes one zip entry as UTF-8 without a byte-order mark. Disposing the writer
                // closes the entry stream before the next entry is created.
                Action<string, string> add = (name, xml) => { using (StreamWriter w = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false))) w.Write(xml); };
                string overrides = "<Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/>";
                string refs = "";
                // For each part that was supplied, one pass adds four linked pieces: the part
                // itself, its content-type override, a relationship whose id is "r" plus the part
                // name, and a default-type reference in sectPr pointing to that id. A null header
                // or footer is skipped entirely, so an empty string still produces an (empty)
                // part.
                foreach (var part in new[] { Tuple.Create("header", header), Tuple.Create("footer", footer) })
                {
                    if (part.Item2 == null) continue;
                    string tag = part.Item1 == "header" ? "hdr" : "ftr";
                    add("word/" + part.Item1 + "1.xml", "<w:" + tag + " xmlns:w=\"" + W + "\">" + part.Item2 + "</w:" + tag + ">");
                    overrides += "<Override PartName=\"/word/" + part.Item1 + "1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml." + part.Item1 + "+xml\"/>";
                    rels += "<Relationship Id=\"r" + part.Item1 + "\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/" + part.Item1 + "\" Target=\"" + part.Item1 + "1.xml\"/>";
                    refs += "<w:" + part.Item1 + "Reference xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\" w:type=\"default\" r:id=\"r" + part.Item1 + "\"/>";
                }
                // Content types list rels and xml defaults plus the overrides collected above. The
                // main document override is always present.
                add("[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/>" + overrides + "</Types>");
                add("_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships>");
                add("word/_rels/document.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">" + rels + "</Relationships>");
                // The section properties close the body, so the header/footer references and
                // sectExtra end up in the last (or only) section. Top is formatted in twips.
                add("word/document.xml", "<w:document " + Docx.Ns + "><w:body>" + body + string.Format(Sect, refs + sectExtra, top) + "</w:body></w:document>");
            }
            // The using block above has already closed the archive, so the package is complete on
            // disk before Open reads it. The finally removes the file whether opening or layout
            // throws.
            try
            {
                WordDocument document = new WordDocument();
                document.Open(path);
                return new DocumentLayouter().Layout(document);
            }
            finally { File.Delete(path); }
        }

        /// <summary>
        /// Index 2 of PageWidgets is the body; the header test shows 0 as header and 1 as footer.
        /// The body's children are columns, and this flattens the items of every column in order,
        /// so multi-column pages give one sequence.
        /// </summary>
        private static IEnumerable<LayoutedWidget> Items(Page page) => page.PageWidgets[2].ChildWidgets.SelectMany(column => column.ChildWidgets);

        /// <summary>
        /// Keeps paragraphs and SplitWidgetContainer items (paragraph pieces carried over from a
        /// previous page or column) and returns their line widgets. Tables are skipped because
        /// their widget is neither type.
        /// </summary>
        private static IEnumerable<LayoutedWidget> Lines(Page page)
            => Items(page).Where(p => p.Widget is WParagraph || p.Widget is SplitWidgetContainer).SelectMany(p => p.ChildWidgets);

        /// <summary>
        /// Filler text of distinct words. For example, Long(3) gives "word0 word1 word2", so
        /// wrapped lines can be told apart.
        /// </summary>
        private static string Long(int words) => string.Join(" ", Enumerable.Range(0, words).Select(i => "word" + i));

        [Fact]
        public void LongParagraphWrapsWithinTheClientWidth()
        {
            // 80 words are expected to need more than three lines. Each line must end within the
            // right margin at 540 (with 4 pt slack) and start no further left than 72.
            Page page = Layout(P(Long(80)))[0];
            List<LayoutedWidget> lines = Lines(page).ToList();
            Assert.True(lines.Count > 3);
            foreach (LayoutedWidget line in lines)
            {
                Assert.True(line.ChildWidgets.Last().Bounds.Right <= 540 + 4);
                Assert.True(line.ChildWidgets[0].Bounds.X >= 72 - 0.01f);
            }
            // Consecutive lines must not overlap vertically: each top is at or below the previous
            // bottom, within 0.01 pt.
            for (int i = 1; i < lines.Count; i++)
                Assert.True(lines[i].Bounds.Y >= lines[i - 1].Bounds.Bottom - 0.01f);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TextGoesOnToTheNextPage(bool pageBreak)
        {
            // Either an explicit page break between two paragraphs, or twelve 60-word paragraphs
            // that overflow one page. Every line on every page must end above the bottom margin at
            // 792 - 72 = 720.
            string body = pageBreak ? P("first") + "<w:p><w:r><w:br w:type=\"page\"/></w:r></w:p>" + P("second") : string.Concat(Enumerable.Repeat(P(Long(60)), 12));
            PageCollection pages = Layout(body);
            Assert.True(pages.Count >= 2);
            foreach (Page page in pages)
                foreach (LayoutedWidget line in Lines(page))
                    Assert.True(line.Bounds.Bottom <= 792 - 72 + 0.5f);
            // With the explicit break, the text after it must appear on the second page.
            if (pageBreak)
                Assert.Contains(Lines(pages[1]), l => l.ChildWidgets.Any(i => i.Widget is WTextRange && (i.Widget as WTextRange).Text == "second"));
        }

        [Fact]
        public void TableCellsSitSideBySideAndARowThatDoesNotFitMovesOn()
        {
            // Cells are 4000 twips, i.e. 200 pt wide. Tall rows have a 4000 twip (200 pt) height
            // and cantSplit, so each must move whole to the next page when it does not fit.
            string cell = "<w:tc><w:tcPr><w:tcW w:w=\"4000\" w:type=\"dxa\"/></w:tcPr>" + P("cell") + "</w:tc>";
            string row = "<w:tr>" + cell + cell + "</w:tr>";
            string tall = "<w:tr><w:trPr><w:cantSplit/><w:trHeight w:val=\"4000\"/></w:trPr>" + cell + cell + "</w:tr>";
            PageCollection pages = Layout("<w:tbl><w:tblGrid><w:gridCol w:w=\"4000\"/><w:gridCol w:w=\"4000\"/></w:tblGrid>" + row + string.Concat(Enumerable.Repeat(tall, 4)) + "</w:tbl>");
            LayoutedWidget table = Items(pages[0]).First(w => w.Widget is WTable);
            LayoutedWidget first = table.ChildWidgets[0];
            Assert.Equal(2, first.ChildWidgets.Count);
            Assert.Equal(first.ChildWidgets[0].Bounds.Y, first.ChildWidgets[1].Bounds.Y);
            Assert.Equal(first.ChildWidgets[0].Bounds.Right, first.ChildWidgets[1].Bounds.X, 1);
            Assert.Equal(200, first.ChildWidgets[0].Bounds.Width, 1);
            // The body holds 648 pt. The short row plus three tall rows is about 614 pt and fits,
            // but the fourth tall row does not. Page one therefore has 4 rows and page two the
            // rest.
            Assert.True(pages.Count == 2 && table.ChildWidgets.Count == 4);
            Assert.True(table.ChildWidgets.Last().Bounds.Bottom <= 720.5f);
            // The continued table's first row on page two starts right at the top margin, 72 pt.
            Assert.Equal(72, Items(pages[1]).First().ChildWidgets[0].Bounds.Y, 1);
        }

        [Fact]
        public void HeaderLiesAboveTheBodyAndFooterBelowIt()
        {
            Page page = Layout(P("body"), header: P("head"), footer: P("foot"))[0];
            LayoutedWidget header = page.PageWidgets[0], footer = page.PageWidgets[1], body = page.PageWidgets[2];
            Assert.IsType<HeaderFooter>(header.Widget);
            // The header starts at the 720 twip header distance, 36 pt from the page top. The
            // footer ends 36 pt above the page bottom.
            Assert.Equal(36, header.Bounds.Y, 1);
            Assert.True(header.Bounds.Height > 0 && header.Bounds.Bottom <= body.Bounds.Y + 0.01f);
            Assert.True(footer.Bounds.Y >= Items(page).Last().Bounds.Bottom);
            Assert.Equal(792 - 36, footer.Bounds.Bottom, 1);
        }

        [Theory]
        [InlineData("center")]
        [InlineData("right")]
        public void AlignedLineIsPlacedInTheLine(string alignment)
        {
            // Center alignment puts the text's midpoint at 72 + 468 / 2 = 306. Right alignment
            // puts its right edge at 540.
            Page page = Layout(P("middle", "<w:jc w:val=\"" + alignment + "\"/>"))[0];
            LayoutedWidget item = Lines(page).First().ChildWidgets[0];
            if (alignment == "center")
                Assert.Equal(72 + 468 / 2f, item.Bounds.X + item.Bounds.Width / 2, 0);
            else
                Assert.Equal(72 + 468, item.Bounds.Right, 0);
        }

        [Fact]
        public void JustifiedLinesFillTheWidthButTheLastLineDoesNot()
        {
            // 60 justified words wrap over several lines. The first line is stretched so its last
            // piece ends near 540, and its first piece carries a positive SubWidth and is not
            // marked as a last line.
            List<LayoutedWidget> lines = Lines(Layout(P(Long(60), "<w:jc w:val=\"both\"/>"))[0]).ToList();
            Assert.InRange(lines[0].ChildWidgets.Last().Bounds.Right, 539.5f, 544);
            Assert.True(lines[0].ChildWidgets[0].SubWidth > 0 && !lines[0].ChildWidgets[0].IsLastLine);
            // The paragraph's last line is not stretched: its first piece is flagged IsLastLine
            // and its text stops well short of the margin.
            Assert.True(lines.Last().ChildWidgets[0].IsLastLine && lines.Last().ChildWidgets.Last().Bounds.Right < 530);
        }

        [Theory]
        [InlineData(4320)]
        [InlineData(9360)]
        public void RightTabAlignsTheTextAfterItAtTheStop(int stop)
        {
            // A single right tab stop at the given twip position. The text after the tab must end
            // exactly at the stop: 4320 twips gives 72 + 216 = 288, and 9360 gives 72 + 468 = 540,
            // the margin itself.
            List<LayoutedWidget> lines = Lines(Layout("<w:p><w:pPr><w:tabs><w:tab w:val=\"right\" w:pos=\"" + stop + "\"/></w:tabs></w:pPr><w:r><w:t>a</w:t></w:r><w:r><w:tab/></w:r><w:r><w:t>end text</w:t></w:r></w:p>")[0]).ToList();
            Assert.Single(lines);
            Assert.Equal(72 + stop / 20f, lines[0].ChildWidgets.Last().Bounds.Right, 0);
            // The second child of the line is the tab run, whose layout info is tab information
            // rather than plain text.
            Assert.IsAssignableFrom<TabsLayoutInfo>(lines[0].ChildWidgets[1].Widget.LayoutInfo);
        }

        [Fact]
        public void TextFlowsIntoTheSecondColumn()
        {
            // Two columns with 720 twips (36 pt) between them are each (468 - 36) / 2 = 216 pt
            // wide. 900 words fill the first column and continue into the second, which starts at
            // 72 + 216 + 36 = 324.
            LayoutedWidget body = Layout(P(Long(900)), "<w:cols w:num=\"2\" w:space=\"720\"/>")[0].PageWidgets[2];
            Assert.Equal(2, body.ChildWidgets.Count);
            // Second column, then its first item (the paragraph continuation), then that item's
            // first line.
            LayoutedWidget line = body.ChildWidgets[1].ChildWidgets[0].ChildWidgets[0];
            Assert.Equal(72 + 216 + 36, line.Bounds.X, 0);
            Assert.True(body.ChildWidgets[0].ChildWidgets[0].ChildWidgets.All(l => l.Bounds.Right <= 72 + 216.5f));
        }

        [Fact]
        public void TextAfterAColumnBreakStartsTheNextColumn()
        {
            // A column break inside one paragraph. The run after the break must open the second
            // column at x 324 and be the last piece of that line.
            LayoutedWidget body = Layout("<w:p><w:r><w:t>before</w:t></w:r><w:r><w:br w:type=\"column\"/></w:r><w:r><w:t>after</w:t></w:r></w:p>", "<w:cols w:num=\"2\" w:space=\"720\"/>")[0].PageWidgets[2];
            Assert.Equal(2, body.ChildWidgets.Count);
            LayoutedWidget line = body.ChildWidgets[1].ChildWidgets[0].ChildWidgets[0];
            Assert.Equal(72 + 216 + 36, line.Bounds.X, 0);
            // The piece may be a split part of a run or the whole run, so its text is read from
            // whichever type it is.
            Assert.Equal("after", (line.ChildWidgets.Last().Widget as SplitStringWidget)?.SplittedText ?? (line.ChildWidgets.Last().Widget as WTextRange).Text);
        }

        [Fact]
        public void BodyStartsBelowTheHeaderOnlyWhenTheHeaderHasContent()
        {
            // With a 400 twip (20 pt) top margin and no header, the body starts at 20 pt.
            Assert.Equal(20, Layout(P("body"), top: 400)[0].PageWidgets[2].Bounds.Y, 1);
            // Even an empty header paragraph has content height, starting at 36 pt and so ending
            // past 40 pt. That is below the 20 pt margin, so the body must start exactly at the
            // header's bottom.
            Page page = Layout(P("body"), header: "<w:p/>", top: 400)[0];
            Assert.True(page.PageWidgets[0].Bounds.Bottom > 40);
            Assert.Equal(page.PageWidgets[0].Bounds.Bottom, page.PageWidgets[2].Bounds.Y, 1);
        }

        [Fact]
        public void MergedCellIsStretchedOverItsRowsAndTheLastRowHoldsItsRest()
        {
            // Cells 3000 twips (150 pt) wide. The merge argument is the vMerge element: restart
            // opens a vertical merge, and a bare vMerge continues it.
            Func<string, string, string> cell = (merge, text) => "<w:tc><w:tcPr><w:tcW w:w=\"3000\" w:type=\"dxa\"/>" + merge + "</w:tcPr>" + text + "</w:tc>";
            string row = "<w:tr>" + cell("<w:vMerge/>", "<w:p/>") + cell("", P("b")) + "</w:tr>";
            // The merged cell holds four one-line paragraphs across three rows, whose other cells
            // each hold one line.
            LayoutedWidget table = Items(Layout("<w:tbl><w:tblGrid><w:gridCol w:w=\"3000\"/><w:gridCol w:w=\"3000\"/></w:tblGrid><w:tr>" + cell("<w:vMerge w:val=\"restart\"/>", P("1") + P("2") + P("3") + P("4"))
                + cell("", P("a")) + "</w:tr>" + row + row + "</w:tbl>")[0]).First(w => w.Widget is WTable);
            // Rows 0 and 1 keep the height of one line, and the last merged row takes the
            // remaining two lines. The merged cell in row 0 is stretched down to the table's
            // bottom.
            float line = table.ChildWidgets[1].Bounds.Height;
            Assert.Equal(line, table.ChildWidgets[0].Bounds.Height, 1);
            Assert.Equal(2 * line, table.ChildWidgets[2].Bounds.Height, 1);
            Assert.Equal(table.Bounds.Bottom, table.ChildWidgets[0].ChildWidgets[0].Bounds.Bottom, 1);
        }

        [Fact]
        public void ListLabelTakesItsSizeFromTheParagraphStyle()
        {
            // Style Big sets size 56 half-points, i.e. 28 pt. The list level formats the number as
            // decimal followed by a period.
            string styles = Docx.Part("styles", "<w:style w:type=\"paragraph\" w:styleId=\"Big\"><w:name w:val=\"Big\"/><w:rPr><w:sz w:val=\"56\"/></w:rPr></w:style>");
            string numbering = Docx.Part("numbering", "<w:abstractNum w:abstractNumId=\"0\"><w:lvl w:ilvl=\"0\"><w:start w:val=\"1\"/><w:numFmt w:val=\"decimal\"/><w:lvlText w:val=\"%1.\"/></w:lvl></w:abstractNum><w:num w:numId=\"1\"><w:abstractNumId w:val=\"0\"/></w:num>");
            WordDocument document = Docx.Open(Docx.P(Docx.R("item"), "<w:pStyle w:val=\"Big\"/><w:numPr><w:ilvl w:val=\"0\"/><w:numId w:val=\"1\"/></w:numPr>"), "word/styles.xml", styles, "word/numbering.xml", numbering,
                "word/_rels/document.xml.rels", Docx.Rels("s", "styles", "styles.xml", "n", "numbering", "numbering.xml"));
            new DocumentLayouter().Layout(document);
            // The paragraph's layout info holds the computed label "1." and its character format,
            // whose render size must come from the paragraph style rather than a default.
            ParagraphLayoutInfo info = (ParagraphLayoutInfo)document.Sections[0].Paragraphs[0].m_layoutInfo;
            Assert.Equal("1.", info.ListValue);
            Assert.Equal(28, info.CharacterFormat.GetFontSizeToRender());
        }

        [Fact]
        public void PdfHasTheOutlineTheLinksAndTheHighlight()
        {
            // The first paragraph has an internal link to bookmark "target", an external link
            // through relationship x, and a yellow-highlighted run. The second paragraph starts
            // with a page break, so the bookmark lies on page two.
            WordDocument document = Docx.Open(Docx.P("<w:hyperlink w:anchor=\"target\">" + Docx.R("inner") + "</w:hyperlink><w:hyperlink r:id=\"x\">" + Docx.R("outer") + "</w:hyperlink>" + Docx.R("marked", "<w:highlight w:val=\"yellow\"/>"))
                + Docx.P("<w:r><w:br w:type=\"page\"/></w:r><w:bookmarkStart w:id=\"0\" w:name=\"target\"/>" + Docx.R("here") + "<w:bookmarkEnd w:id=\"0\"/>"),
                "word/_rels/document.xml.rels", Docx.Rels("x", "hyperlink", "https://example.com/x"));
            MemoryStream stream = new MemoryStream();
            new Syncfusion.DocToPDFConverter.DocToPDFConverter().ConvertToPDF(document).Save(stream);
            // Code page 28591 (ISO-8859-1) maps each byte to one character, so string offsets of
            // regex matches equal byte offsets into the stream, which the inflation loop relies
            // on.
            string pdf = Encoding.GetEncoding(28591).GetString(stream.ToArray());
            Assert.Contains("/URI(https://example.com/x)", pdf);
            Assert.Contains("/Title (target)", pdf);
            // The page tree's Kids array ends with page two's object number right before "]/Count
            // 2". Two destinations must point to that page: the internal link and the outline
            // entry made from the bookmark.
            string page2 = System.Text.RegularExpressions.Regex.Match(pdf, @"(\d+) 0 R ?\]/Count 2").Groups[1].Value;
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(pdf, @"/Dest\[" + page2 + " 0 R").Count);
            StringBuilder content = new StringBuilder();
            // Each FlateDecode stream starts after its dictionary and line end. Skipping two bytes
            // passes over the zlib header, since DeflateStream reads raw deflate data, and the
            // decoder stops at the end of the compressed data.
            foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(pdf, @"/FlateDecode/Length (\d+)>>stream\r?\n"))
                using (DeflateStream inflate = new DeflateStream(new MemoryStream(stream.ToArray(), m.Index + m.Length + 2, int.Parse(m.Groups[1].Value) - 2), CompressionMode.Decompress))
                    content.Append(new StreamReader(inflate, Encoding.GetEncoding(28591)).ReadToEnd());
            // "1 1 0 rg" sets the fill colour to red 1, green 1, blue 0, i.e. yellow, which comes
            // from the highlight.
            Assert.Contains("1 1 0 rg", content.ToString());
        }

        [Fact]
        public void APictureAfterALinkIsNotPartOfIt()
        {
            // The link text follows "see " on its own line, and a separate paragraph after it
            // holds an inline picture. Exactly one annotation must exist on the page, spanning a
            // single line (under 20 pt tall) and starting right of the margin.
            WordDocument document = Docx.Open(Docx.P("<w:bookmarkStart w:id=\"0\" w:name=\"intro\"/>" + Docx.R("Intro") + "<w:bookmarkEnd w:id=\"0\"/>")
                + Docx.P(Docx.R("see ") + "<w:hyperlink w:anchor=\"intro\">" + Docx.R("the intro") + "</w:hyperlink>") + Docx.P(ReaderObjectTests.Drawing("inline", "", "")),
                "word/_rels/document.xml.rels", Docx.Rels("rId9", "image", "media/image1.png"), "word/media/image1.png", ReaderObjectTests.Png());
            Syncfusion.Pdf.Interactive.PdfAnnotation link = Assert.Single(new Syncfusion.DocToPDFConverter.DocToPDFConverter().ConvertToPDF(document).Pages[0].Annotations);
            Assert.True(link.Bounds.Height < 20 && link.Bounds.X > 72, link.Bounds.ToString());
        }

        [Fact]
        public void ALinkThatWrapsToTheMarginStillCoversTheEndOfItsFirstLine()
        {
            // The leading words push the link start into the right half of the page so it wraps.
            // The one annotation must reach from near the left margin to past x 500, covering the
            // end of the first line as well as the wrapped part.
            WordDocument document = Docx.Open(Docx.P("<w:bookmarkStart w:id=\"0\" w:name=\"intro\"/>" + Docx.R("Intro") + "<w:bookmarkEnd w:id=\"0\"/>")
                + Docx.P(Docx.R("Some words that lead the line to the right half of the page before ") + "<w:hyperlink w:anchor=\"intro\">" + Docx.R("the link text that wraps onto the next line of the paragraph") + "</w:hyperlink>"));
            Syncfusion.Pdf.Interactive.PdfAnnotation link = Assert.Single(new Syncfusion.DocToPDFConverter.DocToPDFConverter().ConvertToPDF(document).Pages[0].Annotations);
            Assert.True(link.Bounds.X < 80 && link.Bounds.Right > 500, link.Bounds.ToString());
        }

        [Fact]
        public void CapitalsOfAnEmbossedRunAndHyphensBeforeANonBreakingSpaceAreDrawnAsWritten()
        {
            // Caps with emboss must still render uppercase, and a hyphenated word followed by a
            // non-breaking space must keep its hyphen. Both are checked on text extracted from the
            // saved PDF.
            WordDocument document = Docx.Open(Docx.P(Docx.R("embossed caps", "<w:caps/><w:emboss/>")) + Docx.P(Docx.R("well-known 10\u00a0km")));
            string path = PdfTool.TempPdf();
            new Syncfusion.DocToPDFConverter.DocToPDFConverter().ConvertToPDF(document).Save(path);
            string text = PdfTool.Run("pdftotext", "\"" + path + "\" -");
            File.Delete(path);
            Assert.DoesNotContain("embossed", text);
            Assert.Contains("EMBOSSED CAPS", text);
            Assert.Contains("well-known 10", text);
        }

        [Fact]
        public void PdfDrawingMeasuresTextAsTheLayoutDoes()
        {
            Syncfusion.Pdf.PdfDocument pdf = new Syncfusion.Pdf.PdfDocument();
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(1, 1))
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
            {
                // A PDF drawing context over a fresh page, backed by a 1 by 1 bitmap's graphics
                // for measuring. Its measured width must match the layouter's measurer to two
                // decimals, both with no character format and with small caps.
                var context = new Syncfusion.DocToPdfConverter.Rendering.PDFDrawingContext(pdf.Pages.Add().Graphics, graphics, System.Drawing.GraphicsUnit.Point, pdf);
                System.Drawing.Font font = new System.Drawing.Font("Liberation Serif", 12);
                foreach (WCharacterFormat format in new[] { null, new WCharacterFormat(new WordDocument()) { SmallCaps = true } })
                    Assert.Equal(DocumentLayouter.Measurer.MeasureString("Small caps, text", font, null, format, false, Syncfusion.Office.FontScriptType.English).Width,
                        context.MeasureString("Small caps, text", font, null, format, false, Syncfusion.Office.FontScriptType.English).Width, 2);
            }
        }

        [Fact]
        public void KeepWithNextMovesTheLastParagraphOfAPageOn()
        {
            // Ninety one-word paragraphs, with keepNext on the one whose index equals keep. A keep
            // of -1 marks none, and that first layout gives n, the number of paragraphs that fit
            // on page one.
            Func<int, string> body = keep => string.Concat(Enumerable.Range(0, 90).Select(i => P("p" + i, i == keep ? "<w:keepNext/>" : "")));
            int n = Items(Layout(body(-1))[0]).Count();
            // Marking paragraph n - 1, the last that fits, ties it to paragraph n on the next
            // page. It therefore moves over, leaving n - 1 items on page one and starting page
            // two.
            PageCollection pages = Layout(body(n - 1));
            Assert.Equal(n - 1, Items(pages[0]).Count());
            Assert.Equal("p" + (n - 1), ((WParagraph)Items(pages[1]).First().Widget).Text);
        }
        /// <summary>
        /// Pre-order flattening of a widget and all its descendants, parents before children.
        /// </summary>
        private static IEnumerable<LayoutedWidget> All(LayoutedWidget widget) => new[] { widget }.Concat(widget.ChildWidgets.SelectMany(All));

        /// <summary>
        /// Table cell 3000 twips (150 pt) wide. Props go into tcPr after the width, for merge or
        /// border elements.
        /// </summary>
        private static string Cell(string content, string props = "") => "<w:tc><w:tcPr><w:tcW w:w=\"3000\" w:type=\"dxa\"/>" + props + "</w:tcPr>" + content + "</w:tc>";

        /// <summary>
        /// A table with two 3000 twip grid columns around the given rows.
        /// </summary>
        private static string Table(string rows) => "<w:tbl><w:tblGrid><w:gridCol w:w=\"3000\"/><w:gridCol w:w=\"3000\"/></w:tblGrid>" + rows + "</w:tbl>";

        [Fact]
        public void CommentsGetBalloonsBesideTheirLinesInTheMarkupAreaThatWidensThePage()
        {
            // Each mark wraps one text run in a comment range and follows it with the reference
            // run. The comment template takes the id and holds a one-line note with author
            // initials.
            Func<int, string> mark = id => "<w:commentRangeStart w:id=\"" + id + "\"/>" + Docx.R("text") + "<w:commentRangeEnd w:id=\"" + id + "\"/><w:r><w:commentReference w:id=\"" + id + "\"/></w:r>";
            string comment = "<w:comment w:id=\"{0}\" w:initials=\"JD\">" + Docx.P(Docx.R("note")) + "</w:comment>";
            WordDocument document = Docx.Open(Docx.P(mark(0) + mark(1)), "word/comments.xml", Docx.Part("comments", string.Format(comment, 0) + string.Format(comment, 1)),
                "word/_rels/document.xml.rels", Docx.Rels("c", "comments", "comments.xml"));
            Page page = new DocumentLayouter().Layout(document)[0];
            // Two comments give two balloons. Each balloon widget is placed 30 pt right of the
            // right margin line, at the markup's line position less its extra spacing.
            Assert.Equal(2, document.TrackChangesBalloonCount);
            CommentsMarkups first = (CommentsMarkups)page.TrackChangesMarkups[0];
            LayoutedWidget balloon = first.LtWidget, next = page.TrackChangesMarkups[1].LtWidget;
            Assert.Equal(page.Setup.PageSize.Width - page.Setup.Margins.Right + 30, balloon.Bounds.X, 1);
            Assert.Equal(first.Position.Y - first.ExtraSpacing, balloon.Bounds.Y, 1);
            // Balloons stack without overlapping: the second starts at or below the first's
            // bottom.
            Assert.True(next.Bounds.Y >= balloon.Bounds.Bottom);
            // The balloon text starts with the initials and the comment's 1-based number, then the
            // note.
            Assert.StartsWith("Commented [JD1]: note", ((WParagraph)balloon.ChildWidgets[0].Widget).Text);
            // In the PDF, the page width is the text area's right edge plus 260 pt of markup area.
            Assert.Equal(page.Setup.PageSize.Width - page.Setup.Margins.Right + 260, new Syncfusion.DocToPDFConverter.DocToPDFConverter().ConvertToPDF(document).Pages[0].Size.Width, 1);
        }

        [Fact]
        public void MergedCellContentThatRunsPastThePageGoesOnOnTheNextPage()
        {
            // Seventy one-line paragraphs in the restarting merged cell run far past one 648 pt
            // page.
            string merged = string.Concat(Enumerable.Range(0, 70).Select(i => P("m" + i)));
            string rows = "<w:tr>" + Cell(merged, "<w:vMerge w:val=\"restart\"/>") + Cell(P("a")) + "</w:tr>" + "<w:tr>" + Cell("<w:p/>", "<w:vMerge/>") + Cell(P("b")) + "</w:tr><w:tr>" + Cell(P("c")) + Cell(P("d")) + "</w:tr>";
            PageCollection pages = Layout(Table(rows));
            // Every text piece under the body widgets of all pages. Comparing sorted texts shows
            // each of m0..m69 and a..d appears exactly once: none lost and none repeated across
            // the page split.
            List<LayoutedWidget> texts = pages.SelectMany(p => All(p.PageWidgets[2])).Where(w => w.Widget is WTextRange).ToList();
            Assert.Equal(Enumerable.Range(0, 70).Select(i => "m" + i).Concat(new[] { "a", "b", "c", "d" }).OrderBy(t => t), texts.Select(w => ((WTextRange)w.Widget).Text).OrderBy(t => t));
            // No text may pass the bottom margin at 720, and the table must end on page two.
            Assert.All(texts, w => Assert.True(w.Bounds.Bottom <= 720.5f));
            Assert.Equal(2, pages.Count);
        }

        [Fact]
        public void RowsMakeRoomForTheirBorders()
        {
            // A single bottom border of size 48 eighths of a point, i.e. 6 pt thick.
            string thick = "<w:tcBorders><w:bottom w:val=\"single\" w:sz=\"48\"/></w:tcBorders>";
            LayoutedWidget table = Items(Layout(Table("<w:tr>" + Cell(P("a"), thick) + Cell(P("b")) + "</w:tr><w:tr>" + Cell(P("c"), thick) + Cell(P("d")) + "</w:tr>"))[0]).First(w => w.Widget is WTable);
            LayoutedWidget second = table.ChildWidgets[1];
            // In the second row, the first cell sits under a cell with a 6 pt bottom border, so
            // its content starts 6 pt below the row top. The second cell has no such border above
            // and starts at the row top.
            Assert.Equal(second.Bounds.Y + 6, second.ChildWidgets[0].ChildWidgets[0].ChildWidgets[0].Bounds.Y, 1);
            Assert.Equal(second.Bounds.Y, second.ChildWidgets[1].ChildWidgets[0].ChildWidgets[0].Bounds.Y, 1);
            // The last row's own 6 pt bottom border extends the table 6 pt past that row's bottom,
            // and the same 6 pt is stored as the cell's bottom padding.
            Assert.Equal(second.Bounds.Bottom + 6, table.Bounds.Bottom, 1);
            Assert.Equal(6, ((CellLayoutInfo)((WTableCell)second.ChildWidgets[0].Widget).m_layoutInfo).BottomPadding, 1);
        }

        [Theory]
        [InlineData(false, 14, 0)]
        [InlineData(true, 28, 14)]
        public void AutoSpacingFollowsHtmlRulesUnlessTheDocumentTurnsThemOff(bool noHtml, float gap, float cellTop)
        {
            // Auto spacing before and after is applied to two body paragraphs and the paragraph in
            // a one-cell table. The settings part adds the compatibility flag only for the noHtml
            // case.
            string auto = "<w:spacing w:beforeAutospacing=\"1\" w:afterAutospacing=\"1\"/>";
            WordDocument document = Docx.Open(Docx.P(Docx.R("a"), auto) + Docx.P(Docx.R("b"), auto) + Table("<w:tr>" + Cell(Docx.P(Docx.R("c"), auto)) + "</w:tr>"),
                "word/settings.xml", Docx.Part("settings", noHtml ? "<w:compat><w:doNotUseHTMLParagraphAutoSpacing/></w:compat>" : ""), "word/_rels/document.xml.rels", Docx.Rels("s", "settings", "settings.xml"));
            List<LayoutedWidget> lines = Lines(new DocumentLayouter().Layout(document)[0]).ToList();
            // With HTML rules the gap between the two paragraphs is 14 pt. With the flag set, the
            // gap is 28 pt (14 after plus 14 before), and the first paragraph in the cell gets a
            // 14 pt top margin instead of 0.
            Assert.Equal(gap, lines[1].Bounds.Y - lines[0].Bounds.Bottom, 1);
            ParagraphLayoutInfo cell = (ParagraphLayoutInfo)((WTable)document.Sections[0].Body.ChildEntities[2]).Rows[0].Cells[0].Paragraphs[0].m_layoutInfo;
            Assert.Equal(cellTop, cell.TopMargin);
            Assert.Equal(cellTop, cell.Margins.Top);
        }

        [Fact]
        public void TextOfADiamondInAGroupGoesInTheDiamond()
        {
            // VML group of 200 by 100 pt at page position 40, 100, with one diamond shape filling
            // the whole group coordinate space and holding a text box.
            string group = "<w:r><w:pict><v:group style=\"position:absolute;margin-left:40pt;margin-top:100pt;width:200pt;height:100pt;mso-position-horizontal-relative:page;mso-position-vertical-relative:page\" coordsize=\"200,100\">"
                + "<v:shapetype id=\"_x0000_t4\" coordsize=\"21600,21600\" o:spt=\"4\" path=\"m,10800l10800,l21600,10800l10800,21600xe\"/><v:shape type=\"#_x0000_t4\" style=\"position:absolute;left:0;top:0;width:200;height:100\">"
                + "<v:textbox><w:txbxContent>" + Docx.P(Docx.R("in")) + "</w:txbxContent></v:textbox></v:shape></v:group></w:pict></w:r>";
            Page page = new DocumentLayouter().Layout(Docx.Open(Docx.P(group)))[0];
            LayoutedWidget shape = All(page.PageWidgets[2]).First(w => w.Widget is ChildShape);
            LayoutedWidget text = All(shape).First(w => w.Widget is WTextRange);
            // A diamond filling a 200 by 100 box leaves its corners empty, so text inside it must
            // start at least a quarter of each size in: 50 pt across and 25 pt down.
            Assert.True(text.Bounds.X >= shape.Bounds.X + 50 && text.Bounds.Y >= shape.Bounds.Y + 25, text.Bounds + " in " + shape.Bounds);
        }

        [Fact]
        public void ContinuousSectionStartsBelowTheBalancedColumns()
        {
            // This paragraph ends a continuous two-column section, and the section after it,
            // closed by sectExtra, is continuous with one column.
            string section = "<w:p><w:pPr><w:sectPr><w:type w:val=\"continuous\"/><w:pgSz w:w=\"12240\" w:h=\"15840\"/><w:pgMar w:top=\"1440\" w:right=\"1440\" w:bottom=\"1440\" w:left=\"1440\"/><w:cols w:num=\"2\" w:space=\"720\"/></w:sectPr></w:pPr></w:p>";
            LayoutedWidget body = Layout(P(Long(100)) + section + P("after"), "<w:type w:val=\"continuous\"/>")[0].PageWidgets[2];
            // Three column widgets on the page: the two balanced columns of 100 words, whose
            // heights differ by under 15 pt, and the following section's single column, which
            // starts below the taller of them.
            Assert.Equal(3, body.ChildWidgets.Count);
            LayoutedWidget left = body.ChildWidgets[0], right = body.ChildWidgets[1];
            Assert.True(right.Bounds.X > left.Bounds.Right && Math.Abs(left.Bounds.Height - right.Bounds.Height) < 15);
            Assert.True(body.ChildWidgets[2].Bounds.Y >= Math.Max(left.Bounds.Bottom, right.Bounds.Bottom) - 0.01f);
        }

        [Theory]
        [InlineData("w:hAnchor=\"text\" w:x=\"1440\" w:vAnchor=\"text\"", 144, 72)]
        [InlineData("w:hAnchor=\"margin\" w:xAlign=\"right\" w:vAnchor=\"margin\" w:y=\"1440\"", 396, 144)]
        [InlineData("w:hAnchor=\"page\" w:xAlign=\"center\" w:vAnchor=\"page\" w:y=\"2880\"", 234, 144)]
        public void FramedParagraphIsPlacedAtItsPositionAndTextWrapsBesideIt(string frame, float x, float y)
        {
            // A framed paragraph 2880 twips (144 pt) wide with text wrapping around it, followed
            // by 150 words. Text anchor x 1440 gives 72 + 72 = 144 and y stays at the paragraph
            // top 72. Margin right gives 540 - 144 = 396 and y 72 + 72 = 144. Page center gives
            // (612 - 144) / 2 = 234 and y 2880 twips = 144.
            List<LayoutedWidget> items = Items(Layout(P("framed", "<w:framePr w:w=\"2880\" w:wrap=\"around\" " + frame + "/>") + P(Long(150)))[0]).ToList();
            System.Drawing.RectangleF bounds = items[0].Bounds;
            Assert.Equal(new[] { x, y, 144 }, new[] { bounds.X, bounds.Y, items[0].ChildWidgets[0].Bounds.Width }, new FloatNear());
            // The frame takes no space in the flow: the long paragraph still starts at 72. Some of
            // its lines sit level with the frame, yet no word overlaps it.
            Assert.Equal(72, items[1].Bounds.Y, 1);
            Assert.Contains(items[1].ChildWidgets, l => l.Bounds.Y < bounds.Bottom && l.Bounds.Bottom > bounds.Y);
            Assert.DoesNotContain(items[1].ChildWidgets, l => l.ChildWidgets.Any(w => w.Bounds.IntersectsWith(bounds)));
        }

        [Fact]
        public void ColumnSectionBreakGoesOnInTheNextColumnOfThePage()
        {
            string cols = "<w:cols w:num=\"2\" w:space=\"720\"/>";
            // The first section ends at the empty paragraph and has two columns, and the last
            // section starts with nextColumn. So "two" opens the second column, x 324 at top 72,
            // on the same page.
            PageCollection pages = Layout(P("one") + P("", "<w:sectPr><w:pgSz w:w=\"12240\" w:h=\"15840\"/><w:pgMar w:top=\"1440\" w:right=\"1440\" w:bottom=\"1440\" w:left=\"1440\"/>" + cols + "</w:sectPr>") + P("two"), "<w:type w:val=\"nextColumn\"/>" + cols);
            Assert.Single(pages);
            Assert.Equal(new[] { 72f, 72 + 216 + 36 }, new[] { Lines(pages[0]).First().Bounds.X, Lines(pages[0]).Last().Bounds.X });
            Assert.Equal(72, Lines(pages[0]).Last().Bounds.Y, 1);
        }

        [Fact]
        public void RightToLeftRunsAndTableCellsAreInDisplayOrder()
        {
            string rtl = "<w:rtl/>", cells = "<w:tr>" + Cell(P("a")) + Cell(P("b")) + "</w:tr>";
            // First paragraph: right-to-left direction with Hebrew runs around a left-to-right
            // word and a number. Second paragraph: left-to-right with Hebrew words between Latin
            // letters. Last: a two-cell table with bidiVisual set.
            Page page = Layout(P(Docx.R("שלום ", rtl) + Docx.R("world") + Docx.R(" עולם 12", rtl), "<w:bidi/>") + P(Docx.R("x שלום עולם y"))
                + Table(cells).Replace("<w:tblGrid>", "<w:tblPr><w:bidiVisual/></w:tblPr><w:tblGrid>"))[0];
            // Text of a line piece, whether it is a split part of a run or a whole run.
            Func<LayoutedWidget, string> text = w => (w.Widget as SplitStringWidget)?.SplittedText ?? (w.Widget as WTextRange).Text;
            List<LayoutedWidget> lines = Lines(page).ToList();
            for (int i = 0; i < 2; i++)
            {
                // Non-blank pieces ordered left to right must read in display order, not storage
                // order. Pieces holding any character from U+0590 up are marked RTL, and all
                // others have no range type.
                List<LayoutedWidget> words = lines[i].ChildWidgets.Where(w => text(w).Trim().Length > 0).OrderBy(w => w.Bounds.X).ToList();
                Assert.Equal(i == 0 ? "12|עולם|world|שלום" : "x|עולם|שלום|y", string.Join("|", words.Select(w => text(w).Trim())));
                Assert.All(words, w => Assert.Equal(text(w).Any(c => c >= 0x590) ? Syncfusion.Office.CharacterRangeType.RTL : Syncfusion.Office.CharacterRangeType.None, w.CharacterRange));
            }
            // The right-to-left paragraph is aligned to its start side, so its rightmost piece
            // ends at the margin, 540.
            Assert.Equal(540, lines[0].ChildWidgets.Max(w => w.Bounds.Right), 1);
            LayoutedWidget row = Items(page).Last().ChildWidgets[0];
            // With bidiVisual, the first cell is drawn to the right of the second.
            Assert.True(row.ChildWidgets[0].Bounds.X > row.ChildWidgets[1].Bounds.X);
        }

        [Theory]
        [InlineData(@"\qr", 540)]
        [InlineData(@"\ql", 72)]
        public void RtfAlignsARightToLeftParagraphAsSeen(string align, float edge)
        {
            string path = Path.Combine(Path.GetTempPath(), "layout_" + Guid.NewGuid().ToString("N") + ".rtf");
            // An RTF page 12240 twips wide with 1440 twip margins and one right-to-left paragraph.
            // With \qr the text must end at 540, and with \ql it must start at 72, so the
            // alignment is kept as seen and not mirrored.
            File.WriteAllText(path, @"{\rtf1\ansi\paperw12240\margl1440\margr1440\pard\rtlpar" + align + @" text\par}");
            WordDocument document = new WordDocument();
            document.Open(path);
            // Open has already read the file, so it can be removed before layout.
            File.Delete(path);
            LayoutedWidget text = Lines(new DocumentLayouter().Layout(document)[0]).Single().ChildWidgets.Single();
            Assert.Equal(edge, edge > 72 ? text.Bounds.Right : text.Bounds.X, 1);
        }

        [Fact]
        public void TextTheFontLacksIsDrawnAndMeasuredInAFallbackFont()
        {
            // The star characters are expected to be missing from the default font. The saved PDF
            // must embed DejaVuSans for them.
            WordDocument document = Docx.Open(Docx.P(Docx.R("a★★★★")));
            MemoryStream stream = new MemoryStream();
            new Syncfusion.DocToPDFConverter.DocToPDFConverter().ConvertToPDF(document).Save(stream);
            Assert.Contains("DejaVuSans", Encoding.GetEncoding(28591).GetString(stream.ToArray()));
            LayoutedWidget stars = Lines(new DocumentLayouter().Layout(document)[0]).Single().ChildWidgets.Last();
            // The stars' laid-out width must equal their measurement in DejaVu Sans at the
            // paragraph's render size.
            System.Drawing.Font font = new System.Drawing.Font("DejaVu Sans", document.Sections[0].Paragraphs[0].BreakCharacterFormat.GetFontSizeToRender());
            Assert.Equal(DocumentLayouter.Measurer.MeasureString("★★★★", font, null, Syncfusion.Office.FontScriptType.English).Width, stars.Bounds.Width, 1);
        }

        [Fact]
        public void FieldWithoutTextOfItsOwnIsNoTallerThanItsText()
        {
            // A SHAPE field with an empty result. A line holding it before "text" must be as tall
            // as a plain "text" line, to two decimals.
            string field = "<w:r><w:fldChar w:fldCharType=\"begin\"/></w:r><w:r><w:instrText>SHAPE</w:instrText></w:r><w:r><w:fldChar w:fldCharType=\"separate\"/></w:r><w:r><w:fldChar w:fldCharType=\"end\"/></w:r>";
            Assert.Equal(Lines(Layout(P("text"))[0]).First().Bounds.Height, Lines(Layout("<w:p>" + field + Docx.R("text") + "</w:p>")[0]).First().Bounds.Height, 2);
        }

        /// <summary>A floating 108 x 60 pt rectangle at x from the margin and y from the given origin.</summary>
        private static string Float(string wrap, int x, string vFrom = "paragraph", int y = 0)
            => "<w:r><w:drawing><wp:anchor distT=\"0\" distB=\"0\" distL=\"0\" distR=\"0\" behindDoc=\"0\"><wp:positionH relativeFrom=\"margin\"><wp:posOffset>" + x * 12700
            + "</wp:posOffset></wp:positionH><wp:positionV relativeFrom=\"" + vFrom + "\"><wp:posOffset>" + y * 12700 + "</wp:posOffset></wp:positionV><wp:extent cx=\"1371600\" cy=\"762000\"/>"
            + wrap + "<wp:docPr id=\"1\" name=\"s\"/><a:graphic><a:graphicData uri=\"http://schemas.microsoft.com/office/word/2010/wordprocessingShape\"><wps:wsp><wps:spPr><a:prstGeom prst=\"rect\"/></wps:spPr><wps:bodyPr/></wps:wsp></a:graphicData></a:graphic></wp:anchor></w:drawing></w:r>";

        /// <summary>
        /// Pieces of a line that hold text, as whole runs or split parts, leaving out shapes and
        /// other inline items.
        /// </summary>
        private static IEnumerable<LayoutedWidget> Texts(LayoutedWidget line) => line.ChildWidgets.Where(w => w.Widget is WTextRange || w.Widget is SplitStringWidget);

        [Theory]
        [InlineData("bothSides", true, true, 200)]
        [InlineData("bothSides", false, true, 20)]
        [InlineData("left", true, false, 200)]
        [InlineData("right", false, true, 200)]
        [InlineData("largest", true, false, 200)]
        public void TextWrapsOnTheSidesOfAFloatThatItsWrapTypeGivesWhereWordsFit(string side, bool left, bool right, int x)
        {
            // The float covers x 72 + x to that plus 108, and from the paragraph top 72 down to
            // 132, so lines above y 132 are beside it.
            float start = 72 + x, end = start + 108;
            // bothSides at 200 leaves room on both sides. bothSides at 20 leaves a 20 pt strip on
            // the left too narrow for a word, so only the right is used. For largest at 200, the
            // left side (200 pt) beats the right (468 - 308 = 160 pt).
            List<LayoutedWidget> beside = Lines(Layout("<w:p>" + Float("<wp:wrapSquare wrapText=\"" + side + "\"/>", x) + Docx.R(Long(150)) + "</w:p>")[0]).Where(l => l.Bounds.Y < 132).ToList();
            Assert.Equal(left, beside.Any(l => l.Bounds.Right <= start + 0.01f && Texts(l).Any()));
            Assert.Equal(right, beside.Any(l => l.Bounds.X >= end - 0.01f && Texts(l).Any()));
            // No text piece beside the float may overlap its horizontal span.
            Assert.DoesNotContain(beside.SelectMany(Texts), w => w.Bounds.Right > start + 0.01f && w.Bounds.X < end - 0.01f);
            // When both sides take text, the first two lines share a top: one ends before the
            // float, and the next starts after it.
            if (left && right)
                Assert.True(beside[0].Bounds.Right <= start + 0.01f && beside[1].Bounds.X >= end - 0.01f && beside[0].Bounds.Y == beside[1].Bounds.Y);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void FloatOrFrameAnchoredToTheMarginPushesBackTextBeforeIt(bool frame)
        {
            // Both variants place a 108 by 60 pt box 200 pt right of and 20 pt below the margin
            // corner, i.e. at 272, 92. The frame gives this as 2160 by 1200 twips at 4000, 400.
            string item = frame ? P("framed", "<w:framePr w:w=\"2160\" w:h=\"1200\" w:hRule=\"exact\" w:wrap=\"around\" w:hAnchor=\"margin\" w:x=\"4000\" w:vAnchor=\"margin\" w:y=\"400\"/>")
                : "<w:p>" + Float("<wp:wrapSquare wrapText=\"bothSides\"/>", 200, "margin", 20) + "</w:p>";
            // The item comes after the long paragraph, but its margin anchor puts it level with
            // that paragraph's earlier lines, which must still wrap around it.
            List<LayoutedWidget> lines = Items(Layout(P(Long(80)) + item)[0]).First().ChildWidgets.ToList();
            System.Drawing.RectangleF box = new System.Drawing.RectangleF(272, 92, 108, 60);
            Assert.DoesNotContain(lines.SelectMany(Texts), w => w.Bounds.IntersectsWith(box));
            // Some line level with the box must start past its right edge, 272 + 108 = 380.
            Assert.Contains(lines, l => l.Bounds.Y > 92 && l.Bounds.Y < 152 && l.Bounds.X >= 379.99f);
        }

        [Fact]
        public void TabStopsOfARightToLeftParagraphAreMeasuredFromTheRight()
        {
            // A right-to-left paragraph with a 720 twip (36 pt) start indent, a 1440 twip (72 pt)
            // end indent and a left tab stop at 2880 twips (144 pt).
            string props = "<w:bidi/><w:ind w:left=\"720\" w:right=\"1440\"/><w:tabs><w:tab w:val=\"left\" w:pos=\"2880\"/></w:tabs>", rtl = "<w:rtl/>";
            List<LayoutedWidget> texts = Texts(Lines(Layout("<w:p><w:pPr>" + props + "</w:pPr>" + Docx.R("א", rtl) + "<w:r><w:rPr><w:rtl/></w:rPr><w:tab/></w:r>" + Docx.R("ב", rtl) + "</w:p>")[0]).Single()).ToList();
            // Read from the right, the first letter ends 36 pt inside the right margin at 504. The
            // tab stop puts the second letter's right edge 144 pt in from the right margin, at
            // 396.
            Assert.Equal(new[] { 504f, 396 }, texts.Where(w => ((WTextRange)w.Widget).Text != "\t").Select(w => w.Bounds.Right).OrderByDescending(r => r), new FloatNear());
        }

        [Fact]
        public void FrameClipHoldsTheParagraphBorders()
        {
            // Borders on all four sides, 12 eighths (1.5 pt) wide and 4 pt away from the text.
            string box = "<w:pBdr>" + string.Concat(new[] { "top", "left", "bottom", "right" }.Select(s => "<w:" + s + " w:val=\"single\" w:sz=\"12\" w:space=\"4\"/>")) + "</w:pBdr>";
            // The frame sits 72 pt from the left margin corner and is 144 pt wide, so its text
            // spans x 144 to 288.
            LayoutedWidget frame = Items(Layout(P("framed", "<w:framePr w:w=\"2880\" w:hAnchor=\"margin\" w:x=\"1440\" w:vAnchor=\"margin\" w:y=\"1440\"/>" + box))[0]).First();
            WParagraph paragraph = (WParagraph)frame.Widget;
            System.Drawing.RectangleF clip = frame.GetFrameClipBounds(frame.Bounds, paragraph.ParagraphFormat, (ParagraphLayoutInfo)paragraph.m_layoutInfo, 12);
            // The side borders are drawn 4 pt out, 1.5 pt wide, and a further 1.5 pt out by the drawing.
            Assert.True(clip.Left <= 144 - 4 - 1.5f - 1.5f - 0.75f && clip.Right >= 288 + 4 + 1.5f + 1.5f + 0.75f);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DeletionsShownInBalloonsAndFormatChangesGetBalloons(bool showDeleted)
        {
            // One run deleted and one made bold with a recorded format change, both by the same
            // author id.
            string author = " w:id=\"1\" w:author=\"A\"";
            WordDocument document = Docx.Open(Docx.P(Docx.R("keep ") + "<w:del" + author + "><w:r><w:delText>gone</w:delText></w:r></w:del><w:r><w:rPr><w:b/><w:rPrChange" + author + "><w:rPr/></w:rPrChange></w:rPr><w:t>bold</w:t></w:r>"));
            document.RevisionOptions.ShowDeletedText = showDeleted;
            Page page = new DocumentLayouter().Layout(document)[0];
            // With deleted text shown, only the format change gets a balloon. When hidden, the
            // deletion gets one as well and comes first.
            Assert.Equal((showDeleted ? "" : "Deleted: gone|") + "Formatted: Font: Bold", string.Join("|", page.TrackChangesMarkups.Select(m => ((WParagraph)m.LtWidget.ChildWidgets[0].Widget).Text)));
            // The line holds the deleted text inline only when it is shown.
            List<LayoutedWidget> texts = Texts(Lines(page).Single()).ToList();
            Assert.Equal(showDeleted ? "keep gone bold" : "keep bold", string.Join(" ", texts.Select(w => ((WTextRange)w.Widget).Text.Trim())));
            // The first markup's position is at the x of the line's last text piece.
            Assert.Equal(texts.Last().Bounds.X, page.TrackChangesMarkups[0].Position.X, 1);
        }

        [Theory]
        [InlineData("lowerRoman", 0, "|i")]
        [InlineData("upperRoman", 3999, "MMMCMXCIX|MMMM")]
        [InlineData("upperLetter", 0, "|A")]
        public void PageNumberOfTheSectionStyleShowsNothingForPageZero(string format, int start, string numbers)
        {
            // A PAGE field whose stored result "9" must be replaced by the computed number on each
            // of the two pages.
            string page = "<w:p><w:r><w:fldChar w:fldCharType=\"begin\"/></w:r><w:r><w:instrText>PAGE</w:instrText></w:r><w:r><w:fldChar w:fldCharType=\"separate\"/></w:r>" + Docx.R("9") + "<w:r><w:fldChar w:fldCharType=\"end\"/></w:r></w:p>";
            // The pageBreakBefore paragraph starts the second page, and pgNumType sets the number
            // format and first number. Start 0 shows nothing on page one in each format. Upper
            // roman shows 3999 in full and 4000 as four M letters, and the other formats show 1 as
            // i or A.
            PageCollection pages = Layout(page + P("", "<w:pageBreakBefore/>") + page, "<w:pgNumType w:fmt=\"" + format + "\" w:start=\"" + start + "\"/>");
            Assert.Equal(numbers, string.Join("|", pages.Cast<Page>().Select(p => Lines(p).SelectMany(l => l.ChildWidgets).Single(w => w.Widget is WField).TextTag)));
        }

        [Theory]
        [InlineData("\u0640\u0643\u0640", "\u0640\uFEDC\u0640")]
        [InlineData("\u0628\u0621\u0644\u0627", "\uFE8F\uFE80\uFEFB")]
        public void ArabicLettersJoinTatweelButNotAHamzaAfterThem(string text, string shaped)
            => Assert.Equal(shaped, new Syncfusion.DocIO.Rendering.ArabicShapeRenderer().Shape(text.ToCharArray(), 0));

        [Fact]
        public void MembersOfANestedGroupArePlacedInItsSpace()
        {
            // Builds a transform: offset and extent in EMU, plus optional child offset and extent
            // defining the group's inner coordinate space.
            Func<int, int, int, int, string, string> xfrm = (x, y, cx, cy, ch) => "<a:xfrm><a:off x=\"" + x + "\" y=\"" + y + "\"/><a:ext cx=\"" + cx + "\" cy=\"" + cy + "\"/>" + ch + "</a:xfrm>";
            string rect = "<wps:wsp><wps:cNvSpPr/><wps:spPr>" + xfrm(500, 500, 500, 500, "") + "<a:prstGeom prst=\"rect\"/></wps:spPr><wps:bodyPr/></wps:wsp>";
            // The inner group sits 100 pt right in the outer group, 100 by 100 pt in size, with a
            // 1000 by 1000 child space, so one child unit is 0.1 pt.
            string inner = "<wpg:grpSp><wpg:grpSpPr>" + xfrm(1270000, 0, 1270000, 1270000, "<a:chOff x=\"0\" y=\"0\"/><a:chExt cx=\"1000\" cy=\"1000\"/>") + "</wpg:grpSpPr>" + rect + "</wpg:grpSp>";
            // The outer group is 200 by 100 pt at the page origin, and its child space equals its
            // extent, so its children use EMU unscaled.
            string group = "<w:r><w:drawing><wp:anchor behindDoc=\"0\"><wp:positionH relativeFrom=\"page\"><wp:posOffset>0</wp:posOffset></wp:positionH><wp:positionV relativeFrom=\"page\"><wp:posOffset>0</wp:posOffset></wp:positionV>"
                + "<wp:extent cx=\"2540000\" cy=\"1270000\"/><wp:wrapNone/><wp:docPr id=\"1\" name=\"g\"/><a:graphic><a:graphicData uri=\"http://schemas.microsoft.com/office/word/2010/wordprocessingGroup\">"
                + "<wpg:wgp xmlns:wpg=\"http://schemas.microsoft.com/office/word/2010/wordprocessingGroup\"><wpg:grpSpPr>" + xfrm(0, 0, 2540000, 1270000, "<a:chOff x=\"0\" y=\"0\"/><a:chExt cx=\"2540000\" cy=\"1270000\"/>") + "</wpg:grpSpPr>"
                + inner + "</wpg:wgp></a:graphicData></a:graphic></wp:anchor></w:drawing></w:r>";
            LayoutedWidget member = All(Layout("<w:p>" + group + "</w:p>")[0].PageWidgets[2]).Single(w => w.Widget is ChildShape && !(w.Widget is ChildGroupShape));
            // The rectangle at 500, 500 of size 500 in inner units maps to 50, 50 of size 50 pt,
            // shifted by the inner group's 100 pt: 150, 50, 50, 50.
            Assert.Equal(new[] { 150f, 50, 50, 50 }, new[] { member.Bounds.X, member.Bounds.Y, member.Bounds.Width, member.Bounds.Height }, new FloatNear());
        }

        [Fact]
        public void TableRowsGoBelowAFloatLaidOutBeforeTheTable()
        {
            // A 108 by 60 pt float at the margin, anchored in the paragraph before a table, spans
            // y 72 to 132.
            Page page = Layout("<w:p>" + Float("<wp:wrapSquare wrapText=\"bothSides\"/>", 0) + Docx.R("anchor") + "</w:p>" + Table("<w:tr>" + Cell(P(Long(20))) + Cell(P("b")) + "</w:tr>"))[0];
            LayoutedWidget row = Items(page).Last().ChildWidgets[0];
            // The table's first row starts at or below the float's bottom, 132, and the table
            // starts where that row does.
            Assert.True(row.Bounds.Y >= 132 - 0.01f, row.Bounds.ToString());
            Assert.Equal(Items(page).Last().Bounds.Y, row.Bounds.Y);
        }

        [Fact]
        public void BordersOfAFrameWithASetHeightGoRoundTheWholeFrame()
        {
            // An exact height of 2000 twips (100 pt) at the margin corner puts the frame bottom at
            // 72 + 100 = 172. The top border must not change it.
            LayoutedWidget frame = Items(Layout(P("framed", "<w:framePr w:w=\"2880\" w:h=\"2000\" w:hRule=\"exact\" w:hAnchor=\"margin\" w:x=\"0\" w:vAnchor=\"margin\" w:y=\"0\"/><w:pBdr><w:top w:val=\"single\" w:sz=\"4\"/></w:pBdr>"))[0]).First();
            Assert.Equal(172, frame.Bounds.Bottom, 1);
        }

        [Fact]
        public void AnchorThatGoesOnToTheNextPageTakesItsFloatAlongAndLeavesNoGap()
        {
            // fit is the number of one-line paragraphs a page holds.
            int fit = Lines(Layout(string.Concat(Enumerable.Repeat(P("x"), 80)))[0]).Count();
            // fit - 1 lines, then the anchor paragraph with a top-and-bottom float 100 pt from the
            // page top. The anchor moves to page two, taking its float along.
            PageCollection pages = Layout(string.Concat(Enumerable.Repeat(P("x"), fit - 1)) + "<w:p>" + Float("<wp:wrapTopAndBottom/>", 0, "page", 100) + Docx.R("anchor") + "</w:p>");
            List<LayoutedWidget> lines = Lines(pages[0]).ToList();
            Assert.Equal(fit - 1, lines.Count);
            // The lines left on page one stay packed, each starting at the previous one's bottom,
            // with no gap where the float would have gone.
            Assert.All(lines.Skip(1), l => Assert.Equal(lines[lines.IndexOf(l) - 1].Bounds.Bottom, l.Bounds.Y, 1));
            Assert.Contains(Lines(pages[1]).First().ChildWidgets, w => w.Widget is Shape);
        }

        /// <summary>
        /// Compares floats within half a point for the sequence assertions.
        /// </summary>
        private class FloatNear : IEqualityComparer<float>
        {
            public bool Equals(float a, float b) => Math.Abs(a - b) < 0.5f;
            /// <summary>
            /// A constant hash puts every value in one bucket, so Equals alone decides equality, as
            /// a tolerance comparison requires.
            /// </summary>
            public int GetHashCode(float value) => 0;
        }
    }
}
