/*
 * Holds the state and helpers used to paint laid-out Word document widgets onto PDF graphics,
 * alongside a GDI+ Graphics that uses the same page unit. Per-thread caches hold PDF fonts, and a
 * bookmark list is shared statically; ClearFontCache empties them so the lazy getters rebuild them
 * on next use. Several boolean options are packed as bits into two flag bytes. When AutoTag is on,
 * a running counter orders the accessibility structure elements, and a stack of table, row and
 * cell elements supplies parents for nested content. Overlapped shapes are queued by key and
 * painted later in key order, restoring the tag counter each had when it was queued.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.DocIO.DLS;
using DForms = System.Windows.Forms;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Layouting;
using System.Drawing;
using System.Drawing.Text;

using Syncfusion.Pdf.Barcode;
using System.Drawing.Drawing2D;
using BarCode = Syncfusion.Pdf.Barcode;
using System.Drawing.Imaging;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Primitives;
using Syncfusion.Office;
using Syncfusion;
using System.IO;


namespace Syncfusion.DocToPdfConverter.Rendering
{
    internal partial class PDFDrawingContext : DocumentLayouter
    {
        /// <summary>
        /// Default factor value for subscript and superscript characters. It will be used to derive the original character size, which is applied to subscript and superscript characters. 
        /// </summary>
        private const float DEF_SCRIPT_FACTOR = 1.5f;

        /// <summary>
        /// Default factor to render characters in Emboss and engrave forms
        /// </summary>
        private const float DEF_EMBOSS_ENGRAVE_FACTOR = 0.2f;

        /// <summary>
        /// Default factor to render dino font characters in Emboss and engrave forms
        /// </summary>
        private const float DEF_DINOFFC_TEXT_FACTOR = 0.2f;

        /// <summary>
        /// Default factor to render list text 
        /// </summary>
        private const float DEF_DINOFFC_LISTTEXT_FACTOR = 0.1f;

        /// <summary>
        /// Default font size for PDF text 
        /// </summary>
        private const float DEF_FONT_SIZE = 12f;

        /// <summary>
        /// Min font size for Picture bullet character
        /// </summary>
        private const float DEF_PICBULLET_MIN_FONT_SIZE = 4f;

        /// <summary>
        /// Picture bullet scaling factor to scale the bullet. 
        /// </summary>
        private const float DEF_PICBULLET_SCALE_FACTOR = 10f;

        /// <summary>
        /// Non-breaking hyphen character.
        /// </summary>
        private const char NONBREAK_HYPHEN = '\x001E';

        /// <summary>
        /// Zero width joiner character.
        /// </summary>
        private const char Zero_Width_Joiner = '\x200D';

        /// <summary>
        /// Soft hyphen character.
        /// </summary>
        private const char SOFT_HYPHEN = '\u00AD';

        /// <summary>
        /// Space character
        /// </summary>
        private const char SPACE = ' ';

        #region Tables

        /// <summary>
        /// Created on first access. The backing field is ThreadStatic, so every instance on one
        /// thread shares this cache and each thread gets its own; a field initializer would run
        /// only once, which is why creation happens here.
        /// </summary>
        private Dictionary<string, PdfFont> PdfFontCollection
        {
            get
            {
                if (pdfFontCollection == null)
                {
                    pdfFontCollection = new Dictionary<string, PdfFont>();
                }
                return pdfFontCollection;
            }
        }

        /// <summary>
        /// Same lazy, per-thread pattern as PdfFontCollection; ClearFontCache drops it and the next
        /// access starts a fresh empty dictionary.
        /// </summary>
        private Dictionary<string, Syncfusion.Pdf.Graphics.PdfFont> SubstitutedFonts
        {
            get
            {
                if (m_substitutedFonts == null)
                {
                    m_substitutedFonts = new Dictionary<string, Syncfusion.Pdf.Graphics.PdfFont>();
                }
                return m_substitutedFonts;
            }
        }

        #endregion Tables

        #region Fields

        /// <summary>
        /// Stored in bit 0 of m_bFlag. The setter masks with 0xFE to clear only that bit, then ORs
        /// in 1 when true; for example, flags 0x18 with true give 0x19, and 0x19 with false gives
        /// 0x18.
        /// </summary>
        private bool IsListCharacter
        {
            get
            {
                return ((m_bFlag & 0x01)) != 0;
            }
            set
            {
                m_bFlag = (byte)((m_bFlag & 0xFE) | ((value == true) ? 0x01 : 0));
            }
        }

        /// <summary>
        /// Backing field for EnableComplexScript; starts false until a caller sets it.
        /// </summary>
        private bool m_enableComplexScript = false;
        /// <summary>
        /// Stored in bit 2 (0x04) of m_bFlag. The setter clears that bit with 0xFB and shifts 1
        /// left by 2 when true, leaving all other flag bits unchanged.
        /// </summary>
        internal bool RecreateNestedMetafile
        {
            get
            {
                return (m_bFlag & 0x04) >> 2 != 0;
            }
            set
            {
                m_bFlag = (byte)((m_bFlag & 0xFB) | ((value == true ? 0x01 : 0x0) << 2));
            }
        }

        /// <summary>
        /// Each entry maps a string to a rectangle; the list is created with the instance and
        /// exposed read-only through Hyperlinks, so callers add to this same list.
        /// </summary>
        System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, RectangleF>> m_hyperLinks = new System.Collections.Generic.List<Dictionary<string, RectangleF>>();
        /// <summary>
        /// Overwritten with the laid-out bounds at the start of every DrawParagraph call, including
        /// calls that return early for section end marks.
        /// </summary>
        internal RectangleF CurrParagraphBounds = new RectangleF();
        /// <summary>
        /// Starts at 1, and DrawOverLappedShapeWidgets sets it back to 1 after flushing the queued
        /// shapes.
        /// </summary>
        internal int m_orderIndex = 1;

        Dictionary<int, int> autoTagIndex = null;
        /// <summary>
        /// Maps an overlapped-shape key to the auto-tag count recorded for it.
        /// DrawOverLappedShapeWidgets reads it per key, so every queued key must have an entry here
        /// when AutoTag is on, or the indexer throws.
        /// </summary>
        internal Dictionary<int, int> AutoTagIndex
        {
            get 
            {
                if (autoTagIndex == null)
                    autoTagIndex = new Dictionary<int, int>();
                return autoTagIndex;
            }
        }

        /// <summary>
        /// Starts as an empty list; the setter accepts any value, including null.
        /// </summary>
        internal List<LayoutedWidget> EditableFormFieldinEMF
        {
            get { return m_editableFormFieldinEMF; }
            set { m_editableFormFieldinEMF = value; }
        }
        internal WField CurrentRefField { get { return m_currentField; } set { m_currentField = value; } }

        /// <summary>
        /// ThreadStatic with no initializer: on each thread the field starts null and is filled
        /// lazily by its property.
        /// </summary>
        [ThreadStatic]
        private static Dictionary<string, PdfFont> pdfFontCollection;
        [ThreadStatic]
        private static Dictionary<string, PdfFont> m_substitutedFonts;

        /// <summary>
        /// Resets only the current thread's font caches, because they are ThreadStatic, plus the
        /// bookmark list. Each field is set to null as well as cleared, so the lazy getters later
        /// create new, empty collections.
        /// </summary>
        internal static void ClearFontCache()
        {
            if (pdfFontCollection != null)
            {
                pdfFontCollection.Clear();
                pdfFontCollection = null;
            }
            if (m_substitutedFonts != null)
            {
                m_substitutedFonts.Clear();
                m_substitutedFonts = null;
            }

            // Nulling the list makes the Bookmarks getter hand out a new, empty list on its next
            // access.
            if (m_bookmarks != null)
            {
                for (int i = 0; i < m_bookmarks.Count; i++)
                {
                    BookmarkPosition bookmark = m_bookmarks[i];
                    if (bookmark != null)
                    {
                        bookmark = null;
                    }
                }
                m_bookmarks.Clear();
                m_bookmarks = null;
            }
        }

        internal PdfDocument PdfDocument
        {
            get { return m_pdfdocument; }
            set { m_pdfdocument = value; }
        }

        internal string CurrentBookmarkName
        {
            get { return m_currentBkName; }
            set { m_currentBkName = value; }
        }

        internal ExportBookmarkType ExportBookmarks
        {
            get { return m_exportBookmarkType; }
            set { m_exportBookmarkType = value; }
        }

        internal bool EnableComplexScript
        {
            get { return m_enableComplexScript; }
            set { m_enableComplexScript = value; }
        }

        /// <summary>
        /// Unlike the four-argument constructor, assigning a PDF graphics here does not set its
        /// PageUnit; the caller has to keep the units in line with Graphics.
        /// </summary>
        internal PdfGraphics PDFGraphics
        {
            get { return m_pdfgraphics; }
            set
            {
                if (m_pdfgraphics != value)
                {
                    m_pdfgraphics = value;
                }
            }
        }

        internal int ImageQuality
        {
            get { return m_imageQuality; }
            set { m_imageQuality = value; }
        }

        internal bool PreserveFormFields
        {
            get { return m_preserveFormFields; }
            set { m_preserveFormFields = value; }
        }

        /// <summary>
        /// A null assignment is ignored, so the previously set collection stays in place.
        /// </summary>
        internal PrivateFontCollection PrivateFonts
        {
            get { return m_privateFontCollection; }
            set
            {
                if (value != null)
                    m_privateFontCollection = value;
            }
        }

        /// <summary>
        /// Plain pass-through to m_fontName; null may be assigned.
        /// </summary>
        internal System.Collections.Generic.Dictionary<string, string> FontNames
        {
            get { return m_fontName; }
            set { m_fontName = value; }
        }

        internal List<FallbackFont> FallbackFonts
        {
            get { return m_fallbackFonts; }
            set { m_fallbackFonts = value; }
        }

        /// <summary>
        /// A null assignment is ignored, so the existing stream dictionary is kept.
        /// </summary>
        public Dictionary<string, System.IO.Stream> FontStreams
        {
            get { return m_privateFontStream; }
            set
            {
                if (value != null)
                    m_privateFontStream = value;
            }
        }



        #endregion Fields

        #region Properties

        /// <summary>
        /// Setting a new Graphics does not touch its PageUnit; only the four-argument constructor
        /// aligns it with the PDF graphics.
        /// </summary>
        public System.Drawing.Graphics Graphics
        {
            get { return m_graphics; }
            set
            {
                if (m_graphics != value)
                {
                    m_graphics = value;
                }
            }
        }

        /// <summary>
        /// Created on first access from a 1x1 bitmap, giving a Graphics that is not tied to either
        /// output surface. The resolution is set to 120 dpi and PageUnit to Point, so sizes taken
        /// from it are in points; the same object is reused for the life of the instance.
        /// </summary>
        internal Graphics GraphicsBmp
        {
            get
            {

                if (m_graphicsBmp == null)
                {
                    Bitmap bmp = CreateBitmap(1, 1);
                    m_graphicsBmp = GetGraphicsFromImage(bmp);
                    bmp.SetResolution(120f, 120f);
                    m_graphicsBmp.PageUnit = GraphicsUnit.Point;
                }
                return m_graphicsBmp;
            }

        }

        private Graphics m_graphics;
        private System.Drawing.Graphics m_graphicsBmp;

        /// <summary>
        /// Keyed by an int that DrawOverLappedShapeWidgets sorts ascending, so the key sets the
        /// paint order of queued shapes.
        /// </summary>
        private Dictionary<int, LayoutedWidget> m_overLappedShapeWidgets;
        private FontMetric m_fontmetric;
        private StringFormat m_stringformat;
        /// <summary>
        /// Stack of clip rectangles; the most recently pushed bounds is the one on top.
        /// </summary>
        internal Stack<RectangleF> ClipBoundsContainer = new Stack<RectangleF>();
        internal List<Dictionary<string, RectangleF>> Hyperlinks
        {
            get { return m_hyperLinks; }
        }

        /// <summary>
        /// Forwards to the base layouter's static list, so all instances see the same bookmark
        /// hyperlinks.
        /// </summary>
        internal static List<Dictionary<string, BookmarkHyperlink>> BookmarkHyperlinksList
        {
            get { return DocumentLayouter.BookmarkHyperlinks; }
        }

        /// <summary>
        /// Static and created lazily; ClearFontCache empties and nulls it, after which this getter
        /// starts a new list.
        /// </summary>
        internal static List<BookmarkPosition> Bookmarks
        {
            get
            {
                if (m_bookmarks == null)
                {
                    m_bookmarks = new List<BookmarkPosition>();
                }
                return m_bookmarks;
            }
        }

        /// <summary>
        /// Lazily created per instance; DrawOverLappedShapeWidgets clears it after painting all
        /// entries.
        /// </summary>
        internal Dictionary<int, LayoutedWidget> OverLappedShapeWidgets
        {
            get
            {
                if (m_overLappedShapeWidgets == null)
                    m_overLappedShapeWidgets = new Dictionary<int, LayoutedWidget>();
                return this.m_overLappedShapeWidgets;
            }
        }

        //GDI+ FontMetric helper
        public FontMetric FontMetric
        {
            // Created once per instance on first access and reused afterwards.
            get
            {
                if (m_fontmetric == null)
                    m_fontmetric = new Syncfusion.Layouting.FontMetric();
                return m_fontmetric;
            }
        }

        /// <summary>
        /// Used for string format with type Generic Typographic.
        /// </summary>
        public System.Drawing.StringFormat StringFormt
        {
            // Built once from a copy of GenericTypographic. Clearing LineLimit lets a partly
            // fitting last line still be laid out, MeasureTrailingSpaces counts trailing spaces in
            // measured widths, NoClip keeps overhanging glyphs unclipped, and trimming falls back
            // to whole words.
            get
            {
                if (m_stringformat == null)
                {
                    m_stringformat = new StringFormat(System.Drawing.StringFormat.GenericTypographic);
                    m_stringformat.FormatFlags &= ~StringFormatFlags.LineLimit;
                    m_stringformat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                    m_stringformat.FormatFlags |= StringFormatFlags.NoClip;
                    m_stringformat.Trimming = StringTrimming.Word;
                }
                return m_stringformat;
            }
        }

        /// <summary>
        /// Bit 3 (0x08) of m_bFlag; the setter clears it with 0xF7 and sets it with 1 &lt;&lt; 3.
        /// </summary>
        internal bool EmbedFonts
        {
            get
            {
                return ((m_bFlag & 0x08) >> 3) != 0;
            }
            set
            {
                m_bFlag = (byte)((m_bFlag & 0xF7) | (((value == true ? 1 : 0)) << 3));
            }
        }

        /// <summary>
        /// Bit 6 (0x40) of m_bFlag; the setter clears it with 0xBF and sets it with 1 &lt;&lt; 6.
        /// </summary>
        internal bool PreserveOleEquationAsBitmap
        {
            get { return ((m_bFlag & 0x40) >> 6) != 0; }
            set
            {
                m_bFlag = (byte)((m_bFlag & 0xBF) | (((value == true) ? 1 : 0) << 6));
            }
        }

        /// <summary>
        /// Bit 4 (0x10) of m_bFlag; the setter clears it with 0xEF and sets it with 1 &lt;&lt; 4.
        /// </summary>
        internal bool EmbedCompleteFonts
        {
            get
            {
                return ((m_bFlag & 0x10) >> 4) != 0;
            }
            set
            {
                m_bFlag = (byte)((m_bFlag & 0xEF) | (((value == true ? 1 : 0)) << 4));
            }
        }

        /// <summary>
        /// Kept in bit 0 of the second flag byte m_bFlag1, so it never collides with the m_bFlag
        /// options.
        /// </summary>
        internal bool AutoTag
        {
            get
            {
                return (m_bFlag1 & 1) != 0;
            }
            set
            {
                m_bFlag1 = (byte)((m_bFlag1 & 0xFE) | ((value == true ? 0x01 : 0)));
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Leaves every field at its default, so PDFGraphics, Graphics and PdfDocument stay null
        /// until they are assigned.
        /// </summary>
        internal PDFDrawingContext()
        {

        }

        internal PDFDrawingContext(bool isEmpty)
        {

        }

        /// <summary>
        /// Initializes a new instance of the PDFDrawingContext class with the specified pdf and graphics.
        /// </summary>
        /// <param name="pdfgraphics">Specifies the PDFGraphics to be initialized.</param>
        /// <param name="graphics">Specifies the Graphics to be initialized.</param>
        internal PDFDrawingContext(PdfGraphics pdfgraphics, Graphics graphics, GraphicsUnit pageUnit, PdfDocument pdfDocument)
        {
            // A null PDF graphics is rejected before any field is assigned, so a failed
            // construction leaves no partial state.
            if (pdfgraphics == null)
                throw new ArgumentException("Graphics");

            m_pdfdocument = pdfDocument;
            m_pdfgraphics = pdfgraphics;
            // Both surfaces get the same PageUnit, so sizes read from the GDI+ graphics can be
            // used directly as PDF drawing coordinates.
            m_pdfgraphics.PageUnit = pageUnit;
            m_graphics = graphics;
            m_graphics.PageUnit = pageUnit;
        }

        /// <summary>
        /// Rendering OverLapped ShapeWidgets.
        /// </summary>
        internal void DrawOverLappedShapeWidgets(bool isHaveToInitLayoutInfo)
        {
            // Keys are copied into a list so they can be sorted; the dictionary is left intact
            // while drawing. Keys queued as 3, 1, 2 are painted as 1, 2, 3, so higher keys end up
            // on top.
            List<int> overlappedItemKeys = new List<int>(OverLappedShapeWidgets.Keys);
            overlappedItemKeys.Sort();
            // Saves the running tag counter before the loop; it is restored afterwards so tags for
            // ordinary content continue from where they stopped, regardless of the counts set for
            // the shapes.
            int autotagCount = 0;
            if(AutoTag)
                autotagCount = autoTagCount;
            foreach (int key in overlappedItemKeys)
            {
                // Restores the counter value recorded for this shape, so tags created while
                // drawing it get the order they would have had at their original position.
                if(AutoTag)
                    autoTagCount = AutoTagIndex[key];
                // Drawing code reads currParagraph, so it is pointed at the shape's own paragraph
                // before each Draw call.
                currParagraph = this.GetOwnerParagraph(OverLappedShapeWidgets[key]);
                Draw(OverLappedShapeWidgets[key], isHaveToInitLayoutInfo);
                // When requested, layout info is reset after drawing each widget, except for
                // tables, whose layout info is kept.
                if (isHaveToInitLayoutInfo && !(OverLappedShapeWidgets[key].Widget is WTable))
                    OverLappedShapeWidgets[key].InitLayoutInfoAll();
            }
            if (AutoTag)
            {
                autoTagCount = autotagCount;
                AutoTagIndex.Clear();
            }
            // Empties the queue so the next flush draws only newly added shapes, and restarts the
            // order index at 1.
            OverLappedShapeWidgets.Clear();
            m_orderIndex = 1;
        }

        /// <summary>
        /// Looks the font up in the per-thread cache by a key built from the font and embedFont
        /// only, and creates and stores a PdfTrueTypeFont on a miss. The EmbedCompleteFonts
        /// argument therefore takes effect only when the font is first created for that key; later
        /// calls return the cached font as it was built.
        /// </summary>
        internal PdfFont CreatePdfFont(System.Drawing.Font tempfont, bool embedFont, bool EmbedCompleteFonts, string text)
        {
            PdfFont pdfFont;
            if (PdfFontCollection.ContainsKey(GetPdfFontCollectionKey(tempfont, embedFont)))
            {
                pdfFont = PdfFontCollection[GetPdfFontCollectionKey(tempfont, embedFont)];
            }
            else
            {
                pdfFont = new PdfTrueTypeFont(tempfont, embedFont, false, EmbedCompleteFonts);
                PdfFontCollection.Add(GetPdfFontCollectionKey(tempfont, embedFont), pdfFont);
            }
            return pdfFont;
        }

        /// <summary>
        /// Returns true only when the next sibling is a paragraph with a non-empty back color and
        /// at least one of its top, bottom, left or right border colors differs from this
        /// paragraph's. Null, non-paragraph siblings and siblings with no back color all give
        /// false. DrawParagraph uses a true result to drop the after-spacing from the background
        /// height.
        /// </summary>
        internal bool IsColorMismatched(IEntity nextsibling, WParagraph paragraph)
        {
            if (nextsibling != null && nextsibling is WParagraph)
            {
                if ((nextsibling as WParagraph).ParagraphFormat.BackColor != System.Drawing.Color.Empty)
                {
                    if ((nextsibling as WParagraph).ParagraphFormat.Borders.Top.Color.Equals(paragraph.ParagraphFormat.Borders.Top.Color)
                        && (nextsibling as WParagraph).ParagraphFormat.Borders.Bottom.Color.Equals(paragraph.ParagraphFormat.Borders.Bottom.Color)
                        && ((nextsibling as WParagraph).ParagraphFormat.Borders.Left.Color.Equals(paragraph.ParagraphFormat.Borders.Left.Color))
                        && ((nextsibling as WParagraph).ParagraphFormat.Borders.Right.Color.Equals(paragraph.ParagraphFormat.Borders.Right.Color)))
                        return false;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Increments the running counter unless the element belongs to an overlapped shape, then
        /// builds an element of the requested type with Order set to the counter. For example, a
        /// counter of 4 and a non-overlapped request gives Order 5; an overlapped one gives Order
        /// 4. Figure also receives the alternate text and title. Tag types not listed return null.
        /// </summary>
        internal PdfStructureElement CreateAutoTag(Syncfusion.Pdf.PdfTagType tagType, string alternateText, string title, bool isOverlapedShape)
        {
            PdfStructureElement structureElement = null;
            if(!isOverlapedShape)
                autoTagCount++;

            switch (tagType)
            {
                case Syncfusion.Pdf.PdfTagType.Figure:
                    structureElement = new PdfStructureElement(Syncfusion.Pdf.PdfTagType.Figure);
                    structureElement.AlternateText = alternateText;
                    structureElement.Title = title;
                    structureElement.Order = autoTagCount;
                    break;
                case Syncfusion.Pdf.PdfTagType.Form:
                    structureElement = new PdfStructureElement(Syncfusion.Pdf.PdfTagType.Form);
                    structureElement.Order = autoTagCount;
                    break;
                case Syncfusion.Pdf.PdfTagType.Paragraph:
                    structureElement = new PdfStructureElement(Syncfusion.Pdf.PdfTagType.Paragraph);
                    structureElement.Order = autoTagCount;
                    break;
                case Syncfusion.Pdf.PdfTagType.HeadingLevel1:
                    structureElement = new PdfStructureElement(Syncfusion.Pdf.PdfTagType.HeadingLevel1);
                    structureElement.Order = autoTagCount;
                    break;
                case Syncfusion.Pdf.PdfTagType.HeadingLevel2:
                    structureElement = new PdfStructureElement(Syncfusion.Pdf.PdfTagType.HeadingLevel2);
                    structureElement.Order = autoTagCount;
                    break;
                case Syncfusion.Pdf.PdfTagType.HeadingLevel3:
                    structureElement = new PdfStructureElement(Syncfusion.Pdf.PdfTagType.HeadingLevel3);
                    structureElement.Order = autoTagCount;
                    break;
                case Syncfusion.Pdf.PdfTagType.HeadingLevel4:
                    structureElement = new PdfStructureElement(Syncfusion.Pdf.PdfTagType.HeadingLevel4);
                    structureElement.Order = autoTagCount;
                    break;
                case Syncfusion.Pdf.PdfTagType.HeadingLevel5:
                    structureElement = new PdfStructureElement(Syncfusion.Pdf.PdfTagType.HeadingLevel5);
                    structureElement.Order = autoTagCount;
                    break;
                case Syncfusion.Pdf.PdfTagType.HeadingLevel6:
                    structureElement = new PdfStructureElement(Syncfusion.Pdf.PdfTagType.HeadingLevel6);
                    structureElement.Order = autoTagCount;
                    break;
                case Syncfusion.Pdf.PdfTagType.Table:
                    structureElement = new PdfStructureElement(Syncfusion.Pdf.PdfTagType.Table);
                    structureElement.Order = autoTagCount;
                    break;
                case Syncfusion.Pdf.PdfTagType.TableRow:
                    structureElement = new PdfStructureElement(Syncfusion.Pdf.PdfTagType.TableRow);
                    structureElement.Order = autoTagCount;
                    break;
                case Syncfusion.Pdf.PdfTagType.TableHeader:
                    structureElement = new PdfStructureElement(Syncfusion.Pdf.PdfTagType.TableHeader);
                    structureElement.Order = autoTagCount;
                    break;
                case Syncfusion.Pdf.PdfTagType.TableDataCell:
                    structureElement = new PdfStructureElement(Syncfusion.Pdf.PdfTagType.TableDataCell);
                    structureElement.Order = autoTagCount;
                    break;
            }
            return structureElement;
        }

        /// <summary>
        /// Paragraphs with a built-in heading style that are not in a cell map outline levels 0 to
        /// 5 to HeadingLevel1 to HeadingLevel6; any other level becomes a Paragraph tag. In-cell
        /// paragraphs do not advance the counter and take the element on top of the table stack as
        /// parent, so the table structure for the cell must already have been pushed. Everything
        /// else becomes a Paragraph tag.
        /// </summary>
        internal PdfStructureElement CreatePdfStructureElement(WParagraph paragraph, LayoutedWidget layoutedWidget)
        {
            WParagraphStyle paraStyle = paragraph.ParaStyle as WParagraphStyle;
            if (paraStyle != null && (paraStyle.ParagraphFormat.IsBuiltInHeadingStyle(paraStyle.Name)) && !paragraph.IsInCell)
            {
                int outlineLevel = paragraph.GetHeadingLevel(paraStyle, paragraph);
                // For example, outline level 2 becomes HeadingLevel3, while level 6 or a negative
                // level falls back to a Paragraph tag.
                if (outlineLevel >= 0 && outlineLevel < 6)
                {
                    PdfTagType level = GetHeadingLevelPdfTagType(outlineLevel);
                    return CreateAutoTag(level, "", "", IsOverLappedShapeWidget(layoutedWidget));
                }
                return CreateAutoTag(PdfTagType.Paragraph, "", "", IsOverLappedShapeWidget(layoutedWidget));
            }
            if (paragraph.IsInCell)
            {
                PdfStructureElement structureElement = CreateAutoTag(PdfTagType.Paragraph, "", "", true);
                structureElement.Parent = pdfStructureTable.Peek();
                return structureElement;
            }
            return CreateAutoTag(PdfTagType.Paragraph, "", "", IsOverLappedShapeWidget(layoutedWidget));
        }

        /// <summary>
        /// Gets the heading level PDF tag type.
        /// </summary>
        /// <param name="outlineLevel">The heading outline level.</param>
        /// <returns>Returns PDF tag type based on the heading outline level.</returns>
        internal PdfTagType GetHeadingLevelPdfTagType(int outlineLevel)
        {
            // Levels 0 to 5 map to the six numbered heading tags; any other value returns the
            // generic Heading tag.
            switch (outlineLevel)
            {
                case 0:
                    return PdfTagType.HeadingLevel1;
                case 1:
                    return PdfTagType.HeadingLevel2;
                case 2:
                    return PdfTagType.HeadingLevel3;
                case 3:
                    return PdfTagType.HeadingLevel4;
                case 4:
                    return PdfTagType.HeadingLevel5;
                case 5:
                    return PdfTagType.HeadingLevel6;
                default:
                    return PdfTagType.Heading;
            }
        }

        /// <summary>
        /// Pushes structure elements for a table, a row or a cell so that later rows, cells and
        /// in-cell paragraphs find their parent through Peek. Only an outermost table advances the
        /// counter; nested tables, rows and cells are created without advancing it and are attached
        /// to the current top of the stack. A row or a cell needs a table element already on the
        /// stack.
        /// </summary>
        internal void CreatePdfStructureElement(LayoutedWidget ltWidget, Entity ownerWidget, WTableCell cellWidget)
        {
            if (ltWidget.Widget is WTable)
            {
                if (pdfStructureTable == null)
                {
                    pdfStructureTable = new Stack<PdfStructureElement>();
                }
                PdfStructureElement tableRow = null;
                if (pdfStructureTable.Count > 0)
                {
                    tableRow = CreateAutoTag(Syncfusion.Pdf.PdfTagType.Table, "", "", true);
                    // A non-empty stack means this table sits inside another table's cell, so it
                    // becomes a child of that cell element.
                    tableRow.Parent = pdfStructureTable.Peek();
                }
                else
                {
                    tableRow = CreateAutoTag(Syncfusion.Pdf.PdfTagType.Table, "", "", false);
                }
                pdfStructureTable.Push(tableRow);
            }
            else if (ltWidget.Widget is WTableRow)
            {
                PdfStructureElement tableRow = CreateAutoTag(Syncfusion.Pdf.PdfTagType.TableRow, "", "", true);
                tableRow.Parent = pdfStructureTable.Peek();
                pdfStructureTable.Push(tableRow);
            }
            else if (ownerWidget is WTableRow)
            {
                PdfStructureElement structureElement = null;
                // Cells in the first row, and the first cell of any row, become header cells. For
                // example, row 0 cell 3 and row 2 cell 0 are headers, while row 2 cell 1 is a data
                // cell.
                if (ownerWidget.Index == 0 || cellWidget.Index == 0)
                {
                    structureElement = CreateAutoTag(Syncfusion.Pdf.PdfTagType.TableHeader, "", "", true);
                }
                else
                {
                    structureElement = CreateAutoTag(Syncfusion.Pdf.PdfTagType.TableDataCell, "", "", true);
                }
                // Falls back to a span of 1 when the row has no owner table to query.
                int rowSpan = (ownerWidget as WTableRow).OwnerTable != null ? (ownerWidget as WTableRow).OwnerTable.GetRowSpan(cellWidget) : 1;
                PdfDictionary dictionary = new PdfDictionary();
                // The attribute dictionary marks the cell as column scoped under the Table owner
                // and records its row span and its grid column span.
                dictionary["Scope"] = new PdfName("Column");
                dictionary["O"] = new PdfName("Table");
                dictionary["RowSpan"] = new PdfNumber(rowSpan);
                dictionary["ColSpan"] = new PdfNumber((int)cellWidget.GridSpan);
                structureElement.SetAttributeDictionary(dictionary);
                structureElement.Parent = pdfStructureTable.Peek();
                pdfStructureTable.Push(structureElement);
            }
        }

        /// <summary>
        /// Draws the paragraph background, re-aligns a justified last line, draws bar tab stops,
        /// borders and the list label, in that order. The current text range is cleared and the
        /// paragraph bounds recorded before anything else, so they are updated even for a section
        /// end mark, which returns before any drawing.
        /// </summary>
        internal void DrawParagraph(WParagraph paragraph, LayoutedWidget ltWidget)
        {
            WListFormat listFormat = paragraph.GetListFormatValue();
            currTextRange = null;
            CurrParagraphBounds = ltWidget.Bounds;
            LayoutedWidget nextSibling = null;
            if (paragraph.m_layoutInfo is ParagraphLayoutInfo && (paragraph.m_layoutInfo as ParagraphLayoutInfo).IsSectionEndMark)
                return;

            bool isHidden = false;
            // A hidden paragraph mark changes the bounds used for the background and the borders,
            // so the flag is passed to both.
            if (paragraph.BreakCharacterFormat.Hidden)
                isHidden = true; 

            WParagraphFormat paragraphFormatBuilt = paragraph.ParagraphFormat;
            // The background is painted only when there is a texture or back color and no line of
            // the paragraph intersects a floating item.
            if ((paragraphFormatBuilt.TextureStyle != TextureStyle.TextureNone || paragraphFormatBuilt.BackColor != Color.Empty)
                && (!IsLinesInteresectWithFloatingItems(ltWidget, true)))
            {
                bool rotated = false;
                RectangleF backgroundRections = GetBoundsToDrawParagraphBackGroundColor(paragraph, ltWidget, isHidden, false, ref rotated);
                IEntity siblingEntity = paragraph.NextSibling;
                IEntity parentCell = paragraph.GetOwnerEntity();
                if (parentCell is WTableCell && (parentCell as WTableCell).OwnerRow != null && (parentCell as WTableCell).OwnerRow.LayoutInfo is RowLayoutInfo)
                {
                    RowLayoutInfo rowInfo = (parentCell as WTableCell).OwnerRow.LayoutInfo as RowLayoutInfo;
                    // Inside a table cell whose row height is not exact, the after-spacing is
                    // removed from the background when no paragraph follows, the next paragraph
                    // has its own back color, or this widget is not the last item on the page.
                    // This can combine with the color-mismatch trim below; with a height of 30 and
                    // AfterSpacing of 6, both trims leave 18.
                    if (paragraph.IsInCell && !rowInfo.IsExactlyRowHeight)
                    {
                        if (siblingEntity == null || !(siblingEntity is WParagraph) || (!(siblingEntity as WParagraph).ParagraphFormat.BackColor.IsEmpty || !ltWidget.IsLastItemInPage))
                            backgroundRections.Height -= paragraphFormatBuilt.AfterSpacing;
                    }
                }
                if (IsColorMismatched(siblingEntity, paragraph))
                    backgroundRections.Height -= paragraphFormatBuilt.AfterSpacing;
                // A texture takes precedence over a plain back color.
                if (paragraphFormatBuilt.TextureStyle != TextureStyle.TextureNone)
                    DrawTextureStyle(paragraphFormatBuilt.TextureStyle, paragraphFormatBuilt.ForeColor, paragraphFormatBuilt.BackColor, backgroundRections);
                else if (paragraphFormatBuilt.BackColor != Color.Empty)
                    PDFGraphics.DrawRectangle(new PdfSolidBrush(paragraphFormatBuilt.BackColor), backgroundRections);
                // The structure tag is created after the background is painted, and only when auto
                // tagging is on.
                if (AutoTag)
                {
                    if (paragraphFormatBuilt.TextureStyle != TextureStyle.TextureNone || paragraphFormatBuilt.BackColor != Color.Empty)
                    {
                        PdfStructureElement structureElement = CreatePdfStructureElement(paragraph, ltWidget);
                        PDFGraphics.SetTag(structureElement);
                    }
                }
                // The bounds helper reports through rotated whether it changed the transform;
                // resetting it here keeps later drawing unrotated.
                if (rotated)
                {
                    ResetTransform();
                }                
            }
            // Widgets tagged Splitted are skipped. When the last line of the paragraph is
            // justified but not yet marked as a last line, every child of it is marked as a last
            // line and re-aligned, so the final line is not stretched to the full width.
            if (ltWidget.TextTag != "Splitted" && ltWidget.ChildWidgets.Count > 0)
            {
                nextSibling = ltWidget.ChildWidgets[ltWidget.ChildWidgets.Count - 1];
                if (nextSibling.ChildWidgets.Count > 0 && nextSibling.ChildWidgets[0].HorizontalAlign == HAlignment.Justify && !nextSibling.IsLastLine)
                {
                    for (int line = 0; line < nextSibling.ChildWidgets.Count; line++)
                        nextSibling.ChildWidgets[line].IsLastLine = true;
                    AlignChildWidgets(nextSibling, paragraph);
                }
                DrawBarTabStop(paragraph, ltWidget);
            }
            if (!paragraphFormatBuilt.Borders.NoBorder && listFormat != null && listFormat.ListType == ListType.NoList)
            {
                this.DrawParagraphBorders(paragraph, paragraphFormatBuilt, ltWidget, isHidden);
            }
            else
            {
                this.DrawParagraphBorders(paragraph, paragraphFormatBuilt, ltWidget, isHidden);
            }
            // The list label is drawn unless the paragraph with the list contains a break, as
            // reported by IsParagraphContainingListHasBreak.
            if (!IsParagraphContainingListHasBreak(ltWidget))
                this.DrawList(paragraph, ltWidget, listFormat);
        }

        #region Stacks

        /// <summary>
        /// Holds the open table, row and cell structure elements; it is created the first time a
        /// table is tagged, and its top is the parent for new table content.
        /// </summary>
        private Stack<PdfStructureElement> pdfStructureTable;
        #endregion Stacks

        #endregion Methods

        #region Fields

        private PdfGraphics m_pdfgraphics;

        private int m_imageQuality;
        private bool m_preserveFormFields;
        private PrivateFontCollection m_privateFontCollection;

        private System.Collections.Generic.Dictionary<string, string> m_fontName;
        private Dictionary<string, System.IO.Stream> m_privateFontStream;
        private List<FallbackFont> m_fallbackFonts;
        private WTextRange m_editableTextFormTextRange;
        private PdfDocument m_pdfdocument;
        private System.Collections.Generic.List<LayoutedWidget> m_editableFormFieldinEMF = new List<LayoutedWidget>();
        private RectangleF m_editableTextFormBounds = new RectangleF();
        private RectangleF m_rotateTransform = new RectangleF();
        private string m_editableTextFormText = "";
        /// <summary>
        /// Starts at -1 before any text range index has been stored.
        /// </summary>
        private int m_lastTextRangeIndex = -1;
        private int currParagraphIndex = -1;
        /// <summary>
        /// Reassigned by DrawOverLappedShapeWidgets to each shape's owner paragraph before that
        /// shape is drawn.
        /// </summary>
        internal WParagraph currParagraph;
        /// <summary>
        /// Reset to null at the start of each DrawParagraph call.
        /// </summary>
        internal WTextRange currTextRange;
        internal Hyperlink currHyperlink;
        internal WFieldMark formFieldEnd;

        private WField m_currentField = null;

        private string m_currentBkName;
        private ExportBookmarkType m_exportBookmarkType;
        /// <summary>
        /// Bit map used by the properties above: 0x01 IsListCharacter, 0x04 RecreateNestedMetafile,
        /// 0x08 EmbedFonts, 0x10 EmbedCompleteFonts, 0x40 PreserveOleEquationAsBitmap.
        /// </summary>
        private byte m_bFlag;
        /// <summary>
        /// Bit 0 holds AutoTag; the remaining bits are not used by the properties here.
        /// </summary>
        private byte m_bFlag1;
        internal float m_pageMarginLeft;

        private string m_commentId;
        private List<PointF[]> m_commentMarks = new List<PointF[]>();
        internal List<KeyValuePair<string, bool>> m_previousLineCommentStartMarks = new List<KeyValuePair<string,bool>>();

        #endregion Fields

        internal Hyperlink m_prevPageHyperlink = null;
        /// <summary>
        /// Running order for auto tags; CreateAutoTag advances it for non-overlapped elements, and
        /// DrawOverLappedShapeWidgets saves and restores it around the shapes it paints.
        /// </summary>
        private int autoTagCount = 0;
        /// <summary>
        /// Groups rectangles by character format, one list per format key.
        /// </summary>
        private Dictionary<WCharacterFormat, System.Collections.Generic.List<RectangleF>> underLineValues = new Dictionary<WCharacterFormat, System.Collections.Generic.List<RectangleF>>();
        /// <summary>
        /// Holds one rectangle per character format; a format can appear only once as a key.
        /// </summary>
        private Dictionary<WCharacterFormat, RectangleF> strikeThroughValues = new Dictionary<WCharacterFormat, RectangleF>();
    }
}
