/*
 * Read-only view of an n-ary operator: its character, grow and limit flags, and three arguments
 * for the base and the limits.
 */
namespace Syncfusion.Office
{
    internal interface IOfficeMathNArray : IOfficeMathFunctionBase
    {
        string NArrayCharacter { get; }
        bool HasGrow { get; }
        bool SubSuperscriptLimit { get; }
        bool HideUpperLimit { get; }
        bool HideLowerLimit { get; }
        OfficeMath Equation { get; }
        OfficeMath Subscript { get; }
        OfficeMath Superscript { get; }
    }
}
