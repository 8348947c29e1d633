/*
 * Parses an EQ field code and lays it out as a tree of text, line and group nodes in y-down
 * coordinates with the baseline at y 0. Layout resets a cursor over the code that Row and Switch
 * share. Row reads literal text and calls Switch at each backslash followed by a letter. Switch
 * reads two-letter options and parenthesised arguments, calling Row again for each argument, so
 * nesting follows the recursion. Each switch places its finished arguments around a math axis a
 * quarter em above the baseline, moving whole subtrees with Put, Add and Shift, and Finish sets a
 * group's bounds from its children.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.DocIO.Rendering;
using Syncfusion.Office;

namespace Syncfusion.Layouting
{
    /// <summary>Lays an EQ field's code out into the switch tree that the drawing context draws, around the baseline at y 0.</summary>
    internal class EQFieldLayouter
    {
        /// <summary>
        /// Names are space-delimited so the Contains test on " xx " matches only a whole two-letter
        /// name; the fallback candidate " " never matches and ends option parsing.
        /// </summary>
        private const string Options = " al ac ar co vs hs lc rc bc fo ba li su pr in fc vc up do ai di to bo le ri ";
        private readonly DrawingContext m_dc;
        private WordDocument m_doc;
        private Font m_font;
        /// <summary>
        /// m_code and m_pos form one read cursor shared by Row and Switch through their recursion;
        /// each consumes characters by advancing m_pos.
        /// </summary>
        private string m_code;
        private int m_pos;

        internal EQFieldLayouter(DrawingContext dc) { m_dc = dc; }

        /// <summary>
        /// Every spacing below scales with this size: at 12 points the axis is 3 and the gap 1.2.
        /// </summary>
        private float Em => m_font.SizeInPoints;

        /// <summary>Lays the field out and records it with the layouter's equation fields; its bounds start at x 0.</summary>
        internal LayoutedEQFields Layout(WField field)
        {
            m_doc = field.Document;
            m_font = field.CharacterFormat.GetFontToRender(field.ScriptType);
            string code = field.FieldCode.Trim();
            // Drops the first two characters of the trimmed code; a code of two characters or
            // fewer becomes empty and still lays out as one empty line-height box.
            m_code = code.Length > 2 ? code.Substring(2).Trim() : string.Empty;
            m_pos = 0;
            LayoutedEQFields root = Row(false);
            // A \d\ba4 at the start moves later content to x -4, so the root's bounds can begin
            // left of 0; this shift makes them start at 0.
            Shift(root, -root.Bounds.X, 0);
            // Looks up the same field so a second layout replaces the stored tree instead of
            // adding an entry.
            DocumentLayouter.EquationField entry = DocumentLayouter.EquationFields.Find(e => e.EQFieldEntity == field);
            if (entry == null)
                DocumentLayouter.EquationFields.Add(entry = new DocumentLayouter.EquationField { EQFieldEntity = field });
            entry.LayouttedEQField = root;
            return root;
        }

        /// <summary>Text and switches side by side up to the end of an argument (a comma or closing parenthesis) or of the code.</summary>
        private LayoutedEQFields Row(bool inArguments)
        {
            LayoutedEQFields row = new LayoutedEQFields();
            StringBuilder text = new StringBuilder();
            float x = 0;
            // depth counts literal parentheses so a comma inside them, as in "(a,b)", does not end
            // the argument; a switch's own parentheses are consumed by Switch.
            int depth = 0;
            while (m_pos < m_code.Length)
            {
                char c = m_code[m_pos];
                // The terminator is left unread; Switch's argument loop steps over it.
                if (inArguments && depth == 0 && (c == ',' || c == ';' || c == ')'))
                    break;
                depth += c == '(' ? 1 : c == ')' ? -1 : 0;
                // Otherwise the backslash escapes the next character, which is appended without
                // touching depth or ending the argument, so "\," yields a comma; a trailing
                // backslash stays as itself.
                bool isSwitch = c == '\\' && m_pos + 1 < m_code.Length && char.IsLetter(m_code[m_pos + 1]);
                if (!isSwitch)
                {
                    text.Append(c == '\\' && m_pos + 1 < m_code.Length ? m_code[++m_pos] : c);
                    m_pos++;
                    continue;
                }
                // Pending text is flushed first so text and switches keep their order along x.
                x = Add(row, Text(text.ToString(), m_font), x);
                text.Clear();
                float advance;
                LayoutedEQFields node = Switch(out advance);
                // advance is non-zero only for \d; a negative one moves later content left.
                x = Add(row, node, x) + advance;
            }
            x = Add(row, Text(text.ToString(), m_font), x);
            // The minimum box gives even an empty row a full line height; width is clamped at 0
            // when displacement left x negative.
            return Finish(row, LayoutedEQFields.EQSwitchType.None, new RectangleF(0, -Ascent(m_font), Math.Max(0, x), Height(m_font)));
        }

        /// <summary>A switch (\f, \r, \s ...) with its options and arguments, laid out from x 0.</summary>
        private LayoutedEQFields Switch(out float advance)
        {
            advance = 0;
            // Only the first letter chooses the layout, lowercased; any further letters are
            // skipped.
            char name = char.ToLower(m_code[++m_pos]);
            while (m_pos < m_code.Length && char.IsLetter(m_code[m_pos])) m_pos++;
            Dictionary<string, string> options = new Dictionary<string, string>();
            while (true)
            {
                while (m_pos < m_code.Length && m_code[m_pos] == ' ') m_pos++;
                // A character must follow the two letters, so an option at the very end of the
                // code is not read.
                string option = m_pos + 2 < m_code.Length && m_code[m_pos] == '\\' ? m_code.Substring(m_pos + 1, 2).ToLower() : " ";
                if (!Options.Contains(" " + option + " "))
                    break;
                m_pos += 3;
                string value = string.Empty;
                // Character options take one character after an optional backslash: "\bc\{" gives
                // "{".
                if (option == "lc" || option == "rc" || option == "bc" || option == "fc" || option == "vc")
                {
                    if (m_pos < m_code.Length && m_code[m_pos] == '\\') m_pos++;
                    value = m_pos < m_code.Length ? m_code[m_pos++].ToString() : string.Empty;
                }
                else
                {
                    while (m_pos < m_code.Length && m_code[m_pos] == ' ') m_pos++;
                    // Numeric values are digits and dots only; with none the value is empty and
                    // Number falls back to its default. A repeated option keeps its last value.
                    int start = m_pos;
                    while (m_pos < m_code.Length && (char.IsDigit(m_code[m_pos]) || m_code[m_pos] == '.')) m_pos++;
                    value = m_code.Substring(start, m_pos - start);
                }
                options[option] = value;
            }
            List<LayoutedEQFields> args = new List<LayoutedEQFields>();
            // Each pass skips "(" or a separator and reads one argument, so "(a,b)" gives two
            // arguments and "()" one empty one.
            if (m_pos < m_code.Length && m_code[m_pos] == '(')
            {
                do
                {
                    m_pos++;
                    args.Add(Row(true));
                }
                while (m_pos < m_code.Length && m_code[m_pos] != ')');
                m_pos++;
            }
            LayoutedEQFields node = new LayoutedEQFields();
            float em = Em, axis = 0.25f * em, gap = 0.1f * em;
            // A missing argument becomes a zero-width box of line height, so the cases below need
            // no count checks.
            Func<int, LayoutedEQFields> arg = i => i < args.Count ? args[i] : Finish(new LayoutedEQFields(), LayoutedEQFields.EQSwitchType.None, new RectangleF(0, -Ascent(m_font), 0, Height(m_font)));
            switch (name)
            {
                case 'f':
                    {
                        // Numerator bottom sits gap above the line on the axis and denominator top
                        // gap below it, each centred: at 12 points, widths 20 and 10 give width
                        // 22.4 and shifts 1.2 and 6.2.
                        LayoutedEQFields num = arg(0), den = arg(1);
                        float width = Math.Max(num.Bounds.Width, den.Bounds.Width) + 2 * gap;
                        Put(node, num, (width - num.Bounds.Width) / 2, -axis - gap - num.Bounds.Bottom);
                        node.ChildEQFileds.Add(Line(0, -axis, width, -axis));
                        Put(node, den, (width - den.Bounds.Width) / 2, -axis + gap - den.Bounds.Top);
                        return Finish(node, LayoutedEQFields.EQSwitchType.Fraction);
                    }
                case 'r':
                    {
                        // With two arguments the first is the degree and the second the radicand.
                        LayoutedEQFields body = arg(args.Count > 1 ? 1 : 0), degree = args.Count > 1 ? args[0] : null;
                        // The sign widens with height: at 12 points, a body from -10 to 3 gives
                        // top -11.2, height 14.2, sign 6 + 1.42 = 7.42.
                        float top = body.Bounds.Top - gap, bottom = body.Bounds.Bottom, height = bottom - top, sign = 0.5f * em + 0.1f * height;
                        float x = degree != null ? Math.Max(0, degree.Bounds.Width - 0.45f * sign) : 0;
                        // One polyline: a short rising tick, the long stroke down to the bottom,
                        // the stroke up to the top, then the bar over the radicand.
                        float[] points = { x, top + 0.62f * height, x + 0.18f * sign, top + 0.55f * height, x + 0.5f * sign, bottom, x + sign, top, x + sign + body.Bounds.Width + 2 * gap, top };
                        // The sign's strokes go in a group of their own, drawn as lines like those of other switches.
                        LayoutedEQFields strokes = new LayoutedEQFields();
                        // Joins consecutive points, four segments for five points.
                        for (int i = 0; i + 3 < points.Length; i += 2)
                            strokes.ChildEQFileds.Add(Line(points[i], points[i + 1], points[i + 2], points[i + 3]));
                        node.ChildEQFileds.Add(Finish(strokes, LayoutedEQFields.EQSwitchType.None));
                        if (degree != null)
                            Put(node, degree, x + 0.45f * sign - degree.Bounds.Width, top + 0.5f * height - degree.Bounds.Bottom);
                        Put(node, body, x + sign + gap, 0);
                        return Finish(node, LayoutedEQFields.EQSwitchType.Radical);
                    }
                case 's':
                case 'a':
                    {
                        // \s stacks arguments in one column; \a fills rows of \co columns (at
                        // least one), left to right.
                        int columns = name == 'a' ? Math.Max(1, (int)Number(options, "co", 1)) : 1;
                        // Vertical spacing comes from \vs for \a and \ai for \s; horizontal
                        // defaults to half an em for \a.
                        float hs = Number(options, "hs", name == 'a' ? em / 2 : 0), vs = Number(options, name == 'a' ? "vs" : "ai", 0);
                        List<float> widths = new List<float>();
                        for (int i = 0; i < args.Count; i++)
                        {
                            if (widths.Count <= i % columns) widths.Add(0);
                            widths[i % columns] = Math.Max(widths[i % columns], args[i].Bounds.Width);
                        }
                        StringAlignment align = options.ContainsKey("al") ? StringAlignment.Near : options.ContainsKey("ar") ? StringAlignment.Far : name == 'a' ? StringAlignment.Center : StringAlignment.Near;
                        float rowBottom = 0;
                        for (int start = 0; start < args.Count; start += columns)
                        {
                            float ascent = 0, descent = 0, x = 0;
                            for (int i = start; i < Math.Min(args.Count, start + columns); i++)
                            {
                                ascent = Math.Max(ascent, -args[i].Bounds.Top);
                                descent = Math.Max(descent, args[i].Bounds.Bottom);
                            }
                            // The first baseline stays at 0; each later one lies its row's tallest
                            // ascent plus vs below the previous row's lowest descent.
                            float y = start == 0 ? 0 : rowBottom + vs + ascent;
                            for (int i = start; i < Math.Min(args.Count, start + columns); i++)
                            {
                                float free = widths[i - start] - args[i].Bounds.Width;
                                Put(node, args[i], x + (align == StringAlignment.Near ? 0 : align == StringAlignment.Far ? free : free / 2), y);
                                x += widths[i - start] + hs;
                            }
                            rowBottom = y + descent;
                        }
                        node.Alignment = align;
                        Finish(node, name == 's' ? LayoutedEQFields.EQSwitchType.Superscript : LayoutedEQFields.EQSwitchType.Array);
                        Shift(node, 0, name == 's' ? Number(options, "do", options.ContainsKey("do") ? 2 : 0) - Number(options, "up", options.ContainsKey("up") ? 2 : 0)
                            : -axis - (node.Bounds.Top + node.Bounds.Bottom) / 2);
                        return node;
                    }
                case 'x':
                    {
                        LayoutedEQFields body = arg(0);
                        Put(node, body, gap, 0);
                        float l = 0, r = body.Bounds.Width + 2 * gap, t = body.Bounds.Top - gap / 2, b = body.Bounds.Bottom;
                        // With none of \to, \bo, \le or \ri all four sides are drawn, otherwise
                        // only those named.
                        bool all = !options.ContainsKey("to") && !options.ContainsKey("bo") && !options.ContainsKey("le") && !options.ContainsKey("ri");
                        if (all || options.ContainsKey("to")) node.ChildEQFileds.Add(Line(l, t, r, t));
                        if (all || options.ContainsKey("bo")) node.ChildEQFileds.Add(Line(l, b, r, b));
                        if (all || options.ContainsKey("le")) node.ChildEQFileds.Add(Line(l, t, l, b));
                        if (all || options.ContainsKey("ri")) node.ChildEQFileds.Add(Line(r, t, r, b));
                        return Finish(node, LayoutedEQFields.EQSwitchType.Box);
                    }
                case 'b':
                    {
                        LayoutedEQFields body = arg(0);
                        string both = options.ContainsKey("bc") ? options["bc"] : null;
                        // \bc sets both sides, mirrored on the right; \lc and \rc override a side;
                        // defaults are parentheses.
                        string left = options.ContainsKey("lc") ? options["lc"] : both ?? "(", right = options.ContainsKey("rc") ? options["rc"] : both != null ? Mirror(both) : ")";
                        // A space or empty bracket gives null, which Add skips.
                        float x = Add(node, Bracket(left, body.Bounds), 0);
                        x = Add(node, body, x);
                        Add(node, Bracket(right, body.Bounds), x);
                        return Finish(node, LayoutedEQFields.EQSwitchType.Bracket);
                    }
                case 'i':
                    {
                        LayoutedEQFields lower = arg(0), upper = arg(1), body = arg(2);
                        string c = options.ContainsKey("su") ? "\u2211" : options.ContainsKey("pr") ? "\u220F" : options.ContainsKey("fc") ? options["fc"] : options.ContainsKey("vc") ? options["vc"] : "\u222B";
                        bool inline = options.ContainsKey("in");
                        // \fc keeps one em, \vc grows to the body's height, others use 1.5 em.
                        float size = options.ContainsKey("fc") ? em : options.ContainsKey("vc") ? Math.Max(em, body.Bounds.Height) : 1.5f * em;
                        Font font = m_doc.FontSettings.GetFont(m_font.Name, size, m_font.Style, FontScriptType.English);
                        RectangleF ink = MathLayouter.Ink(c, font, 100);
                        TextEQField op = Text(c, font);
                        float inkTop = -axis - ink.Height / 2, w = op.Bounds.Width, limits = Math.Max(lower.Bounds.Width, upper.Bounds.Width);
                        // Places the operator so its ink, not its line box, is centred on the
                        // axis.
                        Shift(op, 0, inkTop - ink.Y - MathLayouter.BaselineGap(m_dc, font) - op.Bounds.Y);
                        // With \in the limits follow the operator; otherwise the operator is
                        // centred over the wider limit and the body starts after the wider of the
                        // two.
                        float opX = inline ? 0 : Math.Max(0, (limits - w) / 2), right = inline ? w + limits : Math.Max(w, limits);
                        Put(node, op, opX, 0);
                        // Inline limits sit just above and below the axis, stacked ones gap beyond
                        // the operator's ink.
                        Put(node, upper, inline ? w : (right - upper.Bounds.Width) / 2, inline ? -axis - upper.Bounds.Bottom : inkTop - gap - upper.Bounds.Bottom);
                        Put(node, lower, inline ? w : (right - lower.Bounds.Width) / 2, inline ? -axis - lower.Bounds.Top : inkTop + ink.Height + gap - lower.Bounds.Top);
                        Put(node, body, right + gap, 0);
                        return Finish(node, LayoutedEQFields.EQSwitchType.Integral);
                    }
                case 'l':
                    {
                        float x = 0;
                        for (int i = 0; i < args.Count; i++)
                            x = Add(node, args[i], i > 0 ? Add(node, Text(",", m_font), x) : x);
                        return Finish(node, LayoutedEQFields.EQSwitchType.List);
                    }
                case 'o':
                    {
                        float width = 0;
                        foreach (LayoutedEQFields a in args) width = Math.Max(width, a.Bounds.Width);
                        foreach (LayoutedEQFields a in args)
                            Put(node, a, options.ContainsKey("al") ? 0 : options.ContainsKey("ar") ? width - a.Bounds.Width : (width - a.Bounds.Width) / 2, 0);
                        return Finish(node, LayoutedEQFields.EQSwitchType.Overstrike);
                    }
                case 'd':
                    {
                        // \fo moves later content right and \ba left.
                        advance = Number(options, "fo", 0) - Number(options, "ba", 0);
                        // \li underlines only a forward displacement, gap below the baseline.
                        if (options.ContainsKey("li") && advance > 0)
                            node.ChildEQFileds.Add(Line(0, gap, advance, gap));
                        Finish(node, LayoutedEQFields.EQSwitchType.Displace);
                        // Zero width keeps the node from taking room; Add returns its own x and
                        // Row adds advance.
                        node.Bounds = new RectangleF(0, node.Bounds.Y, 0, node.Bounds.Height);
                        return node;
                    }
                default:
                    {
                        // Unknown switch letters lay their arguments side by side.
                        float x = 0;
                        foreach (LayoutedEQFields a in args) x = Add(node, a, x);
                        return Finish(node, LayoutedEQFields.EQSwitchType.None);
                    }
            }
        }

        /// <summary>A bracket character in a font large enough for its ink to span the content's height, centred on it.</summary>
        private TextEQField Bracket(string c, RectangleF content)
        {
            if (string.IsNullOrEmpty(c) || c == " ")
                return null;
            RectangleF ink = MathLayouter.Ink(c, m_font, 100);
            // Scales by content height over ink height: 12 points, ink 9, content 18 gives 24;
            // shorter content keeps the base font.
            Font font = ink.Height > 0 && content.Height > ink.Height ? m_doc.FontSettings.GetFont(m_font.Name, m_font.Size * content.Height / ink.Height, m_font.Style, FontScriptType.English) : m_font;
            // Remeasured because centring needs the scaled glyph's ink.
            ink = MathLayouter.Ink(c, font, 100);
            TextEQField text = Text(c, font);
            Shift(text, 0, content.Top + (content.Height - ink.Height) / 2 - ink.Y - MathLayouter.BaselineGap(m_dc, font) - text.Bounds.Y);
            return text;
        }

        private static string Mirror(string c)
        {
            // Only the four opening brackets map to closers; any other character, such as "|",
            // stays as is.
            int i = "([{<".IndexOf(c);
            return i >= 0 ? ")]}>"[i].ToString() : c;
        }

        private static float Number(Dictionary<string, string> options, string name, float defaultValue)
        {
            string value;
            float number;
            // Invariant culture makes the dot the decimal point; absent or unparsable values give
            // defaultValue.
            return options.TryGetValue(name, out value) && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : defaultValue;
        }

        private float Ascent(Font font) => (float)m_dc.FontMetric.Ascent(font, FontScriptType.English);
        private float Height(Font font) => Ascent(font) + (float)m_dc.FontMetric.Descent(font, FontScriptType.English);

        /// <summary>Text from x 0 with its baseline at y 0, or null for no text.</summary>
        private TextEQField Text(string text, Font font)
        {
            // Null lets Row flush without checking for pending characters.
            if (text.Length == 0)
                return null;
            SizeF size = m_dc.MeasureString(text, font, null, FontScriptType.English);
            return new TextEQField { Text = text, Font = font, Bounds = new RectangleF(0, -Ascent(font), size.Width, Height(font)) };
        }

        /// <summary>
        /// Bounds are normalised from the endpoints, so reversed lines keep non-negative size.
        /// </summary>
        private static LineEQField Line(float x1, float y1, float x2, float y2)
            => new LineEQField { Point1 = new PointF(x1, y1), Point2 = new PointF(x2, y2), Bounds = RectangleF.FromLTRB(Math.Min(x1, x2), Math.Min(y1, y2), Math.Max(x1, x2), Math.Max(y1, y2)) };

        /// <summary>Adds a part after x and returns the x after it.</summary>
        private static float Add(LayoutedEQFields parent, LayoutedEQFields part, float x)
        {
            if (part == null)
                return x;
            // Shifts by x minus the part's own X, so its left edge lands on x whatever it was.
            Put(parent, part, x - part.Bounds.X, 0);
            return part.Bounds.Right;
        }

        /// <summary>Moves a part by dx and dy and adds it.</summary>
        private static void Put(LayoutedEQFields parent, LayoutedEQFields part, float dx, float dy)
        {
            // Offsets are relative to the part's current place.
            Shift(part, dx, dy);
            parent.ChildEQFileds.Add(part);
        }

        /// <summary>
        /// Moves bounds, line endpoints and every child; text nodes move only their bounds.
        /// </summary>
        private static void Shift(LayoutedEQFields field, float dx, float dy)
        {
            field.Bounds = new RectangleF(field.Bounds.X + dx, field.Bounds.Y + dy, field.Bounds.Width, field.Bounds.Height);
            LineEQField line = field as LineEQField;
            if (line != null)
            {
                line.Point1 = new PointF(line.Point1.X + dx, line.Point1.Y + dy);
                line.Point2 = new PointF(line.Point2.X + dx, line.Point2.Y + dy);
            }
            else if (!(field is TextEQField))
                foreach (LayoutedEQFields child in field.ChildEQFileds) Shift(child, dx, dy);
        }

        /// <summary>Sets the switch type and the bounds around the parts (and the given minimum box).</summary>
        private static LayoutedEQFields Finish(LayoutedEQFields field, LayoutedEQFields.EQSwitchType type, RectangleF? minimum = null)
        {
            // Without a minimum the union starts from the first child, so the origin is not pulled
            // in; no children and no minimum give empty bounds.
            RectangleF bounds = minimum ?? (field.ChildEQFileds.Count > 0 ? field.ChildEQFileds[0].Bounds : RectangleF.Empty);
            foreach (LayoutedEQFields child in field.ChildEQFileds)
                bounds = RectangleF.Union(bounds, child.Bounds);
            field.Bounds = bounds;
            field.SwitchType = type;
            return field;
        }
    }
}
