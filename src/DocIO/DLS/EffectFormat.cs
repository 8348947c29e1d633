namespace Syncfusion.DocIO.DLS
{
    /// <summary>An effect of a shape (shadow, glow ...).</summary>
    internal class EffectFormat
    {
        internal bool IsShadowEffect { get; set; }
        internal ShadowFormat ShadowFormat { get; set; } = new ShadowFormat();
    }

    /// <summary>Shadow of a shape; offsets in points.</summary>
    internal class ShadowFormat
    {
        internal float ShadowOffsetX { get; set; }
        internal float ShadowOffsetY { get; set; }
        /// <summary>The offsets the fallback (VML) form of the shape gave.</summary>
        internal float NonChoiceShadowOffsetX { get; set; }
        internal float NonChoiceShadowOffsetY { get; set; }
    }
}
