using System.Collections.Generic;

namespace Syncfusion.Office
{
    /// <summary>Arguments between begin and end characters, split by a separator (d).</summary>
    internal class OfficeMathDelimiter : OfficeMathFunctionBase, IOfficeMathDelimiter
    {
        internal OfficeMathDelimiter() : base(MathFunctionType.Delimiter) { }

        public string BeginCharacter { get; set; } = "(";
        public string EndCharacter { get; set; } = ")";
        public string Seperator { get; set; } = "|";
        public bool IsGrow { get; set; } = true;
        /// <summary>True when the characters match the content's full height (shp="match").</summary>
        internal bool IsShapeMatch { get; set; }
        public List<OfficeMath> Equation { get; } = new List<OfficeMath>();

        internal OfficeMath AddEquation()
        {
            OfficeMath math = NewMath();
            Equation.Add(math);
            return math;
        }
    }
}
