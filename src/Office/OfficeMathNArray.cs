namespace Syncfusion.Office
{
    /// <summary>An n-ary operator (sum, integral ...) with its limits and base.</summary>
    internal class OfficeMathNArray : OfficeMathFunctionBase, IOfficeMathNArray
    {
        private bool? m_subSupLimit;

        internal OfficeMathNArray() : base(MathFunctionType.NArray)
        {
            Equation = NewMath();
            Subscript = NewMath();
            Superscript = NewMath();
        }

        public string NArrayCharacter { get; set; } = "\u222B";
        public bool HasGrow { get; set; }
        public bool HideUpperLimit { get; set; }
        public bool HideLowerLimit { get; set; }
        public OfficeMath Equation { get; }
        public OfficeMath Subscript { get; }
        public OfficeMath Superscript { get; }

        /// <summary>True when the limits sit beside the operator (subSup); by default only integrals do so.</summary>
        public bool SubSuperscriptLimit
        {
            get { return m_subSupLimit ?? (NArrayCharacter.Length == 1 && NArrayCharacter[0] >= '\u222B' && NArrayCharacter[0] <= '\u2233'); }
            set { m_subSupLimit = value; }
        }
    }
}
