using System.Text;

namespace Syncfusion.DocIO.Rendering
{
    /// <summary>Turns Arabic letters into their contextual presentation forms (isolated, final, initial, medial).</summary>
    internal class ArabicShapeRenderer
    {
        // Per letter from U+0621: isolated form in presentation forms B, and how many forms it has
        // (1: no joining, 2: joins only to the right, 4: joins on both sides).
        private static readonly ushort[] s_forms =
        {
            0xFE80, 0xFE81, 0xFE83, 0xFE85, 0xFE87, 0xFE89, 0xFE8D, 0xFE8F, 0xFE93, 0xFE95, 0xFE99, 0xFE9D, 0xFEA1, 0xFEA5,
            0xFEA9, 0xFEAB, 0xFEAD, 0xFEAF, 0xFEB1, 0xFEB5, 0xFEB9, 0xFEBD, 0xFEC1, 0xFEC5, 0xFEC9, 0xFECD
        };
        private static readonly byte[] s_count = { 1, 2, 2, 2, 2, 4, 2, 4, 2, 4, 4, 4, 4, 4, 2, 2, 2, 2, 4, 4, 4, 4, 4, 4, 4, 4 };
        // U+0641 .. U+064A
        private static readonly ushort[] s_forms2 = { 0xFED1, 0xFED5, 0xFED9, 0xFEDD, 0xFEE1, 0xFEE5, 0xFEE9, 0xFEED, 0xFEEF, 0xFEF1 };
        private static readonly byte[] s_count2 = { 4, 4, 4, 4, 4, 4, 4, 2, 2, 4 };

        private static bool GetForm(char c, out int isolated, out int count)
        {
            isolated = 0; count = 0;
            if (c >= 0x0621 && c <= 0x063A) { isolated = s_forms[c - 0x0621]; count = s_count[c - 0x0621]; }
            else if (c >= 0x0641 && c <= 0x064A) { isolated = s_forms2[c - 0x0641]; count = s_count2[c - 0x0641]; }
            return count > 0;
        }

        private static bool IsTransparent(char c) => c >= 0x064B && c <= 0x065F || c == 0x0670;

        /// <summary>Shapes the text (in logical order); level is the embedding level and is kept for the caller's order.</summary>
        internal string Shape(char[] text, int level)
        {
            StringBuilder result = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                int isolated, count;
                if (!GetForm(c, out isolated, out count))
                {
                    result.Append(c);
                    continue;
                }
                int p = i - 1, n = i + 1;
                while (p >= 0 && IsTransparent(text[p])) p--;
                while (n < text.Length && IsTransparent(text[n])) n++;
                int pi, pc, ni, nc;
                bool joinPrev = p >= 0 && GetForm(text[p], out pi, out pc) && pc == 4;
                bool joinNext = count == 4 && n < text.Length && GetForm(text[n], out ni, out nc) && nc > 1;
                if (c == 0x0644 && n < text.Length && text[n] >= 0x0622 && text[n] <= 0x0627 && text[n] != 0x0624 && text[n] != 0x0626)
                {
                    // Lam followed by an alef becomes one lam-alef ligature.
                    int ligature = text[n] == 0x0622 ? 0xFEF5 : text[n] == 0x0623 ? 0xFEF7 : text[n] == 0x0625 ? 0xFEF9 : 0xFEFB;
                    result.Append((char)(ligature + (joinPrev ? 1 : 0)));
                    i = n;
                    continue;
                }
                int form = count == 1 ? 0 : joinPrev && joinNext ? 3 : joinPrev ? 1 : joinNext ? 2 : 0;
                result.Append((char)(isolated + form));
            }
            return result.ToString();
        }

        internal void Dispose() { }
    }
}
