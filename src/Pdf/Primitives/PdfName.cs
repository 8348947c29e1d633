/*
 * Wraps a name string and writes it in PDF name syntax through the writer's name formatting when
 * converted to text.
 */
using Syncfusion.Pdf.IO;

namespace Syncfusion.Pdf.Primitives
{
    /// <summary>A PDF name object.</summary>
    public class PdfName : IPdfPrimitive
    {
        public PdfName(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public override string ToString()
        {
            return PdfWriter.Name(Value);
        }
    }
}
