/*
 * A PDF dictionary whose string form is built from its entries in enumeration order. Each key is
 * written as a name followed by its value's own string form.
 */
using System.Collections.Generic;
using System.Text;
using Syncfusion.Pdf.IO;

namespace Syncfusion.Pdf.Primitives
{
    /// <summary>A PDF dictionary of named values.</summary>
    public class PdfDictionary : IPdfPrimitive
    {
        private readonly Dictionary<string, IPdfPrimitive> m_items = new Dictionary<string, IPdfPrimitive>();

        public IPdfPrimitive this[string key]
        {
            // Reading a key that was never set returns null instead of throwing.
            get { IPdfPrimitive value; return m_items.TryGetValue(key, out value) ? value : null; }
            set { m_items[key] = value; }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("<<");
            foreach (KeyValuePair<string, IPdfPrimitive> item in m_items)
                if (item.Value != null) sb.Append(PdfWriter.Name(item.Key)).Append(' ').Append(item.Value);
            return sb.Append(">>").ToString();
        }
    }
}
