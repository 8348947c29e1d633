using System;
using System.Collections.Generic;
using System.Globalization;

namespace Syncfusion.OfficeChart.Calculate
{
    /// <summary>
    /// The CalcEngine class implements a very efficient parser/evaluator 
    /// that takes strings as input and returns Double or string values.
    /// </summary>
    internal partial class CalcEngine : IDisposable
    {
        /// <summary>
        /// Flattens a lookup vector written as an expression over ranges into a semicolon-separated
        /// list of values. After BMARKER characters are removed, each pass of the loop scans a cell
        /// reference into LookUp_Cell and the text after it into LookUp_Value; each cell of that
        /// range, joined with the value, is evaluated by GetValueFromArg. The first such pair fills
        /// LookupValuelist, a later pair ending at a logicalOperators character fills OutValueList,
        /// and the two lists are then combined item by item. OutValueList, the returned list, is
        /// filled only where an operator character is found.
        /// </summary>
        internal string CalculateLookupVector(string lookupRange)
        {
            lookupRange = lookupRange.Replace(BMARKER.ToString(), string.Empty);
            string precedent_value = string.Empty;
            string LookupValuelist = string.Empty;
            string OutValueList = string.Empty;
            for (int i = 0; i < lookupRange.Length; i++)
            {
                string LookUp_Cell = string.Empty;
                string LookUp_Value = string.Empty;
                string[] LookupValues = null;
                // A '!' two characters ahead marks a sheet-qualified reference. This scanner
                // accepts an upper-case letter only at the very start or when the character before
                // it is not a digit, so a column letter right after a row number ends the
                // reference.
                if (i + 2 < lookupRange.Length && lookupRange[i + 2] == '!')
                {
                    while (i < lookupRange.Length && (char.IsDigit(lookupRange[i]) | lookupRange[i] == ':' | lookupRange[i] == '!' | (i != 0 && IsUpper(lookupRange[i]) && !char.IsDigit(lookupRange[i - 1])) | (i == 0 && IsUpper(lookupRange[i]))))
                    {
                        LookUp_Cell += lookupRange[i++];
                    }
                    // The value part is the run of quotes, digits and letters after the reference,
                    // cut at the first character found in logicalOperators.
                    while (i != lookupRange.Length && (lookupRange[i] == '"' | char.IsDigit(lookupRange[i]) | char.IsLetter(lookupRange[i])))
                    {
                        if (lookupRange[i].ToString().IndexOfAny(logicalOperators) == -1)
                        {
                            LookUp_Value += lookupRange[i++];
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // Without a sheet prefix, the last alternative accepts any upper-case letter,
                    // so upper-case letters never end the reference here; only a character that is
                    // not a digit, ':', '!' or upper-case does.
                    while (i != lookupRange.Length && (char.IsDigit(lookupRange[i]) | lookupRange[i] == ':' | lookupRange[i] == '!' | (i != 0 && IsUpper(lookupRange[i]) && !char.IsDigit(lookupRange[i - 1])) | (i == 0 && IsUpper(lookupRange[i])) | (IsUpper(lookupRange[i]))))
                    {
                        LookUp_Cell += lookupRange[i++];
                    }
                    while (i != lookupRange.Length && (lookupRange[i] == '"' | char.IsDigit(lookupRange[i]) | char.IsLetter(lookupRange[i])))
                    {
                        // Here the value part also stops at an upper-case letter, which leaves
                        // that letter to the next reference scan.
                        if (lookupRange[i].ToString().IndexOfAny(logicalOperators) == -1 && !char.IsUpper(lookupRange[i]))
                        {
                            LookUp_Value += lookupRange[i++];
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                if (LookUp_Cell != string.Empty)
                {
                    // GetCellsFromArgs expands the reference into its individual cell names, which
                    // are each evaluated below with the value appended.
                    LookupValues = GetCellsFromArgs(LookUp_Cell);
                }
                // A value with no reference before it is kept in precedent_value for the operator
                // step further down. The i-- here, as in the first-pair branch below, cancels the
                // loop's increment so the character that ended the scan is examined again on the
                // next pass.
                if (LookUp_Cell == string.Empty && LookUp_Value != string.Empty)
                {
                    precedent_value = LookUp_Value;
                    i--;
                }
                else
                {
                    // The first reference-with-value pair fills LookupValuelist: each cell name
                    // followed by LookUp_Value is wrapped in BMARKER and evaluated, with a ';'
                    // after every item, so a three-cell range gives three entries.
                    if (LookUp_Cell != string.Empty && LookUp_Value != string.Empty && LookupValuelist == string.Empty)
                    {
                        for (int k = 0; k <= LookupValues.Length - 1; k++)
                        {
                            LookupValuelist = LookupValuelist + GetValueFromArg(BMARKER.ToString() + LookupValues[k] + LookUp_Value + BMARKER.ToString()) + ";";
                        }
                        i--;
                    }
                    else if (LookUp_Cell != string.Empty && LookUp_Value != string.Empty && LookupValuelist != string.Empty)
                    {
                        if (lookupRange[i].ToString().IndexOfAny(logicalOperators) > -1)
                        {
                            for (int j = 0; j <= LookupValues.Length - 1; j++)
                            {
                                OutValueList = OutValueList + GetValueFromArg(BMARKER.ToString() + LookupValues[j] + LookUp_Value + BMARKER.ToString()) + ";";
                            }
                            OutValueList = OutValueList.Remove(OutValueList.Length - 1);


                            if (LookupValuelist != string.Empty && OutValueList != string.Empty)
                            {
                                if (lookupRange[i].ToString().IndexOfAny(logicalOperators) > -1)
                                {
                                    int q = 0;
                                    LookUp_Value = lookupRange[i].ToString();
                                    string[] LookUpValue = LookupValuelist.Replace(TIC, string.Empty).Split(new char[] { ';' });
                                    string[] OutValue = OutValueList.Split(new char[] { ';' });
                                    // The lists are combined only when they hold the same number
                                    // of items. LookupValuelist is then rebuilt from item q of the
                                    // old list (TIC removed, evaluated again), item q of
                                    // OutValueList and the operator, each evaluated as one
                                    // expression, while OutValueList is left empty. With unequal
                                    // counts both lists stay as they were.
                                    if (LookUpValue.Length == OutValue.Length)
                                    {
                                        LookupValuelist = string.Empty;
                                        OutValueList = string.Empty;
                                        for (q = 0; q <= LookUpValue.Length - 1; q++)
                                        {
                                            if (q + 1 <= LookUpValue.Length)
                                            {
                                                LookupValuelist = LookupValuelist + GetValueFromArg(BMARKER.ToString() + GetValueFromArg(LookUpValue[q]) + OutValue[q] + LookUp_Value + BMARKER.ToString()) + ";";
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // When this pass found neither reference nor value, the character at i is
                    // checked for an operator; each stored lookup value is then joined after
                    // precedent_value and the literal "n", followed by that operator, and
                    // evaluated into OutValueList.
                    if (LookUp_Cell == string.Empty && LookUp_Value == string.Empty && LookupValuelist != string.Empty && OutValueList == string.Empty)
                    {
                        if (lookupRange[i].ToString().IndexOfAny(logicalOperators) > -1)
                        {
                            string[] lookUpValues = LookupValuelist.Replace(TIC, string.Empty).Split(new char[] { ';' });
                            for (int n = 0; n <= lookUpValues.Length - 1; n++)
                            {
                                OutValueList = OutValueList + GetValueFromArg(BMARKER.ToString() + precedent_value + "n" + lookUpValues[n] + lookupRange[i] + BMARKER.ToString()) + ";";
                            }
                        }
                    }

                    // One trailing ';' is removed per pass, from OutValueList when it has content
                    // and otherwise from LookupValuelist, matching the ';' appended after every
                    // item above.
                    if (OutValueList != string.Empty)
                    {
                        OutValueList = OutValueList.Remove(OutValueList.Length - 1);
                    }
                    else
                    {
                        LookupValuelist = LookupValuelist.Remove(LookupValuelist.Length - 1);
                    }
                }
            }
            // LookupValuelist is only an intermediate; the caller receives OutValueList.
            return OutValueList;
        }

        /// <summary>
        /// Compute the look up value plus
        /// </summary>
        /// <param name="range">Range</param>
        /// <returns>The string containing looked up output</returns>
        public string ComputeLookUp(string range)
        {
            // Looks up args[0] in the vector given by args[1] and returns the matching entry of
            // args[2], or of args[1] itself when only two arguments are given. calculateAgain is
            // passed by reference to GetResultRange and then to GetResultVectorValue, where it
            // selects which list is searched.
            bool calculateAgain = false;
            string resultValue = string.Empty;

            bool isLookupCachingEnabled = IsLookupCachingEnabled();
            bool isOptimizedMatchesEnabled = IsOptimizedMatchesEnabled();
            // lookupTables is shared with ComputeVLookUp and is created on first use only when
            // caching is enabled.
            if (isLookupCachingEnabled && lookupTables == null)
                lookupTables = new Dictionary<string, LookUps>();

            //Split args
            string[] args = SplitArgsPreservingQuotedCommas(range);

            //get the look up value
            string lookUp = GetValueFromArg(args[0]);
            lookUp = lookUp.Replace(TIC, string.Empty);
            // columnSpan stays 0 unless a range vector sets it; it is passed to
            // GetResultVectorValue, which divides a position in the flattened lookup range by it.
            int columnSpan = 0;

            // The lookup value is upper-cased because most vector entries are upper-cased below,
            // so the equality tests ignore case.
            lookUp = lookUp.Replace(TIC, string.Empty).ToUpper();

            string lookUpVector = string.Empty;
            // A second argument holding both a token character and ':' is an expression over
            // ranges and is kept intact; otherwise TIC and double quotes are stripped from it and
            // StripTics0 is applied to a third argument.
            if (args[1].IndexOfAny(tokens) > -1 && args[1].Contains(":"))
            {
                lookUpVector = args[1];
            }
            else
            {
                args[1] = args[1].Replace(TIC, string.Empty);
                if (args.Length == 3)
                    args[2] = StripTics0(args[2]);
                lookUpVector = args[1].Replace("\"", string.Empty);
            }

            // An expression over ranges is reduced by CalculateLookupVector to a ';'-separated
            // list, which the three-argument branch below splits on ';'.
            if (lookUpVector.IndexOfAny(tokens) > -1 && lookUpVector.Contains(":"))
            {
                lookUpVector = CalculateLookupVector(lookUpVector);
            }

            GetValueFromArg(args[0]);
            List<string> lookUpCells = new List<string>();
            List<string> lookUpValues = new List<string>();

            // With two arguments the single vector supplies both lists. A ';' in it means rows:
            // one row is read as one list used for both, two rows give lookups from the first and
            // values from the second, and more rows take item 0 of each row as the lookup and item
            // 1 as the value.
            if (args.Length == 2)
            {
                SplitArgsPreservingQuotedCommas(args[1]);
                if (args[1].Contains(";"))
                {
                    string[] cellArray = SplitArguments(args[1], ';');
                    if (cellArray.Length == 1)
                    {
                        string[] c1 = SplitArgsPreservingQuotedCommas(cellArray[0].ToUpper());
                        foreach (string lookUpCell in c1)
                        {

                            lookUpCells.Add(GetValueFromArg(lookUpCell).ToUpper());
                            lookUpValues.Add(GetValueFromArg(lookUpCell).ToUpper());
                        }
                    }
                    else if (cellArray.Length == 2)
                    {
                        string[] vector1 = SplitArgsPreservingQuotedCommas(cellArray[0].ToUpper());
                        string[] vector2 = SplitArgsPreservingQuotedCommas(cellArray[1].ToUpper());
                        foreach (string lookUpCell in vector1)
                        {

                            lookUpCells.Add(GetValueFromArg(lookUpCell).ToUpper());
                        }
                        foreach (string lookUpValue in vector2)
                        {
                            lookUpValues.Add(GetValueFromArg(lookUpValue).ToUpper());
                        }

                    }
                    else
                    {
                        for (int i = 0; i < cellArray.Length; i++)
                        {
                            string[] vectorContents = SplitArgsPreservingQuotedCommas(cellArray[i].ToUpper());
                            lookUpCells.Add(GetValueFromArg(vectorContents[0]).ToUpper());
                            lookUpValues.Add(GetValueFromArg(vectorContents[1]).ToUpper());
                        }
                    }
                }
                else if (args[1].IndexOf(':') > -1)
                {
                    // A plain range contributes each cell's upper-cased value to both lists.
                    string[] cells = GetCellsFromArgs(args[1]);
                    foreach (string cell in cells)
                    {

                        lookUpCells.Add(GetValueFromArg(cell).ToUpper());
                        lookUpValues.Add(GetValueFromArg(cell).ToUpper());
                    }
                }
                else
                {
                    string[] c1 = SplitArgsPreservingQuotedCommas(args[1].ToUpper());
                    foreach (string lookUpCell in c1)
                    {

                        lookUpCells.Add(GetValueFromArg(lookUpCell).ToUpper());
                        lookUpValues.Add(GetValueFromArg(lookUpCell).ToUpper());
                    }
                }
            }
            else if (args.Length == 3)
            {
                // With three arguments and a range vector, columnSpan is the vector's width: the
                // absolute difference of the two column indexes plus one, so A2:C9 gives 3 and
                // C9:A2 also gives 3.
                if (lookUpVector.IndexOf(':') > -1)
                {
                    int tempIndex = lookUpVector.IndexOf(':');
                    int compareColumn1 = ColIndex(lookUpVector.Substring(0, tempIndex));
                    int compareColumn2 = ColIndex(lookUpVector.Substring(tempIndex + 1, lookUpVector.Length - tempIndex - 1));
                    columnSpan = (compareColumn2 > compareColumn1) ? (compareColumn2 - compareColumn1 + 1) : (compareColumn1 - compareColumn2 + 1);
                    string[] cells = GetCellsFromArgs(lookUpVector);
                    foreach (string cell in cells)
                    {
                        try
                        {
                            lookUpCells.Add((GetValueFromArg(cell).ToUpper()));
                        }
                        catch { ExceptionThrown = true; if (RethrowLibraryComputationExceptions) { throw new ArgumentException(ErrorStrings[0]); } return ErrorStrings[0]; }
                    }
                }
                else
                {

                    string[] cells = null;
                    // A non-range vector is split on ';' when it holds one, otherwise on the
                    // commas of the original second argument; these entries are not upper-cased.
                    if (lookUpVector.Contains(";"))
                    {
                        cells = SplitArguments(lookUpVector, ';');
                    }
                    else
                    {
                        cells = SplitArgsPreservingQuotedCommas(args[1]);
                    }
                    foreach (string cell in cells)
                    {
                        try
                        {
                            lookUpCells.Add((GetValueFromArg(cell)));
                        }
                        catch { ExceptionThrown = true; if (RethrowLibraryComputationExceptions) { throw new ArgumentException(ErrorStrings[0]); } return ErrorStrings[0]; }
                    }
                }
            }
            string resultRange = string.Empty;
            if (args.Length == 3)
                resultRange = args[2];
            // GetResultRange derives the result range, and may set calculateAgain, when the lookup
            // vector is a range but the result is not, or when the second argument is a range with
            // more cells than the third. In every other case calculateAgain is cleared.
            if ((lookUpVector.IndexOf(':') > -1 && (resultRange.IndexOf(':') == -1)) || (resultRange.IndexOfAny(tokens) == -1 && IsRange(args[1]) && (GetCellsFromArgs(args[1]).Length > GetCellsFromArgs(args[2]).Length)))
            {
                resultRange = GetResultRange(lookUpVector, resultRange, ref calculateAgain);
            }
            else
                calculateAgain = false;
            // A result range that is an unquoted expression of ranges joined by tokens is
            // evaluated piece by piece. Each range piece is looked up on its own through
            // GetResultVectorValue, and operators and other pieces are folded into output with
            // ComputedValue as they are met.
            if (!resultRange.StartsWith(TIC) && !resultRange.EndsWith(TIC) && resultRange.Contains(":") && resultRange.IndexOfAny(tokens) > -1)
            {
                string output = string.Empty;
                resultRange = resultRange.Replace(BMARKER.ToString(), string.Empty);
                for (int i = 0; i <= resultRange.Length; i++)
                {
                    string cell = string.Empty;
                    string sheetTrackerName = string.Empty;
                    // Stepping back cancels the for loop's increment so each pass resumes where
                    // the previous scan stopped; once a scan reaches the end, the increment pushes
                    // i past Length and the loop ends.
                    if (i > 0) i--;
                    // A '!' starts a sheet prefix, collected up to the first letter and put in
                    // front of the range piece that follows.
                    if (resultRange[i].ToString().Contains("!"))
                    {
                        while (i < resultRange.Length && !Char.IsLetter(resultRange[i]))
                        {
                            sheetTrackerName += resultRange[i++];
                        }
                    }
                    // A piece ends at '!' or at a digit directly followed by a letter; that digit
                    // is still appended by the next step, so the reference keeps its row number.
                    while (i != resultRange.Length && (resultRange[i] != '!' && !(Char.IsNumber(resultRange[i]) && Char.IsLetter(resultRange[i + 1]))))
                    {
                        cell += resultRange[i++];
                    }
                    if (i != resultRange.Length && Char.IsNumber(resultRange[i]))
                    {
                        cell += resultRange[i++];
                    }
                    // Pieces with ':' that do not begin with '!' are ranges and are looked up with
                    // the sheet prefix attached, the value appended after the literal "n"; every
                    // other piece is appended and the whole output recomputed.
                    if (cell.IndexOf(':') > -1)
                    {
                        if (!cell.StartsWith('!'.ToString()))
                        {
                            output = output + "n" + GetResultVectorValue(sheetTrackerName + cell, lookUp, ref calculateAgain, columnSpan, args, lookUpCells);
                        }
                        else
                        {
                            output = ComputedValue(output + cell);
                        }
                    }

                    else
                    {
                        output = ComputedValue(output + cell);
                    }

                    // After a piece ending in a digit, a following token character is appended and
                    // the output recomputed, so the operators between ranges stay in the
                    // expression.
                    if (i != resultRange.Length && Char.IsNumber(resultRange[i - 1]))
                    {
                        if (resultRange[i].ToString().IndexOfAny(tokens) > -1)
                        {
                            output = ComputedValue(output + resultRange[i++]);
                        }
                    }
                }
                resultValue = output;
            }
            else
            {
                //If the range in the result range is modified then it means that result value and the vector in the lookup vector are different.
                //so need to take the result value corresponding to the row where the lookup value gets match.
                if (args.Length == 2 && args[1].IndexOf(':') == -1)
                {
                    // A two-argument list that is not a range is its own result vector.
                    resultRange = args[1];
                }
                else if (args.Length == 2)
                {
                    // For a two-argument range, a block wider than one column and taller than one
                    // row that contains the lookup value is narrowed to its last column, from the
                    // first row down to the range's end. For A1:C4 the result range starts at the
                    // label of column C with row 1 and ends at C4. Other shapes use the whole
                    // range.
                    int vectorColumnIndex = args[1].IndexOf(':');
                    int compareColumn1 = ColIndex(args[1].Substring(0, vectorColumnIndex));
                    int compareRow1 = RowIndex(args[1].Substring(0, vectorColumnIndex));
                    int compareColumn2 = ColIndex(args[1].Substring(vectorColumnIndex + 1, args[1].Length - vectorColumnIndex - 1));
                    int compareRow2 = RowIndex(args[1].Substring(vectorColumnIndex + 1));
                    columnSpan = (compareColumn2 > compareColumn1) ? (compareColumn2 - compareColumn1 + 1) : (compareColumn1 - compareColumn2 + 1);
                    if ((compareColumn2 > compareColumn1) && (compareRow2 > compareRow1) && lookUpCells.Contains(lookUp))
                    {
                        resultRange = (RangeInfo.GetAlphaLabel(compareColumn2)) + compareRow1 + ':' + (args[1].Substring(vectorColumnIndex + 1, args[1].Length - vectorColumnIndex - 1));

                    }
                    else
                    {
                        //if it is a vertical array the result range exists in the same range as the array give.
                        resultRange = args[1];
                    }
                }
                resultValue = GetResultVectorValue(resultRange, lookUp, ref calculateAgain, columnSpan, args, lookUpCells);
            }
            return resultValue;
        }

        /// <summary>
        /// Retrieve the value from the given cell reference and cell value.
        /// </summary>
        /// <param name="resultVal">The string result</param>
        /// <param name="lookUp">The string lookup</param>
        /// <param name="isRangeModified">Indicates wether the range is modified or not</param>
        /// <param name="index">The int index</param>
        /// <param name="s">The  string array input</param>
        /// <param name="cellValue">The cell values</param>
        /// <returns></returns>
        private string GetResultVectorValue(string resultVal, string lookUp, ref bool isRangeModified, int index, string[] s, List<string> cellValue)
        {
            // Resolves resultVal into resultVector, from its cells when it is a range or from its
            // comma-separated items otherwise, then searches cellValue (the lookup list) or
            // resultVector depending on isRangeModified. index carries the column span from
            // ComputeLookUp, and s holds the original function arguments, whose count helps choose
            // how a hit position becomes a result.
            List<string> resultVector = new List<string>();
            string resultValue = string.Empty;
            if (resultVal.IndexOf(':') > -1)
            {

                string[] cells = GetCellsFromArgs(resultVal);
                foreach (string cell in cells)
                {
                    try
                    {
                        resultVector.Add(GetValueFromArg(cell));
                    }
                    catch { ExceptionThrown = true; if (RethrowLibraryComputationExceptions) { throw new ArgumentException(ErrorStrings[0]); } return ErrorStrings[0]; }
                }
            }
            else
            {
                string[] c1 = SplitArgsPreservingQuotedCommas(resultVal);
                foreach (string prcedentEle in c1)
                {
                    try
                    {
                        resultVector.Add(GetValueFromArg(prcedentEle));
                    }
                    catch { ExceptionThrown = true; if (RethrowLibraryComputationExceptions) { throw new ArgumentException(ErrorStrings[0]); } return ErrorStrings[0]; }
                }
            }
            //The look up value coming for especific range should be found in the look up range itself.
            if (cellValue.Contains(lookUp) || resultVector.Contains(lookUp))
            {
                // An exact hit in either list takes this branch; everything else falls to the
                // nearest-match search.
                int runLength = 0, matchIndex = 0;
                // With a third argument that is a range, or two arguments whose lookup list is
                // longer than the result list and holds the value, the first hit's position is
                // mapped to the result list. Unmodified, the position comes from cellValue and is
                // divided by the column span, so a span of 3 and a hit at position 7 read result
                // item 2; modified, the position in resultVector is used directly.
                if ((s.Length == 3 && s[2].IndexOf(':') > -1) || (s.Length == 2 && cellValue.Count > resultVector.Count && cellValue.Contains(lookUp)))
                {
                    if (!isRangeModified)
                    {
                        for (int i = 0; i < cellValue.Count; i++)
                        {
                            if (cellValue[i] == lookUp)
                            {
                                matchIndex = cellValue.IndexOf(lookUp);
                                break;
                            }
                        }
                    }
                    else
                    {
                        for (int j = 0; j < resultVector.Count; j++)
                        {
                            if (resultVector[j] == lookUp)
                            {
                                matchIndex = resultVector.IndexOf(lookUp);
                                break;
                            }
                        }
                    }
                    //index calculation
                    //If the result rage modified the isRangeModified will be true and index will be 1 else false and index will be n for a matrix.
                    if (!isRangeModified)
                        resultValue = resultVector[matchIndex / index];
                    else
                        resultValue = resultVector[matchIndex];

                }
                else
                {
                    for (int i = 0; i < cellValue.Count; i++)
                    {
                        if (cellValue[i] == lookUp)
                        {
                            // IndexOf always returns the first occurrence, so index stays at the
                            // start of the run while runLength counts its length.
                            index = cellValue.IndexOf(lookUp);
                            runLength = runLength + 1;
                        }
                        else
                        {
                            // Once a run has started, the first different entry stops the scan, so
                            // only the first run of equal entries is counted.
                            if (runLength != 0)
                                break;
                        }
                    }
                    // The index of the first match plus the count of the consecutive run, minus
                    // one, picks the last of the adjacent equal entries. For example, matches at
                    // 2, 3 and 4 give index 2 and runLength 3, so item 4 is read.
                    resultValue = resultVector[index + runLength - 1];
                }
                // The ref flag is cleared for the caller only on an exact hit; the nearest-match
                // path below leaves it as it was.
                isRangeModified = false;
                return resultValue;
            }
            else
            {
                // No exact hit, so the nearest match is the last entry not greater than the lookup
                // value. With no such entry, candidateCount stays 0 and an error string is
                // returned.
                double lookUpValue = 0, cellValueAsNum = 0;
                // The nearest-match value returned here is the entry from the lookup list itself,
                // or from resultVector when the range is modified; it is not mapped to a result
                // position. vectorValue starts at cellValue[0] and is replaced by each qualifying
                // entry.
                string vectorValue = cellValue[0];
                //Find the nearest match through comparision
                int candidateCount = 0;
                if (!isRangeModified)
                {
                    for (int j = 0; j < cellValue.Count; j++)
                    {
                        // For a numeric lookup every numeric entry not greater than it replaces
                        // the candidate and the scan never stops early, so the last such entry
                        // wins: lookup 5 over 1, 3, 7, 4 returns 4 with candidateCount 3.
                        // Non-numeric entries are skipped.
                        if (double.TryParse(lookUp, out lookUpValue))
                        {
                            if (double.TryParse(cellValue[j], out cellValueAsNum))
                            {
                                if (lookUpValue >= cellValueAsNum)
                                {
                                    vectorValue = cellValue[j];
                                    candidateCount++;
                                }
                            }
                        }
                        else if (((cellValue[j].CompareTo(vectorValue) == 1 && lookUp.CompareTo(cellValue[j]) == 1 && vectorValue.CompareTo(lookUp) == 1) || lookUp.CompareTo(cellValue[j]) == 1))
                        {
                            // For a text lookup, an entry that sorts before it, where
                            // lookUp.CompareTo gives 1, becomes the candidate; the first entry
                            // that does not, after at least one candidate, ends the scan.
                            if ((cellValue[j].CompareTo(vectorValue) == 1 && lookUp.CompareTo(cellValue[j]) == 1 && vectorValue.CompareTo(lookUp) == 1) || lookUp.CompareTo(cellValue[j]) == 1)
                            {
                                vectorValue = cellValue[j];
                                candidateCount++;
                            }
                        }
                        else
                        {
                            if (candidateCount != 0)
                                break;
                        }
                    }
                }
                else
                {
                    // With a modified range only a numeric lookup can find a candidate, by the
                    // same rule over resultVector; a text lookup leaves candidateCount at 0 and
                    // yields ErrorStrings[0].
                    for (int j = 0; j < resultVector.Count; j++)
                    {
                        if (double.TryParse(lookUp, out lookUpValue))
                        {
                            if (double.TryParse(resultVector[j], out cellValueAsNum))
                            {
                                if (lookUpValue >= cellValueAsNum)
                                {
                                    vectorValue = resultVector[j];
                                    candidateCount++;
                                }
                            }
                        }
                        else
                        {
                            if (candidateCount != 0)
                                break;
                        }
                    }
                }
                if (candidateCount == 0)
                    return ErrorStrings[0];
                return vectorValue;
            }
        }

        /// <summary>
        /// Getting the exact match
        /// </summary>
        /// <param name="arg">The string arg</param>
        /// <param name="lookUp">The string lookup</param>
        /// <returns></returns>
        private bool FindExactMatch(string arg, string lookUp)
        {
            // Returns true only when arg is a range and one of its cells, upper-cased, equals
            // lookUp, so lookUp must already be upper-cased to match text. Every cell of the range
            // is checked, not just the first column, and a non-range arg gives false.
            if (IsRange(arg))
            {
                string[] cells = GetCellsFromArgs(arg);
                foreach (string cell in cells)
                {
                    if (GetValueFromArg(cell).ToUpper() == lookUp)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Compute the look up value
        /// </summary>
        /// <param name="range">Range</param>
        /// <returns>The string containing looked up output</returns>
        public string ComputeVLookUp(string range)
        {
            // Finds lookUp in the first column of the range in args[1] and returns the cell on the
            // same row in the column chosen by args[2], counted from 1 at the range's first
            // column. An optional fourth argument sets the match flags; without it FindExactMatch
            // decides up front whether an exact hit exists. With caching on, the column's values
            // are kept in lookupTables under a key built from the column, the row bounds and the
            // data object's hash.
            bool isLookupCachingEnabled = IsVLookupCachingEnabled();
            bool isOptimizedMatchesEnabled = IsOptimizedMatchesEnabled();
            if (isLookupCachingEnabled && lookupTables == null)
                lookupTables = new Dictionary<string, LookUps>();

            //Split args
            string[] args = SplitArgsPreservingQuotedCommas(range);

            //get the look up value
            string lookUp = GetValueFromArg(args[0]);
            double lookUpValueNumber = 0;
            // A numeric lookup keeps its evaluated text; text is stripped of TIC and upper-cased
            // to compare with the upper-cased cells.
            bool isLookUpValueANumber = double.TryParse(lookUp.Replace(TIC, string.Empty), NumberStyles.Any, null, out lookUpValueNumber);
            lookUp = isLookUpValueANumber ? lookUp : lookUp.Replace(TIC, string.Empty).ToUpper();

            // Text that parses as a date is replaced by its serial number, the same conversion
            // applied to date cells during the scan, so a date lookup can equal a date cell.
            if (lookUp != null && !double.TryParse(lookUp.Replace(TIC, string.Empty), out lookUpValueNumber))
            {
                //Checking whether the lookup is datetiem
                DateTime dt;
                if (DateTime.TryParse(lookUp, null, DateTimeStyles.None, out dt))
                {
                    lookUp = GetSerialDateTimeFromDate(dt).ToString();
                }
            }
            //look up range
            string lookUpRange = args[1].Replace("\"", string.Empty);
            // A "#REF!" table argument is returned unchanged.
            if (lookUpRange == "#REF!")
            {
                return lookUpRange;
            }
            //get the result row
            string temp = GetValueFromArg(args[2]).Replace("\"", string.Empty);
            double resultRow = 0;
            // The column argument may be logical, converted with ComputeN; text that is not a
            // number, or "NaN", gives "#N/A", and a value below 1 gives ErrorStrings[1].
            if (ComputeIsLogical(temp).Equals(TRUEVALUESTR))
            {
                resultRow = double.Parse(ComputeN(temp));
            }
            else if (!double.TryParse(temp, NumberStyles.Any, null, out resultRow) || temp == "NaN")
            {
                return "#N/A";
            }
            if (resultRow < 1)
            {
                return ErrorStrings[1];
            }
            // The column number is truncated, so 2.9 selects column 2.
            int resultRows = (int)resultRow;
            //get the exact match
            bool exactMatch = true;
            bool match = true;
            bool wholeWordMatch = false;

            // With four arguments both flags become true when the fourth evaluates to TRUEVALUESTR
            // or "1", and false otherwise; with three they stay true and wholeWordMatch is preset
            // from FindExactMatch over the whole table.
            if (args.GetLength(0) == 4)
            {
                match = exactMatch = ((GetValueFromArg(args[3]) == TRUEVALUESTR) || (GetValueFromArg(args[3].Replace(TIC, string.Empty)) == "1"));
            }
            else
            {
                //Finding the match
                wholeWordMatch = FindExactMatch(args[1], lookUp);
            }

            //verify if lookup is a number
            bool isNumber = double.TryParse(lookUp.Replace(TIC, string.Empty), NumberStyles.Any, null, out resultRow);

            //make sure the look up range is valid
            int tempIndex = lookUpRange.IndexOf(":");
            // A single cell is turned into the range X:X so the split below always has two ends.
            // The TryParse for isNumber above also overwrites resultRow with the numeric lookup
            // value, which the scan compares cells against.
            if (tempIndex == -1)
            {
                lookUpRange = lookUpRange + ":" + lookUpRange;
                tempIndex = lookUpRange.IndexOf(":");
            }

            // A sheet prefix ending in '!' before the colon selects that sheet's data object
            // through TokenToParentObject; without one gridData stays null and grid is read.
            int excIndex = (lookUpRange.Substring(0, tempIndex).LastIndexOf('!'));
            GridSheetFamilyItem currentSheetFamily = GetSheetFamilyItem(grid);
            ICalcData gridData = null;
            if (excIndex > -1 && currentSheetFamily.TokenToParentObject != null)
                gridData = currentSheetFamily.TokenToParentObject[lookUpRange.Substring(0, excIndex + 1)] as ICalcData;
            int rowStartIndex = RowIndex(lookUpRange.Substring(0, tempIndex));
            int rowLastIndex = RowIndex(lookUpRange.Substring(tempIndex + 1));
            int columnStartIndex = ColIndex(lookUpRange.Substring(0, tempIndex));
            int columnLastIndex = ColIndex(lookUpRange.Substring(tempIndex + 1));
            // On sheet data, a row or column index of -1 is replaced by the sheet's first or last
            // row or column.
            if (grid is ISheetData || gridData is ISheetData)
            {
                bool product = !rowStartIndex.Equals(-1) || rowLastIndex.Equals(-1);
                // The two expressions differ exactly when one row end is -1 and the other is not,
                // which returns ErrorStrings[5]; both -1 or neither -1 passes.
                if (!product.Equals(rowStartIndex.Equals(-1) || !rowLastIndex.Equals(-1)))
                    return ErrorStrings[5];
                if (rowStartIndex == -1)
                {
                    if (gridData != null)
                        rowStartIndex = ((ISheetData)gridData).GetFirstRow();
                    else
                        rowStartIndex = ((ISheetData)grid).GetFirstRow();
                }
                if (columnStartIndex == -1)
                {
                    if (gridData != null)
                        columnStartIndex = ((ISheetData)gridData).GetFirstColumn();
                    else
                        columnStartIndex = ((ISheetData)grid).GetFirstColumn();
                }
                if (rowLastIndex == -1)
                {
                    if (gridData != null)
                        rowLastIndex = ((ISheetData)gridData).GetLastRow();
                    else
                        rowLastIndex = ((ISheetData)grid).GetLastRow();
                }
                if (columnLastIndex == -1)
                {
                    if (gridData != null)
                        columnLastIndex = ((ISheetData)gridData).GetLastColumn();
                    else
                        columnLastIndex = ((ISheetData)grid).GetLastColumn();
                }
            }
            //try to retrieve from cache
            bool firstTime = true;
            string tableRange = string.Empty;
            List<string> cacheList = null;
            Dictionary<string, int> cacheMatchList = null;

            if (isLookupCachingEnabled)
            {
                // The cache key joins the first column, the row bounds and the data object's hash;
                // column 2 with rows 1 to 10 gives 2_1_10_ followed by the hash. A new entry gets
                // an empty LinearLookUpList and, with optimized matches, a MatchLookUpList mapping
                // each value to its row.
                tableRange = String.Format("{0}_{1}_{2}_{3}", columnStartIndex, rowStartIndex, rowLastIndex, grid.GetHashCode());
                if (gridData != null)
                {
                    tableRange = String.Format("{0}_{1}_{2}_{3}", columnStartIndex, rowStartIndex, rowLastIndex, gridData.GetHashCode());
                }
                if (!lookupTables.ContainsKey(tableRange))
                {
                    if (isOptimizedMatchesEnabled)
                    {
                        LookUps lookUps = new LookUps();
                        lookUps.LinearLookUpList = new List<string>();
                        lookUps.MatchLookUpList = new Dictionary<string, int>();
                        lookupTables.Add(tableRange, lookUps);
                    }
                    else
                    {
                        LookUps lookUps = new LookUps();
                        lookUps.LinearLookUpList = new List<string>();
                        lookupTables.Add(tableRange, lookUps);
                    }
                    firstTime = true;
                }
                cacheList = lookupTables[tableRange].LinearLookUpList;
                if (isOptimizedMatchesEnabled)
                    cacheMatchList = lookupTables[tableRange].MatchLookUpList;
            }

            string result = string.Empty;

            int lookUpRowIndex = rowStartIndex;
            int overlapsCount = 0;
            string cell = string.Empty;
            double number = 0;
            bool isFirstIteration = true;
            List<string> tempList = new List<string>();

            // With optimized matches and a filled dictionary, the row comes straight from it
            // without reading cells; a missing value leaves lookUpRowIndex at the first row and
            // wholeWordMatch unchanged.
            if (isLookupCachingEnabled && isOptimizedMatchesEnabled && cacheMatchList.Count > 0)
            {
                if (cacheMatchList.ContainsKey(lookUp))
                {
                    lookUpRowIndex = cacheMatchList[lookUp];
                    cell = lookUp;
                    wholeWordMatch = true;
                }
            }
            else
            {
                for (int i = rowStartIndex; i <= rowLastIndex; i++)
                {
                    // Optimized mode reads every row to fill both caches; the dictionary keeps the
                    // first row of a repeated value because existing keys are never overwritten.
                    if (isLookupCachingEnabled && isOptimizedMatchesEnabled)
                    {
                        if (gridData != null)
                            cell = GetValueFromParentObject(gridData, i, columnStartIndex).ToUpper().Replace("\"", string.Empty);
                        else
                            cell = GetValueFromParentObject(grid, i, columnStartIndex).ToUpper().Replace("\"", string.Empty);
                        if (!cacheList.Contains(cell))
                            cacheList.Add(cell);
                        if (isOptimizedMatchesEnabled && !cacheMatchList.ContainsKey(cell))
                            cacheMatchList.Add(cell, i);
                        // At the last row the dictionary row is taken when it holds the lookup;
                        // otherwise the first cell greater than the lookup freezes lookUpRowIndex,
                        // which until then follows the scan, so values 10, 20, 30 with lookup 25
                        // end on the row of 20. The loop does not break here, so the caches cover
                        // every row.
                        if ((i == rowLastIndex && cacheMatchList.ContainsKey(lookUp)) || (match && (isNumber ? double.TryParse(cell, NumberStyles.Any, null, out number) && number.CompareTo(resultRow) > 0 : cell.CompareTo(lookUp) > 0)))
                        {

                            if (cacheMatchList.ContainsKey(lookUp))
                            {
                                lookUpRowIndex = cacheMatchList[lookUp];
                                cell = lookUp;
                                wholeWordMatch = true;
                            }
                            else
                            {
                                isFirstIteration = false;
                            }
                        }
                        if (isFirstIteration && !cacheMatchList.ContainsKey(lookUp))
                        {
                            lookUpRowIndex = i;
                        }
                    }
                    else
                    {
                        // Without optimization the cell is read from the sheet when caching is
                        // off, when the row lies beyond the cached list, or while firstTime is
                        // set; otherwise the cached entry at the row's offset from rowStartIndex
                        // is used.
                        if (!isLookupCachingEnabled || i - rowStartIndex >= cacheList.Count || firstTime)
                        {
                            if (gridData != null)
                                cell = GetValueFromParentObject(gridData, i, columnStartIndex).ToUpper();
                            else
                                cell = GetValueFromParentObject(grid, i, columnStartIndex).ToUpper();

                            // Double quotes are kept in the cell text only for a numeric lookup.
                            cell = isLookUpValueANumber ? cell : cell.Replace("\"", string.Empty);

                            double Output;
                            //Check whether the cell is a date
                            if (cell != null && !double.TryParse(cell.Replace(TIC, string.Empty), out Output))
                            {
                                DateTime dt;
                                if (DateTime.TryParse(cell, null, DateTimeStyles.None, out dt))
                                    cell = GetSerialDateTimeFromDate(dt).ToString();
                            }

                            // tempList collects distinct cell values for the bounds check after
                            // the loop; cacheList gets the same when caching runs without
                            // optimization.
                            if (!tempList.Contains(cell))
                                tempList.Add(cell);

                            if (isLookupCachingEnabled && !isOptimizedMatchesEnabled)
                            {
                                if (!cacheList.Contains(cell))
                                    cacheList.Add(cell);
                            }
                        }
                        else
                        {
                            cell = cacheList[i - rowStartIndex];
                        }

                        // A cell qualifies when it equals the lookup, or when match is set and it
                        // is greater: numerically against resultRow, which now holds the lookup
                        // number, or by CompareTo for text. For lookup B over A, B, C: A sets the
                        // row while isFirstIteration holds, B is an exact hit that freezes the row
                        // and clears firstTime, and C, being greater, breaks the loop, leaving row
                        // B.
                        if (cell.Replace(TIC, string.Empty).Equals(lookUp) || match && (isNumber ? double.TryParse(cell, NumberStyles.Any, null, out number) && number.CompareTo(resultRow) > 0 : cell.CompareTo(lookUp) > 0))
                        {
                            //if we found an exact match then we can go ahead and 
                            //return it
                            if (cell.ToUpper().Replace(TIC, string.Empty).Equals(lookUp))
                            {
                                // An empty lookup with matchType unset skips an equal row rather
                                // than taking it as a hit.
                                if (lookUp == string.Empty && !matchType)
                                    continue;
                                lookUpRowIndex = i;
                                match = true;
                                wholeWordMatch = true;
                                overlapsCount++;
                                // A fourth argument whose raw text is FALSEVALUESTR ends the scan
                                // at the first exact hit.
                                if (args.GetLength(0) == 4 && args[3] == FALSEVALUESTR)
                                    break;
                            }

                            //in the very first iteration, we need the same
                            //parameters as below to retrieve the exact match
                            //the result value should be found in the last row. 
                            //Otherwise only nearest match is to be returned.
                            if (!firstTime)
                                break;

                            isFirstIteration = false;
                        }
                        if (!wholeWordMatch)
                        {
                            // Without a whole-word hit, a non-empty cell that is a prefix of the
                            // lookup counts as a match, so lookup APPLES matches a cell APP.
                            if (match && lookUp.ToUpper().StartsWith(cell.ToUpper()) && cell != string.Empty)
                            {
                                lookUpRowIndex = i;
                                match = true;
                                wholeWordMatch = true;
                                if (!firstTime)
                                    break;

                                isFirstIteration = false;
                            }
                        }

                        //Wild cards matching
                        if (lookUp.Contains("*") || lookUp.Contains("?") || lookUp.Contains("~"))
                        {
                            bool matched = false;
                            if (lookUp.Contains("~"))
                            {
                                matched = cell.ToUpper().Equals(lookUp.Replace("~", string.Empty).Replace("**", "*"));
                            }
                            else if (lookUp.Contains("*"))
                            {
                                string lkup = lookUp.Replace("*", string.Empty);
                                if (lookUp.StartsWith("*") && lookUp.EndsWith("*"))
                                {
                                    matched = cell.ToUpper().Replace(TIC, string.Empty).Contains(lkup.ToUpper());
                                }
                                else if (lookUp.StartsWith("*"))
                                {
                                    matched = cell.ToUpper().Replace(TIC, string.Empty).EndsWith(lkup.ToUpper());
                                }
                                else if (lookUp.EndsWith("*"))
                                {
                                    matched = cell.ToUpper().Replace(TIC, string.Empty).StartsWith(lkup.ToUpper());
                                }
                                else
                                {
                                    matched = cell.ToUpper().Replace(TIC, string.Empty).Equals(lkup.ToUpper());
                                }

                            }
                            else if (lookUp.Contains("?"))
                            {
                                matched = cell.ToUpper().Length.Equals(lookUp.ToUpper().Length);
                            }
                            if (matched)
                            {
                                lookUpRowIndex = i;
                                match = true;
                                wholeWordMatch = true;
                                overlapsCount++;
                            }
                            // After the first counted hit firstTime is false, so the next row ends
                            // the scan for a wildcard lookup; that row replaces the hit only if it
                            // matches too.
                            if (!firstTime)
                                break;

                            isFirstIteration = false;
                        }
                        // While no qualifying cell has been met, lookUpRowIndex tracks the current
                        // row, ending on the last row before the first hit or greater value.
                        if (isFirstIteration)
                            lookUpRowIndex = i;
                        // firstTime stays true until overlapsCount records a hit; once false, the
                        // next qualifying row breaks the loop.
                        if (overlapsCount == 0)
                            firstTime = true;
                        else
                            firstTime = false;
                        // exactMatch keeps the fourth argument's flag for the final check, since
                        // match is set back to true after each row.
                        match = true;
                    }
                }
            }

            if (match || cell.Equals(lookUp))
            {
                if (cacheList != null && cacheList.Count > 0)
                {
                    if (!isLookupCachingEnabled)
                        cacheList.Sort();
                    // An empty first entry becomes "0" so the double.Parse calls in the check
                    // below receive a number.
                    cacheList[0] = cacheList[0] == string.Empty ? "0" : cacheList[0];
                }
                if (tempList != null && tempList.Count > 0 && lookUp != string.Empty)
                {
                    if (!isLookupCachingEnabled)
                        tempList.Sort();
                    tempList[0] = tempList[0] == string.Empty ? "0" : tempList[0];
                }
                //if the lookup value is a number and the cache
                //is sorted lexically and the lookup value is
                //greater the the first element in the cache,
                //then the lookup value does not exist in the cache
                if ((!wholeWordMatch && ((!isNumber || isNumber && tempList != null && tempList.Count > 0 && (double.Parse(tempList[0].ToString()) > double.Parse(lookUp))) || (!wholeWordMatch && isLookupCachingEnabled != false && isNumber != false && cacheList != null && double.Parse(cacheList[0]) > double.Parse(lookUp) || (!exactMatch && !wholeWordMatch)))))
                {
                    // Without a whole-word hit, "#N/A" results for a text lookup, for a numeric
                    // lookup below the first sorted entry of tempList or of the cache, or when
                    // exactMatch is false; any whole-word hit passes this check.
                    return "#N/A";
                }
                // The result column is resultRows + columnStartIndex - 1, so a table starting in
                // column 2 with column argument 3 reads column 4.
                if (gridData != null)
                    result = GetValueFromParentObject(gridData, lookUpRowIndex, resultRows + columnStartIndex - 1);
                else
                    result = GetValueFromParentObject(grid, lookUpRowIndex, resultRows + columnStartIndex - 1);

                // An empty result becomes "0" unless the same cell, read with false as the extra
                // argument, starts with =IF or vlookupInsideIFFormula is set.
                if (string.IsNullOrEmpty(result) && !GetValueFromParentObject(grid, lookUpRowIndex, resultRows + columnStartIndex - 1, false).ToUpper().StartsWith("=IF") && !vlookupInsideIFFormula)
                {
                    result = "0";
                }
                // A result starting with FormulaCharacter is evaluated through ParseFormula before
                // being returned.
                if (result.Length > 0 && result[0] == FormulaCharacter)
                {
                    result = ParseFormula(result);
                }
                resultRow = 0;
                // Non-numeric text not already starting with TIC is wrapped in TIC, like the other
                // text results in this file.
                if (result.Length > 0 && result[0] != TIC[0] && !double.TryParse(result, NumberStyles.Any, null, out resultRow))
                {
                    result = TIC + result + TIC;
                }
            }
            else
            {
                result = "#N/A";
            }
            return result;
        }

        /// <summary>
        /// Returns the first characters of a text argument: args[0] is the text and the optional
        /// args[1] the count, which defaults to 1. Text quoted with TIC keeps its quotes around the
        /// cut part, and text that parses as a number comes back quoted as text.
        /// </summary>
        public string ComputeLeft(string range)
        {
            string[] args = SplitArgsPreservingQuotedCommas(range);

            // More than two pieces, or empty input, is rejected below with the
            // wrong_number_arguments message, thrown or returned depending on
            // RethrowLibraryComputationExceptions.
            int arguments = args.GetLength(0);

            //validate the number of arguments
            if (arguments > 2 || string.IsNullOrEmpty(range))
            {
                if (RethrowLibraryComputationExceptions)
                {
                    throw new System.ArgumentException(FormulaErrorStrings[wrong_number_arguments]);
                }
                return FormulaErrorStrings[wrong_number_arguments];
            }


            //Validate if you have an error from precedent cells
            string result = FormulaErrorStringCheck(range, FormulaArgumentType.TextWithNumber);
            // An error value reported by FormulaErrorStringCheck for the arguments is returned
            // unchanged.
            if (ErrorStrings.Contains(result))
                return result;

            //get the text/string
            string text = args[0];
            //remove the cell value
            text = GetValueFromArg(text);
            //check to see if the text/string is a number
            double Discard = 0;
            // numberArg records whether the text is numeric, which decides the re-quoting at the
            // end.
            bool numberArg = double.TryParse(text.Replace(TIC, string.Empty), NumberStyles.Any, null, out Discard);


            //verify the text does not have tics
            bool hasTics = text.StartsWith(TIC) && text.EndsWith(TIC);

            //get the number of characters
            string numChars = (arguments == 2) ? GetValueFromArg(args[1].Replace(TIC, string.Empty)) : "1";
            //make sure there is at least one
            numChars = (arguments == 2 && string.IsNullOrEmpty(numChars)) ? "0" : numChars;

            //modify the result variable to take into consideration boolean values
            bool isBool;
            // A logical count is turned into 1 or 0 through Convert.ToInt16, so a count of TRUE
            // takes one character.
            numChars = bool.TryParse(numChars, out isBool) ? Convert.ToInt16(isBool).ToString() : numChars;

            //verify the number to take out is a number
            double number;
            // A negative count throws with the bad_formula message or returns ErrorStrings[1]; a
            // non-numeric count passes this check and goes on to ComputedValue.
            if (double.TryParse(numChars, out number))
            {
                //if the number is < 0 then we have to throw an error
                if (number < 0)
                {
                    if (RethrowLibraryComputationExceptions)
                    {
                        throw new System.ArgumentException(FormulaErrorStrings[bad_formula]);
                    }
                    return ErrorStrings[1];
                }
            }


            numChars = ComputedValue(numChars);
            int nc;
            //check to see if the number of characters is zero
            if ((int)double.Parse(numChars) == 0)
            {
                // A count that truncates to 0, such as 0.5, gives empty text.
                text = string.Empty;
            }
            else
            {
                //calculate the total number of characters to parse
                nc = (int)double.Parse(numChars) + (hasTics ? 1 : 0);

                //make sure the number of characters does not exceed the string's length
                nc = (text.Length >= nc) ? nc : text.Length;

                //get the left hand string
                text = text.Substring(0, nc);

                //make sure that the tics are not cutting out
                if (hasTics && !text.EndsWith(TIC))
                {
                    // For example, text TIC HELLO TIC with a count of 3 gives nc 4, which keeps
                    // the opening TIC and HEL, and the closing TIC is added back here; a count of
                    // 10 is capped at the length and keeps the whole quoted text.
                    text += TIC;
                }
            }

            // With UseNoAmpersandQuotes, a result quoted at both ends with no doubled TIC inside
            // loses its outer quotes.
            if (UseNoAmpersandQuotes && (text.Length > 1) && (text[0] == TIC[0]) && (text[text.Length - 1] == TIC[0]) && !text.Contains(TIC + TIC))
                text = text.Substring(1, text.Length - 2);
            // A doubled TIC is collapsed to a single one.
            if (text.Contains(TIC + TIC))
                text = text.Replace(TIC + TIC, TIC);

            // Numeric input is returned as quoted text with every inner TIC removed, so 12345 with
            // a count of 2 gives 12 wrapped in TIC.
            if (numberArg)
                text = TIC + text.Replace(TIC, string.Empty) + TIC;

            return text;
        }
    }
}
