/*
 * Builds balloons for comments, hidden deletions and formatting changes on a laid-out page.
 * FindMarkups walks the page's widget tree and pairs each reference widget with a markup holding a
 * text body that is not yet laid out. LayoutBalloons then lays each body out in a 210-point
 * column, stacks the balloons downward from their references, and pushes them back up from the
 * page foot. Finally it adds them to the page's markup list. m_deletionMarks links deletion marks
 * in lines to the deleted ranges they stand for.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Layouting;

namespace Syncfusion.DocIO.DLS.Rendering
{
    /// <summary>Balloons of comments and tracked changes in the markup area right of the page, as the drawing places it (30 pt past the right margin, 210 wide).</summary>
    internal partial class DocumentLayouter
    {
        /// <summary>The marks left in lines for deleted text shown in balloons, and the text they stand for.</summary>
        private readonly Dictionary<LayoutedWidget, WTextRange> m_deletionMarks = new Dictionary<LayoutedWidget, WTextRange>();

        /// <summary>True for deleted text shown in a balloon rather than in its line.</summary>
        private bool IsBalloonDeletion(Entity item)
            => item is WTextRange && !(item is WField) && (item as WTextRange).CharacterFormat.IsDeleteRevision && !m_doc.RevisionOptions.ShowDeletedText
            && (m_doc.RevisionOptions.ShowMarkup & RevisionType.Deletions) != 0;

        /// <summary>Lays out a balloon per comment reference, deletion and formatting change in the page body, beside its line, stacked without overlap.</summary>
        private void LayoutBalloons(Page page)
        {
            List<KeyValuePair<LayoutedWidget, TrackChangesMarkups>> references = new List<KeyValuePair<LayoutedWidget, TrackChangesMarkups>>();
            // One formatted set is shared across the whole walk, so a run is described once per
            // page even when it is split over lines.
            FindMarkups(page.PageWidgets[2], references, new HashSet<WTextRange>());
            // m_page is set before LayoutItems runs below, because the snapshots taken during
            // layout read the current page's lists.
            m_page = page;
            float x = page.Setup.PageSize.Width - page.Setup.Margins.Right + 30, y = 0;
            foreach (KeyValuePair<LayoutedWidget, TrackChangesMarkups> pair in references)
            {
                LayoutedWidget reference = pair.Key;
                CommentsMarkups comment = pair.Value as CommentsMarkups;
                WTextBody body = pair.Value.LtWidget.Widget as WTextBody;
                LayoutedWidget balloon = new LayoutedWidget(body, new RectangleF(x, 0, 210, 0));
                // Text gets 4 points of padding on each side (x+4, width 202 of 210) and 3 at the
                // top. A bottom of float.MaxValue lets the balloon grow to any length.
                Area area = new Area { X = x + 4, Width = 202, Top = 3, Y = 3, Bottom = float.MaxValue, Container = balloon };
                LayoutItems(body.ChildEntities, new BodyPos(), area);
                // Height is where the content ended plus 3, matching the top padding; content
                // ending at area.Y 40 gives a balloon 43 high.
                balloon.Bounds = new RectangleF(x, 0, 210, area.Y + 3);
                // The balloon starts at its reference's y or at the running y, whichever is lower
                // on the page; y then moves 4 past its bottom. Example: with the previous bottom
                // at 200, y becomes 204, so a reference at 150 puts this balloon at 204.
                balloon.ShiftLocation(0, y = Math.Max(y, reference.Bounds.Y));
                y = balloon.Bounds.Bottom + 4;
                SetListPositions(balloon);
                pair.Value.LtWidget = balloon;
                // The connector point is the reference's bottom for comments and for references
                // without an owner; otherwise it is the bottom of the reference's owner widget.
                pair.Value.Position = new PointF(reference.Bounds.X, comment != null || reference.Owner == null ? reference.Bounds.Bottom : reference.Owner.Bounds.Bottom);
                if (comment != null)
                    comment.ExtraSpacing = reference.Bounds.Height;
                page.TrackChangesMarkups.Add(pair.Value);
            }
            // Balloons that run past the page's foot move up, pushing those above them.
            y = page.Setup.PageSize.Height - 4;
            // From the last balloon upward, each balloon moves up only when its bottom passes the
            // running limit, since Min with 0 never moves one down. The limit then becomes 4 above
            // its top. Example: with the limit at 788, a balloon ending at 800 moves up 12.
            for (int i = page.TrackChangesMarkups.Count - 1; i >= 0; i--)
            {
                LayoutedWidget balloon = page.TrackChangesMarkups[i].LtWidget;
                balloon.ShiftLocation(0, Math.Min(0, y - balloon.Bounds.Bottom));
                y = balloon.Bounds.Y - 4;
            }
            // The document's count grows by this page's references, so it accumulates over all
            // pages laid out.
            m_doc.TrackChangesBalloonCount += references.Count;
        }

        /// <summary>Collects the widgets balloons point to, each with its markup and the text it shows: comment marks, deletion
        /// marks (joined when they follow each other), the first piece of each run and the first line of each paragraph with
        /// changed formatting.</summary>
        private void FindMarkups(LayoutedWidget widget, List<KeyValuePair<LayoutedWidget, TrackChangesMarkups>> found, HashSet<WTextRange> formatted)
        {
            bool showFormatting = (m_doc.RevisionOptions.ShowMarkup & RevisionType.Formatting) != 0;
            WParagraph paragraph = widget.Widget as WParagraph;
            // A paragraph-format change is tied to the paragraph's first child, and only when that
            // child's widget is the paragraph itself.
            if (showFormatting && paragraph != null && paragraph.IsChangedPFormat && widget.ChildWidgets.Count > 0 && widget.ChildWidgets[0].Widget == paragraph)
                found.Add(CreateMarkup(widget.ChildWidgets[0], RevisionType.Formatting, "Formatted: ", DescribeFormat(paragraph.ParagraphFormat), paragraph));
            LayoutedWidget previous = null;
            foreach (LayoutedWidget child in widget.ChildWidgets)
            {
                // A split piece resolves to its whole run, so every piece shares one entry in
                // formatted. Add returns false for a run already seen, so later pieces skip the
                // formatting balloon and are searched like any other child.
                WTextRange range = child.Widget as WTextRange ?? (child.Widget as SplitStringWidget)?.RealStringWidget as WTextRange, deleted;
                if (child.Widget is WComment)
                {
                    WComment comment = child.Widget as WComment;
                    // The label is inserted into a clone of the comment's body rather than into
                    // the comment's own body.
                    WTextBody body = (WTextBody)comment.TextBody.Clone();
                    body.SetOwner(comment);
                    WParagraph first = body.ChildEntities.Count > 0 ? body.ChildEntities[0] as WParagraph : null;
                    if (first != null)
                    {
                        // The number is the comment's 1-based place in the document's comment
                        // list; the third comment by initials AB reads "Commented [AB3]: ".
                        WTextRange label = new WTextRange(m_doc) { Text = "Commented [" + comment.Format.UserInitials + (m_doc.Comments.IndexOf(comment) + 1) + "]: " };
                        // The label takes the format of the first run, or the paragraph mark's
                        // format when the paragraph is empty or starts with a non-run, and is then
                        // made bold.
                        label.ApplyCharacterFormat(first.ChildEntities.Count > 0 && first.ChildEntities[0] is WTextRange ? (first.ChildEntities[0] as WTextRange).CharacterFormat : first.BreakCharacterFormat);
                        label.CharacterFormat.Bold = true;
                        first.ChildEntities.Insert(0, label);
                    }
                    found.Add(new KeyValuePair<LayoutedWidget, TrackChangesMarkups>(child, new CommentsMarkups(comment) { LtWidget = new LayoutedWidget(body) }));
                }
                else if (m_deletionMarks.TryGetValue(child, out deleted))
                {
                    // A deletion mark that directly follows another one appends its text to the
                    // first paragraph of the last balloon in found. That balloon is always the
                    // previous mark's, because the previous child added or extended it.
                    if (previous != null && m_deletionMarks.ContainsKey(previous))
                        ((found[found.Count - 1].Value.LtWidget.Widget as WTextBody).ChildEntities[0] as WParagraph).ChildEntities.Add(CreateBalloonText(deleted.Text, false));
                    else
                        found.Add(CreateMarkup(child, RevisionType.Deletions, "Deleted: ", deleted.Text, deleted.OwnerParagraph));
                }
                else if (showFormatting && range != null && range.CharacterFormat.IsChangedFormat && formatted.Add(range))
                    found.Add(CreateMarkup(child, RevisionType.Formatting, "Formatted: ", DescribeFormat(range.CharacterFormat), range.OwnerParagraph));
                else
                    FindMarkups(child, found, formatted);
                // previous is set for every child, so any other child in between ends a run of
                // joined deletions.
                previous = child;
            }
        }

        /// <summary>A tracked-change markup whose (not yet laid-out) widget holds a paragraph of its label and text.</summary>
        private KeyValuePair<LayoutedWidget, TrackChangesMarkups> CreateMarkup(LayoutedWidget reference, RevisionType type, string label, string text, WParagraph owner)
        {
            // The body is owned by the owner paragraph's section when there is an owner paragraph,
            // and has no owner otherwise.
            WTextBody body = new WTextBody(m_doc, owner != null ? owner.GetOwnerSection(owner) as Entity : null);
            WParagraph paragraph = new WParagraph(m_doc);
            body.ChildEntities.Add(paragraph);
            paragraph.ChildEntities.Add(CreateBalloonText(label, true));
            paragraph.ChildEntities.Add(CreateBalloonText(text, false));
            return new KeyValuePair<LayoutedWidget, TrackChangesMarkups>(reference, new TrackChangesMarkups(type) { LtWidget = new LayoutedWidget(body) });
        }

        private WTextRange CreateBalloonText(string text, bool bold)
        {
            WTextRange range = new WTextRange(m_doc) { Text = text };
            // Balloon text is fixed at 9 points; only the label is bold.
            range.CharacterFormat.FontSize = 9;
            range.CharacterFormat.Bold = bold;
            return range;
        }

        /// <summary>The formatting set on a run or paragraph itself, as a change balloon names it (e.g. "Font: Bold, Italic", "Centered").</summary>
        private static string DescribeFormat(FormatBase format)
        {
            List<string> parts = new List<string>();
            WCharacterFormat c = format as WCharacterFormat;
            WParagraphFormat p = format as WParagraphFormat;
            // Only keys found by HasKey on this format are described; a key that is absent adds
            // nothing to the text.
            Func<int, bool> has = format.HasKey;
            // Converts points to inches with up to two decimals in the invariant culture; 36 gives
            // 0.5".
            Func<float, string> inches = points => (points / 72f).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "\"";
            if (c != null)
            {
                if (has(WCharacterFormat.FontNameKey) || has(WCharacterFormat.FontNameAsciiKey)) parts.Add(c.FontNameAscii);
                if (has(WCharacterFormat.FontSizeKey)) parts.Add(c.FontSize + " pt");
                if (has(WCharacterFormat.BoldKey)) parts.Add(c.Bold ? "Bold" : "Not Bold");
                if (has(WCharacterFormat.ItalicKey)) parts.Add(c.Italic ? "Italic" : "Not Italic");
                if (has(WCharacterFormat.UnderlineStyleKey)) parts.Add(c.UnderlineStyle != UnderlineStyle.None ? "Underline" : "No underline");
                if (has(WCharacterFormat.StrikeoutKey)) parts.Add(c.Strikeout ? "Strikethrough" : "Not Strikethrough");
                if (has(WCharacterFormat.TextColorKey)) parts.Add("Font color: " + (c.TextColor.IsNamedColor ? c.TextColor.Name : "Custom Color(RGB(" + c.TextColor.R + "," + c.TextColor.G + "," + c.TextColor.B + "))"));
                // With no described key, the result is just "Font".
                return parts.Count > 0 ? "Font: " + string.Join(", ", parts) : "Font";
            }
            // Any alignment other than center, right and left is reported as Justified.
            if (has(WParagraphFormat.HorizontalAlignmentKey))
                parts.Add(p.HorizontalAlignment == HorizontalAlignment.Center ? "Centered" : p.HorizontalAlignment == HorizontalAlignment.Right ? "Right"
                    : p.HorizontalAlignment == HorizontalAlignment.Left ? "Left" : "Justified");
            if (has(WParagraphFormat.LeftIndentKey)) parts.Add("Indent: Left: " + inches(p.LeftIndent));
            if (has(WParagraphFormat.RightIndentKey)) parts.Add("Right: " + inches(p.RightIndent));
            // A negative first-line indent is shown as a hanging indent of its absolute size; -18
            // gives "Hanging: 0.25"".
            if (has(WParagraphFormat.FirstLineIndentKey)) parts.Add((p.FirstLineIndent < 0 ? "Hanging: " : "First line: ") + inches(Math.Abs(p.FirstLineIndent)));
            if (has(WParagraphFormat.BeforeSpacingKey)) parts.Add("Space Before: " + p.BeforeSpacing + " pt");
            if (has(WParagraphFormat.AfterSpacingKey)) parts.Add("After: " + p.AfterSpacing + " pt");
            // With no described key, the result is just "Paragraph".
            return parts.Count > 0 ? string.Join(", ", parts) : "Paragraph";
        }
    }
}
