/*
 * Tests the layout of Office Math equations and EQ fields by comparing the bounds of the widgets
 * the layouter produces. Each test builds OMML with the small string helpers and wraps it in a
 * one-paragraph document on a letter page with one-inch margins. It then lays the document out and
 * finds the single LayoutedMathWidget in the page widget tree. Because the layouter keeps static
 * state, including the equation-field list read by the last test, every layout clears the statics
 * first. Most assertions compare bounds with each other or with the margins rather than with exact
 * values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using docToPDF.Tests.Reader;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.Layouting;
using Xunit;

namespace docToPDF.Tests.Equations
{
    public class MathLayoutTests
    {
        /// <summary>
        /// 12240 by 15840 twips is 612 by 792 points, and 1440-twip margins are 72 points. Text
        /// therefore runs from X 72 to 540, with its centre at 306.
        /// </summary>
        private const string Sect = "<w:sectPr><w:pgSz w:w=\"12240\" w:h=\"15840\"/><w:pgMar w:top=\"1440\" w:right=\"1440\" w:bottom=\"1440\" w:left=\"1440\"/></w:sectPr>";

        /// <summary>
        /// R makes a math run, E wraps content in an m: element, and Frac combines them. For
        /// example, Frac("a", "b") gives
        /// &lt;m:f&gt;&lt;m:num&gt;&lt;m:r&gt;&lt;m:t&gt;a&lt;/m:t&gt;&lt;/m:r&gt;&lt;/m:num&gt;&lt;m:den&gt;…b…&lt;/m:den&gt;&lt;/m:f&gt;.
        /// </summary>
        private static string R(string text) => "<m:r><m:t>" + text + "</m:t></m:r>";
        private static string E(string tag, string content) => "<m:" + tag + ">" + content + "</m:" + tag + ">";
        private static string Frac(string num, string den) => E("f", E("num", R(num)) + E("den", R(den)));

        /// <summary>
        /// Pre-order walk over a widget and all its descendants, used to search every page for math
        /// widgets.
        /// </summary>
        private static IEnumerable<LayoutedWidget> All(LayoutedWidget widget) => new[] { widget }.Concat(widget.ChildWidgets.SelectMany(All));

        /// <summary>Lays out a paragraph holding the content and returns its pages.</summary>
        private static PageCollection Layout(string content)
        {
            WordDocument document = Docx.Open(Docx.P(content) + Sect);
            // Clears static layouter state so that results such as DocumentLayouter.EquationFields
            // hold only this document's content.
            DocumentLayouter.ClearStatics();
            return new DocumentLayouter().Layout(document);
        }

        /// <summary>The laid-out equation of an oMathPara (or inline oMath) holding the content.</summary>
        private static LayoutedMathWidget Equation(string content, bool display = true)
            => Layout(display ? E("oMathPara", E("oMath", content)) : Docx.R("Text ") + E("oMath", content)).SelectMany(p => p.PageWidgets.SelectMany(All)).OfType<LayoutedMathWidget>().Single();

        /// <summary>
        /// Returns the first widget of type T among the children of the equation's first child.
        /// </summary>
        private static T First<T>(string content) => Equation(content).ChildWidgets[0].ChildWidgets.OfType<T>().First();

        /// <summary>
        /// Font size of the text range behind the first run of an OMath widget, used to compare the
        /// sizes of parts.
        /// </summary>
        private static float Size(LayoutedOMathWidget math) => (((LayoutedOfficeRunWidget)math.ChildWidgets[0]).LayoutedWidget.Widget as WTextRange).CharacterFormat.FontSize;

        [Theory]
        [InlineData("<m:rad><m:deg/><m:e><m:r><m:t>x</m:t></m:r></m:e></m:rad>", typeof(LayoutedRadicalWidget))]
        [InlineData("<m:sPre><m:sub/><m:sup/><m:e><m:r><m:t>x</m:t></m:r></m:e></m:sPre>", typeof(LayoutedScriptWidget))]
        [InlineData("<m:nary><m:sub/><m:sup/><m:e/></m:nary>", typeof(LayoutedNArrayWidget))]
        [InlineData("<m:eqArr><m:e/><m:e/></m:eqArr>", typeof(LayoutedEquationArrayWidget))]
        [InlineData("<m:acc><m:e><m:r><m:t>a</m:t></m:r></m:e></m:acc>", typeof(LayoutedAccentWidget))]
        [InlineData("<m:bar><m:e/></m:bar>", typeof(LayoutedBarWidget))]
        [InlineData("<m:box><m:e/></m:box>", typeof(LayoutedBoxWidget))]
        [InlineData("<m:borderBox><m:e/></m:borderBox>", typeof(LayoutedBoderBoxWidget))]
        [InlineData("<m:groupChr><m:e><m:r><m:t>ab</m:t></m:r></m:e></m:groupChr>", typeof(LayoutedGroupCharacterWidget))]
        [InlineData("<m:limLow><m:e/><m:lim/></m:limLow>", typeof(LayoutedLimitWidget))]
        [InlineData("<m:func><m:fName/><m:e/></m:func>", typeof(LayoutedMathFunctionWidget))]
        [InlineData("<m:phant><m:e/></m:phant>", typeof(LayoutedPhantomWidget))]
        public void EveryKindIsLaidOutIntoItsWidget(string xml, Type type)
        {
            // Empty parts such as <m:e/> are enough for each kind to produce its widget.
            ILayoutedFuntionWidget widget = Equation(xml).ChildWidgets[0].ChildWidgets[0];
            Assert.IsType(type, widget);
            // Each widget must have a non-negative width and start no further left than the
            // 72-point margin.
            Assert.True(widget.Bounds.Width >= 0 && widget.Bounds.X >= 72);
        }

        [Fact]
        public void FractionPutsNumeratorAboveTheBarAboveTheDenominator()
        {
            LayoutedFractionWidget fraction = First<LayoutedFractionWidget>(Frac("a+b", "c"));
            // Y of the fraction bar's first point; the numerator must end above it and the
            // denominator must start below it.
            float bar = fraction.FractionLine.Point1.Y;
            Assert.True(fraction.Numerator.Bounds.Bottom <= bar && bar <= fraction.Denominator.Bounds.Top);
            Assert.False(fraction.FractionLine.Skip);
            // Both parts of a plain fraction are laid out at the same font size.
            Assert.True(Size(fraction.Numerator) == Size(fraction.Denominator));
            // With type noBar the line is still created but marked Skip.
            Assert.True(First<LayoutedFractionWidget>("<m:f><m:fPr><m:type m:val=\"noBar\"/></m:fPr><m:num/><m:den/></m:f>").FractionLine.Skip);
        }

        [Fact]
        public void SuperscriptSitsHigherAndSmallerThanItsBase()
        {
            LayoutedScriptWidget script = First<LayoutedScriptWidget>(E("sSup", E("e", R("x")) + E("sup", R("2"))));
            // Y grows downward, so a smaller Y and a smaller Bottom mean the exponent is raised.
            Assert.True(script.Superscript.Bounds.Bottom < script.Equation.Bounds.Bottom && script.Superscript.Bounds.Y < script.Equation.Bounds.Y);
            Assert.True(script.Superscript.Bounds.X >= script.Equation.Bounds.Right);
            Assert.True(Size(script.Superscript) < Size(script.Equation));
            // sSup has no subscript, so no subscript widget is made.
            Assert.Null(script.Subscript);
        }

        [Fact]
        public void MatrixCellsFormRowsAndColumns()
        {
            // Each row holds a one-character cell and a three-character cell, which gives columns
            // of different widths.
            string row = E("mr", E("e", R("1")) + E("e", R("234")));
            LayoutedMatrixWidget matrix = First<LayoutedMatrixWidget>(E("m", row + row));
            List<List<LayoutedOMathWidget>> rows = matrix.Rows;
            Assert.Equal(rows[0][0].Bounds.Y, rows[0][1].Bounds.Y);
            Assert.True(rows[1][0].Bounds.Y >= rows[0][0].Bounds.Bottom);
            Assert.True(rows[0][1].Bounds.X > rows[0][0].Bounds.Right);
            // The cells of a column must share a horizontal centre to two decimal places.
            for (int j = 0; j < 2; j++)
                Assert.Equal(rows[0][j].Bounds.X + rows[0][j].Bounds.Width / 2, rows[1][j].Bounds.X + rows[1][j].Bounds.Width / 2, 2);
        }

        [Fact]
        public void DelimiterIsAsTallAsItsContent()
        {
            // The first element is a fraction, so it is taller than a line of text and the
            // delimiter must stretch to fit it.
            LayoutedDelimiterWidget delimiter = First<LayoutedDelimiterWidget>(E("d", E("e", Frac("a", "b")) + E("e", R("c"))));
            RectangleF bounds = delimiter.Bounds, content = delimiter.Equation[0].Bounds;
            // The delimiter must cover the fraction but stay under 1.3 times its height.
            Assert.True(bounds.Top <= content.Top && bounds.Bottom >= content.Bottom && bounds.Height < content.Height * 1.3f);
            Assert.True(delimiter.BeginCharacter.IsStretchable && delimiter.EndCharacter.Bounds.X >= delimiter.Equation[1].Bounds.Right);
            // The separator between the two elements has a width, and the second element must
            // start after the first element plus that width.
            Assert.True(delimiter.Seperator.Bounds.Width > 0 && delimiter.Equation[1].Bounds.X >= content.Right + delimiter.Seperator.Bounds.Width);
        }

        [Fact]
        public void NaryLimitsGoAboveAndBelowInDisplayAndBesideInline()
        {
            string sum = "<m:nary><m:naryPr><m:chr m:val=\"\u2211\"/></m:naryPr>" + E("sub", R("i")) + E("sup", R("n")) + E("e", R("i")) + "</m:nary>";
            LayoutedNArrayWidget display = First<LayoutedNArrayWidget>(sum);
            // In display mode the upper limit sits wholly above the lower one, and the body starts
            // to the right of the lower limit.
            Assert.True(display.Superscript.Bounds.Bottom <= display.Subscript.Bounds.Top && display.Equation.Bounds.X >= display.Subscript.Bounds.Right);
            // The same sum laid out inline after text must have its upper limit start past 90% of
            // the operator's width, so it sits beside the operator rather than above it.
            LayoutedNArrayWidget inline = Equation(sum, false).ChildWidgets[0].ChildWidgets.OfType<LayoutedNArrayWidget>().First();
            Assert.True(inline.Superscript.Bounds.X >= inline.NArrayCharacter.Bounds.X + inline.NArrayCharacter.Bounds.Width * 0.9f);
        }

        [Fact]
        public void DisplayEquationIsCentredAndInlineEquationSitsInItsLine()
        {
            LayoutedMathWidget display = Equation(R("x=1"));
            // The display equation's centre must be 306, the middle of the 72 to 540 text area, to
            // zero decimal places.
            Assert.Equal(306, display.Bounds.X + display.Bounds.Width / 2, 0);
            LayoutedMathWidget inline = Equation(Frac("1", "2"), false);
            // The owner of the inline equation is its line, and the equation must fit inside it
            // within 0.01.
            RectangleF line = inline.Owner.Bounds;
            Assert.True(inline.Bounds.X > 72 && inline.Bounds.Top >= line.Top - 0.01f && inline.Bounds.Bottom <= line.Bottom + 0.01f);
            Assert.True(inline.ChildWidgets[0].Bounds.X == inline.Bounds.X);
        }

        [Fact]
        public void EquationFieldLaysOutItsSwitches()
        {
            // The field code \f(1,\r(3,x)) is a fraction with 1 over a radical of index 3 applied
            // to x.
            string field = "<w:r><w:fldChar w:fldCharType=\"begin\"/></w:r><w:r><w:instrText xml:space=\"preserve\"> EQ \\f(1,\\r(3,x)) </w:instrText></w:r><w:r><w:fldChar w:fldCharType=\"end\"/></w:r>";
            Layout(field);
            // Single holds only because Layout cleared the statics, so the list has just this
            // field; its first child is the fraction.
            LayoutedEQFields eq = DocumentLayouter.EquationFields.Single().LayouttedEQField, fraction = eq.ChildEQFileds[0];
            Assert.Equal(LayoutedEQFields.EQSwitchType.Fraction, fraction.SwitchType);
            // The fraction's children are the numerator, the bar line and the denominator, in that
            // order; the bar's Y must lie between the first and the third.
            LineEQField bar = (LineEQField)fraction.ChildEQFileds[1];
            Assert.True(fraction.ChildEQFileds[0].Bounds.Bottom <= bar.Point1.Y && bar.Point1.Y <= fraction.ChildEQFileds[2].Bounds.Top);
            LayoutedEQFields radical = fraction.ChildEQFileds[2].ChildEQFileds[0];
            Assert.Equal(LayoutedEQFields.EQSwitchType.Radical, radical.SwitchType);
            Assert.Equal(4, radical.ChildEQFileds[0].ChildEQFileds.Count);
            // The top-level field's bounds are expected to start at X 0 with a negative Y.
            Assert.True(eq.Bounds.Y < 0 && eq.Bounds.X == 0);
        }
    }
}
