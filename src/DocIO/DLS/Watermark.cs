namespace Syncfusion.DocIO.DLS
{
    /// <summary>A watermark of a header: text or picture drawn behind the page.</summary>
    internal abstract class Watermark : ParagraphItem
    {
        protected Watermark(WordDocument doc, WatermarkType type) : base(doc) { Type = type; }

        public override EntityType EntityType => EntityType.Watermark;
        internal WatermarkType Type { get; }
        /// <summary>Drawing order among the header's shapes; int.MaxValue when not known.</summary>
        internal int OrderIndex { get; set; } = int.MaxValue;
    }
}
