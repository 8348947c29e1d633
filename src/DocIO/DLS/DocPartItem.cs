namespace Syncfusion.DocIO.DLS
{
    /// <summary>The building block gallery a content control shows.</summary>
    internal class DocPartItem
    {
        internal string DocPartGallery { get; set; }
        internal string DocPartCategory { get; set; }
        internal bool IsDocPartUnique { get; set; }
    }
}
