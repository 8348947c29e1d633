using System;

namespace Syncfusion.DocIO.ReaderWriter.Biff_Records
{
    /// <summary>The file information block at the start of the WordDocument stream: text lengths and where the tables lie.</summary>
    internal class Fib
    {
        internal const int Stshf = 1, PlcffndRef = 2, PlcffndTxt = 3, PlcfSed = 6, PlcfHdd = 11, PlcfBteChpx = 12, PlcfBtePapx = 13,
            SttbfFfn = 15, SttbfBkmk = 21, PlcfBkf = 22, PlcfBkl = 23, Dop = 31, Clx = 33, PlcfendRef = 46, PlcfendTxt = 47,
            PlfLst = 73, PlfLfo = 74;

        private readonly byte[] m_data;
        private readonly int m_fcLcb;
        private readonly int m_fcLcbCount;
        private readonly int m_lw;

        internal Fib(byte[] stream)
        {
            m_data = stream;
            if (stream.Length < 68 || BitConverter.ToUInt16(stream, 0) != 0xA5EC)
                throw new InvalidOperationException("The WordDocument stream has no valid file information block.");
            if (BitConverter.ToUInt16(stream, 2) < 101)
                throw new NotImplementedException("Word documents older than Word 97 are not supported.");
            Flags = BitConverter.ToUInt16(stream, 0x0A);
            if ((Flags & 0x0100) != 0)
                throw new NotImplementedException("Encrypted Word documents are not supported.");
            int csw = BitConverter.ToUInt16(stream, 32);
            int lwPos = 34 + csw * 2;
            int cslw = BitConverter.ToUInt16(stream, lwPos);
            m_lw = lwPos + 2;
            m_fcLcbCount = BitConverter.ToUInt16(stream, m_lw + cslw * 4);
            m_fcLcb = m_lw + cslw * 4 + 2;
        }

        internal int Flags { get; }
        /// <summary>The table stream is 1Table (else 0Table).</summary>
        internal bool WhichTableStream => (Flags & 0x0200) != 0;
        internal int CcpText => Lw(3);
        internal int CcpFtn => Lw(4);
        internal int CcpHdd => Lw(5);
        internal int CcpAtn => Lw(7);
        internal int CcpEdn => Lw(8);
        internal int CcpTxbx => Lw(9);

        private int Lw(int index) => BitConverter.ToInt32(m_data, m_lw + index * 4);

        /// <summary>Offset in the table stream of a structure (index of its fc/lcb pair).</summary>
        internal int Fc(int index) => index < m_fcLcbCount ? BitConverter.ToInt32(m_data, m_fcLcb + index * 8) : 0;

        /// <summary>Length of a structure in the table stream; 0 when the file has none.</summary>
        internal int Lcb(int index) => index < m_fcLcbCount ? BitConverter.ToInt32(m_data, m_fcLcb + index * 8 + 4) : 0;
    }
}
