/*
 * Small enumerations of arrowheads, dash patterns, page border scopes, textures and wrap modes.
 * Their members take implicit values counted from 0 in declaration order, so inserting or
 * reordering a member changes the number of every later member.
 */
namespace Syncfusion.DocIO
{
    internal enum ArrowheadStyle
    {
        ArrowheadTriangle,
        ArrowheadOpen,
        ArrowheadNone,
        ArrowheadStealth
    }

    internal enum LineDashing
    {
        Solid,
        Dot,
        DashGEL,
        DashDotGEL,
        DashDotDot,
        Dash,
        DotGEL,
        DashDot,
        LongDashDotDotGEL,
        LongDashGEL,
        LongDashDotGEL
    }

    internal enum PageBordersApplyType
    {
        AllExceptFirstPage,
        AllPages,
        FirstPage
    }

    internal enum TextureStyle
    {
        /// <summary>
        /// Values run in order from TextureNone = 0. For example, TextureSolid is 1,
        /// Texture5Percent is 2 and TextureDiagonalCross is 36.
        /// </summary>
        TextureNone,
        TextureSolid,
        Texture5Percent,
        Texture10Percent,
        Texture12Pt5Percent,
        Texture15Percent,
        Texture20Percent,
        Texture25Percent,
        Texture30Percent,
        Texture35Percent,
        Texture37Pt5Percent,
        Texture40Percent,
        Texture45Percent,
        Texture50Percent,
        Texture55Percent,
        Texture60Percent,
        Texture62Pt5Percent,
        Texture65Percent,
        Texture70Percent,
        Texture75Percent,
        Texture80Percent,
        Texture85Percent,
        Texture87Pt5Percent,
        Texture90Percent,
        Texture95Percent,
        TextureDarkHorizontal,
        TextureDarkVertical,
        TextureDarkDiagonalDown,
        TextureDarkDiagonalUp,
        TextureDarkCross,
        TextureDarkDiagonalCross,
        TextureHorizontal,
        TextureVertical,
        TextureDiagonalDown,
        TextureDiagonalUp,
        TextureCross,
        TextureDiagonalCross
    }

    internal enum WrapMode
    {
        /// <summary>
        /// None is 0 and Square is 1.
        /// </summary>
        None,
        Square
    }
}
