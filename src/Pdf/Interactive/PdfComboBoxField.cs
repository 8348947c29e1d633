/*
 * A drop-down choice field. It writes its items as export/display pairs, the combo flag (plus the
 * edit flag when Editable), the selected index and a value taken from SelectedValue or from the
 * selected item.
 */
using System.Collections.Generic;
using System.Text;
using Syncfusion.Pdf.IO;

namespace Syncfusion.Pdf.Interactive
{
    /// <summary>A drop-down (combo box) form field.</summary>
    public class PdfComboBoxField : PdfField
    {
        public PdfComboBoxField(PdfPage page, string name) : base(page, name)
        {
        }

        public bool Editable { get; set; }
        public List<PdfListFieldItem> Items { get; } = new List<PdfListFieldItem>();
        public int SelectedIndex { get; set; }
        /// <summary>The chosen value; when unset the selected item's value is used.</summary>
        public string SelectedValue { get; set; }

        internal override string Entries()
        {
            // 131072 is the combo flag; 393216 adds the edit flag (262144) to it.
            StringBuilder sb = new StringBuilder("/FT/Ch/Ff " + (Editable ? 393216 : 131072) + "/Opt[");
            foreach (PdfListFieldItem item in Items) sb.Append("[" + PdfWriter.Text(item.Value) + PdfWriter.Text(item.Text) + "]");
            // An explicit SelectedValue wins; otherwise the selected item's export value is used,
            // and an index out of range leaves no value.
            string value = SelectedValue ?? (SelectedIndex >= 0 && SelectedIndex < Items.Count ? Items[SelectedIndex].Value : null);
            sb.Append("]");
            // Example: SelectedIndex 5 with three items writes no /I, and writes /V only if
            // SelectedValue was set.
            if (SelectedIndex >= 0 && SelectedIndex < Items.Count) sb.Append("/I[" + SelectedIndex + "]");
            return value != null ? sb.Append("/V " + PdfWriter.Text(value)).ToString() : sb.ToString();
        }
    }
}
