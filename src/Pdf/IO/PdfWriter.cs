/*
 * Emits a PDF file in one pass. Ref reserves object numbers up front and queues a writer callback
 * for each. WriteObject and WriteStream record the byte offset of an object as it is written.
 * Finish drains the queue, and since callbacks may reserve and queue further objects, it then
 * writes a cross-reference table from the recorded offsets and a trailer. Static helpers format
 * numbers, references, strings and names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Syncfusion.Compression;

namespace Syncfusion.Pdf.IO
{
    /// <summary>Writes numbered PDF objects, the cross-reference table and the trailer to a stream.</summary>
    internal class PdfWriter
    {
        private readonly Stream m_stream;
        /// <summary>
        /// Index i holds the byte offset of object i; entry 0 fills the slot of object 0, which is
        /// always written as the free entry.
        /// </summary>
        private readonly List<long> m_offsets = new List<long> { 0 };
        /// <summary>
        /// Keys already given a number return that same number from Ref, so one object referenced
        /// from several places is written once.
        /// </summary>
        private readonly Dictionary<object, int> m_ids = new Dictionary<object, int>();
        /// <summary>
        /// The queue is first in, first out, so objects are written in the order they were first
        /// reserved.
        /// </summary>
        private readonly Queue<KeyValuePair<int, Action<int>>> m_pending = new Queue<KeyValuePair<int, Action<int>>>();

        internal PdfWriter(Stream stream)
        {
            m_stream = stream;
            // The second line is a comment of four characters above 127; WriteRaw's ISO-8859-1
            // encoding turns each into a single byte.
            WriteRaw("%PDF-1.7\n%\u00e2\u00e3\u00cf\u00d3\n");
        }

        /// <summary>Object number of a key; the first request queues its writer.</summary>
        internal int Ref(object key, Action<int> write)
        {
            int id;
            // A repeated request returns the existing number and ignores the new writer, so only
            // the first caller's writer is used.
            if (key != null && m_ids.TryGetValue(key, out id)) return id;
            id = m_offsets.Count;
            m_offsets.Add(0);
            if (key != null) m_ids[key] = id;
            m_pending.Enqueue(new KeyValuePair<int, Action<int>>(id, write));
            return id;
        }

        internal void WriteObject(int id, string body)
        {
            Begin(id);
            WriteRaw(body + "\nendobj\n");
        }

        /// <summary>Writes a stream object, Flate-compressed when asked.</summary>
        internal void WriteStream(int id, string dictionary, byte[] data, bool compress)
        {
            if (compress)
            {
                data = ZlibCodec.Compress(data);
                dictionary += "/Filter/FlateDecode";
            }
            Begin(id);
            WriteRaw("<<" + dictionary + "/Length " + data.Length + ">>stream\n");
            m_stream.Write(data, 0, data.Length);
            WriteRaw("\nendstream\nendobj\n");
        }

        /// <summary>Writes the queued objects, then the cross-reference table and trailer.</summary>
        internal void Finish(int root, int info)
        {
            // Callbacks may call Ref and enqueue more objects, so the loop runs until the queue is
            // empty rather than over a snapshot.
            while (m_pending.Count > 0)
            {
                KeyValuePair<int, Action<int>> next = m_pending.Dequeue();
                // A number reserved without a writer still gets a "null" object, so every
                // cross-reference entry points at a real object.
                if (next.Value != null) next.Value(next.Key);
                else WriteObject(next.Key, "null");
            }
            long xref = m_stream.Position;
            // Each entry is exactly 20 bytes: a 10-digit offset, a 5-digit generation, the type
            // and a two-character line end.
            StringBuilder sb = new StringBuilder("xref\n0 " + m_offsets.Count + "\n0000000000 65535 f \n");
            for (int i = 1; i < m_offsets.Count; i++) sb.Append(m_offsets[i].ToString("D10")).Append(" 00000 n \n");
            sb.Append("trailer\n<</Size " + m_offsets.Count + "/Root " + root + " 0 R/Info " + info + " 0 R>>\nstartxref\n" + xref + "\n%%EOF\n");
            WriteRaw(sb.ToString());
        }

        private void Begin(int id)
        {
            // The offset is taken before the "obj" header, which is where the cross-reference
            // entry has to point.
            m_offsets[id] = m_stream.Position;
            WriteRaw(id + " 0 obj\n");
        }

        private void WriteRaw(string text)
        {
            // ISO-8859-1 maps chars 0 to 255 to single bytes, so offsets taken from Position match
            // the text written.
            byte[] bytes = Encoding.GetEncoding("iso-8859-1").GetBytes(text);
            m_stream.Write(bytes, 0, bytes.Length);
        }

        internal static string Num(double value)
        {
            // The value is rounded to four decimals and written in the invariant culture without
            // trailing zeros: 1.5 gives "1.5", 2.0 gives "2", 0.123456 gives "0.1235".
            return Math.Round(value, 4).ToString("0.####", CultureInfo.InvariantCulture);
        }

        internal static string Ref(int id)
        {
            return id + " 0 R";
        }

        /// <summary>A text string: literal when printable ASCII, otherwise UTF-16BE hex with a byte order mark.</summary>
        internal static string Text(string text)
        {
            text = text ?? string.Empty;
            bool ascii = true;
            foreach (char c in text) if (c < 32 || c > 126) { ascii = false; break; }
            // Backslashes are escaped before parentheses; the other order would double the
            // backslashes added for the parentheses.
            if (ascii) return "(" + text.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ")";
            StringBuilder sb = new StringBuilder("<FEFF");
            foreach (char c in text) sb.Append(((int)c).ToString("X4"));
            return sb.Append('>').ToString();
        }

        /// <summary>A name object, with characters outside the regular set written as #xx.</summary>
        internal static string Name(string name)
        {
            StringBuilder sb = new StringBuilder("/");
            // The name is encoded as UTF-8 bytes, so a non-ASCII character becomes several #xx
            // escapes; "A B" gives "/A#20B".
            foreach (byte b in Encoding.UTF8.GetBytes(name))
                if (b > 32 && b < 127 && "()<>[]{}/%#".IndexOf((char)b) < 0) sb.Append((char)b);
                else sb.Append('#').Append(b.ToString("X2"));
            return sb.ToString();
        }
    }
}
