/*
 * Writes one tagged-PDF structure element as a StructElem dictionary. Its role name comes from
 * TagType, and optional alt text, title and attribute dictionary are added when set. The kids
 * array lists entries in a fixed order: first the child elements passed in, then a marked-content
 * reference for each (page, MCID) pair in Content, then an object reference for each entry in
 * Objects. Content and Objects must be filled before Write runs, because only what they hold at
 * that moment is written.
 */
using System.Collections.Generic;
using System.Text;
using Syncfusion.Pdf.IO;
using Syncfusion.Pdf.Primitives;

namespace Syncfusion.Pdf
{
    /// <summary>A logical structure element; content drawn under it is marked with its MCIDs.</summary>
    public class PdfStructureElement : PdfTag
    {
        /// <summary>
        /// Role uses the numeric TagType value as the index here, so this order must follow
        /// PdfTagType's values; a value of 14 or more throws.
        /// </summary>
        private static readonly string[] s_roles = { "P", "H", "H1", "H2", "H3", "H4", "H5", "H6", "Figure", "Form", "Table", "TR", "TH", "TD" };
        private PdfDictionary m_attributes;

        public PdfStructureElement(PdfTagType tagType)
        {
            TagType = tagType;
        }

        public PdfTagType TagType { get; }
        public string AlternateText { get; set; }
        public string Title { get; set; }
        /// <summary>Reading order among siblings.</summary>
        public int Order { get; set; }
        public PdfStructureElement Parent { get; set; }

        /// <summary>Marked content of this element: page and MCID.</summary>
        internal List<KeyValuePair<PdfPage, int>> Content { get; } = new List<KeyValuePair<PdfPage, int>>();

        /// <summary>Annotations (form field widgets) belonging to this element, with their page.</summary>
        internal List<KeyValuePair<object, PdfPage>> Objects { get; } = new List<KeyValuePair<object, PdfPage>>();

        internal string Role { get { return s_roles[(int)TagType]; } }

        public void SetAttributeDictionary(PdfDictionary attributes)
        {
            m_attributes = attributes;
        }

        /// <summary>Writes this element; kids are child elements (by Order), marked-content and object references.</summary>
        internal void Write(PdfWriter writer, int id, int parent, List<PdfStructureElement> children)
        {
            // The parent is given as an object number, so the caller must already know the
            // parent's id when writing this element.
            StringBuilder sb = new StringBuilder("<</Type/StructElem/S/" + Role + "/P " + PdfWriter.Ref(parent));
            if (!string.IsNullOrEmpty(AlternateText)) sb.Append("/Alt " + PdfWriter.Text(AlternateText));
            if (!string.IsNullOrEmpty(Title)) sb.Append("/T " + PdfWriter.Text(Title));
            // This relies on PdfDictionary's ToString to produce PDF syntax.
            if (m_attributes != null) sb.Append("/A " + m_attributes);
            sb.Append("/K[");
            // Child elements are referenced only by object number, and each child's own dictionary
            // needs its own Write call.
            foreach (PdfStructureElement child in children) sb.Append(PdfWriter.Ref(writer.Ref(child, null))).Append(' ');
            foreach (KeyValuePair<PdfPage, int> mc in Content)
                sb.Append("<</Type/MCR/Pg " + PdfWriter.Ref(writer.Ref(mc.Key, null)) + "/MCID " + mc.Value + ">> ");
            foreach (KeyValuePair<object, PdfPage> o in Objects)
                sb.Append("<</Type/OBJR/Obj " + PdfWriter.Ref(writer.Ref(o.Key, null)) + "/Pg " + PdfWriter.Ref(writer.Ref(o.Value, null)) + ">> ");
            writer.WriteObject(id, sb.Append("]>>").ToString());
        }
    }
}
