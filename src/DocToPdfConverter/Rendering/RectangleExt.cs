/*
 * Builds a RectangleF from its four edges; width and height are their differences.
 */
using System.Drawing;

namespace Syncfusion.DocToPdfConverter.Rendering
{
    internal static class RectangleExt
    {
        internal static RectangleF FromLTRB(float left, float top, float right, float bottom) => new RectangleF(left, top, right - left, bottom - top);
    }
}
