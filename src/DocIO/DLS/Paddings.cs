namespace Syncfusion.DocIO.DLS
{
    /// <summary>Cell margins in points; an unset side comes from the base paddings (row, table, style).</summary>
    internal class Paddings : FormatBase
    {
        internal const int LeftKey = 1, TopKey = 2, RightKey = 3, BottomKey = 4;

        internal Paddings(object owner) : base(null, owner) { }

        internal float Left { get => Get<float>(LeftKey); set => Set(LeftKey, value); }
        internal float Top { get => Get<float>(TopKey); set => Set(TopKey, value); }
        internal float Right { get => Get<float>(RightKey); set => Set(RightKey, value); }
        internal float Bottom { get => Get<float>(BottomKey); set => Set(BottomKey, value); }
        internal float All { set { Left = value; Top = value; Right = value; Bottom = value; } }

        /// <summary>A cell's margins come from its row, a row's from its table, a table's from its style.</summary>
        protected override FormatBase GetImplicitBase()
        {
            if (m_owner is RowFormat rf) return (rf.BaseFormat as RowFormat)?.Paddings;
            return ((m_owner as CellFormat)?.OwnerBase as WTableCell)?.OwnerRow?.RowFormat.Paddings;
        }

        /// <summary>Word's default cell margins: 5.4 points left and right, none above and below.</summary>
        protected override object GetDefValue(int key) => key == LeftKey || key == RightKey ? 5.4f : 0f;
    }
}
