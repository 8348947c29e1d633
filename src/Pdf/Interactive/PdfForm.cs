/*
 * The document's AcroForm. It references every field by key, so each field shares the object
 * number it gets as a page annotation and is written once. It also sets NeedAppearances and
 * supplies the Helv and ZaDb font resources that the fields' appearance strings name.
 */
using System.Collections.Generic;
using System.Text;
using Syncfusion.Pdf.IO;

namespace Syncfusion.Pdf.Interactive
{
    /// <summary>The document's interactive form (AcroForm).</summary>
    public class PdfForm
    {
        private bool m_defaultAppearance = true;

        public List<PdfField> Fields { get; } = new List<PdfField>();

        /// <summary>When false, viewers are asked to build the fields' appearances themselves.</summary>
        public void SetDefaultAppearance(bool value)
        {
            m_defaultAppearance = value;
        }

        internal void Write(PdfWriter writer, int id)
        {
            StringBuilder sb = new StringBuilder("<</Fields[");
            // Ref with the field as key either reserves the field's number and queues its writer
            // or returns the number already given when the page queued its annotations.
            foreach (PdfField field in Fields) sb.Append(PdfWriter.Ref(writer.Ref(field, f => field.Write(writer, f))) + " ");
            // NeedAppearances is the inverse of the default-appearance setting: false unless
            // SetDefaultAppearance(false) was called.
            sb.Append("]/NeedAppearances " + (m_defaultAppearance ? "false" : "true") + "/DA(/Helv 0 Tf 0 g)/DR<</Font<</Helv<</Type/Font/Subtype/Type1/BaseFont/Helvetica/Encoding/WinAnsiEncoding>>"
                + "/ZaDb<</Type/Font/Subtype/Type1/BaseFont/ZapfDingbats>>>>>>>>");
            writer.WriteObject(id, sb.ToString());
        }
    }
}
