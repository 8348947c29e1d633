/*
 * Holds how text wraps around a floating item, starting as inline on both sides with overlap
 * allowed. Clone copies every value and then gives the copy its own polygon, so editing one item's
 * vertices leaves the other's unchanged.
 */
namespace Syncfusion.DocIO.DLS
{
    /// <summary>How text wraps around a floating item; distances in points.</summary>
    internal class WrapFormat
    {
        internal TextWrappingStyle TextWrappingStyle { get; set; } = TextWrappingStyle.Inline;
        internal TextWrappingType TextWrappingType { get; set; } = TextWrappingType.Both;
        internal float DistanceLeft { get; set; }
        internal float DistanceRight { get; set; }
        internal float DistanceTop { get; set; }
        internal float DistanceBottom { get; set; }
        internal WrapPolygon WrapPolygon { get; set; }
        internal bool AllowOverlap { get; set; } = true;

        internal WrapFormat Clone()
        {
            WrapFormat w = (WrapFormat)MemberwiseClone();
            // The null-conditional keeps an item without a polygon cloning to one without a
            // polygon.
            w.WrapPolygon = WrapPolygon?.Clone();
            return w;
        }
    }
}
