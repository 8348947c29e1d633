/*
 * A font as a name and size, defaulting to Calibri at 11.
 */
namespace Syncfusion.OfficeChart.Implementation
{
    internal class FontImpl
    {
        internal string FontName { get; set; } = "Calibri";
        internal double Size { get; set; } = 11;
    }
}
