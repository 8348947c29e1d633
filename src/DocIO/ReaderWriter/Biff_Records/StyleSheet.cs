/*
 * Parses the style sheet from the table stream. A header gives the style count, the fixed size of
 * each style's base part and the default fonts, and then each style is read from its own
 * length-prefixed block into a list indexed by style number. ReadStyle splits a block into packed
 * header fields, a name and property lists, and assigns the lists by the style's kind. A
 * zero-length block stays a null entry, so later styles keep their indexes.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Syncfusion.DocIO.ReaderWriter.Biff_Records
{
    /// <summary>The style sheet (STSH): the style definitions by style index, and the default fonts.</summary>
    internal class StyleSheet
    {
        /// <summary>One style definition: kind (1 paragraph, 2 character, 3 table, 4 numbering), base, next and its paragraph and character property lists.</summary>
        internal class StyleDefinition
        {
            internal int Sti { get; set; }
            internal int Kind { get; set; }
            internal int BaseIndex { get; set; }
            internal int NextIndex { get; set; }
            internal string Name { get; set; }
            internal byte[] ParagraphProperties { get; set; }
            internal byte[] CharacterProperties { get; set; }
        }

        internal StyleSheet(byte[] table, int fc, int lcb)
        {
            // The header length counts from after its own 2-byte field, which is why the styles
            // start at fc + 2 + header.
            int header = BitConverter.ToUInt16(table, fc);
            int count = BitConverter.ToUInt16(table, fc + 2), baseSize = BitConverter.ToUInt16(table, fc + 4);
            DefaultFonts = new int[] { BitConverter.ToUInt16(table, fc + 14), BitConverter.ToUInt16(table, fc + 16), BitConverter.ToUInt16(table, fc + 18) };
            int pos = fc + 2 + header, end = fc + lcb;
            // The loop also stops early when the next length field would lie past the end of the
            // style sheet.
            for (int i = 0; i < count && pos + 2 <= end; i++)
            {
                int size = BitConverter.ToUInt16(table, pos);
                pos += 2;
                Styles.Add(size == 0 ? null : ReadStyle(table, pos, size, baseSize));
                pos += size;
            }
        }

        internal List<StyleDefinition> Styles { get; } = new List<StyleDefinition>();
        /// <summary>Font indexes of the default ASCII, East Asian and other text.</summary>
        internal int[] DefaultFonts { get; }

        private static StyleDefinition ReadStyle(byte[] table, int start, int size, int baseSize)
        {
            StyleDefinition style = new StyleDefinition();
            // Sti is the low 12 bits of the first word. Kind is the low 4 bits of the next word,
            // and BaseIndex is that word's upper 12 bits.
            style.Sti = BitConverter.ToUInt16(table, start) & 0xFFF;
            style.Kind = table[start + 2] & 0xF;
            style.BaseIndex = BitConverter.ToUInt16(table, start + 2) >> 4;
            // The third word splits the same way: the count of property lists in the low 4 bits,
            // and NextIndex in the upper 12.
            int upxCount = table[start + 4] & 0xF;
            style.NextIndex = BitConverter.ToUInt16(table, start + 4) >> 4;
            int pos = start + baseSize, end = start + size;
            int chars = BitConverter.ToUInt16(table, pos);
            // The name is a count of UTF-16 characters followed by the characters. The byte count
            // read is clamped to the block, and pos then skips 2 more bytes after the characters.
            style.Name = Encoding.Unicode.GetString(table, pos + 2, Math.Min(chars * 2, Math.Max(0, end - pos - 2)));
            pos += 4 + chars * 2;
            List<byte[]> upxs = new List<byte[]>();
            for (int i = 0; i < upxCount && pos + 2 <= end; i++)
            {
                // Each property list starts at an even offset from the block start, so one padding
                // byte is skipped when needed.
                if ((pos - start) % 2 != 0)
                    pos++;
                int cb = BitConverter.ToUInt16(table, pos);
                // The copy is clamped to the block, but pos still advances by the stated length,
                // which ends the loop on overlong lists.
                byte[] upx = new byte[Math.Max(0, Math.Min(cb, end - pos - 2))];
                Buffer.BlockCopy(table, pos + 2, upx, 0, upx.Length);
                upxs.Add(upx);
                pos += 2 + cb;
            }
            int index = 0;
            // Kind 3 skips its first list. Kinds 1, 3 and 4 then take one paragraph list, and
            // every kind except 4 takes the following list as character properties. For example, a
            // kind-2 style with one list gets it as CharacterProperties.
            if (style.Kind == 3)
                index++;
            if ((style.Kind == 1 || style.Kind == 3 || style.Kind == 4) && index < upxs.Count)
                style.ParagraphProperties = upxs[index++];
            if (style.Kind != 4 && index < upxs.Count)
                style.CharacterProperties = upxs[index];
            return style;
        }
    }
}
