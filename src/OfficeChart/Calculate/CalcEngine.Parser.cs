/*
 * Turns formula text into the postfix internal form and computes it. Parse strips the '=' and
 * calls ParseExpression, an operator-precedence pass that writes operands from ReadOperand and
 * pops operators from a stack. ReadCall handles calls by parsing each argument on its own and
 * wrapping compound ones in BMARKER. ComputedValue walks the postfix text with a value stack: it
 * pushes literals and numbers, resolves references through GetValueFromArg, sends calls through
 * CallFunction to LibraryFunctions, and applies operators with Operate. Malformed text throws
 * ArgumentException; problems met while computing mostly become spreadsheet error values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Syncfusion.OfficeChart.Calculate
{
    internal partial class CalcEngine
    {
        #region Parsing
        /// <summary>Turns formula text (with or without '=') into the internal postfix form.</summary>
        internal string Parse(string formula)
        {
            bool simple;
            formula = formula.Trim();
            // For example, "=1+2" gives "n1n2+".
            return ParseExpression(formula.Length > 0 && formula[0] == FormulaCharacter ? formula.Substring(1) : formula, out simple);
        }

        /// <summary>Parses and computes a formula in the current sheet.</summary>
        internal string ParseFormula(string formula)
        {
            return ComputedValue(Parse(formula));
        }

        /// <summary>
        /// Unary minus ('~') binds tightest, so -A1^2 is (-A1)^2; comparisons fall to the default 1
        /// and bind loosest.
        /// </summary>
        private static int Precedence(char op)
        {
            switch (op)
            {
                case '~': return 6;
                case '^': return 5;
                case '*':
                case '/': return 4;
                case '+':
                case '-': return 3;
                case '&': return 2;
                default: return 1;
            }
        }

        private string ParseExpression(string text, out bool simple)
        {
            StringBuilder output = new StringBuilder();
            Stack<char> operators = new Stack<char>();
            // The operand count and hasOperator decide whether ReadCall must wrap an argument in
            // BMARKER.
            int operands = 0, i = 0;
            bool expectOperand = true, hasOperator = false;
            while (i < text.Length)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (expectOperand && (c == '+' || c == '-' || c == '('))
                {
                    // In operand position '+' is dropped, '(' is pushed, and '-' either joins a
                    // number or becomes the unary '~'.
                    i++;
                    // A minus before a number is part of the number; before anything else it negates.
                    if (c == '-' && i < text.Length && (char.IsDigit(text[i]) || text[i] == '.'))
                    {
                        // For example, "-3" becomes the single operand "nu3".
                        output.Append("nu").Append(ReadNumber(text, ref i));
                        operands++;
                        expectOperand = false;
                    }
                    else if (c != '+')
                    {
                        operators.Push(c == '-' ? '~' : c);
                        // Setting hasOperator makes an argument such as -A1 count as compound.
                        hasOperator |= c == '-';
                    }
                }
                else if (expectOperand)
                {
                    string operand = ReadOperand(text, ref i);
                    // A space keeps two quoted texts in a row from reading as one text with a doubled quote.
                    if (output.Length > 0 && output[output.Length - 1] == TIC[0] && operand.StartsWith(TIC))
                        output.Append(' ');
                    output.Append(operand);
                    operands++;
                    expectOperand = false;
                }
                else if (c == ')')
                {
                    // The operators back to the nearest '(' are written out; if there is no '('
                    // the parentheses do not match.
                    while (operators.Count > 0 && operators.Peek() != '(')
                        AppendOperator(output, operators.Pop());
                    if (operators.Count == 0)
                        throw new ArgumentException(FormulaErrorStrings[mismatched_parentheses]);
                    operators.Pop();
                    i++;
                }
                else if (c == '%')
                {
                    output.Append("n100/");
                    hasOperator = true;
                    i++;
                }
                else
                {
                    char op = c;
                    i++;
                    if ((c == '<' || c == '>') && i < text.Length && (text[i] == '=' || (c == '<' && text[i] == '>')))
                        op = text[i++] == '>' ? '\u2260' : c == '<' ? '\u2264' : '\u2265';
                    if (Array.IndexOf(tokens, op) < 0)
                        throw new ArgumentException(FormulaErrorStrings[bad_formula]);
                    // Operators of equal or higher precedence are popped first, so every operator
                    // groups to the left: "1-2-3" gives "n1n2-n3-" and 2^3^2 is (2^3)^2.
                    while (operators.Count > 0 && operators.Peek() != '(' && Precedence(operators.Peek()) >= Precedence(op))
                        AppendOperator(output, operators.Pop());
                    operators.Push(op);
                    hasOperator = expectOperand = true;
                }
            }
            // A '(' still on the stack at the end is an unclosed parenthesis.
            while (operators.Count > 0)
            {
                if (operators.Peek() == '(')
                    throw new ArgumentException(FormulaErrorStrings[mismatched_parentheses]);
                AppendOperator(output, operators.Pop());
            }
            // Only a lone operand counts as simple: "A1" or "5", but not "-A1" or "5%".
            simple = operands == 1 && !hasOperator;
            return output.ToString();
        }

        private static void AppendOperator(StringBuilder output, char op)
        {
            // Unary minus is written as a multiplication by -1: "-A1" gives the reference followed
            // by "nu1*".
            output.Append(op == '~' ? "nu1*" : op.ToString());
        }

        private string ReadNumber(string text, ref int i)
        {
            int start = i;
            // This reads digits, points and an exponent with its sign, as in 1.5E-3; callers start
            // it on a digit or a point.
            while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.'
                || ((text[i] == 'E' || text[i] == 'e') && i + 1 < text.Length && (char.IsDigit(text[i + 1]) || text[i + 1] == '+' || text[i + 1] == '-'))
                || ((text[i] == '+' || text[i] == '-') && (text[i - 1] == 'E' || text[i - 1] == 'e'))))
                i++;
            return text.Substring(start, i - start).Replace('.', parseDecimalSeparator).ToUpper();
        }

        private string ReadOperand(string text, ref int i)
        {
            char c = text[i];
            if (c == TIC[0])
            {
                int end = i + 1;
                // A doubled quote is consumed as part of the text, so "a""b" reads as one literal;
                // without a closing quote the literal runs to the end.
                while (end < text.Length && (text[end] != TIC[0] || (end + 1 < text.Length && text[end + 1] == TIC[0] && end++ > 0)))
                    end++;
                string literal = text.Substring(i, Math.Min(end + 1, text.Length) - i);
                i = end + 1;
                return literal;
            }
            if (c == '{')
            {
                int end = text.IndexOf('}', i);
                // An array constant {1,2;3,4} becomes the quoted list "1,2;3,4", with inner quotes
                // and spaces removed.
                string items = text.Substring(i + 1, end - i - 1).Replace(TIC, string.Empty).Replace(" ", string.Empty);
                i = end + 1;
                return TIC + items + TIC;
            }
            if (char.IsDigit(c) || c == '.')
                return "n" + ReadNumber(text, ref i);
            if (c == '#')
            {
                // Error literals match in any case and are returned in the spelling used by
                // ErrorStrings; an unknown # literal is a bad formula.
                foreach (string error in ErrorStrings)
                    if (string.Compare(text, i, error, 0, error.Length, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        i += error.Length;
                        return error;
                    }
                throw new ArgumentException(FormulaErrorStrings[bad_formula]);
            }
            string word;
            // A quoted sheet name such as 'Q1 Data'!A1 may hold spaces, and doubled apostrophes
            // inside it become single ones.
            if (c == '\'')
            {
                int end = text.IndexOf('\'', i + 1);
                while (end + 1 < text.Length && text[end + 1] == '\'')
                    end = text.IndexOf('\'', end + 2);
                word = text.Substring(i + 1, end - i - 1).Replace("''", "'");
                i = end + 1;
            }
            else
                word = ReadWord(text, ref i);
            if (i < text.Length && text[i] == '!')
            {
                i++;
                string reference = ReadWord(text, ref i).ToUpper().Replace("$", string.Empty);
                string token;
                // A reference on a sheet name that was never registered gives #REF!.
                return m_family.SheetNameToToken.TryGetValue(word.ToUpper(), out token) ? token + reference : ErrorStrings[2];
            }
            string upper = word.ToUpper();
            // TRUE() and FALSE() are the logical values.
            if ((upper == TRUEVALUESTR || upper == FALSEVALUESTR) && string.Compare(text, i, "()", 0, 2) == 0)
                i += 2;
            if (i < text.Length && text[i] == '(')
                return ReadCall(text, ref i, word);
            if (upper == TRUEVALUESTR || upper == FALSEVALUESTR)
                return upper;
            upper = upper.Replace("$", string.Empty);
            if (IsCellReference(upper))
                return TokenOf(grid) + upper;
            string range;
            // Any other word must be a defined name; otherwise it is #NAME?.
            return TryGetNamedRange(word, out range) ? range : ErrorStrings[5];
        }

        /// <summary>Reads a name or reference, taking a following ':' part for ranges.</summary>
        private static string ReadWord(string text, ref int i)
        {
            int start = i;
            // A colon is taken only when a letter, digit or '$' follows it, so "A1:B2" reads as
            // one word.
            while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '.' || text[i] == '$' || text[i] == '\\'
                || (text[i] == ':' && i + 1 < text.Length && (char.IsLetterOrDigit(text[i + 1]) || text[i + 1] == '$'))))
                i++;
            return text.Substring(start, i - start);
        }

        private string ReadCall(string text, ref int i, string name)
        {
            int start = i;
            // FindClose returns the text's length when no bracket closes the call.
            i = FindClose(text, i, '(', ')');
            if (i == text.Length)
                throw new ArgumentException(FormulaErrorStrings[mismatched_parentheses]);
            // The source text is split on ',' but joined below with parseArgumentSeparator.
            string[] args = SplitArguments(text.Substring(start + 1, i - start - 1), ',');
            i++;
            for (int k = 0; k < args.Length; k++)
            {
                bool simple;
                string arg = ParseExpression(args[k], out simple);
                // For example, SUM(A1,1+2) gives qSUM[!0!A1,(BMARKER)n1n2+(BMARKER)]; an empty
                // argument stays empty.
                args[k] = simple || arg.Length == 0 ? arg : BMARKER + arg + BMARKER;
            }
            name = name.ToUpper();
            // The _XLFN. prefix is dropped, so _xlfn.NAME finds the function NAME.
            if (name.StartsWith("_XLFN."))
                name = name.Substring(6);
            return "q" + name + "[" + string.Join(parseArgumentSeparator.ToString(), args) + "]";
        }

        /// <summary>Index of the bracket that closes the one at i (brackets in TIC quotes do not count), or the text's length.</summary>
        private static int FindClose(string text, int i, char open, char close)
        {
            bool inQuotes = false;
            // Depth counts from the opening bracket at i, so the loop stops on its own closing
            // bracket.
            for (int depth = 0; i < text.Length; i++)
            {
                if (text[i] == TIC[0])
                    inQuotes = !inQuotes;
                else if (!inQuotes && text[i] == open)
                    depth++;
                else if (!inQuotes && text[i] == close && --depth == 0)
                    break;
            }
            return i;
        }
        #endregion

        #region Computing
        /// <summary>Computes a formula in the internal form; text results keep their TIC quotes.</summary>
        internal string ComputedValue(string formula)
        {
            Stack<string> stack = new Stack<string>();
            int i = 0, length = formula.Length;
            while (i < length)
            {
                char c = formula[i];
                int start = i;
                // Spaces only separate two quoted literals in a row, as ParseExpression writes
                // them.
                if (c == BMARKER || c == ' ')
                    i++;
                else if (c == TIC[0])
                {
                    // This scans to the closing quote, stepping over doubled quotes, and pushes
                    // the literal with its quotes.
                    for (i++; i < length && (formula[i] != TIC[0] || (i + 1 < length && formula[i + 1] == TIC[0] && i++ > 0)); i++) ;
                    stack.Push(formula.Substring(start, Math.Min(++i, length) - start));
                }
                else if ((c == 'n' && i + 1 < length && (char.IsDigit(formula[i + 1]) || formula[i + 1] == 'u' || formula[i + 1] == parseDecimalSeparator))
                    || char.IsDigit(c) || c == parseDecimalSeparator || (c == '-' && i == 0 && length > 1 && char.IsDigit(formula[1])))
                {
                    bool negative = c == '-' || (c == 'n' && formula[i + 1] == 'u');
                    i += c == 'n' ? (negative ? 2 : 1) : (c == '-' ? 1 : 0);
                    string number = ReadNumber(formula, ref i);
                    stack.Push(negative ? "-" + number : number);
                }
                else if (c == 'q' && formula.IndexOf('[', i) > i)
                {
                    int open = formula.IndexOf('[', i);
                    i = FindClose(formula, open, '[', ']');
                    // The name lies between the 'q' and '['; the text inside the brackets goes to
                    // the function unparsed.
                    stack.Push(CallFunction(formula.Substring(start + 1, open - start - 1), formula.Substring(open + 1, Math.Min(i, length) - open - 1)));
                    i++;
                }
                else if (c == '!' || IsUpper(c) || c == '$')
                {
                    // The sheet token is skipped by jumping past its closing '!'.
                    if (c == '!')
                        i = formula.IndexOf('!', i + 1) + 1;
                    ReadCellPart(formula, ref i);
                    if (i < length - 1 && formula[i] == ':')
                    {
                        i++;
                        ReadCellPart(formula, ref i);
                    }
                    string reference = formula.Substring(start, i - start);
                    // TRUE and FALSE also pass through this branch because they start with capital
                    // letters; other words that are not references give #NAME?.
                    stack.Push(reference == TRUEVALUESTR || reference == FALSEVALUESTR ? reference
                        : IsCellReference(reference) ? AsOperand(GetValueFromArg(reference)) : ErrorStrings[5]);
                }
                else if (c == '#')
                {
                    string error = ErrorStrings.Find(e => string.CompareOrdinal(formula, i, e, 0, e.Length) == 0);
                    if (error == null)
                        throw new ArgumentException(FormulaErrorStrings[bad_formula]);
                    stack.Push(error);
                    i += error.Length;
                }
                else if (Array.IndexOf(tokens, c) > -1 && stack.Count > 1)
                {
                    string right = stack.Pop();
                    stack.Push(Operate(c, stack.Pop(), right));
                    i++;
                }
                else
                {
                    ExceptionThrown = true;
                    if (RethrowLibraryComputationExceptions)
                        throw new ArgumentException(FormulaErrorStrings[bad_formula]);
                    return ErrorStrings[1];
                }
            }
            // An empty formula gives empty text, and only the top value is returned.
            return stack.Count == 0 ? string.Empty : stack.Pop();
        }

        private static void ReadCellPart(string text, ref int i)
        {
            while (i < text.Length && (IsUpper(text[i]) || text[i] == '$'))
                i++;
            while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '$'))
                i++;
        }

        private string CallFunction(string name, string args)
        {
            Func<string, string> function;
            // An unknown function gives #NAME?, while computeFunctionLevel tracks how deeply calls
            // are nested.
            if (!LibraryFunctions.TryGetValue(name, out function))
                return ErrorStrings[5];
            computeFunctionLevel++;
            try
            {
                // AsOperand quotes text results so they can be pushed back onto ComputedValue's
                // stack.
                return AsOperand(function(args));
            }
            catch (Exception)
            {
                ExceptionThrown = true;
                if (RethrowLibraryComputationExceptions)
                    throw;
                return ErrorStrings[1];
            }
            finally
            {
                computeFunctionLevel--;
            }
        }

        /// <summary>Quotes a value that is text, leaving numbers, logicals, errors and lists as they are.</summary>
        private string AsOperand(string value)
        {
            double number;
            if (value == null)
                return string.Empty;
            if (value.Length == 0 || value[0] == TIC[0] || value[0] == BMARKER || value[0] == '{' || value == TRUEVALUESTR || value == FALSEVALUESTR
                || ErrorStrings.Contains(value) || double.TryParse(value, NumberStyles.Any, null, out number))
                return value;
            // For example, abc becomes "abc" and a"b becomes "a""b".
            return TIC + value.Replace(TIC, TIC + TIC) + TIC;
        }

        private static bool ToNumber(string value, out double number)
        {
            // Empty text counts as 0, TRUE as 1 and FALSE as 0, and quoted numeric text counts as
            // its number, so "5" gives 5.
            number = value == TRUEVALUESTR ? 1 : 0;
            return value.Length == 0 || value == TRUEVALUESTR || value == FALSEVALUESTR || double.TryParse(StripTics(value), NumberStyles.Any, null, out number);
        }

        private string Operate(char op, string left, string right)
        {
            // When both sides hold errors, the left error is returned.
            if (ErrorStrings.Contains(left))
                return left;
            if (ErrorStrings.Contains(right))
                return right;
            if (op == '&')
                return TIC + (StripTics(left) + StripTics(right)).Replace(TIC, TIC + TIC) + TIC;
            double x, y;
            // The non-short-circuit & makes both sides parse, so x and y are always set.
            bool numbers = ToNumber(left, out x) & ToNumber(right, out y);
            if (Array.IndexOf(logicalOperators, op) > -1)
            {
                // The comparison is numeric only when both sides are numbers; otherwise the text
                // is compared ignoring case, so "a"="A" is TRUE.
                int order = numbers ? x.CompareTo(y) : string.Compare(StripTics(left), StripTics(right), StringComparison.OrdinalIgnoreCase);
                bool result = op == '<' ? order < 0 : op == '>' ? order > 0 : op == '=' ? order == 0
                    : op == '\u2264' ? order <= 0 : op == '\u2265' ? order >= 0 : order != 0;
                return result ? TRUEVALUESTR : FALSEVALUESTR;
            }
            if (!numbers)
                return ErrorStrings[1];
            // This is #DIV/0!.
            if (op == '/' && y == 0)
                return ErrorStrings[3];
            // Any other operator reaching here is '^', so it falls through to Math.Pow; the result
            // is formatted in the current culture.
            return (op == '+' ? x + y : op == '-' ? x - y : op == '*' ? x * y : op == '/' ? x / y : Math.Pow(x, y)).ToString();
        }
        #endregion
    }
}
