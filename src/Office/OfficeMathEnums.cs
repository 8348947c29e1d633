/*
 * Enums for fraction style, limit placement, justification, alignments, style and font of equation
 * content; each first member, value zero, is an unset property's default.
 */
namespace Syncfusion.Office
{
    internal enum MathFractionType { NormalFractionBar, NoFractionBar, SkewedFractionBar, FractionInline }
    internal enum MathLimitType { LowerLimit, UpperLimit }
    internal enum MathJustification { CenterGroup, Center, Left, Right }
    internal enum MathVerticalAlignment { Center, Top, Bottom }
    internal enum MathHorizontalAlignment { Center, Left, Right }
    internal enum MathStyleType { Italic, Regular, Bold, BoldItalic }
    internal enum MathFontType { Roman, Script, Fraktur, DoubleStruck, SansSerif, Monospace }
}
