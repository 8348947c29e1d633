using System.Drawing;

namespace Syncfusion.DocIO.DLS
{
    internal static class WordColor
    {
        /// <summary>Converts a 0x00BBGGRR value to a colour.</summary>
        internal static Color ConvertRGBToColor(uint rgb) => Color.FromArgb((int)(rgb & 0xFF), (int)((rgb >> 8) & 0xFF), (int)((rgb >> 16) & 0xFF));

        /// <summary>True when black text stays readable on the colour (perceived brightness above 60 of 255).</summary>
        internal static bool IsNotVeryDarkColor(Color color) => (color.R * 299 + color.G * 587 + color.B * 114) / 1000 > 60;
    }
}
