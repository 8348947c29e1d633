using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Layouting;

namespace Syncfusion.DocIO.DLS.Rendering
{
    /// <summary>A laid-out page: PageWidgets holds header, footer and body (in that order).</summary>
    internal class Page
    {
        internal Page(WSection section, int number)
        {
            DocSection = section; Setup = section.PageSetup; Number = number;
        }
        internal WSection DocSection { get; }
        internal WPageSetup Setup { get; }
        /// <summary>The page number, from 1.</summary>
        internal int Number { get; }
        internal LayoutedWidgetList PageWidgets { get; } = new LayoutedWidgetList();
        /// <summary>Floating items behind the text: those of the header, then the footer, then the body.</summary>
        internal LayoutedWidgetList BehindWidgets { get; } = new LayoutedWidgetList();
        internal int NumberOfBehindWidgetsInHeader { get; set; }
        internal int NumberOfBehindWidgetsInFooter { get; set; }
        internal LayoutedWidgetList FootnoteWidgets { get; } = new LayoutedWidgetList();
        internal LayoutedWidgetList EndnoteWidgets { get; } = new LayoutedWidgetList();
        /// <summary>The layout info of each table cell on the page, set again before the page is drawn (a row split over pages has one per page).</summary>
        internal Dictionary<WTableCell, ILayoutInfo> CellLayoutInfos { get; } = new Dictionary<WTableCell, ILayoutInfo>();
        internal List<TrackChangesMarkups> TrackChangesMarkups { get; } = new List<TrackChangesMarkups>();
        internal Image BackgroundImage { get; set; }
        internal Color BackgroundColor { get; set; }
    }
}
