/*
 * Lays a sequence of body items into an area one after another and returns where layout must
 * resume when the area fills. Before each item, a Snapshot records the container's child count,
 * the page's footnote and behind widget counts, the float and endnote counts, and the area's y and
 * bottom. Restore cuts all of those back, so whatever an item added can be undone. Keep-with-next
 * runs and frames rely on this to move items on together, and block content controls recurse
 * through the same loop.
 */
using System.Collections.Generic;
using Syncfusion.Layouting;

namespace Syncfusion.DocIO.DLS.Rendering
{
    /// <summary>The flow of a text body's items (paragraphs, tables, block content controls) into an area.</summary>
    internal partial class DocumentLayouter
    {
        /// <summary>What laid-out state to drop when items placed on a page have to move on.</summary>
        private struct Snapshot
        {
            internal int Children, Footnotes, Behind, Floats, Endnotes;
            internal float Y, FootnoteHeight, Bottom;
        }

        /// <summary>
        /// Only counts and positions are recorded, so a restore can drop entries appended afterward
        /// but cannot undo changes made to earlier entries.
        /// </summary>
        private Snapshot TakeSnapshot(Area area) => new Snapshot
        {
            Children = area.Container.ChildWidgets.Count, Y = area.Y, Bottom = area.Bottom,
            Footnotes = m_page != null ? m_page.FootnoteWidgets.Count : 0, Behind = m_page != null ? m_page.BehindWidgets.Count : 0,
            FootnoteHeight = m_footnoteHeight, Floats = m_wrapFloats.Count, Endnotes = m_endnotes.Count
        };

        private void Restore(Area area, Snapshot s)
        {
            // Each list is cut back to its recorded length, which assumes the lists only grew
            // after the snapshot.
            area.Container.ChildWidgets.RemoveRange(s.Children, area.Container.ChildWidgets.Count - s.Children);
            area.Y = s.Y;
            area.Bottom = s.Bottom;
            if (m_page != null)
            {
                m_page.FootnoteWidgets.RemoveRange(s.Footnotes, m_page.FootnoteWidgets.Count - s.Footnotes);
                m_page.BehindWidgets.RemoveRange(s.Behind, m_page.BehindWidgets.Count - s.Behind);
            }
            m_footnoteHeight = s.FootnoteHeight;
            m_wrapFloats.RemoveRange(s.Floats, m_wrapFloats.Count - s.Floats);
            m_endnotes.RemoveRange(s.Endnotes, m_endnotes.Count - s.Endnotes);
        }

        /// <summary>Lays items out from pos into the area; returns where to go on, or null when all are laid out.</summary>
        private BodyPos LayoutItems(EntityCollection items, BodyPos pos, Area area, int end = -1)
        {
            // keepStart is the first index of the current run of keep-with-next paragraphs, and
            // keep is the state before that run; -1 means there is no run.
            int keepStart = -1;
            Snapshot keep = default(Snapshot);
            // end limits the loop to a frame's items; -1 means the loop runs to the end of the
            // collection.
            for (int i = pos.Index; i < (end < 0 ? items.Count : end); i++)
            {
                Entity item = items[i];
                // The anchor of a float that went on to the next page starts that page, so the float is not over this one's text.
                if (i > pos.Index && m_movedFloats.Contains(item))
                    return new BodyPos { Index = i };
                // Only the first item resumes from a saved inner position; later items start
                // fresh.
                object inner = i == pos.Index ? pos.Inner : null;
                // Frames are not looked for when end is set, which is how LayoutFrame lays its own
                // items without re-entering the same frame.
                WParagraphFormat frame = end < 0 ? GetFrameFormat(item) : null;
                if (frame != null)
                {
                    // Adjacent items in the same frame, for example framed paragraphs at i to i+2,
                    // are laid out together. When the frame does not fit, layout resumes at i.
                    int last = i;
                    while (last + 1 < items.Count && frame.IsInSameFrame(GetFrameFormat(items[last + 1]))) last++;
                    if (!LayoutFrame(items, i, last + 1, frame, area))
                        return new BodyPos { Index = i };
                    i = last;
                    keepStart = -1;
                    continue;
                }
                Snapshot before = TakeSnapshot(area);
                bool wasAtTop = area.IsAtTop && area.Container.ChildWidgets.Count == 0;
                object next;
                // Cleared before each item, so a break seen after layout belongs only to this
                // item.
                m_pendingBreak = null;
                if (item is WParagraph)
                    next = LayoutParagraph(item as WParagraph, inner as ParaPos, area);
                else if (item is WTable)
                    next = LayoutTable(item as WTable, inner as TablePos, area);
                else if (item is BlockContentControl)
                {
                    // A control that resumes partway carries its own inner position, and any break
                    // found inside it is raised to this level.
                    BodyPos innerPos = LayoutItems((item as BlockContentControl).TextBody.ChildEntities, inner as BodyPos ?? new BodyPos(), area);
                    if (innerPos != null && innerPos.Break != null)
                        m_pendingBreak = innerPos.Break;
                    next = innerPos;
                }
                else
                    continue;
                // When a float makes the page be laid out again, the start position is returned
                // unchanged.
                if (m_restart)
                    return pos;
                // An item that returned a resume position but added no child, and had no pending
                // break, did not fit at all.
                bool placedNothing = next != null && m_pendingBreak == null && area.Container.ChildWidgets.Count == before.Children;
                // The kept run moves with that item unless the run began at the area's top with
                // nothing before it. Example: with a keep-with-next heading at 4 and paragraph 5
                // not fitting, state is restored to before 4 and layout resumes at 4.
                if (placedNothing && keepStart >= 0 && !(keep.Y <= area.Top + 0.01f && keep.Children == 0))
                {
                    // Keep with next: the kept items move on with the item that did not fit.
                    Restore(area, keep);
                    return new BodyPos { Index = keepStart };
                }
                if (next != null)
                {
                    // A break position from a table or paragraph is passed up as it is; a block
                    // content control's result is wrapped as this item's inner position.
                    if (next is BodyPos && (next as BodyPos).Break != null && !(item is BlockContentControl))
                        return next as BodyPos;
                    return new BodyPos { Index = i, Inner = next, Break = m_pendingBreak };
                }
                // Keep-with-next counts only in the body. A paragraph that fit completely starts
                // or extends a run, and any other item ends it.
                if (IsKeepWithNext(item) && area.IsBody)
                {
                    if (keepStart < 0) { keepStart = i; keep = before; }
                }
                else
                    keepStart = -1;
                if (m_pendingBreak != null)
                {
                    // After a break, layout resumes at the next item with the break carried along;
                    // after the last item, null means everything is done.
                    if (i + 1 < items.Count)
                        return new BodyPos { Index = i + 1, Break = m_pendingBreak };
                    return null;
                }
            }
            return null;
        }

        private static bool IsKeepWithNext(Entity item)
        {
            WParagraph paragraph = item as WParagraph;
            // Paragraphs in table cells never count as keep-with-next here.
            if (paragraph != null)
                return paragraph.ParagraphFormat.KeepFollow && !paragraph.IsInCell;
            return false;
        }
    }
}
