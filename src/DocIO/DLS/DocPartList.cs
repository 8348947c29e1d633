namespace Syncfusion.DocIO.DLS
{
    /// <summary>A building block gallery content control (docPartList).</summary>
    internal class DocPartList : DocPartItem
    {
    }
}
