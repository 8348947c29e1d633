using System;
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Layouting;

namespace Syncfusion.DocIO.DLS.Rendering
{
    /// <summary>Comment balloons in the markup area right of the page, as the drawing places it (30 pt past the right margin, 210 wide).</summary>
    internal partial class DocumentLayouter
    {
        /// <summary>Lays out a balloon per comment reference in the page body, beside its line, stacked without overlap.</summary>
        private void LayoutBalloons(Page page)
        {
            List<LayoutedWidget> references = new List<LayoutedWidget>();
            FindComments(page.PageWidgets[2], references);
            m_page = page;
            float x = page.Setup.PageSize.Width - page.Setup.Margins.Right + 30, y = 0;
            foreach (LayoutedWidget reference in references)
            {
                WComment comment = reference.Widget as WComment;
                WTextBody body = (WTextBody)comment.TextBody.Clone();
                body.SetOwner(comment);
                WParagraph first = body.ChildEntities.Count > 0 ? body.ChildEntities[0] as WParagraph : null;
                if (first != null)
                {
                    WTextRange label = new WTextRange(m_doc) { Text = "Commented [" + comment.Format.UserInitials + (m_doc.Comments.IndexOf(comment) + 1) + "]: " };
                    label.ApplyCharacterFormat(first.ChildEntities.Count > 0 && first.ChildEntities[0] is WTextRange ? (first.ChildEntities[0] as WTextRange).CharacterFormat : first.BreakCharacterFormat);
                    label.CharacterFormat.Bold = true;
                    first.ChildEntities.Insert(0, label);
                }
                LayoutedWidget balloon = new LayoutedWidget(body, new RectangleF(x, 0, 210, 0));
                Area area = new Area { X = x + 4, Width = 202, Top = 3, Y = 3, Bottom = float.MaxValue, Container = balloon };
                LayoutItems(body.ChildEntities, new BodyPos(), area);
                balloon.Bounds = new RectangleF(x, 0, 210, area.Y + 3);
                balloon.ShiftLocation(0, y = Math.Max(y, reference.Bounds.Y));
                y = balloon.Bounds.Bottom + 4;
                SetListPositions(balloon);
                page.TrackChangesMarkups.Add(new CommentsMarkups(comment) { Position = new PointF(reference.Bounds.X, reference.Bounds.Bottom), ExtraSpacing = reference.Bounds.Height, LtWidget = balloon });
            }
            // Balloons that run past the page's foot move up, pushing those above them.
            y = page.Setup.PageSize.Height - 4;
            for (int i = page.TrackChangesMarkups.Count - 1; i >= 0; i--)
            {
                LayoutedWidget balloon = page.TrackChangesMarkups[i].LtWidget;
                balloon.ShiftLocation(0, Math.Min(0, y - balloon.Bounds.Bottom));
                y = balloon.Bounds.Y - 4;
            }
            m_doc.TrackChangesBalloonCount += references.Count;
        }

        private static void FindComments(LayoutedWidget widget, List<LayoutedWidget> references)
        {
            foreach (LayoutedWidget child in widget.ChildWidgets)
                if (child.Widget is WComment) references.Add(child);
                else FindComments(child, references);
        }
    }
}
