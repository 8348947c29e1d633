/*
 * Read-only view of a group character, its position flags and argument.
 */
namespace Syncfusion.Office
{
    internal interface IOfficeMathGroupCharacter : IOfficeMathFunctionBase
    {
        string GroupCharacter { get; }
        bool HasCharacterTop { get; }
        bool HasAlignTop { get; }
        OfficeMath Equation { get; }
    }
}
