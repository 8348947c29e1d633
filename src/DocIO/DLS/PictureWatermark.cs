using System.Drawing;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>A picture watermark; Washout lightens the picture.</summary>
    internal class PictureWatermark : Watermark
    {
        private Image m_image;
        private WPicture m_picture;

        internal PictureWatermark(WordDocument doc) : base(doc, WatermarkType.PictureWatermark) { }

        /// <summary>The picture, with its size and position.</summary>
        internal WPicture WordPicture { get => m_picture; set { m_picture = value; m_image = null; } }
        /// <summary>The image of the picture, or null without one.</summary>
        internal Image Picture => m_image ?? (m_image = m_picture?.GetImage(m_picture.ImageBytes, false));
        internal bool Washout { get; set; } = true;
    }
}
