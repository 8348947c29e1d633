/*
 * A check box form field. Its value and appearance state are both Yes or Off, and its caption
 * character is drawn with the ZapfDingbats font resource named /ZaDb.
 */
namespace Syncfusion.Pdf.Interactive
{
    /// <summary>A check box form field, checked with a ZapfDingbats check mark.</summary>
    public class PdfCheckBoxField : PdfField
    {
        public PdfCheckBoxField(PdfPage page, string name) : base(page, name)
        {
        }

        public bool Checked { get; set; }

        internal override string FontName { get { return "/ZaDb"; } }

        internal override string MarkEntries()
        {
            return "/CA(4)";
        }

        internal override string Entries()
        {
            string state = Checked ? "/Yes" : "/Off";
            // V and AS are set to the same state, so the field's value and its widget's shown
            // appearance agree.
            return "/FT/Btn/V" + state + "/AS" + state;
        }
    }
}
