using Syncfusion.Office;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>Fonts to use for characters of a Unicode range that the run's font lacks.</summary>
    internal class FallbackFont
    {
        internal FallbackFont(uint startUnicodeRange, uint endUnicodeRange, string fontNames)
        {
            StartUnicodeRange = startUnicodeRange;
            EndUnicodeRange = endUnicodeRange;
            FontNames = fontNames;
        }

        internal uint StartUnicodeRange { get; set; }
        internal uint EndUnicodeRange { get; set; }
        /// <summary>Comma-separated font names, tried in order.</summary>
        internal string FontNames { get; set; }
    }
}
