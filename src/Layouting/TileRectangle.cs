namespace Syncfusion.Layouting
{
    /// <summary>Offsets (fractions of the size) by which a fill picture is stretched.</summary>
    internal class TileRectangle
    {
        internal float LeftOffset { get; set; }
        internal float TopOffset { get; set; }
        internal float RightOffset { get; set; }
        internal float BottomOffset { get; set; }
    }
}
