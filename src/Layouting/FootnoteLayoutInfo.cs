using Syncfusion.DocIO.DLS;

namespace Syncfusion.Layouting
{
    /// <summary>Layout info of a footnote/endnote reference mark: the number shown and its run.</summary>
    internal class FootnoteLayoutInfo : LayoutInfo
    {
        internal string FootnoteID { get; set; }
        internal WTextRange TextRange { get; set; }
    }
}
