namespace Syncfusion.Pdf.Primitives
{
    /// <summary>A PDF value that writes itself in PDF syntax through ToString.</summary>
    public interface IPdfPrimitive
    {
    }
}
