/*
 * Holds the pages, form, outline and document information, and collects the font glyphs used and
 * the structure elements reached by marked content. Save reserves object numbers for the pages,
 * page tree, outline, form, structure tree and catalog in that order. Their writers run later,
 * inside PdfWriter.Finish, so lambdas read variables such as pages and structRoot after these have
 * been assigned. Page indices key the page entries of the parent tree, and tagged fields take the
 * keys after them. Close clears the collected state.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Syncfusion.Pdf.Graphics.Fonts;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.IO;

namespace Syncfusion.Pdf
{
    /// <summary>A PDF document: pages, metadata, form, outline and tagged structure, saved as PDF 1.7.</summary>
    public class PdfDocument
    {
        /// <summary>
        /// Glyphs are recorded per font file and sorted by glyph id, which WriteFont needs to group
        /// consecutive ids into width runs.
        /// </summary>
        private readonly Dictionary<TtfFile, SortedDictionary<int, string>> m_glyphs = new Dictionary<TtfFile, SortedDictionary<int, string>>();
        private readonly List<PdfStructureElement> m_elements = new List<PdfStructureElement>();
        private PdfForm m_form;

        public PdfDocument()
        {
            Pages = new PdfPageCollection(this);
        }

        public PdfPageCollection Pages { get; }
        public PdfPageSettings PageSettings { get; } = new PdfPageSettings();
        public PdfDocumentInformation DocumentInformation { get; } = new PdfDocumentInformation();
        public PdfForm Form { get { return m_form ?? (m_form = new PdfForm()); } }
        /// <summary>The outline root: its child entries are the top-level bookmarks.</summary>
        public PdfBookmark Bookmarks { get; } = new PdfBookmark(null);

        /// <summary>Records a glyph drawn with a font file and the text it shows.</summary>
        internal void UseGlyph(TtfFile file, int glyph, string text)
        {
            SortedDictionary<int, string> glyphs = GlyphsOf(file);
            // The first text recorded for a glyph is kept; later texts for the same glyph do not
            // change its ToUnicode mapping.
            if (!glyphs.ContainsKey(glyph)) glyphs[glyph] = text;
        }

        internal SortedDictionary<int, string> GlyphsOf(TtfFile file)
        {
            SortedDictionary<int, string> glyphs;
            if (!m_glyphs.TryGetValue(file, out glyphs)) m_glyphs[file] = glyphs = new SortedDictionary<int, string>();
            return glyphs;
        }

        /// <summary>Gives the next MCID of a page to a structure element and keeps the element and its ancestors.</summary>
        internal int Mark(PdfStructureElement element, PdfPage page)
        {
            // The MCID equals the element's index in page.Marks, which is how the parent tree
            // array of that page finds the element for each MCID.
            int mcid = page.Marks.Count;
            page.Marks.Add(element);
            element.Content.Add(new KeyValuePair<PdfPage, int>(page, mcid));
            Keep(element);
            return mcid;
        }

        private void Keep(PdfStructureElement element)
        {
            // The walk stops at the first element already kept, since that element's ancestors
            // were kept with it; each element therefore appears once.
            for (PdfStructureElement e = element; e != null && !m_elements.Contains(e); e = e.Parent) m_elements.Add(e);
        }

        public void Save(string fileName)
        {
            using (FileStream stream = File.Create(fileName))
                Save(stream);
        }

        internal void Save(Stream stream)
        {
            PdfWriter w = new PdfWriter(stream);
            int pages = 0, structRoot = 0;
            List<int> kids = new List<int>();
            // Only fields tagged with a structure element take part in the structure tree.
            List<PdfField> tagged = m_form == null ? new List<PdfField>() : m_form.Fields.FindAll(f => f.PdfTag is PdfStructureElement);
            for (int i = 0; i < tagged.Count; i++)
            {
                PdfStructureElement e = (PdfStructureElement)tagged[i].PdfTag;
                // The Exists check keeps a repeated Save from adding the same field to its element
                // twice.
                if (!e.Objects.Exists(o => o.Key == tagged[i])) e.Objects.Add(new KeyValuePair<object, PdfPage>(tagged[i], tagged[i].Page));
                // Field keys follow the page keys. Example: with 3 pages and 2 tagged fields, the
                // fields get 3 and 4, and ParentTreeNextKey becomes 5.
                tagged[i].StructParent = Pages.Count + i;
                Keep(e);
            }
            for (int i = 0; i < Pages.Count; i++)
            {
                PdfPage page = Pages[i];
                // The loop variable i is shared by all iterations, so each deferred lambda needs
                // its own copy, or every page would see Pages.Count.
                int index = i;
                // Annotations and fields are referenced by key, so a field reached both here and
                // from the form is written once under one number.
                kids.Add(w.Ref(page, id =>
                {
                    List<int> annots = new List<int>();
                    foreach (PdfAnnotation a in page.Annotations) annots.Add(w.Ref(a, n => a.Write(w, n, page)));
                    if (m_form != null)
                        foreach (PdfField f in m_form.Fields)
                            if (f.Page == page) annots.Add(w.Ref(f, n => f.Write(w, n)));
                    // pages is read when Finish runs this writer, after the page tree's number was
                    // assigned below. A page with marks passes its index as its parent-tree key; a
                    // page without marks passes -1.
                    page.Write(w, id, pages, page.Marks.Count > 0 ? index : -1, annots);
                }));
            }
            // The page tree is reserved after the pages, so its writer sees every page number
            // already in kids.
            pages = w.Ref(Pages, id =>
            {
                StringBuilder sb = new StringBuilder("<</Type/Pages/Kids[");
                foreach (int k in kids) sb.Append(PdfWriter.Ref(k) + " ");
                w.WriteObject(id, sb.Append("]/Count " + kids.Count + ">>").ToString());
            });
            StringBuilder catalog = new StringBuilder("<</Type/Catalog/Pages " + PdfWriter.Ref(pages));
            if (Bookmarks.Count > 0)
                catalog.Append("/Outlines " + PdfWriter.Ref(w.Ref(Bookmarks, id => Bookmarks.Write(w, id, 0, 0, 0))) + "/PageMode/UseOutlines");
            if (m_form != null && m_form.Fields.Count > 0)
                catalog.Append("/AcroForm " + PdfWriter.Ref(w.Ref(m_form, id => m_form.Write(w, id))));
            if (m_elements.Count > 0)
            {
                // Both structRoot and the element numbers reserved below exist before any
                // structure writer runs in Finish.
                structRoot = w.Ref(m_elements, id => WriteStructTree(w, id, tagged));
                foreach (PdfStructureElement e in m_elements)
                {
                    List<PdfStructureElement> children = m_elements.FindAll(c => c.Parent == e);
                    children.Sort((a, b) => a.Order.CompareTo(b.Order));
                    // Every kept element is reserved here with its writer before Finish, so the
                    // null-writer lookup of a parent inside this lambda returns that parent's
                    // existing number. Elements without a parent point at the tree root.
                    w.Ref(e, id => e.Write(w, id, e.Parent != null ? w.Ref(e.Parent, null) : structRoot, children));
                }
                catalog.Append("/StructTreeRoot " + PdfWriter.Ref(structRoot) + "/MarkInfo<</Marked true>>");
            }
            // The catalog text is finished inside the writer, after every entry above has been
            // appended.
            int root = w.Ref(this, id => w.WriteObject(id, catalog.Append(">>").ToString()));
            w.Finish(root, w.Ref(DocumentInformation, id => w.WriteObject(id, DocumentInformation.ToDictionary())));
        }

        /// <summary>Writes the structure tree root with its top elements and the parent tree of tagged pages and fields.</summary>
        private void WriteStructTree(PdfWriter w, int id, List<PdfField> tagged)
        {
            // Top-level elements and, in Write, children are ordered by Order, not by the order in
            // which they were kept.
            List<PdfStructureElement> roots = m_elements.FindAll(e => e.Parent == null);
            roots.Sort((a, b) => a.Order.CompareTo(b.Order));
            StringBuilder sb = new StringBuilder("<</Type/StructTreeRoot/K[");
            foreach (PdfStructureElement e in roots) sb.Append(PdfWriter.Ref(w.Ref(e, null)) + " ");
            sb.Append("]/ParentTree<</Nums[");
            // The Nums keys must rise: page indices come first in order, then the field keys,
            // which all lie above the page count.
            for (int i = 0; i < Pages.Count; i++)
            {
                if (Pages[i].Marks.Count == 0) continue;
                sb.Append(i + "[");
                foreach (PdfStructureElement e in Pages[i].Marks) sb.Append(PdfWriter.Ref(w.Ref(e, null)) + " ");
                sb.Append("]");
            }
            // Each tagged field maps its StructParent key directly to its structure element rather
            // than to an array.
            foreach (PdfField f in tagged) sb.Append(" " + f.StructParent + " " + PdfWriter.Ref(w.Ref(f.PdfTag, null)));
            // The next key counts all page indices, including pages without marks, plus the tagged
            // fields, matching the keys assigned in Save.
            w.WriteObject(id, sb.Append("]>>/ParentTreeNextKey " + (Pages.Count + tagged.Count) + ">>").ToString());
        }

        /// <summary>Releases the pages and what they hold.</summary>
        public void Close()
        {
            Pages.Clear();
            m_glyphs.Clear();
            m_elements.Clear();
            m_form = null;
        }
    }
}
