using System.Drawing;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>Format of a table cell (tcPr). Unset margins come from the row, then the table.</summary>
    internal class CellFormat : FormatBase
    {
        internal const int VerticalAlignmentKey = 1, TextDirectionKey = 2, HorizontalMergeKey = 3, VerticalMergeKey = 4,
            BackColorKey = 5, ForeColorKey = 6, TextureStyleKey = 7, CellWidthKey = 8, GridSpanKey = 9, FitTextKey = 10,
            TextWrapKey = 11, HideMarkKey = 12;

        private Borders m_borders;
        private Paddings m_paddings;

        internal CellFormat(WordDocument doc, object owner) : base(doc, owner)
        {
            m_borders = new Borders(this);
            m_paddings = new Paddings(this);
            PreferredWidth = new PreferredWidth();
        }

        internal Borders Borders => m_borders;
        internal Paddings Paddings => m_paddings;
        internal PreferredWidth PreferredWidth { get; private set; }

        internal VerticalAlignment VerticalAlignment { get => Get<VerticalAlignment>(VerticalAlignmentKey); set => Set(VerticalAlignmentKey, value); }
        internal TextDirection TextDirection { get => Get<TextDirection>(TextDirectionKey); set => Set(TextDirectionKey, value); }
        internal CellMerge HorizontalMerge { get => Get<CellMerge>(HorizontalMergeKey); set => Set(HorizontalMergeKey, value); }
        internal CellMerge VerticalMerge { get => Get<CellMerge>(VerticalMergeKey); set => Set(VerticalMergeKey, value); }
        internal Color BackColor { get => Get<Color>(BackColorKey); set => Set(BackColorKey, value); }
        internal Color ForeColor { get => Get<Color>(ForeColorKey); set => Set(ForeColorKey, value); }
        internal TextureStyle TextureStyle { get => Get<TextureStyle>(TextureStyleKey); set => Set(TextureStyleKey, value); }
        /// <summary>The cell's width in points as the grid gives it.</summary>
        internal float CellWidth { get => Get<float>(CellWidthKey); set => Set(CellWidthKey, value); }
        /// <summary>Number of grid columns the cell spans.</summary>
        internal short GridSpan { get => Get<short>(GridSpanKey); set => Set(GridSpanKey, value); }
        internal bool FitText { get => Get<bool>(FitTextKey); set => Set(FitTextKey, value); }
        internal bool TextWrap { get => Get<bool>(TextWrapKey); set => Set(TextWrapKey, value); }
        internal bool HideMark { get => Get<bool>(HideMarkKey); set => Set(HideMarkKey, value); }
        /// <summary>This format holds the old properties of a tracked cell format change.</summary>
        internal bool IsFormattingChange { get; set; }
        /// <summary>The format was changed with track changes on.</summary>
        internal bool IsChangedFormat { get; set; }

        internal CellFormat Clone(object owner)
        {
            CellFormat f = (CellFormat)CloneFor(owner);
            f.m_borders = new Borders(f);
            f.m_borders.ImportContainer(m_borders);
            f.m_paddings = (Paddings)m_paddings.CloneFor(f);
            f.PreferredWidth = PreferredWidth.Clone();
            return f;
        }

        /// <summary>A cell's unset values come from the table style's conditional formats that apply to it, then the style.</summary>
        internal override bool TryGetValue(int key, out object value)
        {
            if (m_propertiesHash.TryGetValue(key, out value)) return true;
            if (m_owner is WTableCell cell)
                foreach (ConditionalFormat c in cell.GetConditionalFormats())
                    if (c.CellFormat.m_propertiesHash.TryGetValue(key, out value)) return true;
            return base.TryGetValue(key, out value);
        }

        /// <summary>A cell falls back on its table style's cell format.</summary>
        protected override FormatBase GetImplicitBase()
        {
            if (m_owner is WTableCell cell) return cell.OwnerRow?.OwnerTable?.TableStyle?.CellFormat;
            return ((m_owner as WTableStyle)?.BaseStyle as WTableStyle)?.CellFormat;
        }

        internal override void ImportContainer(FormatBase source)
        {
            base.ImportContainer(source);
            if (!(source is CellFormat f)) return;
            m_borders.ImportContainer(f.m_borders);
            m_paddings.ImportContainer(f.m_paddings);
            PreferredWidth = f.PreferredWidth.Clone();
        }

        protected override object GetDefValue(int key)
        {
            switch (key)
            {
                case VerticalAlignmentKey: return VerticalAlignment.Top;
                case TextDirectionKey: return TextDirection.Horizontal;
                case HorizontalMergeKey: case VerticalMergeKey: return CellMerge.None;
                case BackColorKey: case ForeColorKey: return Color.Empty;
                case TextureStyleKey: return TextureStyle.TextureNone;
                case GridSpanKey: return (short)1;
                case TextWrapKey: return true;
                case FitTextKey: case HideMarkKey: return false;
                default: return 0f;
            }
        }
    }
}
