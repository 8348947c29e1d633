using System.Text;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>One level of a list definition: number format, level text, start, indents.</summary>
    internal class WListLevel
    {
        private static readonly string[] s_units = { "", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine", "ten",
            "eleven", "twelve", "thirteen", "fourteen", "fifteen", "sixteen", "seventeen", "eighteen", "nineteen" };
        private static readonly string[] s_tens = { "", "", "twenty", "thirty", "forty", "fifty", "sixty", "seventy", "eighty", "ninety" };

        internal WListLevel(ListStyle owner, int levelNumber)
        {
            OwnerStyle = owner;
            LevelNumber = levelNumber;
            RestartLevel = levelNumber - 1;
            NumberFormat = "%" + (levelNumber + 1) + ".";
            ParagraphFormat = new WParagraphFormat(owner?.Document, this);
            CharacterFormat = new WCharacterFormat(owner?.Document, this);
        }

        internal ListStyle OwnerStyle { get; }
        internal int LevelNumber { get; }
        internal ListPatternType PatternType { get; set; }
        /// <summary>Level text: %1 ... %9 stand for the numbers of levels 1-9; for a bullet, the bullet character.</summary>
        internal string NumberFormat { get; set; }
        internal int StartAt { get; set; }
        internal ListNumberAlignment NumberAlignment { get; set; }
        internal LevelFollowCharacter FollowCharacter { get; set; }
        /// <summary>Show all levels' numbers as arabic numerals.</summary>
        internal bool IsLegalStyleNumbering { get; set; }
        /// <summary>The (zero-based) level whose use, or the use of an earlier level, restarts this one; -1: never restart.
        /// By default the previous level.</summary>
        internal int RestartLevel { get; set; }
        /// <summary>Indents and tab stop of the list paragraphs.</summary>
        internal WParagraphFormat ParagraphFormat { get; }
        /// <summary>Format of the number text.</summary>
        internal WCharacterFormat CharacterFormat { get; }
        internal WPicture PicBullet { get; set; }
        /// <summary>Paragraph style linked to this level.</summary>
        internal string ParaStyleName { get; set; }

        /// <summary>True when using a level with the given number restarts this one.</summary>
        internal bool IsRestartedBy(int usedLevel) => usedLevel < LevelNumber && usedLevel <= RestartLevel;

        /// <summary>The level text with its placeholders replaced by the formatted numbers.</summary>
        internal string GetListText(WListLevel[] levels, int[] numbers)
        {
            if (PatternType == ListPatternType.Bullet) return NumberFormat ?? string.Empty;
            string format = NumberFormat ?? string.Empty;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < format.Length; i++)
            {
                if (format[i] == '%' && i + 1 < format.Length && format[i + 1] >= '1' && format[i + 1] <= '9')
                {
                    int lvl = format[++i] - '1';
                    WListLevel level = levels[lvl];
                    sb.Append(IsLegalStyleNumbering && lvl < LevelNumber && level.PatternType != ListPatternType.None
                        ? numbers[lvl].ToString() : level.FormatNumber(numbers[lvl]));
                }
                else sb.Append(format[i]);
            }
            return sb.ToString();
        }

        /// <summary>A number in this level's number format.</summary>
        internal string FormatNumber(int n)
        {
            switch (PatternType)
            {
                case ListPatternType.UpRoman: return ToRoman(n);
                case ListPatternType.LowRoman: return ToRoman(n).ToLowerInvariant();
                case ListPatternType.UpLetter: return ToLetter(n);
                case ListPatternType.LowLetter: return ToLetter(n).ToLowerInvariant();
                case ListPatternType.Ordinal: return n + Suffix(n);
                case ListPatternType.Number: return Capitalize(ToWords(n));
                case ListPatternType.OrdinalText: return Capitalize(ToOrdinalWords(n));
                case ListPatternType.LeadingZero: return n >= 0 && n < 10 ? "0" + n : n.ToString();
                case ListPatternType.None: case ListPatternType.Bullet: return string.Empty;
                default: return n.ToString();
            }
        }

        /// <summary>Roman numerals, M repeated from 4000 on; 0, negatives and numbers past Word's 32767 as digits.</summary>
        internal static string ToRoman(int n)
        {
            if (n <= 0 || n > 32767) return n.ToString();
            int[] v = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
            string[] r = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < v.Length; i++)
                for (; n >= v[i]; n -= v[i]) sb.Append(r[i]);
            return sb.ToString();
        }

        /// <summary>A, B ... Z, AA, BB ... ZZ, AAA ...</summary>
        internal static string ToLetter(int n) => n <= 0 ? n.ToString() : new string((char)('A' + (n - 1) % 26), (n - 1) / 26 + 1);

        private static string Suffix(int n) => n % 100 >= 11 && n % 100 <= 13 ? "th" : n % 10 == 1 ? "st" : n % 10 == 2 ? "nd" : n % 10 == 3 ? "rd" : "th";

        private static string Capitalize(string s) => s.Length == 0 ? s : char.ToUpperInvariant(s[0]) + s.Substring(1);

        private static string ToWords(int n)
        {
            if (n < 0 || n > 999999) return n.ToString();
            if (n == 0) return "zero";
            if (n >= 1000) return ToWords(n / 1000) + " thousand" + (n % 1000 > 0 ? " " + ToWords(n % 1000) : "");
            if (n >= 100) return s_units[n / 100] + " hundred" + (n % 100 > 0 ? " " + ToWords(n % 100) : "");
            if (n >= 20) return s_tens[n / 10] + (n % 10 > 0 ? "-" + s_units[n % 10] : "");
            return s_units[n];
        }

        private static string ToOrdinalWords(int n)
        {
            string w = ToWords(n);
            if (w == n.ToString()) return n + Suffix(n);
            string[] irregular = { "one", "first", "two", "second", "three", "third", "five", "fifth", "eight", "eighth", "nine", "ninth", "twelve", "twelfth" };
            for (int i = 0; i < irregular.Length; i += 2)
                if (w.EndsWith(irregular[i])) return w.Substring(0, w.Length - irregular[i].Length) + irregular[i + 1];
            return w.EndsWith("y") ? w.Substring(0, w.Length - 1) + "ieth" : w + "th";
        }
    }
}
