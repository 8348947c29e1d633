/*
 * Holds the engine's shared state and its reference and value helpers. Sheets get tokens in one
 * shared family, and references are split into row and column numbers or expanded into cell lists.
 * Arguments in the internal form are turned into values. GetValueFromParentObject reads a cell
 * and, for a formula cell, parses and computes it with the engine's grid, cell and array flags
 * switched to that cell, then restores them. A set of the cells currently being computed catches
 * circular references. Library functions are found by upper-case name in a dictionary filled by
 * the constructor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Syncfusion.OfficeChart.Calculate
{
    // Internal formula form: postfix, numbers as n5 (nu5 for -5), text in TIC quotes, references as
    // !k!A1[:B2] where !k! is the sheet token, calls as qNAME[arg,arg] with compound arguments
    // wrapped in BMARKER, array constants as TIC-quoted "1,2;3,4".
    internal partial class CalcEngine : IDisposable
    {
        #region Constants and fields
        /// <summary>
        /// Text in the internal form sits between TIC quotes, with a quote inside the text doubled;
        /// StripTics undoes the doubling.
        /// </summary>
        internal const string TIC = "\"";
        /// <summary>
        /// Wraps a compound call argument so GetValueFromArg and ComputedValue know to evaluate it
        /// as a whole expression.
        /// </summary>
        private const char BMARKER = '\u0092';
        private const char FormulaCharacter = '=';
        private const string TRUEVALUESTR = "TRUE";
        private const string FALSEVALUESTR = "FALSE";
        /// <summary>
        /// These are indexes into FormulaErrorStrings, whose entries become the messages of
        /// ArgumentExceptions thrown while parsing.
        /// </summary>
        private const int bad_formula = 0;
        private const int wrong_number_arguments = 1;
        private const int invalid_arguments = 2;
        private const int mismatched_parentheses = 3;
        private static readonly string[] FormulaErrorStrings = { "Improper formula", "wrong number of arguments", "invalid arguments", "mismatched parentheses" };
        /// <summary>
        /// The code reaches these by position: 1 is #VALUE!, 2 is #REF!, 3 is #DIV/0! and 5 is
        /// #NAME?, so the order must not change.
        /// </summary>
        internal static readonly List<string> ErrorStrings = new List<string> { "#N/A", "#VALUE!", "#REF!", "#DIV/0!", "#NUM!", "#NAME?", "#NULL!" };
        // <=, >= and <> are stored as one character each.
        private static readonly char[] tokens = { '+', '-', '*', '/', '^', '&', '<', '>', '=', '\u2264', '\u2265', '\u2260' };
        /// <summary>
        /// Operate returns TRUE or FALSE for these operators instead of a number.
        /// </summary>
        private static readonly char[] logicalOperators = { '<', '>', '=', '\u2264', '\u2265', '\u2260' };
        /// <summary>
        /// This matches an optional sheet token, then an upper-case cell such as $B$3 with an
        /// optional :C4 part, or a whole-column range such as A:C; columns have one to three
        /// letters.
        /// </summary>
        private static readonly Regex m_cellReference = new Regex(@"^(!\d+!)?(\$?[A-Z]{1,3}\$?\d+(:\$?[A-Z]{1,3}\$?\d+)?|\$?[A-Z]{1,3}:\$?[A-Z]{1,3})$");
        private char parseArgumentSeparator = ',';
        /// <summary>
        /// ReadNumber replaces '.' in numbers with this character, and ComputedValue and
        /// GetValueFromArg accept it after an n marker.
        /// </summary>
        private char parseDecimalSeparator = '.';
        private ICalcData grid;
        // The cell being computed, with its sheet token.
        private string cell = string.Empty;
        private GridSheetFamilyItem m_family = new GridSheetFamilyItem();
        private Dictionary<string, LookUps> lookupTables;
        private bool matchType;
        private bool vlookupInsideIFFormula;
        private bool exteriorFormula;
        private int computeFunctionLevel;
        /// <summary>
        /// This holds a key (sheet token, column letters, row) for each formula cell now being
        /// computed by GetValueFromParentObject.
        /// </summary>
        private HashSet<string> m_computing = new HashSet<string>();
        #endregion

        /// <summary>
        /// The given data becomes the current grid but gets no token here; TokenOf registers it
        /// without a name the first time a token is needed.
        /// </summary>
        internal CalcEngine(ICalcData data)
        {
            grid = data;
            ArrayParser = new ArrayParser(this);
            // The keys are upper case because ReadCall upper-cases function names, and each
            // function receives its raw argument text joined with the argument separator.
            LibraryFunctions = new Dictionary<string, Func<string, string>>
            {
                { "SUM", ComputeSum }, { "LOOKUP", ComputeLookUp }, { "VLOOKUP", ComputeVLookUp }, { "LEFT", ComputeLeft },
                { "SUMPRODUCT", ComputeSumProduct }, { "DOLLAR", ComputeDollar }, { "FIXED", ComputeFixed },
                { "CHOOSE", ComputeChoose }, { "LOWER", ComputeLower }, { "UPPER", ComputeUpper }, { "T", ComputeT },
                { "COLUMN", ComputeColumn }, { "ROW", ComputeRow }, { "N", ComputeN }, { "ISNUMBER", ComputeIsNumber },
                { "ISLOGICAL", ComputeIsLogical }
            };
        }

        #region Properties
        internal Dictionary<string, Func<string, string>> LibraryFunctions { get; }
        internal ArrayParser ArrayParser { get; }
        internal char ParseArgumentSeparator { get { return parseArgumentSeparator; } }
        internal bool IsArrayFormula { get; set; }
        /// <summary>
        /// When true, an exception from a cell formula or a library function propagates; otherwise
        /// it sets ExceptionThrown and gives #VALUE!.
        /// </summary>
        internal bool RethrowLibraryComputationExceptions { get; set; }
        internal bool ExceptionThrown { get; set; }
        internal bool UseNoAmpersandQuotes { get; set; }
        internal bool UseDatesInCalculations { get; set; }
        /// <summary>Lookup caching flags: 1 VLOOKUP, 2 LOOKUP, 4 keep first-match rows.</summary>
        internal int EnableLookupTableCaching { get; set; }
        /// <summary>Defined names and the references they stand for, such as Sheet1!$A$1:$A$3.</summary>
        internal Dictionary<string, string> NamedRanges { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        #endregion

        #region Sheets
        /// <summary>Gives a sheet its token so formulas can name it.</summary>
        internal void RegisterGridAsSheet(string sheetName, ICalcData data)
        {
            // The number is the count of sheets already registered, so the first sheet gets !0!
            // and the second !1!.
            string token = "!" + m_family.ParentObjectToToken.Count + "!";
            m_family.TokenToParentObject[token] = data;
            m_family.ParentObjectToToken[data] = token;
            // Names are stored upper case and ReadOperand looks them up upper case, so sheet names
            // match in any case; an unnamed grid gets only a token.
            if (!string.IsNullOrEmpty(sheetName))
                m_family.SheetNameToToken[sheetName.ToUpper()] = token;
        }

        private string TokenOf(ICalcData data)
        {
            // A grid registered here has no sheet name, so formulas can reach it only through
            // unqualified references while it is the current grid.
            if (!m_family.ParentObjectToToken.ContainsKey(data))
                RegisterGridAsSheet(null, data);
            return m_family.ParentObjectToToken[data];
        }

        private GridSheetFamilyItem GetSheetFamilyItem(ICalcData data)
        {
            if (data != null)
                TokenOf(data);
            return m_family;
        }

        private static string GetSheetTokenFromReference(string reference)
        {
            // For "!1!A1:B2" the second '!' is at index 2, giving "!1!"; a reference without a
            // leading '!' gives an empty token.
            int end = reference.StartsWith("!") ? reference.IndexOf('!', 1) : -1;
            return end > 0 ? reference.Substring(0, end + 1) : string.Empty;
        }

        internal void ClearLookupTables()
        {
            lookupTables = null;
        }
        #endregion

        #region References
        private static bool IsUpper(char c)
        {
            return c >= 'A' && c <= 'Z';
        }

        /// <summary>True for a cell, a cell range or a whole-column range, with or without a sheet token.</summary>
        internal static bool IsCellReference(string text)
        {
            return text != null && m_cellReference.IsMatch(text);
        }

        private static bool IsRange(string text)
        {
            return text.IndexOf(':') > -1 && IsCellReference(text);
        }

        private static string FirstCellPart(string reference)
        {
            // This drops the sheet token, the part after a colon and any '$': "!0!$B$3:C4" gives
            // "B3".
            reference = reference.Substring(reference.LastIndexOf('!') + 1);
            int colon = reference.IndexOf(':');
            return (colon > -1 ? reference.Substring(0, colon) : reference).Replace("$", string.Empty);
        }

        /// <summary>Row of the (first) cell of a reference; -1 when it names no row.</summary>
        internal static int RowIndex(string reference)
        {
            string s = FirstCellPart(reference);
            int i = 0;
            // The letters are skipped up to the first digit: "B12" stops at index 1 and gives row
            // 12, while "B" runs to the end and gives -1.
            while (i < s.Length && !char.IsDigit(s[i]))
                i++;
            int row;
            return int.TryParse(s.Substring(i), out row) && i < s.Length ? row : -1;
        }

        /// <summary>Column of the (first) cell of a reference; -1 when it names no column.</summary>
        internal static int ColIndex(string reference)
        {
            int col = 0;
            foreach (char c in FirstCellPart(reference).ToUpper())
            {
                if (!IsUpper(c))
                    break;
                // The letters are read in base 26 with A as 1: "AB" gives 1 × 26 + 2 = 28.
                col = col * 26 + c - 'A' + 1;
            }
            return col > 0 ? col : -1;
        }

        /// <summary>The cells of a range in row order, each with the range's sheet token.</summary>
        internal string[] GetCellsFromArgs(string range)
        {
            int colon = range.IndexOf(':');
            if (colon < 0)
                return new string[] { range };
            string token = GetSheetTokenFromReference(range);
            int row1 = RowIndex(range.Substring(0, colon)), col1 = ColIndex(range.Substring(0, colon));
            int row2 = RowIndex(range.Substring(colon + 1)), col2 = ColIndex(range.Substring(colon + 1));
            // A token picks its registered sheet, and no token means the current grid; only an
            // ISheetData can fill in missing rows or columns.
            ISheetData sheet = (token.Length > 0 ? m_family.TokenToParentObject[token] : grid) as ISheetData;
            // A whole-column range such as A:C names no row, so it takes the sheet's first and
            // last used rows.
            if (row1 == -1 && sheet != null)
            {
                row1 = sheet.GetFirstRow();
                row2 = sheet.GetLastRow();
            }
            if (col1 == -1 && sheet != null)
            {
                col1 = sheet.GetFirstColumn();
                col2 = sheet.GetLastColumn();
            }
            List<string> cells = new List<string>();
            // Min and Max make reversed corners such as B2:A1 cover the same cells, and the order
            // is row by row: A1:B2 gives A1, B1, A2, B2.
            for (int row = Math.Min(row1, row2); row <= Math.Max(row1, row2); row++)
                for (int col = Math.Min(col1, col2); col <= Math.Max(col1, col2); col++)
                    cells.Add(token + RangeInfo.GetAlphaLabel(col) + row);
            return cells.ToArray();
        }

        private bool TryGetNamedRange(string name, out string range)
        {
            range = null;
            string text;
            if (!NamedRanges.TryGetValue(name, out text))
                return false;
            // The stored text is parsed, so the result is in the internal form with sheet tokens;
            // ReadOperand gives #NAME? when the name is not found.
            range = Parse(text);
            return true;
        }
        #endregion

        #region Arguments and values
        /// <summary>Splits at separators outside quotes and brackets.</summary>
        internal string[] SplitArguments(string text, char separator)
        {
            // Only top-level separators split: a,(b,c),"x,y" gives three parts. A doubled quote
            // toggles twice and so leaves the quote state unchanged.
            List<string> parts = new List<string>();
            int depth = 0, start = 0;
            bool inQuotes = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == TIC[0])
                    inQuotes = !inQuotes;
                else if (inQuotes)
                    continue;
                else if (c == '(' || c == '[' || c == '{')
                    depth++;
                else if (c == ')' || c == ']' || c == '}')
                    depth--;
                else if (c == separator && depth == 0)
                {
                    parts.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }
            // The last part is always added, so empty text gives one empty part and a trailing
            // separator gives an empty last argument.
            parts.Add(text.Substring(start));
            return parts.ToArray();
        }

        internal string[] SplitArgsPreservingQuotedCommas(string args)
        {
            // ReadCall joins arguments with this same separator, so the two stay in step.
            return SplitArguments(args, parseArgumentSeparator);
        }

        /// <summary>
        /// The value of one argument: a marked expression or call is computed, a number marker is
        /// read, a reference gives its (first) cell's value, quoted text is returned as it is.
        /// </summary>
        internal string GetValueFromArg(string arg)
        {
            if (string.IsNullOrEmpty(arg))
                return string.Empty;
            // Trim removes the markers at both ends before the inner postfix expression is
            // computed.
            if (arg[0] == BMARKER)
                return ComputedValue(arg.Trim(BMARKER));
            // A number marker drops its prefix: "n5" gives "5" and "nu5" gives "-5".
            if (arg[0] == 'n' && arg.Length > 1 && (char.IsDigit(arg[1]) || arg[1] == 'u' || arg[1] == parseDecimalSeparator))
                return arg[1] == 'u' ? "-" + arg.Substring(2) : arg.Substring(1);
            // For a range, RowIndex and ColIndex read the first cell, so "A1:B3" gives A1's value.
            if (IsCellReference(arg))
            {
                string token = GetSheetTokenFromReference(arg);
                ICalcData data = token.Length > 0 ? m_family.TokenToParentObject[token] as ICalcData : grid;
                return data == null ? ErrorStrings[2] : GetValueFromParentObject(data, RowIndex(arg), ColIndex(arg));
            }
            if (arg[0] == 'q' && arg.IndexOf('[') > 0)
                return ComputedValue(arg);
            // Quoted text, TRUE, FALSE and error values come back unchanged, with any quotes kept.
            return arg;
        }

        /// <summary>A cell's value as text; a formula cell is computed unless calculateFormula is false.</summary>
        internal string GetValueFromParentObject(ICalcData data, int row, int col, bool calculateFormula = true)
        {
            object value = data.GetValueRowCol(row, col);
            // Logical values become TRUE or FALSE, so comparisons and the IS functions can
            // recognise them.
            string text = value is bool ? ((bool)value ? TRUEVALUESTR : FALSEVALUESTR) : Convert.ToString(value);
            // An array formula is stored as {=...} and is parsed without those four characters.
            bool isArray = text.StartsWith("{=") && text.EndsWith("}");
            // A single "=" and any other plain value are returned as they are.
            if (!calculateFormula || text.Length < 2 || (text[0] != FormulaCharacter && !isArray))
                return text;
            // The key has the form token plus column plus row, for example "!0!B3", so the same
            // cell on two sheets gets two keys.
            string key = TokenOf(data) + RangeInfo.GetAlphaLabel(col) + row;
            // A cell met again while it is being computed is a circular reference and reads as 0.
            if (!m_computing.Add(key))
                return "0";
            // Nested cell computations overwrite these engine-wide fields, so they are saved here
            // and put back in the finally block.
            ICalcData oldGrid = grid;
            string oldCell = cell;
            bool oldArray = IsArrayFormula, oldExterior = exteriorFormula;
            try
            {
                grid = data;
                cell = key;
                IsArrayFormula = exteriorFormula = isArray;
                string result = ComputedValue(Parse(isArray ? text.Substring(2, text.Length - 3) : text.Substring(1)));
                // An array formula shows the first item of its result list.
                return isArray && result.StartsWith(TIC) ? StripTics(result).Split(';', ',')[0] : StripTics(result);
            }
            catch (Exception) when (!RethrowLibraryComputationExceptions)
            {
                // A formula this engine cannot read.
                ExceptionThrown = true;
                // This is #VALUE!.
                return ErrorStrings[1];
            }
            finally
            {
                // Taking the key out lets the cell be computed again by a later, non-circular
                // request.
                m_computing.Remove(key);
                grid = oldGrid;
                cell = oldCell;
                IsArrayFormula = oldArray;
                exteriorFormula = oldExterior;
            }
        }

        private static string StripTics(string text)
        {
            // For a quoted literal "a""b" this gives a"b; unquoted text is returned as it is.
            return text.Length > 1 && text[0] == TIC[0] && text[text.Length - 1] == TIC[0] ? text.Substring(1, text.Length - 2).Replace(TIC + TIC, TIC) : text;
        }

        private static string StripTics0(string text)
        {
            // This is like StripTics, but doubled quotes inside are kept.
            return text.Length > 1 && text[0] == TIC[0] && text[text.Length - 1] == TIC[0] ? text.Substring(1, text.Length - 2) : text;
        }

        /// <summary>First error value among the arguments; for Numbers also #VALUE! for text.</summary>
        private string FormulaErrorStringCheck(string args, FormulaArgumentType argumentType)
        {
            // An empty result means no argument held an error; under Numbers, empty values, TRUE
            // and FALSE also pass.
            double number;
            foreach (string arg in SplitArgsPreservingQuotedCommas(args))
            {
                string value = GetValueFromArg(arg);
                if (ErrorStrings.Contains(value))
                    return value;
                if (argumentType == FormulaArgumentType.Numbers && value.Length > 0 && value != TRUEVALUESTR && value != FALSEVALUESTR
                    && !double.TryParse(StripTics(value), NumberStyles.Any, null, out number))
                    return ErrorStrings[1];
            }
            return string.Empty;
        }

        private bool IsDate(string text, out DateTime date)
        {
            double number;
            date = DateTime.MinValue;
            text = StripTics(text);
            // Text that parses as a number is never treated as a date, even where DateTime could
            // read it; both parses use the current culture.
            return !double.TryParse(text, NumberStyles.Any, null, out number) && DateTime.TryParse(text, out date);
        }

        private static double GetSerialDateTimeFromDate(DateTime date)
        {
            // This is the OLE Automation serial, counted in days from 30 December 1899.
            return date.ToOADate();
        }

        private bool IsLookupCachingEnabled()
        {
            return (EnableLookupTableCaching & 2) != 0;
        }

        private bool IsVLookupCachingEnabled()
        {
            return (EnableLookupTableCaching & 1) != 0;
        }

        private bool IsOptimizedMatchesEnabled()
        {
            return (EnableLookupTableCaching & 4) != 0;
        }
        #endregion

        /// <summary>
        /// This clears the lookup cache, the set of cells being computed and the current grid;
        /// registered sheets stay in the family.
        /// </summary>
        public void Dispose()
        {
            lookupTables = null;
            m_computing.Clear();
            grid = null;
        }
    }
}
