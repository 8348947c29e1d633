using System.Collections.Generic;
using System.Text;
using Syncfusion.Pdf.IO;

namespace Syncfusion.Pdf.Interactive
{
    /// <summary>An outline entry with a title, a destination and child entries; the document's root entry has no title.</summary>
    public class PdfBookmark
    {
        private readonly List<PdfBookmark> m_children = new List<PdfBookmark>();

        internal PdfBookmark(string title)
        {
            Title = title;
        }

        public string Title { get; set; }
        public PdfDestination Destination { get; set; }
        public int Count { get { return m_children.Count; } }
        public PdfBookmark this[int index] { get { return m_children[index]; } }

        /// <summary>Adds a child entry at the end.</summary>
        public PdfBookmark Add(string title)
        {
            PdfBookmark child = new PdfBookmark(title);
            m_children.Add(child);
            return child;
        }

        /// <summary>Writes this entry (or the outline root when parent is 0) and its children; children are shown closed.</summary>
        internal void Write(PdfWriter writer, int id, int parent, int previous, int next)
        {
            int[] ids = new int[m_children.Count];
            for (int i = 0; i < ids.Length; i++)
            {
                PdfBookmark child = m_children[i];
                int index = i;
                ids[i] = writer.Ref(child, c => child.Write(writer, c, id, index > 0 ? ids[index - 1] : 0, index + 1 < ids.Length ? ids[index + 1] : 0));
            }
            StringBuilder sb = new StringBuilder(parent == 0 ? "<</Type/Outlines" : "<</Title " + PdfWriter.Text(Title) + "/Parent " + PdfWriter.Ref(parent));
            if (previous > 0) sb.Append("/Prev " + PdfWriter.Ref(previous));
            if (next > 0) sb.Append("/Next " + PdfWriter.Ref(next));
            if (ids.Length > 0) sb.Append("/First " + PdfWriter.Ref(ids[0]) + "/Last " + PdfWriter.Ref(ids[ids.Length - 1]) + "/Count " + (parent == 0 ? ids.Length : -ids.Length));
            if (parent != 0 && Destination != null) sb.Append("/Dest" + Destination.ToArray(writer));
            writer.WriteObject(id, sb.Append(">>").ToString());
        }
    }
}
