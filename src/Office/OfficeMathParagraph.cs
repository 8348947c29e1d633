using System.Collections.Generic;
using Syncfusion.DocIO.DLS;

namespace Syncfusion.Office
{
    /// <summary>The equations of one WMath (oMathPara, or a single oMath).</summary>
    internal class OfficeMathParagraph
    {
        internal OfficeMathParagraph(WMath owner)
        {
            Owner = owner;
        }

        internal WMath Owner { get; }
        internal List<OfficeMath> Maths { get; } = new List<OfficeMath>();
        internal MathJustification Justification { get; set; }
    }
}
