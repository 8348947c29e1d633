/*
 * Parses a TrueType font from its bytes for PDF output. The constructor reads the table directory,
 * the metrics from head, hhea, OS/2 and post, the preferred names and the advance widths; the
 * character map is read on the first GetGlyph. Find locates font files by family and style: it
 * builds an index of the system font folders once and caches each parsed file by path, both under
 * one static lock. Subset writes a smaller font program that keeps the glyph ids, and Complete
 * gives a copy flagged for whole embedding that shares the parsed data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Syncfusion.Pdf.Graphics.Fonts
{
    /// <summary>A TrueType font file: names, metrics, character map and glyph widths.</summary>
    internal class TtfFile
    {
        private static readonly string[] s_fontFolders = { "/usr/share/fonts", "/usr/local/share/fonts",
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".fonts"),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".local/share/fonts"),
            Environment.GetFolderPath(Environment.SpecialFolder.Fonts) };
        /// <summary>
        /// Families tried in this order when the requested one isn't indexed.
        /// </summary>
        private static readonly string[] s_fallbackFamilies = { "dejavu sans", "liberation sans" };
        private static readonly object s_lock = new object();
        /// <summary>
        /// Lower-cased family name to four paths by style: 0 regular, 1 bold, 2 italic, 3 bold
        /// italic. Built on the first Find.
        /// </summary>
        private static Dictionary<string, string[]> s_families;
        private static readonly Dictionary<string, TtfFile> s_loaded = new Dictionary<string, TtfFile>();
        private readonly byte[] m_data;
        private readonly Dictionary<string, int> m_tables = new Dictionary<string, int>();
        private Dictionary<int, int> m_cmap;
        private int[] m_advances;
        private TtfFile m_complete;

        internal byte[] Data { get { return m_data; } }
        internal string FamilyName { get; private set; }
        internal string PostScriptName { get; private set; }
        internal int UnitsPerEm { get; private set; }
        internal int Ascent { get; private set; }
        internal int Descent { get; private set; }
        internal int CapHeight { get; private set; }
        internal float ItalicAngle { get; private set; }
        internal int[] BBox { get; private set; }
        internal bool IsBold { get; private set; }
        internal bool IsItalic { get; private set; }
        internal bool IsSymbol { get; private set; }
        /// <summary>Whether the whole file is embedded rather than a subset of the used glyphs.</summary>
        internal bool EmbedComplete { get; private set; }
        /// <summary>The same font, embedded whole.</summary>
        internal TtfFile Complete
        {
            get
            {
                if (EmbedComplete) return this;
                lock (s_lock)
                {
                    // MemberwiseClone is shallow, so the copy shares the bytes, tables and
                    // advances. Creating it inside the lock gives concurrent callers the same
                    // copy.
                    if (m_complete == null) { m_complete = (TtfFile)MemberwiseClone(); m_complete.EmbedComplete = true; }
                    return m_complete;
                }
            }
        }

        internal TtfFile(byte[] data)
        {
            m_data = data;
            // The offset table holds the table count at offset 4. Each 16-byte directory record
            // from offset 12 holds tag, checksum, offset and length; only the offset is kept.
            int count = U16(4);
            for (int i = 0; i < count; i++)
                m_tables[Encoding.ASCII.GetString(data, 12 + 16 * i, 4)] = (int)U32(20 + 16 * i);
            // Fonts without glyf, such as CFF-outline fonts, are refused here; Subset rebuilds
            // glyf and loca.
            if (!m_tables.ContainsKey("glyf") || !m_tables.ContainsKey("hmtx") || !m_tables.ContainsKey("cmap"))
                throw new NotSupportedException("Not a TrueType outline font.");
            int head = m_tables["head"], hhea = m_tables["hhea"];
            UnitsPerEm = U16(head + 18);
            BBox = new int[] { S16(head + 36), S16(head + 38), S16(head + 40), S16(head + 42) };
            int macStyle = U16(head + 44);
            IsBold = (macStyle & 1) != 0;
            IsItalic = (macStyle & 2) != 0;
            Ascent = S16(hhea + 4);
            Descent = S16(hhea + 6);
            CapHeight = Ascent;
            int os2;
            if (m_tables.TryGetValue("OS/2", out os2))
            {
                // The OS/2 Windows ascent and descent replace the hhea values when either is
                // non-zero. Descent is negated so it keeps the below-baseline sign.
                if (U16(os2 + 74) + U16(os2 + 76) > 0) { Ascent = U16(os2 + 74); Descent = -U16(os2 + 76); }
                // The cap height field exists only from OS/2 version 2; otherwise CapHeight stays
                // equal to Ascent.
                if (U16(os2) >= 2 && S16(os2 + 88) > 0) CapHeight = S16(os2 + 88);
            }
            int post;
            // The italic angle is a 16.16 fixed number with a signed integer part. Example: bytes
            // FFF4 8000 give -12 + 32768/65536 = -11.5.
            if (m_tables.TryGetValue("post", out post)) ItalicAngle = S16(post + 4) + U16(post + 6) / 65536f;
            string[] names = ReadNames(data, m_tables["name"]);
            FamilyName = names[1] ?? "Unknown";
            // Without a PostScript name the family name is used; spaces are removed either way.
            PostScriptName = (names[6] ?? FamilyName).Replace(" ", "");
            int numMetrics = U16(hhea + 34), numGlyphs = U16(m_tables["maxp"] + 4), hmtx = m_tables["hmtx"];
            // hmtx has full records only for the first numMetrics glyphs, and later glyphs reuse
            // the last advance. Example: with numMetrics 3 and 5 glyphs, glyphs 3 and 4 get the
            // advance of glyph 2.
            m_advances = new int[Math.Max(numGlyphs, numMetrics)];
            for (int g = 0; g < m_advances.Length; g++)
                m_advances[g] = g < numMetrics ? U16(hmtx + 4 * g) : m_advances[numMetrics - 1];
        }

        /// <summary>Finds the file of a family and style in the system font folders, falling back to a font that exists.</summary>
        internal static TtfFile Find(string family, bool bold, bool italic)
        {
            lock (s_lock)
            {
                if (s_families == null) s_families = IndexFonts();
                string[] faces;
                // A null or unknown family goes to the fallbacks, then to whichever family the
                // dictionary yields first. With no fonts indexed at all, Find throws.
                if (family == null || !s_families.TryGetValue(family.ToLowerInvariant(), out faces))
                {
                    faces = null;
                    foreach (string name in s_fallbackFamilies)
                        if (s_families.TryGetValue(name, out faces)) break;
                    if (faces == null)
                        foreach (string[] any in s_families.Values) { faces = any; break; }
                    if (faces == null) throw new FileNotFoundException("No TrueType font found in the system font folders.");
                }
                int style = (bold ? 1 : 0) | (italic ? 2 : 0);
                // A missing style falls back to the same weight upright, then to regular, then to
                // any face. Example: style 3 with only faces[2] set finds faces[3], faces[1] and
                // faces[0] null, so the italic file is used.
                string path = faces[style] ?? faces[style & 1] ?? faces[0] ?? Array.Find(faces, f => f != null);
                TtfFile file;
                // Each file is read and parsed once, then served from the cache.
                if (!s_loaded.TryGetValue(path, out file))
                    s_loaded[path] = file = new TtfFile(File.ReadAllBytes(path));
                return file;
            }
        }

        /// <summary>Glyph id of a character (0 when the font has none).</summary>
        internal int GetGlyph(int ch)
        {
            if (m_cmap == null) m_cmap = ReadCmap();
            int g;
            if (m_cmap.TryGetValue(ch, out g)) return g;
            // When the chosen map is Windows symbol, codes below 0x100 are also looked up at
            // 0xF000 plus the code, where such fonts place them.
            if (IsSymbol && ch < 0x100 && m_cmap.TryGetValue(0xF000 | ch, out g)) return g;
            return 0;
        }

        /// <summary>Advance width of a glyph in font units.</summary>
        internal int GetAdvance(int glyph)
        {
            // Ids past the metrics array give 0.
            return glyph < m_advances.Length ? m_advances[glyph] : 0;
        }

        /// <summary>A font program with the same glyph ids that keeps only the outlines of the given glyphs, the glyphs they are built from and glyph 0.</summary>
        internal byte[] Subset(IEnumerable<int> used)
        {
            int head = m_tables["head"], glyf = m_tables["glyf"], loca = m_tables["loca"], numGlyphs = U16(m_tables["maxp"] + 4);
            // indexToLocFormat: 0 means loca holds halved offsets in 16-bit entries, anything else
            // means 32-bit offsets.
            bool longLoca = S16(head + 50) != 0;
            Func<int, int> at = g => glyf + (longLoca ? (int)U32(loca + 4 * g) : 2 * U16(loca + 2 * g));
            bool[] keep = new bool[numGlyphs];
            Stack<int> todo = new Stack<int>(used);
            // Glyph 0 is always kept, whatever the caller passes.
            todo.Push(0);
            while (todo.Count > 0)
            {
                int g = todo.Pop();
                // Out-of-range ids are dropped and each glyph is marked once, so repeated or
                // cyclic component references end.
                if (g < 0 || g >= numGlyphs || keep[g]) continue;
                keep[g] = true;
                int p = at(g);
                int end = at(g + 1);
                // An empty glyph or a contour count of zero or more is a simple outline. A
                // negative count marks a composite, whose component records start after the
                // 10-byte header.
                if (end <= p || S16(p) >= 0) continue;
                for (int flags = 0x20, q = p + 10; (flags & 0x20) != 0 && q + 4 <= end; )
                {
                    flags = U16(q);
                    todo.Push(U16(q + 2));
                    // Each record has flags and a glyph index (4 bytes), then arguments of 4 bytes
                    // if flag 0x01 is set or 2 otherwise, then a scale of 2, 4 or 8 bytes for
                    // flags 0x08, 0x40 or 0x80; flag 0x20 means another record follows. Example:
                    // flags 0x0021 take 4 + 4 = 8 bytes.
                    q += 4 + ((flags & 1) != 0 ? 4 : 2) + ((flags & 8) != 0 ? 2 : (flags & 0x40) != 0 ? 4 : (flags & 0x80) != 0 ? 8 : 0);
                }
            }
            MemoryStream glyphs = new MemoryStream();
            int[] offsets = new int[numGlyphs + 1];
            for (int g = 0; g < numGlyphs; g++)
            {
                // Dropped glyphs keep their slot with zero length, so loca still has numGlyphs + 1
                // entries and no id shifts.
                offsets[g] = (int)glyphs.Length;
                int p = at(g), length = at(g + 1) - p;
                if (!keep[g] || length <= 0) continue;
                glyphs.Write(m_data, p, length);
                while (glyphs.Length % 4 != 0) glyphs.WriteByte(0);
            }
            offsets[numGlyphs] = (int)glyphs.Length;
            // Short loca stores offset/2 in 16 bits, so it reaches 0x1FFFE bytes. The padding to 4
            // bytes keeps every offset even.
            bool shortLoca = glyphs.Length <= 0x1FFFE;
            byte[] newLoca = new byte[(numGlyphs + 1) * (shortLoca ? 2 : 4)];
            for (int g = 0; g <= numGlyphs; g++)
                if (shortLoca) Put(newLoca, 2 * g, offsets[g] / 2, 2);
                else Put(newLoca, 4 * g, offsets[g], 4);
            SortedDictionary<string, byte[]> tables = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);
            for (int i = 0, n = U16(4); i < n; i++)
            {
                string tag = Encoding.ASCII.GetString(m_data, 12 + 16 * i, 4);
                // Besides the rebuilt glyf and loca, only these tables are copied; cmap, name,
                // OS/2 and post are left out.
                if (Array.IndexOf(new[] { "head", "hhea", "hmtx", "maxp", "cvt ", "fpgm", "prep" }, tag) < 0) continue;
                byte[] table = new byte[U32(24 + 16 * i)];
                Buffer.BlockCopy(m_data, (int)U32(20 + 16 * i), table, 0, table.Length);
                tables[tag] = table;
            }
            byte[] newHead = tables["head"], hmtx = tables["hmtx"];
            // checkSumAdjustment is zeroed before any checksum is taken and is set last.
            Put(newHead, 8, 0, 4);
            // indexToLocFormat is set to match the loca just built.
            Put(newHead, 50, shortLoca ? 0 : 1, 2);
            for (int g = 0, numMetrics = U16(m_tables["hhea"] + 34); g < numGlyphs; g++)
                if (!keep[g])
                {
                    // Advance records of dropped glyphs are cleared. The first numMetrics glyphs
                    // have 4-byte records, and later glyphs have 2-byte entries after them.
                    // Example: with numMetrics 10, glyph 12 is at 2*(12+10) = 44 = 40 + 2*2.
                    int p = g < numMetrics ? 4 * g : 2 * (g + numMetrics), length = g < numMetrics ? 4 : 2;
                    if (p + length <= hmtx.Length) Array.Clear(hmtx, p, length);
                }
            tables["glyf"] = glyphs.ToArray();
            tables["loca"] = newLoca;
            // searchRange, entrySelector and rangeShift come from the largest power of two not
            // above the table count. Example: 9 tables give pow 8, log 3, searchRange 128 and
            // rangeShift 16.
            int count = tables.Count, pow = 1, log = 0;
            while (pow * 2 <= count) { pow *= 2; log++; }
            MemoryStream font = new MemoryStream();
            byte[] dir = new byte[12 + 16 * count];
            Put(dir, 0, 0x10000, 4);
            Put(dir, 4, count, 2);
            Put(dir, 6, 16 * pow, 2);
            Put(dir, 8, log, 2);
            Put(dir, 10, 16 * (count - pow), 2);
            // The directory entries are still blank here; this only reserves their space. The
            // filled directory is copied over the start of the output once offsets and checksums
            // are known.
            font.Write(dir, 0, dir.Length);
            int entry = 12, headAt = 0;
            // The ordinal comparer keeps the tags in byte order for the directory.
            foreach (KeyValuePair<string, byte[]> t in tables)
            {
                Encoding.ASCII.GetBytes(t.Key, 0, 4, dir, entry);
                Put(dir, entry + 4, CheckSum(t.Value), 4);
                if (t.Key == "head") headAt = (int)font.Length;
                Put(dir, entry + 8, font.Length, 4);
                Put(dir, entry + 12, t.Value.Length, 4);
                entry += 16;
                font.Write(t.Value, 0, t.Value.Length);
                while (font.Length % 4 != 0) font.WriteByte(0);
            }
            byte[] data = font.ToArray();
            Buffer.BlockCopy(dir, 0, data, 0, dir.Length);
            // With checkSumAdjustment still zero, the whole-file checksum is subtracted from the
            // fixed constant the TrueType format sets. The result is stored in head.
            Put(data, headAt + 8, 0xB1B0AFBA - CheckSum(data), 4);
            return data;
        }

        private static long CheckSum(byte[] data)
        {
            uint sum = 0;
            // Bytes are summed as big-endian 32-bit words, with a short tail padded by zeros. The
            // uint sum wraps modulo 2^32.
            for (int i = 0; i < data.Length; i++) sum += (uint)data[i] << 24 - 8 * (i % 4);
            return sum;
        }

        private static void Put(byte[] data, int offset, long value, int count)
        {
            // Writes the low count bytes of value, big-endian.
            for (int i = count - 1; i >= 0; i--, value >>= 8) data[offset + i] = (byte)value;
        }

        private Dictionary<int, int> ReadCmap()
        {
            int cmap = m_tables["cmap"], best = -1, bestRank = 0;
            for (int i = 0, n = U16(cmap + 2); i < n; i++)
            {
                int platform = U16(cmap + 4 + 8 * i), encoding = U16(cmap + 6 + 8 * i);
                int offset = cmap + (int)U32(cmap + 8 + 8 * i), format = U16(offset);
                // A format 12 map on a Unicode or Windows platform ranks highest. Among format 4
                // maps the order is Windows Unicode BMP, then other Unicode, then Windows symbol,
                // then the rest. Other formats rank 0 and are never chosen.
                int rank = format == 12 && (platform == 3 || platform == 0) ? 5 : format != 4 ? 0
                    : platform == 3 && encoding == 1 ? 4 : platform == 0 ? 3 : platform == 3 && encoding == 0 ? 2 : 1;
                if (rank > bestRank) { bestRank = rank; best = offset; IsSymbol = platform == 3 && encoding == 0; }
            }
            Dictionary<int, int> map = new Dictionary<int, int>();
            if (best < 0) return map;
            if (U16(best) == 12)
            {
                for (long i = 0, n = U32(best + 12); i < n; i++)
                {
                    int p = best + 16 + 12 * (int)i;
                    long start = U32(p), end = U32(p + 4), glyph = U32(p + 8);
                    // Each group maps a code range to consecutive glyph ids from its start glyph;
                    // codes at or past 0x110000 are skipped.
                    for (long c = start; c <= end && c < 0x110000; c++) map[(int)c] = (int)(glyph + c - start);
                }
                return map;
            }
            // Format 4 stores segCountX2 and then four parallel arrays: end codes at offset 14, a
            // 2-byte pad, start codes, deltas and range offsets. s steps by 2 through each array.
            int segX2 = U16(best + 6), ends = best + 14, starts = ends + segX2 + 2, deltas = starts + segX2, ranges = deltas + segX2;
            for (int s = 0; s < segX2; s += 2)
            {
                int start = U16(starts + s), end = U16(ends + s), delta = U16(deltas + s), range = U16(ranges + s);
                // Code 0xFFFF is skipped; it closes the last segment.
                for (int c = start; c <= end && c != 0xFFFF; c++)
                {
                    // With a zero range offset, the glyph is the code plus delta. Otherwise the
                    // offset counts from its own slot in the range array into the glyph array, and
                    // delta is added only to a non-zero glyph. The mask wraps the sum modulo
                    // 65536: code 0x41 with delta 0xFFE3 gives 0x10024, then 0x24.
                    int g = range == 0 ? c + delta : U16(ranges + s + range + 2 * (c - start));
                    if (range != 0 && g != 0) g += delta;
                    if ((g &= 0xFFFF) != 0) map[c] = g;
                }
            }
            return map;
        }

        private static Dictionary<string, string[]> IndexFonts()
        {
            Dictionary<string, string[]> families = new Dictionary<string, string[]>();
            Dictionary<string, long> ranks = new Dictionary<string, long>();
            foreach (string folder in s_fontFolders)
            {
                if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) continue;
                // Sorting makes ties between equal ranks go to the first path in ordinal order,
                // whatever order the directory lists files in.
                List<string> files = new List<string>(Directory.GetFiles(folder, "*", SearchOption.AllDirectories));
                files.Sort(StringComparer.Ordinal);
                foreach (string path in files)
                {
                    string ext = Path.GetExtension(path).ToLowerInvariant();
                    if (ext != ".ttf" && ext != ".otf") continue;
                    try
                    {
                        string family, subfamily;
                        int style;
                        long version;
                        // A file that throws while being read is skipped by the empty catch, and
                        // indexing goes on.
                        if (!ReadFace(path, out family, out subfamily, out style, out version)) continue;
                        string key = family.ToLowerInvariant();
                        string[] faces;
                        if (!families.TryGetValue(key, out faces)) families[key] = faces = new string[4];
                        // oblique is treated as italic, so both count as plain style names.
                        string sub = subfamily.ToLowerInvariant().Replace("oblique", "italic");
                        // A plain style name first, then (as fontconfig picks) the newest head-table font revision.
                        long rank = (Array.IndexOf(new[] { "regular", "book", "normal", "roman", "bold", "italic", "bold italic" }, sub) >= 0 ? 2L : 1L) << 32 | version;
                        long old;
                        // The key joins family and style slot. old stays 0 for an unseen key, and
                        // any rank is at least 1 << 32, so the first face always takes the slot.
                        ranks.TryGetValue(key + style, out old);
                        if (rank > old) { faces[style] = path; ranks[key + style] = rank; }
                    }
                    catch (Exception) { }
                }
            }
            return families;
        }

        private static bool ReadFace(string path, out string family, out string subfamily, out int style, out long version)
        {
            family = subfamily = null;
            style = 0;
            version = 0;
            using (FileStream stream = File.OpenRead(path))
            {
                byte[] header = ReadAt(stream, 0, 12);
                // Only the header, the directory and the name and head tables are read, not the
                // whole file.
                int count = header[4] << 8 | header[5];
                byte[] dir = ReadAt(stream, 12, 16 * count);
                int nameOffset = -1, nameLength = 0, headOffset = -1;
                bool glyf = false;
                for (int i = 0; i < count; i++)
                {
                    string tag = Encoding.ASCII.GetString(dir, 16 * i, 4);
                    int offset = (int)BigEndian(dir, 16 * i + 8, 4), length = (int)BigEndian(dir, 16 * i + 12, 4);
                    if (tag == "name") { nameOffset = offset; nameLength = length; }
                    else if (tag == "head") headOffset = offset;
                    else if (tag == "glyf") glyf = true;
                }
                if (!glyf || nameOffset < 0 || headOffset < 0) return false;
                string[] names = ReadNames(ReadAt(stream, nameOffset, nameLength), 0);
                byte[] head = ReadAt(stream, headOffset, 46);
                // The two low macStyle bits (1 bold, 2 italic) give the slot 0 to 3; version is
                // head's fontRevision.
                style = head[45] & 3;
                version = BigEndian(head, 4, 4);
                family = names[1];
                subfamily = names[2] ?? "";
                return family != null;
            }
        }

        private static byte[] ReadAt(Stream stream, long offset, int length)
        {
            byte[] buffer = new byte[length];
            stream.Position = offset;
            int read = 0, n;
            while (read < length && (n = stream.Read(buffer, read, length - read)) > 0) read += n;
            // Throws when the file ends early, such as when a directory entry points past its end.
            if (read < length) throw new EndOfStreamException();
            return buffer;
        }

        /// <summary>Name strings by id (1 family, 2 subfamily, 6 PostScript name), English Windows names first.</summary>
        private static string[] ReadNames(byte[] data, int table)
        {
            string[] names = new string[7];
            int[] ranks = new int[7];
            int count = (int)BigEndian(data, table + 2, 2), strings = table + (int)BigEndian(data, table + 4, 2);
            for (int i = 0; i < count; i++)
            {
                int r = table + 6 + 12 * i;
                int platform = (int)BigEndian(data, r, 2), language = (int)BigEndian(data, r + 4, 2), id = (int)BigEndian(data, r + 6, 2);
                int length = (int)BigEndian(data, r + 8, 2), offset = strings + (int)BigEndian(data, r + 10, 2);
                // Only ids 0 to 6 fit the array, and records whose string would run past the data
                // are skipped.
                if (id > 6 || offset + length > data.Length) continue;
                // Windows US English ranks 4, Unicode platform 3, other Windows languages 2 and
                // Mac English 1. A record replaces an earlier one only with a higher rank, so the
                // first of equal rank wins and rank 0 is never used.
                int rank = platform == 3 ? (language == 0x409 ? 4 : 2) : platform == 0 ? 3 : platform == 1 && language == 0 ? 1 : 0;
                if (rank <= ranks[id]) continue;
                ranks[id] = rank;
                // Mac names are decoded as Latin-1, all others as UTF-16 big-endian.
                names[id] = platform == 1 ? Encoding.GetEncoding("iso-8859-1").GetString(data, offset, length)
                    : Encoding.BigEndianUnicode.GetString(data, offset, length);
            }
            return names;
        }

        private static long BigEndian(byte[] data, int offset, int count)
        {
            long v = 0;
            for (int i = 0; i < count; i++) v = v << 8 | data[offset + i];
            return v;
        }

        /// <summary>
        /// Font data is big-endian; S16 reads the same two bytes as signed.
        /// </summary>
        private int U16(int offset) { return m_data[offset] << 8 | m_data[offset + 1]; }
        private int S16(int offset) { return (short)U16(offset); }
        private long U32(int offset) { return BigEndian(m_data, offset, 4); }
    }
}
