using System;
using System.Collections.Generic;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.DocIO.ReaderWriter.Biff_Records;
using Syncfusion.Layouting;
using Syncfusion.Pdf.Graphics;
using Syncfusion.DocToPdfConverter;
using Syncfusion.Compression;
using Syncfusion.Pdf;
using Syncfusion.Pdf.IO;
using Syncfusion.Pdf.Interactive;
using Syncfusion.DocIO.Rendering;
using System.Drawing;
namespace Syncfusion.DocToPdfConverter.Rendering
{
    /// <summary>
    /// PDFDrawingContext represents a PDFDraw methods to Draw WordDocument in PDF Graphics.
    /// </summary>
    internal partial class PDFDrawingContext : DocumentLayouter
    {
        #region DrawBehindWidget
        /// <summary>
        /// Draws the first length entries of behindWidgets in ascending Z-order, so a lower index
        /// is painted first and ends up underneath. Each widget drawn is removed from
        /// behindWidgets.
        /// </summary>
        internal void DrawBehindWidgets(LayoutedWidgetList behindWidgets, IWidget ownerWidget, int length, bool isHaveToInitLayoutInfo)
        {
            //Sort the behindwidgets based on Z-Order index.
            Dictionary<int, LayoutedWidget> widgets = new Dictionary<int, LayoutedWidget>();
            int actual = 0;
            int orderIndex = 0;
            //Assigning the order index into widgets.
            for (actual = 0; actual < length; actual++)
            {
                orderIndex = GetOrderIndex(behindWidgets[actual].Widget);                
                // Only the first widget with a given order index is kept. A later widget with the
                // same index is neither drawn nor removed from behindWidgets.
                if (!widgets.ContainsKey(orderIndex))
                {
                    widgets.Add(orderIndex, behindWidgets[actual]);
                }
            }

            //Sorting the behind widgets based on Z-Order index.
            List<int> sortedKey = new List<int>(widgets.Keys);
            sortedKey.Sort();
            foreach (int index in sortedKey)
            {
                //Gets the owner paragraph for layouted widget.
                currParagraph = GetOwnerParagraph(widgets[index]);
                this.Draw(widgets[index], isHaveToInitLayoutInfo);
                //Removes the behind widget, which already drawn.
                behindWidgets.Remove(widgets[index]);
            }

            widgets.Clear();
            sortedKey.Clear();
            // Restarts the fallback counter used by GetOrderIndex, so each call hands out fallback
            // indexes from 1 again.
            m_orderIndex = 1;
        }
        /// <summary>
        /// To get the Z-Order index of widget.
        /// </summary>
        ///<param name="widget"> Specifies the widget.</param>
        internal int GetOrderIndex(Syncfusion.Layouting.IWidget widget)
        {
            //Gets the Z-Order index.
            int zOrderIndex = 0;
            // Types not listed here keep 0 and so take a fallback index below.
            if (widget is WPicture)
                zOrderIndex = (widget as WPicture).OrderIndex;
            else if (widget is Syncfusion.DocIO.DLS.Shape)
                zOrderIndex = (widget as Syncfusion.DocIO.DLS.Shape).ZOrderPosition;
            else if (widget is WTextBox)
                zOrderIndex = (widget as WTextBox).TextBoxFormat.OrderIndex;
            else if (widget is Syncfusion.DocIO.DLS.GroupShape)
                zOrderIndex = (widget as GroupShape).ZOrderPosition;
            else if (widget is Syncfusion.DocIO.DLS.WChart)
                zOrderIndex = (widget as WChart).ZOrderPosition;
            //An OLE object takes the order index of its picture.
            else if ((widget is WOleObject)&&(widget as WOleObject).OlePicture !=null)
                zOrderIndex = (widget as WOleObject).OlePicture.OrderIndex;
            if ((int.MaxValue == zOrderIndex) || (zOrderIndex == 0))
            {
                // An index of 0 or int.MaxValue counts as unset. Such widgets get consecutive
                // values from m_orderIndex in the order they are asked for, e.g. 1, 2, 3 after a
                // reset.
                zOrderIndex = m_orderIndex;
                m_orderIndex++;
            }
            return zOrderIndex;
        }
        #endregion

        #region GetLineWidth
        /// <summary>
        /// To get the line width.
        /// </summary>
        /// <param name="border">Specifies the border code.</param>
        public float GetLineWidth(BorderCode border)
        {
            float lineWidth = 0;
            // A border whose type is None has zero width, whatever its LineWidth.
            if (border.BorderType != BorderStyle.None)
            {
                // The border line converted to point by deviding with 8
                lineWidth = border.LineWidth / 8;
                // LineWidth is in eighths of a point, e.g. 16 gives 2 points. A zero result falls
                // back to 0.75 point.
                if (lineWidth == 0)
                {
                    // Set default lineWidth for not supported line size
                    lineWidth = 0.75f;
                }
            }
            return lineWidth;
        }
        /// <summary>
        /// To get the line width.
        /// </summary>
        /// <param name="picture">Specifies the word picture.</param>
        public float GetLineWidth(WPicture picture)
        {
            float lineWidth = 0;
            // Returns 0 unless the shape has options with the line flag set. Outside Doc format, a
            // picture that is not a shape also needs property 448, otherwise it gets 0.
            if (picture.PictureShape.ShapeContainer != null && picture.PictureShape.ShapeContainer.ShapeOptions != null && picture.PictureShape.ShapeContainer.ShapeOptions.LineProperties.Line)
            {
                if (picture.Document.ActualFormatType != FormatType.Doc && !picture.IsShape && !picture.PictureShape.ShapeContainer.ShapeOptions.Properties.ContainsKey(448))
                    return lineWidth;
                // The value of property 459 is divided by 12700, the EMUs per point, so 12700
                // gives 1 point and 9525 gives 0.75. A value that does not parse, or a missing
                // property, falls back to 0.75.
                if (picture.PictureShape.ShapeContainer.ShapeOptions.Properties.ContainsKey(459))
                {
                    string value = picture.PictureShape.ShapeContainer.GetPropertyValue(459).ToString();
                    lineWidth = Single.TryParse(value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out lineWidth) ? lineWidth/12700 : (float)0.75;
                }
                else
                    lineWidth = 0.75f;
            }
            return lineWidth;
        }
        #endregion

        #region DefaultBorders
        /// <summary>
        /// Defaults the borders.
        /// </summary>
        internal class DefaultBorders : RowFormat
        {
            /// <summary>
            /// Gets the vertical.
            /// </summary>
            /// <value>The vertical.</value>
            public Border Vertical
            {
                get
                {
                    return this.Borders.Vertical;
                }
            }
            /// <summary>
            /// Gets the horizontal.
            /// </summary>
            /// <value>The horizontal.</value>
            public Border Horizontal
            {
                get
                {
                    return this.Borders.Horizontal;
                }
            }
            /// <summary>
            /// Initializes a new instance of the <see cref="DefaultBorders"/> class.
            /// </summary>
            /// <param name="format">The format.</param>
            public DefaultBorders(RowFormat format)
            {
                // Copies only the horizontal and vertical inside borders of format into this
                // instance's own Borders. The other borders keep their defaults, and format is not
                // changed.
                this.InitBorder(this.Borders.Horizontal, format.Borders.Horizontal);
                this.InitBorder(this.Borders.Vertical, format.Borders.Vertical);
            }
            /// <summary>
            /// Initializes the border.
            /// </summary>
            /// <param name="destination">The destination.</param>
            /// <param name="sourse">The sourse.</param>
            private void InitBorder(Border destination, Border sourse)
            {
                // Copies each attribute one by one, including HasNoneStyle, so destination matches
                // source without sharing the Border object.
                destination.BorderType = sourse.BorderType;
                destination.Color = sourse.Color;
                destination.LineWidth = sourse.LineWidth;
                destination.Shadow = sourse.Shadow;
                destination.Space = sourse.Space;
                destination.HasNoneStyle = sourse.HasNoneStyle;
            }
        }
        #endregion

        /// <summary>
        /// Each thread has its own list. The null initializer applies once, and other threads also
        /// start with null, so the list must be created before use on each thread.
        /// </summary>
        [ThreadStatic]
        private static List<BookmarkPosition> m_bookmarks = null;
    }


}
