/*
 * Holds the encoded pixels of one image XObject and writes them. JPEG bytes pass through
 * unchanged, with width, height and component count read from the frame header. Other images
 * become 8-bit RGB samples plus an alpha channel kept only when some pixel is not opaque; Write
 * emits that channel as a soft-mask XObject referenced from the image. Key hashes the samples and
 * alpha so equal images can share one object.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Syncfusion.Pdf.IO;

namespace Syncfusion.Pdf.Graphics
{
    /// <summary>The encoded samples of an image XObject: JPEG kept as DCT, other pixels as Flate RGB with an alpha soft mask.</summary>
    internal class PdfImageData
    {
        /// <summary>
        /// Computed once, on the first read of Key.
        /// </summary>
        private string m_key;

        internal int Width { get; private set; }
        internal int Height { get; private set; }
        internal byte[] Samples { get; private set; }
        internal byte[] Alpha { get; private set; }
        internal bool IsJpeg { get; private set; }
        internal int Components { get; private set; } = 3;

        /// <summary>A content hash, so that equal images are written once.</summary>
        internal string Key
        {
            get
            {
                if (m_key == null)
                    using (MD5 md5 = MD5.Create())
                        m_key = Convert.ToBase64String(md5.ComputeHash(Samples)) + (Alpha == null ? "" : Convert.ToBase64String(md5.ComputeHash(Alpha)));
                return m_key;
            }
        }

        /// <summary>Keeps JPEG bytes as they are, reading size and colour components from the frame header.</summary>
        internal static PdfImageData FromJpeg(byte[] jpeg)
        {
            // Starts after the 2-byte start-of-image marker. The i + 9 bound keeps every
            // frame-header byte read below inside the array.
            for (int i = 2; i + 9 < jpeg.Length;)
            {
                if (jpeg[i] != 0xFF) { i++; continue; }
                int marker = jpeg[i + 1];
                // Fill bytes, TEM, and RST0–7 and SOI markers have no length field, so they are
                // stepped over one byte at a time.
                if (marker == 0xFF || marker == 0x01 || marker >= 0xD0 && marker <= 0xD8) { i++; continue; }
                // The SOF markers are C0–CF minus C4 (DHT), C8 (JPG) and CC (DAC). After the
                // marker come length (2), precision (1), height (2), width (2) and component
                // count.
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    return new PdfImageData
                    {
                        IsJpeg = true, Samples = jpeg, Components = jpeg[i + 9],
                        Height = jpeg[i + 5] << 8 | jpeg[i + 6], Width = jpeg[i + 7] << 8 | jpeg[i + 8]
                    };
                // Other segments are skipped by their big-endian length, which counts itself but
                // not the 2 marker bytes.
                i += 2 + (jpeg[i + 2] << 8 | jpeg[i + 3]);
            }
            throw new ArgumentException("JPEG data has no frame header.");
        }

        /// <summary>Reads the pixels of a bitmap as RGB samples and, when any pixel is not opaque, an alpha mask.</summary>
        internal static PdfImageData FromBitmap(Bitmap bitmap)
        {
            int w = bitmap.Width, h = bitmap.Height;
            // The image is locked as 32bpp ARGB whatever its own format, so each pixel is B, G, R,
            // A in memory.
            BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            byte[] argb = new byte[w * 4];
            byte[] rgb = new byte[w * h * 3], alpha = new byte[w * h];
            bool transparent = false;
            try
            {
                for (int y = 0; y < h; y++)
                {
                    // Rows are copied one at a time because the stride may differ from w × 4.
                    Marshal.Copy(new IntPtr(bits.Scan0.ToInt64() + (long)y * bits.Stride), argb, 0, argb.Length);
                    for (int x = 0, p = y * w; x < w; x++, p++)
                    {
                        // BGRA is reordered to RGB, and alpha goes to its own array.
                        rgb[3 * p] = argb[4 * x + 2];
                        rgb[3 * p + 1] = argb[4 * x + 1];
                        rgb[3 * p + 2] = argb[4 * x];
                        alpha[p] = argb[4 * x + 3];
                        transparent |= alpha[p] != 255;
                    }
                }
            }
            finally
            {
                bitmap.UnlockBits(bits);
            }
            // Fully opaque images drop the alpha channel, so Write adds no soft mask.
            return new PdfImageData { Width = w, Height = h, Samples = rgb, Alpha = transparent ? alpha : null };
        }

        /// <summary>Writes the image XObject (and its soft mask).</summary>
        internal void Write(PdfWriter writer, int id)
        {
            string dict = "/Type/XObject/Subtype/Image/Width " + Width + "/Height " + Height + "/BitsPerComponent 8";
            if (IsJpeg)
            {
                // One component is written as grey, four as CMYK with an inverting Decode array,
                // and anything else as RGB.
                dict += Components == 1 ? "/ColorSpace/DeviceGray" : Components == 4 ? "/ColorSpace/DeviceCMYK/Decode[1 0 1 0 1 0 1 0]" : "/ColorSpace/DeviceRGB";
                writer.WriteStream(id, dict + "/Filter/DCTDecode", Samples, false);
                return;
            }
            if (Alpha != null)
            {
                byte[] alpha = Alpha;
                int w = Width, h = Height;
                // The mask is written as a separate Flate-compressed grey image through
                // writer.Ref, and its reference goes into the image dictionary.
                dict += "/SMask " + PdfWriter.Ref(writer.Ref(null, mask => writer.WriteStream(mask,
                    "/Type/XObject/Subtype/Image/Width " + w + "/Height " + h + "/BitsPerComponent 8/ColorSpace/DeviceGray", alpha, true)));
            }
            writer.WriteStream(id, dict + "/ColorSpace/DeviceRGB", Samples, true);
        }
    }
}
