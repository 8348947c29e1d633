using System;
using System.Drawing;

namespace Syncfusion.Pdf.Graphics
{
    /// <summary>An image drawn as an image XObject.</summary>
    public abstract class PdfImage
    {
        private PdfImageData m_data;

        /// <summary>The System.Drawing image this PDF image was made from, if any.</summary>
        public Image InternalImage { get; protected set; }
        public PdfTag PdfTag { get; set; }

        /// <summary>The encoded pixels, made on first use for the size (in points) the image is first drawn at.</summary>
        internal PdfImageData GetData(float width, float height)
        {
            return m_data ?? (m_data = Encode(Math.Abs(width), Math.Abs(height)));
        }

        internal abstract PdfImageData Encode(float width, float height);
    }
}
