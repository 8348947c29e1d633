/*
 * Turns the XML parts of a workbook package into the sheets, cell values, formulas and defined
 * names of a WorkbookImpl. ParseSharedStrings must run first, because ParseWorkbook passes its
 * list down to ParseWorksheet, where string cells hold indexes into it. ParseWorkbook adds each
 * sheet, finds its XML through the sheet's relationship id, and gets that XML from a loader the
 * caller supplies, so the parser never opens the package itself. Element lookups match local names
 * only, so transitional and strict files read alike. A null parent yields no elements rather than
 * an error.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Syncfusion.OfficeChart.Calculate;

namespace Syncfusion.OfficeChart.Implementation.XmlSerialization
{
    /// <summary>Reads the XML parts of a workbook; holds the theme colours that chart colours refer to.</summary>
    internal class Excel2007Parser
    {
        private static readonly XNamespace RelationshipNamespace = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        /// <summary>
        /// The strict form of the relationship namespace. Sheet ids are looked up under either
        /// namespace.
        /// </summary>
        private static readonly XNamespace StrictRelationshipNamespace = "http://purl.oclc.org/ooxml/officeDocument/relationships";
        // A relative cell reference, or a quoted text or sheet name that is left alone.
        private static readonly Regex m_reference = new Regex(@"(""[^""]*""|'[^']*')|(?<![A-Za-z0-9_.])(\$?)([A-Z]{1,3})(\$?)(\d+)(?![\w(])");
        internal Dictionary<string, Color> m_dicThemeColors;
        private WorkbookImpl m_book;

        internal Excel2007Parser(WorkbookImpl book)
        {
            m_book = book;
        }

        internal static IEnumerable<XElement> Elements(XElement parent, string localName)
        {
            // Returning an empty sequence for a null parent lets lookups chain through absent
            // elements; a workbook with no definedNames element simply adds no names.
            return parent == null ? Enumerable.Empty<XElement>() : parent.Elements().Where(e => e.Name.LocalName == localName);
        }

        internal static XElement Element(XElement parent, string localName)
        {
            return Elements(parent, localName).FirstOrDefault();
        }

        internal List<string> ParseSharedStrings(XElement sst)
        {
            return Elements(sst, "si").Select(ItemText).ToList();
        }

        // Text of a string item: its runs joined, without phonetic runs.
        private static string ItemText(XElement item)
        {
            // Descendants reaches t elements both directly under si and inside r runs. A t under
            // rPh is skipped so phonetic guides don't join the text, and an item with no t gives
            // an empty string.
            return string.Concat(item.Descendants().Where(e => e.Name.LocalName == "t" && e.Parent.Name.LocalName != "rPh").Select(e => e.Value));
        }

        /// <summary>Adds the workbook's sheets (read through loadPart) and defined names.</summary>
        internal void ParseWorkbook(XElement workbook, RelationCollection relations, List<string> strings, Func<string, XElement> loadPart)
        {
            foreach (XElement sheet in Elements(Element(workbook, "sheets"), "sheet"))
            {
                WorksheetImpl worksheet = m_book.AddWorksheet((string)sheet.Attribute("name"));
                // Both namespaces are tried. A sheet with no id, or an id missing from the
                // relations, is still added but stays empty.
                string id = (string)sheet.Attribute(RelationshipNamespace + "id") ?? (string)sheet.Attribute(StrictRelationshipNamespace + "id");
                Relation relation;
                if (id != null && relations.TryGetValue(id, out relation))
                    ParseWorksheet(loadPart(relation.Target), worksheet, strings);
            }
            foreach (XElement name in Elements(Element(workbook, "definedNames"), "definedName"))
                m_book.Names[(string)name.Attribute("name")] = name.Value;
        }

        internal void ParseWorksheet(XElement sheet, WorksheetImpl worksheet, List<string> strings)
        {
            // Keyed by the si attribute: the master formula text and the row and column of the
            // cell that carries it.
            Dictionary<string, Tuple<string, int, int>> sharedFormulas = new Dictionary<string, Tuple<string, int, int>>();
            foreach (XElement cell in Elements(Element(sheet, "sheetData"), "row").SelectMany(row => Elements(row, "c")))
            {
                string address = (string)cell.Attribute("r");
                // Row and column come from the r attribute, so each cell needs one.
                int row = CalcEngine.RowIndex(address), col = CalcEngine.ColIndex(address);
                string value = (string)Element(cell, "v");
                switch ((string)cell.Attribute("t"))
                {
                    case "s":
                        // For type s, v holds an index into the shared-string list.
                        worksheet.SetValue(row, col, value == null ? null : strings[int.Parse(value)]);
                        break;
                    case "b":
                        // Booleans are stored as 1 or 0 in v.
                        worksheet.SetValue(row, col, value == null ? null : (object)(value == "1"));
                        break;
                    case "inlineStr":
                        worksheet.SetValue(row, col, ItemText(Element(cell, "is")));
                        break;
                    case "str":
                    case "e":
                        worksheet.SetValue(row, col, value);
                        break;
                    default:
                        // No t attribute (or n) means a number. It is parsed with the invariant
                        // culture, so a dot separator reads correctly whatever the current culture
                        // is.
                        worksheet.SetValue(row, col, value == null ? null : (object)double.Parse(value, CultureInfo.InvariantCulture));
                        break;
                }
                XElement formula = Element(cell, "f");
                if (formula == null)
                    continue;
                // type is shared, array or absent; si groups the cells of one shared formula.
                string text = formula.Value, type = (string)formula.Attribute("t"), index = (string)formula.Attribute("si");
                Tuple<string, int, int> master;
                // A shared formula is written once; the other cells take it moved by their offset.
                if (type == "shared" && text.Length == 0 && index != null && sharedFormulas.TryGetValue(index, out master))
                    text = MoveFormula(master.Item1, row - master.Item2, col - master.Item3);
                else if (type == "shared" && index != null)
                    sharedFormulas[index] = Tuple.Create(text, row, col);
                // A follower whose master hasn't been seen keeps empty text and gets no formula.
                // Example: master A1 holds B1*2; the follower two rows down gets MoveFormula(B1*2,
                // 2, 0) = B3*2.
                if (text.Length > 0)
                    worksheet.SetFormula(row, col, text, type == "array");
            }
        }

        /// <summary>Moves the relative references of a formula by the given rows and columns.</summary>
        internal static string MoveFormula(string formula, int rows, int columns)
        {
            // Group 1 is quoted text or a quoted sheet name, returned unchanged. Otherwise a $ in
            // group 2 keeps the column and a $ in group 4 keeps the row; a relative part is
            // shifted. Example: moving by 2 rows and 1 column turns $A1 into $A3 and A$1 into B$1.
            return m_reference.Replace(formula, m => m.Groups[1].Success ? m.Value
                : m.Groups[2].Value + (m.Groups[2].Length > 0 ? m.Groups[3].Value : RangeInfo.GetAlphaLabel(CalcEngine.ColIndex(m.Groups[3].Value) + columns))
                + m.Groups[4].Value + (m.Groups[4].Length > 0 ? m.Groups[5].Value : (int.Parse(m.Groups[5].Value) + rows).ToString()));
        }
    }
}
