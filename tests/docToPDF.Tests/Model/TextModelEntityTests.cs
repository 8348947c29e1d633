/*
 * Tests the DocIO document tree and field model. It covers moving runs between paragraphs with
 * their sibling and owner links kept in step, and reading hyperlink kinds and targets from field
 * codes. It also covers building a field's code and result from the runs around its separator, and
 * turning TOC switches into style levels.
 */
using System;
using System.IO;
using Syncfusion.DocIO.DLS;
using Xunit;

namespace docToPDF.Tests.Model
{
    public class TextModelEntityTests
    {
        [Fact]
        public void AddingAnItemMovesItOutOfItsFormerParagraph()
        {
            WordDocument doc = new WordDocument();
            WSection section = doc.AddSection();
            WParagraph a = (WParagraph)section.AddParagraph(), b = (WParagraph)section.AddParagraph();
            WTextRange x = new WTextRange(doc) { Text = "x" }, y = new WTextRange(doc) { Text = "y" };
            a.Items.Add(x);
            a.Items.Add(y);
            // Inserting y into b removes it from a, so a holds only x, x has no next sibling and
            // y's owner becomes b; an item has one owner at a time.
            b.Items.Insert(0, y);
            Assert.Equal(1, a.Items.Count);
            Assert.Same(b, y.Owner);
            Assert.Null(x.NextSibling);
            Assert.Same(b, a.NextSibling);
            Assert.Equal(1, b.Index);
            Assert.Same(doc.LastParagraph, b);
            // Inserting y at index 0 puts it ahead of x, and the paragraph's text follows item
            // order.
            a.Items.Insert(0, y);
            Assert.Same(x, y.NextSibling);
            Assert.Equal("yx", a.Text);
            // Once b is removed, the document reports a as its last paragraph again.
            b.RemoveSelf();
            Assert.Same(a, doc.LastParagraph);
        }

        [Theory]
        [InlineData(" HYPERLINK \"http://a.b/c\" \\l \"top\" ", (int)HyperlinkType.WebLink, "http://a.b/c")]
        [InlineData("HYPERLINK \\l \"_Toc1\"", (int)HyperlinkType.Bookmark, "_Toc1")]
        [InlineData("HYPERLINK \"mailto:x@y.z\"", (int)HyperlinkType.EMailLink, "mailto:x@y.z")]
        [InlineData("HYPERLINK \"C:\\\\docs\\\\a.docx\"", (int)HyperlinkType.FileLink, "C:\\\\docs\\\\a.docx")]
        public void HyperlinkFieldsGiveTheirKindAndTarget(string code, int kindValue, string target)
        {
            // The kind arrives as an int and is cast back to the enum here.
            HyperlinkType kind = (HyperlinkType)kindValue;
            WField field = new WField(new WordDocument()) { FieldCode = code };
            Hyperlink link = new Hyperlink(field);
            Assert.Equal(FieldType.FieldHyperlink, field.FieldType);
            Assert.Equal(kind, link.Type);
            // Each kind exposes its target through a different property: the bookmark name, the
            // file path or the URI.
            Assert.Equal(target, kind == HyperlinkType.Bookmark ? link.BookmarkName : kind == HyperlinkType.FileLink ? link.FilePath : link.Uri);
            // With quotes removed, FieldValue gives the same target. In the first row the trailing
            // \l switch is left out of it.
            Assert.Equal(target, field.FieldValue.Replace("\"", ""));
        }

        [Fact]
        public void FieldCodeAndResultComeFromTheRunsAroundTheSeparator()
        {
            WordDocument doc = new WordDocument();
            WParagraph p = new WParagraph(doc);
            WField field = new WField(doc);
            WFieldMark sep = new WFieldMark(doc, FieldMarkType.FieldSeparator), end = new WFieldMark(doc, FieldMarkType.FieldEnd);
            // The items end up as 0 text, 1 field, 2 and 3 code runs, 4 separator, 5 result run
            // and 6 end mark. The separator and end mark are linked to the field only after they
            // are in the paragraph.
            p.Items.Add(new WTextRange(doc) { Text = "See " });
            p.Items.Add(field);
            p.Items.Add(new WTextRange(doc) { Text = " PAGEREF bm1 " });
            p.Items.Add(new WTextRange(doc) { Text = "\\h" });
            p.Items.Add(sep);
            p.Items.Add(new WTextRange(doc) { Text = "4" });
            p.Items.Add(end);
            field.FieldSeparator = sep;
            field.FieldEnd = end;
            string name = null;
            // The code runs " PAGEREF bm1 " and "\h" are joined to give the field type and
            // bookmark name. The result comes from the run between the separator and the end mark.
            Assert.Equal(FieldType.FieldPageRef, field.FieldType);
            Assert.True(field.IsBookmarkCrossRefField(ref name));
            Assert.Equal("bm1", name);
            Assert.Equal("4", field.FieldResult);
            Assert.Same(p.Items[5], field.GetCurrentTextRange());
            Assert.Same(field, end.ParentField);
            // Range has six entities, which is the count from the field itself through its end
            // mark.
            Assert.Equal(6, field.Range.Count);
            // The display text drops the field, its code runs and its marks, leaving the leading
            // text and the result. Setting FieldResult changes what is shown.
            Assert.Equal("See 4", p.GetDisplayText(p.Items));
            field.FieldResult = "12";
            Assert.Equal("See 12", p.GetDisplayText(p.Items));
        }

        [Theory]
        [InlineData("TOC \\o \"1-3\" \\h", 3, "heading 3")]
        [InlineData("TOC \\t \"Title,1,Sub,2\"", 2, "Sub")]
        public void TableOfContentLevelsComeFromTheSwitches(string code, int levels, string lastStyle)
        {
            TableOfContent toc = new TableOfContent(new WField(new WordDocument()) { FieldCode = code });
            // TOCLevels is read after UpdateTOCStyleLevels has parsed the code. It is keyed by
            // level number starting at 1, and each entry lists style names. \o "1-3" gives heading
            // 1 to heading 3, and \t pairs each style with a level, so Sub lands at level 2.
            toc.UpdateTOCStyleLevels();
            Assert.Equal(levels, toc.TOCLevels.Count);
            Assert.Equal(lastStyle, toc.TOCLevels[levels][0]);
        }
    }
}
