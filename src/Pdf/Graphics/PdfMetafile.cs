using System;
using System.Drawing;

namespace Syncfusion.Pdf.Graphics
{
    /// <summary>A metafile, drawn onto a bitmap of twice its drawn size in points (144 dpi) and written as that bitmap; its records are played
    /// by MetafilePlayer when the image's Tag holds the file's bytes.</summary>
    public class PdfMetafile : PdfImage
    {
        internal PdfMetafile(Image metafile)
        {
            InternalImage = metafile;
        }

        /// <summary>Kept for the caller; the metafile becomes pixels, so its fonts are not embedded.</summary>
        public bool IsEmbedCompleteFonts { get; set; }

        internal override PdfImageData Encode(float width, float height)
        {
            SizeF size = width > 0 && height > 0 ? new SizeF(width, height) : new SizeF(InternalImage.Width, InternalImage.Height);
            float scale = Math.Min(2f, 4000f / Math.Max(size.Width, size.Height));
            int w = (int)Math.Max(1, Math.Round(size.Width * scale)), h = (int)Math.Max(1, Math.Round(size.Height * scale));
            using (Bitmap bitmap = new Bitmap(w, h))
            {
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
                    if (!(InternalImage.Tag is byte[] data && MetafilePlayer.Play(data, g, new RectangleF(0, 0, w, h))))
                        g.DrawImage(InternalImage, new Rectangle(0, 0, w, h));
                return PdfImageData.FromBitmap(bitmap);
            }
        }
    }
}
