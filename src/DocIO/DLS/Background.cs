using System.Drawing;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>A fill: the page background of the document, or the fill of a text box.</summary>
    internal class Background
    {
        internal BackgroundType Type { get; set; } = BackgroundType.None;
        internal Color Color { get; set; } = Color.White;
        internal BackgroundGradient Gradient { get; } = new BackgroundGradient();
        /// <summary>Image of a picture fill.</summary>
        internal ImageRecord ImageRecord { get; set; }
        internal byte[] ImageBytes { get => ImageRecord?.ImageBytes; set => ImageRecord = value == null ? null : new ImageRecord(value); }
    }
}
