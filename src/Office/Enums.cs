/*
 * Declares the enums that classify equation content: character range kinds, font script families,
 * the eighteen math function kinds and script positions.
 */
namespace Syncfusion.Office
{
    internal enum CharacterRangeType
    {
        None,
        WordSplit,
        RTL
    }

    internal enum FontScriptType
    {
        English,
        Arabic,
        Hebrew,
        Hindi,
        Thai,
        Korean,
        Japanese,
        Chinese
    }

    /// <summary>
    /// A single script (OfficeMathScript) reports SubSuperscript, while sub- and superscript
    /// together after the base report RightSubSuperscript.
    /// </summary>
    internal enum MathFunctionType
    {
        Fraction,
        Delimiter,
        Function,
        BorderBox,
        EquationArray,
        Radical,
        Bar,
        Matrix,
        RunElement,
        LeftSubSuperscript,
        SubSuperscript,
        RightSubSuperscript,
        Limit,
        Phantom,
        Box,
        NArray,
        Accent,
        GroupCharacter
    }

    internal enum ScriptType
    {
        Superscript,
        Subscript,
        English
    }
}
