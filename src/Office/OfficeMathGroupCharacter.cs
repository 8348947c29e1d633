namespace Syncfusion.Office
{
    internal class OfficeMathGroupCharacter : OfficeMathFunctionBase, IOfficeMathGroupCharacter
    {
        internal OfficeMathGroupCharacter() : base(MathFunctionType.GroupCharacter)
        {
            Equation = NewMath();
        }

        public string GroupCharacter { get; set; } = "\u23DF";
        /// <summary>True when the character is above the base (pos="top"); below by default.</summary>
        public bool HasCharacterTop { get; set; }
        /// <summary>True when the whole function aligns at its top (vertJc="top").</summary>
        public bool HasAlignTop { get; set; }
        public OfficeMath Equation { get; }
    }
}
