namespace Syncfusion.DocIO.DLS
{
    internal static class StringParser
    {
        /// <summary>True when the text is empty or holds only white-space characters.</summary>
        internal static bool IsWhitespace(string text)
        {
            if (text != null)
                foreach (char c in text)
                    if (!char.IsWhiteSpace(c)) return false;
            return true;
        }
    }
}
