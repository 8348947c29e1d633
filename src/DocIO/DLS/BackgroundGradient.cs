using System.Drawing;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>A gradient fill; drawn as a texture over its second colour.</summary>
    internal class BackgroundGradient
    {
        internal Color Color2 { get; set; } = Color.White;
    }
}
