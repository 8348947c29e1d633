namespace Syncfusion.Pdf
{
    /// <summary>The page edge an artifact belongs to.</summary>
    public class PdfAttached
    {
        public PdfAttached(PdfEdge edge)
        {
            Edge = edge;
        }

        public PdfEdge Edge { get; }
    }
}
