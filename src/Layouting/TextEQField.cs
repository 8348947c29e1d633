/*
 * Adds a text string and its System.Drawing font to LayoutedEQFields.
 */
using System.Drawing;

namespace Syncfusion.Layouting
{
    internal class TextEQField : LayoutedEQFields
    {
        internal string Text { get; set; }
        internal Font Font { get; set; }
    }
}
