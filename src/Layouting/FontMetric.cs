using System.Drawing;
using Syncfusion.Office;

namespace Syncfusion.Layouting
{
    /// <summary>Ascent and descent of a font in points, read from its family's design metrics.</summary>
    internal class FontMetric
    {
        internal double Ascent(Font font, FontScriptType scriptType) => Metric(font, font.FontFamily.GetCellAscent(font.Style));
        internal double Descent(Font font, FontScriptType scriptType) => Metric(font, font.FontFamily.GetCellDescent(font.Style));
        private static double Metric(Font font, int designUnits) => font.SizeInPoints * designUnits / font.FontFamily.GetEmHeight(font.Style);
    }
}
