/*
 * Checks how field code text is split into either a merge field name or a plain value. Only
 * MERGEFIELD followed by a quoted name fits mail merge. Other text yields its trimmed form, or the
 * content of a single quoted string, as the value. An unquoted name or null text leaves all three
 * properties empty.
 */
using Syncfusion.DocIO.DLS;
using Xunit;

namespace docToPDF.Tests
{
    public class PseudoMergeFieldTests
    {
        [Theory]
        [InlineData("  plain text  ", "plain text")]
        [InlineData("QUOTE \"abc\"", "abc")]
        [InlineData("\"a\" \"b\"", "")]
        public void TextWithoutMergeFieldGivesItsValue(string fieldText, string value)
        {
            // Two quoted strings give an empty value rather than either string.
            PseudoMergeField field = new PseudoMergeField(fieldText);
            Assert.Equal(value, field.Value);
            Assert.Null(field.Name);
            Assert.False(field.FitMailMerge);
        }

        [Fact]
        public void QuotedMergeFieldNameFitsMailMerge()
        {
            // The \* switch after the name is ignored, and the name is returned without its
            // quotes.
            PseudoMergeField field = new PseudoMergeField("MERGEFIELD \"First Name\" \\* MERGEFORMAT");
            Assert.Equal("First Name", field.Name);
            Assert.True(field.FitMailMerge);
            Assert.Null(field.Value);
        }

        [Theory]
        [InlineData("MERGEFIELD Name")]
        [InlineData(null)]
        public void UnquotedMergeFieldOrNullTextDoesNotFit(string fieldText)
        {
            // Null field text is accepted without an exception.
            PseudoMergeField field = new PseudoMergeField(fieldText);
            Assert.Null(field.Name);
            Assert.Null(field.Value);
            Assert.False(field.FitMailMerge);
        }
    }
}
