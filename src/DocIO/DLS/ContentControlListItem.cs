namespace Syncfusion.DocIO.DLS
{
    /// <summary>An entry of a combo box or drop-down list content control.</summary>
    internal class ContentControlListItem
    {
        internal string DisplayText { get; set; }
        internal string Value { get; set; }
    }
}
