/*
 * A text form field. It writes its value, a default value only when one is set, and a maximum
 * length only when MaxLength is positive.
 */
using Syncfusion.Pdf.IO;

namespace Syncfusion.Pdf.Interactive
{
    /// <summary>A text form field.</summary>
    public class PdfTextBoxField : PdfField
    {
        public PdfTextBoxField(PdfPage page, string name) : base(page, name)
        {
        }

        public string Text { get; set; }
        public string DefaultValue { get; set; }
        public int MaxLength { get; set; }

        internal override string Entries()
        {
            // V is always written; a null Text becomes the empty string "()" through
            // PdfWriter.Text.
            return "/FT/Tx/V " + PdfWriter.Text(Text) + (DefaultValue != null ? "/DV " + PdfWriter.Text(DefaultValue) : "") + (MaxLength > 0 ? "/MaxLen " + MaxLength : "");
        }
    }
}
