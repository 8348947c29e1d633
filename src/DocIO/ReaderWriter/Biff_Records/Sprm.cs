/*
 * Splits a property list into modifiers. Each modifier is a view (array, offset, length) into the
 * shared source bytes, not a copy. Parse reads a 2-byte code and takes the operand size either
 * from the code's top three bits or from the bytes that follow. It stops at the first modifier
 * that would run past the list's end and returns the modifiers read so far.
 */
using System;
using System.Collections.Generic;

namespace Syncfusion.DocIO.ReaderWriter.Biff_Records
{
    /// <summary>A single property modifier: its code and operand bytes (a variable operand without its size).</summary>
    internal struct Sprm
    {
        internal Sprm(ushort code, byte[] data, int offset, int length)
        {
            Code = code;
            Data = data;
            Offset = offset;
            Length = length;
        }

        internal ushort Code { get; }
        internal byte[] Data { get; }
        internal int Offset { get; }
        internal int Length { get; }
        /// <summary>
        /// Short operands widen on read: a 1-byte operand read as Short gives the unsigned byte, a
        /// 2-byte operand read as Int is sign-extended, and an empty operand gives 0.
        /// </summary>
        internal byte Byte => Length > 0 ? Data[Offset] : (byte)0;
        internal short Short => Length >= 2 ? BitConverter.ToInt16(Data, Offset) : (short)Byte;
        internal int Int => Length >= 4 ? BitConverter.ToInt32(Data, Offset) : Short;

        /// <summary>
        /// Indexed reads return 0 instead of throwing when the field lies beyond the operand.
        /// </summary>
        internal byte ByteAt(int i) => i < Length ? Data[Offset + i] : (byte)0;
        internal short ShortAt(int i) => i + 2 <= Length ? BitConverter.ToInt16(Data, Offset + i) : (short)0;
        internal int IntAt(int i) => i + 4 <= Length ? BitConverter.ToInt32(Data, Offset + i) : 0;

        /// <summary>Reads the modifiers of a property list.</summary>
        internal static List<Sprm> Parse(byte[] data, int offset, int length)
        {
            List<Sprm> result = new List<Sprm>();
            // Clamping the end to the array stops a stated length that exceeds the data from
            // reading past it.
            int end = Math.Min(data.Length, offset + length);
            while (offset + 2 <= end)
            {
                ushort code = BitConverter.ToUInt16(data, offset);
                offset += 2;
                int size;
                // The top three bits choose the size. For example, 0x2403 >> 13 is 1, a 1-byte
                // operand; codes from 0x6000 give 3, four bytes; 6 means a variable operand.
                switch (code >> 13)
                {
                    case 0: case 1: size = 1; break;
                    case 2: case 4: case 5: size = 2; break;
                    case 3: size = 4; break;
                    case 7: size = 3; break;
                    default:
                        if (offset >= end)
                            return result;
                        // For these two codes the length is a 2-byte word, and the operand is one
                        // byte shorter than the word states. A word of 0 gives -1, which ends the
                        // parse below.
                        if (code == 0xD608 || code == 0xD606)
                        {
                            if (offset + 2 > end)
                                return result;
                            size = BitConverter.ToUInt16(data, offset) - 1;
                            offset += 2;
                        }
                        else if (code == 0xC615 && data[offset] == 255 && offset + 1 < end)
                        {
                            // With a 255 marker, the size is computed as: deleted count byte, 4
                            // bytes per deleted entry, added count byte, 3 bytes per added entry.
                            // For example, 2 deleted and 1 added gives 1+8+1+3 = 13, read from
                            // just past the marker.
                            int deleted = data[offset + 1], addedAt = offset + 2 + deleted * 4;
                            size = 1 + deleted * 4 + 1 + (addedAt < end ? data[addedAt] * 3 : 0);
                            offset++;
                        }
                        else
                            size = data[offset++];
                        break;
                }
                // A negative size or an operand running past the end stops parsing.
                if (size < 0 || offset + size > end)
                    return result;
                result.Add(new Sprm(code, data, offset, size));
                offset += size;
            }
            return result;
        }
    }
}
