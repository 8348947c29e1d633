/*
 * Wraps a float and writes it in PDF number syntax through the writer's number formatting when
 * converted to text.
 */
using Syncfusion.Pdf.IO;

namespace Syncfusion.Pdf.Primitives
{
    /// <summary>A PDF number object.</summary>
    public class PdfNumber : IPdfPrimitive
    {
        public PdfNumber(float value)
        {
            Value = value;
        }

        public float Value { get; }

        public override string ToString()
        {
            return PdfWriter.Num(Value);
        }
    }
}
