using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Syncfusion.DocIO.DLS;
using Xunit;

namespace docToPDF.Tests.Rtf
{
    /// <summary>
    /// Feeds small RTF bodies through the reader and checks the model or the converted PDF. RTF
    /// lengths are twips, so dividing by 20 gives points; \fs is half-points.
    /// </summary>
    public class RtfTests
    {
        /// <summary>
        /// \picwgoal600 and \pichgoal300 are twips, so the picture reads back as 30 by 15 points.
        /// </summary>
        private const string Png = @"{\pict\pngblip\picwgoal600\pichgoal300 89504e470d0a1a0a0000000d49484452000000020000000108020000007b40e8dd0000000d49444154789c63f8cfc000440008fe01ffc69e79f70000000049454e44ae426082}";
        /// <summary>
        /// Colour entry 0 is empty, so \cf1 is red and \cf2 is blue. Font 1 carries charset 204,
        /// which the \' bytes in the first conversion row rely on.
        /// </summary>
        private const string Head = @"{\rtf1\ansi\deff0{\fonttbl{\f0 Liberation Serif;}{\f1\fcharset204 Liberation Sans;}}{\colortbl;\red255\green0\blue0;\red0\green0\blue255;}";

        /// <summary>
        /// The closing brace ends the \rtf1 group opened in Head, so a body must keep its own
        /// groups balanced. Each call gets a fresh temp path.
        /// </summary>
        private static string Write(string body)
        {
            string path = Path.Combine(Path.GetTempPath(), "rtf_" + Guid.NewGuid().ToString("N") + ".rtf");
            // Code page 28591 writes each character below 256 as one byte, so the escapes reach
            // the file exactly as written.
            File.WriteAllBytes(path, Encoding.GetEncoding(28591).GetBytes(Head + body + "}"));
            return path;
        }

        [Theory]
        [InlineData(@"\f1 \'cf\'f0\'e8\'e2\'e5\'f2 {\uc2\u1084\'3f\'3f\u1080\'3f\'3f\u1088??} \f0\u945?\emdash x\par", "Привет мир α—x", "?")]
        [InlineData(@"{\b Bold} {\field{\*\fldinst HYPERLINK ""http://x.org""}{\fldrslt link}} {\*\unknown hidden}{\pntext 9.}{\*\bkmkstart b}end{\*\bkmkend b}\par", "Bold link end", "hidden|9.|HYPERLINK")]
        [InlineData(@"\trowd\trgaph108\cellx2000\cellx4000\pard\intbl A1\cell B1\cell\row\intbl A2\cell B2\cell\row\pard After\par", "A1 B1|A2 B2|After", "")]
        [InlineData(@"\trowd\cellx3000\cellx6000\pard\intbl out1\par\pard\intbl\itap2 in1\nestcell in2\nestcell{\*\nesttableprops\trowd\cellx1200\cellx2400\nestrow}{\nonesttables\par}\pard\intbl after\cell out2\cell\row\pard After\par", "out1 out2|in1 in2|after|After", "")]
        [InlineData(@"Plain {\*\atrfstart 0}Commented Oscar{\*\atrfend 0}{\*\atnid R}{\*\atnauthor Reviewer}\chatn{\*\annotation{\*\atnref 0}{\*\atndate 0} Comment Tango}\par", "Commented Oscar|Commented [R1]: Comment Tango", "")]
        [InlineData(@"{\*\listtable{\list{\listlevel\levelnfc0\levelstartat3{\leveltext\'02\'00.;}\fi-360\li720}\listid7}}{\*\listoverridetable{\listoverride\listid7\ls1}}\pard\ls1{\listtext 1.}One\par\pard\ls1 Two\par", "3. One|4. Two", "1.")]
        [InlineData(@"A{\shp{\*\shpinst\shpright2000\shpbottom600{\sp{\sn shapeType}{\sv 202}}{\shptxt In box\par}}{\shprslt Alt}}\par", "In box", "Alt")]
        [InlineData(@"A{\shpgrp{\*\shpinst\shpright4000\shpbottom2000{\sp{\sn groupRight}{\sv 100}}{\shp{\*\shpinst{\sp{\sn relRight}{\sv 100}}{\sp{\sn relBottom}{\sv 9000}}{\sp{\sn shapeType}{\sv 202}}{\shptxt In group\par}}}}{\shprslt Alt}}\par", "In group", "Alt")]
        [InlineData(@"{\footer\pard Page {\field{\*\fldinst PAGE}{\fldrslt 9}}\par}\pard Body{\super\chftn}{\*\footnote\pard{\super\chftn} Note text\par}\par\page Next\par", "Body1|1 Note text|Page 1|Next|Page 2", "PAGE|9")]
        public void ConvertsWithTheProgram(string body, string expected, string forbidden)
        {
            string path = Write(body);
            // Program is found by name in the assembly that defines WordDocument. The PDF is
            // expected beside the input with a .pdf extension.
            Type program = typeof(WordDocument).Assembly.GetType("docToPDF.Program");
            program.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new[] { path, "-overwrite" } });
            // -layout pads columns with runs of spaces, so these collapse to one space and table
            // cells such as "A1 B1" can match.
            string pdf = Path.ChangeExtension(path, ".pdf"), text = Regex.Replace(PdfTool.Run("pdftotext", "-layout \"" + pdf + "\" -"), "[ \t]+", " ");
            // Both files go before the asserts, so a failed assert leaves nothing behind.
            File.Delete(path);
            File.Delete(pdf);
            foreach (string part in expected.Split('|'))
                Assert.Contains(part, text);
            // Every string contains "", so without dropping empty entries an empty forbidden list
            // would always fail.
            foreach (string part in forbidden.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                Assert.DoesNotContain(part, text);
        }

        [Fact]
        public void ReadsFormattingIntoTheModel()
        {
            WordDocument doc = new WordDocument();
            // 11906 by 16838 twips give 595.3 by 841.9 points. \margl1134 gives 56.7 and \colsx567
            // gives 28.35.
            doc.Open(Write(@"{\stylesheet{\s0\fs20 Normal;}{\s1\sbasedon0\b\fs32\cf2 heading 1;}}\paperw11906\paperh16838\margl1134\sectd\cols2\colsx567
{\header\pard Head\par}\pard\plain\s1\qc\sb240 Title\par
\pard\plain\li720\fi-360\sa120\sl360\slmult1\tqr\tldot\tx5000\box\brdrs\brdrw20 {\f1\fs28\i\ul\cf1 Run}{\super x}\tab y\par
\trowd\clcbpat2\clvmgf\cellx1440\cellx2880\pard\intbl a\cell b\cell\row\trowd\clvmrg\cellx1440\cellx2880\intbl\cell c\cell\row
\pard " + Png + @"\par
\sect\sectd\lndscpsxn\pgwsxn15840\pghsxn12240 {\footnote\ftnalt\pard End}\par"));
            WSection first = doc.Sections[0], second = doc.Sections[1];
            Assert.Equal(new SizeF(595.3f, 841.9f), first.PageSetup.PageSize);
            Assert.Equal(56.7f, first.PageSetup.Margins.Left, 2);
            Assert.Equal(2, first.Columns.Count);
            Assert.Equal(28.35f, first.Columns[0].Space, 2);
            Assert.Equal("Head", first.HeadersFooters[HeaderFooterType.OddHeader].Paragraphs[0].Text);
            // The second section declares no header and shows the first section's.
            Assert.Equal("Head", second.HeadersFooters[HeaderFooterType.OddHeader].Paragraphs[0].Text);
            // \pgwsxn15840 and \pghsxn12240 give 792 by 612 points.
            Assert.Equal(new SizeF(792, 612), second.PageSetup.PageSize);
            Assert.Equal(PageOrientation.Landscape, second.PageSetup.Orientation);

            WParagraph title = first.Paragraphs[0];
            WCharacterFormat titleRun = ((WTextRange)title.Items[0]).CharacterFormat;
            Assert.Equal("Heading 1", title.StyleName);
            Assert.Equal("Normal", title.ParaStyle.BaseStyle.Name);
            Assert.True(titleRun.Bold);
            // Bold, \fs32 (16 points) and blue come from style 1, not from the run.
            Assert.Equal(16f, titleRun.FontSize);
            Assert.Equal(Color.FromArgb(0, 0, 255), titleRun.TextColor);
            Assert.Equal(HorizontalAlignment.Center, title.ParagraphFormat.HorizontalAlignment);
            Assert.Equal(12f, title.ParagraphFormat.BeforeSpacing);

            WParagraph body = first.Paragraphs[1];
            WParagraphFormat pf = body.ParagraphFormat;
            // \li720, \fi-360, \sa120 and \sl360 give 36, -18, 6 and 18 points. With \slmult1 the
            // 18 is kept under the Multiple rule.
            Assert.Equal(new[] { 36f, -18f, 6f, 18f }, new[] { pf.LeftIndent, pf.FirstLineIndent, pf.AfterSpacing, pf.LineSpacing });
            Assert.Equal(LineSpacingRule.Multiple, pf.LineSpacingRule);
            // \tx5000 is 250 points, and \brdrw20 gives the 1-point border.
            Assert.Equal(250f, pf.Tabs[0].Position);
            Assert.Equal(TabJustification.Right, pf.Tabs[0].Justification);
            Assert.Equal(BorderStyle.Single, pf.Borders.Left.BorderType);
            Assert.Equal(1f, pf.Borders.Bottom.LineWidth);
            WCharacterFormat run = ((WTextRange)body.Items[0]).CharacterFormat, next = ((WTextRange)body.Items[1]).CharacterFormat;
            Assert.Equal("Liberation Sans", run.FontName);
            Assert.Equal(14f, run.FontSize);
            Assert.True(run.Italic && run.UnderlineStyle == UnderlineStyle.Single && run.TextColor == Color.FromArgb(255, 0, 0));
            Assert.Equal(SubSuperScript.SuperScript, next.SubSuperScript);
            // The superscript group is a sibling of the italic one, so nothing carries over. Its
            // size is the Normal style's \fs20, which is 10 points.
            Assert.False(next.Italic);
            Assert.Equal(10f, next.FontSize);
            Assert.Equal("\t", ((WTextRange)body.Items[2]).Text);

            WTable table = (WTable)first.Body.ChildEntities[2];
            Assert.Equal(2, table.Rows.Count);
            // \cellx marks right edges, so the second cell spans 2880 - 1440 = 1440 twips, which
            // is 72 points.
            Assert.Equal(72f, table.Rows[0].Cells[1].Width);
            Assert.Equal(Color.FromArgb(0, 0, 255), table.Rows[0].Cells[0].CellFormat.BackColor);
            Assert.Equal(CellMerge.Continue, table.Rows[1].Cells[0].CellFormat.VerticalMerge);
            Assert.Equal("c", table.Rows[1].Cells[1].Paragraphs[0].Text);

            // Paragraphs skips the table, so index 2 is the picture paragraph.
            WPicture picture = (WPicture)first.Paragraphs[2].Items[0];
            Assert.Equal(new[] { 30f, 15f }, new[] { picture.Width, picture.Height });
            // \ftnalt makes this note an endnote.
            Assert.Equal(FootnoteType.Endnote, ((WFootnote)second.Paragraphs[0].Items[0]).FootnoteType);
        }

        [Fact]
        public void ReadsShapesAndFrames()
        {
            WordDocument doc = new WordDocument();
            doc.Open(Write(@"\pgbrdropt33\pard\posx1440\posyc\absw2000\absh-400\pvpg F\par\pard{\field{\*\fldinst SHAPE}{\fldrslt{\shp{\*\shpinst\shpleft20\shptop40\shpright2020\shpbottom1040\shpwr2\shpz0
{\sp{\sn shapeType}{\sv 202}}{\sp{\sn posrelh}{\sv 1}}{\sp{\sn fillColor}{\sv 255}}{\sp{\sn fLine}{\sv 0}}{\shptxt Box\par}}{\shprslt R}}}}
{\shp{\*\shpinst\shpz0{\sp{\sn shapeType}{\sv 3}}{\sp{\sn lineWidth}{\sv 25400}}}}{\shp{\*\shpinst{\sp{\sn shapeType}{\sv 136}}}{\shprslt Alt}}\par"));
            WPageSetup setup = doc.Sections[0].PageSetup;
            Assert.Equal(Syncfusion.DocIO.PageBordersApplyType.FirstPage, setup.PageBordersApplyType);
            Assert.Equal(PageBorderOffsetFrom.PageEdge, setup.PageBorderOffsetFrom);
            WParagraphFormat frame = doc.Sections[0].Paragraphs[0].ParagraphFormat;
            // \posx1440 gives 72 and \absw2000 gives 100. A negative \absh means an exact height
            // of 400 twips, which is 20 points.
            Assert.Equal(new[] { 72f, -8f, 100f, 20f }, new[] { frame.FrameX, frame.FrameY, frame.FrameWidth, frame.FrameHeight });
            Assert.Equal(new byte[] { 2, 2, 1 }, new[] { frame.FrameHeightRule, frame.FrameHorizontalPos, frame.FrameVerticalPos });
            ParagraphItemCollection items = doc.Sections[0].Paragraphs[1].Items;
            // The SHAPE field yields its shape but not its "R" result. The type 136 shape in the
            // body becomes its "Alt" fallback.
            Assert.Equal(3, items.Count);
            WTextBoxFormat box = ((WTextBox)items[0]).TextBoxFormat;
            // \shpleft20 and \shptop40 give 1 and 2 points. A 2000 by 1000 twip box gives 100 by
            // 50.
            Assert.Equal(new[] { 1f, 2f, 100f, 50f }, new[] { box.HorizontalPosition, box.VerticalPosition, box.Width, box.Height });
            Assert.True(box.HorizontalOrigin == HorizontalOrigin.Page && box.TextWrappingStyle == TextWrappingStyle.Square && box.NoLine);
            // Shape colours hold red in the low byte, so 255 is red.
            Assert.Equal(Color.FromArgb(255, 0, 0), box.FillColor);
            Assert.Equal("Box", ((WTextBox)items[0]).TextBody.Paragraphs[0].Text);
            Shape oval = (Shape)items[1];
            Assert.Equal(AutoShapeType.Oval, oval.AutoShapeType);
            // lineWidth is in EMUs at 12700 per point, so 25400 is 2 points.
            Assert.Equal(2f, oval.LineFormat.Weight);
            // Both shapes give \shpz0, yet they must get distinct z positions.
            Assert.NotEqual(box.OrderIndex, oval.ZOrderPosition);
            Assert.Equal("Alt", ((WTextRange)items[2]).Text);
        }

        [Fact]
        public void ReadsWatermarksAndGroups()
        {
            WordDocument doc = new WordDocument();
            doc.Open(Write(@"{\header\pard{\shp{\*\shpinst\shpright9000\shpbottom3000{\sp{\sn shapeType}{\sv 136}}{\sp{\sn rotation}{\sv -2949120}}{\sp{\sn fillColor}{\sv 192}}{\sp{\sn fillOpacity}{\sv 32768}}
{\sp{\sn wzName}{\sv PowerPlusWaterMarkObject1}}{\sp{\sn gtextUNICODE}{\sv \u1044?RAFT}}{\sp{\sn gtextFont}{\sv Arial}}}{\shprslt Alt}}H\par}\pard{\shpgrp{\*\shpinst\shpleft1440\shpright5440\shpbottom2000
{\sp{\sn groupLeft}{\sv 100}}{\sp{\sn groupRight}{\sv 300}}{\shp{\*\shpinst{\sp{\sn relLeft}{\sv 100}}{\sp{\sn relRight}{\sv 200}}{\sp{\sn shapeType}{\sv 3}}}}
{\shpgrp{\*\shpinst{\sp{\sn relLeft}{\sv 200}}{\shp{\*\shpinst{\sp{\sn pib}{\sv " + Png + @"}}}}}}}{\shprslt Alt}}\par\sect\pard Two\par"));
            // The watermark is declared in the first section's header but is reached through the
            // second section's, and it is the document's own watermark.
            TextWatermark mark = (TextWatermark)doc.Sections[1].HeadersFooters[HeaderFooterType.OddHeader].Watermark;
            Assert.Same(doc.Watermark, mark);
            // rotation is 16.16 fixed point, so -2949120 / 65536 = -45 degrees, which is read as
            // 315. fillOpacity 32768 is one half, so the watermark is semitransparent.
            Assert.Equal("\u0414RAFT Arial 315 True", string.Join(" ", mark.Text, mark.FontName, mark.Rotation, mark.Semitransparent));
            Assert.Equal(Color.FromArgb(192, 0, 0), mark.Color);
            // The watermark shape leaves only the following "H" as header text.
            Assert.Equal("H", doc.Sections[0].HeadersFooters[HeaderFooterType.OddHeader].Paragraphs[0].Text);
            GroupShape group = (GroupShape)doc.Sections[0].Paragraphs[0].Items.Single();
            // 4000 twips of width give 200 points. groupLeft 100 and groupRight 300 give an offset
            // of 100 and an extent of 200.
            Assert.Equal(new[] { 72f, 200f, 100f, 200f }, new[] { group.HorizontalPosition, group.Width, group.Coordinates.OffsetX, group.Coordinates.ExtentX });
            ChildShape oval = group.ChildShapes[0];
            // relLeft 100 and relRight 200 place the child at 100 with a width of 100, in group
            // coordinates.
            Assert.Equal(new object[] { AutoShapeType.Oval, 100f, 100f }, new object[] { oval.AutoShapeType, oval.LeftMargin, oval.Width });
            Assert.Equal(EntityType.Picture, ((ChildGroupShape)group.ChildShapes[1]).ChildShapes[0].ElementType);
        }

        /// <summary>A freeform's vertices sit in its geometry's space; escape segments take no vertex, a curve takes three.</summary>
        [Fact]
        public void ReadsFreeforms()
        {
            const string Freeform = @"{\sp{\sn shapeType}{\sv 0}}{\sp{\sn geoLeft}{\sv 100}}{\sp{\sn geoRight}{\sv 5100}}{\sp{\sn pVerticies}{\sv 8;5;(100,4000);(1100,0);(4100,0);(5100,4000);(100,4000)}}"
                + @"{\sp{\sn pSegmentInfo}{\sv 2;6;16384;45824;8193;1;24577;32768}}";
            WordDocument doc = new WordDocument();
            // The same freeform appears once alone and once inside a group.
            doc.Open(Write(@"{\shp{\*\shpinst\shpright2000\shpbottom1000" + Freeform + @"}}{\shpgrp{\*\shpinst\shpright2000\shpbottom1000{\shp{\*\shpinst" + Freeform + @"}}}}\par"));
            Shape shape = doc.Sections[0].Paragraphs[0].Items.OfType<Shape>().Single();
            ChildShape member = doc.Sections[0].Paragraphs[0].Items.OfType<GroupShape>().Single().ChildShapes[0];
            Assert.Equal(new[] { AutoShapeType.Unknown, AutoShapeType.Unknown }, new[] { shape.AutoShapeType, member.AutoShapeType });
            Path2D path = shape.Path2DList.Single();
            // geoRight - geoLeft = 5000. No geoTop or geoBottom is given, and the height reads
            // back as 21600.
            Assert.Equal(new[] { 5000.0, 21600 }, new[] { path.Width, path.Height });
            // Vertices shift by geoLeft, so (100,4000) becomes 0,4000.
            Assert.Equal("M0,4000 C1000,0,4000,0,5000,4000 L0,4000 C", string.Join(" ", path.Commands.Select(c => c.Type.ToString()[0] + string.Join(",", c.Values))));
        }

        /// <summary>The page background (a \background shape's fill colour or picture) shows only with \viewbksp.</summary>
        [Theory]
        [InlineData(@"\viewbksp1", @"{\sp{\sn fillColor}{\sv 255}}", "Color")]
        [InlineData("", @"{\sp{\sn fillColor}{\sv 255}}", "None")]
        [InlineData(@"\viewbksp1", @"{\sp{\sn fillType}{\sv 3}}{\sp{\sn fillBlip}{\sv " + Png + "}}", "Picture")]
        public void ReadsThePageBackground(string view, string fill, string type)
        {
            WordDocument doc = new WordDocument();
            doc.Open(Write(view + @"{\*\background{\shp{\*\shpinst" + fill + @"}}}\pard A\par"));
            Assert.Equal(type, doc.Background.Type.ToString());
            Assert.True(type != "Color" || doc.Background.Color == Color.FromArgb(255, 0, 0));
            Assert.Equal(type == "Picture", doc.Background.ImageBytes != null);
            Assert.Equal("A", doc.Sections[0].Paragraphs.Single().Text);
        }

        [Fact]
        public void ReadsAnUnclosedFile()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".rtf");
            // The file stops inside an open field with no groups closed, yet the text before that
            // point must survive.
            File.WriteAllText(path, @"{\rtf1 {\b Hello} {\field{\*\fldinst PAGE");
            WordDocument doc = new WordDocument();
            doc.Open(path);
            // Only six characters are checked, since what follows depends on how the cut-off field
            // is read.
            Assert.Equal("Hello ", doc.Sections[0].Paragraphs[0].Text.Substring(0, 6));
        }
    }
}
