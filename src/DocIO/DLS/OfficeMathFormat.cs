using Syncfusion.Office;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>Math run properties (m:rPr): style, script font, normal text, literal, alignment point.</summary>
    internal class OfficeMathFormat
    {
        internal MathStyleType Style { get; set; }
        internal MathFontType Font { get; set; }
        internal bool HasNormalText { get; set; }
        internal bool HasLiteral { get; set; }
        internal bool HasAlignment { get; set; }
    }
}
