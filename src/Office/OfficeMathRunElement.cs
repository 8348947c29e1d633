/*
 * Run function pairing a paragraph item, null until set, with its own math format object created
 * per instance.
 */
using Syncfusion.DocIO.DLS;

namespace Syncfusion.Office
{
    internal class OfficeMathRunElement : OfficeMathFunctionBase, IOfficeMathRunElement
    {
        internal OfficeMathRunElement() : base(MathFunctionType.RunElement) { }

        public ParagraphItem Item { get; set; }
        public OfficeMathFormat MathFormat { get; } = new OfficeMathFormat();
    }
}
