using System.Collections.Generic;
using System.Drawing;
using Syncfusion.DocIO.DLS;
using Syncfusion.Office;

namespace Syncfusion.Layouting
{
    /// <summary>A widget placed on a page: its bounds and the placed widgets it holds.</summary>
    internal class LayoutedWidget
    {
        private LayoutedWidgetList m_children;
        private List<RectangleF> m_intersectingBounds;

        internal LayoutedWidget(IWidget widget) { Widget = widget; }
        internal LayoutedWidget(IWidget widget, RectangleF bounds) { Widget = widget; Bounds = bounds; }

        internal IWidget Widget { get; set; }
        internal RectangleF Bounds { get; set; }
        internal LayoutedWidget Owner { get; set; }
        internal LayoutedWidgetList ChildWidgets => m_children ?? (m_children = new LayoutedWidgetList());
        /// <summary>The text drawn for this widget when it differs from the widget's own (field results, split text).</summary>
        internal string TextTag { get; set; }
        /// <summary>Extra width given to the line's spaces by justification, and the number of those spaces.</summary>
        internal float SubWidth { get; set; }
        internal int Spaces { get; set; }
        internal float WordSpace { get; set; }
        internal CharacterRangeType CharacterRange { get; set; }
        internal HAlignment HorizontalAlign { get; set; }
        internal bool IsLastLine { get; set; }
        internal bool IsLastItemInPage { get; set; }
        internal bool IsContainsSpaceCharAtEnd { get; set; }
        internal bool IsTrackChanges { get; set; }
        /// <summary>The alignment of the tab that precedes this item on its line.</summary>
        internal TabJustification PrevTabJustification { get; set; }
        /// <summary>Bounds of floating items that the line's background must leave out.</summary>
        internal List<RectangleF> IntersectingBounds => m_intersectingBounds ?? (m_intersectingBounds = new List<RectangleF>());

        internal void AddChild(LayoutedWidget child)
        {
            child.Owner = this;
            ChildWidgets.Add(child);
        }

        /// <summary>Moves this widget and all it holds by the given offsets.</summary>
        internal void ShiftLocation(float dx, float dy)
        {
            if (dx == 0 && dy == 0) return;
            RectangleF b = Bounds;
            Bounds = new RectangleF(b.X + dx, b.Y + dy, b.Width, b.Height);
            if (m_children != null)
                foreach (LayoutedWidget child in m_children) child.ShiftLocation(dx, dy);
            if (m_intersectingBounds != null)
                for (int i = 0; i < m_intersectingBounds.Count; i++)
                {
                    RectangleF r = m_intersectingBounds[i];
                    m_intersectingBounds[i] = new RectangleF(r.X + dx, r.Y + dy, r.Width, r.Height);
                }
        }

        internal bool IsBehindWidget()
        {
            ParagraphItem item = Widget as ParagraphItem;
            return item != null && (item is WPicture || item is Shape || item is WTextBox || item is WChart || item is GroupShape)
                && item.GetTextWrappingStyle() == TextWrappingStyle.Behind;
        }

        internal void InitLayoutInfoAll()
        {
            Widget.InitLayoutInfo();
            if (m_children != null)
                foreach (LayoutedWidget child in m_children) child.InitLayoutInfoAll();
        }

        /// <summary>The clip of a framed paragraph: the frame's width, and its height or at least the first line's, with room for the
        /// borders drawn outside it (their spacing, line width and the drawing's 1.5 pt).</summary>
        internal RectangleF GetFrameClipBounds(RectangleF bounds, WParagraphFormat format, ParagraphLayoutInfo info, float lineHeight)
        {
            float x = bounds.X - info.Margins.Left - (info.FirstLineIndent < 0 ? -info.FirstLineIndent : 0);
            float width = format.FrameWidth != 0 ? format.FrameWidth : bounds.Right + info.Margins.Right - x;
            float height = format.FrameHeight != 0 ? format.FrameHeight : bounds.Height;
            Borders b = format.Borders;
            System.Func<Border, float> room = border => border.IsBorderDefined ? border.Space + border.GetLineWidthValue() * 1.5f + 1.5f : 0;
            return RectangleF.FromLTRB(x - room(b.Left), bounds.Y - room(b.Top), x + width + room(b.Right), bounds.Y + (height < lineHeight ? lineHeight : height) + room(b.Bottom));
        }

        /// <summary>The bounds of the nearest text body (body, header, footer, cell) that holds this widget.</summary>
        internal RectangleF GetOwnerTextBodyBounds()
        {
            for (LayoutedWidget lw = Owner; lw != null; lw = lw.Owner)
            {
                IWidget w = lw.Widget is SplitWidgetContainer ? (lw.Widget as SplitWidgetContainer).RealWidgetContainer : lw.Widget;
                if (w is WTextBody) return lw.Bounds;
            }
            return Bounds;
        }
    }
}
