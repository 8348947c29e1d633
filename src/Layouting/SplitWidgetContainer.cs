namespace Syncfusion.Layouting
{
    /// <summary>The rest of a container (paragraph, text body, cell) from a child on, after a split.</summary>
    internal class SplitWidgetContainer : IWidgetContainer
    {
        internal SplitWidgetContainer(IWidgetContainer container, IWidget firstWidget, int firstIndex)
        {
            RealWidgetContainer = container; FirstWidget = firstWidget; FirstIndex = firstIndex;
        }
        internal IWidgetContainer RealWidgetContainer { get; }
        /// <summary>The first child to lay out: the child at FirstIndex or a remainder of it.</summary>
        internal IWidget FirstWidget { get; }
        internal int FirstIndex { get; }
        /// <summary>The number of the container's children from FirstIndex on.</summary>
        internal int Count => Layouter.GetChildCount(RealWidgetContainer) - FirstIndex;
        public ILayoutInfo LayoutInfo => RealWidgetContainer.LayoutInfo;
        public void InitLayoutInfo() { }
    }
}
