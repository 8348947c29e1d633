using System;
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Layouting;

namespace Syncfusion.DocIO.DLS.Rendering
{
    /// <summary>Floating pictures, shapes, text boxes and charts: placed by position and wrap format; text wraps around them.</summary>
    internal partial class DocumentLayouter
    {
        /// <summary>The room a floating item keeps free of text; TopAndBottom keeps its whole band free, Side the sides text takes.</summary>
        private struct WrapFloat
        {
            internal RectangleF Bounds;
            internal bool IsTopAndBottom;
            internal TextWrappingType Side;
        }

        private readonly List<WrapFloat> m_wrapFloats = new List<WrapFloat>();
        /// <summary>Floats of the page laid out again with them known from its start, as they lie over text placed before them.</summary>
        private readonly Dictionary<Entity, WrapFloat> m_pageFloats = new Dictionary<Entity, WrapFloat>();
        /// <summary>Known floats of the page whose anchors went on to the next page, and those anchors (which then start it).</summary>
        private readonly HashSet<Entity> m_movedFloats = new HashSet<Entity>();
        private bool m_canRestart, m_restart;
        private List<LayoutedWidget> m_paragraphFloats = new List<LayoutedWidget>();

        private static bool IsFloating(Entity item)
        {
            ParagraphItem paragraphItem = item as ParagraphItem;
            return paragraphItem != null && (item is WPicture || item is ShapeBase || item is WTextBox)
                && paragraphItem.GetTextWrappingStyle() != TextWrappingStyle.Inline;
        }

        /// <summary>Places the paragraph's floating items; behind-text items go to the page's behind list.</summary>
        private void LayoutFloatingItems(WParagraph paragraph, List<Entity> items, Area area, float paragraphY)
        {
            List<LayoutedWidget> floats = new List<LayoutedWidget>();
            foreach (Entity item in items)
            {
                if (!IsFloating(item) || item.m_layoutInfo != null && item.m_layoutInfo.IsSkip)
                    continue;
                LayoutedWidget widget = LayoutFloatingItem(item as ParagraphItem, area, paragraphY);
                TextWrappingStyle style = (item as ParagraphItem).GetTextWrappingStyle();
                if (style == TextWrappingStyle.Behind && m_page != null)
                    m_page.BehindWidgets.Add(widget);
                else
                    floats.Add(widget);
                if (style != TextWrappingStyle.Behind && style != TextWrappingStyle.InFrontOfText)
                    AddWrapFloat(item, area, new WrapFloat { Bounds = GetWrapBounds(item, widget.Bounds), IsTopAndBottom = style == TextWrappingStyle.TopAndBottom,
                        Side = item is WPicture ? (item as WPicture).TextWrappingType : item is WTextBox ? (item as WTextBox).TextBoxFormat.TextWrappingType : (item as ShapeBase).WrapFormat.TextWrappingType });
            }
            m_paragraphFloats = floats;
        }

        /// <summary>Adds a float text wraps around; one in the body over text placed before it on the page has the page laid out again.</summary>
        private void AddWrapFloat(Entity item, Area area, WrapFloat wrap)
        {
            m_wrapFloats.Add(wrap);
            if (!m_canRestart || !area.IsBody || m_pageFloats.ContainsKey(item) || m_movedFloats.Contains(item))
                return;
            for (int c = 0; c <= m_column; c++)
            {
                float placedBottom = c < m_column ? m_bodyBottom : area.Y;
                if (placedBottom > m_columns[c].Y && wrap.Bounds.IntersectsWith(RectangleF.FromLTRB(m_columns[c].X, m_columns[c].Y, m_columns[c].Right, placedBottom)))
                {
                    m_pageFloats[item] = wrap;
                    m_restart = true;
                    return;
                }
            }
        }

        /// <summary>Drops the known floats of the page that are not on it (their anchors went on); true when there were any.</summary>
        private bool DropMovedFloats()
        {
            foreach (Entity item in new List<Entity>(m_pageFloats.Keys))
                if (!Holds(m_body, item))
                {
                    m_pageFloats.Remove(item);
                    m_movedFloats.Add(item);
                    m_movedFloats.Add(item is ParagraphItem ? (item as ParagraphItem).GetOwnerParagraphValue() ?? item : item);
                    m_restart = true;
                }
            return m_restart;
        }

        private static bool Holds(LayoutedWidget widget, Entity item)
        {
            if (widget.Widget == item) return true;
            foreach (LayoutedWidget child in widget.ChildWidgets)
                if (Holds(child, item)) return true;
            return false;
        }

        /// <summary>Takes the floats laid out for the paragraph being laid out (they are added to its first line).</summary>
        private List<LayoutedWidget> TakeParagraphFloats()
        {
            List<LayoutedWidget> floats = m_paragraphFloats;
            m_paragraphFloats = new List<LayoutedWidget>();
            return floats;
        }

        private static RectangleF GetWrapBounds(Entity item, RectangleF bounds)
        {
            WrapFormat wrap = item is ShapeBase ? (item as ShapeBase).WrapFormat : null;
            if (item is WPicture)
            {
                WPicture picture = item as WPicture;
                return RectangleF.FromLTRB(bounds.Left - picture.DistanceFromLeft, bounds.Top - picture.DistanceFromTop, bounds.Right + picture.DistanceFromRight, bounds.Bottom + picture.DistanceFromBottom);
            }
            if (wrap != null)
                return RectangleF.FromLTRB(bounds.Left - wrap.DistanceLeft, bounds.Top - wrap.DistanceTop, bounds.Right + wrap.DistanceRight, bounds.Bottom + wrap.DistanceBottom);
            return RectangleF.Inflate(bounds, 9, 0);
        }

        /// <summary>The widget of a floating item at its position (from its origins, alignments and offsets).</summary>
        private LayoutedWidget LayoutFloatingItem(ParagraphItem item, Area area, float paragraphY)
        {
            float width, height, hPos, vPos;
            HorizontalOrigin hOrigin;
            VerticalOrigin vOrigin;
            ShapeHorizontalAlignment hAlign;
            ShapeVerticalAlignment vAlign;
            if (item is WPicture)
            {
                WPicture p = item as WPicture;
                SizeF size = Measurer.MeasureImage(p);
                width = size.Width; height = size.Height; hPos = p.HorizontalPosition; vPos = p.VerticalPosition;
                hOrigin = p.HorizontalOrigin; vOrigin = p.VerticalOrigin; hAlign = p.HorizontalAlignment; vAlign = p.VerticalAlignment;
            }
            else if (item is WTextBox)
            {
                WTextBoxFormat f = (item as WTextBox).TextBoxFormat;
                width = f.Width; height = f.Height; hPos = f.HorizontalPosition; vPos = f.VerticalPosition;
                hOrigin = f.HorizontalOrigin; vOrigin = f.VerticalOrigin; hAlign = f.HorizontalAlignment; vAlign = f.VerticalAlignment;
            }
            else
            {
                ShapeBase s = item as ShapeBase;
                width = s.Width; height = s.Height; hPos = s.HorizontalPosition; vPos = s.VerticalPosition;
                hOrigin = s.HorizontalOrigin; vOrigin = s.VerticalOrigin; hAlign = s.HorizontalAlignment; vAlign = s.VerticalAlignment;
            }
            WPageSetup setup = m_section.PageSetup;
            float originX, originWidth, originY, originHeight;
            bool inCell = area.IsInCell;
            if (hOrigin == HorizontalOrigin.Page && !inCell) { originX = 0; originWidth = setup.PageSize.Width; }
            else if (hOrigin == HorizontalOrigin.Margin && !inCell && m_body != null) { originX = m_body.Bounds.X; originWidth = setup.ClientWidth; }
            else { originX = area.X; originWidth = area.Width; }
            if (vOrigin == VerticalOrigin.Page && !inCell) { originY = 0; originHeight = setup.PageSize.Height; }
            else if (vOrigin == VerticalOrigin.Margin && !inCell) { originY = Math.Abs(setup.Margins.Top); originHeight = setup.ClientHeight; }
            else if (vOrigin == VerticalOrigin.TopMargin && !inCell) { originY = 0; originHeight = Math.Abs(setup.Margins.Top); }
            else { originY = paragraphY; originHeight = 0; }
            float x = hAlign == ShapeHorizontalAlignment.Left ? originX : hAlign == ShapeHorizontalAlignment.Center ? originX + (originWidth - width) / 2
                : hAlign == ShapeHorizontalAlignment.Right ? originX + originWidth - width : originX + hPos;
            float y = vAlign == ShapeVerticalAlignment.Top ? originY : vAlign == ShapeVerticalAlignment.Center ? originY + (originHeight - height) / 2
                : vAlign == ShapeVerticalAlignment.Bottom ? originY + originHeight - height : originY + vPos;
            RectangleF bounds = new RectangleF(x, y, width, height);
            return LayoutShapeWidget(item, bounds);
        }

        /// <summary>The widget of a picture, shape, text box, chart or group at the given bounds, with the text it holds.</summary>
        private LayoutedWidget LayoutShapeWidget(ParagraphItem item, RectangleF bounds)
        {
            LayoutedWidget widget;
            if (item is WTextBox)
            {
                WTextBox textBox = item as WTextBox;
                widget = LayoutTextBody(textBox, textBox.TextBoxBody, bounds, bounds, textBox.TextBoxFormat.InternalMargin, textBox.TextBoxFormat.TextVerticalAlignment);
                textBox.TextLayoutingBounds = bounds;
            }
            else if (item is Shape)
            {
                Shape shape = item as Shape;
                widget = LayoutTextBody(shape, shape.TextBody, bounds, shape.GetBoundsToLayoutShapeTextBody(shape.AutoShapeType, shape.ShapeGuide, bounds), shape.TextFrame.InternalMargin, shape.TextFrame.TextVerticalAlignment);
                shape.TextLayoutingBounds = bounds;
            }
            else if (item is GroupShape)
            {
                GroupShape group = item as GroupShape;
                widget = LayoutGroup(group, group.ChildShapes, group.Coordinates, bounds);
                group.m_layoutInfo = new LayoutInfo { Size = bounds.Size };
            }
            else
            {
                widget = new LayoutedWidget(item, bounds);
                item.m_layoutInfo = new LayoutInfo { Size = bounds.Size };
            }
            return widget;
        }

        /// <summary>A group's widget with its members placed by its child coordinate space; nested groups likewise.</summary>
        private LayoutedWidget LayoutGroup(ShapeBase group, ChildShapeCollection shapes, GroupCoordinates c, RectangleF bounds)
        {
            LayoutedWidget widget = new LayoutedWidget(group, bounds);
            float sx = c.ExtentX > 0 ? bounds.Width / c.ExtentX : 1, sy = c.ExtentY > 0 ? bounds.Height / c.ExtentY : 1;
            foreach (Entity child in shapes)
            {
                ChildShape shape = child as ChildShape;
                if (shape == null) continue;
                RectangleF childBounds = new RectangleF(bounds.X + (shape.HorizontalPosition - c.OffsetX) * sx, bounds.Y + (shape.VerticalPosition - c.OffsetY) * sy, shape.Width * sx, shape.Height * sy);
                ChildGroupShape inner = shape as ChildGroupShape;
                if (inner != null) { widget.AddChild(LayoutGroup(inner, inner.ChildShapes, inner.Coordinates, childBounds)); continue; }
                shape.TextLayoutingBounds = childBounds;
                // An auto shape's text goes in the part its geometry leaves for text, as for a shape outside a group.
                RectangleF text = shape.ElementType == EntityType.AutoShape ? shape.GetOwnerGroupShape().ConvertChildShapeToShape(shape).GetBoundsToLayoutShapeTextBody(shape.AutoShapeType, shape.ShapeGuide, childBounds) : childBounds;
                widget.AddChild(LayoutTextBody(shape, shape.TextBody, childBounds, text, shape.TextFrame.InternalMargin, shape.TextFrame.TextVerticalAlignment));
            }
            return widget;
        }

        /// <summary>Lays a text body out in the text part of a shape less the internal margins, aligned vertically.</summary>
        private LayoutedWidget LayoutTextBody(ParagraphItem owner, WTextBody body, RectangleF bounds, RectangleF text, InternalMargin margin, VerticalAlignment align)
        {
            LayoutedWidget widget = new LayoutedWidget(owner, bounds);
            owner.m_layoutInfo = new LayoutInfo { Size = bounds.Size };
            if (body == null)
                return widget;
            LayoutedWidget content = new LayoutedWidget(owner, widget.Bounds);
            float top = text.Y + margin.Top, bottom = text.Bottom - margin.Bottom;
            Area area = new Area { X = text.X + margin.Left, Width = Math.Max(0, text.Width - margin.Left - margin.Right), Top = top, Y = top, Bottom = float.MaxValue, Container = content, IsInCell = true };
            List<WrapFloat> saved = new List<WrapFloat>(m_wrapFloats);
            m_wrapFloats.Clear();
            LayoutItems(body.ChildEntities, new BodyPos(), area);
            m_wrapFloats.Clear();
            m_wrapFloats.AddRange(saved);
            float free = bottom - area.Y, shift = align == VerticalAlignment.Middle ? free / 2 : align == VerticalAlignment.Bottom ? free : 0;
            foreach (LayoutedWidget child in content.ChildWidgets)
            {
                if (shift > 0) child.ShiftLocation(0, shift);
                widget.AddChild(child);
            }
            return widget;
        }

        /// <summary>The frame properties an item is laid out by: a framed paragraph's, or a framed table's first paragraph's.</summary>
        private static WParagraphFormat GetFrameFormat(Entity item)
        {
            WParagraph paragraph = item as WParagraph;
            WTable table = item as WTable;
            if (table != null && table.IsFrame && !table.IsInCell)
                paragraph = table.Rows[0].Cells[0].Paragraphs[0];
            else if (paragraph == null || !paragraph.ParagraphFormat.IsInFrame())
                return null;
            return paragraph.ParagraphFormat.DropCap == 0 ? paragraph.ParagraphFormat : null;
        }

        /// <summary>Lays the items of a frame out at the frame's size and position (alignment codes -4, -8 ... or an offset from
        /// the margin, page or column and the margin, page or text); text after it wraps around it.
        /// False when a frame that goes with the text does not fit on the rest of the page.</summary>
        private bool LayoutFrame(EntityCollection items, int first, int end, WParagraphFormat frame, Area area)
        {
            WPageSetup setup = m_section.PageSetup;
            List<WrapFloat> saved = new List<WrapFloat>(m_wrapFloats);
            m_wrapFloats.Clear();
            LayoutedWidget box = new LayoutedWidget(area.Container.Widget);
            Area inner = new Area { Width = frame.FrameWidth > 0 ? frame.FrameWidth : area.Width, Bottom = float.MaxValue, Container = box };
            Snapshot start = TakeSnapshot(inner);
            LayoutItems(items, new BodyPos { Index = first }, inner, end);
            float width = inner.Width, height = inner.Y;
            if (frame.FrameWidth <= 0)
            {
                width = 0;
                foreach (LayoutedWidget item in box.ChildWidgets)
                    width = Math.Max(width, GetContentRight(item));
                width = Math.Min(area.Width, width + 0.5f);
            }
            Restore(inner, start);
            height = frame.FrameHeightRule == 2 ? frame.FrameHeight : frame.FrameHeightRule == 1 ? Math.Max(frame.FrameHeight, height) : height;
            bool even = m_doc.DOP.MirrorMargins && m_page != null && m_page.Number % 2 == 0;
            float refX = frame.FrameHorizontalPos == 1 ? 0 : frame.FrameHorizontalPos == 0 && m_body != null ? m_body.Bounds.X : area.X;
            float refWidth = frame.FrameHorizontalPos == 1 ? setup.PageSize.Width : frame.FrameHorizontalPos == 0 && m_body != null ? setup.ClientWidth : area.Width;
            float fx = frame.FrameX, fy = frame.FrameY;
            int hCode = fx <= 0 && fx >= -16 && fx % 4 == 0 ? (int)-fx / 4 : -1;
            if (hCode == 3 || hCode == 4) hCode = hCode == 3 == even ? 2 : 0;
            float x = hCode == 0 ? refX : hCode == 1 ? refX + (refWidth - width) / 2 : hCode == 2 ? refX + refWidth - width : refX + fx;
            float y = area.Y + fy;
            if (frame.FrameVerticalPos != 2)
            {
                float refY = frame.FrameVerticalPos == 1 ? 0 : Math.Abs(setup.Margins.Top), refHeight = frame.FrameVerticalPos == 1 ? setup.PageSize.Height : setup.ClientHeight;
                int vCode = fy < 0 && fy >= -20 && fy % 4 == 0 ? (int)-fy / 4 : 0;
                y = vCode == 0 ? refY + fy : vCode == 2 ? refY + (refHeight - height) / 2 : vCode == 3 || vCode == 5 ? refY + refHeight - height : refY;
            }
            else if (area.IsBody && y + height > area.Bottom + 0.01f && !area.IsAtTop)
            {
                m_wrapFloats.AddRange(saved);
                return false;
            }
            Area placed = new Area { X = x, Width = width, Top = y, Y = y, Bottom = float.MaxValue, Container = area.Container };
            int placedFrom = area.Container.ChildWidgets.Count;
            LayoutItems(items, new BodyPos { Index = first }, placed, end);
            // The borders of a frame with a set height go round the whole frame, not its text only.
            LayoutedWidget last = area.Container.ChildWidgets.Count > placedFrom ? area.Container.ChildWidgets[area.Container.ChildWidgets.Count - 1] : null;
            if (frame.FrameHeightRule != 0 && last != null && last.Widget is WParagraph && last.Bounds.Bottom < y + height)
                last.Bounds = new RectangleF(last.Bounds.X, last.Bounds.Y, last.Bounds.Width, y + height - last.Bounds.Y);
            m_wrapFloats.Clear();
            m_wrapFloats.AddRange(saved);
            float h = frame.FrameHorizontalDistanceFromText, v = frame.FrameVerticalDistanceFromText;
            HeaderFooterType? header = (area.Container.Widget as HeaderFooter)?.Type;
            // Text wraps around the frame; not in a footer or note, which are laid out away from their place and moved.
            if (frame.WrapFrameAround != 3 && (area.IsBody || area.IsInCell || header == HeaderFooterType.OddHeader || header == HeaderFooterType.EvenHeader || header == HeaderFooterType.FirstPageHeader))
                AddWrapFloat(items[first], area, new WrapFloat { Bounds = RectangleF.FromLTRB(x - h, y - v, x + width + h, y + height + v), IsTopAndBottom = frame.WrapFrameAround == 1, Side = TextWrappingType.Both });
            return true;
        }

        /// <summary>The right end of a laid-out table, or of the text of a paragraph's longest line.</summary>
        private static float GetContentRight(LayoutedWidget item)
        {
            if (item.Widget is WTable)
                return item.Bounds.Right;
            float right = 0;
            foreach (LayoutedWidget line in item.ChildWidgets)
            {
                float x = line.Bounds.X;
                foreach (LayoutedWidget child in line.ChildWidgets)
                    x += IsFloating(child.Widget as Entity) ? 0 : child.Bounds.Width;
                right = Math.Max(right, x);
            }
            return right;
        }

        /// <summary>Narrows a line to the first gap beside the floats it meets (each float leaves text the sides its wrap type gives)
        /// in reading order, after from when a row goes on; returns a lower y when the line must go below a float.</summary>
        private float FitBesideFloats(float y, float height, bool rtl, float from, ref float left, ref float right, List<RectangleF> intersecting)
        {
            List<KeyValuePair<float, float>> blocks = new List<KeyValuePair<float, float>>();
            float below = y, next = float.MaxValue;
            foreach (WrapFloat f in m_wrapFloats)
            {
                if (f.Bounds.Bottom <= y || f.Bounds.Top >= y + height || f.Bounds.Right <= left || f.Bounds.Left >= right)
                    continue;
                if (f.IsTopAndBottom)
                {
                    below = Math.Max(below, f.Bounds.Bottom);
                    continue;
                }
                intersecting.Add(f.Bounds);
                next = Math.Min(next, f.Bounds.Bottom);
                TextWrappingType side = f.Side != TextWrappingType.Largest ? f.Side : f.Bounds.Left - left >= right - f.Bounds.Right ? TextWrappingType.Left : TextWrappingType.Right;
                blocks.Add(new KeyValuePair<float, float>(side == TextWrappingType.Right ? left : f.Bounds.Left, side == TextWrappingType.Left ? right : f.Bounds.Right));
            }
            if (below > y)
                return below;
            if (blocks.Count == 0 && float.IsNaN(from))
                return y;
            blocks.Sort((a, b) => a.Key.CompareTo(b.Key));
            List<KeyValuePair<float, float>> gaps = new List<KeyValuePair<float, float>>();
            float x = left;
            foreach (KeyValuePair<float, float> block in blocks)
            {
                if (block.Key - x >= 18) gaps.Add(new KeyValuePair<float, float>(x, block.Key));
                x = Math.Max(x, block.Value);
            }
            if (right - x >= 18 || blocks.Count == 0) gaps.Add(new KeyValuePair<float, float>(x, right));
            if (rtl) gaps.Reverse();
            foreach (KeyValuePair<float, float> gap in gaps)
                if (float.IsNaN(from) || (rtl ? gap.Value <= from + 0.01f : gap.Key >= from - 0.01f))
                {
                    left = gap.Key;
                    right = gap.Value;
                    return y;
                }
            return next;
        }
    }
}
