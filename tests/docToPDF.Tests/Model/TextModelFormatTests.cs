/*
 * Checks how DocIO resolves character, paragraph, border and indent values through layers: direct
 * formatting, character style, paragraph style and its base chain, list level, table style and
 * document defaults. It also covers breaking a base-style loop and keeping a cloned run's format
 * apart from the original. MakeRun builds a small style tree so one test can change the layers one
 * at a time and watch which value wins.
 */
using System.Drawing;
using Syncfusion.DocIO.DLS;
using Xunit;

namespace docToPDF.Tests.Model
{
    public class TextModelFormatTests
    {
        // Normal (12pt) <- Heading (bold, Arial); char style Emph (italic, red); defaults Calibri 11, blue.
        private static WTextRange MakeRun(out WordDocument doc, out WParagraph para)
        {
            // Normal sets only size and after-spacing, so the font name and color fall through to
            // these document defaults.
            doc = new WordDocument();
            doc.DefCharFormat.FontName = "Calibri";
            doc.DefCharFormat.FontSize = 11;
            doc.DefCharFormat.TextColor = Color.Blue;
            WParagraphStyle normal = new WParagraphStyle(doc) { Name = "Normal" };
            normal.CharacterFormat.FontSize = 12;
            normal.ParagraphFormat.AfterSpacing = 8;
            // Heading has a display name and a separate style id. ApplyStyle later finds it by the
            // id, while StyleName reports the display name.
            WParagraphStyle heading = new WParagraphStyle(doc) { Name = "Heading", StyleIdName = "Heading1" };
            heading.ApplyBaseStyle("Normal");
            heading.CharacterFormat.Bold = true;
            heading.CharacterFormat.FontName = "Arial";
            heading.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
            WCharacterStyle emph = new WCharacterStyle(doc) { Name = "Emph" };
            emph.CharacterFormat.Italic = true;
            emph.CharacterFormat.TextColor = Color.Red;
            doc.Styles.Add(normal);
            doc.Styles.Add(heading);
            doc.Styles.Add(emph);
            para = (WParagraph)doc.AddSection().AddParagraph();
            // The run starts with no direct formatting, so every value it reports at first is
            // inherited.
            WTextRange run = new WTextRange(doc) { Text = "x" };
            para.Items.Add(run);
            return run;
        }

        [Fact]
        public void RunFormatComesFromRunThenCharStyleThenParagraphStyleChainThenDefaults()
        {
            WTextRange run = MakeRun(out WordDocument doc, out WParagraph para);
            // The paragraph has no style set, yet the run reads 12 points from Normal and the font
            // name from the document defaults.
            Assert.Equal(12f, run.CharacterFormat.FontSize);
            Assert.Equal("Calibri", run.CharacterFormat.GetFontNameToRender(Syncfusion.Office.FontScriptType.English));
            // After Heading is applied, bold and Arial come from Heading, 12 points from its base
            // Normal, and blue from the defaults.
            para.ApplyStyle("Heading1", false);
            Assert.Equal("Heading", para.StyleName);
            Assert.True(run.CharacterFormat.Bold);
            Assert.Equal(12f, run.CharacterFormat.FontSize);
            Assert.Equal("Arial", run.CharacterFormat.FontNameAscii);
            Assert.Equal(Color.Blue, run.CharacterFormat.TextColor);
            // Emph's red beats the default blue, and GetFontStyle combines Emph's italic with
            // Heading's bold.
            run.CharacterFormat.CharStyleName = "Emph";
            Assert.Equal(Color.Red, run.CharacterFormat.TextColor);
            Assert.Equal(FontStyle.Bold | FontStyle.Italic, run.CharacterFormat.GetFontStyle());
            // Direct values win over both styles. HasKey then shows that the run stores only
            // properties set on it directly, not inherited ones like font size.
            run.CharacterFormat.Bold = false;
            run.CharacterFormat.TextColor = Color.Green;
            Assert.False(run.CharacterFormat.Bold);
            Assert.Equal(Color.Green, run.CharacterFormat.TextColor);
            Assert.True(run.CharacterFormat.HasKey(WCharacterFormat.TextColorKey));
            Assert.False(run.CharacterFormat.HasKey(WCharacterFormat.FontSizeKey));
            // The alignment comes from Heading, and the after-spacing of 8 comes from Normal
            // through the base chain.
            Assert.Equal(HorizontalAlignment.Center, para.ParagraphFormat.HorizontalAlignment);
            Assert.Equal(8f, para.ParagraphFormat.AfterSpacing);
            Assert.Same(doc.Styles.FindByName("Heading"), para.ParaStyle);
        }

        [Fact]
        public void LoopingBasedOnChainStopsAndCopiesKeepTheirOwnValues()
        {
            WordDocument doc = new WordDocument();
            WParagraphStyle a = new WParagraphStyle(doc) { Name = "A" }, b = new WParagraphStyle(doc) { Name = "B" };
            doc.Styles.Add(a);
            doc.Styles.Add(b);
            // Making A the base of B would close a loop between A and B. Afterwards A has no base
            // at all, so B's italic does not reach A.
            a.ApplyBaseStyle("B");
            b.ApplyBaseStyle("A");
            b.CharacterFormat.Italic = true;
            Assert.Null(a.BaseStyle);
            Assert.False(a.CharacterFormat.Italic);
            WTextRange run = new WTextRange(doc);
            run.CharacterFormat.FontSize = 20;
            // The clone gets its own format: setting its size to 8 leaves the original at 20, and
            // the copy's format reports the copy as its owner.
            WTextRange copy = (WTextRange)run.Clone();
            copy.CharacterFormat.FontSize = 8;
            Assert.Equal(20f, run.CharacterFormat.FontSize);
            Assert.Same(copy, copy.CharacterFormat.OwnerBase);
        }

        [Theory]
        [InlineData((int)BorderStyle.Single, 1f, 1f)]
        [InlineData((int)BorderStyle.Double, 1f, 3f)]
        [InlineData((int)BorderStyle.Triple, 0.5f, 2.5f)]
        [InlineData((int)BorderStyle.None, 2f, 0f)]
        public void ParagraphBordersInheritPerSideAndMeasureTheirLines(int styleValue, float width, float total)
        {
            BorderStyle style = (BorderStyle)styleValue;
            WordDocument doc = new WordDocument();
            WParagraphStyle s = new WParagraphStyle(doc) { Name = "Normal" };
            s.ParagraphFormat.Borders.Top.BorderType = style;
            s.ParagraphFormat.Borders.Top.LineWidth = width;
            s.ParagraphFormat.Borders.Bottom.BorderType = BorderStyle.Single;
            doc.Styles.Add(s);
            WParagraph p = new WParagraph(doc);
            // GetLineWidthValue gives the full drawn width of the border. It equals the line width
            // for Single, is three times it for Double (1 gives 3) and five times for Triple (0.5
            // gives 2.5), and is 0 for None whatever the width.
            Assert.Equal(total, p.ParagraphFormat.Borders.Top.GetLineWidthValue());
            // Each side inherits on its own. Setting Bottom to None on the paragraph stops that
            // side inheriting, while setting only Top's color leaves Top's type coming from the
            // style.
            p.ParagraphFormat.Borders.Bottom.BorderType = BorderStyle.None;
            p.ParagraphFormat.Borders.Top.Color = Color.Red;
            Assert.Equal(style, p.ParagraphFormat.Borders.Top.BorderType);
            Assert.Equal(BorderStyle.None, p.ParagraphFormat.Borders.Bottom.BorderType);
            // With the bottom now None, NoBorder follows whether the top border from the style is
            // None.
            Assert.Equal(style == BorderStyle.None, p.ParagraphFormat.Borders.NoBorder);
        }

        [Fact]
        public void ListLevelIndentsSitBetweenDirectAndStyleIndents()
        {
            WordDocument doc = new WordDocument();
            WParagraphStyle s = new WParagraphStyle(doc) { Name = "Normal" };
            s.ParagraphFormat.LeftIndent = 10;
            s.ParagraphFormat.FirstLineIndent = 5;
            doc.Styles.Add(s);
            ListStyle list = new ListStyle(doc, "L");
            list.Levels[1].ParagraphFormat.LeftIndent = 72;
            doc.ListStyles.Add(list);
            WParagraph p = new WParagraph(doc);
            // The left indent of 10 comes from Normal until the paragraph joins list L at level 1.
            Assert.Equal(10f, p.ParagraphFormat.LeftIndent);
            p.ListFormat.ApplyStyle("L");
            p.ListFormat.ListLevelNumber = 1;
            // The level's 72 replaces the style's 10, but the style's first-line indent of 5 still
            // shows because the level does not set it. A direct indent of 30 then beats the list
            // level.
            Assert.Equal(72f, p.ParagraphFormat.LeftIndent);
            Assert.Equal(5f, p.ParagraphFormat.FirstLineIndent);
            p.ParagraphFormat.LeftIndent = 30;
            Assert.Equal(30f, p.ParagraphFormat.LeftIndent);
        }
    
        [Fact]
        public void TableStyleFormatsCellParagraphsBeforeTheNormalStyle()
        {
            WordDocument doc = new WordDocument();
            WParagraphStyle normal = new WParagraphStyle(doc) { Name = "Normal" }, quote = new WParagraphStyle(doc) { Name = "Quote" };
            normal.ParagraphFormat.AfterSpacing = 8;
            quote.ApplyBaseStyle("Normal");
            quote.ParagraphFormat.AfterSpacing = 4;
            WTableStyle grid = new WTableStyle(doc) { Name = "Grid" };
            grid.ParagraphFormat.AfterSpacing = 0;
            grid.GetConditionalFormat("firstRow").CharacterFormat.Bold = true;
            foreach (Style s in new Style[] { normal, quote, grid }) doc.Styles.Add(s);
            WTable table = new WTable(doc);
            doc.AddSection().Body.ChildEntities.Add(table);
            table.DocxTableFormat.StyleName = "Grid";
            // Two one-cell rows are added. The top cell's paragraph is in the first row, so its
            // run gets the firstRow conditional format.
            WTableCell top = table.AddRow(false, false).AddCell(false), bottom = table.AddRow(false, false).AddCell(false);
            WParagraph a = (WParagraph)top.AddParagraph(), b = (WParagraph)bottom.AddParagraph(), c = (WParagraph)bottom.AddParagraph();
            WTextRange run = new WTextRange(doc);
            a.Items.Add(run);
            b.ApplyStyle("Quote", false);
            c.ParagraphFormat.AfterSpacing = 2;
            // The order seen here is: a direct value (c, 2), then the paragraph's own style (b,
            // Quote with 4), then the table style (a, 0), then Normal's 8, which none of the three
            // shows.
            Assert.Equal(0f, a.ParagraphFormat.AfterSpacing);
            Assert.Equal(4f, b.ParagraphFormat.AfterSpacing);
            Assert.Equal(2f, c.ParagraphFormat.AfterSpacing);
            Assert.True(run.CharacterFormat.Bold);
            // b sits in the second row, outside firstRow, so its paragraph mark is not bold.
            Assert.False(b.BreakCharacterFormat.Bold);
        }
    }
}
