/*
 * Holds the theme's scheme colours and its major and minor fonts, and turns theme font references
 * into real font names. GetFontName reads major or minor and the script class from the reference's
 * prefix and suffix, then takes the matching font. For East Asian or complex-script references
 * with no font set, it looks in the per-script table under a tag from GetScriptTag. A result that
 * is still empty becomes the Latin font.
 */
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Office;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>The document theme: scheme colours and major/minor fonts.</summary>
    internal class Theme
    {
        /// <summary>Scheme colours by name (dk1, lt1, accent1 ...).</summary>
        internal Dictionary<string, Color> SchemeColor { get; } = new Dictionary<string, Color>();
        internal string MajorLatin { get; set; } = "Calibri Light";
        internal string MajorEastAsian { get; set; }
        internal string MajorComplexScript { get; set; }
        internal string MinorLatin { get; set; } = "Calibri";
        internal string MinorEastAsian { get; set; }
        internal string MinorComplexScript { get; set; }
        /// <summary>Fonts by script tag (Jpan, Hans, Arab ...) for the major and minor font.</summary>
        internal Dictionary<string, string> MajorScriptFonts { get; } = new Dictionary<string, string>();
        internal Dictionary<string, string> MinorScriptFonts { get; } = new Dictionary<string, string>();

        /// <summary>Resolves a theme font reference (majorHAnsi, minorEastAsia, +mn-lt ...) to a font name.</summary>
        internal string GetFontName(string themeFont, FontScriptType scriptType, short farEastLocale)
        {
            // Both long forms (majorHAnsi) and short forms (+mj-lt) are recognised; any reference
            // not starting with major or +mj counts as minor.
            bool major = themeFont.StartsWith("major") || themeFont.StartsWith("+mj");
            bool eastAsia = themeFont.EndsWith("EastAsia") || themeFont.EndsWith("-ea");
            bool complex = themeFont.EndsWith("Bidi") || themeFont.EndsWith("-cs");
            string name = eastAsia ? (major ? MajorEastAsian : MinorEastAsian) : complex ? (major ? MajorComplexScript : MinorComplexScript) : (major ? MajorLatin : MinorLatin);
            // Example: minorEastAsia with MinorEastAsian unset and Japanese script looks up "Jpan"
            // in MinorScriptFonts. If that also fails, MinorLatin is returned.
            if (string.IsNullOrEmpty(name) && (eastAsia || complex))
            {
                string script = GetScriptTag(scriptType, farEastLocale);
                if (script != null) (major ? MajorScriptFonts : MinorScriptFonts).TryGetValue(script, out name);
            }
            return string.IsNullOrEmpty(name) ? (major ? MajorLatin : MinorLatin) : name;
        }

        private static string GetScriptTag(FontScriptType scriptType, short locale)
        {
            switch (scriptType)
            {
                case FontScriptType.Arabic: return "Arab";
                case FontScriptType.Hebrew: return "Hebr";
                case FontScriptType.Hindi: return "Deva";
                case FontScriptType.Thai: return "Thai";
                case FontScriptType.Korean: return "Hang";
                case FontScriptType.Japanese: return "Jpan";
                // Chinese text gets Hant only for locales 1028 and 3076; every other locale gets
                // Hans.
                case FontScriptType.Chinese: return locale == 1028 || locale == 3076 ? "Hant" : "Hans";
                // Other scripts take a tag from the far-east locale alone, or null, and then
                // GetFontName keeps the Latin fallback.
                default: return locale == 1041 ? "Jpan" : locale == 1042 ? "Hang" : locale == 2052 ? "Hans" : locale == 1028 ? "Hant" : null;
            }
        }
    }
}
