namespace Syncfusion.DocIO.DLS
{
    /// <summary>A text column of a section: width and space after it, in points.</summary>
    internal class Column
    {
        internal Column(float width, float space)
        {
            Width = width;
            Space = space;
        }

        internal float Width { get; set; }
        internal float Space { get; set; }
    }
}
