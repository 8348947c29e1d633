/*
 * Four settable float distances, one per side, all zero until set.
 */
namespace Syncfusion.Layouting
{
    internal class Spacings
    {
        internal float Left { get; set; }
        internal float Top { get; set; }
        internal float Right { get; set; }
        internal float Bottom { get; set; }
    }
}
