/*
 * Turns an RTF byte array into tokens, one per call to Next, reading forward from a start offset.
 * Next skips CR, LF and zero bytes, returns each brace as a group token, and gathers other bytes
 * into Text with one char per byte. A backslash hands off to ReadControl for control words,
 * symbols, \'hh bytes and \bin data. A token's details stay in Type, Value, Param, HasParam and
 * Data only until the next call overwrites them, so a caller must read them before advancing.
 */
using System;
using System.Text;

namespace Syncfusion.DocIO.DLS.RtfStructure
{
    /// <summary>Splits RTF bytes into group marks, control words, text, \'hh bytes and \bin data.</summary>
    internal class RtfLexer
    {
        private readonly byte[] m_data;
        private readonly StringBuilder m_text = new StringBuilder();
        /// <summary>
        /// Read position into m_data; it only moves forward.
        /// </summary>
        private int m_pos;

        internal RtfLexer(byte[] data, int start)
        {
            m_data = data;
            m_pos = start;
        }

        internal RtfTokenType Type { get; private set; }
        /// <summary>The control word (a control symbol as its character), or the text with one char per byte.</summary>
        internal string Value { get; private set; }
        internal int Param { get; private set; }
        internal bool HasParam { get; private set; }
        internal byte[] Data { get; private set; }

        internal RtfTokenType Next()
        {
            while (m_pos < m_data.Length)
            {
                byte b = m_data[m_pos];
                if (b == '{' || b == '}')
                {
                    m_pos++;
                    return Type = b == '{' ? RtfTokenType.GroupStart : RtfTokenType.GroupEnd;
                }
                if (b == '\\')
                    return Type = ReadControl();
                if (b == '\r' || b == '\n' || b == 0)
                {
                    m_pos++;
                    continue;
                }
                m_text.Clear();
                // The run stops at any byte that would start another token or be skipped, so
                // "ab\b" yields Text "ab" before the control word.
                while (m_pos < m_data.Length && (b = m_data[m_pos]) != '{' && b != '}' && b != '\\' && b != '\r' && b != '\n' && b != 0)
                {
                    m_text.Append((char)b);
                    m_pos++;
                }
                Value = m_text.ToString();
                return Type = RtfTokenType.Text;
            }
            return Type = RtfTokenType.Eof;
        }

        private RtfTokenType ReadControl()
        {
            // Reset first so a symbol or hex byte never carries over the number of the previous
            // control word.
            HasParam = false;
            Param = 0;
            // A backslash as the very last byte ends the stream.
            if (++m_pos >= m_data.Length)
                return RtfTokenType.Eof;
            char c = (char)m_data[m_pos++];
            if (!IsLetter(c))
            {
                if (c == '\'')
                {
                    // A missing or non-hex digit counts as 0 and is not consumed, so "\'4x" gives
                    // 4*16+0 = 64 and leaves "x" for the next token.
                    Param = Hex() * 16 + Hex();
                    return RtfTokenType.HexByte;
                }
                // A backslash before a line break acts as \par; \\, \{ and \} come back as literal
                // Text, other symbols such as \~ or \* as one-character control words.
                Value = c == '\r' || c == '\n' ? "par" : c.ToString();
                return c == '\\' || c == '{' || c == '}' ? RtfTokenType.Text : RtfTokenType.ControlWord;
            }
            int start = m_pos - 1;
            while (m_pos < m_data.Length && IsLetter((char)m_data[m_pos]))
                m_pos++;
            Value = Encoding.ASCII.GetString(m_data, start, m_pos - start);
            // A minus counts only when a digit follows, so "\li-5" gives -5 while in "\li-x" the
            // minus stays as text.
            bool negative = m_pos + 1 < m_data.Length && m_data[m_pos] == '-' && char.IsDigit((char)m_data[m_pos + 1]);
            if (negative)
                m_pos++;
            long n = 0;
            for (; m_pos < m_data.Length && char.IsDigit((char)m_data[m_pos]); m_pos++, HasParam = true)
                n = Math.Min(n * 10 + m_data[m_pos] - '0', int.MaxValue);
            Param = (int)(negative ? -n : n);
            // One space after a control word is its delimiter and is eaten; any further spaces
            // stay text.
            if (m_pos < m_data.Length && m_data[m_pos] == ' ')
                m_pos++;
            // \bin with a positive count N takes the next N raw bytes, clipped to what remains, as
            // Data, so braces and backslashes inside them are not read as RTF.
            if (Value != "bin" || Param <= 0)
                return RtfTokenType.ControlWord;
            Data = new byte[Math.Min(Param, m_data.Length - m_pos)];
            Array.Copy(m_data, m_pos, Data, 0, Data.Length);
            m_pos += Data.Length;
            return RtfTokenType.Binary;
        }

        private int Hex()
        {
            int v = m_pos < m_data.Length ? Uri.IsHexDigit((char)m_data[m_pos]) ? Uri.FromHex((char)m_data[m_pos]) : -1 : -1;
            if (v < 0)
                return 0;
            m_pos++;
            return v;
        }

        private static bool IsLetter(char c) => c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z';
    }
}
