/*
 * Exposes the margins and paddings reserved around an item's laid-out content.
 */
namespace Syncfusion.Layouting
{
    internal interface ILayoutSpacingsInfo
    {
        Spacings Margins { get; }
        Spacings Paddings { get; }
    }
}
