namespace Syncfusion.DocIO.DLS
{
    /// <summary>Compatibility options.</summary>
    internal class Copts
    {
        /// <summary>Use the spacing given instead of HTML automatic spacing.</summary>
        internal bool DontUseHTMLParagraphAutoSpacing { get; set; }
    }
}
