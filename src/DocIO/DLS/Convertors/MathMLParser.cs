/*
 * Converts OMML taken from an XmlReader into the Office Math model. The public ParseMath loads the
 * current node into a detached XmlElement, sets display mode by whether it is oMathPara, and adds
 * one OfficeMath to the paragraph for each oMath found. The private ParseMath then walks element
 * children recursively: each known tag adds a function object, whose properties come from the
 * tag's "Pr" child and whose arguments are filled by recursing through Arg. Runs and ctrlPr
 * character formats go to the two callbacks stored by the public entry point, which must be stored
 * before any recursion. ParseMathRunFormat reads straight from a reader on m:rPr and uses neither
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Syncfusion.Office;

namespace Syncfusion.DocIO.DLS.Convertors
{
    /// <summary>Reads Office Math (OMML) into the Office Math model; runs and character formats are read through callbacks.</summary>
    internal class MathMLParser
    {
        /// <summary>
        /// Called for every m:r with an XmlNodeReader already positioned on the run element; the
        /// run is in its parent OfficeMath before the callback fills it.
        /// </summary>
        private Action<XmlReader, IOfficeMathRunElement> m_parseRun;
        /// <summary>
        /// Gets a reader on a w:rPr, or null when a function has no ctrlPr rPr, so it has to accept
        /// null and return a default format.
        /// </summary>
        private Func<XmlReader, WCharacterFormat> m_parseFormat;

        /// <summary>Reads an oMathPara or oMath element (the reader's current node, which is consumed) into math.</summary>
        internal void ParseMath(XmlReader reader, WMath math, Action<XmlReader, IOfficeMathRunElement> parseRun, Func<XmlReader, WCharacterFormat> parseFormat)
        {
            // Both callbacks are stored here first because the recursive parse and
            // ControlProperties read them from the fields; they stay set after the call returns.
            m_parseRun = parseRun;
            m_parseFormat = parseFormat;
            // ReadNode consumes the current node and its whole subtree and leaves the reader after
            // it, so the math is then walked as a DOM rather than streamed.
            XmlElement element = new XmlDocument().ReadNode(reader) as XmlElement;
            OfficeMathParagraph para = math.MathParagraph;
            // A bare oMath is inline and becomes the paragraph's single OfficeMath; only oMathPara
            // is display math.
            math.IsDisplay = element.LocalName == "oMathPara";
            if (!math.IsDisplay)
            {
                ParseMath(element, AddMath(para));
                return;
            }
            // In display mode each oMath child becomes its own OfficeMath in document order;
            // children other than oMathParaPr and oMath are ignored.
            foreach (XmlElement child in Children(element))
            {
                if (child.LocalName == "oMathParaPr")
                {
                    // Val gives null for a missing jc and "" for one without a value; both, like
                    // any unlisted value, fall to CenterGroup.
                    switch (Val(child, "jc"))
                    {
                        case "left": para.Justification = MathJustification.Left; break;
                        case "right": para.Justification = MathJustification.Right; break;
                        case "center": para.Justification = MathJustification.Center; break;
                        default: para.Justification = MathJustification.CenterGroup; break;
                    }
                }
                else if (child.LocalName == "oMath")
                    ParseMath(child, AddMath(para));
            }
        }

        /// <summary>Reads m:rPr (the reader's current element) into format; the reader stops on its end tag.</summary>
        internal void ParseMathRunFormat(XmlReader reader, OfficeMathFormat format)
        {
            // An empty <m:rPr/> has no end tag, so returning here leaves the reader on it; reading
            // on would walk into the following siblings.
            if (reader.IsEmptyElement)
                return;
            // The loop ends on the end tag at this same depth, so end tags of nested property
            // elements do not stop it early; Read returning false also ends it.
            int depth = reader.Depth;
            while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth))
            {
                if (reader.NodeType != XmlNodeType.Element)
                    continue;
                // The val attribute is looked up in the current element's own namespace, so an
                // m:sty needs m:val; an attribute in another namespace gives null.
                string val = reader.GetAttribute("val", reader.NamespaceURI);
                switch (reader.LocalName)
                {
                    case "sty":
                        // Any value other than p, b or bi, null included, gives Italic; for
                        // example val "bi" gives BoldItalic.
                        format.Style = val == "p" ? MathStyleType.Regular : val == "b" ? MathStyleType.Bold : val == "bi" ? MathStyleType.BoldItalic : MathStyleType.Italic;
                        break;
                    case "scr":
                        switch (val)
                        {
                            case "script": format.Font = MathFontType.Script; break;
                            case "fraktur": format.Font = MathFontType.Fraktur; break;
                            case "double-struck": format.Font = MathFontType.DoubleStruck; break;
                            case "sans-serif": format.Font = MathFontType.SansSerif; break;
                            case "monospace": format.Font = MathFontType.Monospace; break;
                            // A missing or unlisted scr value gives Roman.
                            default: format.Font = MathFontType.Roman; break;
                        }
                        break;
                    // IsOn(null) is true, so a valueless <m:nor/> turns the flag on.
                    case "nor": format.HasNormalText = IsOn(val); break;
                    case "lit": format.HasLiteral = IsOn(val); break;
                    case "aln": format.HasAlignment = IsOn(val); break;
                }
            }
        }

        /// <summary>
        /// Each new OfficeMath is owned by the paragraph and appended, so Maths keeps document
        /// order.
        /// </summary>
        private OfficeMath AddMath(OfficeMathParagraph para)
        {
            OfficeMath math = new OfficeMath(para);
            para.Maths.Add(math);
            return math;
        }

        /// <summary>Reads the functions of an argument element (oMath, e, num ...) into math.</summary>
        private void ParseMath(XmlElement element, OfficeMath math)
        {
            // Only element children are visited; text and whitespace nodes are skipped, and tags
            // not in the switch are skipped together with their content.
            foreach (XmlElement child in Children(element))
            {
                // The property element is the tag name plus "Pr", e.g. "f" gives "fPr"; it is null
                // when absent, and every helper then falls back to its default.
                XmlElement pr = Child(child, child.LocalName + "Pr");
                // Stays null for runs, argPr and wrapper tags, so only real functions get control
                // properties below.
                IOfficeMathFunctionBase function = null;
                switch (child.LocalName)
                {
                    case "r":
                        OfficeMathRunElement run = math.Add(new OfficeMathRunElement());
                        XmlNodeReader runReader = new XmlNodeReader(child);
                        // MoveToContent puts the reader on the m:r element itself, the same
                        // position the callback would see when reading from a file.
                        runReader.MoveToContent();
                        m_parseRun(runReader, run);
                        break;
                    case "argPr":
                        int size;
                        // The size changes only when argSz parses as an integer; a missing or
                        // non-numeric value keeps the current ArgumentSize.
                        if (int.TryParse(Val(child, "argSz"), NumberStyles.Integer, CultureInfo.InvariantCulture, out size))
                            math.ArgumentSize = size;
                        break;
                    case "f":
                        OfficeMathFraction f = math.Add(new OfficeMathFraction());
                        string type = Val(pr, "type");
                        // A missing or unknown type gives NormalFractionBar; for example "lin"
                        // gives FractionInline.
                        f.FractionType = type == "noBar" ? MathFractionType.NoFractionBar : type == "skw" ? MathFractionType.SkewedFractionBar : type == "lin" ? MathFractionType.FractionInline : MathFractionType.NormalFractionBar;
                        Arg(child, "num", f.Numerator);
                        Arg(child, "den", f.Denominator);
                        function = f;
                        break;
                    case "rad":
                        OfficeMathRadical rad = math.Add(new OfficeMathRadical());
                        // A missing degHide gives false, while a valueless <m:degHide/> gives true
                        // because "" counts as on.
                        rad.HideDegree = On(pr, "degHide", false);
                        Arg(child, "deg", rad.Degree);
                        Arg(child, "e", rad.Equation);
                        function = rad;
                        break;
                    case "sSub":
                    case "sSup":
                        // Subscript and superscript share one class; the tag name picks both the
                        // script type and whether the script comes from "sub" or "sup".
                        OfficeMathScript script = math.Add(new OfficeMathScript(child.LocalName == "sSub" ? ScriptType.Subscript : ScriptType.Superscript));
                        Arg(child, "e", script.Equation);
                        Arg(child, child.LocalName == "sSub" ? "sub" : "sup", script.Script);
                        function = script;
                        break;
                    case "sSubSup":
                        OfficeMathRightScript right = math.Add(new OfficeMathRightScript());
                        right.IsSkipAlign = On(pr, "alnScr", false);
                        Arg(child, "e", right.Equation);
                        Arg(child, "sub", right.Subscript);
                        Arg(child, "sup", right.Superscript);
                        function = right;
                        break;
                    case "sPre":
                        OfficeMathLeftScript left = math.Add(new OfficeMathLeftScript());
                        Arg(child, "sub", left.Subscript);
                        Arg(child, "sup", left.Superscript);
                        Arg(child, "e", left.Equation);
                        function = left;
                        break;
                    case "nary":
                        OfficeMathNArray nary = math.Add(new OfficeMathNArray());
                        string chr = Val(pr, "chr");
                        // The object's own operator character is kept when chr is missing or
                        // empty.
                        if (!string.IsNullOrEmpty(chr))
                            nary.NArrayCharacter = chr;
                        string limLoc = Val(pr, "limLoc");
                        // The flag changes only when limLoc is present: "subSup" gives true, any
                        // other value gives false.
                        if (limLoc != null)
                            nary.SubSuperscriptLimit = limLoc == "subSup";
                        nary.HasGrow = On(pr, "grow", false);
                        nary.HideLowerLimit = On(pr, "subHide", false);
                        nary.HideUpperLimit = On(pr, "supHide", false);
                        Arg(child, "sub", nary.Subscript);
                        Arg(child, "sup", nary.Superscript);
                        Arg(child, "e", nary.Equation);
                        function = nary;
                        break;
                    case "d":
                        OfficeMathDelimiter d = math.Add(new OfficeMathDelimiter());
                        // ?? keeps the object's default when the property element is missing; a
                        // valueless element still replaces it with "".
                        d.BeginCharacter = Val(pr, "begChr") ?? d.BeginCharacter;
                        d.EndCharacter = Val(pr, "endChr") ?? d.EndCharacter;
                        d.Seperator = Val(pr, "sepChr") ?? d.Seperator;
                        // Delimiters grow by default when grow is missing, unlike nary, where the
                        // default is false.
                        d.IsGrow = On(pr, "grow", true);
                        d.IsShapeMatch = Val(pr, "shp") == "match";
                        // Each e child becomes a separate equation inside the delimiter, in order.
                        foreach (XmlElement e in Children(child, "e"))
                            ParseMath(e, d.AddEquation());
                        function = d;
                        break;
                    case "m":
                        OfficeMathMatrix m = math.Add(new OfficeMathMatrix());
                        m.VerticalAlignment = VerticalAlignment(Val(pr, "baseJc"));
                        m.HidePlaceHolders = On(pr, "plcHide", false);
                        // Int gives 0 for a missing or non-numeric value, so absent spacing reads
                        // as 0.
                        m.RowSpacingRule = Int(Val(pr, "rSpRule"));
                        m.RowSpacing = Int(Val(pr, "rSp"));
                        // Divided by 20 as a float, so cSp 360 becomes 18 and 10 becomes 0.5.
                        m.ColumnSpacing = Int(Val(pr, "cSp")) / 20f;
                        // mcs may be null; Children(null) yields nothing, and no column alignments
                        // are added then.
                        XmlElement mcs = Child(pr, "mcs");
                        foreach (XmlElement mc in Children(mcs, "mc"))
                        {
                            XmlElement mcPr = Child(mc, "mcPr");
                            // The count is at least 1, so a missing or zero count still adds one
                            // column; count 3 with mcJc "right" adds three Right entries.
                            int count = Math.Max(1, Int(Val(mcPr, "count")));
                            string jc = Val(mcPr, "mcJc");
                            for (int i = 0; i < count; i++)
                                m.ColumnAlignments.Add(jc == "left" ? MathHorizontalAlignment.Left : jc == "right" ? MathHorizontalAlignment.Right : MathHorizontalAlignment.Center);
                        }
                        // Each mr becomes a row list added to Rows before its cells are parsed;
                        // each e cell gets its own OfficeMath from AddCell.
                        foreach (XmlElement mr in Children(child, "mr"))
                        {
                            List<OfficeMath> row = new List<OfficeMath>();
                            m.Rows.Add(row);
                            foreach (XmlElement e in Children(mr, "e"))
                                ParseMath(e, m.AddCell(row));
                        }
                        function = m;
                        break;
                    case "eqArr":
                        OfficeMathEquationArray eqArr = math.Add(new OfficeMathEquationArray());
                        eqArr.VerticalAlignment = VerticalAlignment(Val(pr, "baseJc"));
                        // maxDist defaults to false when missing; a valueless element turns it on.
                        eqArr.ExpandEquationContainer = On(pr, "maxDist", false);
                        eqArr.RowSpacingRule = Int(Val(pr, "rSpRule"));
                        eqArr.RowSpacing = Int(Val(pr, "rSp"));
                        foreach (XmlElement e in Children(child, "e"))
                            ParseMath(e, eqArr.AddEquation());
                        function = eqArr;
                        break;
                    case "acc":
                        OfficeMathAccent acc = math.Add(new OfficeMathAccent());
                        acc.AccentCharacter = Val(pr, "chr") ?? acc.AccentCharacter;
                        Arg(child, "e", acc.Equation);
                        function = acc;
                        break;
                    case "bar":
                        OfficeMathBar bar = math.Add(new OfficeMathBar());
                        // The bar goes below unless pos is exactly "top".
                        bar.BarTop = Val(pr, "pos") == "top";
                        Arg(child, "e", bar.Equation);
                        function = bar;
                        break;
                    case "box":
                        OfficeMathBox box = math.Add(new OfficeMathBox());
                        box.OperatorEmulator = On(pr, "opEmu", false);
                        box.NoBreak = On(pr, "noBreak", false);
                        box.Differential = On(pr, "diff", false);
                        Arg(child, "e", box.Equation);
                        function = box;
                        break;
                    case "borderBox":
                        OfficeMathBorderBox border = math.Add(new OfficeMathBorderBox());
                        border.HideTop = On(pr, "hideTop", false);
                        border.HideBottom = On(pr, "hideBot", false);
                        border.HideLeft = On(pr, "hideLeft", false);
                        border.HideRight = On(pr, "hideRight", false);
                        border.StrikeHorizontal = On(pr, "strikeH", false);
                        border.StrikeVertical = On(pr, "strikeV", false);
                        border.StrikeDiagonalUp = On(pr, "strikeBLTR", false);
                        border.StrikeDiagonalDown = On(pr, "strikeTLBR", false);
                        Arg(child, "e", border.Equation);
                        function = border;
                        break;
                    case "groupChr":
                        OfficeMathGroupCharacter group = math.Add(new OfficeMathGroupCharacter());
                        group.GroupCharacter = Val(pr, "chr") ?? group.GroupCharacter;
                        group.HasCharacterTop = Val(pr, "pos") == "top";
                        // Only a vertJc of "top" sets top alignment; anything else, missing
                        // included, gives false.
                        group.HasAlignTop = Val(pr, "vertJc") == "top";
                        Arg(child, "e", group.Equation);
                        function = group;
                        break;
                    case "limLow":
                    case "limUpp":
                        // Lower and upper limits share one class; the tag name alone picks the
                        // limit type.
                        OfficeMathLimit limit = math.Add(new OfficeMathLimit(child.LocalName == "limLow" ? MathLimitType.LowerLimit : MathLimitType.UpperLimit));
                        Arg(child, "e", limit.Equation);
                        Arg(child, "lim", limit.Limit);
                        function = limit;
                        break;
                    case "func":
                        OfficeMathFunction func = math.Add(new OfficeMathFunction());
                        Arg(child, "fName", func.FunctionName);
                        Arg(child, "e", func.Equation);
                        function = func;
                        break;
                    case "phant":
                        OfficeMathPhantom phant = math.Add(new OfficeMathPhantom());
                        // Show defaults to true, so a phantom without a show element stays
                        // visible; the zero-size and transparent flags default to false.
                        phant.Show = On(pr, "show", true);
                        phant.ZeroWidth = On(pr, "zeroWid", false);
                        phant.ZeroAscent = On(pr, "zeroAsc", false);
                        phant.ZeroDescent = On(pr, "zeroDesc", false);
                        phant.Transparent = On(pr, "transp", false);
                        Arg(child, "e", phant.Equation);
                        function = phant;
                        break;
                    // Tracked-change wrappers and nested oMath add no function: their children are
                    // parsed into the same math, so the content is kept but the wrapper leaves no
                    // trace in the model.
                    case "ins":
                    case "del":
                    case "oMath":
                        ParseMath(child, math);
                        break;
                }
                // Runs after the arguments for every function, even without a Pr element; then
                // ControlProperties finds no ctrlPr and the callback gets null.
                if (function != null)
                    function.ControlProperties = ControlProperties(pr);
            }
        }

        /// <summary>Character format of a function's ctrlPr (w:rPr, possibly inside w:ins/w:del).</summary>
        private WCharacterFormat ControlProperties(XmlElement pr)
        {
            XmlElement ctrlPr = Child(pr, "ctrlPr");
            // Searches rPr by local name at any depth under ctrlPr, so a w:rPr inside w:ins or
            // w:del is found; the first match in document order wins.
            XmlElement rPr = ctrlPr != null ? ctrlPr.SelectSingleNode(".//*[local-name()='rPr']") as XmlElement : null;
            // With no ctrlPr or no rPr the callback receives null and supplies the default format.
            if (rPr == null)
                return m_parseFormat(null);
            XmlNodeReader reader = new XmlNodeReader(rPr);
            reader.MoveToContent();
            return m_parseFormat(reader);
        }

        /// <summary>
        /// A missing argument element leaves the target OfficeMath as the function already made it.
        /// </summary>
        private void Arg(XmlElement parent, string name, OfficeMath math)
        {
            XmlElement arg = Child(parent, name);
            if (arg != null)
                ParseMath(arg, math);
        }

        /// <summary>
        /// A null parent yields nothing, so helpers chain through missing elements without null
        /// checks; names match by local name, ignoring the namespace.
        /// </summary>
        private static IEnumerable<XmlElement> Children(XmlElement parent, string name = null)
        {
            if (parent == null)
                yield break;
            foreach (XmlNode node in parent.ChildNodes)
            {
                if (node is XmlElement && (name == null || node.LocalName == name))
                    yield return (XmlElement)node;
            }
        }

        /// <summary>
        /// Returns the first matching child element, or null when there is none.
        /// </summary>
        private static XmlElement Child(XmlElement parent, string name)
        {
            foreach (XmlElement child in Children(parent, name))
                return child;
            return null;
        }

        /// <summary>The m:val of the child property element, or null when the element is absent; "" when it has no value.</summary>
        private static string Val(XmlElement pr, string name)
        {
            XmlElement child = Child(pr, name);
            if (child == null)
                return null;
            XmlAttribute val = null;
            // The last attribute with local name val wins, whatever its namespace.
            foreach (XmlAttribute attribute in child.Attributes)
            {
                if (attribute.LocalName == "val")
                    val = attribute;
            }
            return val != null ? val.Value : string.Empty;
        }

        /// <summary>
        /// A missing element gives the default; a present one goes through IsOn, so a valueless
        /// element reads as on.
        /// </summary>
        private static bool On(XmlElement pr, string name, bool defaultValue)
        {
            string val = Val(pr, name);
            return val == null ? defaultValue : IsOn(val);
        }

        private static bool IsOn(string val)
        {
            // Only "0", "off" and "false" are off, compared case-sensitively; any other text, ""
            // and null included, counts as on.
            return val != "0" && val != "off" && val != "false";
        }

        /// <summary>
        /// TryParse leaves result at 0 on failure, so null or non-numeric text gives 0.
        /// </summary>
        private static int Int(string val)
        {
            int result;
            int.TryParse(val, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
            return result;
        }

        private static MathVerticalAlignment VerticalAlignment(string val)
        {
            // Both "bottom" and "bot" give Bottom; any other value, null included, gives Center.
            return val == "top" ? MathVerticalAlignment.Top : val == "bottom" || val == "bot" ? MathVerticalAlignment.Bottom : MathVerticalAlignment.Center;
        }
    }
}
