using System.IO;
using System.IO.Compression;

namespace Syncfusion.Compression
{
    /// <summary>Deflate data (the deflate work done by System.IO.Compression) and its zlib framing.</summary>
    internal static class ZlibCodec
    {
        /// <summary>zlib data: a 2-byte header, the deflate stream and the Adler-32 checksum.</summary>
        internal static byte[] Compress(byte[] data)
        {
            MemoryStream output = new MemoryStream();
            output.WriteByte(0x78);
            output.WriteByte(0x9C);
            using (DeflateStream deflate = new DeflateStream(output, CompressionMode.Compress, true))
                deflate.Write(data, 0, data.Length);
            uint a = 1, b = 0;
            foreach (byte x in data)
            {
                a = (a + x) % 65521;
                b = (b + a) % 65521;
            }
            uint adler = b << 16 | a;
            for (int shift = 24; shift >= 0; shift -= 8) output.WriteByte((byte)(adler >> shift));
            return output.ToArray();
        }

        /// <summary>Inflates raw deflate data (a zip entry, or zlib data after its 2-byte header) into a stream placed at its start.</summary>
        internal static MemoryStream Inflate(byte[] data, int offset, int count)
        {
            MemoryStream result = new MemoryStream();
            using (DeflateStream deflate = new DeflateStream(new MemoryStream(data, offset, count), CompressionMode.Decompress))
                deflate.CopyTo(result);
            result.Position = 0;
            return result;
        }
    }
}
