using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Syncfusion.Pdf.Graphics
{
    /// <summary>A raster image: JPEG data is kept as DCT, other pixels are written as Flate RGB with an alpha soft mask.</summary>
    public class PdfBitmap : PdfImage
    {
        private readonly byte[] m_jpeg;

        internal PdfBitmap(Image image)
        {
            InternalImage = image;
        }

        internal PdfBitmap(byte[] jpeg)
        {
            m_jpeg = jpeg;
        }

        /// <summary>JPEG quality (0-100) used when a JPEG image has to be encoded again.</summary>
        public long Quality { get; set; } = 100;

        internal override PdfImageData Encode(float width, float height)
        {
            if (m_jpeg != null)
                return PdfImageData.FromJpeg(m_jpeg);
            if (InternalImage.RawFormat.Equals(ImageFormat.Jpeg))
            {
                ImageCodecInfo codec = System.Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == ImageFormat.Jpeg.Guid);
                EncoderParameters parameters = new EncoderParameters(1);
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, Quality < 0 || Quality > 100 ? 100L : Quality);
                using (MemoryStream stream = new MemoryStream())
                {
                    InternalImage.Save(stream, codec, parameters);
                    return PdfImageData.FromJpeg(stream.ToArray());
                }
            }
            Bitmap bitmap = InternalImage as Bitmap;
            if (bitmap != null)
                return PdfImageData.FromBitmap(bitmap);
            using (bitmap = new Bitmap(InternalImage))
                return PdfImageData.FromBitmap(bitmap);
        }
    }
}
