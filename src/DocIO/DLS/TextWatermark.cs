/*
 * Describes a text watermark: its text, font, colour, rotation, size and placement on the page.
 * The font name and size live in a small dictionary so that HasKey can tell an explicit value from
 * a default. SetDefaultSize uses that to measure the text with GDI+ and fills in Width and Height.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>A text watermark; size in points (1 or unset means fit the text to the width).</summary>
    internal class TextWatermark : Watermark
    {
        /// <summary>
        /// Keys of the two values kept in the dictionary below; only these are tracked as set or
        /// unset.
        /// </summary>
        internal const int FontNameKey = 0, SizeKey = 1;
        private readonly Dictionary<int, object> m_propertiesHash = new Dictionary<int, object>();

        internal TextWatermark(WordDocument doc) : base(doc, WatermarkType.TextWatermark) { }

        internal string Text { get; set; } = string.Empty;
        internal string FontName { get => m_propertiesHash.TryGetValue(FontNameKey, out object v) ? (string)v : "Calibri"; set => m_propertiesHash[FontNameKey] = value; }
        /// <summary>
        /// An unset size reads as 1, the value that means the text is fitted to the width.
        /// </summary>
        internal float Size { get => m_propertiesHash.TryGetValue(SizeKey, out object v) ? (float)v : 1f; set => m_propertiesHash[SizeKey] = value; }
        internal Color Color { get; set; } = Color.Silver;
        internal bool Semitransparent { get; set; } = true;
        /// <summary>Rotation in degrees (315 for the diagonal layout).</summary>
        internal float Rotation { get; set; }
        /// <summary>Width in points; -1 until known.</summary>
        internal float Width { get; set; } = -1;
        internal float Height { get; set; } = -1;
        internal float HorizontalPosition { get; set; }
        internal float VerticalPosition { get; set; }
        internal HorizontalOrigin HorizontalOrigin { get; set; } = HorizontalOrigin.Margin;
        internal VerticalOrigin VerticalOrigin { get; set; } = VerticalOrigin.Margin;
        internal ShapeHorizontalAlignment HorizontalAlignment { get; set; } = ShapeHorizontalAlignment.Center;
        internal ShapeVerticalAlignment VerticalAlignment { get; set; } = ShapeVerticalAlignment.Center;
        internal TextWrappingStyle TextWrappingStyle { get; set; } = TextWrappingStyle.Behind;

        internal bool HasKey(int key) => m_propertiesHash.ContainsKey(key);

        /// <summary>Sizes the watermark to its text, at its font size or at 36 points when that is not set.</summary>
        internal void SetDefaultSize()
        {
            // An explicit size of 1 also counts as unset; for example, a size of 1 or no size is
            // measured at 36 pt, while a size of 54 is measured at 54 pt.
            float size = HasKey(SizeKey) && Size != 1 ? Size : 36f;
            // The 1x1 bitmap only supplies a Graphics to measure with; the bitmap, graphics and
            // font are all disposed when measuring ends.
            using (Bitmap bmp = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bmp))
            using (Font font = new Font(FontName, size, GraphicsUnit.Point))
            {
                // Setting the page unit to points makes MeasureString return points, the same unit
                // as the font size.
                g.PageUnit = GraphicsUnit.Point;
                SizeF s = g.MeasureString(Text, font);
                Width = s.Width;
                Height = s.Height;
            }
        }
    }
}
