namespace Syncfusion.DocIO.DLS
{
    /// <summary>Options of a document, set before reading or read from its settings.</summary>
    internal class Settings
    {
        /// <summary>Skip checks that only matter when the document is saved again.</summary>
        internal bool SkipIncrementalSaveValidation { get; set; }
        /// <summary>Keep an embedded bitmap OLE object as its picture.</summary>
        internal bool PreserveOleImageAsImage { get; set; }
        internal CompatibilityMode CompatibilityMode { get; set; } = CompatibilityMode.Word2013;
        internal bool IsOptimizedForBrowser { get; set; }
        /// <summary>Default tab stop interval in points.</summary>
        internal float DefaultTabWidth { get; set; } = 36;
        internal bool MirrorMargins { get; set; }
        internal bool EvenAndOddHeaders { get; set; }
    }
}
