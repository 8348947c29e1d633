/*
 * Checks the Word 97-2003 reader at two levels. Conversion tests copy a sample into a fresh
 * temporary folder, run the built converter as a separate process, extract the PDF's text with
 * pdftotext and look for expected and forbidden fragments. A batch test shows that one broken file
 * is reported while the next file in the folder is still converted. Model tests open samples
 * directly and check sections, formatting, lists, tables, fields, pictures, shapes, groups,
 * revisions and comments. Lower-level tests drive the metafile player on a bitmap and decode a
 * hand-built piece table.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.ReaderWriter.Biff_Records;
using Syncfusion.Layouting;
using Xunit;

namespace docToPDF.Tests.Doc
{
    /// <summary>Word 97-2003 files (made by LibreOffice from .docx and .fodt samples) read and converted.</summary>
    public class DocTests
    {
        /// <summary>Runs the built docToPDF.exe under Mono, as a user does, and returns what it printed.</summary>
        private static string Convert(string path)
        {
            // Looks for the converter beside the assembly that defines WordDocument.
            string exe = Path.Combine(Path.GetDirectoryName(typeof(WordDocument).Assembly.Location), "docToPDF.exe");
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" \"" + path + "\" -overwrite") { RedirectStandardOutput = true, UseShellExecute = false };
            using (Process process = Process.Start(info))
            {
                // All output is read before waiting for exit, because waiting first could stall
                // once the redirected pipe's buffer is full.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        private static string TempDir()
        {
            // A GUID in N format gives each call its own folder, so repeated or parallel runs do
            // not share files.
            string dir = Path.Combine(Path.GetTempPath(), "doc_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Each case gives the sample, the expected fragments and the forbidden fragments, each
        /// list separated by |. The forbidden parts are field code words and control characters
        /// that must not reach the page text.
        /// </summary>
        [Theory]
        [InlineData("features.doc", "Header line|Title Heading|Plain bold italic underline strike red highlight E=mc2 H2O Sans14 CAPS charstyle.|Centered paragraph."
            + "|• Bullet one|• Nested bullet|1. Number one|a) Sub a|b) Sub b|3. Number three|H1 H2 H3|Merged B2 C2|B3 C3|Link: site, note|Column text one|Column text two|End.|1 The footnote text.|Page 1 of 1", "HYPERLINK|PAGE|\u0002")]
        [InlineData("tables.doc", "First page header|Second heading|I. Roman one|I.1 Sub one|II. Roman two|V. Restarted at five|Span two|Outer mid|in1 in2|after inner"
            + "|Endnote here|Default header|After page break|Landscape section text.|i The endnote text.|Page III", "EMBED|PAGE ")]
        [InlineData("objects.doc", "Logo header|Kept inserted words deleted words end.|Floating: Lorem ipsum|Text in the box", "\b")]
        [InlineData("drawings.doc", "In frame|rect|Formula:|Shapes here:|Before commented words after.|Point comment.|First remark", "EMBED")]
        [InlineData("groups.doc", "Nested group below.|Inside", "\b")]
        public void ConvertsWithTheProgram(string file, string expected, string forbidden)
        {
            string path = Path.Combine(TempDir(), file);
            // The sample is copied so the PDF is written next to the copy in a temporary folder,
            // not beside the shared data file.
            File.Copy(Reader.Docx.DataFile(file), path);
            Assert.Contains("Successfully converted file 1 of 1", Convert(path));
            // pdftotext -layout pads columns with runs of spaces; collapsing spaces and tabs to
            // one space lets fragments such as Merged B2 C2 match.
            string text = Regex.Replace(PdfTool.Run("pdftotext", "-layout \"" + Path.ChangeExtension(path, ".pdf") + "\" -"), "[ \t]+", " ");
            foreach (string part in expected.Split('|'))
                Assert.Contains(part, text);
            foreach (string part in forbidden.Split('|'))
                Assert.DoesNotContain(part, text);
        }

        [Fact]
        public void ReadsFormattingIntoTheModel()
        {
            WordDocument doc = new WordDocument();
            doc.Open(Reader.Docx.DataFile("features.doc"));
            // Confirms the file was read as the binary Word format and not as another format.
            Assert.Equal(FormatType.Doc, doc.ActualFormatType);
            Assert.Equal(3, doc.Sections.Count);
            WSection section = doc.Sections[0];
            // Sizes, margins and indents are in points; the third argument of Assert.Equal rounds
            // both values to that many decimal places.
            Assert.Equal(new SizeF(612, 792), section.PageSetup.PageSize);
            Assert.Equal(72, section.PageSetup.Margins.Left, 2);
            // The second section holds the two-column text and starts without a break.
            Assert.Equal(2, doc.Sections[1].Columns.Count);
            Assert.Equal(SectionBreakCode.NoBreak, doc.Sections[1].BreakCode);
            Assert.Equal("Header line", section.HeadersFooters[HeaderFooterType.OddHeader].Paragraphs[0].Text);
            WTextBody body = section.Body;
            WParagraph heading = body.Paragraphs[0];
            Assert.Equal("Heading 1", heading.StyleName);
            WTextRange title = (WTextRange)heading.Items[0];
            Assert.True(title.CharacterFormat.Bold);
            Assert.Equal(18, title.CharacterFormat.FontSize);
            Assert.Equal("Liberation Sans", title.CharacterFormat.FontName);
            Assert.Equal(Color.FromArgb(0x1F, 0x38, 0x64).ToArgb(), title.CharacterFormat.TextColor.ToArgb());
            WTextRange[] runs = body.Paragraphs[1].Items.OfType<WTextRange>().ToArray();
            // Finds the first run with exactly the given text, so each checked word must be its
            // own run; run("2") is the superscript digit of E=mc2.
            Func<string, WCharacterFormat> run = t => runs.First(r => r.Text == t).CharacterFormat;
            Assert.True(run("italic").Italic);
            Assert.Equal(UnderlineStyle.Single, run("underline").UnderlineStyle);
            Assert.True(run("strike").Strikeout);
            Assert.Equal(Color.Red.ToArgb(), run("red").TextColor.ToArgb());
            Assert.Equal(SubSuperScript.SuperScript, run("2").SubSuperScript);
            Assert.Equal(14, run("Sans14").FontSize);
            Assert.True(run("caps").AllCaps);
            // A run using the character style must report both the style name and the italic the
            // style brings.
            Assert.Equal("Emph", run("charstyle").CharStyleName);
            Assert.True(run("charstyle").Italic);
            // Paragraph indexes follow the body order of features.doc: 3 is justified with indents
            // and spacing, 4 is bordered and shaded, 5 has tabs, 7 is a bullet and 12 is the
            // second sub item.
            WParagraphFormat justified = body.Paragraphs[3].ParagraphFormat;
            Assert.Equal(HorizontalAlignment.Justify, justified.HorizontalAlignment);
            Assert.Equal(36, justified.LeftIndent, 1);
            Assert.Equal(21.6f, justified.FirstLineIndent, 1);
            Assert.Equal(12, justified.AfterSpacing, 1);
            Assert.Equal(18, justified.LineSpacing, 1);
            WParagraphFormat bordered = body.Paragraphs[4].ParagraphFormat;
            Assert.Equal(BorderStyle.Single, bordered.Borders.Top.BorderType);
            Assert.Equal(1.5f, bordered.Borders.Top.LineWidth);
            Assert.Equal(Color.FromArgb(255, 255, 0x99).ToArgb(), bordered.BackColor.ToArgb());
            Assert.Equal(TabLeader.Dotted, body.Paragraphs[5].ParagraphFormat.Tabs[1].TabLeader);
            Assert.Equal(ListType.Bulleted, body.Paragraphs[7].GetListFormatValue().ListType);
            Assert.Equal("b)", body.Paragraphs[12].ListString);
            WTable table = body.ChildEntities.OfType<WTable>().Single();
            // Gives row 1's cell widths in points; its first cell starts a vertical merge that row
            // 2 continues.
            Assert.Equal(new[] { 72f, 180, 108 }, table.Rows[1].Cells.Cast<WTableCell>().Select(c => c.Width));
            Assert.Equal(CellMerge.Start, table.Rows[1].Cells[0].CellFormat.VerticalMerge);
            Assert.Equal(CellMerge.Continue, table.Rows[2].Cells[0].CellFormat.VerticalMerge);
            Assert.Equal(Color.FromArgb(0xC0, 0xC0, 0xFF).ToArgb(), table.Rows[0].Cells[0].CellFormat.BackColor.ToArgb());
            WParagraph links = body.Paragraphs.First(p => p.Text.StartsWith("Link"));
            WPicture picture = body.Paragraphs.SelectMany(p => p.Items.OfType<WPicture>()).Single();
            Assert.Equal(new SizeF(72, 36), new SizeF(picture.Width, picture.Height));
            Assert.Equal(0x89, picture.ImageBytes[0]);
            Assert.Equal(2, links.Items.OfType<WField>().Count(f => f.FieldType == FieldType.FieldHyperlink));
            Assert.Equal("bm1", links.Items.OfType<BookmarkStart>().Single().Name);
            Assert.Equal("\u0002\tThe footnote text.", links.Items.OfType<WFootnote>().Single().TextBody.Paragraphs[0].Text);
        }

        [Fact]
        public void ReadsDrawingsAndRevisionsIntoTheModel()
        {
            WordDocument doc = new WordDocument();
            doc.Open(Reader.Docx.DataFile("objects.doc"));
            WSection section = doc.Sections[0];
            // The header logo is a floating picture aligned right, with text above and below it.
            WPicture logo = section.HeadersFooters[HeaderFooterType.OddHeader].Paragraphs[0].Items.OfType<WPicture>().Single();
            Assert.Equal(ShapeHorizontalAlignment.Right, logo.HorizontalAlignment);
            Assert.Equal(TextWrappingStyle.TopAndBottom, logo.TextWrappingStyle);
            WParagraph[] paragraphs = section.Body.Paragraphs.ToArray();
            Assert.Equal(new[] { "Ann", "Bob" }, doc.Revisions.Select(r => r.Author));
            // Deleted text stays in the model as a run that carries a deletion revision.
            Assert.Equal(RevisionType.Deletions, paragraphs[0].Items.OfType<WTextRange>().Single(r => r.Text == "deleted words ").ParaItemCharFormat.Revisions.Single().RevisionType);
            WPicture picture = paragraphs[1].Items.OfType<WPicture>().Single();
            // Gives the body picture's floating position and size in points: left, top, width,
            // height.
            Assert.Equal(new[] { 144f, 21.6f, 108, 54 }, new[] { picture.HorizontalPosition, picture.VerticalPosition, picture.Width, picture.Height });
            Assert.Equal(TextWrappingStyle.Square, picture.TextWrappingStyle);
            Assert.Equal(0x89, picture.ImageBytes[0]);
            WTextBox box = paragraphs[2].Items.OfType<WTextBox>().Single();
            Assert.Equal(new SizeF(144, 43.2f), new SizeF(box.TextBoxFormat.Width, box.TextBoxFormat.Height));
            Assert.Equal("Text in the box", box.TextBody.Paragraphs[0].Text);
        }

        [Fact]
        public void ReadsShapesTextBoxesAndCommentsIntoTheModel()
        {
            WordDocument doc = new WordDocument();
            doc.Open(Reader.Docx.DataFile("drawings.doc"));
            WParagraph[] paragraphs = doc.Sections[0].Body.Paragraphs.ToArray();
            Shape[] shapes = paragraphs.SelectMany(p => p.Items.OfType<Shape>()).ToArray();
            // Shapes are expected in document order: rectangle, oval, line.
            Assert.Equal(new[] { AutoShapeType.Rectangle, AutoShapeType.Oval, AutoShapeType.Line }, shapes.Select(s => s.AutoShapeType).ToArray());
            Assert.Equal(new[] { 56.7f, 28.35f, 85, 56.65f }, new[] { shapes[0].HorizontalPosition, shapes[0].VerticalPosition, shapes[0].Width, shapes[0].Height });
            Assert.Equal(Color.Red.ToArgb(), shapes[0].FillFormat.Color.ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), shapes[0].LineFormat.Color.ToArgb());
            // The rectangle's outline width is compared to two decimal places.
            Assert.Equal(2.86f, shapes[0].LineFormat.Weight, 2);
            Assert.Equal(TextWrappingStyle.TopAndBottom, shapes[0].WrapFormat.TextWrappingStyle);
            Assert.True(shapes[1].IsBelowText);
            Assert.False(shapes[2].FillFormat.Fill);
            WTextBox[] boxes = paragraphs.SelectMany(p => p.Items.OfType<WTextBox>()).ToArray();
            Assert.Equal(Color.FromArgb(0x72, 0x9F, 0xCF).ToArgb(), boxes[0].TextBoxFormat.FillColor.ToArgb());
            // The second text box, the one holding "In frame", has no fill color.
            Assert.True(boxes[1].TextBoxFormat.FillColor.IsEmpty);
            Assert.Equal("In frame", boxes[1].TextBody.Paragraphs[0].Text);
            Assert.Equal(new[] { "Ann Author", "Bob" }, doc.Comments.Select(c => c.Format.User));
            Assert.Equal(new DateTime(2024, 3, 5, 10, 20, 0), doc.Comments[0].Format.DateTime);
            Assert.Equal("Second remark", doc.Comments[1].TextBody.Paragraphs[0].Text);
            // The second comment is a point comment, anchored without a range, so it has no range
            // start.
            Assert.Null(doc.Comments[1].CommentRangeStart);
            WParagraph commented = paragraphs.First(p => p.Text.StartsWith("Before"));
            // Flattens the commented paragraph into tokens. Run text is kept as is, a comment
            // start mark becomes [ and an end mark becomes ], each followed by ? if it belongs to
            // a comment other than the first. The comment itself becomes C and anything else ?.
            // The expected string therefore puts the first comment's range around the words, with
            // the comment after the end mark.
            Assert.Equal("Before |[|commented words|]|C| after.", string.Join("|", commented.Items.Cast<ParagraphItem>().Select(i => i is WTextRange t ? t.Text
                : i is WCommentMark m ? (m.Type == CommentMarkType.CommentStart ? "[" : "]") + (m.Comment == doc.Comments[0] ? "" : "?") : i is WComment ? "C" : "?")));
        }

        /// <summary>freeform.doc holds only the physical alignment (sprmPJc80): left and right swap in right-to-left paragraphs.</summary>
        [Fact]
        public void ReadsPhysicalAlignmentAndFreeforms()
        {
            WordDocument doc = new WordDocument();
            doc.Open(Reader.Docx.DataFile("freeform.doc"));
            WParagraph[] paragraphs = doc.Sections[0].Body.Paragraphs.ToArray();
            Assert.Equal("Right Left Right", string.Join(" ", paragraphs.Take(3).Select(p => p.ParagraphFormat.HorizontalAlignment)));
            Shape freeform = paragraphs[3].Items.OfType<Shape>().Single();
            Assert.Equal(AutoShapeType.Unknown, freeform.AutoShapeType);
            Assert.Equal(HorizontalOrigin.Column, freeform.HorizontalOrigin);
            Path2D path = freeform.Path2DList.Single();
            // The path's own coordinate space is 4002 by 3002, slightly larger than the highest
            // point values 4001 and 3001.
            Assert.Equal(new[] { 4002.0, 3002 }, new[] { path.Width, path.Height });
            // Each command prints as the first letter of its type followed by its values, so M
            // marks a move and L a line. The outline starts at (0,3001), visits three points and
            // ends back at its start.
            Assert.Equal("M0,3001 L2001,0 L4001,3001 L2001,2001 L0,3001", string.Join(" ", path.Commands.Select(c => c.Type.ToString()[0] + string.Join(",", c.Values))));
        }

        /// <summary>A group's members sit in its coordinate space (FSPGR) by their child anchors; a nested group keeps its own space.</summary>
        [Fact]
        public void ReadsGroupsWithTheirMembers()
        {
            WordDocument doc = new WordDocument();
            doc.Open(Reader.Docx.DataFile("groups.doc"));
            GroupShape group = doc.Sections[0].Paragraphs[0].Items.OfType<GroupShape>().Single();
            // The group's left and width are in points, while its coordinate offset and extent are
            // in its own units, in which its members are placed.
            Assert.Equal(new[] { 28.35f, 368.55f, 567, 7370 }, new[] { group.HorizontalPosition, group.Width, group.Coordinates.OffsetX, group.Coordinates.ExtentX });
            ChildShape[] members = group.ChildShapes.Cast<ChildShape>().ToArray();
            Assert.Equal("TextBox ChildGroupShape Picture", string.Join(" ", members.Select(m => m.ElementType)));
            // The picture's left, top and width are expressed in the group's units, not in points.
            Assert.Equal(new[] { 567f, 2268, 1132 }, new[] { members[2].LeftMargin, members[2].TopMargin, members[2].Width });
            Assert.Equal("Inside", members[0].TextBody.Paragraphs[0].Text);
            ChildGroupShape nested = (ChildGroupShape)members[1];
            // The nested group has its own offset and extent, distinct from the outer group's 567
            // and 7370.
            Assert.Equal(new[] { 3402f, 4534 }, new[] { nested.Coordinates.OffsetX, nested.Coordinates.ExtentX });
            Assert.Equal("Oval Unknown", string.Join(" ", nested.ChildShapes.Cast<ChildShape>().Select(m => m.AutoShapeType)));
            Assert.Equal(3, nested.ChildShapes[1].Path2DList.Single().Commands.Count(c => c.Type == Path2DCommandType.LineTo));
        }

        /// <summary>Metafile text and lines are drawn by the metafile player (libgdiplus draws no metafile text); a WMF's window maps onto its frame.</summary>
        [Theory]
        [InlineData("emf")]
        [InlineData("wmf")]
        public void PlaysMetafileTextAndLines(string kind)
        {
            byte[] data;
            if (kind == "emf")
            {
                WordDocument doc = new WordDocument();
                doc.Open(Reader.Docx.DataFile("drawings.doc"));
                // The EMF case takes the metafile picture from the Formula paragraph of
                // drawings.doc.
                data = doc.Sections[0].Body.Paragraphs.First(p => p.Text.StartsWith("Formula")).Items.OfType<WPicture>().Single().ImageBytes;
            }
            else
            {
                MemoryStream wmf = new MemoryStream();
                BinaryWriter w = new BinaryWriter(wmf);
                // The WMF case builds a small file by hand: a placeable header and a standard
                // header written as 16-bit values, followed by records.
                short[] placeable = { 0, 0, 0, 2000, 1000, 1440, 0, 0, 0 }, header = { 1, 9, 0x300, 0, 0, 0, 0, 0, 0 };
                w.Write(0x9AC6CDD7);
                Array.ForEach(placeable, w.Write);
                Array.ForEach(header, w.Write);
                short[][] records = { new short[] { 0x20C, 1000, 2000 }, new short[] { 0x2FB, -200, 0, 0, 0, 400, 0, 0, 0, 0 }, new short[] { 0x12D, 0 },
                    new short[] { 0xA32, 300, 100, 5, 0, 0x6548, 0x6C6C, 0x6F }, new short[] { 0 } };
                foreach (short[] record in records)
                {
                    // Each record is preceded by its size in 16-bit words, written as a 32-bit
                    // integer; the size counts the two words of the size field itself.
                    w.Write(record.Length + 2);
                    Array.ForEach(record, w.Write);
                }
                data = wmf.ToArray();
            }
            // Plays the metafile into the whole 200 by 100 bitmap, then counts opaque pixels with
            // little red in each half; x / 100 is 0 for the left half and 1 for the right.
            using (Bitmap bitmap = new Bitmap(200, 100))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    Assert.True(Syncfusion.Pdf.Graphics.MetafilePlayer.Play(data, g, new RectangleF(0, 0, 200, 100)));
                int[] dark = new int[2];
                for (int x = 0; x < 200; x++)
                    for (int y = 0; y < 100; y++)
                        if (bitmap.GetPixel(x, y).A > 128 && bitmap.GetPixel(x, y).R < 128)
                            dark[x / 100]++;
                Assert.True(dark[0] > 20);
                // Only the WMF must leave the right half empty, which shows that its content maps
                // into the left half of the frame.
                Assert.True(kind == "emf" || dark[1] == 0);
            }
        }

        [Fact]
        public void DecodesEightBitAndUnicodePieces()
        {
            // Builds the document text by hand: four 8-bit characters at byte 16 and two UTF-16
            // characters at byte 32.
            byte[] main = new byte[64];
            new byte[] { (byte)'a', (byte)'b', 0x93, (byte)'c' }.CopyTo(main, 16);
            Encoding.Unicode.GetBytes("\u0416!").CopyTo(main, 32);
            byte[] table = new byte[64];
            table[3] = 2;
            // The table holds three character positions and two piece descriptors, so its length
            // is 3 * 4 + 8 * 2 = 28 bytes. Positions 0, 4 and 6 split the text into pieces of four
            // and two characters.
            BitConverter.GetBytes(4 * 3 + 8 * 2).CopyTo(table, 4);
            int[] cps = { 0, 4, 6 };
            for (int i = 0; i < 3; i++)
                BitConverter.GetBytes(cps[i]).CopyTo(table, 8 + i * 4);
            // The first descriptor's offset is 32 combined with a high flag bit, and its text is
            // expected from byte 16, one byte per character. The second descriptor's plain 32 is
            // read from byte 32 as two-byte characters.
            BitConverter.GetBytes(0x40000000 | 32).CopyTo(table, 20 + 2);
            BitConverter.GetBytes(32).CopyTo(table, 28 + 2);
            PieceTable pieces = new PieceTable(table, 3, 33, main);
            Assert.Equal("ab\u201Cc\u0416!", pieces.Text);
            // CP 5 is the second character of the Unicode piece starting at CP 4, so its offset is
            // 32 + 2 = 34 with size 2; CP 2 in the 8-bit piece maps to 16 + 2 = 18.
            Assert.Equal(34, pieces.CpToFc(5, out int size));
            Assert.Equal(2, size);
            Assert.Equal(18, pieces.CpToFc(2, out size));
        }

        [Theory]
        [InlineData("not a compound file")]
        [InlineData("truncated")]
        public void BrokenDocIsReportedAndTheBatchGoesOn(string content)
        {
            string dir = TempDir();
            byte[] good = File.ReadAllBytes(Reader.Docx.DataFile("tables.doc"));
            // The broken file is either plain text or the first 9000 bytes of a valid document.
            File.WriteAllBytes(Path.Combine(dir, "a.doc"), content == "truncated" ? good.Take(9000).ToArray() : Encoding.ASCII.GetBytes(content));
            File.WriteAllBytes(Path.Combine(dir, "b.doc"), good);
            // The whole folder is converted in one run.
            string output = Convert(dir);
            Assert.Contains("Failed to convert " + Path.Combine(dir, "a.doc"), output);
            // The good file must still be counted as one of two and converted, so the failure of
            // a.doc does not end the batch.
            Assert.Matches(@"Successfully converted file \d of 2: .*b\.doc", output);
            Assert.True(File.Exists(Path.Combine(dir, "b.pdf")));
        }
    }
}
