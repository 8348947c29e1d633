namespace Syncfusion.DocIO.DLS
{
    /// <summary>The table properties as the .docx reader met them (tblPr), kept apart from the style.</summary>
    internal class DocxTableFormat
    {
        private string m_styleName;

        internal DocxTableFormat(RowFormat format) { Format = format; }

        /// <summary>The table's own format that the tblPr values go into.</summary>
        internal RowFormat Format { get; }

        /// <summary>Name of the table style; setting it makes the table's formats fall back on that style.</summary>
        internal string StyleName
        {
            get => m_styleName;
            set
            {
                m_styleName = value;
                Style = value != null ? Format.Document?.Styles.FindByName(value, StyleType.TableStyle) as WTableStyle : null;
                Format.Borders.BaseBorders = Style?.TableFormat.Borders;
            }
        }

        internal WTableStyle Style { get; private set; }
    }
}
