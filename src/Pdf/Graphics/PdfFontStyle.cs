/*
 * Flag values for font styles: each style is its own bit, so styles combine with bitwise OR.
 */
using System;

namespace Syncfusion.Pdf.Graphics
{
    /// <summary>Font style flags.</summary>
    [Flags]
    public enum PdfFontStyle
    {
        Regular = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
        Strikeout = 8
    }
}
