using Syncfusion.Office;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>An equation in a paragraph (oMath inline, oMathPara on its own line).</summary>
    internal class WMath : ParagraphItem
    {
        internal WMath(WordDocument doc) : base(doc)
        {
            MathParagraph = new OfficeMathParagraph(this);
        }

        public override EntityType EntityType => EntityType.Math;
        internal OfficeMathParagraph MathParagraph { get; private set; }
        /// <summary>True for a display equation (oMathPara), false for one inside text.</summary>
        internal bool IsDisplay { get; set; }
    }
}
