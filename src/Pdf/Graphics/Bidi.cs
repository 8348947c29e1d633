using System;
using System.Collections.Generic;
using System.Text;

namespace Syncfusion.Pdf.Graphics
{
    /// <summary>Bidirectional ordering (the layout's lines and drawn strings): levels from character classes, display order from levels.</summary>
    internal static class Bidi
    {
        private const string Mirrored = "()[]{}<>";

        internal static bool IsRightToLeft(int c) => c >= 0x590 && c <= 0x8FF || c >= 0xFB1D && c <= 0xFDFF || c >= 0xFE70 && c <= 0xFEFF;

        /// <summary>Levels of classes 0 neutral, 1 left-to-right, 2 right-to-left, 3 number: neutrals between two of one direction
        /// (numbers count as right-to-left) take it, others the paragraph's; right-to-left is 1, numbers (and left-to-right in a
        /// right-to-left paragraph) 2.</summary>
        internal static int[] GetLevels(int[] classes, bool rightToLeft)
        {
            int n = classes.Length, paragraph = rightToLeft ? 2 : 1;
            for (int i = 0; i < n; i++)
            {
                if (classes[i] != 0) continue;
                int j = i;
                while (j < n && classes[j] == 0) j++;
                int before = i > 0 ? Math.Min(classes[i - 1], 2) : paragraph, after = j < n ? Math.Min(classes[j], 2) : paragraph;
                for (int k = i; k < j; k++) classes[k] = before == after ? before : paragraph;
                i = j - 1;
            }
            int[] levels = new int[n];
            for (int i = 0; i < n; i++)
                levels[i] = classes[i] == 2 ? 1 : classes[i] == 3 || rightToLeft ? 2 : 0;
            return levels;
        }

        /// <summary>The display order of items: from the highest level down to 1, each run at that level or higher is reversed.</summary>
        internal static int[] GetVisualOrder(IList<int> levels)
        {
            int[] order = new int[levels.Count];
            int max = 0;
            for (int i = 0; i < order.Length; i++) { order[i] = i; max = Math.Max(max, levels[i]); }
            for (int level = max; level >= 1; level--)
                for (int i = 0; i < order.Length; i++)
                {
                    if (levels[order[i]] < level) continue;
                    int j = i;
                    while (j < order.Length && levels[order[j]] >= level) j++;
                    Array.Reverse(order, i, j - i);
                    i = j;
                }
            return order;
        }

        /// <summary>Puts text into display order, right-to-left characters with mirrored brackets.</summary>
        internal static string ToVisual(string text, bool rightToLeft)
        {
            List<int> chars = new List<int>(PdfTrueTypeFont.CodePoints(text));
            int[] classes = new int[chars.Count];
            bool anyRtl = false;
            for (int i = 0; i < chars.Count; i++)
            {
                int c = chars[i];
                classes[i] = IsRightToLeft(c) ? 2 : c < 0x10000 && char.IsLetterOrDigit((char)c) || c >= 0x10000 ? 1 : 0;
                anyRtl |= classes[i] == 2;
            }
            if (!anyRtl && !rightToLeft) return text;
            int[] levels = GetLevels(classes, rightToLeft);
            StringBuilder result = new StringBuilder();
            foreach (int i in GetVisualOrder(levels))
            {
                int c = chars[i], m = levels[i] == 1 && c < 128 ? Mirrored.IndexOf((char)c) : -1;
                result.Append(char.ConvertFromUtf32(m >= 0 ? Mirrored[m ^ 1] : c));
            }
            return result.ToString();
        }
    }
}
