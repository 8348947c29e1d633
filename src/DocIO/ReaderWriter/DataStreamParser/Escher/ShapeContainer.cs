using System.Collections.Generic;

namespace Syncfusion.DocIO.ReaderWriter.DataStreamParser.Escher
{
    /// <summary>The drawing records of a shape from the binary format: its option tables.</summary>
    internal class ShapeContainer
    {
        internal ShapeOptions ShapeOptions { get; set; }
        /// <summary>Second option table (position and picture border colours).</summary>
        internal ShapeOptions ShapePosition { get; set; }
        /// <summary>The shape type (MSOSPT) and the FSP flags (0x40 flip horizontal, 0x80 flip vertical).</summary>
        internal int ShapeType { get; set; }
        internal int Flags { get; set; }

        /// <summary>The value of an option from the main table, or its default.</summary>
        internal uint GetPropertyValue(int key) => ShapeOptions != null ? ShapeOptions.GetPropertyValue(key) : ShapeOptions.GetDefault(key);
    }

    /// <summary>A table of shape options by option id.</summary>
    internal class ShapeOptions
    {
        private const int LineStyleBooleans = 511;

        internal Dictionary<int, uint> Properties { get; } = new Dictionary<int, uint>();
        /// <summary>The data of complex options (arrays such as the vertices of a freeform) by option id.</summary>
        internal Dictionary<int, byte[]> ComplexData { get; } = new Dictionary<int, byte[]>();
        internal LineProperties LineProperties => new LineProperties(this);

        internal uint GetPropertyValue(int key) => Properties.TryGetValue(key, out uint v) ? v : GetDefault(key);

        /// <summary>Defaults of the options: geometry right and bottom 21600, line width 9525 EMU (0.75 pt), round joins, flat caps.</summary>
        internal static uint GetDefault(int key)
        {
            switch (key)
            {
                case 322:
                case 323: return 21600;
                case 459: return 9525;
                case 470: return 2;
                case 471: return 2;
                case LineStyleBooleans: return 0x80008;
                default: return 0;
            }
        }
    }

    internal class LineProperties
    {
        private readonly ShapeOptions m_options;

        internal LineProperties(ShapeOptions options) { m_options = options; }

        /// <summary>The shape has an outline (fLine of the line style booleans).</summary>
        internal bool Line => (m_options.GetPropertyValue(511) & 0x8) != 0;
    }
}
