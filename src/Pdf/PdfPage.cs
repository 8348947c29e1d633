/*
 * Models one page that collects named resources while content is drawn, then serializes itself as
 * a page object. Drawing code asks FontName, ImageName or StateName for a resource name; each
 * distinct key gets one name, kept in first-use order. Write then emits the font, image and
 * transparency-state entries in that order. Write must run after drawing is finished, because it
 * reads the graphics content and the resource list at that point.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Graphics.Fonts;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.IO;

namespace Syncfusion.Pdf
{
    /// <summary>A page: its size, graphics, link annotations and the resources its content uses.</summary>
    public class PdfPage
    {
        /// <summary>
        /// Maps a resource key to its assigned name, so repeated requests for the same font, image
        /// or alpha pair reuse one name.
        /// </summary>
        private readonly Dictionary<object, string> m_names = new Dictionary<object, string>();
        /// <summary>
        /// Holds name and object pairs in assignment order; its count also numbers new names.
        /// </summary>
        private readonly List<KeyValuePair<string, object>> m_resources = new List<KeyValuePair<string, object>>();
        private PdfGraphics m_graphics;

        internal PdfPage(PdfDocument document, SizeF size)
        {
            Document = document;
            Size = size;
        }

        public PdfDocument Document { get; }
        /// <summary>Page size in points.</summary>
        public SizeF Size { get; }
        public PdfGraphics Graphics { get { return m_graphics ?? (m_graphics = new PdfGraphics(this)); } }
        public List<PdfAnnotation> Annotations { get; } = new List<PdfAnnotation>();

        /// <summary>Structure elements of the marked content on this page, indexed by MCID.</summary>
        internal List<PdfStructureElement> Marks { get; } = new List<PdfStructureElement>();

        internal string FontName(TtfFile file)
        {
            return Resource("F", file, file);
        }

        internal string ImageName(PdfImageData image)
        {
            return Resource("I", image.Key, image);
        }

        internal string StateName(string alpha)
        {
            // The key is prefixed so an alpha string cannot collide with other keys. The stored
            // value is split on a space in Write, so it must hold the fill alpha and then the
            // stroke alpha.
            return Resource("G", "gs" + alpha, alpha);
        }

        /// <summary>Converts a rectangle from top-left page coordinates to a PDF rectangle array.</summary>
        internal string ToPdfRect(RectangleF r)
        {
            // PDF places the origin at the bottom left, so vertical values are flipped: on an
            // 842-point page, a rectangle from top 10 to bottom 30 becomes lower y 812 and upper y
            // 832.
            return "[" + PdfWriter.Num(r.Left) + " " + PdfWriter.Num(Size.Height - r.Bottom) + " " + PdfWriter.Num(r.Right) + " " + PdfWriter.Num(Size.Height - r.Top) + "]";
        }

        internal void Write(PdfWriter writer, int id, int parent, int structParents, List<int> annotations)
        {
            StringBuilder fonts = new StringBuilder(), images = new StringBuilder(), states = new StringBuilder();
            foreach (KeyValuePair<string, object> r in m_resources)
            {
                TtfFile file = r.Value as TtfFile;
                PdfImageData image = r.Value as PdfImageData;
                if (file != null)
                    fonts.Append(r.Key + " " + PdfWriter.Ref(writer.Ref(file, f => PdfTrueTypeFont.WriteFont(writer, f, file, Document.GlyphsOf(file)))));
                else if (image != null)
                    images.Append(r.Key + " " + PdfWriter.Ref(writer.Ref(image.Key, i => image.Write(writer, i))));
                else
                {
                    string[] alpha = ((string)r.Value).Split(' ');
                    states.Append(r.Key + "<</ca " + alpha[0] + "/CA " + alpha[1] + ">>");
                }
            }
            // Uses an empty stream when Graphics was never read, so no graphics object is created
            // just to write the page.
            int content = writer.Ref(null, c => writer.WriteStream(c, "", m_graphics != null ? m_graphics.GetContent() : new byte[0], true));
            StringBuilder sb = new StringBuilder("<</Type/Page/Parent " + PdfWriter.Ref(parent) + "/MediaBox[0 0 " + PdfWriter.Num(Size.Width) + " " + PdfWriter.Num(Size.Height)
                + "]/Resources<</ProcSet[/PDF/Text/ImageC]/Font<<" + fonts + ">>/XObject<<" + images + ">>/ExtGState<<" + states + ">>>>/Contents " + PdfWriter.Ref(content));
            if (annotations.Count > 0)
            {
                sb.Append("/Annots[");
                foreach (int a in annotations) sb.Append(PdfWriter.Ref(a) + " ");
                sb.Append("]");
            }
            // A negative value marks a page without tagged content; otherwise tab order follows
            // the structure.
            if (structParents >= 0) sb.Append("/StructParents " + structParents + "/Tabs/S");
            writer.WriteObject(id, sb.Append(">>").ToString());
        }

        private string Resource(string prefix, object key, object value)
        {
            string name;
            if (!m_names.TryGetValue(key, out name))
            {
                // One counter serves all prefixes, so numbers are unique per page but not per
                // kind: a font followed by an image are named /F1 and /I2.
                m_names[key] = name = "/" + prefix + (m_resources.Count + 1);
                m_resources.Add(new KeyValuePair<string, object>(name, value));
            }
            return name;
        }
    }
}
