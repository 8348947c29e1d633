/*
 * Base of the form fields. Write merges the field and its widget annotation into one dictionary:
 * name, rectangle, page, visibility flags, an optional structure parent and tooltip, a
 * default-appearance string, and colours. The subclass's MarkEntries and Entries supply the
 * caption entries and the type and value entries, and FontName picks the font resource that the
 * form's DR must define.
 */
using System.Drawing;
using System.Text;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.IO;

namespace Syncfusion.Pdf.Interactive
{
    /// <summary>A form field with its widget on a page.</summary>
    public abstract class PdfField
    {
        protected PdfField(PdfPage page, string name)
        {
            Page = page;
            Name = name;
            Visible = true;
        }

        public PdfPage Page { get; }
        public string Name { get; }
        public RectangleF Bounds { get; set; }
        public string ToolTip { get; set; }
        public bool Visible { get; set; }
        public PdfColor BorderColor { get; set; }
        public PdfColor BackColor { get; set; }
        public PdfColor ForeColor { get; set; }
        public PdfFont Font { get; set; }
        public PdfTag PdfTag { get; set; }
        /// <summary>
        /// -1 means the field is untagged; PdfDocument.Save assigns a number after the page indices
        /// for fields tagged with a structure element.
        /// </summary>
        internal int StructParent { get; set; } = -1;

        /// <summary>The field type and value entries of the merged field and widget dictionary.</summary>
        internal abstract string Entries();

        internal virtual string FontName { get { return "/Helv"; } }

        internal void Write(PdfWriter writer, int id)
        {
            // The page is referenced by key, so it gets the same object number the document gave
            // it when queuing pages. F 4 is Print; 6 adds Hidden.
            StringBuilder sb = new StringBuilder("<</Type/Annot/Subtype/Widget/T " + PdfWriter.Text(Name) + "/Rect" + Page.ToPdfRect(Bounds)
                + "/P " + PdfWriter.Ref(writer.Ref(Page, null)) + "/F " + (Visible ? 4 : 6));
            if (StructParent >= 0) sb.Append("/StructParent " + StructParent);
            if (!string.IsNullOrEmpty(ToolTip)) sb.Append("/TU " + PdfWriter.Text(ToolTip));
            // A font size of 0 is written when no font is set; an empty ForeColor becomes black.
            sb.Append("/DA(" + FontName + " " + PdfWriter.Num(Font != null ? Font.Size : 0) + " Tf " + (ForeColor.IsEmpty ? "0 0 0" : ForeColor.ToRgb()) + " rg)/MK<<");
            // Empty and fully transparent colours are left out, so no border or background entry
            // is written for them.
            if (!BorderColor.IsEmpty && BorderColor.A > 0) sb.Append("/BC[" + BorderColor.ToRgb() + "]");
            if (!BackColor.IsEmpty && BackColor.A > 0) sb.Append("/BG[" + BackColor.ToRgb() + "]");
            sb.Append(MarkEntries() + ">>");
            // A 1-point solid border style is added only when a visible border colour exists.
            if (!BorderColor.IsEmpty && BorderColor.A > 0) sb.Append("/BS<</W 1/S/S>>");
            writer.WriteObject(id, sb.Append(Entries() + ">>").ToString());
        }

        internal virtual string MarkEntries()
        {
            return "";
        }
    }
}
