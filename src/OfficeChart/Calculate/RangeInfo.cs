namespace Syncfusion.OfficeChart.Calculate
{
    internal static class RangeInfo
    {
        /// <summary>Column letters of a one-based column index: 1 is A, 27 is AA.</summary>
        internal static string GetAlphaLabel(int col)
        {
            string label = string.Empty;
            for (; col > 0; col = (col - 1) / 26)
                label = (char)('A' + (col - 1) % 26) + label;
            return label;
        }
    }
}
