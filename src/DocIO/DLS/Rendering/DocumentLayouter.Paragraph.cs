/*
 * Lays out paragraphs as lines inside an area and returns where a paragraph resumes (a ParaPos) or
 * null once all of it is placed. LayoutParagraph walks the paragraph line by line. For each line
 * it finds room beside floating objects, calls BuildLine to fit the flattened items from
 * GetParagraphItems, and calls ComputeLineHeight for the line's height. It then checks the area's
 * bottom and the footnotes, and turns the line into widgets with PlaceLine, which aligns,
 * justifies and reorders bidirectional text. State is shared across calls: the item lists cached
 * per paragraph, the pending break, the label y and line end stored per widget, and footnote
 * numbers that stay fixed once given. Many steps also write layout info onto the items themselves
 * (skip flags, tab widths, sizes), which later steps read back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Layouting;
using Syncfusion.Office;

namespace Syncfusion.DocIO.DLS.Rendering
{
    using TabJustification = Syncfusion.Layouting.TabJustification;
    using Bidi = Syncfusion.Pdf.Graphics.Bidi;

    /// <summary>Paragraphs: breaking into lines, tabs, alignment, spacing, lists, borders.</summary>
    internal partial class DocumentLayouter
    {
        /// <summary>Where a paragraph goes on: the item and the character offset in it.</summary>
        private class ParaPos
        {
            /// <summary>
            /// Item indexes the flattened list from GetParagraphItems, so a position stays valid
            /// only while that cached list is used; Offset counts characters of the item's display
            /// text and is zero for items that are not text.
            /// </summary>
            internal int Item, Offset;
            /// <summary>False for a paragraph that has not been started (moved on whole).</summary>
            internal bool Started = true;
        }

        /// <summary>A piece of a line: an item (or part of a text item) with its size.</summary>
        private class Piece
        {
            internal Entity Item;
            /// <summary>
            /// Start and Length select the piece's characters in the run's display text; Length
            /// keeps -1 only for pieces built without text.
            /// </summary>
            internal int Start, Length = -1;
            /// <summary>
            /// Null for every piece that is not text; much of the code tells text pieces from
            /// others by this field alone.
            /// </summary>
            internal string Text;
            internal float Width, Height, Ascent;
            /// <summary>
            /// The stop a tab piece runs to; null for other pieces and for a tab turned into a
            /// zero-width piece because no stop fit.
            /// </summary>
            internal TabsLayoutInfo.LayoutTab Tab;
            /// <summary>
            /// The justification of the last tab before this piece on the line, or Left when no tab
            /// came before it.
            /// </summary>
            internal TabJustification PrevTab;
            /// <summary>
            /// For page and page-count fields, the number text that was measured for the piece.
            /// </summary>
            internal string TextTag;
            /// <summary>
            /// A widget laid out ahead of time (text box, shape, math); PlaceLine moves its
            /// children into the item's widget.
            /// </summary>
            internal LayoutedWidget Widget;
            /// <summary>
            /// Set by SplitPiece on the last part of the line's last text piece, so that its
            /// trailing spaces get no share of the justification space.
            /// </summary>
            internal bool IsLineEnd;
            /// <summary>Deleted text shown in a balloon: an empty mark in the line.</summary>
            internal bool IsDeletion;
            /// <summary>The bidirectional level (odd for right-to-left).</summary>
            internal int Level;
        }

        /// <summary>
        /// One line as BuildLine breaks it. EndItem and EndOffset are where the next line starts,
        /// Width is the sum of the piece widths, and Ascent and Descent are filled in by
        /// ComputeLineHeight.
        /// </summary>
        private class Line
        {
            internal readonly List<Piece> Pieces = new List<Piece>();
            internal int EndItem, EndOffset;
            /// <summary>
            /// The break item that ended the line, or null when the line ended because the width
            /// ran out or the items did.
            /// </summary>
            internal BreakType? Break;
            /// <summary>
            /// True when nothing visible follows the line; a line or text-wrapping break never sets
            /// it.
            /// </summary>
            internal bool EndsParagraph;
            internal float Width, Ascent, Descent;
            /// <summary>True when the first word or object does not fit the width (it is broken or runs over).</summary>
            internal bool IsForced;
        }

        /// <summary>
        /// Set when a paragraph asks for a page break before it, or when a body line ends in a page
        /// or column break; LayoutParagraph clears it whenever it throws all of a paragraph's lines
        /// away.
        /// </summary>
        private BreakType? m_pendingBreak;
        /// <summary>
        /// Caches each paragraph's flattened item list, so that ParaPos indexes mean the same items
        /// on every call and skip flags are worked out once.
        /// </summary>
        private readonly Dictionary<WParagraph, List<Entity>> m_paraItems = new Dictionary<WParagraph, List<Entity>>();
        /// <summary>
        /// The top of the list label for each paragraph widget that shows one, worked out so that
        /// the label shares the first line's baseline; SetListPositions reads these values.
        /// </summary>
        private readonly Dictionary<LayoutedWidget, float> m_listY = new Dictionary<LayoutedWidget, float>();

        /// <summary>Lays a paragraph out from start; returns where it goes on, or null when it is done.</summary>
        private ParaPos LayoutParagraph(WParagraph paragraph, ParaPos start, Area area)
        {
            WParagraphFormat format = paragraph.ParagraphFormat;
            List<Entity> items = GetParagraphItems(paragraph);
            // A null start, or one that is not Started, means nothing of the paragraph is placed
            // yet, so spacing before, the top border, floats and page-break-before apply.
            bool isFirstPiece = start == null || !start.Started;
            // At the top of an area the first line is placed even when it does not fit, since
            // moving it on would meet the same problem again.
            bool forced = area.IsAtTop;
            // Page break before counts only in body text outside cells and when the area is not
            // already at its top; the paragraph is handed back unstarted with the break pending.
            if (isFirstPiece && format.PageBreakBefore && area.IsBody && !forced && !paragraph.IsInCell)
            {
                m_pendingBreak = BreakType.PageBreak;
                return new ParaPos { Started = false };
            }
            if (isFirstPiece)
                start = new ParaPos();
            // CreateParagraphInfo also stores the info on the paragraph's m_layoutInfo.
            ParagraphLayoutInfo info = CreateParagraphInfo(paragraph, area);
            info.IsFirstItemInPage = area.IsAtTop;
            float y0 = area.Y;
            float y = y0;
            // Taken before anything changes, so that Restore can put the area back when no line is
            // kept.
            Snapshot snapshot = TakeSnapshot(area);
            Borders borders = format.Borders;
            // Paragraphs that share a border box with their neighbour leave out the top or bottom
            // border between them; a horizontal border is drawn only towards a previous paragraph
            // in the same box.
            bool sameAsPrevious = IsSameBorders(paragraph.PreviousSibling as WParagraph, paragraph);
            bool sameAsNext = IsSameBorders(paragraph, paragraph.NextSibling as WParagraph);
            info.SkipTopBorder = sameAsPrevious || borders.Top.BorderType == BorderStyle.None;
            info.SkipBottomBorder = sameAsNext || borders.Bottom.BorderType == BorderStyle.None;
            info.SkipHorizonatalBorder = !sameAsPrevious || borders.Horizontal.BorderType == BorderStyle.None;
            info.SkipLeftBorder = borders.Left.BorderType == BorderStyle.None;
            info.SkipRightBorder = borders.Right.BorderType == BorderStyle.None;
            // Only the paragraph's first piece gets spacing before and the top (or between)
            // border; a continuation starts at the area's y.
            if (isFirstPiece)
            {
                y += info.Margins.Top;
                if (!info.SkipTopBorder)
                    y += borders.Top.GetLineWidthValue() + borders.Top.Space;
                else if (!info.SkipHorizonatalBorder)
                    y += borders.Horizontal.GetLineWidthValue() + borders.Horizontal.Space;
                // Floating items are laid out from the y below spacing and border, before any
                // line, so that lines can wrap around them.
                LayoutFloatingItems(paragraph, items, area, y);
            }
            // A continuation is represented by a split container that starts at the item where it
            // resumes (null when past the last item).
            IWidget widget = isFirstPiece ? (IWidget)paragraph : new SplitWidgetContainer(paragraph, items.Count > start.Item ? items[start.Item] : null, start.Item);
            // The height stays zero until FinishParagraph sets it from the final bottom.
            LayoutedWidget paraWidget = new LayoutedWidget(widget, new RectangleF(area.X + info.Margins.Left, y0, area.Width, 0));
            // Floats are taken once, with the first piece, and hung on its first line's widget.
            List<LayoutedWidget> floats = isFirstPiece ? TakeParagraphFloats() : new List<LayoutedWidget>();
            // pos moves on line by line, while start stays unchanged so it can be handed back when
            // no line is kept.
            ParaPos pos = new ParaPos { Item = start.Item, Offset = start.Offset };
            int lineCount = 0;
            bool firstLine = isFirstPiece;
            // The bottom border's width and space count only towards the paragraph's last line.
            float bottomBorder = info.SkipBottomBorder ? 0 : borders.Bottom.GetLineWidthValue() + borders.Bottom.Space;
            // Beside a float that text wraps on both sides of, a row holds a line in each gap; from is the end of the row's last one.
            float rowTop = y, from = float.NaN;
            while (true)
            {
                // The first-line indent (negative for a hanging indent) applies only to the
                // paragraph's own first line and never to the first line of a continuation.
                float indent = firstLine ? info.FirstLineIndent : 0;
                float lineLeft = area.X + info.Margins.Left + indent, lineRight = area.Right - info.Margins.Right;
                float listWidth = 0;
                // The list label sits on the first line only; its width, worked out from lineLeft,
                // pushes the text start to the right.
                if (firstLine && !string.IsNullOrEmpty(info.ListValue))
                    listWidth = GetListTab(paragraph, info, area, lineLeft);
                Line line = null;
                float textLeft = lineLeft + listWidth, lineHeight = 0, extra = 0;
                // A right-to-left paragraph's indents and list label are at the right.
                if (format.Bidi)
                {
                    // Mirrored: the right indent moves the text start and the left indent,
                    // first-line indent and label come off the right edge.
                    textLeft = area.X + info.Margins.Right;
                    lineRight = area.Right - info.Margins.Left - indent - listWidth;
                }
                List<RectangleF> intersecting = new List<RectangleF>();
                // A NaN from starts a new row at y; otherwise the line looks for the next gap in
                // the same row, at rowTop.
                float top = float.IsNaN(from) ? y : rowTop;
                // Each attempt either moves the line down, moves it to the next gap in the row, or
                // accepts it; twenty attempts at most.
                for (int attempt = 0; attempt < 20; attempt++)
                {
                    float left = textLeft, right = lineRight;
                    // Before a line is built, the paragraph mark's font height stands in for the
                    // line; later attempts use the height of the last built line.
                    float probeHeight = line == null ? GetFontHeight(paragraph.BreakCharacterFormat) : lineHeight;
                    intersecting.Clear();
                    // left and right narrow to the free gap beside floats; a result below top
                    // means the line has no room at top and must move down.
                    float below = FitBesideFloats(top, probeHeight, format.Bidi, from, ref left, ref right, intersecting);
                    if (below > top)
                    {
                        // Below the float, or (a row with no gap left) below the row.
                        if (float.IsNaN(from) || y <= top) y = below;
                        top = y;
                        from = float.NaN;
                        continue;
                    }
                    // The gap width is clamped at zero, so a gap with right left of left gives an
                    // empty width rather than a negative one.
                    line = BuildLine(paragraph, items, pos, left, Math.Max(0, right - left), area, firstLine);
                    ComputeLineHeight(paragraph, line, out lineHeight, out extra);
                    // A word or object that does not fit a gap beside a float leaves the gap for the next one.
                    if (line.IsForced && right - left < lineRight - textLeft - 0.01f)
                    {
                        from = format.Bidi ? left : right;
                        continue;
                    }
                    // The gap was found with a probe height; the line is accepted only if its real
                    // height finds the same gap and no push below. For example, a 12 pt probe can
                    // fit above a float that a 20 pt line would reach, so the loop tries again
                    // with the real height.
                    float l2 = textLeft, r2 = lineRight;
                    if (FitBesideFloats(top, lineHeight, format.Bidi, from, ref l2, ref r2, new List<RectangleF>()) <= top && Math.Abs(l2 - left) < 0.01f && Math.Abs(r2 - right) < 0.01f)
                    {
                        textLeft = left; lineRight = right;
                        break;
                    }
                }
                bool isLast = line.EndsParagraph;
                // The last line must also leave room for the bottom border.
                float needed = top + lineHeight + (isLast ? bottomBorder : 0);
                bool mustPlace = forced && lineCount == 0;
                if (needed > area.Bottom + 0.01f && !mustPlace)
                    break;
                // Footnotes whose marks the line holds must fit at the page foot; when they do
                // not, the line moves on, unless it must be placed.
                if (area.IsBody && !PlaceFootnotes(GetFootnotes(line), top + lineHeight, mustPlace))
                    break;
                if (area.IsBody)
                    area.Bottom = Math.Min(area.Bottom, m_bodyBottom - m_footnoteHeight);
                // Only the first line of the paragraph's first piece is owned by the paragraph
                // itself; every other line gets a split container from its start position.
                LayoutedWidget lineWidget = PlaceLine(paragraph, info, line, pos, firstLine, textLeft, lineRight, top, lineHeight, extra, isFirstPiece && lineCount == 0 ? paragraph : null);
                lineWidget.IntersectingBounds.AddRange(intersecting);
                paraWidget.AddChild(lineWidget);
                if (lineCount == 0)
                    foreach (LayoutedWidget floating in floats)
                        lineWidget.AddChild(floating);
                if (firstLine && !string.IsNullOrEmpty(info.ListValue))
                    m_listY[paraWidget] = top + extra + line.Ascent - GetListAscent(info);
                lineCount++;
                // Lines in one row share a top, so y keeps the lowest bottom reached so far.
                y = Math.Max(y, top + lineHeight);
                rowTop = top;
                // After a line or text-wrapping break the next line starts a new row; otherwise it
                // looks for a gap past this line's far edge (the right edge, or the left one for
                // right to left).
                from = line.Break == BreakType.LineBreak || line.Break == BreakType.TextWrappingBreak ? float.NaN : format.Bidi ? textLeft : lineRight;
                pos = new ParaPos { Item = line.EndItem, Offset = line.EndOffset };
                firstLine = false;
                // A page or column break in body text outside a cell stops the paragraph here;
                // when only zero-width items follow, the paragraph counts as done, otherwise it is
                // closed as split and its remainder is handed back.
                if (line.Break != null && line.Break != BreakType.LineBreak && line.Break != BreakType.TextWrappingBreak && area.IsBody && !paragraph.IsInCell)
                {
                    m_pendingBreak = line.Break;
                    if (!HasVisibleItem(items, pos.Item))
                        break;
                    FinishParagraph(paragraph, info, paraWidget, area, y, true);
                    return pos;
                }
                if (isLast)
                    break;
            }
            // Done means at least one line is kept and either a break is pending, the items are
            // used up, or only zero-width items remain.
            bool done = lineCount > 0 && (m_pendingBreak != null || pos.Item >= items.Count || !HasVisibleItem(items, pos.Item));
            if (!done && lineCount > 0 && !forced && format.WidowControl && area.IsBody)
            {
                // Widow and orphan control: a lone first line moves on with the rest; a lone last line takes one more with it.
                if (isFirstPiece && lineCount == 1 && !(area.IsAtTop))
                    lineCount = 0;
                else if (lineCount > 1 && IsOneLineLeft(paragraph, items, pos, area, info))
                {
                    paraWidget.ChildWidgets.RemoveAt(paraWidget.ChildWidgets.Count - 1);
                    LayoutedWidget last = paraWidget.ChildWidgets[paraWidget.ChildWidgets.Count - 1];
                    y = last.Bounds.Bottom;
                    pos = GetLineEnd(last, items);
                }
            }
            // Keep lines together: a paragraph that starts here and cannot finish in this area
            // moves on whole, unless the area is at its top.
            if (!done && isFirstPiece && format.Keep && !forced && area.IsBody && !paragraph.IsInCell)
                lineCount = 0;
            if (lineCount == 0)
            {
                // Nothing is kept: the area goes back to its snapshot, the pending break is
                // dropped, and a first piece returns unstarted while a continuation returns its
                // unchanged start.
                Restore(area, snapshot);
                m_pendingBreak = null;
                return isFirstPiece ? new ParaPos { Started = false } : start;
            }
            // In a cell the paragraph holds its spacing after (the cell's content height and alignment count it).
            float after = done && paragraph.IsInCell ? info.Margins.Bottom : 0;
            // The bottom border is added only when the paragraph ends here; a split piece is
            // tagged as split.
            FinishParagraph(paragraph, info, paraWidget, area, y + (done ? bottomBorder : 0) + after, !done);
            if (done)
            {
                // Outside a cell the spacing after is added below the widget; inside a cell it is
                // already part of the widget's height, so the two cancel out.
                area.Y += info.Margins.Bottom - after;
                return null;
            }
            return pos;
        }

        /// <summary>Sets the paragraph widget's height, adds it to the area and moves the area's y below it.</summary>
        private void FinishParagraph(WParagraph paragraph, ParagraphLayoutInfo info, LayoutedWidget paraWidget, Area area, float bottom, bool isSplit)
        {
            // The height runs from the widget's top down to the given bottom.
            paraWidget.Bounds = new RectangleF(paraWidget.Bounds.X, paraWidget.Bounds.Y, paraWidget.Bounds.Width, bottom - paraWidget.Bounds.Y);
            if (isSplit)
                paraWidget.TextTag = "Splitted";
            // IsFirstLine is true when the widget holds a single line.
            info.IsFirstLine = paraWidget.ChildWidgets.Count == 1;
            area.Container.AddChild(paraWidget);
            area.Y = bottom;
        }

        /// <summary>The line end stored with a placed line (for moving one more line on).</summary>
        private ParaPos GetLineEnd(LayoutedWidget line, List<Entity> items)
        {
            ParaPos pos;
            // A line that PlaceLine did not record gives a position past the last item.
            return m_lineEnds.TryGetValue(line, out pos) ? pos : new ParaPos { Item = items.Count };
        }

        /// <summary>
        /// Filled by PlaceLine with each line widget's end position; LayoutParagraph uses it when
        /// it takes a line back.
        /// </summary>
        private readonly Dictionary<LayoutedWidget, ParaPos> m_lineEnds = new Dictionary<LayoutedWidget, ParaPos>();

        /// <summary>True when what is left of the paragraph makes one line.</summary>
        private bool IsOneLineLeft(WParagraph paragraph, List<Entity> items, ParaPos pos, Area area, ParagraphLayoutInfo info)
        {
            // Builds a trial line over the full width between the indents, with no first-line
            // indent, label or floats, and places nothing.
            float left = area.X + info.Margins.Left, right = area.Right - info.Margins.Right;
            return BuildLine(paragraph, items, pos, left, right - left, area, false).EndsParagraph;
        }

        private static bool HasVisibleItem(List<Entity> items, int from)
        {
            // Scans from the given index to the end; an index at or beyond the end finds nothing
            // and returns false.
            for (int i = from; i < items.Count; i++)
                if (!IsZeroWidthItem(items[i])) return true;
            return false;
        }

        /// <summary>
        /// Bookmark, field-mark, editable-range and comment-mark items take no room, and neither do
        /// items already marked as skipped.
        /// </summary>
        private static bool IsZeroWidthItem(Entity item)
            => item is BookmarkStart || item is BookmarkEnd || item is WFieldMark || item is EditableRangeStart || item is EditableRangeEnd || item is WCommentMark
            || item.m_layoutInfo != null && item.m_layoutInfo.IsSkip;

        /// <summary>The paragraph's items in order, with inline content controls opened up; hidden text and field codes are marked skipped.</summary>
        private List<Entity> GetParagraphItems(WParagraph paragraph)
        {
            // A paragraph's list is built once; later calls return the same list, skip flags
            // included.
            List<Entity> items;
            if (m_paraItems.TryGetValue(paragraph, out items))
                return items;
            items = new List<Entity>();
            AddItems(paragraph.ChildEntities, items);
            // skipTo is the last index of the field code being skipped; every item up to it is
            // skipped.
            int skipTo = -1;
            for (int i = 0; i < items.Count; i++)
            {
                Entity item = items[i];
                bool skip = i <= skipTo;
                WField field = item as WField;
                // A field that is not itself inside a skipped span skips its code up to its
                // separator. A computed field also skips its stored result, up to its end mark,
                // because CreateInlinePiece measures that field's text itself.
                if (!skip && field != null)
                {
                    bool isComputed = field.FieldType == FieldType.FieldPage || field.FieldType == FieldType.FieldNumPages || field.FieldType == FieldType.FieldSectionPages || field.FieldType == FieldType.FieldExpression;
                    skipTo = FindFieldMark(items, i, isComputed);
                }
                else if (!skip && item is WTextRange && (item as WTextRange).CharacterFormat.Hidden)
                    skip = true;
                // Skipped items get a fresh LayoutInfo marked IsSkip, math gets a fresh
                // LayoutInfo, and every other item's layout info is cleared to null.
                item.m_layoutInfo = skip || item is WMath ? new LayoutInfo { IsSkip = skip } : null;
            }
            m_paraItems[paragraph] = items;
            return items;
        }

        /// <summary>The index of the mark that ends a field's code (its separator, or its end when it has none or
        /// when the result is computed here); nested fields in the code are passed over.</summary>
        private static int FindFieldMark(List<Entity> items, int fieldIndex, bool toEnd)
        {
            // depth counts nested fields opened inside the code. For example, with field A, field
            // B, B's separator, B's end and A's separator, B raises depth to 1; B's separator is
            // passed over and B's end brings depth back to 0, so A's separator is returned.
            int depth = 0;
            for (int i = fieldIndex + 1; i < items.Count; i++)
            {
                WFieldMark mark = items[i] as WFieldMark;
                if (items[i] is WField)
                    depth++;
                else if (mark != null && mark.Type == FieldMarkType.FieldEnd && depth > 0)
                    depth--;
                else if (mark != null && depth == 0 && (mark.Type == FieldMarkType.FieldEnd || !toEnd))
                    return i;
            }
            // With no matching mark, everything up to the last item is skipped.
            return items.Count - 1;
        }

        /// <summary>
        /// Inline content controls are opened recursively, so their items, nested controls
        /// included, join the list in document order.
        /// </summary>
        private static void AddItems(EntityCollection collection, List<Entity> items)
        {
            foreach (Entity item in collection)
            {
                if (item is InlineContentControl)
                    AddItems((item as InlineContentControl).ParagraphItems, items);
                else
                    items.Add(item);
            }
        }

        /// <summary>The paragraph's layout info: indents, spacings, border paddings and its list label.</summary>
        private ParagraphLayoutInfo CreateParagraphInfo(WParagraph paragraph, Area area)
        {
            WParagraphFormat format = paragraph.ParagraphFormat;
            ParagraphLayoutInfo info = new ParagraphLayoutInfo();
            info.Margins.Left = format.LeftIndent;
            info.Margins.Right = format.RightIndent;
            info.FirstLineIndent = format.FirstLineIndent;
            WParagraph previous = paragraph.PreviousSibling as WParagraph;
            // Contextual spacing drops spacing before when the previous paragraph has the same
            // style name.
            bool contextual = format.ContextualSpacing && previous != null && previous.StyleName == paragraph.StyleName;
            // Auto spacing is 14 pt; HTML rules (unless the document turns them off) leave it out at the top and foot of a
            // cell and before a paragraph that follows auto spacing after.
            bool html = !m_doc.DOP.Dop2000.Copts.DontUseHTMLParagraphAutoSpacing;
            // For example, auto spacing before in a cell's first paragraph gives 0 under HTML
            // rules, and 14 when the document turns those rules off.
            info.TopMargin = format.SpaceBeforeAuto && !(html && (paragraph.IsInCell && paragraph.PreviousSibling == null || previous != null && previous.ParagraphFormat.SpaceAfterAuto)) ? 14 : 0;
            info.BottomMargin = format.SpaceAfterAuto && !(html && paragraph.IsInCell && paragraph.NextSibling == null) ? 14 : 0;
            info.Margins.Top = contextual ? 0 : format.SpaceBeforeAuto ? info.TopMargin : format.BeforeSpacing;
            WParagraph next = paragraph.NextSibling as WParagraph;
            // Spacing after is dropped the same way when the next paragraph has the same style
            // name and contextual spacing is on.
            info.Margins.Bottom = format.ContextualSpacing && next != null && next.StyleName == paragraph.StyleName ? 0 : format.SpaceAfterAuto ? info.BottomMargin : format.AfterSpacing;
            Borders borders = format.Borders;
            // Left and right border widths plus their spaces are stored as negative paddings.
            if (borders.Left.BorderType != BorderStyle.None)
                info.Paddings.Left = -(borders.Left.Space + borders.Left.GetLineWidthValue());
            if (borders.Right.BorderType != BorderStyle.None)
                info.Paddings.Right = -(borders.Right.Space + borders.Right.GetLineWidthValue());
            // The font of the paragraph mark serves as the paragraph's font.
            info.Font = new LayoutFont(paragraph.BreakCharacterFormat.GetFontToRender(FontScriptType.English));
            SetListInfo(paragraph, info);
            // Stored on the paragraph, where SetListPositions later adds the label positions.
            paragraph.m_layoutInfo = info;
            return info;
        }

        /// <summary>True when two paragraphs share one border box (same borders and indents).</summary>
        private static bool IsSameBorders(WParagraph first, WParagraph second)
        {
            // False when either paragraph is missing or the first one has no borders at all.
            if (first == null || second == null || first.ParagraphFormat.Borders.NoBorder)
                return false;
            return first.IsAdjacentParagraphHaveSameBorders(second, first.ParagraphFormat.LeftIndent);
        }

        #region Lines
        /// <summary>Breaks one line from pos: fits items into width, splitting text at spaces.</summary>
        private Line BuildLine(WParagraph paragraph, List<Entity> items, ParaPos pos, float lineX, float width, Area area, bool firstLine)
        {
            // Tab stops are measured from the column's start edge: the right one in a right-to-left line, mirrored here.
            float columnX = paragraph.ParagraphFormat.Bidi ? lineX + lineX + width - area.Right : area.X;
            Line line = new Line();
            // x is the width taken so far, measured from lineX.
            float x = 0;
            int item = pos.Item, offset = pos.Offset;
            // The last break opportunity: how many pieces to keep, the item and offset to resume
            // at, and x there; breakPieces stays -1 until one is found.
            int breakPieces = -1, breakItem = 0, breakOffset = 0;
            float breakX = 0;
            // A right, centred or decimal tab whose width can only be settled once the text after
            // it is known.
            Piece pendingTab = null;
            float pendingTabStart = 0;
            TabJustification prevTab = TabJustification.Left;
            while (item < items.Count)
            {
                Entity entity = items[item];
                // Text after a right, centre or decimal tab first takes up the tab's own room.
                float used = x - (pendingTab != null ? pendingTab.Width : 0);
                // Skipped and floating items take no room on the line.
                if (entity.m_layoutInfo != null && entity.m_layoutInfo.IsSkip || IsFloating(entity))
                {
                    item++; offset = 0;
                    continue;
                }
                if (IsBalloonDeletion(entity))
                {
                    // A deletion shown in a balloon leaves a mark of no size in the line.
                    line.Pieces.Add(new Piece { Item = entity, IsDeletion = true });
                    item++; offset = 0;
                    continue;
                }
                Break breakItemEntity = entity as Break;
                if (breakItemEntity != null)
                {
                    // A break is a zero-width piece with its font's height; it ends the line and
                    // records its type.
                    line.Pieces.Add(CreatePiece(entity, 0, GetFontHeight(breakItemEntity.CharacterFormat), GetFontAscent(breakItemEntity.CharacterFormat)));
                    item++; offset = 0;
                    line.Break = breakItemEntity.BreakType;
                    break;
                }
                WTextRange range = entity as WTextRange;
                if (range != null && !(entity is WField) && range.Text == "\t")
                {
                    // A new tab ends the text segment of any pending tab, so that tab is settled
                    // first.
                    FinishPendingTab(line, pendingTab, pendingTabStart, ref x);
                    Piece tab = CreateTab(paragraph, range, lineX + x, columnX, lineX + width, firstLine);
                    // No stop within the line: the line breaks before the tab, unless the tab is
                    // the line's first piece, in which case it becomes a zero-width piece.
                    if (tab == null)
                    {
                        if (line.Pieces.Count > 0) break;
                        tab = CreatePiece(range, 0, GetFontHeight(range.CharacterFormat), GetFontAscent(range.CharacterFormat));
                    }
                    tab.PrevTab = prevTab;
                    line.Pieces.Add(tab);
                    x += tab.Width;
                    prevTab = tab.Tab != null ? tab.Tab.Justification : TabJustification.Left;
                    if (tab.Tab != null && tab.Tab.Justification != TabJustification.Left)
                    {
                        pendingTab = tab;
                        pendingTabStart = x;
                    }
                    else
                        pendingTab = null;
                    // A tab is always a break opportunity: the next line may start right after it.
                    breakPieces = line.Pieces.Count; breakItem = item + 1; breakOffset = 0; breakX = x;
                    item++; offset = 0;
                    continue;
                }
                // Fields, check boxes and drop-downs are handled as inline objects, not as text.
                if (range != null && !(entity is WField) && !(entity is WCheckBox) && !(entity is WDropDownFormField))
                {
                    string text = GetDisplayText(range);
                    // An empty run, or one already used up, is passed over.
                    if (offset >= text.Length)
                    {
                        item++; offset = 0;
                        continue;
                    }
                    string rest = text.Substring(offset);
                    float height = GetFontHeight(range.CharacterFormat), ascent = GetFontAscent(range.CharacterFormat);
                    float restWidth = MeasureText(range, rest);
                    // The rest fits when its width without trailing spaces fits, with a 0.05
                    // tolerance; the spaces may hang past the edge.
                    if (used + MeasureText(range, rest.TrimEnd(' ')) <= width + 0.05f)
                    {
                        Piece piece = CreateTextPiece(range, text, offset, rest.Length, restWidth, height, ascent, prevTab);
                        line.Pieces.Add(piece);
                        x += restWidth;
                        // The last space in the piece is a break opportunity; when that space is
                        // the run's last character, the line resumes at the next item.
                        int lastSpace = rest.LastIndexOf(' ');
                        if (lastSpace >= 0)
                        {
                            breakPieces = line.Pieces.Count; breakItem = item; breakOffset = offset + lastSpace + 1; breakX = x;
                            if (breakOffset >= text.Length) { breakItem = item + 1; breakOffset = 0; }
                        }
                        item++; offset = 0;
                        continue;
                    }
                    // FitText counts whole words up to the room left after the text already on the
                    // line.
                    int fit = FitText(range, rest, width - used, width);
                    // When not even one word fits on an empty line, the word is cut by characters,
                    // keeping at least one, and the line is marked forced.
                    if (fit <= 0 && line.Pieces.Count == 0)
                    {
                        fit = Math.Max(1, FitChars(range, rest, width - x));
                        line.IsForced = true;
                    }
                    // Part of the run fits: that part ends the line, and the next line resumes
                    // inside the run.
                    if (fit > 0)
                    {
                        string part = rest.Substring(0, fit);
                        line.Pieces.Add(CreateTextPiece(range, text, offset, fit, MeasureText(range, part), height, ascent, prevTab));
                        offset += fit;
                        if (offset >= text.Length) { item++; offset = 0; }
                        break;
                    }
                    // Nothing of the run fits: the line is cut back to its last break opportunity;
                    // with none, it ends before this run.
                    if (breakPieces > 0 && breakPieces <= line.Pieces.Count)
                    {
                        TruncateLine(line, breakPieces, breakItem, breakOffset, items);
                        item = breakItem; offset = breakOffset; x = breakX;
                    }
                    break;
                }
                Piece inline = CreateInlinePiece(entity, paragraph);
                // Display math takes at least the whole line width.
                if (entity is WMath && (entity as WMath).IsDisplay)
                    inline.Width = Math.Max(inline.Width, width);
                // An object that would overflow a non-empty line goes to the next line, or the
                // line is cut back when a break opportunity lies before its last piece; zero-width
                // objects never break a line.
                if (used + inline.Width > width + 0.05f && line.Pieces.Count > 0 && inline.Width > 0)
                {
                    if (breakPieces > 0 && breakPieces < line.Pieces.Count)
                    {
                        TruncateLine(line, breakPieces, breakItem, breakOffset, items);
                        item = breakItem; offset = breakOffset;
                    }
                    break;
                }
                inline.PrevTab = prevTab;
                // An object that overflows an empty line is placed all the same, and the line is
                // marked forced.
                line.IsForced |= used + inline.Width > width + 0.05f;
                line.Pieces.Add(inline);
                x += inline.Width;
                if (inline.Width > 0)
                {
                    // An object with width is a break opportunity after itself.
                    breakPieces = line.Pieces.Count; breakItem = item + 1; breakOffset = 0; breakX = x;
                }
                item++; offset = 0;
            }
            // A right, centred or decimal tab still pending at the line end is settled against the
            // text that followed it.
            FinishPendingTab(line, pendingTab, pendingTabStart, ref x);
            line.EndItem = item;
            line.EndOffset = offset;
            // The line ends the paragraph when nothing visible follows it; line and text-wrapping
            // breaks are then excluded.
            line.EndsParagraph = line.Break == null && !HasVisibleItem(items, item) || line.Break != null && !HasVisibleItem(items, item);
            if (line.Break == BreakType.LineBreak || line.Break == BreakType.TextWrappingBreak)
                line.EndsParagraph = false;
            line.Width = 0;
            foreach (Piece piece in line.Pieces)
                line.Width += piece.Width;
            return line;
        }

        /// <summary>Cuts the line back to its last break opportunity (after a space, tab or object).</summary>
        private void TruncateLine(Line line, int pieceCount, int item, int offset, List<Entity> items)
        {
            // For example, with a kept piece "hello world foo" at Start 0 and a break at offset 12
            // in the same run, the piece becomes "hello world " with Length 12 and is measured
            // again.
            line.Pieces.RemoveRange(pieceCount, line.Pieces.Count - pieceCount);
            Piece last = line.Pieces[line.Pieces.Count - 1];
            WTextRange range = last.Item as WTextRange;
            // Only the last kept piece can hold the break, and only when it is text from the
            // break's item and the break lies past its start.
            if (range != null && last.Text != null && item == items.IndexOf(last.Item) && offset > last.Start)
            {
                last.Length = offset - last.Start;
                last.Text = GetDisplayText(range).Substring(last.Start, last.Length);
                last.Width = MeasureText(range, last.Text);
            }
        }

        /// <summary>Sets the width of a right, centre or decimal tab once the text after it is known.</summary>
        private void FinishPendingTab(Line line, Piece tab, float start, ref float x)
        {
            if (tab == null)
                return;
            // segment is the width of the text placed after the tab.
            float segment = x - start;
            float room = tab.Width;
            // With room 50 and a segment of 20, a right tab gets 30 and a centred tab 40; a
            // decimal tab shrinks by the width of the text before its separator.
            float width = tab.Tab.Justification == TabJustification.Right ? room - segment
                : tab.Tab.Justification == TabJustification.Centered ? room - segment / 2
                : room - GetDecimalPartWidth(line, tab);
            // Clamped to between zero and the room up to the stop, so text wider than the room
            // pushes on past the stop.
            width = Math.Max(0, Math.Min(room, width));
            // x moves by the change in the tab's width.
            x += width - tab.Width;
            tab.Width = width;
            ((TabsLayoutInfo)tab.Item.m_layoutInfo).TabWidth = width;
        }

        /// <summary>The width of the text after a decimal tab up to its decimal point.</summary>
        private float GetDecimalPartWidth(Line line, Piece tab)
        {
            float width = 0;
            // Sums the widths of the pieces after the tab until one holds '.' or ','; with none
            // found, the whole text counts and the tab acts like a right tab.
            for (int i = line.Pieces.IndexOf(tab) + 1; i < line.Pieces.Count; i++)
            {
                Piece piece = line.Pieces[i];
                int dot = piece.Text != null ? piece.Text.IndexOfAny(new[] { '.', ',' }) : -1;
                if (dot >= 0)
                    return width + MeasureText(piece.Item as WTextRange, piece.Text.Substring(0, dot));
                width += piece.Width;
            }
            return width;
        }

        /// <summary>A tab: the width to the next tab stop (custom, hanging indent or default).</summary>
        private Piece CreateTab(WParagraph paragraph, WTextRange range, float x, float columnX, float lineRight, bool firstLine)
        {
            WParagraphFormat format = paragraph.ParagraphFormat;
            // Stops are measured from columnX, not from the line's start.
            float relative = x - columnX;
            TabsLayoutInfo.LayoutTab stop = null;
            for (int i = 0; i < format.Tabs.Count; i++)
            {
                Tab tab = format.Tabs[i];
                // The nearest custom stop beyond x is taken and bar tabs are ignored; the
                // justification is converted by its integer value.
                if (tab.Justification != DLS.TabJustification.Bar && tab.Position > relative + 0.01f && (stop == null || tab.Position < stop.Position))
                    stop = new TabsLayoutInfo.LayoutTab(tab.Position, (Syncfusion.Layouting.TabJustification)(int)tab.Justification, tab.TabLeader);
            }
            float hanging = format.LeftIndent;
            // On a first line with a hanging indent, the left indent acts as a left stop when it
            // comes before any custom stop.
            if (firstLine && format.FirstLineIndent < 0 && hanging > relative + 0.01f && (stop == null || hanging < stop.Position))
                stop = new TabsLayoutInfo.LayoutTab(hanging, TabJustification.Left, TabLeader.NoLeader);
            if (stop == null)
            {
                // Default stops fall every DefaultTabWidth, or every 36 when that is not positive.
                // With a relative x of 40 the stop is at 72; at exactly 36 the 0.001 nudge also
                // gives 72, so the stop always lies strictly beyond x.
                float defaultTab = m_doc.Settings.DefaultTabWidth > 0 ? m_doc.Settings.DefaultTabWidth : 36;
                stop = new TabsLayoutInfo.LayoutTab((float)(Math.Floor(relative / defaultTab + 0.001) + 1) * defaultTab, TabJustification.Left, TabLeader.NoLeader);
            }
            // Only a left stop beyond the line's right edge makes the tab fail; other stops there
            // are clamped to the edge.
            if (columnX + stop.Position > lineRight + 0.01f && stop.Justification == TabJustification.Left)
                return null;
            float width = Math.Max(0, Math.Min(columnX + stop.Position, lineRight) - x);
            // The tab's layout info goes on the run; FinishPendingTab reads it back as
            // TabsLayoutInfo to store the settled width.
            WTextRange.LayoutTabInfo info = new WTextRange.LayoutTabInfo { m_currTab = stop, PageMarginLeft = columnX, PageMarginRight = lineRight, TabWidth = width };
            info.Font = new LayoutFont(range.CharacterFormat.GetFontToRender(range.ScriptType));
            info.Size = new SizeF(width, GetFontHeight(range.CharacterFormat));
            range.m_layoutInfo = info;
            Piece piece = CreatePiece(range, width, GetFontHeight(range.CharacterFormat), GetFontAscent(range.CharacterFormat));
            piece.Tab = stop;
            return piece;
        }

        private Piece CreatePiece(Entity item, float width, float height, float ascent)
            => new Piece { Item = item, Width = width, Height = height, Ascent = ascent };

        private Piece CreateTextPiece(WTextRange range, string text, int start, int length, float width, float height, float ascent, TabJustification prevTab)
        {
            // Layout info is created only when the run has none or a plain LayoutInfo, so tab info
            // already on the run is kept; the size is that of the whole display text.
            if (range.m_layoutInfo == null || range.m_layoutInfo.GetType() == typeof(LayoutInfo))
                range.m_layoutInfo = new LayoutInfo { Size = new SizeF(MeasureText(range, text), height), Font = new LayoutFont(range.CharacterFormat.GetFontToRender(range.ScriptType)) };
            return new Piece { Item = range, Start = start, Length = length, Text = text.Substring(start, length), Width = width, Height = height, Ascent = ascent, PrevTab = prevTab };
        }

        /// <summary>The text a run shows: the footnote number in place of the reference mark.</summary>
        private string GetDisplayText(WTextRange range)
        {
            // The reference mark inside a footnote's text shows the footnote's number once the
            // footnote has its layout info.
            if (range.Text == "\u0002")
            {
                WFootnote footnote = range.GetOwnerParagraphValue() != null ? range.GetOwnerParagraphValue().OwnerTextBody.Owner as WFootnote : null;
                if (footnote != null && footnote.m_layoutInfo is FootnoteLayoutInfo)
                    return (footnote.m_layoutInfo as FootnoteLayoutInfo).FootnoteID;
            }
            return range.Text;
        }

        /// <summary>How much of the text fits in the room, split after a space (0 when not even the first word fits).</summary>
        private int FitText(WTextRange range, string text, float room, float lineWidth)
        {
            if (room <= 0)
                return 0;
            // The split index plus one is a character count, capped at the text's length.
            int fit = Measurer.GetSplitIndexByOffset(text, new TextMeasurer(this, range), room, false, false, lineWidth, lineWidth, false) + 1;
            fit = Math.Min(fit, text.Length);
            int space = fit > 0 ? text.LastIndexOf(' ', fit - 1) : -1;
            // A count that ends right after a space is kept; otherwise it falls back to just after
            // the last earlier space, or to 0 when there is none.
            fit = fit < text.Length && fit > 0 && text[fit - 1] == ' ' ? fit : space + 1;
            // It then shrinks word by word while the words, without trailing spaces, are still too
            // wide.
            while (fit > 0 && MeasureText(range, text.Substring(0, fit).TrimEnd(' ')) > room + 0.05f)
                fit = fit > 1 ? text.LastIndexOf(' ', fit - 2) + 1 : 0;
            // A word that fits without its trailing spaces stays on the line; the spaces hang past the edge.
            for (int next = NextWordEnd(text, fit); next > fit && MeasureText(range, text.Substring(0, next).TrimEnd(' ')) <= room + 0.05f; next = NextWordEnd(text, fit))
                fit = next;
            return fit;
        }

        private static int NextWordEnd(string text, int from)
        {
            int i = from;
            while (i < text.Length && text[i] != ' ') i++;
            while (i < text.Length && text[i] == ' ') i++;
            return i;
        }

        /// <summary>How many characters fit in the room (a word wider than the line is broken).</summary>
        private int FitChars(WTextRange range, string text, float room)
        {
            // Adds one character at a time while the prefix still fits; with no room this gives 0.
            int count = 0;
            while (count < text.Length && MeasureText(range, text.Substring(0, count + 1)) <= room) count++;
            return count;
        }

        /// <summary>Line height with the paragraph's line spacing; extra is the space above the text.</summary>
        private void ComputeLineHeight(WParagraph paragraph, Line line, out float height, out float extra)
        {
            // The line's ascent and descent are the largest among its pieces.
            float ascent = 0, descent = 0;
            foreach (Piece piece in line.Pieces)
            {
                ascent = Math.Max(ascent, piece.Ascent);
                descent = Math.Max(descent, piece.Height - piece.Ascent);
            }
            // An empty line, or a paragraph's last line that does not end with a break piece,
            // counts the paragraph mark's font, but only when the line holds no text or object
            // with width.
            if (line.Pieces.Count == 0 || line.EndsParagraph && !(line.Pieces.Count > 0 && line.Pieces[line.Pieces.Count - 1].Item is Break))
            {
                float markAscent = GetFontAscent(paragraph.BreakCharacterFormat);
                if (line.Pieces.Count == 0 || !HasTextPiece(line))
                {
                    ascent = Math.Max(ascent, markAscent);
                    descent = Math.Max(descent, GetFontHeight(paragraph.BreakCharacterFormat) - markAscent);
                }
            }
            line.Ascent = ascent;
            line.Descent = descent;
            float natural = ascent + descent;
            WParagraphFormat format = paragraph.ParagraphFormat;
            float spacing = Math.Abs(format.LineSpacing);
            height = natural;
            extra = 0;
            // Multiple: LineSpacing 18 over natural 14 gives 14 × 18 / 12 = 21 with extra 7.
            // AtLeast puts the whole difference above the text. Exactly sets the height and splits
            // the difference, so spacing 10 over natural 14 gives extra -2 and the text moves up.
            switch (format.LineSpacingRule)
            {
                case LineSpacingRule.Multiple:
                    if (spacing > 0)
                        height = natural * spacing / 12f;
                    extra = Math.Max(0, height - natural);
                    break;
                case LineSpacingRule.AtLeast:
                    height = Math.Max(natural, spacing);
                    extra = height - natural;
                    break;
                case LineSpacingRule.Exactly:
                    height = spacing;
                    extra = (spacing - natural) / 2;
                    break;
            }
        }

        private static bool HasTextPiece(Line line)
        {
            foreach (Piece piece in line.Pieces)
                if (piece.Text != null && piece.Text.Trim().Length > 0 || piece.Width > 0) return true;
            return false;
        }

        /// <summary>Creates the line's widget and its items' widgets, aligned and justified.</summary>
        private LayoutedWidget PlaceLine(WParagraph paragraph, ParagraphLayoutInfo info, Line line, ParaPos start, bool firstLine, float left, float right,
            float y, float height, float extra, WParagraph lineOwner)
        {
            List<Entity> items = GetParagraphItems(paragraph);
            // Same ownership rule as for the paragraph widget: the paragraph for its own first
            // line, a split container from the line's start otherwise.
            IWidget lineWidget = lineOwner != null ? (IWidget)lineOwner : new SplitWidgetContainer(paragraph, start.Item < items.Count ? items[start.Item] : null, start.Item);
            LayoutedWidget lw = new LayoutedWidget(lineWidget, new RectangleF(left, y, right - left, height));
            // Kept so that the line can later be taken back to its start position.
            m_lineEnds[lw] = new ParaPos { Item = line.EndItem, Offset = line.EndOffset };
            bool rtl = paragraph.ParagraphFormat.Bidi;
            HorizontalAlignment alignment = paragraph.ParagraphFormat.GetAlignmentToRender();
            // Lines ending the paragraph or ending in a page or column break are last lines and
            // are not justified.
            bool isLast = line.EndsParagraph || line.Break == BreakType.PageBreak || line.Break == BreakType.ColumnBreak;
            float natural = 0, trailing = 0;
            int spaces = 0;
            for (int i = 0; i < line.Pieces.Count; i++)
            {
                natural += line.Pieces[i].Width;
                if (line.Pieces[i].Text != null)
                    spaces += CountSpaces(line.Pieces[i].Text);
            }
            Piece lastText = null;
            // The last text piece is searched from the end, but an object with width after it
            // stops the search, since then no trailing spaces end the line.
            for (int i = line.Pieces.Count - 1; i >= 0 && lastText == null; i--)
                if (line.Pieces[i].Text != null) lastText = line.Pieces[i];
                else if (line.Pieces[i].Width > 0) break;
            if (lastText != null)
            {
                string trimmed = lastText.Text.TrimEnd(' ');
                trailing = lastText.Width - MeasureText(lastText.Item as WTextRange, trimmed);
                spaces -= lastText.Text.Length - trimmed.Length;
            }
            // Trailing spaces are left out of the width and out of the space count. For example,
            // right − left 300 with natural 250 and trailing 10 leaves free 60.
            float free = right - left - (natural - trailing);
            // Justify stretches every line except last lines; Distribute stretches last lines too.
            bool justify = (alignment == HorizontalAlignment.Justify || alignment >= HorizontalAlignment.JustifyMedium) && !isLast || alignment == HorizontalAlignment.Distribute;
            // A right-to-left line that is not stretched starts at the right; its trailing spaces go to the left end.
            bool toRight = alignment == HorizontalAlignment.Right || rtl && !justify && alignment != HorizontalAlignment.Center && alignment != HorizontalAlignment.Left;
            // With free 60, a centred line starts 30 in and a right-aligned one 60 in; a
            // right-to-left line also moves left by its trailing spaces.
            float x = left + (alignment == HorizontalAlignment.Center ? Math.Max(0, free) / 2 : toRight ? Math.Max(0, free) : 0) - (rtl ? trailing : 0);
            // With free 60 and 6 spaces, each space gets 10 more.
            float perSpace = justify && spaces > 0 && free > 0 ? free / spaces : 0;
            HAlignment hAlign = alignment == HorizontalAlignment.Center ? HAlignment.Center : alignment == HorizontalAlignment.Right ? HAlignment.Right
                : alignment == HorizontalAlignment.Distribute ? HAlignment.Distributed : justify || alignment == HorizontalAlignment.Justify ? HAlignment.Justify : HAlignment.Left;
            // extra puts the line's spacing above the text.
            float baseline = y + extra + line.Ascent;
            // Text is placed in runs of one character class (below U+00FF or not), and justified text word by word with the
            // space each word gets, so that every piece is drawn exactly where it is laid out.
            // Right-to-left text is cut where its bidirectional level changes and the pieces are put in display order.
            int[][] levels = GetBidiLevels(line.Pieces, rtl);
            List<Piece> pieces = new List<Piece>();
            for (int i = 0; i < line.Pieces.Count; i++)
            {
                Piece piece = line.Pieces[i];
                piece.Level = levels != null ? levels[i][0] : 0;
                // Each text piece is split by character class, by bidirectional level and, when
                // justified, by word; other pieces stay whole.
                pieces.AddRange(piece.Text != null ? SplitPiece(piece, piece == lastText, perSpace > 0, levels?[i]) : new List<Piece> { piece });
            }
            if (levels != null)
                ReorderByLevels(pieces);
            // When justified word by word, the extra space is already in each part's bounds, so
            // the parts are drawn left-aligned.
            if (perSpace > 0)
                hAlign = HAlignment.Left;
            foreach (Piece piece in pieces)
            {
                // The spaces at the line's end get no share.
                int pieceSpaces = piece.Text != null ? CountSpaces(piece.IsLineEnd ? piece.Text.TrimEnd(' ') : piece.Text) : 0;
                float sub = perSpace * pieceSpaces;
                float width = piece.Width + sub;
                // Under word-by-word justification Spaces and WordSpace stay zero, so the widened
                // widths alone carry the stretch.
                if (perSpace > 0)
                    pieceSpaces = 0;
                IWidget widget = piece.Item as IWidget;
                WTextRange range = piece.Item as WTextRange;
                // Part of a run becomes a split string widget over its characters.
                if (piece.Text != null && range != null && (piece.Start > 0 || piece.Length < GetDisplayText(range).Length))
                    widget = new SplitStringWidget(range, piece.Start, piece.Length);
                float position = range != null ? range.CharacterFormat.Position : 0;
                // Math keeps its own widget; a balloon deletion gets an empty widget that is
                // recorded with its run.
                LayoutedWidget item = piece.Widget is LayoutedMathWidget ? piece.Widget : new LayoutedWidget(piece.IsDeletion ? new LeafEmtyWidget(SizeF.Empty) : widget);
                if (piece.IsDeletion)
                    m_deletionMarks[item] = range;
                // The top is the baseline less the piece's ascent and the run's raised or lowered
                // position.
                item.Bounds = new RectangleF(x, baseline - piece.Ascent - position, width, piece.Height);
                if (item is LayoutedMathWidget)
                    MathLayouter.Place(item as LayoutedMathWidget, left, right);
                item.HorizontalAlign = hAlign;
                item.IsLastLine = isLast;
                item.SubWidth = sub;
                item.Spaces = pieceSpaces;
                item.WordSpace = pieceSpaces > 0 ? sub / pieceSpaces : 0;
                item.PrevTabJustification = piece.PrevTab;
                item.TextTag = piece.TextTag;
                item.IsContainsSpaceCharAtEnd = piece.Text != null && piece.Text.EndsWith(" ");
                if (range != null)
                    item.CharacterRange = piece.Level % 2 == 1 && piece.Text != null ? CharacterRangeType.RTL : range.CharacterRange;
                lw.IsTrackChanges |= piece.Item.IsInsertRevision || piece.Item.IsDeleteRevision;
                lw.AddChild(item);
                if (piece.Widget != null)
                    foreach (LayoutedWidget child in piece.Widget.ChildWidgets.ToArray())
                    {
                        // Children of a widget laid out at the origin are moved to the item's
                        // place.
                        child.ShiftLocation(item.Bounds.X, item.Bounds.Y);
                        item.AddChild(child);
                    }
                WField field = piece.Item as WField;
                // Page-count and section-page widgets are recorded; the section-page one keeps the
                // index of the current page.
                if (field != null && field.FieldType == FieldType.FieldNumPages)
                    m_numPagesWidgets.Add(item);
                else if (field != null && field.FieldType == FieldType.FieldSectionPages)
                    m_sectionPagesWidgets.Add(new KeyValuePair<LayoutedWidget, int>(item, Math.Max(0, m_pages.Count - 1)));
                x += width;
            }
            lw.IsLastLine = isLast;
            return lw;
        }

        /// <summary>A text piece cut where its characters change class, and after each word's spaces when justified.</summary>
        private List<Piece> SplitPiece(Piece piece, bool isLineEnd, bool byWords, int[] levels)
        {
            List<Piece> parts = new List<Piece>();
            WTextRange range = piece.Item as WTextRange;
            string text = piece.Text;
            int start = 0;
            for (int i = 1; i <= text.Length; i++)
            {
                // For example, "ab cd" justified by words splits into "ab " and "cd"; a change
                // between characters below U+00FF and above, or a change of level, also cuts.
                bool cut = i == text.Length || (text[i] < 0xFF) != (text[i - 1] < 0xFF) || byWords && text[i - 1] == ' ' && text[i] != ' ' || levels != null && levels[i] != levels[i - 1];
                if (!cut)
                    continue;
                string part = text.Substring(start, i - start);
                // An uncut piece keeps its width; parts are measured again. A part takes the level
                // of its first character.
                parts.Add(new Piece { Item = piece.Item, Start = piece.Start + start, Length = part.Length, Text = part, Width = part.Length == text.Length ? piece.Width : MeasureText(range, part),
                    Height = piece.Height, Ascent = piece.Ascent, PrevTab = piece.PrevTab, IsLineEnd = isLineEnd && i == text.Length, Level = levels != null ? levels[start] : 0 });
                start = i;
            }
            return parts;
        }

        /// <summary>The bidirectional level of each character of a line's pieces (one for a piece without text), by the Unicode
        /// rules without explicit embeddings; null for a left-to-right paragraph's line without right-to-left text.</summary>
        private static int[][] GetBidiLevels(List<Piece> pieces, bool rtl)
        {
            // Classes: 0 neutral, 1 left-to-right, 2 right-to-left, 3 number, 4 number separator.
            List<int> classes = new List<int>();
            // The levels are needed only for a right-to-left paragraph or when some character
            // comes out right to left.
            bool any = rtl;
            foreach (Piece piece in pieces)
            {
                // A piece without text adds one neutral class, matching the single level it gets
                // back.
                if (string.IsNullOrEmpty(piece.Text))
                {
                    classes.Add(0);
                    continue;
                }
                bool rtlRun = (piece.Item as WTextRange).CharacterFormat.Bidi;
                foreach (char c in piece.Text)
                {
                    // ASCII, Arabic-Indic and extended Arabic-Indic digits are numbers. Letters
                    // and characters above U+2E7F are left to right, and the four separator signs
                    // are kept apart. Any other character counts as right to left in a
                    // right-to-left run and as neutral elsewhere.
                    int k = c >= '0' && c <= '9' || c >= '\u0660' && c <= '\u0669' || c >= '\u06F0' && c <= '\u06F9' ? 3
                        : Bidi.IsRightToLeft(c) ? 2 : char.IsLetter(c) || c > '\u2E7F' ? 1 : ".,:/".IndexOf(c) >= 0 ? 4 : rtlRun ? 2 : 0;
                    any |= k == 2;
                    classes.Add(k);
                }
            }
            if (!any)
                return null;
            int n = classes.Count;
            for (int i = 0; i < n; i++)
                if (classes[i] == 4)
                    classes[i] = i > 0 && i + 1 < n && classes[i - 1] == 3 && classes[i + 1] == 3 ? 3 : 0;
            // Numbers after left-to-right text are left-to-right.
            for (int i = 0, strong = rtl ? 2 : 1; i < n; i++)
                if (classes[i] == 1 || classes[i] == 2) strong = classes[i];
                else if (classes[i] == 3 && strong == 1) classes[i] = 1;
            int[] flat = Bidi.GetLevels(classes.ToArray(), rtl);
            int[][] levels = new int[pieces.Count][];
            // The flat levels are cut back into one array per piece, in piece order.
            for (int p = 0, i = 0; p < pieces.Count; p++)
            {
                levels[p] = new int[Math.Max(1, pieces[p].Text?.Length ?? 0)];
                Array.Copy(flat, i, levels[p], 0, levels[p].Length);
                i += levels[p].Length;
            }
            return levels;
        }

        /// <summary>Puts pieces in display order by their levels.</summary>
        private static void ReorderByLevels(List<Piece> pieces)
        {
            // The logical order is copied first so that pieces can be overwritten in place by the
            // visual indexes.
            List<Piece> logical = new List<Piece>(pieces);
            int[] order = Bidi.GetVisualOrder(logical.ConvertAll(p => p.Level));
            for (int i = 0; i < order.Length; i++)
                pieces[i] = logical[order[i]];
        }

        private static int CountSpaces(string text)
        {
            int count = 0;
            foreach (char c in text)
                if (c == ' ') count++;
            return count;
        }
        #endregion

        #region Inline items
        /// <summary>An inline item that is not text: picture, shape, field result, footnote mark, symbol ...</summary>
        private Piece CreateInlinePiece(Entity entity, WParagraph paragraph)
        {
            // Paragraph items use their own character format; anything else uses the paragraph
            // mark's format.
            WCharacterFormat format = entity is ParagraphItem ? (entity as ParagraphItem).ParaItemCharFormat : paragraph.BreakCharacterFormat;
            float fontHeight = GetFontHeight(format), fontAscent = GetFontAscent(format);
            Piece piece = CreatePiece(entity, 0, 0, 0);
            SizeF size = SizeF.Empty;
            if (entity is WPicture)
                size = Measurer.MeasureImage(entity as WPicture);
            else if (entity is WOleObject && (entity as WOleObject).OlePicture != null)
                size = Measurer.MeasureImage((entity as WOleObject).OlePicture);
            else if (entity is WTextBox || entity is ShapeBase)
            {
                size = entity is WTextBox ? new SizeF((entity as WTextBox).TextBoxFormat.Width, (entity as WTextBox).TextBoxFormat.Height) : new SizeF((entity as ShapeBase).Width, (entity as ShapeBase).Height);
                // Text boxes, shapes and group shapes are laid out at the origin; PlaceLine moves
                // the result into the line.
                if (entity is WTextBox || entity is Shape || entity is GroupShape)
                    piece.Widget = LayoutShapeWidget(entity as ParagraphItem, new RectangleF(PointF.Empty, size));
            }
            else if (entity is WCheckBox)
            {
                // The check box side is CheckBoxSize, or the font size when that is not positive.
                float side = (entity as WCheckBox).CheckBoxSize > 0 ? (entity as WCheckBox).CheckBoxSize : format.GetFontSizeToRender();
                size = new SizeF(side, side);
            }
            else if (entity is WDropDownFormField)
            {
                WDropDownFormField dropDown = entity as WDropDownFormField;
                size = new SizeF(MeasureString(dropDown.DropDownValue, format), fontHeight);
                piece.Ascent = fontAscent;
            }
            else if (entity is WField && (entity as WField).FieldType == FieldType.FieldExpression)
            {
                RectangleF bounds = new EQFieldLayouter(Measurer).Layout(entity as WField).Bounds;
                // The equation's width reaches its right edge, and the part above its zero y
                // counts as ascent.
                size = new SizeF(bounds.Right, bounds.Height);
                piece.Ascent = -bounds.Y;
            }
            else if (entity is WField)
            {
                WField field = entity as WField;
                string text = null;
                if (field.FieldType == FieldType.FieldPage) text = GetPageNumberText();
                else if (field.FieldType == FieldType.FieldNumPages) text = Math.Max(m_pages.Count, 10).ToString();
                else if (field.FieldType == FieldType.FieldSectionPages) text = "10";
                if (text != null)
                {
                    piece.TextTag = text;
                    WTextRange result = field.GetCurrentTextRange();
                    WCharacterFormat resultFormat = result != null ? result.CharacterFormat : format;
                    size = new SizeF(MeasureString(text, resultFormat), GetFontHeight(resultFormat));
                    piece.Ascent = GetFontAscent(resultFormat);
                }
                else
                {
                    // A field that shows no text of its own (its result items follow it) stands as high as its font, no higher.
                    size = new SizeF(0, fontHeight);
                    piece.Ascent = fontAscent;
                }
                // Sizes set on a field earlier are kept.
                if (field.m_layoutInfo == null)
                    field.m_layoutInfo = new LayoutInfo { Size = size };
            }
            else if (entity is WMath)
            {
                piece.Widget = new MathLayouter(Measurer).Layout(entity as WMath, out piece.Ascent);
                size = piece.Widget.Bounds.Size;
            }
            else if (entity is WSymbol)
            {
                WSymbol symbol = entity as WSymbol;
                // The symbol's own font name is used when set, else the format's font.
                Font font = m_doc.FontSettings.GetFont(symbol.FontName ?? format.FontName, format.GetFontSizeToRender(), format.GetFontStyle(), FontScriptType.English);
                symbol.m_layoutInfo = new LayoutInfo { Font = new LayoutFont(font) };
                size = Measurer.MeasureString(((char)symbol.CharacterCode).ToString(), font, null, FontScriptType.English);
                piece.Ascent = (float)Measurer.FontMetric.Ascent(font, FontScriptType.English);
            }
            else if (entity is WFootnote)
            {
                WFootnote footnote = entity as WFootnote;
                string id;
                // An id is given once per footnote: endnotes count through WListLevel.ToRoman,
                // lower-cased, footnotes in digits, and a custom marker stands as it is.
                if (!m_footnoteIds.TryGetValue(footnote, out id))
                {
                    id = footnote.IsAutoNumbered ? (footnote.FootnoteType == FootnoteType.Endnote ? WListLevel.ToRoman(++m_endnoteNumber).ToLower() : (++m_footnoteNumber).ToString()) : footnote.CustomMarker;
                    m_footnoteIds[footnote] = id;
                }
                // The mark run, formatted like the marker, is stored with the id so that
                // GetDisplayText can show the number.
                WTextRange mark = new WTextRange(m_doc) { Text = id };
                mark.ApplyCharacterFormat(footnote.MarkerCharacterFormat);
                footnote.m_layoutInfo = new FootnoteLayoutInfo { FootnoteID = id, TextRange = mark, Size = new SizeF(MeasureString(id, footnote.MarkerCharacterFormat), fontHeight) };
                size = footnote.m_layoutInfo.Size;
                piece.Ascent = fontAscent;
                // Each endnote is collected once, however often its line is built.
                if (footnote.FootnoteType == FootnoteType.Endnote && !m_endnotes.Contains(footnote))
                    m_endnotes.Add(footnote);
            }
            else
            {
                if (entity.m_layoutInfo == null)
                    entity.m_layoutInfo = new LayoutInfo();
                size = new SizeF(0, fontHeight);
                piece.Ascent = fontAscent;
            }
            piece.Width = size.Width;
            piece.Height = size.Height;
            // An object with no ascent sits wholly above the baseline.
            if (piece.Ascent == 0)
                piece.Ascent = size.Height;
            // Items still without layout info get their size.
            if (entity.m_layoutInfo == null)
                entity.m_layoutInfo = new LayoutInfo { Size = size };
            return piece;
        }

        private readonly Dictionary<WFootnote, string> m_footnoteIds = new Dictionary<WFootnote, string>();

        /// <summary>The footnotes whose reference marks a line holds.</summary>
        private static List<WFootnote> GetFootnotes(Line line)
        {
            // Endnotes are left out; only footnote marks count.
            List<WFootnote> footnotes = new List<WFootnote>();
            foreach (Piece piece in line.Pieces)
                if (piece.Item is WFootnote && (piece.Item as WFootnote).FootnoteType == FootnoteType.Footnote)
                    footnotes.Add(piece.Item as WFootnote);
            return footnotes;
        }
        #endregion

        #region Lists
        /// <summary>Fills the list label of a list paragraph (text, font, alignment).</summary>
        private void SetListInfo(WParagraph paragraph, ParagraphLayoutInfo info)
        {
            WListFormat listFormat = paragraph.GetListFormatValue();
            // Lists that are not defined or are empty get no label.
            if (listFormat == null || !listFormat.IsListDefined || listFormat.IsEmptyList)
                return;
            WListLevel level = paragraph.GetListLevel(listFormat);
            string text = paragraph.ListString;
            if (level == null || string.IsNullOrEmpty(text))
                return;
            // The label format starts from the paragraph mark and takes the list level's format on
            // top.
            WCharacterFormat format = new WCharacterFormat(m_doc);
            format.ApplyBase(paragraph.BreakCharacterFormat);
            format.ImportContainer(level.CharacterFormat);
            string fontName = format.FontName;
            // Symbol bullets may change the font name; the format is changed only when it actually
            // did.
            text = MapSymbolBullet(text, ref fontName);
            if (fontName != format.FontName)
                format.FontName = fontName;
            info.ListValue = text;
            info.CharacterFormat = format;
            info.ListFont = new LayoutFont(format.GetFontToRender(FontScriptType.English));
            info.ListAlignment = level.NumberAlignment;
            // Bullet patterns give a bulleted list; every other pattern gives a numbered one.
            info.CurrentListType = level.PatternType == ListPatternType.Bullet ? ListType.Bulleted : ListType.Numbered;
        }

        /// <summary>Bullets of symbol fonts (Symbol, Wingdings and private-use codes) as Unicode characters of an ordinary font.</summary>
        private static string MapSymbolBullet(string text, ref string fontName)
        {
            // Fonts named Symbol or Wingdings, or whose names hold "symbol" or "bats" in any case,
            // count as symbol fonts.
            bool isSymbolFont = fontName == "Symbol" || fontName.StartsWith("Wingdings") || fontName.ToLower().Contains("symbol") || fontName.ToLower().Contains("bats");
            // Only a single-character label is mapped, and only from a symbol font or a code in
            // the 0xF000–0xF0FF block.
            if (text.Length != 1 || !(isSymbolFont || text[0] >= 0xF000 && text[0] <= 0xF0FF))
                return text;
            // Codes in that block are taken down to their low byte.
            char c = (char)(text[0] >= 0xF000 ? text[0] - 0xF000 : text[0]);
            const string codes = "\u00B7\u00A7\u00D8\u00FC\u0076\u0071\u006E\u006C\u00A8", bullets = "\u2022\u25AA\u27A2\u2714\u2756\u2751\u25A0\u25CF\u2666";
            // A code found in the first table becomes the character at the same place in the
            // second; any other gives the default bullet, and the font switches to a fixed
            // ordinary one.
            int index = codes.IndexOf(c);
            fontName = "DejaVu Sans";
            return (index >= 0 ? bullets[index] : '\u2022').ToString();
        }

        /// <summary>The room the list label takes before the first line's text (the list tab).</summary>
        private float GetListTab(WParagraph paragraph, ParagraphLayoutInfo info, Area area, float labelX)
        {
            Font font = info.ListFont.GetFont(m_doc, FontScriptType.English);
            float labelWidth = Measurer.MeasureString(info.ListValue, font, null, info.CharacterFormat, true, FontScriptType.English).Width;
            WListLevel level = paragraph.GetListLevel(paragraph.GetListFormatValue());
            float start = labelX;
            // end is where the label ends. A label 20 wide ends at start + 20 when left-aligned,
            // at start + 10 when centred, and at start when right-aligned.
            float end = info.ListAlignment == ListNumberAlignment.Center ? start + labelWidth / 2 : info.ListAlignment == ListNumberAlignment.Right ? start : start + labelWidth;
            float textStart = end;
            info.ListTabStop = null;
            // A tab after the label goes to the hanging indent when that lies beyond the label.
            // Otherwise it goes to the nearest custom stop past the label, measured from area.X,
            // and failing that to the next default stop.
            if (level.FollowCharacter == LevelFollowCharacter.Tab)
            {
                float indent = area.X + info.Margins.Left;
                if (info.FirstLineIndent < 0 && indent > end + 0.01f)
                    textStart = indent;
                else
                {
                    WParagraphFormat format = paragraph.ParagraphFormat;
                    TabsLayoutInfo.LayoutTab stop = null;
                    for (int i = 0; i < format.Tabs.Count; i++)
                        if (area.X + format.Tabs[i].Position > end + 0.01f && (stop == null || format.Tabs[i].Position < stop.Position))
                            stop = new TabsLayoutInfo.LayoutTab(format.Tabs[i].Position, TabJustification.Left, format.Tabs[i].TabLeader);
                    float defaultTab = m_doc.Settings.DefaultTabWidth > 0 ? m_doc.Settings.DefaultTabWidth : 36;
                    textStart = stop != null ? area.X + stop.Position : area.X + (float)(Math.Floor((end - area.X) / defaultTab + 0.001) + 1) * defaultTab;
                    info.ListTabStop = stop;
                }
            }
            else if (level.FollowCharacter == LevelFollowCharacter.Space)
                textStart = end + Measurer.MeasureString(" ", font, null, FontScriptType.English).Width;
            // Stored on the info as well as returned.
            info.ListTab = textStart - start;
            return info.ListTab;
        }

        private float GetListAscent(ParagraphLayoutInfo info)
            => (float)Measurer.FontMetric.Ascent(info.ListFont.GetFont(m_doc, FontScriptType.English), FontScriptType.English);

        /// <summary>Hands each list paragraph the y of its label on every page it is drawn on, in page order.</summary>
        private void SetListPositions(LayoutedWidget widget)
        {
            float labelY;
            // The recursion visits every widget below the given one, and each paragraph gets one
            // label y for each of its pieces found.
            if (m_listY.TryGetValue(widget, out labelY) && widget.Widget is WParagraph && (widget.Widget as WParagraph).m_layoutInfo is ParagraphLayoutInfo)
                ((widget.Widget as WParagraph).m_layoutInfo as ParagraphLayoutInfo).ListYPositions.Add(labelY);
            foreach (LayoutedWidget child in widget.ChildWidgets)
                SetListPositions(child);
        }
        #endregion

        #region Measuring
        /// <summary>Measures runs through the measuring drawing context.</summary>
        private class TextMeasurer : ITextMeasurable
        {
            private readonly DocumentLayouter m_layouter;
            private readonly WTextRange m_range;
            internal TextMeasurer(DocumentLayouter layouter, WTextRange range) { m_layouter = layouter; m_range = range; }
            /// <summary>
            /// Passes width only; the height is always zero.
            /// </summary>
            public SizeF Measure(string text) => new SizeF(m_layouter.MeasureText(m_range, text), 0);
        }

        /// <summary>The width of text as drawn: in runs of one character class (below U+00FF or not), each in its font or,
        /// when that lacks the run's characters, its fallback font.</summary>
        private float MeasureText(WTextRange range, string text)
        {
            WCharacterFormat format = range.CharacterFormat;
            Font font = GetFont(format, range.ScriptType);
            if (text.Length == 0)
                return 0;
            List<KeyValuePair<string, Font>> runs = new List<KeyValuePair<string, Font>>();
            bool fallback = false;
            // All-Latin text skips the loop (i starts beyond the end), so there are no runs and
            // the string is measured whole. Other text is cut where characters cross U+00FF, and
            // each run gets a fallback font.
            for (int start = 0, i = IsLatin(text) ? int.MaxValue : 1; i <= text.Length; i++)
                if (i == text.Length || (text[i] < 0xFF) != (text[i - 1] < 0xFF))
                {
                    string run = text.Substring(start, i - start);
                    runs.Add(new KeyValuePair<string, Font>(run, GetFallbackFont(font, run, format, range.ScriptType)));
                    fallback |= runs[runs.Count - 1].Value != font;
                    start = i;
                }
            // When every run kept the format's font, the whole string is measured in one call;
            // otherwise the runs are measured apart and summed.
            if (!fallback)
                return Measurer.MeasureString(text, font, null, format, false, range.ScriptType).Width;
            float width = 0;
            foreach (KeyValuePair<string, Font> run in runs)
                width += Measurer.MeasureString(run.Key, run.Value, null, format, false, range.ScriptType).Width;
            return width;
        }

        private float MeasureString(string text, WCharacterFormat format)
            => string.IsNullOrEmpty(text) ? 0 : Measurer.MeasureString(text, GetFont(format, FontScriptType.English), null, format, false, FontScriptType.English).Width;

        /// <summary>The single line height of a format's font: its line spacing from the font's design metrics.</summary>
        private static float GetFontHeight(WCharacterFormat format)
        {
            Font font = GetFont(format, FontScriptType.English);
            // For example, a 12 pt font whose family has line spacing 2300 over an em height of
            // 2048 gives 12 × 2300 / 2048 ≈ 13.48.
            return font.SizeInPoints * font.FontFamily.GetLineSpacing(font.Style) / font.FontFamily.GetEmHeight(font.Style);
        }

        private float GetFontAscent(WCharacterFormat format)
            => (float)Measurer.FontMetric.Ascent(GetFont(format, FontScriptType.English), FontScriptType.English);
        #endregion
    }
}
