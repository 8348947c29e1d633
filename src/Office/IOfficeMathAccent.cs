/*
 * Read-only view of an accent: its character and accented argument.
 */
namespace Syncfusion.Office
{
    internal interface IOfficeMathAccent : IOfficeMathFunctionBase
    {
        string AccentCharacter { get; }
        OfficeMath Equation { get; }
    }
}
