/*
 * Converts a Word document to a PDF: it ensures fallback fonts, resets static state, lays the
 * document out into pages, then gives each page its own PDF page and draws it through a fresh
 * drawing context. The page loop also binds each page's cell layouts and turns the context's
 * recorded hyperlinks into URI annotations. Bookmark links and the outline are built last, from
 * static collections filled during layout and drawing, so they must run after every page exists.
 * One 1×1 bitmap's Graphics serves as the measuring surface for all pages.
 */
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.DocToPdfConverter.Rendering;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Interactive;

namespace Syncfusion.DocToPDFConverter
{
    /// <summary>Converts a Word document to a PDF document: lays it out and draws each page.</summary>
    internal class DocToPDFConverter
    {
        internal PdfDocument ConvertToPDF(WordDocument document)
        {
            // The render helper is static, so it is set here before any layout or drawing runs.
            WordDocument.RenderBaseHelper = new RenderBaseHelper();
            // Characters the run's font lacks are drawn, and measured, in a font that has them.
            List<FallbackFont> fallbackFonts = document.FontSettings.FallbackFonts;
            // Defaults are added only when the document supplies no fallback fonts of its own.
            if (fallbackFonts.Count == 0)
            {
                // Order matters: the first entry whose range holds every non-whitespace character
                // wins, so the two narrow ranges come before the spanning one.
                fallbackFonts.Add(new FallbackFont(0x0100, 0x2DFF, "DejaVu Sans, Arial Unicode MS, Segoe UI Symbol, OpenSymbol"));
                fallbackFonts.Add(new FallbackFont(0x2E80, 0xFFEF, "Noto Sans CJK SC, WenQuanYi Zen Hei, Droid Sans Fallback, SimSun, MS Gothic, Arial Unicode MS, DejaVu Sans"));
                // Text spanning both ranges, e.g. Arabic shaped to presentation forms beside a tatweel.
                fallbackFonts.Add(new FallbackFont(0x0100, 0xFFEF, "DejaVu Sans, Arial Unicode MS"));
            }
            DocumentLayouter.ClearStatics();
            // Drawing appends to this static list and AddOutline reads it, so clearing it keeps an
            // earlier conversion's bookmarks out of this outline.
            PDFDrawingContext.Bookmarks.Clear();
            PageCollection pages = new DocumentLayouter().Layout(document);
            PdfDocument pdf = new PdfDocument();
            // Passed by ref to every page's Draw, so the count runs on across the whole document
            // instead of restarting per page.
            int autoTagCount = 0;
            using (Bitmap bitmap = new Bitmap(1, 1))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                for (int i = 0; i < pages.Count; i++)
                {
                    Page page = pages[i];
                    SizeF size = page.Setup.PageSize;
                    // With balloons the page widens to hold the markup area the drawing adds right of the margin.
                    if (document.TrackChangesBalloonCount > 0)
                        size.Width = System.Math.Max(size.Width, size.Width - page.Setup.Margins.Right + 260);
                    // The size is set before Pages.Add so that each page takes its own size; e.g.
                    // a 612-pt page with a 72-pt right margin and balloons becomes 612 − 72 + 260
                    // = 800 pt wide.
                    pdf.PageSettings.Size = size;
                    PdfPage pdfPage = pdf.Pages.Add();
                    // The static page number is set so fields and headers drawn for this page see
                    // it.
                    DocumentLayouter.PageNumber = page.Number;
                    // The layout stored per page is copied onto each cell, so drawing reads this
                    // page's layout for that cell.
                    foreach (KeyValuePair<WTableCell, Layouting.ILayoutInfo> pair in page.CellLayoutInfos)
                        pair.Key.m_layoutInfo = pair.Value;
                    PDFDrawingContext context = new PDFDrawingContext(pdfPage.Graphics, graphics, GraphicsUnit.Point, pdf);
                    context.ExportBookmarks = ExportBookmarkType.Bookmarks;
                    context.FallbackFonts = fallbackFonts;
                    context.Draw(page, ref autoTagCount);
                    context.DrawPageBorder(i, pages);
                    // Each dictionary maps a URI to the rectangle it was drawn in; every pair
                    // becomes a link annotation on this page.
                    foreach (Dictionary<string, RectangleF> link in context.Hyperlinks)
                        foreach (KeyValuePair<string, RectangleF> pair in link)
                            pdfPage.Annotations.Add(new PdfUriAnnotation(pair.Value, pair.Key));
                    context.Close();
                }
            }
            AddBookmarkLinks(pdf);
            AddOutline(pdf);
            return pdf;
        }

        /// <summary>Links from the laid-out references to bookmarks to where the bookmarks were drawn.</summary>
        private static void AddBookmarkLinks(PdfDocument pdf)
        {
            foreach (Dictionary<string, DocumentLayouter.BookmarkHyperlink> links in DocumentLayouter.BookmarkHyperlinks)
                foreach (DocumentLayouter.BookmarkHyperlink link in links.Values)
                {
                    // Page numbers are 1-based; a link with no target, or a source or target page
                    // outside the PDF, is skipped.
                    if (link.IsTargetNull || link.TargetPageNumber < 1 || link.TargetPageNumber > pdf.Pages.Count
                        || link.SourcePageNumber < 1 || link.SourcePageNumber > pdf.Pages.Count)
                        continue;
                    PdfDestination destination = new PdfDestination(pdf.Pages[link.TargetPageNumber - 1], link.TargetBounds.Location);
                    pdf.Pages[link.SourcePageNumber - 1].Annotations.Add(new PdfDocumentLinkAnnotation(link.SourceBounds, destination));
                }
        }

        /// <summary>The outline: the drawn bookmarks (headings by their level) in page order.</summary>
        private static void AddOutline(PdfDocument pdf)
        {
            // levels[k] holds the last bookmark added at depth k, and levels[0] is the root.
            List<PdfBookmark> levels = new List<PdfBookmark> { pdf.Bookmarks };
            foreach (BookmarkPosition position in PDFDrawingContext.Bookmarks)
            {
                if (position.PageNumber < 1 || position.PageNumber > pdf.Pages.Count)
                    continue;
                // The style is clamped to 1..levels.Count, so a level can't skip depths; e.g.
                // style 3 with levels = [root, H1] gives level 2, and the bookmark is added under
                // H1. Styles of 0 or less go under the root.
                int level = System.Math.Max(1, System.Math.Min(position.BookmarkStyle, levels.Count));
                PdfBookmark bookmark = levels[level - 1].Add(position.BookmarkName);
                bookmark.Destination = new PdfDestination(pdf.Pages[position.PageNumber - 1], position.Bounds.Location);
                // Deeper entries are dropped so later bookmarks can't attach under an earlier
                // sibling's children.
                levels.RemoveRange(level, levels.Count - level);
                levels.Add(bookmark);
            }
        }
    }
}
