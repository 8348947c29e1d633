using System.Globalization;

namespace Syncfusion.OfficeChart.Calculate
{
    internal partial class CalcEngine
    {
        /// <summary>SUM: numbers in references are added (text and logicals there are skipped).</summary>
        public string ComputeSum(string args)
        {
            double sum = 0, number;
            foreach (string arg in SplitArgsPreservingQuotedCommas(args))
            {
                bool reference = IsCellReference(arg);
                string[] values = reference ? GetCellsFromArgs(arg) : new string[] { GetValueFromArg(arg) };
                // A quoted list is an array constant or an array result.
                if (!reference && values[0].StartsWith(TIC) && values[0].IndexOfAny(new char[] { ';', ',' }) > -1)
                {
                    values = StripTics(values[0]).Split(';', ',');
                    reference = true;
                }
                foreach (string item in values)
                {
                    string value = reference && IsCellReference(item) ? GetValueFromArg(item) : item;
                    if (ErrorStrings.Contains(value))
                        return value;
                    if (double.TryParse(reference ? value : StripTics(value), NumberStyles.Any, null, out number))
                        sum += number;
                    else if (!reference && value == TRUEVALUESTR)
                        sum++;
                    else if (!reference && value.Length > 0 && value != FALSEVALUESTR)
                        return ErrorStrings[1];
                }
            }
            return sum.ToString();
        }

        /// <summary>N: a number stays, TRUE is 1, anything else 0.</summary>
        public string ComputeN(string arg)
        {
            string value = GetValueFromArg(arg);
            double number;
            if (ErrorStrings.Contains(value))
                return value;
            if (value == TRUEVALUESTR)
                return "1";
            return double.TryParse(value, NumberStyles.Any, null, out number) ? number.ToString() : "0";
        }

        public string ComputeIsNumber(string arg)
        {
            double number;
            return double.TryParse(GetValueFromArg(arg), NumberStyles.Any, null, out number) ? TRUEVALUESTR : FALSEVALUESTR;
        }

        public string ComputeIsLogical(string arg)
        {
            string value = GetValueFromArg(arg);
            return value == TRUEVALUESTR || value == FALSEVALUESTR ? TRUEVALUESTR : FALSEVALUESTR;
        }

        /// <summary>
        /// The LOOKUP result vector: as many cells as the lookup vector, in its direction, from the
        /// first cell of the given result; the lookup vector itself when no result is given.
        /// </summary>
        private string GetResultRange(string lookUpVector, string resultRange, ref bool calculateAgain)
        {
            calculateAgain = false;
            if (resultRange.Length == 0)
                return lookUpVector;
            int colon = lookUpVector.IndexOf(':');
            int rows = System.Math.Abs(RowIndex(lookUpVector.Substring(colon + 1)) - RowIndex(lookUpVector));
            int cols = System.Math.Abs(ColIndex(lookUpVector.Substring(colon + 1)) - ColIndex(lookUpVector));
            int row = RowIndex(resultRange), col = ColIndex(resultRange);
            string start = GetSheetTokenFromReference(resultRange) + RangeInfo.GetAlphaLabel(col) + row;
            return start + ":" + RangeInfo.GetAlphaLabel(col + cols) + (row + rows);
        }
    }
}
