using System.Collections.Generic;
using System.Text;

namespace Syncfusion.Pdf.Graphics
{
    /// <summary>Puts right-to-left text into display order: runs are reordered, right-to-left runs reversed with mirrored brackets.</summary>
    internal static class Bidi
    {
        private const string Mirrored = "()[]{}<>";

        internal static string ToVisual(string text, bool rightToLeft)
        {
            List<int> chars = new List<int>(PdfTrueTypeFont.CodePoints(text));
            int[] dir = new int[chars.Count];
            bool anyRtl = false;
            for (int i = 0; i < chars.Count; i++)
            {
                int c = chars[i];
                dir[i] = c >= 0x590 && c <= 0x8FF || c >= 0xFB1D && c <= 0xFDFF || c >= 0xFE70 && c <= 0xFEFF ? 1
                    : c < 0x10000 && char.IsLetterOrDigit((char)c) || c >= 0x10000 ? -1 : 0;
                anyRtl |= dir[i] == 1;
            }
            if (!anyRtl && !rightToLeft) return text;
            int paragraph = rightToLeft ? 1 : -1;
            for (int i = 0; i < dir.Length; i++)
            {
                if (dir[i] != 0) continue;
                int j = i;
                while (j < dir.Length && dir[j] == 0) j++;
                int before = i > 0 ? dir[i - 1] : paragraph, after = j < dir.Length ? dir[j] : paragraph;
                for (int k = i; k < j; k++) dir[k] = before == after ? before : paragraph;
                i = j - 1;
            }
            List<string> runs = new List<string>();
            for (int i = 0; i < chars.Count;)
            {
                int j = i;
                StringBuilder run = new StringBuilder();
                for (; j < chars.Count && dir[j] == dir[i]; j++)
                {
                    int c = chars[j], m = dir[i] == 1 && c < 128 ? Mirrored.IndexOf((char)c) : -1;
                    string s = char.ConvertFromUtf32(m >= 0 ? Mirrored[m ^ 1] : c);
                    if (dir[i] == 1) run.Insert(0, s); else run.Append(s);
                }
                runs.Add(run.ToString());
                i = j;
            }
            if (rightToLeft) runs.Reverse();
            return string.Concat(runs);
        }
    }
}
