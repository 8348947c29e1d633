/*
 * Checks DocIO list numbering. It covers ListString for paragraphs in document order, restarts of
 * deeper levels, start overrides through a list-override style, a level linked to a paragraph
 * style with legal numbering, and FormatNumber for each number pattern. MakeDoc builds a
 * three-level list, and Add appends paragraphs that join it.
 */
using Syncfusion.DocIO.DLS;
using Xunit;

namespace docToPDF.Tests.Model
{
    public class TextModelListTests
    {
        /// <summary>
        /// Appends a paragraph to the last section. A null list leaves the paragraph out of any
        /// list, and lfo names an override style, which may be null.
        /// </summary>
        private static WParagraph Add(WordDocument doc, string list, int level, string lfo = null)
        {
            WParagraph p = (WParagraph)doc.LastSection.AddParagraph();
            if (list != null) p.ListFormat.ApplyStyle(list);
            p.ListFormat.LFOStyleName = lfo;
            p.ListFormat.ListLevelNumber = level;
            return p;
        }

        /// <summary>
        /// Level 0 keeps its default pattern and format, which the tests show yields "1.". Level 1
        /// shows "%1.%2)" in lower letters, and level 2 shows "(%3)" in upper roman starting at 4.
        /// </summary>
        private static WordDocument MakeDoc()
        {
            WordDocument doc = new WordDocument();
            doc.AddSection();
            ListStyle list = new ListStyle(doc, "L");
            list.Levels[0].StartAt = 1;
            list.Levels[1].StartAt = 1;
            list.Levels[1].NumberFormat = "%1.%2)";
            list.Levels[1].PatternType = ListPatternType.LowLetter;
            list.Levels[2].StartAt = 4;
            list.Levels[2].PatternType = ListPatternType.UpRoman;
            list.Levels[2].NumberFormat = "(%3)";
            doc.ListStyles.Add(list);
            return doc;
        }

        [Fact]
        public void NumbersCountInDocumentOrderAndDeeperLevelsRestart()
        {
            WordDocument doc = MakeDoc();
            WParagraph[] p =
            {
                Add(doc, "L", 0), Add(doc, "L", 1), Add(doc, "L", 1), Add(doc, "L", 2), Add(doc, null, 0),
                Add(doc, "L", 0), Add(doc, "L", 1), Add(doc, "L", 2)
            };
            // Level 0 counts 1 then 2 across the non-list paragraph. Level 1 restarts at a after
            // each level-0 item, and level 2 restarts at IV each time, so both level-2 paragraphs
            // show (IV). The %1 in level 1's format takes level 0's current number.
            string[] expected = { "1.", "1.a)", "1.b)", "(IV)", "", "2.", "2.a)", "(IV)" };
            for (int i = 0; i < p.Length; i++) Assert.Equal(expected[i], p[i].ListString);
            Assert.Equal(ListType.Numbered, p[0].ListFormat.ListType);
            Assert.Equal(ListType.NoList, p[4].GetListFormatValue().ListType);
        }

        [Fact]
        public void InstanceStartOverrideRestartsAndNeverRestartKeepsCounting()
        {
            WordDocument doc = MakeDoc();
            // RestartLevel of -1 stops level 1 from restarting when level 0 advances.
            doc.ListStyles[0].Levels[1].RestartLevel = -1;
            ListOverrideStyle lfo = new ListOverrideStyle("O", "L");
            lfo.StartAtOverrides[0] = 7;
            doc.ListOverrides.Add(lfo);
            // Paragraph c joins only through override O, which starts level 0 at 7. d then
            // continues level 1 from a to b under the new 7, and e continues level 0 to 8.
            WParagraph a = Add(doc, "L", 0), b = Add(doc, "L", 1), c = Add(doc, null, 0, "O"), d = Add(doc, "L", 1), e = Add(doc, "L", 0);
            Assert.Equal("1.", a.ListString);
            Assert.Equal("1.a)", b.ListString);
            Assert.Equal("7.", c.ListString);
            Assert.Equal("7.b)", d.ListString);
            Assert.Equal("8.", e.ListString);
        }

        [Fact]
        public void StyleListLevelLinksAndLegalNumbering()
        {
            WordDocument doc = MakeDoc();
            WParagraphStyle h2 = new WParagraphStyle(doc) { Name = "heading 2" };
            h2.ListFormat.ApplyStyle("L");
            doc.Styles.Add(h2);
            doc.ListStyles[0].Levels[1].ParaStyleName = "heading 2";
            doc.ListStyles[0].Levels[1].IsLegalStyleNumbering = true;
            doc.ListStyles[0].Levels[1].NumberFormat = "%1.%2";
            doc.ListStyles[0].Levels[0].PatternType = ListPatternType.UpRoman;
            WParagraph first = Add(doc, "L", 0);
            WParagraph p = (WParagraph)doc.LastSection.AddParagraph();
            // No list format is set on this paragraph. It joins list L at level 1 only through
            // heading 2, whose list is L and to which level 1 is linked by ParaStyleName.
            p.ApplyStyle("heading 2", false);
            Assert.Equal("I.", first.ListString);
            Assert.Equal("1.a", p.ListString);
            Assert.Equal(1, p.GetHeadingLevel(p.ParaStyle, p));
        }

        [Theory]
        [InlineData((int)ListPatternType.UpRoman, 1994, "MCMXCIV")]
        [InlineData((int)ListPatternType.LowLetter, 28, "bb")]
        [InlineData((int)ListPatternType.Ordinal, 12, "12th")]
        [InlineData((int)ListPatternType.Ordinal, 22, "22nd")]
        [InlineData((int)ListPatternType.Number, 45, "Forty-five")]
        [InlineData((int)ListPatternType.OrdinalText, 21, "Twenty-first")]
        [InlineData((int)ListPatternType.LeadingZero, 7, "07")]
        [InlineData((int)ListPatternType.None, 3, "")]
        public void NumberFormats(int type, int n, string text)
        {
            // The level is built with no document. 28 in lower letters is bb because letters
            // repeat after z, 12 takes th and 22 takes nd, and None gives an empty string.
            WListLevel level = new WListLevel(null, 0) { PatternType = (ListPatternType)type };
            Assert.Equal(text, level.FormatNumber(n));
        }
    }
}
