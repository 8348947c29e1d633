namespace Syncfusion.Pdf
{
    /// <summary>What drawn content is marked as: a structure element or an artifact.</summary>
    public abstract class PdfTag
    {
    }
}
