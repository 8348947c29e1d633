/*
 * Routes each layouted widget to the draw overload for its kind, and holds helpers that the
 * drawing code calls around that routing. Draw(IWidget) sends document entities to typed overloads
 * by EntityType, sends split widgets to their own overloads, and sends anything else to DrawImpl.
 * Draw(SplitWidgetContainer) first re-aligns the last line of a split paragraph and then
 * dispatches the real container. The watermark helpers walk header/footer paragraphs and tables,
 * recursing into nested tables, to find floating pictures or shapes ordered against the watermark.
 * State shared across calls includes the formFieldEnd field used by IsTextRange, the
 * ClipBoundsContainer stack read by IsNeedToClip, and the Bookmarks list filled while drawing.
 */
using System;
using System.Drawing;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.Layouting;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Barcode;
using System.Drawing.Imaging;
using System.IO.Compression;
using Syncfusion.Compression;
using System.Security.Cryptography;
using Syncfusion.Pdf.Primitives;
using Syncfusion.OfficeChart;
using Syncfusion.DocIO.DLS.Convertors;
using Syncfusion.Office;
using Syncfusion.OfficeChart.Implementation;
using System.Runtime.InteropServices;
using System.Linq;
using Syncfusion.DocToPDFConverter;

namespace Syncfusion.DocToPdfConverter.Rendering
{
    internal partial class PDFDrawingContext : DocumentLayouter
    {
        #region Private Methods
        /// <summary>
        /// Fills a small triangle whose base runs from X-2 to X+2 at the given Y and whose apex
        /// sits 3 units higher at X; for position (10,20) the corners are (8,20), (12,20) and
        /// (10,17).
        /// </summary>
        void DrawMarkupTriangles(PointF position, Color revisionColor)
        {
            PdfBrush brush = new PdfSolidBrush(revisionColor);
            PdfPath path = new PdfPath();
            PointF topPoint = new PointF(position.X - 2, position.Y);
            PointF bottomPoint = new PointF(position.X + 2, position.Y);
            // The base points are built before Y is lowered so that they keep the original Y.
            // PointF is a struct, so this change does not reach the caller.
            position.Y -= 3;
            path.StartFigure();
            path.AddLine(topPoint, bottomPoint);
            path.AddLine(bottomPoint, position);
            path.AddLine(position, topPoint);
            path.CloseFigure();
            this.PDFGraphics.DrawPath(brush, path);
        }
        /// <summary>
        /// Treats a text watermark as empty when nothing but space characters remains after
        /// trimming, and a picture watermark as empty when it has no picture; every other watermark
        /// returns false.
        /// </summary>
        bool IsEmptyWaterMark(Syncfusion.DocIO.DLS.Watermark waterMark)
        {
            if (waterMark is TextWatermark && (waterMark as TextWatermark).Text.Trim(new char[] { ControlChar.SpaceChar }) == string.Empty)
            {
                return true;
            }
            if (waterMark is PictureWatermark && (waterMark as PictureWatermark).Picture == null)
                return true;
            return false;
        }
        /// <summary>
        /// Checks the header/footer's top-level paragraphs and tables in order and returns true at
        /// the first one holding a qualifying floating item. Other child kinds leave the flag
        /// unchanged, and an empty header/footer gives false.
        /// </summary>
        bool IsWaterMarkNeedToBeDraw(Page page, HeaderFooter headerFooter)
        {
            bool IsDraw = false;
            for (int i = 0; i < headerFooter.ChildEntities.Count; i++)
            {
                if(headerFooter.ChildEntities[i] is WParagraph)
                {
                    WParagraph paragraph = headerFooter.ChildEntities[i] as WParagraph;
                    IsDraw = IsWaterMarkInParagraph(paragraph, page);
                }
                else if(headerFooter.ChildEntities[i] is WTable)
                {
                    WTable table = headerFooter.ChildEntities[i] as WTable;
                    IsDraw = IsWaterMarkInTable(table, page);
                }
                if(IsDraw)
                {
                    return true;
                }
            }
            return IsDraw;
        }
        /// <summary>
        /// Only non-inline pictures and shapes are tested; inline ones and all other children are
        /// ignored. Pictures pass OrderIndex and shapes pass ZOrderPosition as the order value.
        /// </summary>
        bool IsWaterMarkInParagraph(WParagraph paragraph, Page page)
        {
            bool IsDraw = false;
            for(int i =0;i<paragraph.ChildEntities.Count;i++)
            {
                if(paragraph.ChildEntities[i] is WPicture)
                {
                    if((paragraph.ChildEntities[i] as WPicture).TextWrappingStyle != TextWrappingStyle.Inline)
                    {
                        WPicture picture = paragraph.ChildEntities[i] as WPicture;
                        IsDraw = IsWaterMarkOrderHasChanged(picture.OrderIndex, picture.IsBelowText, page); 
                    }
                }
                else if (paragraph.ChildEntities[i] is Shape)
                {
                    if ((paragraph.ChildEntities[i] as Shape).WrapFormat.TextWrappingStyle != TextWrappingStyle.Inline)
                    {
                        Shape shape = paragraph.ChildEntities[i] as Shape;
                        IsDraw = IsWaterMarkOrderHasChanged(shape.ZOrderPosition, shape.IsBelowText, page);
                    }
                }
                if (IsDraw)
                {
                    return true;
                }
            }
            return IsDraw;
        }
        /// <summary>
        /// Visits every cell of every row and recurses into nested tables, returning true as soon
        /// as any paragraph or inner table qualifies.
        /// </summary>
        bool IsWaterMarkInTable(WTable table, Page page)
        {
            bool IsDraw = false;
            for(int i = 0;i<table.Rows.Count;i++)
            {
                for(int j = 0;j<table.Rows[i].Cells.Count;j++)
                {
                    WTableCell tableCell = table.Rows[i].Cells[j];
                    for(int k = 0;k<tableCell.ChildEntities.Count;k++)
                    {
                        if(tableCell.ChildEntities[k] is WParagraph)
                        {
                            IsDraw = IsWaterMarkInParagraph(tableCell.ChildEntities[k] as WParagraph, page);
                        }
                        else if(tableCell.ChildEntities[k] is WTable)
                        {
                            IsDraw = IsWaterMarkInTable(tableCell.ChildEntities[k] as WTable, page);
                        }
                        if(IsDraw)
                            return true;
                    }
                }
            }
            return IsDraw;
        }
        /// <summary>
        /// The order value is compared with the OrderIndex of the current header's watermark.
        /// Example: an item at 2 against a watermark at 5 gives true in every mode. An item at 7
        /// with IsBelowText set gives true outside Word2013 mode but false in Word2013 mode.
        /// </summary>
        bool IsWaterMarkOrderHasChanged(int OrderIndex, bool IsBelowText, Page page)
        {
            bool orderIndex;
            // The compatibility mode is matched by its enum name as text, so only the Word2013
            // value takes the order-only branch.
            if ((page.DocSection.Document.Settings.CompatibilityMode).ToString() == "Word2013")
                orderIndex = OrderIndex < (GetCurrentHeader(page.DocSection) as HeaderFooter).Watermark.OrderIndex;
            else
            {
                orderIndex = OrderIndex < (GetCurrentHeader(page.DocSection) as HeaderFooter).Watermark.OrderIndex || IsBelowText;
            }
            if (orderIndex)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Before the container is dispatched, the last line of a split paragraph may be re-aligned
        /// as a final line. This happens only when that line is not already marked last, its first
        /// item is not Distributed, and its last item is text (SplitStringWidget or WTextRange). It
        /// removes the word spacing that justification added.
        /// </summary>
        internal void Draw(SplitWidgetContainer widget, LayoutedWidget layoutedWidget)
        {
            if (layoutedWidget.ChildWidgets.Count > 0)
            {
                LayoutedWidget layoutedLine = layoutedWidget.ChildWidgets[0];
                if (layoutedLine.Widget is SplitWidgetContainer && layoutedLine.ChildWidgets.Count > 0)
                {
                    WParagraph paragraph = (layoutedLine.Widget as SplitWidgetContainer).RealWidgetContainer as WParagraph;

                    LayoutedWidget layoutedWidget1 = layoutedLine.ChildWidgets[layoutedLine.ChildWidgets.Count - 1];
                    int index = layoutedWidget1.ChildWidgets.Count;
                    // index > 0 guards both the ChildWidgets[0] and ChildWidgets[index - 1]
                    // accesses when a line has no items.
                    if (index > 0 && layoutedWidget1.ChildWidgets[0].HorizontalAlign != HAlignment.Distributed)
                    {
                        if (layoutedWidget1.ChildWidgets[index - 1].Widget is SplitStringWidget || layoutedWidget1.ChildWidgets[index - 1].Widget is WTextRange)
                        {
                            if (!layoutedWidget1.IsLastLine)
                            {
                                for (int i = 0; i < layoutedWidget1.ChildWidgets.Count; i++)
                                {
                                    // Each item on the line is flagged as last-line before
                                    // AlignChildWidgets recomputes its bounds.
                                    layoutedWidget1.ChildWidgets[i].IsLastLine = true;
                                }
                                AlignChildWidgets(layoutedWidget1, paragraph);
                            }
                        }
                    }
                }
            }
            // The cast to IWidget selects the entity-type dispatcher instead of the
            // IWidgetContainer overload.
            Draw((IWidget)widget.RealWidgetContainer, layoutedWidget);
        }

        /// <summary>
        /// Insertion sort by ascending Bounds.X into a new list. A widget goes before the first
        /// entry with a strictly larger X, so equal X values keep their input order; X values 30,
        /// 10, 20 come out as 10, 20, 30.
        /// </summary>
        LayoutedWidgetList SortLayoutWidgetsWithXPosition(LayoutedWidgetList childWidgets)
        {
            LayoutedWidgetList widgetList = new LayoutedWidgetList();
            for (int i = 0; i <= childWidgets.Count - 1; i++)
            {
                LayoutedWidget widget = childWidgets[i];
                int j = 0;
                while (true)
                {
                    if (widgetList.Count == 0)
                    {
                        widgetList.Insert(0, widget);
                        break;
                    }
                    else if (j == widgetList.Count)
                    {
                        widgetList.Add(widget);
                        break;
                    }
                    if (widget.Bounds.X < widgetList[j].Bounds.X)
                    {
                        widgetList.Insert(j, widget);
                        break;
                    }
                    j++;
                }
            }
            return widgetList;
        }

        /// <summary>
        /// Re-packs a line's items side by side without justification space, working on an X-sorted
        /// copy. Left-to-right: the first item keeps its X, and its width loses Spaces*WordSpace.
        /// Each later item starts at the previous right edge, and its width shrinks by
        /// Spaces*WordSpace only when SubWidth is non-zero. Example: first X=10, W=50, Spaces=2,
        /// WordSpace=3 gives width 44. A next item with W=40, Spaces=1, WordSpace=3 gets X=54 and
        /// width 37.
        /// </summary>
        void AlignChildWidgets(LayoutedWidget LastLine, WParagraph paragraph)
        {
            LayoutedWidgetList childWidgets = SortLayoutWidgetsWithXPosition(LastLine.ChildWidgets);

            bool isBidi = false;
            if (paragraph != null)
                isBidi = paragraph.ParagraphFormat.Bidi;

            int startXPosition = 0;
            // For right-to-left paragraphs, work starts at the right-most item and moves leftward.
            if (isBidi)
                startXPosition = childWidgets.Count - 1;
            // When the line's first item is a line-number text range in a left-to-right paragraph,
            // alignment starts at index 1 so that the number keeps its bounds.
            if (paragraph != null && LastLine.ChildWidgets[0].Widget is WTextRange && (LastLine.ChildWidgets[0].Widget as WTextRange).m_layoutInfo != null
                && ((LastLine.ChildWidgets[0].Widget as WTextRange).m_layoutInfo as LayoutInfo).IsLineNumberItem && !isBidi)
                startXPosition = 1;
            if (isBidi)
            {
                // The right-most item moves right by its space amount and narrows by the same
                // amount, so its right edge stays put.
                childWidgets[startXPosition].Bounds = new RectangleF(childWidgets[startXPosition].Bounds.X + Convert.ToSingle(childWidgets[startXPosition].Spaces * childWidgets[startXPosition].WordSpace), childWidgets[startXPosition].Bounds.Y, childWidgets[startXPosition].Bounds.Width - Convert.ToSingle(childWidgets[startXPosition].Spaces * childWidgets[startXPosition].WordSpace), childWidgets[startXPosition].Bounds.Height);
                float xPos = childWidgets[startXPosition].Bounds.X;
                // Each item to the left is placed so that it ends at the running xPos, which then
                // moves left by that item's reduced width.
                for (int i = startXPosition - 1; i >= 0; i--)
                {
                    LayoutedWidget prevLayoutWidget = childWidgets[i + 1];
                    LayoutedWidget layoutedWidget = childWidgets[i];
                    {
                        // A pair is re-placed only when neither side is a text box, picture,
                        // chart, shape or group shape; floating-type items keep their bounds.
                        if (!(prevLayoutWidget.Widget is WTextBox) && !(prevLayoutWidget.Widget is WPicture) && !(prevLayoutWidget.Widget is WChart) && !(prevLayoutWidget.Widget is Shape) && !(prevLayoutWidget.Widget is GroupShape) &&
                            !(layoutedWidget.Widget is WTextBox) && !(layoutedWidget.Widget is WPicture) && !(layoutedWidget.Widget is WChart) && !(layoutedWidget.Widget is Shape) && !(layoutedWidget.Widget is GroupShape))
                        {
                            float width = layoutedWidget.Bounds.Width - ((layoutedWidget.SubWidth != 0) ? Convert.ToSingle(layoutedWidget.Spaces * layoutedWidget.WordSpace) : 0);
                            xPos -= width;
                            layoutedWidget.Bounds = new RectangleF(xPos, layoutedWidget.Bounds.Y, width, layoutedWidget.Bounds.Height);
                        }
                    }
                }
            }
            else
            {
                childWidgets[startXPosition].Bounds = new RectangleF(childWidgets[startXPosition].Bounds.X, childWidgets[startXPosition].Bounds.Y, childWidgets[startXPosition].Bounds.Width - Convert.ToSingle(childWidgets[startXPosition].Spaces * childWidgets[startXPosition].WordSpace), childWidgets[startXPosition].Bounds.Height);
                for (int i = startXPosition + 1; i < childWidgets.Count; i++)
                {
                    LayoutedWidget prevLayoutWidget = childWidgets[i - 1];
                    LayoutedWidget layoutedWidget = childWidgets[i];
                    {
                        if (!(prevLayoutWidget.Widget is WTextBox) && !(prevLayoutWidget.Widget is WPicture) && !(prevLayoutWidget.Widget is WChart) && !(prevLayoutWidget.Widget is Shape) && !(prevLayoutWidget.Widget is GroupShape) &&
                            !(layoutedWidget.Widget is WTextBox) && !(layoutedWidget.Widget is WPicture) && !(layoutedWidget.Widget is WChart) && !(layoutedWidget.Widget is Shape) && !(layoutedWidget.Widget is GroupShape))
                        {
                            float width = layoutedWidget.Bounds.Width - ((layoutedWidget.SubWidth != 0) ? Convert.ToSingle(layoutedWidget.Spaces * layoutedWidget.WordSpace) : 0);
                            layoutedWidget.Bounds = new RectangleF(prevLayoutWidget.Bounds.X + prevLayoutWidget.Bounds.Width, layoutedWidget.Bounds.Y, width, layoutedWidget.Bounds.Height);
                        }
                    }
                }
            }
            // Empties only the temporary sorted list; the widgets it held were already updated in
            // place and remain in LastLine.ChildWidgets.
            childWidgets.Clear();
        }
        /// <summary>
        /// Containers are forwarded to DrawImpl, which is virtual with an empty body here, so a
        /// derived context decides how containers are drawn.
        /// </summary>
        internal void Draw(IWidgetContainer widget, LayoutedWidget ltWidget)
        {
            DrawImpl(widget, ltWidget);
        }

        internal virtual void DrawImpl(IWidgetContainer widget, LayoutedWidget ltWidget)
        {
        }
        /// <summary>
        /// The typed casts choose the overload at compile time. Footnotes go straight to DrawImpl,
        /// and entity types not listed fall through to DrawImpl(layoutedWidget), as do widgets of
        /// unknown kinds.
        /// </summary>
        internal void Draw(IWidget widget, LayoutedWidget layoutedWidget)
        {
            if (widget is Entity)
            {
                switch ((widget as Entity).EntityType)
                {
                    case EntityType.BookmarkStart:
                        Draw(widget as BookmarkStart, layoutedWidget);
                        break;
                    case EntityType.Picture:
                        Draw(widget as WPicture, layoutedWidget);
                        break;
                    case EntityType.AutoShape:
                        Draw(widget as Shape, layoutedWidget);
                        break;
                    case EntityType.TextBox:
                        Draw(widget as WTextBox, layoutedWidget);
                        break;
                    case EntityType.TextRange:
                        Draw(widget as WTextRange, layoutedWidget);
                        break;
                    case EntityType.Chart:
                        Draw(widget as WChart, layoutedWidget);
                        break;
                    case EntityType.TableRow:
                        Draw(widget as WTableRow, layoutedWidget);
                        break;
                    case EntityType.TableCell:
                        Draw(widget as WTableCell, layoutedWidget);
                        break;
                    case EntityType.Table:
                        Draw(widget as WTable, layoutedWidget);
                        break;
                    case EntityType.Symbol:
                        Draw(widget as WSymbol, layoutedWidget);
                        break;
                    case EntityType.Paragraph:
                        Draw(widget as WParagraph, layoutedWidget);
                        break;
                    case EntityType.OleObject:
                        Draw(widget as WOleObject, layoutedWidget);
                        break;
                    case EntityType.Field:
                        Draw(widget as WField, layoutedWidget);
                        break;
                    case EntityType.DropDownFormField:
                        Draw(widget as WDropDownFormField, layoutedWidget);
                        break;
                    case EntityType.CheckBox:
                        Draw(widget as WCheckBox, layoutedWidget);
                        break;
                    case EntityType.AbsoluteTab:
                        Draw(widget as WAbsoluteTab, layoutedWidget);
                        break;
                    case EntityType.BlockContentControl:
                        Draw(widget as BlockContentControl, layoutedWidget);
                        break;
                    case EntityType.InlineContentControl:
                        Draw(widget as InlineContentControl, layoutedWidget);
                        break;
                    case EntityType.Footnote:
                        DrawImpl(widget as WFootnote, layoutedWidget);
                        break;
                    case EntityType.ChildShape:
                        Draw(widget as ChildShape, layoutedWidget);
                        break;
                    case EntityType.Math:
                        // A separate MathRenderer is created for each math object, bound to this
                        // context, and disposed once that object is drawn.
                        MathRenderer mathRenderer = new MathRenderer(this);
                        mathRenderer.Draw(widget as WMath, layoutedWidget);
                        mathRenderer.Dispose();
                        break;
                    case EntityType.CommentMark:
                        Draw(widget as WCommentMark, layoutedWidget);
                        break;
                    default:
                        DrawImpl(layoutedWidget);
                        break;
                }
            }
            else if (widget is SplitWidgetContainer)
            {
                Draw(widget as SplitWidgetContainer, layoutedWidget);
            }
            else if (widget is SplitStringWidget)
            {
                Draw(widget as SplitStringWidget, layoutedWidget);
            }
            else if (widget is SplitTableWidget)
            {
                Draw(widget as SplitTableWidget, layoutedWidget);
            }
            else if (widget is LeafEmtyWidget)
            {
                Draw(widget as LeafEmtyWidget, layoutedWidget);
            }
            else
            {
                DrawImpl(layoutedWidget);
            }
        }
        /// <summary>
        /// Hidden group shapes, child group shapes and child shapes are always skipped. Hidden auto
        /// shapes and text boxes are skipped only when rotated, so a hidden shape with rotation 0
        /// is not skipped. Editable range markers and all other types are never skipped.
        /// </summary>
        bool IsNeedToSkip(IWidget widget)
        {
            bool isNeedToSkip = false;
            if (widget is Entity)
            {
                switch ((widget as Entity).EntityType)
                {
                    case EntityType.EditableRangeStart:
                    case EntityType.EditableRangeEnd:
                        break;
                    case EntityType.AutoShape:
                        if (!(widget as Shape).Visible && (widget as Shape).Rotation != 0)
                        {
                            isNeedToSkip = true;
                        }
                        break;
                    case EntityType.TextBox:
                        if (!(widget as WTextBox).Visible && (widget as WTextBox).TextBoxFormat.Rotation != 0)
                        {
                            isNeedToSkip = true;
                        }
                        break;
                    case EntityType.GroupShape:
                        if (!(widget as GroupShape).Visible)
                        {
                            isNeedToSkip = true;
                        }
                        break;
                    case EntityType.ChildGroupShape:
                        if (!(widget as ChildGroupShape).Visible)
                        {
                            isNeedToSkip = true;
                        }
                        break;
                    case EntityType.ChildShape:
                        if (!(widget as ChildShape).Visible)
                        {
                            isNeedToSkip = true;
                        }
                        break;
                }
            }
            return isNeedToSkip;
        }

        /// <summary>
        /// AllPages always draws. AllExceptFirstPage draws when the previous page has the same
        /// Setup.OwnerBase. FirstPage draws on page 0 or when the owner differs from the previous
        /// page's. Any other apply type draws nothing.
        /// </summary>
        internal void DrawPageBorder(int pageNumber, PageCollection pageCollection)
        {
            bool isDrawPageBorder = false;
            Page page = pageCollection[pageNumber];
            switch (page.Setup.PageBordersApplyType)
            {
                case Syncfusion.DocIO.PageBordersApplyType.AllExceptFirstPage:
                    if (pageNumber > 0 && page.Setup.OwnerBase == pageCollection[pageNumber - 1].Setup.OwnerBase)
                    {
                        isDrawPageBorder = true;
                    }
                    break;
                case Syncfusion.DocIO.PageBordersApplyType.AllPages:
                    {
                        isDrawPageBorder = true;
                    }
                    break;
                case Syncfusion.DocIO.PageBordersApplyType.FirstPage:
                    if (pageNumber == 0 || (pageNumber > 0 && page.Setup.OwnerBase != pageCollection[pageNumber - 1].Setup.OwnerBase))
                    {
                        isDrawPageBorder = true;
                    }
                    break;
            }

            if (isDrawPageBorder && page.PageWidgets.Count != 0)
            {
                // This call assumes that a page with any widgets has at least three of them,
                // because the first three widgets' bounds are passed.
                DrawPageBorder(page.Setup, page.PageWidgets[0].Bounds, page.PageWidgets[1].Bounds, page.PageWidgets[2].Bounds);
            }
        }

        #endregion

        #region Draw Methods

        internal void Draw(BookmarkStart bookmarkStart, LayoutedWidget ltWidget)
        {
            // Names starting with an underscore are left out, and nothing is recorded unless the
            // ExportBookmarks flags include Bookmarks. Each entry stores the name, the current
            // page number and the layouted bounds.
            if (!bookmarkStart.Name.StartsWithExt("_") && (this.ExportBookmarks & ExportBookmarkType.Bookmarks) != 0)
                Bookmarks.Add(new BookmarkPosition(bookmarkStart.Name, DocumentLayouter.PageNumber, ltWidget.Bounds));
        }

        /// <summary>
        /// Tests the item against the clip rectangle on top of the stack; a null or empty stack
        /// means no clipping. Left edges are compared after rounding to 2 decimals, top and right
        /// edges exactly, and bottoms after rounding to whole units, where touching counts as
        /// outside. Example: a bottom of 99.6 against 100.2 rounds to 100 against 100 and is
        /// clipped.
        /// </summary>
        bool IsNeedToClip(RectangleF itemBounds)
        {
            if (ClipBoundsContainer == null || ClipBoundsContainer.Count == 0)
                return false;
            RectangleF bounds = ClipBoundsContainer.Peek();
            if (Math.Round(itemBounds.X, 2) < Math.Round(bounds.X, 2))
                return true;
            if (itemBounds.Y < bounds.Y)
                return true;
            if (itemBounds.Right > bounds.Right)
                return true;
            if (Math.Round(itemBounds.Bottom) >= Math.Round(bounds.Bottom))
                return true;
            return false;
        }

        /// <summary>
        /// Remaps three highlight colours to explicit RGB values: Green to (0,255,0), Gold to
        /// (128,128,0), and the colour named "808080" to (128,128,128). All others are returned
        /// unchanged.
        /// </summary>
        Color GetHightLightColor(Color hightLightColor)
        {
            Color color = hightLightColor;
            if (hightLightColor == Color.Green)
                color = Color.FromArgb(255, 0, 255, 0);
            else if (hightLightColor == Color.Gold)
                color = Color.FromArgb(255, 128, 128, 0);
            else if (hightLightColor.Name == "808080")
                color = Color.FromArgb(255, 128, 128, 128);
            return color;
        }

        /// <summary>
        /// Returns true at the first text range that is non-empty, not only whitespace, not after
        /// an OLE object and not laid out as a tab. Text, check box and drop-down form fields are
        /// stepped over by jumping to their field end. When a field ends in a later paragraph, that
        /// end is kept in formFieldEnd and scanning stops. Later calls return false until the
        /// paragraph holding that end is reached; there, scanning resumes after the end.
        /// </summary>
        internal bool IsTextRange(WParagraph paragraph)
        {
            for (int i = 0; i < paragraph.ChildEntities.Count; i++)
            {
                Entity childEntity = paragraph.ChildEntities[i];
                if (formFieldEnd != null)
                {
                    if (!paragraph.ChildEntities.Contains(formFieldEnd))
                        break;
                    // Setting i to the end's index lets the loop increment continue with the
                    // entity after the field end; the entity at the current position is not
                    // examined.
                    i = formFieldEnd.Index;
                    formFieldEnd = null;
                }
                else if (childEntity.EntityType == EntityType.TextFormField || childEntity.EntityType == EntityType.CheckBox || childEntity.EntityType == EntityType.DropDownFormField)
                {
                    WField field = childEntity as WField;
                    if (field.FieldEnd != null && formFieldEnd == null)
                    {
                        // If the field ends inside this paragraph, scanning jumps past its end;
                        // otherwise the end is stored for later paragraphs, and this paragraph
                        // reports no text.
                        if (field.FieldEnd.GetOwnerParagraphValue() == paragraph)
                            i = field.FieldEnd.Index;
                        else
                        {
                            formFieldEnd = field.FieldEnd;
                            break;
                        }
                    }
                }
                else
                {
                    WTextRange textRange = childEntity as WTextRange;
                    if (textRange != null)
                    {
                        if (!((textRange.PreviousSibling is WOleObject) || (textRange.m_layoutInfo is TabsLayoutInfo) || textRange.Text == "" || StringParser.IsWhitespace(textRange.Text)))
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Draws a single black space at the layouted widget's top-left corner, using the font of
        /// the paragraph's break character. ReSetTag is called after the text is drawn.
        /// </summary>
        internal void DrawEmptyString(LayoutedWidget layoutedWidget, WParagraph paragraph)
        {
            WCharacterFormat breakCharFormat = paragraph.BreakCharacterFormat;
            string text = " ";
            string fontStyle = GetEmbedFontStyle(breakCharFormat);
            // With a non-empty embed style, the lookup key becomes the font name, an underscore
            // and the style, for example name N with style S gives "N_S".
            if (!string.IsNullOrEmpty(fontStyle))
                fontStyle = breakCharFormat.GetFontNameToRender(FontScriptType.English) + "_" + fontStyle;
            Font font = breakCharFormat.GetFontToRender(FontScriptType.English);
            PdfFont pdfFont = null;
            // A private font stream is used when it holds either the styled key or the plain font
            // name. Otherwise a standard PDF font is created, embedded when EmbedFonts or
            // EmbedCompleteFonts is set.
            if (m_privateFontStream != null &&
                ((!string.IsNullOrEmpty(fontStyle) && m_privateFontStream.ContainsKey(fontStyle)) ||
                (!string.IsNullOrEmpty(breakCharFormat.GetFontNameToRender(FontScriptType.English)) && m_privateFontStream.ContainsKey(breakCharFormat.GetFontNameToRender(FontScriptType.English)))))
                pdfFont = CreatePdfFont(fontStyle, breakCharFormat.GetFontNameToRender(FontScriptType.English), font.Size, GetFontStyle(font.Style));
            else
                pdfFont = CreatePdfFont(font, (EmbedFonts || EmbedCompleteFonts), EmbedCompleteFonts, " ");
            // Configured fallback fonts can replace the chosen font for the space character.
            if (FallbackFonts != null && FallbackFonts.Count > 0)
            {
                pdfFont = GetFallbackPdfFont(pdfFont, font, " ", FontScriptType.English, new PdfStringFormat());
            }
            PDFGraphics.DrawString(text, pdfFont, PdfBrushes.Black, new PointF(layoutedWidget.Bounds.X, layoutedWidget.Bounds.Y));
            PDFGraphics.ReSetTag();
        }

        #endregion
    }
}
