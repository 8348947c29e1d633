/*
 * Holds four page margins in points. The constructor takes them in left, top, right, bottom order,
 * and each can be changed on its own afterwards.
 */
namespace Syncfusion.DocIO.DLS
{
    /// <summary>Page margins in points.</summary>
    internal class MarginsF
    {
        internal MarginsF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        internal float Left { get; set; }
        internal float Top { get; set; }
        internal float Right { get; set; }
        internal float Bottom { get; set; }
    }
}
