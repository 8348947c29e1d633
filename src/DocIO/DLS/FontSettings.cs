/*
 * Builds GDI+ fonts on request and caches them by name, size and style. For a family supplied as a
 * font stream it uses that stream; otherwise it looks the font up by name. Stream-loaded families
 * live in private collections backed by unmanaged memory. Those collections, their memory and the
 * cached fonts all stay allocated until Close disposes of them. The cache and the loading are
 * guarded by a lock on the font dictionary.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Runtime.InteropServices;
using Syncfusion.Office;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>Creates and caches the fonts used to measure and draw text.</summary>
    internal class FontSettings
    {
        private readonly Dictionary<string, Font> m_fonts = new Dictionary<string, Font>();
        private readonly List<IntPtr> m_fontMemory = new List<IntPtr>();
        /// <summary>
        /// Keyed by font name, ignoring case, as FontStreams is.
        /// </summary>
        private readonly Dictionary<string, PrivateFontCollection> m_private = new Dictionary<string, PrivateFontCollection>(StringComparer.OrdinalIgnoreCase);

        internal List<FallbackFont> FallbackFonts { get; } = new List<FallbackFont>();
        /// <summary>Font files supplied by name, used instead of installed fonts.</summary>
        internal Dictionary<string, Stream> FontStreams { get; } = new Dictionary<string, Stream>(StringComparer.OrdinalIgnoreCase);

        /// <summary>A font of the given name, size in points and style.</summary>
        internal Font GetFont(string name, float size, FontStyle style, FontScriptType scriptType)
        {
            if (string.IsNullOrEmpty(name)) name = "Times New Roman";
            // Sizes under half a point are raised to 0.5 before building the key.
            if (size < 0.5f) size = 0.5f;
            // The script type is not part of the key, so, for example, bold 11-point Arial has the
            // key "Arial;11;1" for every script type.
            string key = name + ";" + size + ";" + (int)style;
            lock (m_fonts)
            {
                if (m_fonts.TryGetValue(key, out Font font)) return font;
                FontFamily family = GetPrivateFamily(name);
                // When the supplied family lacks the style, Regular is used if the family has it;
                // otherwise the requested style is kept.
                if (family != null && !family.IsStyleAvailable(style))
                    style = family.IsStyleAvailable(FontStyle.Regular) ? FontStyle.Regular : style;
                font = family != null ? new Font(family, size, style, GraphicsUnit.Point) : new Font(name, size, style, GraphicsUnit.Point);
                m_fonts[key] = font;
                return font;
            }
        }

        private FontFamily GetPrivateFamily(string name)
        {
            if (!FontStreams.TryGetValue(name, out Stream stream) || stream == null) return null;
            if (!m_private.TryGetValue(name, out PrivateFontCollection pfc))
            {
                // Reads the whole stream from its start, once per name; later calls reuse the
                // stored collection.
                byte[] data = new byte[stream.Length];
                stream.Position = 0;
                stream.Read(data, 0, data.Length);
                pfc = new PrivateFontCollection();
                // The block stays allocated until Close, because the memory font needs its bytes
                // while in use.
                IntPtr ptr = Marshal.AllocCoTaskMem(data.Length);
                m_fontMemory.Add(ptr);
                Marshal.Copy(data, 0, ptr, data.Length);
                pfc.AddMemoryFont(ptr, data.Length);
                m_private[name] = pfc;
            }
            return pfc.Families.Length > 0 ? pfc.Families[0] : null;
        }

        /// <summary>Releases the cached fonts.</summary>
        internal void Close()
        {
            lock (m_fonts)
            {
                foreach (Font f in m_fonts.Values) f.Dispose();
                m_fonts.Clear();
                foreach (PrivateFontCollection p in m_private.Values) p.Dispose();
                m_private.Clear();
                // Memory is freed only after the fonts and collections that use it are disposed.
                foreach (IntPtr ptr in m_fontMemory) Marshal.FreeCoTaskMem(ptr);
                m_fontMemory.Clear();
            }
        }
    }
}
