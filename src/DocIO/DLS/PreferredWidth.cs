namespace Syncfusion.DocIO.DLS
{
    /// <summary>A preferred width: points for Point, percent of the available width for Percentage.</summary>
    internal class PreferredWidth
    {
        internal FtsWidth WidthType { get; set; }
        internal float Width { get; set; }

        /// <summary>The width in points for an available width, or 0 when not set.</summary>
        internal float GetWidth(float availableWidth)
        {
            switch (WidthType)
            {
                case FtsWidth.Point: return Width;
                case FtsWidth.Percentage: return availableWidth * Width / 100f;
                default: return 0;
            }
        }

        internal PreferredWidth Clone() => (PreferredWidth)MemberwiseClone();
    }
}
