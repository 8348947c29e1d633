namespace Syncfusion.DocIO.DLS
{
    /// <summary>The bytes of an image that pictures and fills share.</summary>
    internal class ImageRecord
    {
        internal ImageRecord(byte[] imageBytes) { ImageBytes = imageBytes; }

        internal byte[] ImageBytes { get; set; }
    }
}
