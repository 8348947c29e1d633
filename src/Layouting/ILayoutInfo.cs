/*
 * Declares the layout state a widget carries: measured size, skip, clip, vertical-text and
 * first-on-page flags, and font.
 */
using System.Drawing;

namespace Syncfusion.Layouting
{
    internal interface ILayoutInfo
    {
        SizeF Size { get; set; }
        bool IsSkip { get; set; }
        bool IsClipped { get; set; }
        bool IsVerticalText { get; set; }
        bool IsFirstItemInPage { get; set; }
        LayoutFont Font { get; set; }
    }
}
