using Syncfusion.Office;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// Sorts characters into the script types used to choose fonts, by testing fixed Unicode ranges
    /// in order. The string overload finds the first character that decides the script and passes
    /// it to the char overload.
    /// </summary>
    internal static class TextSplitter
    {
        internal static bool IsEastAsiaScript(FontScriptType scriptType) =>
            scriptType == FontScriptType.Japanese || scriptType == FontScriptType.Korean || scriptType == FontScriptType.Chinese;

        /// <summary>The script of a character.</summary>
        internal static FontScriptType GetScriptType(char c)
        {
            if (c >= '\u0590' && c <= '\u05FF' || c >= '\uFB1D' && c <= '\uFB4F') return FontScriptType.Hebrew;
            if (c >= '\u0600' && c <= '\u06FF' || c >= '\u0750' && c <= '\u077F' || c >= '\uFB50' && c <= '\uFDFF' || c >= '\uFE70' && c <= '\uFEFF') return FontScriptType.Arabic;
            if (c >= '\u0900' && c <= '\u097F') return FontScriptType.Hindi;
            if (c >= '\u0E00' && c <= '\u0E7F') return FontScriptType.Thai;
            if (c >= '\u1100' && c <= '\u11FF' || c >= '\u3130' && c <= '\u318F' || c >= '\uAC00' && c <= '\uD7AF') return FontScriptType.Korean;
            if (c >= '\u3040' && c <= '\u30FF' || c >= '\u31F0' && c <= '\u31FF') return FontScriptType.Japanese;
            // CJK symbols, ideographs, compatibility ideographs and full-width forms map to
            // Chinese. A character in none of the ranges counts as English.
            if (c >= '\u2E80' && c <= '\u2FDF' || c >= '\u3000' && c <= '\u303F' || c >= '\u3400' && c <= '\u9FFF' || c >= '\uF900' && c <= '\uFAFF' || c >= '\uFF00' && c <= '\uFFEF') return FontScriptType.Chinese;
            return FontScriptType.English;
        }

        /// <summary>The script of the first character that is not neutral (space, digit, punctuation).</summary>
        internal static FontScriptType GetScriptType(string text)
        {
            if (text != null)
                foreach (char c in text)
                    if (char.IsLetter(c) || c > '\u2E7F') return GetScriptType(c);
            return FontScriptType.English;
        }
    }
}
