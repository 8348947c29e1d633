namespace Syncfusion.DocIO.DLS
{
    /// <summary>The coordinate space of a group's children (chOff, chExt), mapped onto the group's size in points.</summary>
    internal class GroupCoordinates
    {
        internal float OffsetX { get; set; }
        internal float OffsetY { get; set; }
        internal float ExtentX { get; set; }
        internal float ExtentY { get; set; }

        internal GroupCoordinates Clone() => (GroupCoordinates)MemberwiseClone();
    }
}
