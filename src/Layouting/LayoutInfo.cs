/*
 * Plain settable implementation of ILayoutInfo that adds a flag for items laid out as line
 * numbers.
 */
using System.Drawing;

namespace Syncfusion.Layouting
{
    internal class LayoutInfo : ILayoutInfo
    {
        public SizeF Size { get; set; }
        public bool IsSkip { get; set; }
        public bool IsClipped { get; set; }
        public bool IsVerticalText { get; set; }
        public bool IsFirstItemInPage { get; set; }
        public LayoutFont Font { get; set; }
        /// <summary>
        /// Not part of ILayoutInfo, so it is reachable only through a LayoutInfo reference.
        /// </summary>
        internal bool IsLineNumberItem { get; set; }
    }
}
