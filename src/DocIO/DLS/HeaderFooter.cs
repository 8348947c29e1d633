namespace Syncfusion.DocIO.DLS
{
    /// <summary>The body of one header or footer of a section.</summary>
    internal class HeaderFooter : WTextBody
    {
        internal HeaderFooter(WSection section, HeaderFooterType type) : base(section?.Document, section)
        {
            Type = type;
        }

        public override EntityType EntityType => EntityType.HeaderFooter;
        internal HeaderFooterType Type { get; }
        /// <summary>True when the header or footer follows the previous section's (no own content in the file).</summary>
        internal bool LinkToPrevious { get; set; } = true;
        /// <summary>The watermark drawn on pages that use this header.</summary>
        internal Watermark Watermark { get; set; }
        internal bool WriteWatermark => Watermark != null;
    }
}
