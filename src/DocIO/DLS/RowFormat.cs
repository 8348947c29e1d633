using System.Collections.Generic;
using System.Drawing;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>Format of a table (tblPr) or of a row (trPr and tblPrEx). A row's format inherits the
    /// table's, the table's inherits its style's.</summary>
    internal class RowFormat : FormatBase
    {
        internal const int CellSpacingKey = 1, LeftIndentKey = 2, BidiKey = 3, IsAutoResizedKey = 4, WrapTextAroundKey = 5,
            HorizontalAlignmentKey = 6, BackColorKey = 7, ForeColorKey = 8, TextureStyleKey = 9, IsBreakAcrossPagesKey = 10,
            HiddenKey = 11, GridBeforeKey = 12, GridAfterKey = 13, BeforeWidthKey = 14, AfterWidthKey = 15, HeightKey = 16,
            HeightTypeKey = 17, IsHeaderRowKey = 18;

        private Borders m_borders;
        private Paddings m_paddings;
        private TablePositioning m_positioning;
        private List<Revision> m_revisions;

        internal RowFormat() : this(null, null) { }

        internal RowFormat(WordDocument doc, object owner) : base(doc, owner)
        {
            m_borders = new Borders(this);
            m_paddings = new Paddings(this);
            m_positioning = new TablePositioning();
            PreferredWidth = new PreferredWidth();
            GridBeforeWidth = new PreferredWidth();
            GridAfterWidth = new PreferredWidth();
        }

        internal Borders Borders => m_borders;
        /// <summary>Default cell margins (tblCellMar) or the row's exceptions to them.</summary>
        internal Paddings Paddings => m_paddings;
        internal TablePositioning Positioning => m_positioning;
        /// <summary>Preferred width of the table.</summary>
        internal PreferredWidth PreferredWidth { get; private set; }
        internal PreferredWidth GridBeforeWidth { get; private set; }
        internal PreferredWidth GridAfterWidth { get; private set; }

        /// <summary>Space between cells in points.</summary>
        internal float CellSpacing { get => Get<float>(CellSpacingKey); set => Set(CellSpacingKey, value); }
        internal float LeftIndent { get => Get<float>(LeftIndentKey); set => Set(LeftIndentKey, value); }
        /// <summary>Right-to-left table: cells run from right to left.</summary>
        internal bool Bidi { get => Get<bool>(BidiKey); set => Set(BidiKey, value); }
        /// <summary>Autofit layout (the columns follow their contents) as opposed to fixed layout.</summary>
        internal bool IsAutoResized { get => Get<bool>(IsAutoResizedKey); set => Set(IsAutoResizedKey, value); }
        /// <summary>A floating table: text wraps around it at its Positioning.</summary>
        internal bool WrapTextAround { get => Get<bool>(WrapTextAroundKey); set => Set(WrapTextAroundKey, value); }
        internal RowAlignment HorizontalAlignment { get => Get<RowAlignment>(HorizontalAlignmentKey); set => Set(HorizontalAlignmentKey, value); }
        internal Color BackColor { get => Get<Color>(BackColorKey); set => Set(BackColorKey, value); }
        internal Color ForeColor { get => Get<Color>(ForeColorKey); set => Set(ForeColorKey, value); }
        internal TextureStyle TextureStyle { get => Get<TextureStyle>(TextureStyleKey); set => Set(TextureStyleKey, value); }
        internal bool IsBreakAcrossPages { get => Get<bool>(IsBreakAcrossPagesKey); set => Set(IsBreakAcrossPagesKey, value); }
        internal bool Hidden { get => Get<bool>(HiddenKey); set => Set(HiddenKey, value); }
        /// <summary>Grid columns skipped before the first cell of the row.</summary>
        internal short GridBefore { get => Get<short>(GridBeforeKey); set => Set(GridBeforeKey, value); }
        internal short GridAfter { get => Get<short>(GridAfterKey); set => Set(GridAfterKey, value); }
        /// <summary>Width in points of the space before the first cell.</summary>
        internal float BeforeWidth { get => Get<float>(BeforeWidthKey); set => Set(BeforeWidthKey, value); }
        internal float AfterWidth { get => Get<float>(AfterWidthKey); set => Set(AfterWidthKey, value); }
        /// <summary>Row height in points, read with HeightType.</summary>
        internal float Height { get => Get<float>(HeightKey); set => Set(HeightKey, value); }
        internal TableRowHeightType HeightType { get => Get<TableRowHeightType>(HeightTypeKey); set => Set(HeightTypeKey, value); }
        /// <summary>The row repeats at the top of every page the table runs onto.</summary>
        internal bool IsHeaderRow { get => Get<bool>(IsHeaderRowKey); set => Set(IsHeaderRowKey, value); }

        internal List<Revision> Revisions => m_revisions ?? (m_revisions = new List<Revision>());
        /// <summary>This format holds the old properties of a tracked format change.</summary>
        internal bool IsFormattingChange { get; set; }
        /// <summary>The format was changed with track changes on.</summary>
        internal bool IsChangedFormat { get; set; }

        internal RowFormat Clone(object owner)
        {
            RowFormat f = (RowFormat)CloneFor(owner);
            f.m_borders = new Borders(f);
            f.m_borders.ImportContainer(m_borders);
            f.m_borders.BaseBorders = m_borders.BaseBorders;
            f.m_paddings = (Paddings)m_paddings.CloneFor(f);
            f.m_positioning = m_positioning.Clone();
            f.PreferredWidth = PreferredWidth.Clone();
            f.GridBeforeWidth = GridBeforeWidth.Clone();
            f.GridAfterWidth = GridAfterWidth.Clone();
            f.m_revisions = m_revisions != null ? new List<Revision>(m_revisions) : null;
            return f;
        }

        /// <summary>A row inherits its table's format, a table its style's, a style its base style's.</summary>
        protected override FormatBase GetImplicitBase()
        {
            if (m_owner is WTableRow row) return row.OwnerTable?.TableFormat;
            if (m_owner is WTable table) return table.TableStyle?.TableFormat;
            return ((m_owner as WTableStyle)?.BaseStyle as WTableStyle)?.TableFormat;
        }

        internal override void ImportContainer(FormatBase source)
        {
            base.ImportContainer(source);
            if (!(source is RowFormat f)) return;
            m_borders.ImportContainer(f.m_borders);
            m_paddings.ImportContainer(f.m_paddings);
            PreferredWidth = f.PreferredWidth.Clone();
        }

        /// <summary>Takes the values of another format that this one does not set itself.</summary>
        internal void ImportMissing(RowFormat source)
        {
            foreach (KeyValuePair<int, object> kv in source.m_propertiesHash)
                if (!HasKey(kv.Key)) m_propertiesHash[kv.Key] = kv.Value;
            for (int i = 0; i < 8; i++)
            {
                Border b = m_borders[(Border.BorderPositions)i];
                if (b.PropertiesHash.Count == 0) b.ImportContainer(source.m_borders[(Border.BorderPositions)i]);
            }
            foreach (KeyValuePair<int, object> kv in source.m_paddings.PropertiesHash)
                if (!m_paddings.HasKey(kv.Key)) m_paddings.PropertiesHash[kv.Key] = kv.Value;
            if (PreferredWidth.WidthType == FtsWidth.None) PreferredWidth = source.PreferredWidth.Clone();
        }

        protected override object GetDefValue(int key)
        {
            switch (key)
            {
                case BackColorKey: case ForeColorKey: return Color.Empty;
                case HorizontalAlignmentKey: return RowAlignment.Left;
                case TextureStyleKey: return TextureStyle.TextureNone;
                case IsBreakAcrossPagesKey: case IsAutoResizedKey: return true;
                case GridBeforeKey: case GridAfterKey: return (short)0;
                case HeightTypeKey: return TableRowHeightType.AtLeast;
                case BidiKey: case WrapTextAroundKey: case HiddenKey: case IsHeaderRowKey: return false;
                default: return 0f;
            }
        }
    }
}
