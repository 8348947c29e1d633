using System.Drawing;

namespace Syncfusion.Layouting
{
    /// <summary>An empty widget that only takes room (e.g. an empty line's height).</summary>
    internal class LeafEmtyWidget : IWidget
    {
        internal LeafEmtyWidget(SizeF size) { LayoutInfo = new LayoutInfo { Size = size }; }
        public ILayoutInfo LayoutInfo { get; }
        public void InitLayoutInfo() { }
    }
}
