using Syncfusion.Pdf.Graphics;

namespace Syncfusion.DocIO.Rendering
{
    /// <summary>Shapes Arabic text for the drawing code that places it a character at a time; the PDF shaper does the work.</summary>
    internal class ArabicShapeRenderer
    {
        /// <summary>The text in logical order with its letters in their joined forms; the level is not needed.</summary>
        internal string Shape(char[] text, int level) => ArabicShaper.Shape(new string(text), null);

        internal void Dispose() { }
    }
}
