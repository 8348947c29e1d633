/*
 * Turns an equation's arguments and functions into a tree of laid-out widgets with measured sizes
 * and positions. Layout recurses through LayoutMath (one argument), LayoutRun and CreateRunPart
 * (text pieces) and LayoutFunction (fractions, radicals, scripts and the rest). Each of these
 * builds its parts around a baseline at y = 0, where tops have negative y, then moves the result
 * to (0, 0) and records its ascent in a shared table that A, D and Put read. Script level, text
 * style and upright mode are instance state, saved and restored around each argument. Place then
 * moves a finished equation onto the page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.Rendering;
using Syncfusion.Office;

namespace Syncfusion.Layouting
{
    /// <summary>Lays an equation (WMath) out into the widget tree that the math renderer draws, measuring through the layout's drawing context.</summary>
    internal class MathLayouter
    {
        /// <summary>
        /// Character tables: Kind classifies characters by membership in the first two; in the
        /// accent table a character at an even index is drawn as the one right after it; the last
        /// table lists accent characters that may be widened to their base's width.
        /// </summary>
        private const string MathFont = "Cambria Math", Binary = "+\u2212-\u00B1\u2213\u00D7\u00F7\u00B7\u2217\u2218\u22C5\u222A\u2229\u2227\u2228\u2295\u2297",
            Relation = "=<>\u2264\u2265\u2260\u2248\u2261\u223C\u2243\u2245\u2192\u2190\u2194\u21D2\u21D0\u21D4\u2208\u2209\u220B\u2282\u2283\u2286\u2287\u221D\u226A\u226B",
            Accents = "\u0300`\u0301\u00B4\u0302\u02C6\u0303\u02DC\u0304\u00AF\u0305\u00AF\u0306\u02D8\u0307\u02D9\u0308\u00A8\u030A\u02DA\u030C\u02C7\u20D6\u2190\u20D7\u2192\u20E1\u2194",
            Stretchy = "\u02C6\u02DC\u00AF\u02D8\u02C7\u2190\u2192\u2194";
        /// <summary>
        /// Supplies every string measurement and font metric used here.
        /// </summary>
        private readonly DrawingContext m_dc;
        /// <summary>
        /// Ascent (distance from top to baseline) of each argument, run piece and function, keyed
        /// by the widget's reference; A throws for a widget that was never recorded here.
        /// </summary>
        private readonly Dictionary<object, float> m_ascent = new Dictionary<object, float>();
        /// <summary>The x of each argument's first alignment mark (&amp;), for the rows of equation arrays.</summary>
        private readonly Dictionary<OfficeMath, float> m_marks = new Dictionary<OfficeMath, float>();
        /// <summary>
        /// Every measured text piece, collected so that Layout can set their Owner once the outer
        /// equation widget exists.
        /// </summary>
        private readonly List<LayoutedWidget> m_runs = new List<LayoutedWidget>();
        /// <summary>
        /// Set by Layout and read by GetFont, so anything that builds a math font needs Layout to
        /// have run first.
        /// </summary>
        private WordDocument m_doc;
        /// <summary>True in text style (inline equations, fraction parts): smaller fractions and operators, limits beside.</summary>
        private bool m_text;
        /// <summary>True in a function's name, whose letters are upright.</summary>
        private bool m_upright;
        /// <summary>Script level: 0 normal size, 1 script, 2 script of script; below 0 larger.</summary>
        private int m_level;

        internal MathLayouter(DrawingContext dc) { m_dc = dc; }

        /// <summary>
        /// Size multiplier for the current level: 1 at level 0, growing by 0.2 per level below 0
        /// (level −2 gives 1.4), 0.73 at level 1 and 0.6 at level 2 or deeper.
        /// </summary>
        private float Factor => m_level <= 0 ? 1 - 0.2f * m_level : m_level == 1 ? 0.73f : 0.6f;
        /// <summary>
        /// Display style at normal or larger size, where large operators grow bigger and carry
        /// their limits over and under.
        /// </summary>
        private bool Big => !m_text && m_level <= 0;

        /// <summary>Lays the equations out one below the other from (0, 0); ascent is the first one's baseline.</summary>
        internal LayoutedMathWidget Layout(WMath math, out float ascent)
        {
            // Stored before any measuring, since GetFont reads the document's font settings.
            m_doc = math.Document;
            // Inline equations start in text style, display equations in display style.
            m_text = !math.IsDisplay;
            LayoutedMathWidget widget = new LayoutedMathWidget(math);
            float y = 0, width = 0;
            ascent = 0;
            foreach (OfficeMath m in math.MathParagraph.Maths)
            {
                LayoutedOMathWidget row = LayoutMath(m);
                // The first equation's ascent becomes the whole widget's baseline; with no
                // equations it stays 0 and the bounds end up 0 by 0.
                if (widget.ChildWidgets.Count == 0) ascent = A(row);
                // Putting the baseline at y plus the row's ascent lands the row's top exactly at
                // y, so rows stack without overlapping.
                Put(row, 0, y + A(row));
                widget.ChildWidgets.Add(row);
                y += row.Bounds.Height;
                width = Math.Max(width, row.Bounds.Width);
            }
            widget.Bounds = new RectangleF(0, 0, width, y);
            // Runs gathered during the recursion are re-owned only here, because the outer widget
            // did not exist while they were built.
            foreach (LayoutedWidget run in m_runs)
                run.Owner = widget;
            return widget;
        }

        /// <summary>Moves a laid-out equation to the top-left of its bounds; a display equation's rows are justified between left and right.</summary>
        internal static void Place(LayoutedMathWidget widget, float left, float right)
        {
            WMath math = widget.Widget as WMath;
            MathJustification justify = math.MathParagraph.Justification;
            RectangleF b = widget.Bounds;
            // minX starts at the largest float so the first row sets it; rows are restacked
            // downward from the widget's top whatever their earlier positions.
            float y = b.Y, minX = float.MaxValue, maxX = b.X;
            foreach (LayoutedOMathWidget row in widget.ChildWidgets)
            {
                // Inline equations keep the current left edge; display rows go to the left or
                // right edge, and any other justification centres them, e.g. left 0, right 100 and
                // width 40 give x = 30.
                float w = row.Bounds.Width, x = !math.IsDisplay ? b.X : justify == MathJustification.Left ? left
                    : justify == MathJustification.Right ? right - w : left + (right - left - w) / 2;
                // The shift is relative, so the difference between the target and the row's
                // current top-left is passed.
                row.ShiftXYPosition(x - row.Bounds.X, y - row.Bounds.Y);
                y += row.Bounds.Height;
                minX = Math.Min(minX, x);
                maxX = Math.Max(maxX, x + w);
            }
            // With no rows minX is still the largest float, so the bounds are left as they were.
            if (widget.ChildWidgets.Count > 0)
                widget.Bounds = new RectangleF(minX, b.Y, maxX - minX, b.Height);
        }

        #region Arguments and runs
        /// <summary>An argument: its functions side by side on one baseline, top-left at (0, 0).</summary>
        private LayoutedOMathWidget LayoutMath(OfficeMath math, int levels = 0)
        {
            // Level and upright mode are saved here and restored before returning, so a nested
            // argument's settings never leak into its siblings.
            int level = m_level;
            bool upright = m_upright;
            // Letters drop italic only in the argument that is its owning function's name;
            // arguments nested inside it reset this again.
            m_upright = math.Owner is OfficeMathFunction && (math.Owner as OfficeMathFunction).FunctionName == math;
            // levels makes the argument smaller (1 for scripts) and a positive ArgumentSize makes
            // it larger: level 0 with ArgumentSize 1 gives level −1 and factor 1.2.
            m_level += levels - math.ArgumentSize;
            LayoutedOMathWidget widget = new LayoutedOMathWidget(math);
            // Index in ChildWidgets before which the first alignment mark falls, or −1 when the
            // argument has none.
            int mark = -1;
            foreach (IOfficeMathFunctionBase function in math.Functions)
            {
                // A run adds one part per piece, so several parts may come from one run; null
                // entries are skipped.
                if (function is IOfficeMathRunElement)
                    LayoutRun(function as IOfficeMathRunElement, widget.ChildWidgets, ref mark);
                else if (function != null)
                    widget.ChildWidgets.Add(LayoutFunction(function));
            }
            // Common baseline: the tallest ascent above it and the deepest descent below it, so
            // parts of different heights share one line.
            float asc = 0, desc = 0, x = 0;
            foreach (ILayoutedFuntionWidget part in widget.ChildWidgets)
            {
                asc = Math.Max(asc, A(part));
                desc = Math.Max(desc, part.Bounds.Height - A(part));
            }
            // Running to Count inclusive lets a mark after the last part record the full width as
            // its x.
            for (int i = 0; i <= widget.ChildWidgets.Count; i++)
            {
                if (i == mark)
                    m_marks[math] = x;
                if (i == widget.ChildWidgets.Count)
                    break;
                ILayoutedFuntionWidget part = widget.ChildWidgets[i];
                // Each part's left edge goes to x and its baseline to y = asc.
                part.ShiftXYPosition(x - part.Bounds.X, asc - A(part) - part.Bounds.Y);
                x += part.Bounds.Width;
            }
            // An argument with no parts ends up 0 by 0 with ascent 0.
            widget.Bounds = new RectangleF(0, 0, x, asc + desc);
            m_ascent[widget] = asc;
            m_level = level;
            m_upright = upright;
            return widget;
        }

        /// <summary>A run cut into pieces: letters (math italic), other text, and operators with their spacing; an &amp; marks an alignment point.</summary>
        private void LayoutRun(IOfficeMathRunElement run, List<ILayoutedFuntionWidget> parts, ref int mark)
        {
            WTextRange range = run.Item as WTextRange;
            // Fields, non-text items and empty text produce no parts.
            if (range == null || range is WField || string.IsNullOrEmpty(range.Text))
                return;
            OfficeMathFormat format = run.MathFormat;
            // Normal text keeps the run's own italic and bold; otherwise both come from the math
            // style.
            bool plain = format.HasNormalText, bold = format.Style == MathStyleType.Bold || format.Style == MathStyleType.BoldItalic;
            bool italic = !m_upright && (format.Style == MathStyleType.Italic || format.Style == MathStyleType.BoldItalic);
            // Outside normal text a hyphen-minus becomes the minus sign, which Kind counts as a
            // binary operator.
            string text = plain ? range.Text : range.Text.Replace('-', '\u2212');
            int start = 0;
            // Letters join following letters and other text joins other text, while each operator
            // stands alone; i == Length closes the last piece. For "ab+1" the pieces are "ab", "+"
            // and "1".
            for (int i = 1; i <= text.Length; i++)
            {
                if (i < text.Length && Kind(text[i]) == Kind(text[start]) && Kind(text[i]) < 2)
                    continue;
                string piece = text.Substring(start, i - start);
                int kind = Kind(piece[0]);
                start = i;
                if (piece == "&")
                {
                    // Only the first mark counts; its index is the position the next part will
                    // take, and the ampersand itself adds no part.
                    mark = mark < 0 ? parts.Count : mark;
                    continue;
                }
                // Padding per side, in em: none for normal text, scripts, letters or other text; a
                // binary operator gets none at the start or right after another operator (as in
                // "−x") and 4/18 otherwise; a relation gets 5/18, so at size 18 it is padded by 5
                // on each side.
                float space = plain || m_level > 0 || kind < 2 || kind == 2 && (parts.Count == 0 || IsOperator(parts[parts.Count - 1])) ? 0 : kind == 2 ? 4 / 18f : 5 / 18f;
                // Only letter pieces take the italic flag.
                parts.Add(CreateRunPart(run, range, piece, italic && kind == 0, bold, plain, space));
            }
        }

        /// <summary>0 letter, 1 other text, 2 binary operator, 3 relation or alignment mark.</summary>
        private static int Kind(char c)
            => char.IsLetter(c) && !(c >= '\u0391' && c <= '\u03A9') ? 0 : Binary.IndexOf(c) >= 0 ? 2 : Relation.IndexOf(c) >= 0 || c == '&' ? 3 : 1;

        /// <summary>
        /// True when the previous part is a one-character run holding an operator, a relation or an
        /// opening parenthesis or bracket; function widgets and longer runs never count.
        /// </summary>
        private static bool IsOperator(ILayoutedFuntionWidget part)
        {
            LayoutedOfficeRunWidget run = part as LayoutedOfficeRunWidget;
            string text = run != null ? (run.LayoutedWidget.Widget as WTextRange).Text : null;
            return text != null && text.Length == 1 && (Kind(text[0]) > 1 || text == "(" || text == "[");
        }

        private LayoutedOfficeRunWidget CreateRunPart(IOfficeMathRunElement run, WTextRange range, string text, bool italic, bool bold, bool plain, float space)
        {
            // Working on a clone leaves the document's range untouched while its text, size and
            // style change.
            WTextRange part = (WTextRange)range.Clone();
            part.Text = text;
            WCharacterFormat format = part.CharacterFormat;
            // The rendered size is scaled by the level factor, e.g. 11 at level 1 gives 8.03.
            float size = range.CharacterFormat.GetFontSizeToRender() * Factor;
            format.FontSize = size;
            format.FontSizeBidi = size;
            // Normal text keeps its own italic and bold.
            if (!plain)
            {
                format.Italic = italic;
                format.Bold = bold;
            }
            Font font = format.GetFontToRender(part.ScriptType);
            float width = m_dc.MeasureString(text, font, null, format, false, part.ScriptType).Width;
            float cellAscent = (float)m_dc.FontMetric.Ascent(font, part.ScriptType), cellDescent = (float)m_dc.FontMetric.Descent(font, part.ScriptType);
            // Ascent and descent are capped at 0.9 and 0.25 of the size, so tall font cells do not
            // spread the lines apart; pad is the spacing in em times the size.
            float ascent = Math.Min(cellAscent, 0.9f * size), descent = Math.Min(cellDescent, 0.25f * size), pad = space * size;
            part.m_layoutInfo = new LayoutInfo { Size = new SizeF(width, cellAscent + cellDescent), Font = new LayoutFont(font) };
            LayoutedOfficeRunWidget widget = new LayoutedOfficeRunWidget(run);
            // The drawn text keeps its full cell, placed pad from the left and raised so its
            // baseline sits at y = ascent: cell ascent 12 at size 11 caps the ascent to 9.9 and
            // puts the cell's top at −2.1.
            widget.LayoutedWidget = new LayoutedWidget(part, new RectangleF(pad, ascent - cellAscent, width, cellAscent + cellDescent));
            m_runs.Add(widget.LayoutedWidget);
            // The part's box covers the text plus padding on both sides and only the capped
            // heights, so it can be smaller than the drawn cell.
            widget.Bounds = new RectangleF(0, 0, width + 2 * pad, ascent + descent);
            m_ascent[widget] = ascent;
            return widget;
        }
        #endregion

        #region Functions
        /// <summary>Lays a function out around baseline 0, then moves it to (0, 0) with its ascent stored.</summary>
        private ILayoutedFuntionWidget LayoutFunction(IOfficeMathFunctionBase function)
        {
            // Sizes come from the function's control properties, else 11, scaled by the level
            // factor; axis is how far fraction bars, centred operators and centred grids sit above
            // the baseline.
            float em = (function.ControlProperties != null ? function.ControlProperties.GetFontSizeToRender() : 11) * Factor, axis = 0.25f * em;
            // Stroke thickness never drops below 0.5; em 10 gives t 0.5 and gap 1.
            float t = Math.Max(0.5f, 0.05f * em), gap = 0.1f * em;
            // An empty or fully transparent colour falls back to black.
            Color color = function.ControlProperties != null && !function.ControlProperties.TextColor.IsEmpty && function.ControlProperties.TextColor.A != 0 ? function.ControlProperties.TextColor : Color.Black;
            // Extents of every placed piece; their union becomes the function's bounds at the end.
            List<RectangleF> rects = new List<RectangleF>();
            Func<float, float, float, float, LayoutedLineWidget> line = (x1, y1, x2, y2) =>
            {
                // A stroke's extent is its end points' box widened by half the thickness on every
                // side.
                rects.Add(RectangleF.FromLTRB(Math.Min(x1, x2) - t / 2, Math.Min(y1, y2) - t / 2, Math.Max(x1, x2) + t / 2, Math.Max(y1, y2) + t / 2));
                return new LayoutedLineWidget { Point1 = new PointF(x1, y1), Point2 = new PointF(x2, y2), Width = t, Color = color };
            };
            // Places an argument on a baseline and records its extent; arguments moved with Put
            // directly do not count toward the bounds.
            Func<LayoutedOMathWidget, float, float, LayoutedOMathWidget> put = (m, x, baseline) => { Put(m, x, baseline); rects.Add(m.Bounds); return m; };
            ILayoutedFuntionWidget result;
            switch (function.Type)
            {
                case MathFunctionType.Fraction:
                    {
                        OfficeMathFraction fraction = function as OfficeMathFraction;
                        LayoutedFractionWidget widget = new LayoutedFractionWidget(function);
                        MathFractionType type = fraction.FractionType;
                        // Skewed fractions always drop one level, stacked fractions drop one in
                        // text style at level 0, and linear fractions never do.
                        int levels = type == MathFractionType.SkewedFractionBar || m_text && m_level == 0 && type != MathFractionType.FractionInline ? 1 : 0;
                        bool text = m_text;
                        // Parts of every fraction except a linear one are laid out in text style,
                        // restored right after.
                        m_text |= type != MathFractionType.FractionInline;
                        LayoutedOMathWidget num = LayoutMath(fraction.Numerator, levels), den = LayoutMath(fraction.Denominator, levels);
                        m_text = text;
                        if (type == MathFractionType.SkewedFractionBar || type == MathFractionType.FractionInline)
                        {
                            bool skewed = type == MathFractionType.SkewedFractionBar;
                            // A skewed fraction raises the numerator 0.4 em and lowers the
                            // denominator 0.1 em; a linear one keeps both on the baseline.
                            float numBase = skewed ? -0.4f * em : 0, denBase = skewed ? 0.1f * em : 0;
                            // The slash reaches at least 0.2 em below and 0.75 em above the
                            // baseline and grows to cover the parts. Skewed with em 10, A(num) 7
                            // and D(den) 2: bottom 3, top −11, and x2 lies 4.2 right of x1.
                            float bottom = Math.Max(denBase + D(den), 0.2f * em), top = Math.Min(numBase - A(num), -0.75f * em);
                            float x1 = num.Bounds.Width + gap, x2 = x1 + 0.3f * (bottom - top);
                            put(num, 0, numBase);
                            widget.FractionLine = line(x1, bottom, x2, top);
                            // A skewed denominator starts past the slash's midpoint, a linear one
                            // past its end.
                            widget.Denominator = put(den, skewed ? (x1 + x2) / 2 + gap : x2 + gap, denBase);
                        }
                        else
                        {
                            // Both parts are centred within the wider one plus a gap on each side.
                            float width = Math.Max(num.Bounds.Width, den.Bounds.Width) + 2 * gap;
                            // The numerator's bottom lies a gap above the bar's upper edge and the
                            // denominator's top a gap below its lower edge, with the bar on the
                            // axis.
                            put(num, (width - num.Bounds.Width) / 2, -axis - t / 2 - gap - D(num));
                            widget.Denominator = put(den, (width - den.Bounds.Width) / 2, -axis + t / 2 + gap + A(den));
                            widget.FractionLine = line(0, -axis, width, -axis);
                            // Without a bar the line is still built and counted, so the spacing
                            // stays the same; Skip only marks it as not drawn.
                            widget.FractionLine.Skip = type == MathFractionType.NoFractionBar;
                        }
                        widget.Numerator = num;
                        result = widget;
                        break;
                    }
                case MathFunctionType.Radical:
                    {
                        OfficeMathRadical radical = function as OfficeMathRadical;
                        LayoutedRadicalWidget widget = new LayoutedRadicalWidget(function);
                        LayoutedOMathWidget body = LayoutMath(radical.Equation);
                        // A hidden or empty degree is left out; a shown one is two levels smaller.
                        LayoutedOMathWidget degree = radical.HideDegree || radical.Degree.Functions.Count == 0 ? null : LayoutMath(radical.Degree, 2);
                        // The bar sits at least 0.7 em above the baseline plus a gap and half a
                        // stroke, the foot at least 0.2 em below plus a stroke. With em 10, A 7
                        // and D 2: top −8.25, bottom 2.5, height 10.75.
                        float top = -Math.Max(A(body), 0.7f * em) - gap - t / 2, bottom = Math.Max(D(body), 0.2f * em) + t, height = bottom - top;
                        // The sign widens with the height (6.075 in that example); a degree wider
                        // than 0.45 of the sign pushes everything right so nothing starts left of
                        // 0.
                        float sign = 0.5f * em + 0.1f * height, x = degree != null ? Math.Max(0, degree.Bounds.Width - 0.45f * sign) : 0;
                        // The degree ends at 0.45 of the sign's width, with its bottom at half the
                        // height.
                        if (degree != null)
                            widget.Degree = put(degree, x + 0.45f * sign - degree.Bounds.Width, top + 0.5f * height - D(degree));
                        float end = x + sign + body.Bounds.Width + 2 * gap;
                        // Four strokes: a short rising tick, a thick falling stroke, a long rising
                        // stroke up to the bar, and the bar over the body plus two gaps.
                        widget.RadicalLines.Add(line(x, top + 0.62f * height, x + 0.18f * sign, top + 0.55f * height));
                        widget.RadicalLines.Add(line(x + 0.18f * sign, top + 0.55f * height, x + 0.5f * sign, bottom));
                        widget.RadicalLines[1].Width = 2 * t;
                        widget.RadicalLines.Add(line(x + 0.5f * sign, bottom, x + sign, top));
                        widget.RadicalLines.Add(line(x + sign, top, end, top));
                        widget.Equation = put(body, x + sign + gap, 0);
                        result = widget;
                        break;
                    }
                case MathFunctionType.SubSuperscript:
                case MathFunctionType.RightSubSuperscript:
                case MathFunctionType.LeftSubSuperscript:
                    {
                        LayoutedScriptWidget widget = new LayoutedScriptWidget(function);
                        OfficeMathScript script = function as OfficeMathScript;
                        OfficeMathRightScript right = function as OfficeMathRightScript;
                        OfficeMathLeftScript left = function as OfficeMathLeftScript;
                        // A single script holds one of the two according to its type, while right
                        // and left scripts hold both; the left case is taken when the other two
                        // casts fail.
                        OfficeMath sub = script != null ? (script.ScriptType == ScriptType.Subscript ? script.Script : null) : right != null ? right.Subscript : left.Subscript;
                        OfficeMath sup = script != null ? (script.ScriptType == ScriptType.Superscript ? script.Script : null) : right != null ? right.Superscript : left.Superscript;
                        LayoutedOMathWidget body = LayoutMath(script != null ? script.Equation : right != null ? right.Equation : left.Equation);
                        LayoutedOMathWidget subWidget = sub != null ? LayoutMath(sub, 1) : null, supWidget = sup != null ? LayoutMath(sup, 1) : null;
                        // Superscript baseline at least 0.35 em up, or 0.5 em below the body's
                        // top; subscript baseline at least 0.2 em down, or 0.1 em above the body's
                        // bottom.
                        float supBase = -Math.Max(0.35f * em, A(body) - 0.5f * em), subBase = Math.Max(0.2f * em, D(body) - 0.1f * em);
                        // With both scripts the subscript moves down until a gap separates it from
                        // the superscript.
                        if (subWidget != null && supWidget != null)
                            subBase = Math.Max(subBase, supBase + D(supWidget) + gap + A(subWidget));
                        float scripts = Math.Max(subWidget != null ? subWidget.Bounds.Width : 0, supWidget != null ? supWidget.Bounds.Width : 0);
                        // Right scripts start just past the body; left scripts are right-aligned
                        // in a column from 0, with the body 0.05 em after it.
                        float x = left != null ? 0 : body.Bounds.Width + 0.03f * em;
                        if (supWidget != null)
                            widget.Superscript = put(supWidget, left != null ? scripts - supWidget.Bounds.Width : x, supBase);
                        if (subWidget != null)
                            widget.Subscript = put(subWidget, left != null ? scripts - subWidget.Bounds.Width : x, subBase);
                        widget.Equation = put(body, left != null ? scripts + 0.05f * em : 0, 0);
                        result = widget;
                        break;
                    }
                case MathFunctionType.NArray:
                    {
                        OfficeMathNArray nary = function as OfficeMathNArray;
                        LayoutedNArrayWidget widget = new LayoutedNArrayWidget(function);
                        LayoutedOMathWidget body = LayoutMath(nary.Equation);
                        string c = nary.NArrayCharacter;
                        // A single character in the range the code treats as integrals is handled
                        // as one; limits go beside when requested or when not Big.
                        bool integral = c.Length == 1 && c[0] >= '\u222B' && c[0] <= '\u2233', beside = nary.SubSuperscriptLimit || !Big;
                        // Target ink height: 1.5 em when Big, 1.1 em otherwise, times 1.4 for
                        // integrals; a growing operator reaches at least the body's height plus a
                        // gap.
                        float target = (integral ? 1.4f : 1) * (Big ? 1.5f : 1.1f) * em;
                        if (nary.HasGrow)
                            target = Math.Max(target, body.Bounds.Height + gap);
                        RectangleF ink = Ink(c, GetFont(em), 100);
                        // The font is scaled so the ink meets the target: em 10, target 15 and ink
                        // 10 high at em give size 15. With no ink the size stays em.
                        Font font = GetFont(ink.Height > 0 ? em * target / ink.Height : em);
                        ink = Ink(c, font, 100);
                        // The glyph's ink is centred on the axis.
                        float width = Measure(c, font), inkTop = -axis - ink.Height / 2, inkBottom = inkTop + ink.Height;
                        LayoutedOMathWidget sub = nary.HideLowerLimit ? null : LayoutMath(nary.Subscript, 1), sup = nary.HideUpperLimit ? null : LayoutMath(nary.Superscript, 1);
                        float limits = Math.Max(sub != null ? sub.Bounds.Width : 0, sup != null ? sup.Bounds.Width : 0);
                        // Limits over and under centre the operator over the wider limit; right is
                        // where the operator's column ends.
                        float opX = beside ? 0 : Math.Max(0, (limits - width) / 2), right = beside ? width + limits + (limits > 0 ? gap : 0) : Math.Max(width, limits);
                        // The text cell's y is derived from inkTop, the ink's offset and the
                        // baseline gap, while the extent recorded next is the ink alone.
                        widget.NArrayCharacter = new LayoutedStringWidget { Text = c, Font = font, Bounds = new RectangleF(opX, inkTop - ink.Y - BaselineGap(m_dc, font), width, CellHeight(font)) };
                        rects.Add(new RectangleF(opX, inkTop, width, ink.Height));
                        // Beside: the upper limit's top sits a gap above the ink, right of the
                        // operator and a further gap out for non-integrals. Over: its bottom is a
                        // gap above the ink, centred in the column.
                        if (sup != null)
                            widget.Superscript = put(sup, beside ? width + (integral ? 0 : gap) : (right - sup.Bounds.Width) / 2, beside ? inkTop + A(sup) - gap : inkTop - gap - D(sup));
                        // Beside: the lower limit's bottom is a gap below the ink, pulled two gaps
                        // left for integrals. Under: its top is a gap below the ink.
                        if (sub != null)
                            widget.Subscript = put(sub, beside ? width - (integral ? 2 * gap : 0) : (right - sub.Bounds.Width) / 2, beside ? inkBottom - D(sub) + gap : inkBottom + gap + A(sub));
                        // The body follows the operator column after 1.5 gaps.
                        widget.Equation = put(body, right + 1.5f * gap, 0);
                        result = widget;
                        break;
                    }
                case MathFunctionType.Delimiter:
                    {
                        OfficeMathDelimiter delimiter = function as OfficeMathDelimiter;
                        LayoutedDelimiterWidget widget = new LayoutedDelimiterWidget(function);
                        foreach (OfficeMath part in delimiter.Equation)
                            widget.Equation.Add(LayoutMath(part));
                        // Content counts as at least 0.7 em tall and 0.2 em deep, so even empty
                        // delimiters have height.
                        float contentAscent = 0.7f * em, contentDescent = 0.2f * em;
                        foreach (LayoutedOMathWidget part in widget.Equation)
                        {
                            contentAscent = Math.Max(contentAscent, A(part));
                            contentDescent = Math.Max(contentDescent, D(part));
                        }
                        // Delimiters are symmetric about the axis, half high enough for the taller
                        // side plus half a gap. With em 10, A 7 and D 2: half 5 and top −7.5,
                        // spanning −7.5 to 2.5.
                        float half = Math.Max(contentAscent - axis, contentDescent + axis) + gap / 2, top = -axis - half, x = 0;
                        Font font = GetFont(em);
                        float cellAscent = CellAscent(font), cellHeight = CellHeight(font);
                        // x is read when the lambda runs, so each character lands at the current
                        // position; empty text yields no character.
                        Func<string, LayoutedStringWidget> character = text =>
                        {
                            if (string.IsNullOrEmpty(text))
                                return null;
                            RectangleF ink = Ink(text, font, 1);
                            // A glyph is stretched only when growing is on and the needed height
                            // exceeds its ink by more than 5%.
                            bool stretch = delimiter.IsGrow && ink.Height > 0 && 2 * half > ink.Height * 1.05f;
                            LayoutedStringWidget s = new LayoutedStringWidget { Text = text, Font = font, IsStretchable = stretch };
                            // The renderer scales the glyph's ink to the delimiter's height and puts the ink's top at this y.
                            s.Bounds = stretch ? new RectangleF(x, top - BaselineGap(m_dc, font) * 2 * half / ink.Height, Measure(text, font), 2 * half) : new RectangleF(x, -cellAscent, Measure(text, font), cellHeight);
                            return s;
                        };
                        widget.BeginCharacter = character(delimiter.BeginCharacter);
                        x += widget.BeginCharacter != null ? widget.BeginCharacter.Bounds.Width : 0;
                        // The separator exists only with two or more parts and is built once; here
                        // only its width spaces the parts.
                        widget.Seperator = widget.Equation.Count > 1 ? character(delimiter.Seperator) : null;
                        for (int i = 0; i < widget.Equation.Count; i++)
                        {
                            x = put(widget.Equation[i], x, 0).Bounds.Right;
                            if (widget.Seperator != null && i < widget.Equation.Count - 1)
                                x += widget.Seperator.Bounds.Width;
                        }
                        widget.EndCharacter = character(delimiter.EndCharacter);
                        x += widget.EndCharacter != null ? widget.EndCharacter.Bounds.Width : 0;
                        // The extent is the full delimiter height across the whole width.
                        rects.Add(new RectangleF(0, top, x, 2 * half));
                        result = widget;
                        break;
                    }
                case MathFunctionType.Matrix:
                case MathFunctionType.EquationArray:
                    {
                        OfficeMathMatrix matrix = function as OfficeMathMatrix;
                        OfficeMathEquationArray array = function as OfficeMathEquationArray;
                        LayoutedMatrixWidget matrixWidget = matrix != null ? new LayoutedMatrixWidget(function) : null;
                        LayoutedEquationArrayWidget arrayWidget = matrix == null ? new LayoutedEquationArrayWidget(function) : null;
                        List<List<LayoutedOMathWidget>> rows = matrix != null ? matrixWidget.Rows : arrayWidget.Equation;
                        // An equation array becomes a one-column grid with each equation in its
                        // own row.
                        List<List<OfficeMath>> cells = matrix != null ? matrix.Rows : array.Equation.ConvertAll(e => new List<OfficeMath> { e });
                        int rule = matrix != null ? matrix.RowSpacingRule : array.RowSpacingRule;
                        // Rule 1 adds 0.5 em between rows, 2 adds em, 3 takes the stored spacing
                        // divided by 20; any other rule adds nothing.
                        float spacing = rule == 1 ? 0.5f * em : rule == 2 ? em : rule == 3 ? (matrix != null ? matrix.RowSpacing : array.RowSpacing) / 20f : 0;
                        List<float> columns = new List<float>(), baselines = new List<float>();
                        // mark becomes the largest mark x among marked cells and markedRight the
                        // widest part right of a mark.
                        float y = 0, mark = -1, markedRight = 0, m;
                        foreach (List<OfficeMath> row in cells)
                        {
                            List<LayoutedOMathWidget> widgets = row.ConvertAll(cell => LayoutMath(cell));
                            // Every row is at least 0.7 em tall and 0.25 em deep.
                            float ascent = 0.7f * em, descent = 0.25f * em;
                            for (int j = 0; j < widgets.Count; j++)
                            {
                                ascent = Math.Max(ascent, A(widgets[j]));
                                descent = Math.Max(descent, D(widgets[j]));
                                // Rows may differ in length: a column is added when a row first
                                // reaches it, and each column is as wide as its widest cell.
                                if (columns.Count <= j) columns.Add(0);
                                columns[j] = Math.Max(columns[j], widgets[j].Bounds.Width);
                                if (m_marks.TryGetValue(row[j], out m))
                                {
                                    mark = Math.Max(mark, m);
                                    markedRight = Math.Max(markedRight, widgets[j].Bounds.Width - m);
                                }
                            }
                            // Rows after the first are separated by 0.25 em plus the rule spacing;
                            // cells go on the row's baseline at x 0 for now.
                            y += (rows.Count > 0 ? 0.25f * em + spacing : 0) + ascent;
                            baselines.Add(y);
                            foreach (LayoutedOMathWidget cell in widgets) Put(cell, 0, y);
                            y += descent;
                            rows.Add(widgets);
                        }
                        // Column 0 is widened to hold the largest mark plus the widest part after
                        // a mark.
                        if (mark >= 0)
                            columns[0] = Math.Max(columns[0], mark + markedRight);
                        // The column gap is the matrix's spacing if positive, else em; starting at
                        // −gapX leaves gaps only between columns, and an empty grid's −gapX is
                        // clamped to 0 in the extent.
                        float gapX = matrix != null && matrix.ColumnSpacing > 0 ? matrix.ColumnSpacing : em, width = -gapX;
                        foreach (float column in columns) width += column + gapX;
                        MathVerticalAlignment align = matrix != null ? matrix.VerticalAlignment : array.VerticalAlignment;
                        // Top puts the first baseline on the baseline and Bottom the last;
                        // otherwise the block is centred on the axis. Height 30 with axis 2.5
                        // gives shift −17.5, spanning −17.5 to 12.5.
                        float shift = baselines.Count == 0 ? 0 : align == MathVerticalAlignment.Top ? -baselines[0] : align == MathVerticalAlignment.Bottom ? -baselines[baselines.Count - 1] : -axis - y / 2;
                        foreach (List<LayoutedOMathWidget> row in rows)
                        {
                            float x = 0;
                            for (int j = 0; j < row.Count; j++)
                            {
                                MathHorizontalAlignment h = matrix != null && j < matrix.ColumnAlignments.Count ? matrix.ColumnAlignments[j] : MathHorizontalAlignment.Center;
                                float free = columns[j] - row[j].Bounds.Width;
                                // A marked cell is shifted so its mark lands at mark; others
                                // follow the column's alignment, centred when none is given, added
                                // to their x of 0.
                                float cellX = m_marks.TryGetValue(row[j].Widget, out m) ? mark - m : h == MathHorizontalAlignment.Left ? 0 : h == MathHorizontalAlignment.Right ? free : free / 2;
                                row[j].ShiftXYPosition(x + cellX, shift);
                                x += columns[j] + gapX;
                            }
                        }
                        rects.Add(new RectangleF(0, shift, Math.Max(0, width), y));
                        result = matrix != null ? (ILayoutedFuntionWidget)matrixWidget : arrayWidget;
                        break;
                    }
                case MathFunctionType.Accent:
                case MathFunctionType.GroupCharacter:
                    {
                        OfficeMathAccent accent = function as OfficeMathAccent;
                        OfficeMathGroupCharacter group = function as OfficeMathGroupCharacter;
                        // The body is placed at the origin first so the mark is positioned against
                        // its final box.
                        LayoutedOMathWidget body = put(LayoutMath(accent != null ? accent.Equation : group.Equation), 0, 0);
                        string c = accent != null ? accent.AccentCharacter : group.GroupCharacter;
                        int index = c.Length == 1 ? Accents.IndexOf(c[0]) : -1;
                        // A character at an even index of the accent table is replaced by the
                        // character after it.
                        if (c.Length == 1 && index >= 0 && index % 2 == 0)
                            c = Accents[index + 1].ToString();
                        Font font = GetFont(em);
                        RectangleF ink = Ink(c, font, 100);
                        // Group characters and stretchy accents widen to the body when it is wider
                        // than their ink; ink 4 over a body 12 wide gives factor 3.
                        float w = body.Bounds.Width, factor = ink.Width > 0 && (group != null || c.Length == 1 && Stretchy.IndexOf(c[0]) >= 0) && w > ink.Width ? w / ink.Width : 1;
                        bool above = accent != null || group.HasCharacterTop;
                        // Above: the ink's bottom sits at least 0.55 em up, or 0.15 em below the
                        // body's top. Below: its top lies a gap under the body.
                        float inkY = above ? -Math.Max(A(body) - 0.15f * em, 0.55f * em) - ink.Height : D(body) + gap;
                        // Centres the scaled ink over the body.
                        float x = w / 2 - (ink.X + ink.Width / 2) * factor;
                        LayoutedStringWidget s = new LayoutedStringWidget { Text = c, Font = font, Bounds = new RectangleF(x, inkY - ink.Y - BaselineGap(m_dc, font), Measure(c, font), CellHeight(font)) };
                        // The recorded extent is the scaled ink, not the text cell.
                        rects.Add(new RectangleF(x + ink.X * factor, inkY, ink.Width * factor, ink.Height));
                        if (accent != null)
                            result = new LayoutedAccentWidget(function) { Equation = body, AccentCharacter = s, ScalingFactor = factor };
                        else
                            result = new LayoutedGroupCharacterWidget(function) { Equation = body, GroupCharacter = s, ScalingFactor = factor };
                        break;
                    }
                case MathFunctionType.Bar:
                    {
                        OfficeMathBar bar = function as OfficeMathBar;
                        LayoutedOMathWidget body = put(LayoutMath(bar.Equation), 0, 0);
                        // The bar lies one stroke above the body's top or below its bottom.
                        float y = bar.BarTop ? -A(body) - t : D(body) + t;
                        result = new LayoutedBarWidget(function) { Equation = body, BarLine = line(0, y, body.Bounds.Width, y) };
                        break;
                    }
                case MathFunctionType.BorderBox:
                    {
                        OfficeMathBorderBox box = function as OfficeMathBorderBox;
                        LayoutedBoderBoxWidget widget = new LayoutedBoderBoxWidget(function);
                        // The body is inset a gap from the left, and the box reaches a gap beyond
                        // it on every side.
                        LayoutedOMathWidget body = widget.Equation = put(LayoutMath(box.Equation), gap, 0);
                        float l = 0, r = body.Bounds.Width + 2 * gap, top = body.Bounds.Y - gap, bottom = body.Bounds.Bottom + gap;
                        // Entries match ends by index: four edges, a horizontal strike on the
                        // axis, a vertical one through the centre, then the rising and falling
                        // diagonals.
                        bool[] shown = { !box.HideTop, !box.HideBottom, !box.HideLeft, !box.HideRight, box.StrikeHorizontal, box.StrikeVertical, box.StrikeDiagonalUp, box.StrikeDiagonalDown };
                        float[][] ends = { new[] { l, top, r, top }, new[] { l, bottom, r, bottom }, new[] { l, top, l, bottom }, new[] { r, top, r, bottom },
                            new[] { l, -axis, r, -axis }, new[] { r / 2, top, r / 2, bottom }, new[] { l, bottom, r, top }, new[] { l, top, r, bottom } };
                        for (int i = 0; i < shown.Length; i++)
                            if (shown[i]) widget.BorderLines.Add(line(ends[i][0], ends[i][1], ends[i][2], ends[i][3]));
                        // The extent is the whole box even when no line is shown.
                        rects.Add(RectangleF.FromLTRB(l, top, r, bottom));
                        result = widget;
                        break;
                    }
                case MathFunctionType.Limit:
                    {
                        OfficeMathLimit limit = function as OfficeMathLimit;
                        LayoutedOMathWidget body = LayoutMath(limit.Equation), lim = LayoutMath(limit.Limit, 1);
                        // Body and limit are centred in the wider of the two; the limit, one level
                        // smaller, sits half a gap below the body for lower limits and above it
                        // otherwise.
                        float width = Math.Max(body.Bounds.Width, lim.Bounds.Width);
                        put(body, (width - body.Bounds.Width) / 2, 0);
                        bool below = limit.LimitType == MathLimitType.LowerLimit;
                        put(lim, (width - lim.Bounds.Width) / 2, below ? D(body) + gap / 2 + A(lim) : -A(body) - gap / 2 - D(lim));
                        result = new LayoutedLimitWidget(function) { Equation = body, Limit = lim };
                        break;
                    }
                case MathFunctionType.Function:
                    {
                        OfficeMathFunction func = function as OfficeMathFunction;
                        // The name is laid out upright through LayoutMath; the argument follows
                        // after 3/18 em.
                        LayoutedOMathWidget name = put(LayoutMath(func.FunctionName), 0, 0);
                        result = new LayoutedMathFunctionWidget(function) { FunctionName = name, Equation = put(LayoutMath(func.Equation), name.Bounds.Width + 3 / 18f * em, 0) };
                        break;
                    }
                case MathFunctionType.Phantom:
                    {
                        OfficeMathPhantom phantom = function as OfficeMathPhantom;
                        LayoutedOMathWidget body = LayoutMath(phantom.Equation);
                        // Put rather than put leaves the body's extent out, so only the next
                        // rectangle sets the bounds; each Zero flag collapses that side, and
                        // ZeroWidth makes the phantom take no width.
                        Put(body, 0, 0);
                        rects.Add(RectangleF.FromLTRB(0, phantom.ZeroAscent ? 0 : -A(body), phantom.ZeroWidth ? 0 : body.Bounds.Width, phantom.ZeroDescent ? 0 : D(body)));
                        result = new LayoutedPhantomWidget(function) { Equation = body, Show = phantom.Show };
                        break;
                    }
                default:
                    {
                        OfficeMathBox box = function as OfficeMathBox;
                        // Boxes and every other type land here; a box's argument is placed at the
                        // origin, while other types place nothing, record no extent and get empty
                        // bounds.
                        result = new LayoutedBoxWidget(function) { Equation = box != null ? put(LayoutMath(box.Equation), 0, 0) : null };
                        break;
                    }
            }
            // The union of all extents; with none the bounds are empty at (0, 0).
            RectangleF bounds = rects.Count > 0 ? rects[0] : RectangleF.Empty;
            foreach (RectangleF r in rects)
                bounds = RectangleF.Union(bounds, r);
            result.Bounds = bounds;
            // Shifting by the top-left moves the function to (0, 0), and the old top's distance
            // above the baseline becomes its ascent: top −8 gives ascent 8.
            result.ShiftXYPosition(-bounds.X, -bounds.Y);
            m_ascent[result] = -bounds.Y;
            return result;
        }

        #endregion

        #region Helpers
        /// <summary>
        /// Throws for widgets not laid out by this instance, since ascents are recorded only during
        /// layout.
        /// </summary>
        private float A(object widget) => m_ascent[widget];
        /// <summary>
        /// Descent is the part of the height below the baseline.
        /// </summary>
        private float D(LayoutedOMathWidget widget) => widget.Bounds.Height - A(widget);

        /// <summary>Moves an argument so that its left edge is at x and its baseline at baseline.</summary>
        private void Put(LayoutedOMathWidget math, float x, float baseline) => math.ShiftXYPosition(x - math.Bounds.X, baseline - A(math) - math.Bounds.Y);

        /// <summary>
        /// Metrics use the English script type, matching the fonts GetFont returns.
        /// </summary>
        private float CellAscent(Font font) => (float)m_dc.FontMetric.Ascent(font, FontScriptType.English);
        private float CellHeight(Font font) => CellAscent(font) + (float)m_dc.FontMetric.Descent(font, FontScriptType.English);
        /// <summary>
        /// Every math symbol font comes from the document's font settings in regular style, so
        /// m_doc must already be set.
        /// </summary>
        private Font GetFont(float size) => m_doc.FontSettings.GetFont(MathFont, size, FontStyle.Regular, FontScriptType.English);
        private float Measure(string text, Font font) => m_dc.MeasureString(text, font, null, FontScriptType.English).Width;

        /// <summary>The inked bounds of text drawn at (0, 0) as a path, as the renderer measures them to stretch delimiters (scale 1);
        /// a larger scale measures a larger copy for precision.</summary>
        internal static RectangleF Ink(string text, Font font, float scale)
        {
            // The path is disposed once its bounds are read.
            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddString(text, font.FontFamily, (int)font.Style, font.Size * scale, new PointF(0, 0), StringFormat.GenericTypographic);
                RectangleF r = path.GetBounds();
                // Dividing by scale returns the bounds to the font's own size: scale 100 and a
                // path 700 wide give 7.
                return new RectangleF(r.X / scale, r.Y / scale, r.Width / scale, r.Height / scale);
            }
        }

        /// <summary>How far below a path's baseline the drawn text's baseline lies (its cell ascent against the path's; they differ for math fonts).</summary>
        internal static float BaselineGap(DrawingContext dc, Font font) => (float)dc.FontMetric.Ascent(font, FontScriptType.English) - Ink("H", font, 100).Bottom;
        #endregion
    }
}
