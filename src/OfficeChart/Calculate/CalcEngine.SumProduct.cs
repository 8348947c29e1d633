/*
 * Evaluates SUMPRODUCT and a group of text, formatting and reference worksheet functions on
 * argument strings. ComputeSumProduct keeps one vector of products that starts as all ones. Each
 * range, array literal or list multiplies into that vector element by element, and the first such
 * argument fixes the vector's length. The final result is the sum of the elements. Ranges that
 * carry operators go to PerformLogicalOperation or PerformArithmeticCalculation. These evaluate
 * the expression cell by cell through GetValueFromArg, join the results into TIC-wrapped,
 * semicolon-separated lists and pass the text to performMultiplication, which shares the same
 * vector and count through ref parameters. Argument text with no references takes the
 * PerformSumproductArithmetic path instead. The shared exteriorFormula flag is cleared as soon as
 * a braced array literal has been consumed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Syncfusion.OfficeChart.Calculate
{
    internal partial class CalcEngine : IDisposable
    {
        #region Computation Methods

        /// <summary>
        /// To Perform the logical operations in the formula
        /// </summary>
        /// <param name="tempr"></param>
        /// <param name="indexValue"></param>
        /// <param name="count"></param>
        /// <param name="vector"></param>
        /// <param name="errorString"></param>
        private void PerformLogicalOperation(string tempr, ref bool indexValue, ref int count, ref double[] vector, ref string errorString)
        {
            // Builds up the partial results of earlier passes as TIC-wrapped lists, each followed
            // by the argument separator. A later pass can split this text back into operand lists.
            // On the final pass it holds only the bare result list that goes to
            // performMultiplication.
            string rangeStr = string.Empty;
            // Collects the results of the current pass, each followed by ';'. It is emptied at the
            // end of every pass.
            string rangeresult = string.Empty;
            // Each pass reads one operand group: a reference, an optional second reference, an
            // optional array literal or quoted string, and the operator text after it. The for
            // increment then steps past the character where the pass stopped.
            for (int stringPos = 0; stringPos <= tempr.Length - 1; stringPos++)
            {
                string str2 = string.Empty;
                string str3 = string.Empty;
                string[] safeArgArr = null;
                string logicalOperatorStr = string.Empty;
                string stringValue = string.Empty;
                // Reads a reference made of digits, ':', '!' and uppercase letters. An uppercase
                // letter after the first position is taken only when the previous character is not
                // a digit, so reading stops where a second reference such as the B in A1B1 begins,
                // while A1:B3 is read whole.
                while (stringPos != tempr.Length && char.IsDigit(tempr[stringPos]) | tempr[stringPos] == ':' | tempr[stringPos] == '!' | (stringPos != 0 && IsUpper(tempr[stringPos]) && !char.IsDigit(tempr[stringPos - 1])) | (stringPos == 0 && IsUpper(tempr[stringPos])))
                {
                    str2 += tempr[stringPos++];
                }

                // A first reference with no colon may be followed straight away by another
                // reference. This loop accepts an uppercase letter after a digit, so in A1B1 it
                // reads B1 into str3.
                if (!str2.Contains(":"))
                {
                    while (stringPos != tempr.Length && char.IsDigit(tempr[stringPos]) | tempr[stringPos] == ':' | tempr[stringPos] == '!' | (stringPos != 0 && IsUpper(tempr[stringPos])) | (stringPos == 0 && IsUpper(tempr[stringPos])))
                    {
                        str3 += tempr[stringPos++];
                    }
                }

                // A '{' while exteriorFormula is set marks an inline array. The text from just
                // after the brace is taken up to the closing brace's position in tempr and split
                // on ';' into the operand list. The flag is then cleared so no later segment is
                // read as an array literal.
                if (exteriorFormula && tempr[stringPos] == '{')
                {
                    stringPos++;
                    str2 = tempr.Substring(stringPos, (tempr.IndexOf("}") - 1));
                    stringPos += tempr.IndexOf("}");
                    safeArgArr = str2.Split(new[] { ';' });
                    exteriorFormula = false;
                }

                // A quoted literal is copied into stringValue together with both of its quote
                // characters.
                if (stringPos != tempr.Length && tempr[stringPos] == '\"')
                {
                    stringValue += tempr[stringPos++];
                    while (stringPos != tempr.Length && tempr[stringPos] != '\"')
                    {
                        stringValue += tempr[stringPos++];
                    }

                    stringValue += tempr[stringPos++];
                }

                // Copies the operator and operand text after the reference into stringValue.
                // Uppercase letters, digits, the 'n' number marker and the decimal separator are
                // always taken. Any other character is taken only when it is in logicalOperators
                // and directly follows a digit, so a character such as '>' in "A1:A3>2" is kept
                // only when a digit sits before it.
                while (stringPos != tempr.Length)
                {
                    if (!IsUpper(tempr[stringPos]) & !char.IsDigit(tempr[stringPos]) && tempr[stringPos] != 'n' && tempr[stringPos] != parseDecimalSeparator)
                    {
                        char c = tempr[stringPos];
                        if (!(c.ToString().IndexOfAny(logicalOperators) > -1) || !char.IsDigit(tempr[stringPos - 1]))
                        {
                            break;
                        }
                    }

                    stringValue += tempr[stringPos++];
                }

                // If reading stopped on one of the tokens characters, that character is added to
                // stringValue. stringPos is not advanced, so the loop increment moves past it.
                foreach (char ch in tokens)
                {
                    if (stringPos != tempr.Length && tempr[stringPos] == ch)
                    {
                        stringValue += tempr[stringPos];

                        break;
                    }
                }

                // The operand list comes from the first reference when it is a range, and
                // otherwise from the second. An array literal already read is kept, because
                // safeArgArr is no longer null.
                if (safeArgArr == null && IsRange(str2))
                {
                    safeArgArr = GetCellsFromArgs(str2);
                }
                else if (safeArgArr == null && IsRange(str3))
                {
                    safeArgArr = GetCellsFromArgs(str3);
                }
                else if (str2 != string.Empty && !IsRange(str2) && (str3 != string.Empty && !IsRange(str3)))
                {
                    str2 += str3;
                    str3 = string.Empty;
                    if (str3 == string.Empty)
                    {
                        while (stringPos != tempr.Length && char.IsDigit(tempr[stringPos]) | tempr[stringPos] == ':' | tempr[stringPos] == '!' | (stringPos != 0 && IsUpper(tempr[stringPos])) | (stringPos == 0 && IsUpper(tempr[stringPos])))
                        {
                            str3 += tempr[stringPos++];
                        }

                        if (safeArgArr == null && IsRange(str3))
                        {
                            safeArgArr = GetCellsFromArgs(str3);
                        }
                    }

                    string text = string.Empty;
                    string arg2 = string.Empty;
                    string str10 = string.Empty;
                    string text2 = string.Empty;
                    int num4 = 0;
                    // Splits the joined reference text back into its two cell references. The
                    // first loop stops where a letter follows a digit, the second reads the rest,
                    // and the increment skips one separating character.
                    while (num4 <= str2.Length - 1)
                    {
                        while (num4 != str2.Length && char.IsDigit(str2[num4]) | (num4 != 0 && IsUpper(str2[num4]) && !char.IsDigit(str2[num4 - 1])) | (num4 == 0 && IsUpper(str2[num4])))
                        {
                            text += str2[num4++];
                        }

                        while (num4 != str2.Length && char.IsDigit(str2[num4]) | (num4 != 0 && IsUpper(str2[num4])) | (num4 == 0 && IsUpper(str2[num4])))
                        {
                            arg2 += str2[num4++];
                        }

                        num4++;
                    }

                    // Both references and the operator text are wrapped in BMARKER so
                    // GetValueFromArg evaluates them as one expression. The result then replaces
                    // str2 as a scalar operand.
                    str10 = GetValueFromArg(BMARKER.ToString() + text + arg2 + stringValue + BMARKER);
                    // text2 is empty at this point, so stringValue is reduced to the token
                    // character alone and carries only the operator into the range step below.
                    foreach (char ch2 in tokens)
                    {
                        if (stringPos != tempr.Length && tempr[stringPos] == ch2)
                        {
                            stringValue = text2 + tempr[stringPos];

                            break;
                        }
                    }

                    str2 = str10;
                }

                int num5 = 0;
                // With no reference in this pass but results from earlier passes, the first two
                // stored lists are split apart and combined pair by pair with the operator text.
                // Lists of different lengths produce nothing. The stored text is then cleared.
                if (str2 == string.Empty && rangeStr != string.Empty)
                {
                    string[] arg = SplitArgsPreservingQuotedCommas(rangeStr);
                    string[] arg2 = arg[0].Replace(TIC, string.Empty).Split(new[] { ';' });
                    string[] resultArr = arg[1].Replace(TIC, string.Empty).Split(new[] { ';' });
                    if (arg2.Length == resultArr.Length)
                    {
                        num5 = 0;
                        while (num5 <= arg2.Length - 1)
                        {
                            if (num5 + 1 <= arg2.Length)
                            {
                                logicalOperatorStr = GetValueFromArg(BMARKER.ToString() + arg2[num5] + resultArr[num5] + stringValue + BMARKER);
                            }

                            rangeresult = rangeresult + logicalOperatorStr + ";";
                            num5++;
                        }
                    }

                    rangeStr = string.Empty;
                }
                else if (str2 != string.Empty && str3 != string.Empty)
                {
                    num5 = 0;
                    while (num5 <= safeArgArr.Length - 1)
                    {
                        logicalOperatorStr = GetValueFromArg(BMARKER.ToString() + str2 + safeArgArr[num5] + stringValue + BMARKER);
                        rangeresult = rangeresult + logicalOperatorStr + ";";
                        num5++;
                    }
                }
                else if (str2 != string.Empty && rangeStr != string.Empty && stringValue != string.Empty && str3 != string.Empty)
                {
                    string[] first = SplitArgsPreservingQuotedCommas(rangeStr);
                    string[] second = first[0].Replace(TIC, string.Empty).Split(new[] { ';' });
                    if (second.Length == safeArgArr.Length)
                    {
                        num5 = 0;
                        while (num5 <= safeArgArr.Length - 1)
                        {
                            logicalOperatorStr = GetValueFromArg(BMARKER.ToString() + second[num5] + safeArgArr[num5] + stringValue + BMARKER);
                            rangeresult = rangeresult + logicalOperatorStr + ";";
                            num5++;
                        }
                    }

                    rangeStr = string.Empty;
                    stringPos--;
                }
                else
                {
                    // A lone range: each cell is evaluated with the trailing operator text, for
                    // example every cell of A1:A3 against ">2".
                    num5 = 0;
                    while (num5 <= safeArgArr.Length - 1)
                    {
                        logicalOperatorStr = GetValueFromArg(BMARKER.ToString() + safeArgArr[num5] + stringValue + BMARKER);
                        rangeresult = rangeresult + logicalOperatorStr + ";";
                        num5++;
                    }
                }

                // When the pass ended on the last character, the result list without its trailing
                // ';' becomes the whole output. Otherwise it is wrapped in TIC and followed by the
                // argument separator so a later pass can split it from the other lists.
                if (stringPos == tempr.Length - 1)
                {
                    rangeStr = rangeresult.Remove(rangeresult.Length - 1);
                }
                else
                {
                    rangeresult = rangeresult.Remove(rangeresult.Length - 1);
                    rangeStr = rangeStr + TIC + rangeresult + TIC + parseArgumentSeparator;
                }

                rangeresult = string.Empty;
            }

            // The collected result list multiplies into the shared vector, so a logical result
            // list weights the other SUMPRODUCT arguments.
            performMultiplication(rangeStr, ref indexValue, ref count, ref vector, ref errorString);
        }

        /// <summary>
        /// Operate arithimetic operations
        /// </summary>
        /// <param name="range"></param>
        /// <param name="indexValue"></param>
        /// <param name="count"></param>
        /// <param name="vector"></param>
        /// <param name="errorString"></param>

        private void PerformArithmeticCalculation(string range, ref bool indexValue, ref int count, ref double[] vector, ref string errorString)
        {
            // Holds the sheet-qualified ranges that have been read but not yet combined with an
            // operator. It works like a stack: the newest range is last.
            List<string> safeArgLSt = new List<string>();
            string rangeStr = string.Empty;
            string rangeResultStr = string.Empty;
            for (int rangePos = 0; rangePos <= range.Length - 1; rangePos++)
            {
                string stringArg = string.Empty;
                string cellResult = string.Empty;
                string logicalOperStr = string.Empty;
                // A '!' opens a sheet token. Everything up to and including the next '!' is kept,
                // followed by the reference characters (digits, ':' and uppercase letters not
                // following a digit), so text such as !1!A1:A3 is read as one range argument.
                if (range[rangePos] == '!')
                {
                    stringArg = range[rangePos].ToString();
                    rangePos++;
                    while (range[rangePos] != '!')
                    {
                        stringArg += range[rangePos];
                        rangePos++;
                    }

                    stringArg += range[rangePos];
                    rangePos++;
                    while (rangePos != range.Length && char.IsDigit(range[rangePos]) | range[rangePos] == ':' | (rangePos != 0 && IsUpper(range[rangePos]) && !char.IsDigit(range[rangePos - 1])) | (rangePos == 0 && IsUpper(range[rangePos])))
                    {
                        stringArg += range[rangePos++];
                    }

                    bool isArgument = true;
                    // Decides whether the range just read is an operand to keep. It is dropped
                    // when the formula has at most one ':' or the next character is neither '!'
                    // nor a token, unless that character is the 'n' marker or a logical operator.
                    if (range.IndexOf(":") == range.LastIndexOf(":") || (range[rangePos] != '!' && !(range[rangePos].ToString().IndexOfAny(tokens) > -1)))
                    {
                        if (range[rangePos] != 'n')
                        {
                            char c = range[rangePos];
                            if (!(c.ToString().IndexOfAny(logicalOperators) > -1))
                            {
                                isArgument = false;
                            }
                        }
                    }

                    if (isArgument)
                    {
                        safeArgLSt.Add(stringArg);
                        // Stepping back cancels the loop increment. The character after the range,
                        // an operator or the next '!', is then examined on the next iteration.
                        rangePos--;

                        continue;
                    }
                }
                else
                {
                    // Outside a range, only a character found in tokens becomes the operator. A
                    // logical operator character passes the first test but is not recorded.
                    char cha = range[rangePos];
                    if (cha.ToString().IndexOfAny(tokens) > -1 || cha.ToString().IndexOfAny(logicalOperators) > -1)
                    {
                        foreach (char ch in tokens)
                        {
                            if (rangePos != range.Length && range[rangePos] == ch)
                            {
                                logicalOperStr += range[rangePos];
                                break;
                            }
                        }
                    }
                }

                // With two or more collected ranges, the two most recent ranges are combined
                // cell by cell with the operator and then both are removed from the list.
                if (safeArgLSt.Count > 1 && logicalOperStr != string.Empty)
                {
                    // The newest range is written first, then the older one, then the operator.
                    // Both are evaluated as one BMARKER-wrapped expression per cell pair. Ranges
                    // of different sizes add nothing before both are removed.
                    int cellIndex = 0;
                    string[] arg1Cells = GetCellsFromArgs(safeArgLSt[safeArgLSt.Count - 1]);
                    string[] arg2Cells = GetCellsFromArgs(safeArgLSt[safeArgLSt.Count - 2]);

                    if (arg1Cells.Length == arg2Cells.Length)
                    {
                        cellIndex = 0;
                        while (cellIndex <= arg1Cells.Length - 1)
                        {
                            if (cellIndex + 1 <= arg1Cells.Length)
                            {
                                cellResult = GetValueFromArg(BMARKER.ToString() + arg1Cells[cellIndex] + arg2Cells[cellIndex] + logicalOperStr + BMARKER);
                            }

                            rangeResultStr = rangeResultStr + cellResult + ";";
                            cellIndex++;
                        }
                    }

                    safeArgLSt.RemoveAt(safeArgLSt.Count - 2);
                    safeArgLSt.RemoveAt(safeArgLSt.Count - 1);
                }
                else if (safeArgLSt.Count > 0 && logicalOperStr != string.Empty && rangeStr != string.Empty)
                {
                    int cellIndex = 0;
                    string[] arg1Cells = GetCellsFromArgs(safeArgLSt[safeArgLSt.Count - 1]);
                    string[] arg2Cells = rangeStr.Replace(TIC, string.Empty).Split(new[] { ';' });
                    if (arg1Cells.Length == arg2Cells.Length)
                    {
                        cellIndex = 0;
                        while (cellIndex <= arg1Cells.Length - 1)
                        {
                            bool isDouble = false;
                            double z;
                            // Numeric list values get the 'n' marker so GetValueFromArg reads them
                            // as numbers. A negative value loses its minus sign and is marked "nu"
                            // instead, so -2 becomes nu2.
                            if (double.TryParse(arg2Cells[cellIndex].ToString(), out z))
                            {
                                isDouble = true;
                            }

                            if (isDouble)
                            {
                                if (cellIndex + 1 <= arg1Cells.Length)
                                {
                                    if (arg2Cells[cellIndex].ToString().StartsWith('-'.ToString()))
                                    {
                                        cellResult = GetValueFromArg(BMARKER.ToString() + GetValueFromArg(arg1Cells[cellIndex]) + "nu" + arg2Cells[cellIndex].Replace("-", string.Empty) + logicalOperStr + BMARKER);
                                    }
                                    else
                                    {
                                        cellResult = GetValueFromArg(BMARKER.ToString() + GetValueFromArg(arg1Cells[cellIndex]) + "n" + Parse(arg2Cells[cellIndex]) + logicalOperStr + BMARKER);
                                    }
                                }
                            }
                            else if (cellIndex + 1 <= arg1Cells.Length)
                            {
                                // A non-numeric list value, such as a boolean result, is joined to
                                // the evaluated cell without a marker.
                                cellResult = GetValueFromArg(BMARKER.ToString() + GetValueFromArg(arg1Cells[cellIndex]) + arg2Cells[cellIndex] + logicalOperStr + BMARKER);
                            }

                            rangeResultStr = rangeResultStr + cellResult + ";";
                            cellIndex++;
                        }
                    }

                    safeArgLSt.RemoveAt(safeArgLSt.Count - 1);
                    rangeStr = string.Empty;
                }

                // At the end of the input the bare result list becomes the output. Otherwise it is
                // wrapped in TIC and appended so the next operator can use it through the branch
                // above.
                if (rangePos == range.Length)
                {
                    rangeStr = rangeResultStr.Remove(rangeResultStr.Length - 1);
                }
                else
                {
                    rangeResultStr = rangeResultStr.Remove(rangeResultStr.Length - 1);
                    rangeStr = rangeStr + TIC + rangeResultStr + TIC;
                }

                rangeResultStr = string.Empty;
            }

            // The combined list multiplies into the shared SUMPRODUCT vector in the same way as a
            // literal array argument.
            performMultiplication(rangeStr, ref indexValue, ref count, ref vector, ref errorString);
        }


        /// <summary>
        /// Operate Sumproduct arithmetic
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        private string PerformSumproductArithmetic(string range)
        {
            double result = 0;
            string[] array = null;
            // Breaks the input into TIC-delimited items. Items that contain ';' are operand lists
            // and items with a token character are operators, in the order list, list, operator.
            array = range.Split(new[] { TIC }, StringSplitOptions.RemoveEmptyEntries);
            string intermediateResult = string.Empty;
            // Tracks the index in array of the item last handled. It is advanced by both lists and
            // operators, so at an operator array[ilist] is the list just before it.
            int ilist = -1;
            string operat = string.Empty;
            string oper = string.Empty;
            if (array.Length > 1)
            {
                foreach (string val in array)
                {
                    if (val.Contains(";"))
                    {
                        ilist++;
                    }
                    else if (val.IndexOfAny(tokens) > -1)
                    {
                        string[] safeArgArray2 = null;
                        string[] safeArgArray1 = null;
                        // The first operator combines the two lists that precede it. A later
                        // operator uses the running result in oper as its first operand.
                        if (oper != string.Empty)
                        {
                            safeArgArray1 = oper.Replace(TIC, string.Empty).Split(new[] { ';' });
                            safeArgArray2 = array[ilist].Replace(TIC, string.Empty).Split(new[] { ';' });
                        }
                        else
                        {
                            safeArgArray2 = array[ilist].Replace(TIC, string.Empty).Split(new[] { ';' });
                            safeArgArray1 = array[ilist - 1].Replace(TIC, string.Empty).Split(new[] { ';' });
                        }

                        ilist++;
                        operat = val;
                        if (safeArgArray1.Length == safeArgArray2.Length)
                        {
                            for (int num4 = 0; num4 <= safeArgArray1.Length - 1; num4++)
                            {
                                // Each pair is evaluated as an 'n'-marked number, a second
                                // 'n'-marked number and then the operator. For example, lists 1;2
                                // and 3;4 with '*' give one result per pair, joined by ';' in
                                // oper.
                                intermediateResult = GetValueFromArg(BMARKER.ToString() + 'n' + safeArgArray1[num4] + 'n' + safeArgArray2[num4] + operat + BMARKER);
                                oper = oper + intermediateResult + ";";
                            }

                            oper = oper.Substring(0, oper.Length - 1);
                        }

                        // Only after the operator that is the last item are the pairwise results
                        // summed. Entries that do not parse as numbers are skipped.
                        if (ilist == array.Length - 1)
                        {
                            safeArgArray1 = oper.Replace(TIC, string.Empty).Split(new[] { ';' });
                            for (int num5 = 0; num5 < safeArgArray1.Length; num5++)
                            {
                                double value;
                                if (double.TryParse(safeArgArray1[num5], out value))
                                {
                                    result += value;
                                }
                            }
                        }
                    }
                }
            }
            else if (array.Length == 1 && array[0].Contains(";") && array[0].IndexOfAny(tokens) == -1)
            {
                foreach (string val in array[0].Split(new[] { ';' }))
                {
                    double value;
                    if (double.TryParse(val, out value))
                    {
                        result += value;
                    }
                }
            }

            return result.ToString();
        }


        /// <summary>
        /// Operates Sumproducts
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        public string ComputeSumProduct(string range)
        {
            double result = 0;
            int count = 0;
            double floatvalue;
            bool indexValue = false;
            double[] vector = null;
            bool hasScalar = false;
            string[] safeArgArr = null;
            // Input with no argument separator, no sheet mark and no range colon has only literal
            // lists and operators. The markers are removed and it is evaluated arithmetically.
            if (!range.Contains(parseArgumentSeparator.ToString()))
            {
                if (!range.Contains('!'.ToString()) && !range.Contains(":"))
                {
                    range = range.Replace(BMARKER.ToString(), string.Empty);
                    return PerformSumproductArithmetic(range);
                }
            }

            // TIC-delimited input is split on TIC. Entries that are only the argument separator
            // are dropped, and a separator in front of a cell reference is stripped so the
            // reference can be resolved.
            if (range.Contains(TIC) && (range.StartsWith(TIC) | range.EndsWith(TIC)))
            {
                safeArgArr = range.Split(new[] { TIC }, StringSplitOptions.RemoveEmptyEntries);
                for (int indexer = 0; indexer < safeArgArr.Length; indexer++)
                {
                    if (safeArgArr[indexer] == parseArgumentSeparator.ToString())
                    {
                        List<string> safeArgList = new List<string>(safeArgArr);
                        safeArgList.Remove(safeArgArr[indexer]);
                        safeArgArr = safeArgList.ToArray();
                    }
                    else if (safeArgArr[indexer].StartsWith(parseArgumentSeparator.ToString()) && IsCellReference(safeArgArr[indexer].Replace(parseArgumentSeparator.ToString(), string.Empty)))
                    {
                        safeArgArr[indexer] = safeArgArr[indexer].Replace(parseArgumentSeparator.ToString(), string.Empty);
                    }
                }
            }
            else
            {
                safeArgArr = SplitArgsPreservingQuotedCommas(range);
            }

            // Each argument is handled as one of three kinds: an expression containing ranges, a
            // plain range, or an array literal, list or scalar.
            foreach (string str2 in safeArgArr)
            {
                string tempString = string.Empty;
                if (str2.IndexOf(':') > -1 && !IsCellReference(str2))
                {
                    string str4 = str2.Replace(BMARKER.ToString(), string.Empty);
                    string[] strArray3 = str4.Split(tokens, StringSplitOptions.RemoveEmptyEntries);
                    // More than one colon means several ranges. flag2 ends up reflecting only the
                    // last token-separated piece. When that piece holds two ranges, the arithmetic
                    // path is used; otherwise the logical one.
                    if (str4.Contains(":") && str4.IndexOf(":") != str4.LastIndexOf(":"))
                    {
                        bool flag2 = false;
                        foreach (string str5 in strArray3)
                        {
                            if (str5.Contains(":") && str5.IndexOf(":") != str5.LastIndexOf(":"))
                            {
                                flag2 = true;

                                continue;
                            }

                            flag2 = false;
                        }

                        if (flag2)
                        {
                            PerformArithmeticCalculation(str4, ref indexValue, ref count, ref vector, ref tempString);
                            flag2 = false;
                        }
                        else
                        {
                            PerformLogicalOperation(str4, ref indexValue, ref count, ref vector, ref tempString);
                            // A non-empty error string from the helper ends the computation and is
                            // returned as the result.
                            if (tempString != string.Empty)
                            {
                                return tempString;
                            }
                        }
                    }
                    else
                    {
                        PerformLogicalOperation(str4, ref indexValue, ref count, ref vector, ref tempString);
                        if (tempString != string.Empty)
                        {
                            return tempString;
                        }
                    }
                }
                else if (!str2.StartsWith(TIC) && str2.IndexOf(':') > -1)
                {
                    int index = str2.IndexOf(":");
                    int firstcellrow = RowIndex(str2.Substring(0, index));
                    int lastcellrow = RowIndex(str2.Substring(index + 1));
                    bool bothaveRowindex = !firstcellrow.Equals(-1) || lastcellrow.Equals(-1);
                    if (!bothaveRowindex.Equals(firstcellrow.Equals(-1) || !lastcellrow.Equals(-1)))
                    {
                        return ErrorStrings[5];
                    }

                    // Row or column parts missing from the reference come back as -1.
                    int firstcellcol = ColIndex(str2.Substring(0, index));
                    int lastcellcol = ColIndex(str2.Substring(index + 1));

                    // When the grid exposes sheet bounds, a missing row or column is replaced by
                    // the sheet's first or last used one. A whole-column range such as A:A then
                    // covers the used rows.
                    if (grid is ISheetData)
                    {
                        if (firstcellrow == -1 && grid is ISheetData)
                        {
                            firstcellrow = ((ISheetData)grid).GetFirstRow();
                        }

                        if (firstcellcol == -1 && grid is ISheetData)
                        {
                            firstcellcol = ((ISheetData)grid).GetFirstColumn();
                        }

                        if (lastcellrow == -1 && grid is ISheetData)
                        {
                            lastcellrow = ((ISheetData)grid).GetLastRow();
                        }

                        if (lastcellcol == -1 && grid is ISheetData)
                        {
                            lastcellcol = ((ISheetData)grid).GetLastColumn();
                        }
                    }

                    // Every range must have as many cells as the vector made by the first
                    // argument. For example, A1:A3 followed by B1:B4 (3 against 4 cells) returns
                    // an error, or throws when exceptions are rethrown.
                    if (vector != null && count != (lastcellrow - firstcellrow + 1) * (lastcellcol - firstcellcol + 1))
                    {
                        if (RethrowLibraryComputationExceptions)
                        {
                            throw new ArgumentException(FormulaErrorStrings[bad_formula]);
                        }

                        return ErrorStrings[1];
                    }

                    if (vector == null)
                    {
                        // The first array-like argument sets the size, rows times columns: A1:B3
                        // gives 3 × 2 = 6 elements, all set to 1.0 so the first multiplication
                        // keeps the cell values.
                        count = (lastcellrow - firstcellrow + 1) * (lastcellcol - firstcellcol + 1);
                        vector = new double[count];
                        for (int index1 = 0; index1 < count; index1++)
                        {
                            vector[index1] = 1.0;
                        }
                    }

                    GridSheetFamilyItem parentSheet = GetSheetFamilyItem(grid);
                    string token = GetSheetTokenFromReference(str2);
                    // A sheet token in the reference selects that sheet's data through the
                    // family's token map. No token means the current grid.
                    ICalcData parentObject = token == null || token == string.Empty ? grid : (ICalcData)parentSheet.TokenToParentObject[token];
                    int index2 = 0;
                    // Cells are visited row by row, left to right, so index2 pairs this range's
                    // cells with the same positions in every other range of equal shape.
                    for (int currentrow = firstcellrow; currentrow <= lastcellrow; currentrow++)
                    {
                        for (int currentcol = firstcellcol; currentcol <= lastcellcol; currentcol++)
                        {
                            // A numeric cell multiplies its element and a boolean cell multiplies
                            // it by 1 or 0. Any other value sets the element to 0, so that
                            // position adds nothing to the sum.
                            if (double.TryParse(GetValueFromParentObject(parentObject, currentrow, currentcol).Replace(TIC, string.Empty), NumberStyles.Any, null, out floatvalue))
                            {
                                vector[index2] = vector[index2] * floatvalue;
                            }
                            else if (bool.TryParse(GetValueFromParentObject(parentObject, currentrow, currentcol).Replace(TIC, string.Empty), out indexValue))
                            {
                                vector[index2] = vector[index2] * Convert.ToDouble(indexValue);
                            }
                            else
                            {
                                vector[index2] = 0;
                            }

                            ++index2;
                        }
                    }
                }
                else
                {
                    // Array literals and lists are passed to performMultiplication. Braces are
                    // removed only while exteriorFormula is set, and the flag is then cleared.
                    if (str2.Contains(parseArgumentSeparator.ToString()) || str2.Contains(";") || str2.Contains("{"))
                    {
                        string atemp2 = str2.Replace(BMARKER.ToString(), string.Empty);
                        if (exteriorFormula)
                        {
                            atemp2 = atemp2.Replace("{", string.Empty).Replace("}", string.Empty);
                            exteriorFormula = false;
                        }

                        performMultiplication(atemp2, ref indexValue, ref count, ref vector, ref tempString);

                        if (tempString != string.Empty)
                        {
                            return tempString;
                        }

                        continue;
                    }

                    // The argument is treated as a single scalar and evaluated on its own.
                    string value = GetValueFromArg(str2);

                    if (double.TryParse(value.Replace(TIC, string.Empty), out floatvalue))
                    {
                        // Standalone scalar arguments are multiplied together; the first value
                        // replaces the zero start instead of multiplying it.
                        if (!hasScalar)
                        {
                            result = floatvalue;
                            hasScalar = true;
                        }
                        else
                        {
                            result *= floatvalue;
                        }
                    }
                    else
                    {
                        // An error value from the argument passes through unchanged. Any other
                        // non-numeric scalar gives ErrorStrings[1], or throws when exceptions are
                        // rethrown.
                        if (ErrorStrings.Contains(value))
                        {
                            return value;
                        }

                        if (RethrowLibraryComputationExceptions)
                        {
                            throw new ArgumentException(FormulaErrorStrings[bad_formula]);
                        }

                        return ErrorStrings[1];
                    }
                }
            }

            // The vector sum is added to the scalar product. For example, A1:A2 holding 4 and 5
            // plus the scalar 2 give 2 + 4 + 5 = 11. With no range or array only the scalar
            // product is returned.
            for (int index = 0; index < count; index++)
            {
                result += vector[index];
            }

            return result.ToString();
        }

        /// <summary>
        /// To Perform mutiplication operation and its sub-operation
        /// </summary>
        /// <param name="r"></param>
        /// <param name="indexValue"></param>
        /// <param name="count"></param>
        /// <param name="vector"></param>
        /// <param name="errorString"></param>
        internal void performMultiplication(string r, ref bool indexValue, ref int count, ref double[] vector, ref string errorString)
        {
            string[] array1 = null;
            string[] items = null;
            int itemIndex = 0;
            double result = 0;
            // Semicolons mark rows. The TIC quotes are removed, and the item buffer is sized as
            // rows times the number of pieces SplitArgsPreservingQuotedCommas finds in the first
            // row.
            if (r.Contains(";"))
            {
                array1 = SplitArguments(r.Replace(TIC, string.Empty), ';');
                items = new string[array1.Length * SplitArgsPreservingQuotedCommas(array1[0]).Length];
            }
            else if (r.Contains(","))
            {
                array1 = SplitArguments(r, ',');
                items = new string[array1.Length * SplitArgsPreservingQuotedCommas(array1[0]).Length];
            }
            else
            {
                // Without ';' or ',' the text is split as ordinary arguments, one element per
                // argument.
                array1 = SplitArgsPreservingQuotedCommas(r);
                items = new string[array1.Length];
            }

            for (int index = 0; index < array1.Length; index++)
            {
                int rowItemIndex = 0;
                // Comma-separated rows are flattened in order into items using a running index,
                // so a 2x3 array becomes six consecutive entries.
                if (array1[index].Contains(","))
                {
                    string[] rowItems = SplitArguments(array1[index], ',');
                    while (rowItemIndex != rowItems.Length)
                    {
                        items[itemIndex] = rowItems[rowItemIndex];
                        ++itemIndex;
                        ++rowItemIndex;
                    }
                }
                else
                {
                    // A row with no comma is stored at its own row position rather than at the
                    // running index.
                    items[index] = array1[index];
                }
            }

            array1 = items;
            // The element count must match the vector built by earlier arguments; on a mismatch
            // the error string is set and the elements are not applied.
            if (vector != null && count != array1.Length)
            {
                if (RethrowLibraryComputationExceptions)
                {
                    throw new ArgumentException(FormulaErrorStrings[bad_formula]);
                }

                errorString = ErrorStrings[1];
                return;
            }
            else if (vector == null)
            {
                count = array1.Length;
                vector = new double[count];
                for (int index = 0; index < count; index++)
                {
                    vector[index] = 1.0;
                }
            }

            // The same rules as for range cells apply: numbers multiply, booleans multiply by 1 or
            // 0, and anything else sets the element to 0.
            for (int index = 0; index < array1.Length; index++)
            {
                if (double.TryParse(array1[index], NumberStyles.Any, null, out result))
                {
                    vector[index] = vector[index] * result;
                }
                else if (bool.TryParse(array1[index], out indexValue))
                {
                    vector[index] = vector[index] * Convert.ToDouble(indexValue);
                }
                else
                {
                    vector[index] = 0;
                }
            }
        }
        #endregion

        /// <summary>
        /// Performs the Dollar function
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public string ComputeDollar(string args)
        {
            string[] argList = SplitArgsPreservingQuotedCommas(args);
            // DOLLAR takes one or two arguments. Empty input or more than two gives the
            // wrong-number-of-arguments error.
            if (argList.Length > 2 || string.IsNullOrEmpty(args))
            {
                if (RethrowLibraryComputationExceptions)
                {
                    throw new ArgumentException(FormulaErrorStrings[wrong_number_arguments]);
                }

                return FormulaErrorStrings[wrong_number_arguments];
            }

            string errorString = FormulaErrorStringCheck(args, FormulaArgumentType.Numbers);
            if (ErrorStrings.Contains(errorString))
            {
                return errorString;
            }

            string arguOne = argList[0];
            // Two decimal places are used when the second argument is omitted.
            string decimalsArg = "2";
            if (argList.GetLength(0) == 2)
            {
                decimalsArg = argList[1];
            }

            arguOne = GetValueFromArg(arguOne);
            // An empty value counts as 0 and a boolean becomes 1 or 0, so DOLLAR(TRUE) formats 1.
            arguOne = string.IsNullOrEmpty(arguOne) ? "0" : arguOne;
            bool boolValue;
            arguOne = bool.TryParse(arguOne, out boolValue) ? Convert.ToInt16(boolValue).ToString() : arguOne;
            decimalsArg = GetValueFromArg(decimalsArg);
            decimalsArg = string.IsNullOrEmpty(decimalsArg) ? "0" : decimalsArg;
            decimalsArg = bool.TryParse(decimalsArg, out boolValue) ? Convert.ToInt16(boolValue).ToString() : decimalsArg;

            double amount;
            // A non-numeric amount returns ErrorStrings[5], or throws with ErrorStrings[3] when
            // exceptions are rethrown.
            if (!double.TryParse(arguOne, NumberStyles.Any, null, out amount))
            {
                if (RethrowLibraryComputationExceptions)
                {
                    throw new ArgumentException(ErrorStrings[3]);
                }

                return ErrorStrings[5];
            }

            double decimals;
            // An unparsable decimals value falls back to 2 instead of failing.
            if (!double.TryParse(decimalsArg, NumberStyles.Any, null, out decimals))
            {
                decimals = 2d;
            }

            double d = 0;
            // A clone is edited so that setting the digit count does not change the shared
            // current-culture format.
            System.Globalization.NumberFormatInfo format = (System.Globalization.NumberFormatInfo)System.Globalization.CultureInfo.CurrentCulture.NumberFormat.Clone();
            // Positive decimals are truncated to an integer and round half away from zero: 12.345
            // with 1 gives 12.3, and 2.7 decimals act as 2.
            if (decimals > 0)
            {
                d = Math.Round(amount, (int)decimals, MidpointRounding.AwayFromZero);
                format.CurrencyDecimalDigits = (int)decimals;
            }
            else
            {
                // Zero or negative decimals round to a power of ten. With -2 the factor is 100, so
                // 1250 → 12.5 → 13 → 1300, shown with no decimals.
                double factor = Math.Pow(10.0, -decimals);
                d = (Math.Round(amount / factor, MidpointRounding.AwayFromZero)) * factor;
                format.CurrencyDecimalDigits = 0;
            }

            // The currency symbol, placement and group separator come from the current culture.
            return string.Format(format, "{0:C}", d);
        }

        /// <summary>
        /// Performs the fixed function
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public string ComputeFixed(string args)
        {
            string[] arr = SplitArgsPreservingQuotedCommas(args);
            string operand1 = arr[0];
            string operand2 = "2";
            string operand3 = "FALSE";
            // The number of decimals defaults to 2, and omitting the third argument means group
            // separators are kept.
            int length = arr.GetLength(0);
            if (length > 1)
            {
                operand2 = arr[1];
            }

            if (length > 2)
            {
                operand3 = arr[2];
            }

            operand1 = GetValueFromArg(operand1);
            operand2 = GetValueFromArg(operand2);
            operand3 = GetValueFromArg(operand3);

            double number;
            double decimals = 0;
            // An unparsable number is left at 0, which double.TryParse stores in its out argument
            // on failure.
            double.TryParse(operand1.Replace(TIC, string.Empty), NumberStyles.Any, null, out number);
            // One argument, or an empty second argument, uses 2 decimals.
            if (arr.Length == 1 || arr.Length > 1 && arr[1] == string.Empty)
            {
                decimals = 2;
            }
            else if (!double.TryParse(operand2.Replace(TIC, string.Empty), NumberStyles.Any, null, out decimals) && decimals == 0)
            {
                return ErrorStrings[1];
            }

            double noCommasValue;
            bool noCommas;
            // The third argument may be numeric, where any nonzero value removes separators, or
            // the TRUE and FALSE words in any letter case. Anything else returns "#NAME?".
            if (double.TryParse(operand3, NumberStyles.Any, null, out noCommasValue))
            {
                if (noCommasValue == 0)
                {
                    noCommas = false;
                }
                else
                {
                    noCommas = true;
                }
            }
            else if (operand3.ToUpper() == FALSEVALUESTR)
            {
                noCommas = false;
            }
            else if (operand3.ToUpper() == TRUEVALUESTR)
            {
                noCommas = true;
            }
            else
            {
                return "#NAME?";
            }

            System.Globalization.NumberFormatInfo format = (System.Globalization.NumberFormatInfo)System.Globalization.CultureInfo.CurrentCulture.NumberFormat.Clone();
            // Rounding follows the same rules as DOLLAR: positive decimals round places, and zero
            // or negative decimals round to tens, hundreds and so on.
            if (decimals > 0)
            {
                number = Math.Round(number, (int)decimals, MidpointRounding.AwayFromZero);
                format.NumberDecimalDigits = (int)decimals;
            }
            else
            {
                double factor = Math.Pow(10.0, -decimals);
                number = (Math.Round(number / factor, MidpointRounding.AwayFromZero)) * factor;
                format.NumberDecimalDigits = 0;
            }

            if (noCommas)
            {
                // With a comma group separator, 1234.567 and 1 decimal gives "1,234.6". When
                // separators are removed it gives "1234.6".
                format.NumberGroupSeparator = string.Empty;
            }

            return string.Format(format, "{0:N}", number);
        }

        /// <summary>
        /// Performs Choose function
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public string ComputeChoose(string arg)
        {
            // Parse for function args. Return error if none.
            string[] argList = SplitArgsPreservingQuotedCommas(arg);
            // CHOOSE needs an index and at least one value.
            if (argList.Length < 2)
            {
                return FormulaErrorStrings[wrong_number_arguments];
            }

            string argone = GetValueFromArg(argList[0]);
            int choosenum;
            // The index must be a whole number from 1 to the number of values. CHOOSE(2,"a","b")
            // has three arguments and returns the evaluated "b". Only the chosen value is
            // evaluated.
            if (!int.TryParse(argone, out choosenum) || choosenum > argList.Length - 1 || choosenum < 1)
            {
                return "#VALUE!";
            }

            return GetValueFromArg(argList[choosenum]);
        }

        /// <summary>
        /// Performs the Lower function
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public string ComputeLower(string args)
        {
            // The evaluated value is lowered with the current culture's casing rules.
            return GetValueFromArg(args).ToLower();
        }

        /// <summary>
        /// Performs the Upper function
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public string ComputeUpper(string args)
        {
            // The evaluated value is upper-cased with the current culture's casing rules.
            return GetValueFromArg(args).ToUpper();
        }

        /// <summary>
        /// Performs the T function
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public string ComputeT(string args)
        {
            int commaCount = 0;
            // Counts the values passed, with a range counting as its number of cells. T(A1) passes
            // the check, while T(A1:A2) counts 2 and returns the wrong-number-of-arguments error.
            string[] commaSplits = SplitArguments(args, ParseArgumentSeparator);
            if (commaSplits.Length > 0)
            {
                foreach (string commaSplit in commaSplits)
                {
                    commaCount++;
                    if (commaSplit.IndexOf(':') > -1)
                    {
                        commaCount--;
                        foreach (string s in GetCellsFromArgs(commaSplit))
                        {
                            commaCount++;
                        }
                    }
                }
            }

            if (commaCount > 1)
            {
                return FormulaErrorStrings[wrong_number_arguments];
            }

            string result = GetValueFromArg(args);
            // IsMatch succeeds when the value contains at least one of these characters anywhere,
            // so a value with none of them, such as an empty string, returns empty.
            string pattern = "[a-zA-Z0-9!#$%&'()*+,/:;<=>?@\\^_`{|}~-]";

            // This if condition satisfies the case for the logical values.
            if (ComputeIsNumber(args) == "TRUE" || ComputeIsLogical(args) == "TRUE" || (UseDatesInCalculations && IsDate(result, out DateTime datetimeResult)))
            {
                return string.Empty;
            }

            if (System.Text.RegularExpressions.Regex.IsMatch(result, pattern))
            {
                result = result.Replace(TIC, string.Empty);
                return result;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Performs the Column function
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public string ComputeColumn(string arg)
        {
            string[] argList = SplitArgsPreservingQuotedCommas(arg);
            int length = argList.GetLength(0);
            // Quotes are removed so a reference given as a string literal is checked as a
            // reference.
            argList[0] = argList[0].Replace("\"", "");
            if (length != 1)
            {
                if (RethrowLibraryComputationExceptions)
                {
                    throw new ArgumentException(FormulaErrorStrings[wrong_number_arguments]);
                }

                return FormulaErrorStrings[wrong_number_arguments];
            }

            // Handle no-arg case.
            if (string.IsNullOrEmpty(argList[0]))
            {
                // With no argument, the column of the cell being calculated is returned.
                return ColIndex(cell).ToString();
            }

            // If not a valid reference or named range, return invalid arguments error.
            string actualRange = string.Empty;
            // The argument must be a cell or range reference or a defined name. The
            // invalid-arguments error is returned, but the thrown exception carries the
            // wrong-number-of-arguments text.
            if (!IsCellReference(argList[0]) && !TryGetNamedRange(argList[0], out actualRange))
            {
                if (RethrowLibraryComputationExceptions)
                {
                    throw new ArgumentException(FormulaErrorStrings[wrong_number_arguments]);
                }

                return FormulaErrorStrings[invalid_arguments];
            }

            // In an array formula a range is first offered to the array parser. An empty result
            // means it did not take the range, so the first cell is used.
            if (arg.IndexOf(':') > -1 && IsArrayFormula)
            {
                string errorString = ArrayParser.ComputeInteriorFunction(arg, "COLUMN", computeFunctionLevel);
                if (errorString == string.Empty)
                {
                    arg = GetCellsFromArgs(arg)[0];
                }
                else
                {
                    return errorString;
                }
            }

            // For a range only its first cell counts, so COLUMN of a block returns the column of
            // the first cell GetCellsFromArgs lists.
            if (arg.IndexOf(':') > -1)
                arg = GetCellsFromArgs(arg)[0];

            return ColIndex(arg).ToString();
        }

        /// <summary>
        /// Performs the Row function
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public string ComputeRow(string arg)
        {
            string[] argsList = SplitArgsPreservingQuotedCommas(arg);
            int argnum = argsList.GetLength(0);
            argsList[0] = argsList[0].Replace("\"", "");
            // A range inside an array formula returns one row number per cell as a braced literal.
            // Each cell is computed by a recursive call, which takes the single-cell path because
            // it has no colon.
            if (argsList[0].Contains(":") && exteriorFormula)
            {
                string interiorresult = string.Empty;
                interiorresult += "{";
                string[] array = null;
                array = GetCellsFromArgs(argsList[0]);
                for (int i = 0; i < array.Length; i++)
                {
                    // The element separator is chosen to differ from the argument separator: ','
                    // when arguments use another separator, and ';' when they use ','.
                    if (parseArgumentSeparator != ',')
                    {
                        interiorresult += ComputeRow(array[i]) + ',';
                    }
                    else
                    {
                        interiorresult += ComputeRow(array[i]) + ';';
                    }
                }

                interiorresult = interiorresult.Remove(interiorresult.Length - 1) + "}";
                // The braced list is wrapped in BMARKER so the caller reads it as one computed
                // value.
                return BMARKER + interiorresult + BMARKER;
            }
            else if (argnum != 1)
            {
                if (RethrowLibraryComputationExceptions)
                {
                    throw new ArgumentException(FormulaErrorStrings[wrong_number_arguments]);
                }

                return FormulaErrorStrings[wrong_number_arguments];
            }

            // Handle no-arg case.
            if (string.IsNullOrEmpty(argsList[0]))
            {
                // With no argument, the row of the cell being calculated is returned.
                return RowIndex(cell).ToString();
            }

            // If not a valid reference or named range, return invalid arguments error.
            string outputRange = string.Empty;
            if (!IsCellReference(argsList[0]) && !TryGetNamedRange(argsList[0], out outputRange))
            {
                if (RethrowLibraryComputationExceptions)
                {
                    throw new ArgumentException(FormulaErrorStrings[wrong_number_arguments]);
                }

                return FormulaErrorStrings[invalid_arguments];
            }

            // Special case for array formulas
            if (arg.IndexOf(':') > -1 && IsArrayFormula)
            {
                // In an array formula a range is first offered to the array parser. An empty
                // result means ROW falls back to the first cell.
                string errorString = ArrayParser.ComputeInteriorFunction(arg, "ROW", computeFunctionLevel);
                if (errorString == string.Empty)
                {
                    arg = GetCellsFromArgs(arg)[0];
                }
                else
                {
                    return errorString;
                }
            }

            // TIC quotes are removed before the range is expanded, and the first cell supplies the
            // row.
            if (arg.IndexOf(':') > -1)
                arg = GetCellsFromArgs(arg.Replace(TIC, string.Empty))[0];

            return RowIndex(arg).ToString();
        }
    }
}
