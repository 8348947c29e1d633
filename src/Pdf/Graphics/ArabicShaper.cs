using System.Text;
using Syncfusion.Pdf.Graphics.Fonts;

namespace Syncfusion.Pdf.Graphics
{
    /// <summary>Replaces Arabic letters by their joined presentation forms (U+FE80..U+FEFC), lam-alef by its ligature.</summary>
    internal static class ArabicShaper
    {
        private const string Counts = "12222424244444222244444444" + "4444444224";
        private static readonly int[] s_first = new int[Counts.Length];

        static ArabicShaper()
        {
            for (int i = 0, code = 0xFE80; i < Counts.Length; code += Counts[i] - '0', i++) s_first[i] = code;
        }

        /// <summary>Index of a letter in the table, or -1 (0x640 tatweel joins but has no forms).</summary>
        private static int Index(char c)
        {
            return c >= 0x621 && c <= 0x63A ? c - 0x621 : c >= 0x641 && c <= 0x64A ? c - 0x641 + 26 : -1;
        }

        private static bool IsMark(char c)
        {
            return c >= 0x64B && c <= 0x65F || c == 0x670;
        }

        private static bool JoinsNext(char c)
        {
            int i = Index(c);
            return c == 0x640 || i >= 0 && Counts[i] == '4';
        }

        private static bool JoinsPrevious(char c)
        {
            int i = Index(c);
            return c == 0x640 || i >= 0 && Counts[i] != '1';
        }

        private static char Neighbour(string text, int i, int step)
        {
            for (i += step; i >= 0 && i < text.Length; i += step)
                if (!IsMark(text[i])) return text[i];
            return '\0';
        }

        /// <summary>The shaped text in logical order; forms the font (when given) lacks are left as base letters.</summary>
        internal static string Shape(string text, TtfFile font)
        {
            StringBuilder sb = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                int index = Index(c);
                if (index < 0) { sb.Append(c); continue; }
                bool prev = JoinsNext(Neighbour(text, i, -1)), next = Counts[index] == '4' && JoinsPrevious(Neighbour(text, i, 1));
                int alef = c == 0x644 && i + 1 < text.Length ? "\u0622\u0623\u0625\u0627".IndexOf(text[i + 1]) : -1;
                int form = alef >= 0 ? 0xFEF5 + 2 * alef + (prev ? 1 : 0)
                    : s_first[index] + (Counts[index] == '1' ? 0 : prev && next ? 3 : prev ? 1 : next ? 2 : 0);
                if (font != null && font.GetGlyph(form) == 0) { sb.Append(c); continue; }
                sb.Append((char)form);
                if (alef >= 0) i++;
            }
            return sb.ToString();
        }

        /// <summary>The base letter of a presentation form for the ToUnicode map; lam-alef ligatures stay as they are.</summary>
        internal static string BaseText(int form)
        {
            for (int i = s_first.Length - 1; i >= 0 && form < 0xFEF5; i--)
                if (form >= s_first[i]) return ((char)(i < 26 ? 0x621 + i : 0x641 + i - 26)).ToString();
            return char.ConvertFromUtf32(form);
        }
    }
}
