using System.IO;

namespace Syncfusion.OfficeChart
{
    public interface IOfficeChart
    {
        /// <summary>Width of the chart picture in points.</summary>
        double Width { get; set; }
        double Height { get; set; }
        /// <summary>Draws the chart into the stream through the converter handed in; without one the stream stays empty.</summary>
        void SaveAsImage(Stream imageAsStream);
    }
}
