using System.Drawing;
using Syncfusion.DocIO.DLS;

namespace Syncfusion.DocIO.ReaderWriter.Biff_Records
{
    /// <summary>A border of a picture as the binary format keeps it; LineWidth in eighths of a point.</summary>
    internal class BorderCode
    {
        internal BorderStyle BorderType { get; set; }
        internal int LineWidth { get; set; }
        internal Color LineColorExt { get; set; } = Color.Empty;

        internal BorderCode MemberwiseCloneCode() => (BorderCode)MemberwiseClone();
    }
}
