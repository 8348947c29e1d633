using System.Drawing;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>One side of a border set; unset values come from the same side of the base borders.</summary>
    internal class Border : FormatBase
    {
        internal enum BorderPositions { Left, Top, Right, Bottom, Horizontal, Vertical, DiagonalDown, DiagonalUp }

        private const int BorderTypeKey = 0, ColorKey = 1, LineWidthKey = 2, SpaceKey = 3, ShadowKey = 4, HasNoneStyleKey = 5;
        private readonly Borders m_borders;

        internal Border(Borders owner, BorderPositions position) : base(null, owner)
        {
            m_borders = owner;
            BorderPosition = position;
        }

        internal BorderPositions BorderPosition { get; }
        internal BorderStyle BorderType { get => Get<BorderStyle>(BorderTypeKey); set => Set(BorderTypeKey, value); }
        internal Color Color { get => Get<Color>(ColorKey); set => Set(ColorKey, value); }
        /// <summary>Width of one line of the border in points.</summary>
        internal float LineWidth { get => Get<float>(LineWidthKey); set => Set(LineWidthKey, value); }
        /// <summary>Distance from the text in points.</summary>
        internal float Space { get => Get<float>(SpaceKey); set => Set(SpaceKey, value); }
        internal bool Shadow { get => Get<bool>(ShadowKey); set => Set(ShadowKey, value); }
        /// <summary>True when the border was explicitly set to none, hiding an inherited border.</summary>
        internal bool HasNoneStyle { get => Get<bool>(HasNoneStyleKey); set => Set(HasNoneStyleKey, value); }

        internal bool IsBorderDefined => BorderType != BorderStyle.None && BorderType != BorderStyle.Cleared && !HasNoneStyle;

        /// <summary>The width the whole border takes, all its lines and gaps included.</summary>
        internal float GetLineWidthValue()
        {
            float w = LineWidth;
            switch (BorderType)
            {
                case BorderStyle.None: case BorderStyle.Cleared: return 0;
                case BorderStyle.Double: return w * 3;
                case BorderStyle.Triple: return w * 5;
                case BorderStyle.ThinThinSmallGap: case BorderStyle.ThinThickSmallGap: return w + 1.5f;
                case BorderStyle.ThinThickMediumGap: case BorderStyle.ThickThinMediumGap: return w * 1.5f + 0.75f;
                case BorderStyle.ThinThickLargeGap: case BorderStyle.ThickThinLargeGap: return w * 2 + 0.75f;
                case BorderStyle.ThinThickThinSmallGap: return w + 3f;
                case BorderStyle.ThickThickThinMediumGap: case BorderStyle.ThinThickThinLargeGap: return w * 2 + 1.5f;
                case BorderStyle.Wave: return 2.5f;
                case BorderStyle.DoubleWave: return 6.75f;
                case BorderStyle.Emboss3D: case BorderStyle.Engrave3D: case BorderStyle.Outset: case BorderStyle.Inset: return w * 2;
                default: return w;
            }
        }

        internal override bool TryGetValue(int key, out object value)
        {
            if (m_propertiesHash.TryGetValue(key, out value)) return true;
            if (m_propertiesHash.ContainsKey(BorderTypeKey)) return false;
            Border b = m_borders.BaseBorders?[BorderPosition];
            return b != null && b != this && b.TryGetValue(key, out value);
        }

        protected override object GetDefValue(int key)
        {
            switch (key)
            {
                case BorderTypeKey: return BorderStyle.None;
                case ColorKey: return Color.Empty;
                case LineWidthKey: case SpaceKey: return 0f;
                default: return false;
            }
        }
    }
}
