using System.Drawing;

namespace Syncfusion.Layouting
{
    /// <summary>Measures a piece of its own text with its own format.</summary>
    internal interface ITextMeasurable
    {
        SizeF Measure(string text);
    }
}
