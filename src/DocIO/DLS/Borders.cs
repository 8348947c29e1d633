using System.Drawing;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>The borders of a paragraph, cell, table or page.</summary>
    internal class Borders
    {
        private readonly Border[] m_borders = new Border[8];
        private Borders m_baseBorders;

        internal Borders() : this(null) { }

        internal Borders(object owner)
        {
            OwnerBase = owner;
            for (int i = 0; i < m_borders.Length; i++) m_borders[i] = new Border(this, (Border.BorderPositions)i);
        }

        internal object OwnerBase { get; }

        /// <summary>Borders whose sides supply values this set does not hold (the style's borders).</summary>
        internal Borders BaseBorders
        {
            get => m_baseBorders ?? (OwnerBase as WParagraphFormat)?.GetBaseParagraphFormat()?.Borders;
            set => m_baseBorders = value;
        }

        internal Border this[Border.BorderPositions position] => m_borders[(int)position];
        internal Border Left => m_borders[0];
        internal Border Top => m_borders[1];
        internal Border Right => m_borders[2];
        internal Border Bottom => m_borders[3];
        internal Border Horizontal => m_borders[4];
        internal Border Vertical => m_borders[5];
        internal Border DiagonalDown => m_borders[6];
        internal Border DiagonalUp => m_borders[7];

        /// <summary>True when none of the four outer sides nor the inside horizontal border is drawn.</summary>
        internal bool NoBorder => !Left.IsBorderDefined && !Top.IsBorderDefined && !Right.IsBorderDefined && !Bottom.IsBorderDefined && !Horizontal.IsBorderDefined;

        internal BorderStyle BorderType { set { for (int i = 0; i < 6; i++) m_borders[i].BorderType = value; } }
        internal Color Color { set { for (int i = 0; i < 6; i++) m_borders[i].Color = value; } }
        internal float LineWidth { set { for (int i = 0; i < 6; i++) m_borders[i].LineWidth = value; } }

        internal void ImportContainer(Borders source)
        {
            for (int i = 0; i < m_borders.Length; i++) m_borders[i].ImportContainer(source.m_borders[i]);
        }
    }
}
