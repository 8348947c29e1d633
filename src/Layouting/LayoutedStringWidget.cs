using System.Collections.Generic;
using System.Drawing;
using Syncfusion.Office;

namespace Syncfusion.Layouting
{
    /// <summary>A math character or text drawn in one font.</summary>
    internal class LayoutedStringWidget
    {
        internal RectangleF Bounds { get; set; }
        internal string Text { get; set; }
        internal Font Font { get; set; }
        /// <summary>True for delimiters stretched to the height of what they enclose.</summary>
        internal bool IsStretchable { get; set; }
        internal void ShiftXYPosition(float dx, float dy) => Bounds = new RectangleF(Bounds.X + dx, Bounds.Y + dy, Bounds.Width, Bounds.Height);
    }
}
