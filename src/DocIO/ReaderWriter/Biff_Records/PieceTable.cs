using System;
using System.Collections.Generic;
using System.Text;

namespace Syncfusion.DocIO.ReaderWriter.Biff_Records
{
    /// <summary>The piece table (the CLX of the table stream): where each range of character positions lies in the WordDocument stream.</summary>
    internal class PieceTable
    {
        /// <summary>Characters 0x80-0x9F of 8-bit pieces (the rest of the byte values are Unicode code points).</summary>
        private const string HighChars = "\u20AC\u0081\u201A\u0192\u201E\u2026\u2020\u2021\u02C6\u2030\u0160\u2039\u0152\u008D\u017D\u008F"
            + "\u0090\u2018\u2019\u201C\u201D\u2022\u2013\u2014\u02DC\u2122\u0161\u203A\u0153\u009D\u017E\u0178";

        private readonly int[] m_cps;
        private readonly int[] m_fcs;
        private readonly bool[] m_compressed;
        private readonly ushort[] m_prms;
        private readonly List<byte[]> m_grpprls = new List<byte[]>();

        internal PieceTable(byte[] table, int fc, int lcb, byte[] wordDocument)
        {
            int pos = fc, end = fc + lcb;
            while (pos < end && table[pos] == 1)
            {
                int cb = BitConverter.ToInt16(table, pos + 1);
                byte[] grpprl = new byte[Math.Max(0, cb)];
                Buffer.BlockCopy(table, pos + 3, grpprl, 0, grpprl.Length);
                m_grpprls.Add(grpprl);
                pos += 3 + grpprl.Length;
            }
            if (pos >= end || table[pos] != 2)
                throw new InvalidOperationException("The document has no piece table.");
            int length = BitConverter.ToInt32(table, pos + 1);
            pos += 5;
            int count = (length - 4) / 12;
            m_cps = new int[count + 1];
            m_fcs = new int[count];
            m_compressed = new bool[count];
            m_prms = new ushort[count];
            for (int i = 0; i <= count; i++)
                m_cps[i] = BitConverter.ToInt32(table, pos + i * 4);
            int pcd = pos + (count + 1) * 4;
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < count; i++)
            {
                uint value = BitConverter.ToUInt32(table, pcd + i * 8 + 2);
                m_compressed[i] = (value & 0x40000000) != 0;
                m_fcs[i] = m_compressed[i] ? (int)(value & 0x3FFFFFFF) / 2 : (int)value;
                m_prms[i] = BitConverter.ToUInt16(table, pcd + i * 8 + 6);
                int chars = m_cps[i + 1] - m_cps[i];
                for (int c = 0; c < chars; c++)
                {
                    int at = m_fcs[i] + (m_compressed[i] ? c : c * 2);
                    if (at + (m_compressed[i] ? 1 : 2) > wordDocument.Length)
                        text.Append(' ');
                    else if (m_compressed[i])
                        text.Append(wordDocument[at] >= 0x80 && wordDocument[at] < 0xA0 ? HighChars[wordDocument[at] - 0x80] : (char)wordDocument[at]);
                    else
                        text.Append((char)BitConverter.ToUInt16(wordDocument, at));
                }
            }
            Text = text.ToString();
        }

        /// <summary>The text of all stories, by character position.</summary>
        internal string Text { get; }

        /// <summary>The piece holding a character position.</summary>
        internal int FindPiece(int cp)
        {
            int i = Array.BinarySearch(m_cps, cp);
            if (i < 0)
                i = ~i - 1;
            return Math.Max(0, Math.Min(i, m_fcs.Length - 1));
        }

        internal int PieceEnd(int piece) => m_cps[piece + 1];

        /// <summary>Position in the WordDocument stream of a character, and the bytes per character there.</summary>
        internal int CpToFc(int cp, out int size)
        {
            int i = FindPiece(cp);
            size = m_compressed[i] ? 1 : 2;
            return m_fcs[i] + (cp - m_cps[i]) * size;
        }

        /// <summary>The property list a piece adds to its paragraphs and runs (from its Prm), or null.</summary>
        internal byte[] GetPieceProperties(int piece)
        {
            ushort prm = m_prms[piece];
            if ((prm & 1) != 0)
                return prm >> 1 < m_grpprls.Count ? m_grpprls[prm >> 1] : null;
            return null;
        }
    }
}
