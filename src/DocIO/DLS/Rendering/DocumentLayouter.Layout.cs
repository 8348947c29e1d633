/*
 * Lays a document out into pages. Each section either goes on in the current page, moves to the
 * next column, or starts a new page (adding a blank page for even or odd page breaks), and then
 * its body flows through column areas. A new column or page starts whenever LayoutItems returns a
 * stopping position. NewPage lays out the header and footer first and fits the body and its
 * columns between them, and footnotes take room up from the body bottom through m_footnoteHeight.
 * The shared fields m_page, m_body, m_columns, m_column and m_y carry the position between
 * methods, so NewPage or StartColumns must run before a flow reads them. Once all pages exist,
 * page-count texts are filled in and each page's body items are grouped by section and column.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Layouting;

namespace Syncfusion.DocIO.DLS.Rendering
{
    /// <summary>The page driver: sections, pages, columns, headers, footers, footnotes and endnotes.</summary>
    internal partial class DocumentLayouter
    {
        /// <summary>A rectangle that text flows into, filled from Y downwards.</summary>
        private class Area
        {
            /// <summary>
            /// X and Width give the horizontal span. Top is where the area begins, Bottom is the
            /// limit, and Y is the next free position. Callers read Y after LayoutItems to learn
            /// how far the area was filled.
            /// </summary>
            internal float X, Width, Top, Bottom, Y;
            internal LayoutedWidget Container;
            /// <summary>True for the page body (footnotes, page-relative floats and page breaks apply).</summary>
            internal bool IsBody;
            /// <summary>True in a table cell.</summary>
            internal bool IsInCell;
            /// <summary>False where nothing may be placed beyond the bottom (a row cell that may move on whole).</summary>
            internal bool CanForce = true;
            internal float Right => X + Width;
            /// <summary>
            /// The 0.01 tolerance absorbs float rounding. An area with CanForce false never counts
            /// as being at the top.
            /// </summary>
            internal bool IsAtTop => CanForce && Y <= Top + 0.01f;
        }

        /// <summary>Where laying out items stopped: the item, and the position inside it.</summary>
        private class BodyPos
        {
            /// <summary>
            /// Index is the next item of the collection and Inner is the place inside a split item,
            /// both handed back to LayoutItems to resume. A null BodyPos from LayoutItems means
            /// every item fitted.
            /// </summary>
            internal int Index;
            internal object Inner;
            /// <summary>The break that ended the area (a page or column break), if any.</summary>
            internal BreakType? Break;
        }

        /// <summary>
        /// Keyed by page number so the static GetHeaderFooter overload can return the header
        /// actually used for a page. The dictionary is replaced at each Layout call and kept per
        /// thread.
        /// </summary>
        [ThreadStatic] private static Dictionary<int, HeaderFooter> m_pageHeaders;

        private WordDocument m_doc;
        private PageCollection m_pages;
        private Page m_page;
        private WSection m_section;
        private LayoutedWidget m_body;
        private List<RectangleF> m_columns = new List<RectangleF>();
        private int m_column;
        /// <summary>
        /// m_bodyBottom is the lowest y of the current page's body before footnotes are taken off.
        /// m_y is the next free y in the current column.
        /// </summary>
        private float m_bodyBottom, m_y;
        /// <summary>
        /// Height of the footnote separator and notes on the current page. New column areas
        /// subtract it from m_bodyBottom.
        /// </summary>
        private float m_footnoteHeight;
        private int m_footnoteNumber, m_endnoteNumber;
        /// <summary>
        /// m_sectionStartPage is the index in m_pages of the current section's first page.
        /// m_displayNumberBase is subtracted from the page count to give the shown page number.
        /// </summary>
        private int m_sectionStartPage, m_displayNumberBase;
        private readonly List<LayoutedWidget> m_numPagesWidgets = new List<LayoutedWidget>();
        private readonly List<KeyValuePair<LayoutedWidget, int>> m_sectionPagesWidgets = new List<KeyValuePair<LayoutedWidget, int>>();
        private readonly List<WFootnote> m_endnotes = new List<WFootnote>();

        /// <summary>Lays the document out into pages.</summary>
        internal PageCollection Layout(WordDocument document)
        {
            m_doc = document;
            m_pages = new PageCollection();
            m_pageHeaders = new Dictionary<int, HeaderFooter>();
            for (int s = 0; s < document.Sections.Count; s++)
            {
                WSection section = document.Sections[s];
                // A continuous section can only go on in an existing page, so the very first
                // section always starts a page.
                bool continuous = m_page != null && section.BreakCode == SectionBreakCode.NoBreak;
                // A column break goes on in the next column of the page when the new section has as many columns.
                bool nextColumn = m_page != null && section.BreakCode == SectionBreakCode.NewColumn && m_column + 1 < m_columns.Count && section.Columns.Count == m_columns.Count;
                m_section = section;
                // With numbering restarted at 5 while 10 pages exist, the base is 10 - 4 = 6, so
                // the next page (count 11) shows 5. For the first section without a restart the
                // base is 0, so page 1 shows 1.
                if (section.PageSetup.RestartPageNumbering || m_page == null)
                    m_displayNumberBase = m_pages.Count - (section.PageSetup.RestartPageNumbering ? section.PageSetup.PageStartingNumber - 1 : 0);
                // A section that goes on in the current page starts at the last existing index;
                // otherwise it starts at the index the next page will take.
                m_sectionStartPage = continuous || nextColumn ? m_pages.Count - 1 : m_pages.Count;
                if (continuous)
                    StartColumns(section, m_y);
                else if (nextColumn)
                    m_y = m_columns[++m_column].Y;
                else
                {
                    NewPage(section);
                    // After NewPage, an odd count means the new page is odd-numbered. For example,
                    // an even-page section begun when 4 pages exist gets page 5 and then a further
                    // page 6 to start on.
                    bool odd = m_pages.Count % 2 == 1;
                    if (section.BreakCode == SectionBreakCode.EvenPage && odd || section.BreakCode == SectionBreakCode.Oddpage && !odd && m_pages.Count > 1)
                        NewPage(section);
                }
                // Balancing is asked for only when the next section continues on the same page.
                LayoutFlow(section.Body.ChildEntities, section, s + 1 < document.Sections.Count && document.Sections[s + 1].BreakCode == SectionBreakCode.NoBreak);
                if (s == document.Sections.Count - 1 && m_endnotes.Count > 0)
                    LayoutEndnotes(section);
            }
            // The total page count is known only after every section is laid out, so these texts
            // are set here.
            foreach (LayoutedWidget widget in m_numPagesWidgets)
                widget.TextTag = m_pages.Count.ToString();
            foreach (KeyValuePair<LayoutedWidget, int> pair in m_sectionPagesWidgets)
                SetSectionPages(pair.Key, pair.Value);
            document.TrackChangesBalloonCount = 0;
            foreach (Page page in m_pages)
            {
                // Grouping and list positions run per page only after all pages exist.
                GroupColumns(page);
                LayoutBalloons(page);
                foreach (LayoutedWidgetList list in new[] { page.PageWidgets, page.FootnoteWidgets, page.EndnoteWidgets, page.BehindWidgets })
                    foreach (LayoutedWidget widget in list)
                        SetListPositions(widget);
            }
            return m_pages;
        }

        /// <summary>
        /// Counts pages from firstPage until the first page of another section, or the end. For
        /// example, firstPage 3 with page 6 in the next section gives 6 - 3 = "3".
        /// </summary>
        private void SetSectionPages(LayoutedWidget widget, int firstPage)
        {
            int last = m_pages.Count;
            for (int i = firstPage + 1; i < m_pages.Count; i++)
                if (m_pages[i].DocSection != m_pages[firstPage].DocSection) { last = i; break; }
            widget.TextTag = (last - firstPage).ToString();
        }

        /// <summary>Lays a sequence of body items out, going on to new columns and pages as they fill;
        /// with balance, the columns of the last page are evened out (a continuous section follows).</summary>
        private void LayoutFlow(EntityCollection items, WSection section, bool balance)
        {
            // pageStart marks where the current page's share of the flow began. It is the resume
            // point both for a restart and for balancing the columns.
            BodyPos pos = new BodyPos(), pageStart = pos;
            // Body state at the start of this page's part of the flow, restored before a relayout
            // or a balancing try.
            Snapshot start = TakeBodySnapshot();
            float maxY = m_y;
            // A flow that began past the first column is not balanced, since earlier columns
            // belong to other content.
            bool midColumns = m_column > 0;
            int startColumn = m_column;
            while (true)
            {
                Area area = CreateColumnArea(m_bodyBottom - m_footnoteHeight);
                // Restart requests are accepted only while this call runs.
                m_canRestart = true;
                pos = LayoutItems(items, pos, area);
                m_canRestart = false;
                // The page is laid out again from its start when a restart was requested, or when
                // the page is about to be left (page break or last column) and DropMovedFloats
                // returns true. Because of the short-circuit, DropMovedFloats is called only in
                // that case.
                if (m_restart || pos != null && (pos.Break == BreakType.PageBreak || m_column + 1 >= m_columns.Count) && DropMovedFloats())
                {
                    m_restart = false;
                    RestorePage(start);
                    m_column = startColumn;
                    pos = pageStart;
                    maxY = m_y;
                    continue;
                }
                // The area's final Y is how far this column was filled.
                m_y = area.Y;
                maxY = Math.Max(maxY, m_y);
                if (pos == null)
                    break;
                // Without a page break and with a column left, the flow goes on at the top of the
                // next column; otherwise it starts a new page and resets the page-start markers.
                if (pos.Break != BreakType.PageBreak && m_column + 1 < m_columns.Count)
                {
                    m_column++;
                    m_y = m_columns[m_column].Y;
                }
                else
                {
                    NewPage(section);
                    pageStart = pos;
                    start = TakeBodySnapshot();
                    maxY = m_y;
                    midColumns = false;
                    startColumn = 0;
                }
                // Clears the break that was already acted on, so the next area does not act on it
                // again.
                pos.Break = null;
            }
            if (balance && m_columns.Count > 1 && !midColumns)
            {
                // Bisects the column height between an even split (low) and the full height used
                // (high). For example, top 100, maxY 700 and 2 columns give low 300 and high 600,
                // so the first try cuts at 550. At most 8 rounds run, stopping within 1 point.
                float top = m_columns[0].Y, low = (maxY - top) / m_columns.Count, high = maxY - top;
                for (int i = 0; i < 8 && high - low > 1; i++)
                {
                    float middle = (low + high) / 2;
                    if (TryColumns(items, pageStart, start, top + middle, out maxY)) high = middle; else low = middle;
                }
                // Each try rewrites the page, so the final call lays the content out again at the
                // smallest height known to fit.
                TryColumns(items, pageStart, start, top + high, out maxY);
            }
            m_y = maxY;
        }

        /// <summary>
        /// Uses the current column's rectangle, starting at m_y, with the caller's bottom limit.
        /// </summary>
        private Area CreateColumnArea(float bottom)
            => new Area { X = m_columns[m_column].X, Width = m_columns[m_column].Width, Top = m_columns[m_column].Y, Y = m_y, Bottom = bottom, Container = m_body, IsBody = true };

        private Snapshot TakeBodySnapshot() => TakeSnapshot(new Area { Container = m_body, Y = m_y, Bottom = m_bodyBottom });

        /// <summary>Drops what was laid out on the page since start; the floats known for the page stay.</summary>
        private void RestorePage(Snapshot start)
        {
            // Restore runs first, then the page's known floats are put back into m_wrapFloats for
            // the next layout pass.
            Restore(new Area { Container = m_body }, start);
            m_wrapFloats.AddRange(m_pageFloats.Values);
            m_y = start.Y;
        }

        /// <summary>Lays items out again from a page's start into its columns cut at bottom; true when all fit.</summary>
        private bool TryColumns(EntityCollection items, BodyPos pos, Snapshot start, float bottom, out float maxY)
        {
            RestorePage(start);
            maxY = m_y;
            for (m_column = 0; m_column < m_columns.Count; m_column++)
            {
                // Column 0 resumes where the page's flow began; later columns start at their own
                // top.
                m_y = m_column == 0 ? start.Y : m_columns[m_column].Y;
                // The trial bottom never goes below the room left above the footnotes.
                Area area = CreateColumnArea(Math.Min(bottom, m_bodyBottom - m_footnoteHeight));
                pos = LayoutItems(items, pos, area);
                maxY = Math.Max(maxY, area.Y);
                if (pos == null)
                    return true;
                if (pos.Break == BreakType.PageBreak)
                    break;
                pos.Break = null;
            }
            // On failure m_column is left at the last column, as if the flow had ended there.
            m_column = m_columns.Count - 1;
            return false;
        }

        /// <summary>Starts a page: its header, footer and body area with the section's columns.</summary>
        private void NewPage(WSection section)
        {
            // Page numbers are 1-based physical counts, not the displayed numbers.
            m_page = new Page(section, m_pages.Count + 1);
            m_pages.Add(m_page);
            m_footnoteHeight = 0;
            m_wrapFloats.Clear();
            m_pageFloats.Clear();
            m_movedFloats.Clear();
            WPageSetup setup = section.PageSetup;
            if (m_doc.Background.Type == BackgroundType.Color)
                m_page.BackgroundColor = m_doc.Background.Color;
            else if (m_doc.Background.Type == BackgroundType.Picture && m_doc.Background.ImageBytes != null)
                m_page.BackgroundImage = Image.FromStream(new System.IO.MemoryStream(m_doc.Background.ImageBytes));
            // The section's first page is the one at m_sectionStartPage, and it selects the
            // first-page header and footer.
            bool isFirst = m_pages.Count - 1 == m_sectionStartPage || m_sectionStartPage >= m_pages.Count;
            // With mirror margins, even pages shift by Right - Left. For example, left 72 and
            // right 90 move an even page's content 18 points right.
            float left = Layouter.GetLeftMargin(section) + (m_doc.DOP.MirrorMargins && m_page.Number % 2 == 0 ? setup.Margins.Right - setup.Margins.Left : 0);
            HeaderFooter header = GetHeaderFooter(section, true, isFirst, m_page.Number);
            HeaderFooter footer = GetHeaderFooter(section, false, isFirst, m_page.Number);
            m_pageHeaders[m_page.Number] = header;
            LayoutedWidget headerWidget = LayoutHeaderFooter(header, new RectangleF(left, setup.HeaderDistance, setup.ClientWidth, setup.PageSize.Height / 2), true);
            // Counting behind widgets after the header lets the header's share and then the
            // footer's share be told apart.
            m_page.NumberOfBehindWidgetsInHeader = m_page.BehindWidgets.Count;
            // The footer's height is unknown until laid out, so it is laid from y 0 and then moved
            // so its bottom sits FooterDistance above the page bottom. For example, page 792,
            // distance 36 and height 30 give a top of 726.
            LayoutedWidget footerWidget = LayoutHeaderFooter(footer, new RectangleF(left, 0, setup.ClientWidth, setup.PageSize.Height / 2), false);
            float footerTop = setup.PageSize.Height - setup.FooterDistance - footerWidget.Bounds.Height;
            footerWidget.ShiftLocation(0, footerTop - footerWidget.Bounds.Y);
            m_page.NumberOfBehindWidgetsInFooter = m_page.BehindWidgets.Count - m_page.NumberOfBehindWidgetsInHeader;
            // The body starts below the header when the header reaches lower, except when the top
            // margin is negative or the header is empty. For example, margin 72 and header bottom
            // 90 give 90, while margin -72 gives 72.
            float top = Math.Max(Math.Abs(setup.Margins.Top), setup.Margins.Top < 0 || headerWidget.Bounds.Height <= 0 ? 0 : headerWidget.Bounds.Bottom);
            m_bodyBottom = setup.PageSize.Height - Math.Abs(setup.Margins.Bottom);
            if (setup.Margins.Bottom >= 0 && footerWidget.Bounds.Height > 0)
                m_bodyBottom = Math.Min(m_bodyBottom, footerTop);
            m_body = new LayoutedWidget(section, new RectangleF(left, top, setup.ClientWidth, m_bodyBottom - top));
            // The order matters: GroupColumns reads the body as PageWidgets[2].
            m_page.PageWidgets.Add(headerWidget);
            m_page.PageWidgets.Add(footerWidget);
            m_page.PageWidgets.Add(m_body);
            StartColumns(section, top);
        }

        /// <summary>Sets the column rectangles of a section from the given y down to the body bottom.</summary>
        private void StartColumns(WSection section, float top)
        {
            // Columns are placed left to right by width plus space. For example, widths of 200
            // with space 20 put the second column 220 past the first.
            m_columns.Clear();
            float x = m_body.Bounds.X;
            if (section.Columns.Count > 1)
                foreach (Column column in section.Columns)
                {
                    m_columns.Add(new RectangleF(x, top, column.Width, m_bodyBottom - top));
                    x += column.Width + column.Space;
                }
            else
                m_columns.Add(new RectangleF(x, top, section.PageSetup.ClientWidth, m_bodyBottom - top));
            m_column = 0;
            m_y = top;
        }

        /// <summary>The header or footer a page of a section shows, following links to previous sections.</summary>
        internal static HeaderFooter GetHeaderFooter(WSection section, bool isHeader, int pageNumber)
        {
            HeaderFooter header;
            // Only headers are looked up by page number. Footers and unrecorded pages are worked
            // out again as not being a first page.
            if (isHeader && m_pageHeaders != null && m_pageHeaders.TryGetValue(pageNumber, out header))
                return header;
            return GetHeaderFooter(section, isHeader, false, pageNumber);
        }

        private static HeaderFooter GetHeaderFooter(WSection section, bool isHeader, bool isFirstPage, int pageNumber)
        {
            WPageSetup setup = section.PageSetup;
            // A first-page header or footer wins when the section asks for one, then even pages
            // when odd and even differ, else the odd type. The parity comes from the physical page
            // number.
            HeaderFooterType type = isFirstPage && setup.DifferentFirstPage ? (isHeader ? HeaderFooterType.FirstPageHeader : HeaderFooterType.FirstPageFooter)
                : setup.DifferentOddAndEvenPages && pageNumber % 2 == 0 ? (isHeader ? HeaderFooterType.EvenHeader : HeaderFooterType.EvenFooter)
                : isHeader ? HeaderFooterType.OddHeader : HeaderFooterType.OddFooter;
            HeaderFooter result = section.HeadersFooters[type];
            WordDocument doc = section.Document;
            // Walks back through earlier sections while the found header or footer is empty and
            // linked to the previous one.
            for (int i = doc.Sections.IndexOf(section) - 1; i >= 0 && result.ChildEntities.Count == 0 && result.LinkToPrevious; i--)
                result = doc.Sections[i].HeadersFooters[type];
            return result;
        }

        /// <summary>Lays a header or footer out from the top of the given bounds; its height is what it holds.</summary>
        private LayoutedWidget LayoutHeaderFooter(HeaderFooter headerFooter, RectangleF bounds, bool isHeader)
        {
            LayoutedWidget widget = new LayoutedWidget(headerFooter, new RectangleF(bounds.X, bounds.Y, bounds.Width, 0));
            Area area = new Area { X = bounds.X, Width = bounds.Width, Top = bounds.Y, Y = bounds.Y, Bottom = bounds.Bottom, Container = widget };
            LayoutItems(headerFooter.ChildEntities, new BodyPos(), area);
            // An empty header or footer gets height 0, which NewPage uses to ignore it when
            // placing the body.
            widget.Bounds = new RectangleF(bounds.X, bounds.Y, bounds.Width, headerFooter.ChildEntities.Count > 0 ? area.Y - bounds.Y : 0);
            return widget;
        }

        /// <summary>The page number shown on the page being laid out, in the section's number style.</summary>
        private string GetPageNumberText()
        {
            // Page count minus the section's base gives the shown number, which is 0 or less on
            // pages counted before a restart.
            int number = m_pages.Count - m_displayNumberBase;
            PageNumberStyle style = m_section.PageSetup.PageNumberStyle;
            string text;
            switch (style)
            {
                case PageNumberStyle.RomanUpper: case PageNumberStyle.RomanLower: text = WListLevel.ToRoman(number); break;
                case PageNumberStyle.LetterUpper: case PageNumberStyle.LetterLower: text = WListLevel.ToLetter(number); break;
                default: return number.ToString();
            }
            // A page counted from 0 shows nothing in these styles.
            return number < 1 ? string.Empty : style == PageNumberStyle.RomanLower || style == PageNumberStyle.LetterLower ? text.ToLower() : text;
        }

        #region Footnotes and endnotes
        /// <summary>Reserves room for the footnotes a line refers to; false when they do not fit on the page.</summary>
        private bool PlaceFootnotes(List<WFootnote> footnotes, float lineBottom, bool force)
        {
            // A line without footnotes always fits.
            if (footnotes.Count == 0)
                return true;
            float width = m_section.PageSetup.ClientWidth;
            List<LayoutedWidget> widgets = new List<LayoutedWidget>();
            // The 12-point separator height is counted only for the page's first footnotes.
            float height = m_page.FootnoteWidgets.Count == 0 ? 12 : 0;
            foreach (WFootnote footnote in footnotes)
            {
                // Each note is measured in an unbounded area from y 0; its height is the area's
                // final Y.
                LayoutedWidget widget = new LayoutedWidget(footnote.TextBody, new RectangleF(m_body.Bounds.X, 0, width, 0));
                Area area = new Area { X = m_body.Bounds.X, Width = width, Top = 0, Y = 0, Bottom = float.MaxValue, Container = widget };
                LayoutItems(footnote.TextBody.ChildEntities, new BodyPos(), area);
                widget.Bounds = new RectangleF(m_body.Bounds.X, 0, width, area.Y);
                height += area.Y;
                widgets.Add(widget);
            }
            // For example, with bodyBottom 720, 40 already used and 50 needed, a line ending at
            // 640 reaches 730 and is refused unless forced.
            if (!force && lineBottom + m_footnoteHeight + height > m_bodyBottom)
                return false;
            if (m_page.FootnoteWidgets.Count == 0)
                m_page.FootnoteWidgets.Add(CreateSeparator(12));
            foreach (LayoutedWidget widget in widgets)
                m_page.FootnoteWidgets.Add(widget);
            m_footnoteHeight += height;
            // All footnote widgets, including the separator, are stacked again upward from the
            // body bottom so the newest notes sit last.
            float y = m_bodyBottom - m_footnoteHeight;
            foreach (LayoutedWidget widget in m_page.FootnoteWidgets)
            {
                widget.ShiftLocation(0, y - widget.Bounds.Y);
                y += widget.Bounds.Height;
            }
            return true;
        }

        /// <summary>The short line above the notes: a run whose text marks it as the separator.</summary>
        private LayoutedWidget CreateSeparator(float height)
        {
            WTextRange separator = new WTextRange(m_doc) { Text = "\u0003" };
            // The separator is 144 points wide with the given height.
            separator.m_layoutInfo = new LayoutInfo { Size = new SizeF(144, height) };
            return new LayoutedWidget(separator, new RectangleF(m_body.Bounds.X, 0, 144, height));
        }

        /// <summary>Lays the endnotes out after the document's last text, as notes of the pages they fall on.</summary>
        private void LayoutEndnotes(WSection section)
        {
            LayoutedWidget body = m_body;
            List<LayoutedWidget> separator = new List<LayoutedWidget> { CreateSeparator(12) };
            // Moves the separator from the body's left edge at y 0 to the current column at m_y.
            separator[0].ShiftLocation(m_columns[m_column].X - m_body.Bounds.X, m_y);
            m_page.EndnoteWidgets.Add(separator[0]);
            m_y += 12;
            foreach (WFootnote endnote in m_endnotes)
            {
                BodyPos pos = new BodyPos();
                while (true)
                {
                    // Each endnote fills the current column from m_y. When it does not finish, it
                    // resumes from pos in the next column or on a new page, and later widgets go
                    // to that page's endnote list.
                    LayoutedWidget widget = new LayoutedWidget(endnote.TextBody, new RectangleF(m_columns[m_column].X, m_y, m_columns[m_column].Width, 0));
                    Area area = new Area { X = m_columns[m_column].X, Width = m_columns[m_column].Width, Top = m_columns[m_column].Y, Y = m_y, Bottom = m_bodyBottom - m_footnoteHeight, Container = widget, IsBody = true };
                    pos = LayoutItems(endnote.TextBody.ChildEntities, pos, area);
                    widget.Bounds = new RectangleF(widget.Bounds.X, widget.Bounds.Y, widget.Bounds.Width, area.Y - widget.Bounds.Y);
                    m_page.EndnoteWidgets.Add(widget);
                    m_y = area.Y;
                    if (pos == null)
                        break;
                    if (m_column + 1 < m_columns.Count) { m_column++; m_y = m_columns[m_column].Y; }
                    else NewPage(section);
                }
            }
        }
        #endregion

        /// <summary>Groups a page body's items into one widget per section and column (the drawing finds an item's column
        /// from the section widget above it) and marks the last item of each as the last in the page.</summary>
        private static void GroupColumns(Page page)
        {
            // Index 2 is the body, by the order NewPage adds the widgets.
            LayoutedWidget body = page.PageWidgets[2];
            List<LayoutedWidget> items = new List<LayoutedWidget>(body.ChildWidgets);
            body.ChildWidgets.Clear();
            LayoutedWidget column = null;
            int columnIndex = -1;
            foreach (LayoutedWidget item in items)
            {
                // Split parts are traced to their real container to find the owning section; the
                // page's section is the fallback.
                IWidget widget = item.Widget is SplitWidgetContainer ? (item.Widget as SplitWidgetContainer).RealWidgetContainer : item.Widget;
                WSection section = (widget as Entity)?.GetOwnerSection(widget as Entity) as WSection ?? page.DocSection;
                float x = body.Bounds.X, columnX = x, columnWidth = body.Bounds.Width;
                int index = 0;
                // An item belongs to the first column whose right edge plus half its gap lies past
                // the item's X, and the last column takes the rest. For example, with columns 200
                // wide and 20 apart from x 72, an item at 300 fails 300 < 282 and lands in column
                // 1 at x 292.
                for (int c = 0; c < section.Columns.Count; c++, index++)
                {
                    columnX = x; columnWidth = section.Columns[c].Width;
                    if (item.Bounds.X < x + section.Columns[c].Width + section.Columns[c].Space / 2 || c == section.Columns.Count - 1)
                        break;
                    x += section.Columns[c].Width + section.Columns[c].Space;
                }
                // A new group starts whenever the section or the column changes, and the previous
                // group's last item is marked as last in the page.
                if (column == null || column.Widget != section || index != columnIndex)
                {
                    if (column != null) column.ChildWidgets[column.ChildWidgets.Count - 1].IsLastItemInPage = true;
                    column = new LayoutedWidget(section, new RectangleF(columnX, item.Bounds.Y, columnWidth, 0));
                    columnIndex = index;
                    body.AddChild(column);
                }
                column.AddChild(item);
                // The group grows to cover each added item vertically; its X and width stay those
                // of the column.
                column.Bounds = RectangleF.FromLTRB(column.Bounds.X, Math.Min(column.Bounds.Y, item.Bounds.Y), column.Bounds.Right, Math.Max(column.Bounds.Bottom, item.Bounds.Bottom));
            }
            if (column != null)
                column.ChildWidgets[column.ChildWidgets.Count - 1].IsLastItemInPage = true;
        }
    }
}
