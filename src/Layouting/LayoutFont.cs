using System.Drawing;
using Syncfusion.DocIO.DLS;
using Syncfusion.Office;

namespace Syncfusion.Layouting
{
    /// <summary>The font an item was laid out with (name, size, style).</summary>
    internal class LayoutFont
    {
        internal LayoutFont(Font font) { Name = font.Name; Size = font.Size; Style = font.Style; }
        internal string Name { get; }
        internal float Size { get; }
        internal FontStyle Style { get; }
        internal Font GetFont(WordDocument document, FontScriptType scriptType) => document.FontSettings.GetFont(Name, Size, Style, scriptType);
    }
}
