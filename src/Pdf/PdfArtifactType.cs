namespace Syncfusion.Pdf
{
    /// <summary>Artifact types.</summary>
    public enum PdfArtifactType
    {
        Pagination
    }

    /// <summary>Artifact subtypes of pagination artifacts.</summary>
    public enum PdfArtifactSubType
    {
        Header,
        Footer,
        Watermark
    }

    /// <summary>Page edges an artifact is attached to.</summary>
    public enum PdfEdge
    {
        Top,
        Bottom
    }
}
