/*
 * Turns the picture and drawing data of a binary Word document into document objects. ReadPicture
 * starts at a picture header in the Data stream, passes the drawing records that follow to
 * ReadDrawingRecords, then sizes, crops and borders the resulting WPicture. ReadDrawings fills the
 * shared maps from the table stream: anchors by character position, shape containers by shape id,
 * blip store entry positions and text box story ranges. GetStoredImage resolves a 1-based blip
 * index only against entries collected while walking the table stream, so that walk must come
 * first. ReadBlip turns each blip record into a standalone image file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Compression;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.ReaderWriter.Biff_Records;
using Syncfusion.DocIO.ReaderWriter.DataStreamParser.Escher;

namespace Syncfusion.DocIO.ReaderWriter
{
    /// <summary>The binary document reader: inline pictures (a PICF in the Data stream), floating pictures and text boxes (drawing records).</summary>
    internal partial class WordReader
    {
        /// <summary>
        /// Keyed by anchor character position, with header anchors shifted by headerStart; each
        /// value holds five 32-bit fields and one 16-bit field from a 26-byte entry. A repeated
        /// position keeps the last entry.
        /// </summary>
        private readonly Dictionary<int, int[]> m_anchors = new Dictionary<int, int[]>();
        /// <summary>
        /// Shape containers by the id read from their 0xF00A record, filled by every
        /// ReadDrawingRecords call, so later records with the same id replace earlier ones.
        /// </summary>
        private readonly Dictionary<int, ShapeContainer> m_shapes = new Dictionary<int, ShapeContainer>();
        /// <summary>
        /// Positions in m_table of 0xF007 records, in the order met; GetStoredImage treats index 1
        /// as the first of them.
        /// </summary>
        private readonly List<int> m_blipEntries = new List<int>();
        /// <summary>
        /// Maps the 32-bit value at offset 14 of each 22-byte text box entry to a start and end
        /// character position.
        /// </summary>
        private readonly Dictionary<int, int[]> m_textBoxStories = new Dictionary<int, int[]>();

        #region Inline pictures

        /// <summary>Reads the picture whose PICF is at an offset of the Data stream; null when it holds no image.</summary>
        private WPicture ReadPicture(int offset)
        {
            // The 68-byte header must fit, because the fixed fields below are read up to byte 50
            // and the Sprm wraps all 68 bytes.
            if (offset < 0 || offset + 68 > m_data.Length)
                return null;
            // The 32-bit total size at the start is added as a long and clamped to the stream, so
            // a huge or corrupt size cannot overflow or run past the data.
            int end = (int)Math.Min(m_data.Length, (long)offset + BitConverter.ToInt32(m_data, offset));
            // Drawing records start after the header, whose size is the 16-bit value at offset 4.
            int pos = offset + BitConverter.ToUInt16(m_data, offset + 4);
            // When the 16-bit value at offset 6 is 0x66, a block prefixed by its own length byte
            // comes first and is skipped.
            if (BitConverter.ToInt16(m_data, offset + 6) == 0x66 && pos < end)
                pos += 1 + m_data[pos];
            WPicture picture = new WPicture(m_doc);
            byte[] image = null;
            ShapeContainer container = ReadDrawingRecords(m_data, pos, end, ref image);
            // A picture is produced only when the drawing records yielded an image; the container
            // alone is not enough.
            if (image == null)
                return null;
            picture.ImageBytes = image;
            picture.PictureShape.ShapeContainer = container;
            Sprm picf = new Sprm(0, m_data, offset, 68);
            int width = picf.ShortAt(28), height = picf.ShortAt(30), scaleX = (ushort)picf.ShortAt(32), scaleY = (ushort)picf.ShortAt(34);
            int cropLeft = picf.ShortAt(36), cropTop = picf.ShortAt(38), cropRight = picf.ShortAt(40), cropBottom = picf.ShortAt(42);
            // Sizes are in twips and scales in thousandths, so the result is in points: width
            // 2880, crops 0 and scale 1000 give 2880*1000/20000 = 144. Crops become percentages of
            // the uncropped size, for example a left crop of 288 on 2880 gives 10. Nonpositive
            // sizes leave all of these unset and avoid division by zero.
            if (width > 0 && height > 0)
            {
                picture.Width = (width - cropLeft - cropRight) * scaleX / 20000f;
                picture.Height = (height - cropTop - cropBottom) * scaleY / 20000f;
                picture.FillRectangle.LeftOffset = cropLeft * 100f / width;
                picture.FillRectangle.TopOffset = cropTop * 100f / height;
                picture.FillRectangle.RightOffset = cropRight * 100f / width;
                picture.FillRectangle.BottomOffset = cropBottom * 100f / height;
            }
            PictureDescriptor descriptor = picture.PictureShape.PictureDescriptor;
            BorderCode[] borders = { descriptor.BorderTop, descriptor.BorderLeft, descriptor.BorderBottom, descriptor.BorderRight };
            // Each border takes four bytes starting at 46, in top, left, bottom, right order:
            // width, then style index, then color. A style index beyond the table falls back to no
            // border.
            for (int i = 0; i < 4; i++)
            {
                int type = picf.ByteAt(47 + i * 4);
                borders[i].BorderType = type < s_borderStyles.Length ? s_borderStyles[type] : BorderStyle.None;
                borders[i].LineWidth = picf.ByteAt(46 + i * 4);
                borders[i].LineColorExt = GetIcoColor(picf.ByteAt(48 + i * 4));
            }
            return picture;
        }

        #endregion

        #region Drawing records

        /// <summary>Walks drawing records: shapes' options are kept by shape id, blip entries listed, the first image read
        /// returned in image. Returns the last shape met; in a group's records (members given), the group's own shape with its members.</summary>
        private ShapeContainer ReadDrawingRecords(byte[] source, int pos, int end, ref byte[] image, List<ShapeContainer> members = null)
        {
            ShapeContainer container = null, last = null;
            while (pos + 8 <= end)
            {
                // Every record begins with an 8-byte header: a 16-bit word whose upper 12 bits are
                // the instance, a 16-bit type and a 32-bit length.
                int instance = BitConverter.ToUInt16(source, pos) >> 4, type = BitConverter.ToUInt16(source, pos + 2);
                int length = BitConverter.ToInt32(source, pos + 4), data = pos + 8;
                // A negative length or one running past end is cut to what remains, so the walk
                // stops at end instead of failing.
                if (length < 0 || data + length > end)
                    length = end - data;
                if (type >= 0xF000 && type <= 0xF004)
                {
                    // Container types are walked recursively; only 0xF003 gets a member list, so
                    // its call returns the group's shape with the shapes found inside it attached.
                    last = ReadDrawingRecords(source, data, data + length, ref image, type == 0xF003 ? new List<ShapeContainer>() : null);
                    if (last != null)
                        members?.Add(last);
                }
                else if (type == 0xF00A && length >= 8)
                {
                    // The 0xF00A, bounds and option records met in one call share one container,
                    // which is created by whichever of them comes first.
                    last = container = container ?? new ShapeContainer();
                    m_shapes[container.Id = BitConverter.ToInt32(source, data)] = container;
                    container.ShapeType = instance;
                    container.Flags = BitConverter.ToInt32(source, data + 4);
                }
                else if ((type == 0xF009 || type == 0xF00F) && length >= 16)
                {
                    container = container ?? new ShapeContainer();
                    Rectangle bounds = Rectangle.FromLTRB(BitConverter.ToInt32(source, data), BitConverter.ToInt32(source, data + 4), BitConverter.ToInt32(source, data + 8), BitConverter.ToInt32(source, data + 12));
                    if (type == 0xF009)
                        container.GroupBounds = bounds;
                    else
                        container.ChildBounds = bounds;
                }
                else if (type == 0xF00B || type == 0xF122)
                {
                    container = container ?? new ShapeContainer();
                    ShapeOptions options = type == 0xF00B ? container.ShapeOptions ?? new ShapeOptions() : new ShapeOptions();
                    // Complex options keep their data after the table, in the order of the options.
                    for (int i = 0, complex = data + instance * 6; i < instance && i * 6 + 6 <= length; i++)
                    {
                        int id = BitConverter.ToUInt16(source, data + i * 6), key = id & 0x3FFF;
                        uint value = BitConverter.ToUInt32(source, data + i * 6 + 2);
                        options.Properties[key] = value;
                        if ((id & 0x8000) == 0)
                            continue;
                        // The size of a path array (vertices, segments ...) may leave out its 6-byte header.
                        int count = complex + 6 <= data + length ? BitConverter.ToUInt16(source, complex) : 0, cb = count > 0 ? BitConverter.ToUInt16(source, complex + 4) : 0;
                        // Element size 0xFFF0 counts as 4. With 4 elements of 8 bytes and a value
                        // of 32, the value equals the element total, so 38 bytes are copied to
                        // take in the header.
                        if (key >= 325 && key <= 329 && value > 0 && count * (cb == 0xFFF0 ? 4 : cb) == value)
                            value += 6;
                        // Complex data that would run past the record is dropped and the cursor is
                        // not advanced, so the data of later options is read from the same place.
                        if (value <= data + length - complex)
                        {
                            options.ComplexData[key] = new byte[value];
                            Array.Copy(source, complex, options.ComplexData[key], 0, value);
                            complex += (int)value;
                        }
                    }
                    if (type == 0xF00B)
                        container.ShapeOptions = options;
                    else
                        container.ShapePosition = options;
                }
                else if (type == 0xF007 && length >= 36)
                {
                    // In the table stream the entry is only recorded for GetStoredImage. Elsewhere
                    // its embedded blip, which follows 36 fixed bytes and a name whose length is
                    // the byte at offset 33, is read while no image is set yet.
                    if (source == m_table)
                        m_blipEntries.Add(pos);
                    else if (image == null)
                        ReadDrawingRecords(source, data + 36 + source[data + 33], data + length, ref image);
                }
                else if (type >= 0xF018 && type <= 0xF117 && image == null)
                    image = ReadBlip(source, type, instance, data, length);
                pos = data + length;
            }
            // Outside a group, or in a group with no shapes, the last shape met is returned.
            if (members == null || members.Count == 0)
                return last;
            // The first member is the group's own shape and takes all later members as its
            // children.
            members[0].Members.AddRange(members.GetRange(1, members.Count - 1));
            return members[0];
        }

        /// <summary>The image of a blip store entry (1-based): its own blip, or the one it points to in the WordDocument stream.</summary>
        private byte[] GetStoredImage(int index)
        {
            if (index < 1 || index > m_blipEntries.Count)
                return null;
            int entry = m_blipEntries[index - 1], data = entry + 8, length = BitConverter.ToInt32(m_table, entry + 4);
            byte[] image = null;
            int nameEnd = data + 36 + m_table[data + 33];
            // When the entry is longer than its fixed part, name and one record header, the blip
            // is embedded. Otherwise the 32-bit value at offset 28 places a blip of the size at
            // offset 20 in m_main, and it is read only if it lies wholly inside.
            if (length > nameEnd - data + 8)
                ReadDrawingRecords(m_table, nameEnd, data + length, ref image);
            else
            {
                int delay = BitConverter.ToInt32(m_table, data + 28), size = BitConverter.ToInt32(m_table, data + 20);
                if (delay >= 0 && size > 0 && delay + size <= m_main.Length)
                    ReadDrawingRecords(m_main, delay, delay + size, ref image);
            }
            return image;
        }

        /// <summary>The image file of a blip record: a metafile (inflated, a WMF given its placeable header) or a bitmap.</summary>
        private static byte[] ReadBlip(byte[] source, int type, int instance, int data, int length)
        {
            // The blip data begins after 16 bytes, or 32 when the instance's low bit is set.
            int end = data + length, header = data + ((instance & 1) != 0 ? 32 : 16);
            if (type >= 0xF01A && type <= 0xF01C)
            {
                // Metafile types keep a 34-byte header; its byte at 32 being zero means the data
                // is compressed and is inflated with its first two bytes skipped.
                if (header + 34 > end)
                    return null;
                byte[] metafile = new byte[end - header - 34];
                Buffer.BlockCopy(source, header + 34, metafile, 0, metafile.Length);
                if (source[header + 32] == 0)
                    metafile = ZlibCodec.Inflate(metafile, 2, Math.Max(0, metafile.Length - 2)).ToArray();
                // Only type 0xF01B is wrapped, and not when the data already begins with the key
                // written below.
                if (type != 0xF01B || metafile.Length < 4 || BitConverter.ToUInt32(metafile, 0) == 0x9AC6CDD7)
                    return metafile;
                int left = BitConverter.ToInt32(source, header + 4), top = BitConverter.ToInt32(source, header + 8);
                int right = BitConverter.ToInt32(source, header + 12), bottom = BitConverter.ToInt32(source, header + 16);
                int emuWidth = BitConverter.ToInt32(source, header + 20);
                // The per-inch value scales the bounds to the stored width in EMUs, 914400 per
                // inch: bounds 1440 wide and emuWidth 914400 give 1440. A missing width or empty
                // bounds give 1440, and large results are capped to fit a short.
                short inch = (short)(emuWidth > 0 && right > left ? Math.Min(32767L, (long)(right - left) * 914400 / emuWidth) : 1440);
                // The 22-byte prefix holds the key, a zero word, the four bounds, the per-inch
                // value, four zero bytes and a checksum XORed over the first ten words.
                byte[] placeable = new byte[22 + metafile.Length];
                BitConverter.GetBytes(0x9AC6CDD7).CopyTo(placeable, 0);
                short[] values = { 0, (short)left, (short)top, (short)right, (short)bottom, inch };
                for (int i = 0; i < values.Length; i++)
                    BitConverter.GetBytes(values[i]).CopyTo(placeable, 4 + i * 2);
                ushort checksum = 0;
                for (int i = 0; i < 10; i++)
                    checksum ^= BitConverter.ToUInt16(placeable, i * 2);
                BitConverter.GetBytes(checksum).CopyTo(placeable, 20);
                metafile.CopyTo(placeable, 22);
                return placeable;
            }
            // Bitmap types skip one byte after the identifier block.
            int start = header + 1;
            if (start >= end)
                return null;
            byte[] bitmap = new byte[end - start];
            Buffer.BlockCopy(source, start, bitmap, 0, bitmap.Length);
            if (type != 0xF01F || bitmap.Length < 40)
                return bitmap;
            int headerSize = BitConverter.ToInt32(bitmap, 0), bits = BitConverter.ToUInt16(bitmap, 14), colors = BitConverter.ToInt32(bitmap, 32);
            // For type 0xF01F a 14-byte file header is prepended, and the pixel offset skips the
            // info header, the palette and, for compression 3, the 12-byte masks. A 40-byte
            // header, 8 bits and 0 colors gives 14 + 40 + 256*4 = 1078.
            int offset = 14 + headerSize + (colors > 0 ? colors : bits <= 8 ? 1 << bits : 0) * 4 + (BitConverter.ToInt32(bitmap, 16) == 3 ? 12 : 0);
            byte[] file = new byte[14 + bitmap.Length];
            file[0] = (byte)'B';
            file[1] = (byte)'M';
            BitConverter.GetBytes(file.Length).CopyTo(file, 2);
            BitConverter.GetBytes(offset).CopyTo(file, 10);
            bitmap.CopyTo(file, 14);
            return file;
        }

        #endregion

        #region Floating shapes

        /// <summary>Reads the shape anchors (FSPA) of the main and header text, the drawing records and the text box stories.</summary>
        private void ReadDrawings(int headerStart, int textBoxStart)
        {
            // Main text anchors come from PLC 40 and header anchors from PLC 41, with entries of
            // 26 bytes.
            foreach (int index in new[] { 40, 41 })
            {
                int[] cps = ReadPlc(index, 26, out int data);
                for (int i = 0; i + 1 < cps.Length; i++)
                {
                    int[] fspa = new int[6];
                    for (int k = 0; k < 5; k++)
                        fspa[k] = BitConverter.ToInt32(m_table, data + i * 26 + k * 4);
                    fspa[5] = BitConverter.ToUInt16(m_table, data + i * 26 + 20);
                    m_anchors[cps[i] + (index == 41 ? headerStart : 0)] = fspa;
                }
            }
            int fc = m_fib.Fc(50), lcb = m_fib.Lcb(50);
            if (lcb > 8 && fc + lcb <= m_table.Length)
            {
                byte[] image = null;
                // The first record is walked on its own using its header length. Each later record
                // is preceded by one byte, so its header is at pos+1 and its length at pos+5.
                int pos = fc + 8 + BitConverter.ToInt32(m_table, fc + 4);
                ReadDrawingRecords(m_table, fc, pos, ref image);
                // Each later record is clamped to the block's end, and the loop ends once fewer
                // than nine bytes remain.
                while (pos + 9 <= fc + lcb)
                {
                    int length = BitConverter.ToInt32(m_table, pos + 5);
                    ReadDrawingRecords(m_table, pos + 1, Math.Min(fc + lcb, pos + 9 + length), ref image);
                    pos += 9 + length;
                }
            }
            // Main text box stories start at textBoxStart, and header text box stories follow the
            // CcpTxbx characters of main text box text.
            foreach (int[] story in new[] { new[] { 56, textBoxStart }, new[] { 58, textBoxStart + m_fib.CcpTxbx } })
            {
                int[] cps = ReadPlc(story[0], 22, out int data);
                for (int i = 0; i + 1 < cps.Length; i++)
                    m_textBoxStories[BitConverter.ToInt32(m_table, data + i * 22 + 14)] = new[] { story[1] + cps[i], story[1] + cps[i + 1] };
            }
        }

        #endregion
    }
}
