/*
 * Layout info for a tab. LayoutTab is an immutable stop with a position, a justification and a
 * leader, and m_currTab holds the stop in use, from which CurrTabLeader reads the leader.
 */
namespace Syncfusion.Layouting
{
    /// <summary>Layout info of a tab character: the tab stop it went to and its leader.</summary>
    internal class TabsLayoutInfo : LayoutInfo
    {
        internal class LayoutTab
        {
            internal LayoutTab(float position, TabJustification justification, TabLeader leader) { Position = position; Justification = justification; TabLeader = leader; }
            internal float Position { get; }
            internal TabJustification Justification { get; }
            internal TabLeader TabLeader { get; }
        }
        internal LayoutTab m_currTab;
        /// <summary>
        /// With no current stop set, the leader falls back to NoLeader instead of failing on null.
        /// </summary>
        internal TabLeader CurrTabLeader => m_currTab != null ? m_currTab.TabLeader : TabLeader.NoLeader;
        internal double PageMarginLeft { get; set; }
        internal double PageMarginRight { get; set; }
        internal float TabWidth { get; set; }
        internal bool IsTabWidthUpdatedBasedOnIndent { get; set; }
    }
}
