/*
 * Read-only view of a delimiter: begin, end and separator characters, a grow flag and its argument
 * list.
 */
using System.Collections.Generic;

namespace Syncfusion.Office
{
    internal interface IOfficeMathDelimiter : IOfficeMathFunctionBase
    {
        string BeginCharacter { get; }
        string EndCharacter { get; }
        string Seperator { get; }
        bool IsGrow { get; }
        List<OfficeMath> Equation { get; }
    }
}
