using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Syncfusion.CompoundFile.DocIO
{
    /// <summary>An OLE compound file read from bytes: its root storage's streams by name.</summary>
    internal class CompoundStorage
    {
        private const uint EndOfChain = 0xFFFFFFFE;
        private readonly byte[] m_data;
        private readonly int m_sectorSize;
        private readonly uint[] m_fat;
        private readonly uint[] m_miniFat;
        private readonly byte[] m_miniStream;
        private readonly Dictionary<string, byte[]> m_streams = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        private readonly byte[] m_directory;

        internal CompoundStorage(byte[] data)
        {
            m_data = data;
            if (data.Length < 512 || BitConverter.ToUInt64(data, 0) != 0xE11AB1A1E011CFD0)
                throw new InvalidDataException("The file is not an OLE compound file.");
            int shift = BitConverter.ToUInt16(data, 0x1E);
            if (shift != 9 && shift != 12)
                throw new InvalidDataException("The compound file has an invalid sector size.");
            m_sectorSize = 1 << shift;
            List<uint> fatSectors = new List<uint>();
            for (int i = 0; i < 109; i++)
                fatSectors.Add(BitConverter.ToUInt32(data, 0x4C + i * 4));
            uint difat = BitConverter.ToUInt32(data, 0x44);
            for (int n = 0; difat < EndOfChain && n < 1 << 20; n++)
            {
                int offset = SectorOffset(difat);
                for (int i = 0; i < m_sectorSize / 4 - 1; i++)
                    fatSectors.Add(BitConverter.ToUInt32(data, offset + i * 4));
                difat = BitConverter.ToUInt32(data, offset + m_sectorSize - 4);
            }
            int fatCount = (int)Math.Min(BitConverter.ToUInt32(data, 0x2C), (uint)fatSectors.Count);
            m_fat = new uint[fatCount * m_sectorSize / 4];
            for (int s = 0; s < fatCount; s++)
            {
                if (fatSectors[s] >= EndOfChain - 4)
                    continue;
                int offset = SectorOffset(fatSectors[s]);
                for (int i = 0; i < m_sectorSize / 4; i++)
                    m_fat[s * m_sectorSize / 4 + i] = BitConverter.ToUInt32(data, offset + i * 4);
            }
            m_directory = ReadChain(BitConverter.ToUInt32(data, 0x30), -1);
            byte[] miniFat = ReadChain(BitConverter.ToUInt32(data, 0x3C), -1);
            m_miniFat = new uint[miniFat.Length / 4];
            Buffer.BlockCopy(miniFat, 0, m_miniFat, 0, m_miniFat.Length * 4);
            m_miniStream = ReadChain(BitConverter.ToUInt32(m_directory, 116), (int)BitConverter.ToUInt32(m_directory, 120));
            AddEntries(BitConverter.ToInt32(m_directory, 76));
        }

        /// <summary>The named stream of the root storage, or null.</summary>
        internal byte[] GetStream(string name) => m_streams.TryGetValue(name, out byte[] s) ? s : null;

        private int SectorOffset(uint sector)
        {
            long offset = ((long)sector + 1) * m_sectorSize;
            if (offset >= m_data.Length)
                throw new InvalidDataException("A compound file sector lies outside the file.");
            return (int)offset;
        }

        /// <summary>Reads a sector chain of the FAT; a negative size reads the whole chain.</summary>
        private byte[] ReadChain(uint sector, int size)
        {
            MemoryStream result = new MemoryStream();
            for (int n = 0; sector < EndOfChain - 4 && (size < 0 || result.Length < size); n++)
            {
                if (n > m_fat.Length)
                    throw new InvalidDataException("The compound file has a looping sector chain.");
                int offset = SectorOffset(sector);
                result.Write(m_data, offset, Math.Min(m_sectorSize, m_data.Length - offset));
                sector = sector < m_fat.Length ? m_fat[sector] : EndOfChain;
            }
            if (size >= 0 && result.Length > size)
                result.SetLength(size);
            return result.ToArray();
        }

        private byte[] ReadMiniChain(uint sector, int size)
        {
            byte[] result = new byte[size];
            for (int done = 0, n = 0; done < size && sector < EndOfChain - 4; done += 64, n++)
            {
                if (n > m_miniFat.Length || (long)sector * 64 >= m_miniStream.Length)
                    throw new InvalidDataException("The compound file has a broken mini stream chain.");
                Buffer.BlockCopy(m_miniStream, (int)sector * 64, result, done, Math.Min(64, Math.Min(size - done, m_miniStream.Length - (int)sector * 64)));
                sector = sector < m_miniFat.Length ? m_miniFat[sector] : EndOfChain;
            }
            return result;
        }

        /// <summary>Reads the streams among the root's children (the tree of left and right siblings).</summary>
        private void AddEntries(int root)
        {
            Stack<int> pending = new Stack<int>();
            HashSet<int> seen = new HashSet<int>();
            pending.Push(root);
            while (pending.Count > 0)
            {
                int id = pending.Pop();
                if (id < 0 || (id + 1) * 128 > m_directory.Length || !seen.Add(id))
                    continue;
                int offset = id * 128;
                int nameLength = Math.Min(BitConverter.ToUInt16(m_directory, offset + 64), (ushort)64);
                string name = Encoding.Unicode.GetString(m_directory, offset, Math.Max(0, nameLength - 2));
                if (m_directory[offset + 66] == 2 && !m_streams.ContainsKey(name))
                {
                    uint start = BitConverter.ToUInt32(m_directory, offset + 116);
                    int size = (int)BitConverter.ToUInt32(m_directory, offset + 120);
                    m_streams[name] = size < BitConverter.ToUInt32(m_data, 0x38) ? ReadMiniChain(start, size) : ReadChain(start, size);
                }
                pending.Push(BitConverter.ToInt32(m_directory, offset + 68));
                pending.Push(BitConverter.ToInt32(m_directory, offset + 72));
            }
        }
    }
}
