/*
 * One drop-down list entry whose text is given at construction and can change later.
 */
namespace Syncfusion.DocIO.DLS
{
    internal class DropDownItem
    {
        internal DropDownItem(string text) { Text = text; }

        internal string Text { get; set; }
    }
}
