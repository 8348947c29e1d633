/*
 * Feeds hand-written DOCX XML through the Docx helpers and checks the object model the parser
 * builds: tables and table styles, pictures, shapes and text boxes, preset and VML geometry,
 * equations, content controls, and embedded alternative-format chunks. The shared builders Png,
 * Drawing, Wsp and Graphic produce the repeated markup. Sizes in the XML are in twips or EMUs, and
 * the expected numbers are their point values (20 twips or 12700 EMUs per point).
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Syncfusion.DocIO.DLS;
using Syncfusion.Office;
using Xunit;
using static docToPDF.Tests.Reader.Docx;

namespace docToPDF.Tests.Reader
{
    public class ReaderObjectTests
    {
        internal static byte[] Png()
        {
            // A 4×2 bitmap saved as PNG gives the picture part a real, decodable image.
            using (Bitmap bitmap = new Bitmap(4, 2))
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// anchor is "inline" or "anchor". attributes go on that element, and position is inserted
        /// before the extent. The picture refers to rId9, so callers must add a relationship with
        /// that id. srcRect l="10000" crops 10% from the left, since the value is in thousandths of
        /// a percent. The extent of 1270000×635000 EMU is 100×50 pt.
        /// </summary>
        internal static string Drawing(string anchor, string attributes, string position)
        {
            string graphic = "<a:graphic><a:graphicData uri=\"http://schemas.openxmlformats.org/drawingml/2006/picture\"><pic:pic><pic:nvPicPr><pic:cNvPr id=\"1\" name=\"p\"/><pic:cNvPicPr/></pic:nvPicPr>"
                + "<pic:blipFill><a:blip r:embed=\"rId9\"/><a:srcRect l=\"10000\"/></pic:blipFill><pic:spPr><a:xfrm><a:off x=\"0\" y=\"0\"/><a:ext cx=\"1270000\" cy=\"635000\"/></a:xfrm><a:prstGeom prst=\"rect\"/></pic:spPr></pic:pic></a:graphicData></a:graphic>";
            return "<w:r><w:drawing><wp:" + anchor + attributes + "><wp:simplePos x=\"0\" y=\"0\"/>" + position + "<wp:extent cx=\"1270000\" cy=\"635000\"/><wp:docPr id=\"1\" name=\"Picture 1\" descr=\"red\"/>" + graphic + "</wp:" + anchor + "></w:drawing></w:r>";
        }

        [Fact]
        public void TableRowsCellsSpansMergesAndBordersAreRead()
        {
            // {0} takes extra cell properties and {1} the cell text. Each cell is 2880 twips wide,
            // which is 144 pt.
            string cell = "<w:tc><w:tcPr><w:tcW w:w=\"2880\" w:type=\"dxa\"/>{0}</w:tcPr>" + P(R("{1}")) + "</w:tc>";
            // The table width of 5000 in pct units is in fiftieths of a percent, so 100%. The row
            // height of 400 twips is exactly 20 pt. In the first row, A1 starts a vertical merge
            // and B1 spans two grid columns, so that row has two cells on a three-column grid.
            string table = "<w:tbl><w:tblPr><w:tblW w:w=\"5000\" w:type=\"pct\"/><w:tblBorders><w:insideH w:val=\"single\" w:sz=\"4\"/></w:tblBorders></w:tblPr><w:tblGrid><w:gridCol w:w=\"2880\"/><w:gridCol w:w=\"2880\"/><w:gridCol w:w=\"2880\"/></w:tblGrid>"
                + "<w:tr><w:trPr><w:trHeight w:val=\"400\" w:hRule=\"exact\"/><w:tblHeader/></w:trPr>" + string.Format(cell, "<w:vMerge w:val=\"restart\"/>", "A1") + "<w:tc><w:tcPr><w:gridSpan w:val=\"2\"/><w:shd w:val=\"clear\" w:fill=\"FF0000\"/></w:tcPr>" + P(R("B1")) + "</w:tc></w:tr>"
                + "<w:tr>" + string.Format(cell, "<w:vMerge/>", "") + string.Format(cell, "<w:vAlign w:val=\"center\"/>", "B2") + string.Format(cell, "", "C2") + "</w:tr></w:tbl>";
            // The paragraph after the table checks that reading goes on past the table.
            WordDocument doc = Open(table + P(R("after")));
            WTable t = (WTable)doc.Sections[0].Body.ChildEntities[0];
            Assert.Equal(2, t.Rows.Count);
            Assert.Equal(2, t.Rows[0].Cells.Count);
            // The second row has three cells: the merge continuation, B2 and C2.
            Assert.Equal(3, t.Rows[1].Cells.Count);
            Assert.Equal("B1", t.Rows[0].Cells[1].Paragraphs[0].Text);
            Assert.Equal("C2", t.Rows[1].Cells[2].Paragraphs[0].Text);
            Assert.Equal(2, t.Rows[0].Cells[1].GridSpan);
            // Colors are compared by ARGB because Color equality also compares named and unnamed
            // values.
            Assert.Equal(Color.Red.ToArgb(), t.Rows[0].Cells[1].CellFormat.BackColor.ToArgb());
            Assert.Equal(CellMerge.Start, t.Rows[0].Cells[0].CellFormat.VerticalMerge);
            Assert.Equal(CellMerge.Continue, t.Rows[1].Cells[0].CellFormat.VerticalMerge);
            Assert.Equal(VerticalAlignment.Middle, t.Rows[1].Cells[1].CellFormat.VerticalAlignment);
            Assert.Equal(144f, t.Rows[1].Cells[1].CellFormat.CellWidth);
            Assert.Equal(20f, t.Rows[0].Height);
            Assert.Equal(TableRowHeightType.Exactly, t.Rows[0].HeightType);
            Assert.True(t.Rows[0].IsHeader);
            Assert.Equal(FtsWidth.Percentage, t.PreferredTableWidth.WidthType);
            Assert.Equal(100f, t.PreferredTableWidth.Width);
            // The table's insideH border is read as the Horizontal border.
            Assert.Equal(BorderStyle.Single, t.TableFormat.Borders.Horizontal.BorderType);
            Assert.Equal(3, t.TableGrid.Count);
            Assert.Equal("after", doc.Sections[0].Paragraphs[0].Text);
        }

        [Fact]
        public void TableStyleGivesBordersAndCellParagraphSpacing()
        {
            // The document default sets 160 twips (8 pt) after each paragraph. The "Grid" table
            // style sets 0 after, plus a single top border, and its firstRow conditional adds
            // bold, blue shading and a double bottom border.
            string styles = "<w:docDefaults><w:pPrDefault><w:pPr><w:spacing w:after=\"160\"/></w:pPr></w:pPrDefault></w:docDefaults>"
                + "<w:style w:type=\"paragraph\" w:default=\"1\" w:styleId=\"Normal\"><w:name w:val=\"Normal\"/></w:style>"
                + "<w:style w:type=\"table\" w:styleId=\"Grid\"><w:name w:val=\"Table Grid\"/><w:pPr><w:spacing w:after=\"0\"/></w:pPr><w:tblPr><w:tblBorders><w:top w:val=\"single\" w:sz=\"4\"/></w:tblBorders></w:tblPr>"
                + "<w:tblStylePr w:type=\"firstRow\"><w:rPr><w:b/></w:rPr><w:tcPr><w:tcBorders><w:bottom w:val=\"double\" w:sz=\"4\"/></w:tcBorders><w:shd w:val=\"clear\" w:fill=\"0000FF\"/></w:tcPr></w:tblStylePr></w:style>";
            string row = "<w:tr><w:tc>" + P(R("x")) + "</w:tc></w:tr>";
            // tblLook firstRow="1" switches on the first-row formatting. Both rows are identical,
            // so only a difference between them can come from the style's first-row part.
            WordDocument doc = Open("<w:tbl><w:tblPr><w:tblStyle w:val=\"Grid\"/><w:tblLook w:firstRow=\"1\"/></w:tblPr><w:tblGrid><w:gridCol w:w=\"2000\"/></w:tblGrid>" + row + row + "</w:tbl>" + P(R("y")),
                "word/styles.xml", Part("styles", styles));
            WTable t = (WTable)doc.Sections[0].Body.ChildEntities[0];
            Assert.Equal(BorderStyle.Single, t.TableFormat.Borders.Top.BorderType);
            WParagraph header = t.Rows[0].Cells[0].Paragraphs[0], body = t.Rows[1].Cells[0].Paragraphs[0];
            Assert.Equal(0f, body.ParagraphFormat.AfterSpacing);
            // The paragraph outside the table keeps the document default of 8 pt; cell paragraphs
            // take the style's 0.
            Assert.Equal(8f, doc.Sections[0].Paragraphs[0].ParagraphFormat.AfterSpacing);
            Assert.True(((WTextRange)header.Items[0]).CharacterFormat.Bold);
            Assert.False(((WTextRange)body.Items[0]).CharacterFormat.Bold);
            Assert.Equal(TableStyleOptions.FirstRow, t.TableLook);
            Assert.Equal(Color.Blue.ToArgb(), t.Rows[0].Cells[0].CellFormat.BackColor.ToArgb());
            // The second row gets no shading, so its BackColor stays empty.
            Assert.True(t.Rows[1].Cells[0].CellFormat.BackColor.IsEmpty);
            Assert.Equal(BorderStyle.Double, t.Rows[0].Cells[0].GetCellBorder(Border.BorderPositions.Bottom).BorderType);
        }

        [Fact]
        public void InlineAndFloatingPicturesHaveTheirSizeAndPlace()
        {
            // distL 114300 EMU is 9 pt, and the 254000 EMU offset is 20 pt from the margin. The
            // vertical position is aligned to the top of the paragraph. Replace inserts a
            // wrapSquare element before docPr, because Drawing writes no wrap element.
            string floating = Drawing("anchor", " distL=\"114300\" distR=\"114300\" simplePos=\"0\" relativeHeight=\"5\" behindDoc=\"0\" locked=\"0\" layoutInCell=\"1\" allowOverlap=\"1\"",
                "<wp:positionH relativeFrom=\"margin\"><wp:posOffset>254000</wp:posOffset></wp:positionH><wp:positionV relativeFrom=\"paragraph\"><wp:align>top</wp:align></wp:positionV>") .Replace("<wp:docPr", "<wp:wrapSquare wrapText=\"bothSides\"/><wp:docPr");
            // Both drawings sit in one paragraph, and the relationships map rId9 to the PNG part.
            WordDocument doc = Open(P(Drawing("inline", "", "") + floating), "word/_rels/document.xml.rels", Rels("rId9", "image", "media/image1.png"), "word/media/image1.png", Png());
            WPicture inline = (WPicture)Para(doc, 0).Items[0], anchored = (WPicture)Para(doc, 0).Items[1];
            Assert.Equal(100f, inline.Width);
            Assert.Equal(50f, inline.Height);
            Assert.Equal(TextWrappingStyle.Inline, inline.TextWrappingStyle);
            Assert.NotNull(inline.ImageBytes);
            // srcRect l="10000" becomes a left offset of 10.
            Assert.Equal(10f, inline.FillRectangle.LeftOffset);
            Assert.Equal("red", inline.AlternativeText);
            Assert.Equal(TextWrappingStyle.Square, anchored.TextWrappingStyle);
            Assert.Equal(20f, anchored.HorizontalPosition);
            Assert.Equal(HorizontalOrigin.Margin, anchored.HorizontalOrigin);
            Assert.Equal(ShapeVerticalAlignment.Top, anchored.VerticalAlignment);
            Assert.Equal(9f, anchored.DistanceFromLeft);
        }

        [Fact]
        public void ShapesAndTextBoxesTakeTheirFormatAndText()
        {
            // An inline ellipse of 914400×457200 EMU (72×36 pt). It is filled with accent1 at 75%
            // luminance, has a 25400 EMU (2 pt) blue outline and holds text anchored at the
            // center.
            string shape = "<w:r><w:drawing><wp:inline><wp:extent cx=\"914400\" cy=\"457200\"/><wp:docPr id=\"2\" name=\"s\"/><a:graphic><a:graphicData uri=\"http://schemas.microsoft.com/office/word/2010/wordprocessingShape\"><wps:wsp>"
                + "<wps:spPr><a:prstGeom prst=\"ellipse\"/><a:solidFill><a:schemeClr val=\"accent1\"><a:lumMod val=\"75000\"/></a:schemeClr></a:solidFill><a:ln w=\"25400\"><a:solidFill><a:srgbClr val=\"0000FF\"/></a:solidFill></a:ln></wps:spPr>"
                + "<wps:txbx><w:txbxContent>" + P(R("in shape")) + "</w:txbxContent></wps:txbx><wps:bodyPr anchor=\"ctr\"/></wps:wsp></a:graphicData></a:graphic></wp:inline></w:drawing></w:r>";
            // The Choice holds a wps rectangle with no fill. The Fallback holds a VML text box
            // that is absolutely positioned at a 10 pt left margin, 72×36 pt, with yellow fill, a
            // red 2 pt stroke and zero inset.
            string textBox = "<w:r><mc:AlternateContent><mc:Choice Requires=\"wps\"><w:drawing><wp:inline><wp:extent cx=\"914400\" cy=\"457200\"/><wp:docPr id=\"3\" name=\"t\"/><a:graphic><a:graphicData uri=\"http://schemas.microsoft.com/office/word/2010/wordprocessingShape\"><wps:wsp>"
                + "<wps:spPr><a:prstGeom prst=\"rect\"/><a:ln w=\"25400\"/></wps:spPr><wps:txbx><w:txbxContent>" + P(R("boxed")) + "</w:txbxContent></wps:txbx><wps:bodyPr/></wps:wsp></a:graphicData></a:graphic></wp:inline></w:drawing></mc:Choice>"
                + "<mc:Fallback><w:pict><v:shape id=\"tb\" type=\"#_x0000_t202\" style=\"position:absolute;margin-left:10pt;margin-top:5pt;width:72pt;height:36pt;z-index:1\" fillcolor=\"yellow\" strokecolor=\"red\" strokeweight=\"2pt\">"
                + "<v:textbox inset=\"0,0,0,0\"><w:txbxContent>" + P(R("boxed")) + "</w:txbxContent></v:textbox></v:shape></w:pict></mc:Fallback></mc:AlternateContent></w:r>";
            // The theme part supplies accent1 as 4472C4.
            WordDocument doc = Open(P(shape + textBox), "word/theme/theme1.xml", ThemePart);
            Shape ellipse = (Shape)Para(doc, 0).Items[0];
            Assert.Equal(AutoShapeType.Oval, ellipse.AutoShapeType);
            Assert.Equal(72f, ellipse.Width);
            // 4472C4 is (68,114,196); scaling its luminance to 75% gives (47,85,151).
            Assert.Equal(Color.FromArgb(47, 85, 151).ToArgb(), ellipse.FillFormat.Color.ToArgb());
            Assert.Equal(2f, ellipse.LineFormat.Weight);
            Assert.Equal(Color.Blue.ToArgb(), ellipse.LineFormat.Color.ToArgb());
            Assert.Equal("in shape", ellipse.TextBody.Paragraphs[0].Text);
            Assert.Equal(VerticalAlignment.Middle, ellipse.TextFrame.TextVerticalAlignment);
            // The values asserted for the text box match the VML Fallback: the left margin, the
            // yellow fill and the zero inset appear only there.
            WTextBox box = (WTextBox)Para(doc, 0).Items[1];
            Assert.Equal("boxed", box.TextBoxBody.Paragraphs[0].Text);
            Assert.Equal(72f, box.TextBoxFormat.Width);
            Assert.Equal(10f, box.TextBoxFormat.HorizontalPosition);
            Assert.Equal(TextWrappingStyle.InFrontOfText, box.TextBoxFormat.TextWrappingStyle);
            Assert.Equal(Color.Yellow.ToArgb(), box.TextBoxFormat.FillColor.ToArgb());
            Assert.Equal(BackgroundType.Color, box.TextBoxFormat.FillEfects.Type);
            Assert.Equal(2f, box.TextBoxFormat.LineWidth);
            Assert.Equal(0f, box.TextBoxFormat.InternalMargin.Left);
        }

        /// <summary>
        /// A wps shape with the given preset geometry and a 12700 EMU (1 pt) line width but no
        /// fill. It holds a text box only when text is not null.
        /// </summary>
        private static string Wsp(string preset, string text) => "<wps:wsp><wps:spPr><a:prstGeom prst=\"" + preset + "\"/><a:ln w=\"12700\"/></wps:spPr>"
            + (text != null ? "<wps:txbx><w:txbxContent>" + P(R(text)) + "</w:txbxContent></wps:txbx>" : "") + "<wps:bodyPr/></wps:wsp>";

        /// <summary>
        /// kind completes the graphicData uri, as "Shape" or "Group". The extent is 9525 EMU, which
        /// is 0.75 pt.
        /// </summary>
        private static string Graphic(string kind, string content) => "<w:drawing><wp:inline><wp:extent cx=\"9525\" cy=\"9525\"/><a:graphic><a:graphicData uri=\"http://schemas.microsoft.com/office/word/2010/wordprocessing"
            + kind + "\">" + content + "</a:graphicData></a:graphic></wp:inline></w:drawing>";

        [Theory]
        [InlineData("pentagon", "RegularPentagon")]
        [InlineData("homePlate", "Pentagon")]
        [InlineData("star24", "Star24Point")]
        [InlineData("ellipseRibbon2", "CurvedUpRibbon")]
        [InlineData("accentBorderCallout2", "LineCallout2BorderAndAccentBar")]
        [InlineData("flowChartMultidocument", "FlowChartMultiDocument")]
        public void PresetGeometriesGetTheirShapeTypesAndNoOutlineUnlessFilled(string preset, string type)
        {
            // Preset names do not match the enum names one to one: "pentagon" maps to
            // RegularPentagon, while "homePlate" maps to Pentagon.
            Shape shape = (Shape)Para(Open(P("<w:r>" + Graphic("Shape", Wsp(preset, null)) + "</w:r>")), 0).Items[0];
            Assert.Equal(type, shape.AutoShapeType.ToString());
            Assert.False(shape.Is2007Shape);
            // The shape has a line width but no fill, and no outline is expected.
            Assert.False(shape.LineFormat.Line);
        }

        [Fact]
        public void GroupChildrenWithTextKeepTheirGeometryAndAChoiceWithAnEmptyFallbackIsKept()
        {
            // The group holds a diamond with text and a rectangle with text. The second run's
            // Choice holds a rectangle with text, and its Fallback is an empty pict.
            string group = "<wpg:wgp xmlns:wpg=\"http://schemas.microsoft.com/office/word/2010/wordprocessingGroup\">" + Wsp("diamond", "d") + Wsp("rect", "r") + "</wpg:wgp>";
            string choice = "<w:r><mc:AlternateContent><mc:Choice Requires=\"wps\">" + Graphic("Shape", Wsp("rect", "box")) + "</mc:Choice><mc:Fallback><w:pict/></mc:Fallback></mc:AlternateContent></w:r>";
            WordDocument doc = Open(P("<w:r>" + Graphic("Group", group) + "</w:r>" + choice));
            ChildShapeCollection children = ((GroupShape)Para(doc, 0).Items[0]).ChildShapes;
            Assert.Equal(AutoShapeType.Diamond, children[0].AutoShapeType);
            // The diamond keeps its AutoShape type despite its text, while the rectangle with text
            // becomes a TextBox child.
            Assert.Equal(EntityType.AutoShape, children[0].ElementType);
            Assert.Equal(EntityType.TextBox, children[1].ElementType);
            // With an empty Fallback, the shape from the Choice is kept as the paragraph's second
            // item.
            Assert.Equal("box", ((Shape)Para(doc, 0).Items[1]).TextBody.Paragraphs[0].Text);
        }

        /// <summary>A VML shape without a preset type draws its path (absolute, relative and empty values; coordorigin; nf) in its coordsize;
        /// a path with arcs keeps the rectangle.</summary>
        [Theory]
        [InlineData("coordsize=\"5002,4002\" path=\"m0,4001l2501,0,5001,4001e\"", "5002 True M0,4001 L2501,0 L5001,4001")]
        [InlineData("coordsize=\"21600,21600\" path=\"m,l,21600r21600,l21600,xe\"", "21600 True M0,0 L0,21600 L21600,21600 L21600,0 C")]
        [InlineData("coordorigin=\"10,10\" path=\"m10 10c20,0,30,0,40,10v10,0,20,0,30,10nfe\"", "1000 False M0,0 C10,-10,20,-10,30,0 C40,0,50,0,60,10")]
        [InlineData("path=\"m0,0at0,0,10,10,0,0,10,10e\"", "Rectangle")]
        public void VmlPathsBecomeCustomGeometry(string attributes, string expected)
        {
            // The style sets the shape to 10×10 pt. Each row adds its path attributes.
            Shape shape = (Shape)Para(Open(P("<w:r><w:pict><v:shape style=\"width:10pt;height:10pt\" " + attributes + "/></w:pict></w:r>")), 0).Items[0];
            Path2D path = shape.Path2DList?.Single();
            // The output is "width isFill commands", where each command is its first letter
            // followed by its values; with no single path, the shape type's name is printed
            // instead. Row one takes its width from coordsize 5002 and splits l's two point pairs
            // into two lines. Row two reads empty values as 0, adds r's offsets to (0,21600), and
            // prints x as a close without values. Row three has no coordsize, so the width is
            // 1000; it subtracts coordorigin 10,10 from every point, turns v's offsets from
            // (40,10) into absolute points, and nf clears IsFill. Row four's "at" arc leaves no
            // path, so "Rectangle" is printed.
            Assert.Equal(expected, path == null ? shape.AutoShapeType.ToString() : path.Width + " " + path.IsFill + " "
                + string.Join(" ", path.Commands.Select(c => c.Type.ToString()[0] + string.Join(",", c.Values))));
        }

        [Fact]
        public void EquationsBuildTheOfficeMathModel()
        {
            string run = "<m:r><m:t>{0}</m:t></m:r>";
            // Five functions in one display paragraph: the fraction a over b, x with superscript
            // 2, a radical of degree 3 over y, brackets around a 2×2 matrix whose second row has
            // empty cells, and a sum with empty limits and italic control properties.
            string math = "<m:oMathPara><m:oMath><m:f><m:num>" + string.Format(run, "a") + "</m:num><m:den>" + string.Format(run, "b") + "</m:den></m:f>"
                + "<m:sSup><m:e>" + string.Format(run, "x") + "</m:e><m:sup>" + string.Format(run, "2") + "</m:sup></m:sSup>"
                + "<m:rad><m:deg>" + string.Format(run, "3") + "</m:deg><m:e>" + string.Format(run, "y") + "</m:e></m:rad>"
                + "<m:d><m:dPr><m:begChr m:val=\"[\"/><m:endChr m:val=\"]\"/></m:dPr><m:e><m:m><m:mr><m:e>" + string.Format(run, "1") + "</m:e><m:e>" + string.Format(run, "2") + "</m:e></m:mr><m:mr><m:e/><m:e/></m:mr></m:m></m:e></m:d>"
                + "<m:nary><m:naryPr><m:chr m:val=\"\u2211\"/><m:ctrlPr><w:rPr><w:i/></w:rPr></m:ctrlPr></m:naryPr><m:sub/><m:sup/><m:e>" + string.Format(run, "k") + "</m:e></m:nary></m:oMath></m:oMathPara>";
            WordDocument doc = Open(P(math));
            WMath equation = (WMath)Para(doc, 0).Items[0];
            // An oMathPara wrapper makes the equation display math.
            Assert.True(equation.IsDisplay);
            OfficeMath content = equation.MathParagraph.Maths[0];
            OfficeMathFraction fraction = (OfficeMathFraction)content.Functions[0];
            Assert.Equal("a", ((WTextRange)((IOfficeMathRunElement)fraction.Numerator.Functions[0]).Item).Text);
            Assert.Equal("b", ((WTextRange)((IOfficeMathRunElement)fraction.Denominator.Functions[0]).Item).Text);
            IOfficeMathScript script = (IOfficeMathScript)content.Functions[1];
            Assert.Equal(ScriptType.Superscript, script.ScriptType);
            Assert.Single(((OfficeMathRadical)content.Functions[2]).Degree.Functions);
            OfficeMathDelimiter delimiter = (OfficeMathDelimiter)content.Functions[3];
            Assert.Equal("[", delimiter.BeginCharacter);
            OfficeMathMatrix matrix = (OfficeMathMatrix)delimiter.Equation[0].Functions[0];
            Assert.Equal(2, matrix.Rows.Count);
            // Empty matrix cells still count, so the second row has two entries.
            Assert.Equal(2, matrix.Rows[1].Count);
            IOfficeMathNArray nary = (IOfficeMathNArray)content.Functions[4];
            Assert.Equal("\u2211", nary.NArrayCharacter);
            Assert.False(nary.SubSuperscriptLimit);
            Assert.True(nary.ControlProperties.Italic);
        }

        [Fact]
        public void MappedContentControlsShowTheirCustomXmlValue()
        {
            string binding = "<w:dataBinding w:xpath=\"/root[1]/name[1]\" w:storeItemID=\"{11111111-2222-3333-4444-555555555555}\"/>";
            // A block-level control and an inline control each show "old" and carry the same
            // binding. The document relationships lead to customXml/item1.xml, and itemProps1
            // gives the same item id as storeItemID.
            WordDocument doc = Open("<w:sdt><w:sdtPr>" + binding + "<w:text/></w:sdtPr><w:sdtContent>" + P(R("old")) + "</w:sdtContent></w:sdt>" + P("<w:sdt><w:sdtPr>" + binding + "<w:text/></w:sdtPr><w:sdtContent>" + R("old") + "</w:sdtContent></w:sdt>"),
                "word/_rels/document.xml.rels", Rels("rId7", "customXml", "../customXml/item1.xml"), "customXml/item1.xml", "<root><name>Mapped</name></root>",
                "customXml/itemProps1.xml", "<ds:datastoreItem ds:itemID=\"{11111111-2222-3333-4444-555555555555}\" xmlns:ds=\"http://schemas.openxmlformats.org/officeDocument/2006/customXml\"/>");
            BlockContentControl block = (BlockContentControl)doc.Sections[0].Body.ChildEntities[0];
            // The shown text is replaced by the value at /root/name in the custom XML.
            Assert.Equal("Mapped", block.TextBody.Paragraphs[0].Text);
            InlineContentControl inline = (InlineContentControl)doc.Sections[0].Paragraphs[0].Items[0];
            Assert.Equal("Mapped", ((WTextRange)inline.ParagraphItems[0]).Text);
        }

        [Fact]
        public void ContentControlsKeepTheirContent()
        {
            // A block control with an alias and w:text holds a paragraph containing a tagged
            // inline control.
            WordDocument doc = Open("<w:sdt><w:sdtPr><w:alias w:val=\"Block\"/><w:text/></w:sdtPr><w:sdtContent>" + P("<w:sdt><w:sdtPr><w:tag w:val=\"inline\"/></w:sdtPr><w:sdtContent>" + R("inside") + "</w:sdtContent></w:sdt>") + "</w:sdtContent></w:sdt>" + P(R("after")));
            BlockContentControl block = (BlockContentControl)doc.Sections[0].Body.ChildEntities[0];
            // The alias is read as the Title.
            Assert.Equal("Block", block.ContentControlProperties.Title);
            Assert.Equal(ContentControlType.Text, block.ContentControlProperties.Type);
            InlineContentControl inline = (InlineContentControl)block.TextBody.Paragraphs[0].Items[0];
            Assert.Equal("inline", inline.ContentControlProperties.Tag);
            Assert.Equal("inside", ((WTextRange)inline.ParagraphItems[0]).Text);
        }

        /// <summary>A chunk's earlier sections end before the holding section, the first one taking the text before the chunk.</summary>
        [Fact]
        public void AltChunksOfDocxRtfAndTextTakeTheirPlaceWithTheirOwnListsAndSections()
        {
            // Both the main document and the chunk define numId 1, with formats upperLetter and
            // lowerRoman, so the test shows whether the two lists stay apart.
            string num = "<w:numPr><w:ilvl w:val=\"0\"/><w:numId w:val=\"1\"/></w:numPr>", numbering = "<w:abstractNum w:abstractNumId=\"0\"><w:lvl w:ilvl=\"0\"><w:start w:val=\"1\"/><w:numFmt w:val=\"{0}\"/><w:lvlText w:val=\"%1.\"/></w:lvl></w:abstractNum><w:num w:numId=\"1\"><w:abstractNumId w:val=\"0\"/></w:num>";
            MemoryStream chunk = new MemoryStream();
            // The chunk is a DOCX of its own. Its numbered "one" ends a section that is 16838
            // twips (841.9 pt) wide with two columns, and "two" follows.
            using (ZipArchive zip = new ZipArchive(chunk, ZipArchiveMode.Create, true))
                foreach (string[] part in new[] { new[] { "_rels/.rels", Rels("rId1", "officeDocument", "word/document.xml") },
                    new[] { "word/document.xml", Part("document", "<w:body>" + P(R("one"), num + "<w:sectPr><w:pgSz w:w=\"16838\" w:h=\"11906\"/><w:cols w:num=\"2\"/></w:sectPr>") + P(R("two")) + "</w:body>") }, new[] { "word/numbering.xml", Part("numbering", string.Format(numbering, "lowerRoman")) } })
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry(part[0]).Open()))
                        writer.Write(part[1]);
            // The main body holds a numbered "A", a bookmark, the DOCX chunk, a numbered "B", an
            // RTF chunk, and a table whose cell starts with a plain-text chunk before "z".
            WordDocument doc = Open(P(R("A"), num) + "<w:bookmarkStart w:id=\"0\" w:name=\"bm\"/><w:altChunk r:id=\"rId10\"/>" + P(R("B"), num) + "<w:altChunk r:id=\"rId11\"/><w:tbl><w:tr><w:tc><w:altChunk r:id=\"rId12\"/>" + P(R("z")) + "</w:tc></w:tr></w:tbl>",
                "word/_rels/document.xml.rels", Rels("rId10", "aFChunk", "a.docx", "rId11", "aFChunk", "b.rtf", "rId12", "aFChunk", "c.txt"), "word/numbering.xml", Part("numbering", string.Format(numbering, "upperLetter")),
                "word/a.docx", chunk.ToArray(), "word/b.rtf", "{\\rtf1 rtf\\par}", "word/c.txt", "x\r\ny");
            Assert.Equal(new[] { "A", "one", "two", "B", "rtf" }, doc.Sections.Cast<WSection>().SelectMany(s => s.Paragraphs).Select(p => p.Text).Take(5));
            // "A." comes from the main list and "i." from the chunk's own list. "two" is not
            // numbered, and "B." continues the main list without counting the chunk.
            Assert.Equal(new[] { "A.", "i.", "", "B." }, doc.Sections.Cast<WSection>().SelectMany(s => s.Paragraphs).Select(p => p.ListString).Take(4));
            // There are exactly two sections. The first ends with the chunk's section (841.9 pt
            // wide, two columns). The second has no sectPr of its own and reads 612 pt with 0
            // columns.
            Assert.Equal(new[] { 841.9f, 2, 612, 0 }, doc.Sections.Cast<WSection>().SelectMany(s => new[] { s.PageSetup.PageSize.Width, s.Columns.Count }));
            Assert.Same(doc, Para(doc, 1).Document);
            // Section 0 holds "A" and then "one". The bookmark placed before the chunk lands at
            // the start of the chunk's first paragraph, and that paragraph belongs to the main
            // document.
            Assert.IsType<BookmarkStart>(Para(doc, 1).Items[0]);
            WTableCell cell = ((WTable)doc.Sections[1].Body.ChildEntities.Last()).Rows[0].Cells[0];
            // The text chunk's line break splits it into the paragraphs "x" and "y", placed before
            // the cell's own "z".
            Assert.Equal(new[] { "x", "y", "z" }, cell.Paragraphs.Select(p => p.Text));
        }
    }
}
