using System.Drawing;

namespace Syncfusion.DocIO.DLS
{
    internal class GradientStop
    {
        internal Color Color { get; set; }
        /// <summary>Position along the gradient in percent.</summary>
        internal float Position { get; set; }
    }
}
