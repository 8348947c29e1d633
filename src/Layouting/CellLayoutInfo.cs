/*
 * Holds one table cell's layout state: margins and paddings, the resolved border on each side, the
 * borders of neighbouring cells, the bounds for laying out its content, and flags for merged cells
 * and skipped borders. It has no behaviour of its own; apart from the nested CellBorder record,
 * every member is a property.
 */
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;

namespace Syncfusion.Layouting
{
    internal class CellLayoutInfo : LayoutInfo, ILayoutSpacingsInfo
    {
        /// <summary>A resolved cell border as it is drawn.</summary>
        internal class CellBorder
        {
            internal CellBorder(BorderStyle type, Color color, float lineWidth, float renderingWidth)
            {
                BorderType = type; BorderColor = color; BorderLineWidth = lineWidth; RenderingLineWidth = renderingWidth;
            }
            /// <summary>
            /// The four drawn values are get-only and set once by the constructor, so a resolved
            /// border never changes; only the two adjacent-cell links can be set afterwards.
            /// </summary>
            internal BorderStyle BorderType { get; }
            internal Color BorderColor { get; }
            internal float BorderLineWidth { get; }
            internal float RenderingLineWidth { get; }
            internal CellBorder AdjCellLeftBorder { get; set; }
            internal CellBorder AdjCellRightBorder { get; set; }
        }
        /// <summary>
        /// Margins and Paddings are created with each instance and cannot be replaced, only read
        /// through.
        /// </summary>
        public Spacings Margins { get; } = new Spacings();
        public Spacings Paddings { get; } = new Spacings();
        internal CellBorder LeftBorder { get; set; }
        internal CellBorder RightBorder { get; set; }
        internal CellBorder TopBorder { get; set; }
        internal CellBorder BottomBorder { get; set; }
        internal CellBorder PrevCellTopBorder { get; set; }
        internal CellBorder PrevCellBottomBorder { get; set; }
        internal CellBorder NextCellTopBorder { get; set; }
        internal CellBorder NextCellBottomBorder { get; set; }
        /// <summary>
        /// CellBorder does not override equality, so keys match by reference: two borders with
        /// equal values are separate entries.
        /// </summary>
        internal Dictionary<CellBorder, float> UpdatedTopBorders { get; } = new Dictionary<CellBorder, float>();
        /// <summary>
        /// Unlike UpdatedTopBorders this has a setter and no initializer, so it stays null until
        /// assigned.
        /// </summary>
        internal Dictionary<CellBorder, float> UpdatedSplittedTopBorders { get; set; }
        internal float BottomPadding { get; set; }
        internal RectangleF CellContentLayoutingBounds { get; set; }
        internal bool IsColumnMergeContinue { get; set; }
        internal bool IsRowMergeStart { get; set; }
        internal bool IsRowMergeContinue { get; set; }
        internal bool SkipTopBorder { get; set; }
        internal bool SkipBottomBorder { get; set; }
        internal bool SkipLeftBorder { get; set; }
        internal bool SkipRightBorder { get; set; }
    }
}
