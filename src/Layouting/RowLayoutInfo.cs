/*
 * Extends LayoutInfo with two flags about a row's height and splitting.
 */
namespace Syncfusion.Layouting
{
    internal class RowLayoutInfo : LayoutInfo
    {
        internal bool IsExactlyRowHeight { get; set; }
        internal bool IsRowSplittedByFloatingItem { get; set; }
    }
}
