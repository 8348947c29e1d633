/*
 * Reads the formatting pages named by a bin table into parallel lists of run start, run end and
 * property bytes. Find then answers lookups of a stream position with a binary search. The
 * constructor visits pages in the order of their first stream position (the sorted keys), so the
 * lists stay sorted as Find needs, provided the runs within each page ascend.
 */
using System;
using System.Collections.Generic;

namespace Syncfusion.DocIO.ReaderWriter.Biff_Records
{
    /// <summary>The runs of character (CHPX) or paragraph (PAPX) properties of the formatting pages, by stream position.</summary>
    internal class FormattingRuns
    {
        private readonly List<int> m_starts = new List<int>();
        private readonly List<int> m_ends = new List<int>();
        private readonly List<byte[]> m_properties = new List<byte[]>();

        /// <summary>Reads the pages listed by a PlcfBteChpx or PlcfBtePapx; a paragraph run's bytes start with its style index.</summary>
        internal FormattingRuns(byte[] table, int fc, int lcb, byte[] wordDocument, bool isParagraph)
        {
            // A PLC of n entries holds n+1 positions and n data values of 4 bytes each, so lcb =
            // 8n + 4. For example, lcb 28 gives 3 pages.
            int count = (lcb - 4) / 8;
            SortedDictionary<int, int> pages = new SortedDictionary<int, int>();
            for (int i = 0; i < count; i++)
                pages[BitConverter.ToInt32(table, fc + i * 4)] = (int)(BitConverter.ToUInt32(table, fc + (count + 1) * 4 + i * 4) & 0x3FFFFF);
            foreach (int pn in pages.Values)
            {
                // Pages are 512 bytes long. A page that would run past the end of the stream is
                // skipped.
                int page = pn * 512;
                if (page + 512 > wordDocument.Length)
                    continue;
                // The page's last byte holds the run count. The page begins with count+1 stream
                // positions, and run i spans positions i to i+1.
                int runs = wordDocument[page + 511];
                for (int i = 0; i < runs; i++)
                {
                    int start = BitConverter.ToInt32(wordDocument, page + i * 4), end = BitConverter.ToInt32(wordDocument, page + i * 4 + 4);
                    // After the positions, each run has one offset byte for character pages, or 13
                    // bytes for paragraph pages, of which the first is the offset.
                    int at = page + (runs + 1) * 4 + i * (isParagraph ? 13 : 1);
                    // The offset is stored in words. An offset of 0 leaves the run with empty
                    // properties.
                    int offset = wordDocument[at] * 2;
                    byte[] properties = new byte[0];
                    if (offset > 0 && offset < 511)
                    {
                        int pos = page + offset, size;
                        if (isParagraph)
                        {
                            // A nonzero count byte gives size = count*2 - 1; for example, 5 gives
                            // 9 bytes. A zero count byte means the next byte holds the word count.
                            size = wordDocument[pos++] * 2;
                            if (size == 0)
                                size = wordDocument[pos++] * 2;
                            else
                                size--;
                        }
                        else
                            size = wordDocument[pos++];
                        // The size is clamped so the copy stops before the run-count byte. A
                        // negative result becomes 0.
                        size = Math.Max(0, Math.Min(size, page + 511 - pos));
                        properties = new byte[size];
                        Buffer.BlockCopy(wordDocument, pos, properties, 0, size);
                    }
                    m_starts.Add(start);
                    m_ends.Add(end);
                    m_properties.Add(properties);
                }
            }
        }

        /// <summary>The properties of the run holding a stream position (empty when none), and the run's end.</summary>
        internal byte[] Find(int fc, out int end)
        {
            // Binary search over the runs. A position that falls in a gap between runs leaves lo
            // at the next run.
            int lo = 0, hi = m_starts.Count - 1;
            while (lo <= hi)
            {
                int mid = (lo + hi) / 2;
                if (fc < m_starts[mid])
                    hi = mid - 1;
                else if (fc >= m_ends[mid])
                    lo = mid + 1;
                else
                {
                    end = m_ends[mid];
                    return m_properties[mid];
                }
            }
            // With no run found, end is the start of the next run, or int.MaxValue past the last
            // one. For example, with runs [0,10) and [20,30), fc 15 ends the search with lo = 1
            // and end = 20.
            end = lo < m_starts.Count ? m_starts[lo] : int.MaxValue;
            return new byte[0];
        }
    }
}
