using System.IO;

namespace Syncfusion.OfficeChart
{
    /// <summary>Draws a chart as a picture; a caller of the library hands one in.</summary>
    public interface IOfficeChartToImageConverter
    {
        void SaveAsImage(IOfficeChart chart, Stream imageAsStream);
    }
}
