/*
 * Base of every laid-out math function: it keeps the source function and its bounds. Shifting runs
 * the same two steps for each kind, moving the bounds and then the parts each subclass lists.
 */
using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Office;

namespace Syncfusion.Layouting
{
    /// <summary>Base of the laid-out math functions.</summary>
    internal abstract class LayoutedFuntionWidget : ILayoutedFuntionWidget
    {
        protected LayoutedFuntionWidget(IOfficeMathFunctionBase widget) { Widget = widget; }
        public IOfficeMathFunctionBase Widget { get; }
        public RectangleF Bounds { get; set; }
        /// <summary>
        /// Moves the bounds before the parts; width and height are kept, so only the position
        /// changes.
        /// </summary>
        public void ShiftXYPosition(float dx, float dy)
        {
            Bounds = new RectangleF(Bounds.X + dx, Bounds.Y + dy, Bounds.Width, Bounds.Height);
            ShiftParts(dx, dy);
        }
        protected abstract void ShiftParts(float dx, float dy);
        /// <summary>
        /// These helpers skip an unset part, so subclasses can pass optional parts without checking
        /// them.
        /// </summary>
        protected static void Shift(LayoutedOMathWidget math, float dx, float dy) { if (math != null) math.ShiftXYPosition(dx, dy); }
        /// <summary>
        /// Unlike the single-part helpers, this one does not skip null entries.
        /// </summary>
        protected static void Shift(IEnumerable<LayoutedOMathWidget> maths, float dx, float dy) { foreach (LayoutedOMathWidget m in maths) m.ShiftXYPosition(dx, dy); }
        protected static void Shift(LayoutedStringWidget text, float dx, float dy) { if (text != null) text.ShiftXYPosition(dx, dy); }
        protected static void Shift(LayoutedLineWidget line, float dx, float dy) { if (line != null) line.ShiftXYPosition(dx, dy); }
    }
}
