namespace Syncfusion.DocIO.DLS
{
    /// <summary>A building block content control (docPartObj).</summary>
    internal class DocPartObj : DocPartItem
    {
    }
}
