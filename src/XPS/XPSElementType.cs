using System.IO;
using System.Drawing;
namespace Syncfusion.XPS
{
    /// <summary>
    /// Specifies an enumeration of all the XPS elements.
    /// </summary>
    public enum XPSElementType
    {
        /// <summary>
        /// Represents enumeration of a Canvas Element
        /// </summary>
        Canvas,
        /// <summary>
        /// Represents enumeration of a MatrixTransform Element
        /// </summary>
        MatrixTransform,
        /// <summary>
        /// Represents enumeration of a SolidColorBrush Element
        /// </summary>
        SolidColorBrush,
        /// <summary>
        /// Represents enumeration of a ImageBrush Element
        /// </summary>
        ImageBrush,
        /// <summary>
        /// Represents enumeration of a Transform Element
        /// </summary>
        Transform,
        /// <summary>
        /// Represents enumeration of a VisualBrush Element
        /// </summary>
        VisualBrush,
        /// <summary>
        /// Represents enumeration of a Visual Element
        /// </summary>
        Visual,
        /// <summary>
        /// Represents enumeration of a Resources Element
        /// </summary>
        Resources,
        /// <summary>
        /// Represents enumeration of a ResourceDictionary Element
        /// </summary>
        ResourceDictionary,
        /// <summary>
        /// Represents enumeration of a Glyphs Element
        /// </summary>
        Glyphs,
        /// <summary>
        /// Represents enumeration of a Geometry Element
        /// </summary>
        Geometry,
        /// <summary>
        /// Represents enumeration of a PathGeometry Element
        /// </summary>
        PathGeometry,
        /// <summary>
        /// Represents enumeration of a PathFigure Element
        /// </summary>
        PathFigure,
        /// <summary>
        /// Represents enumeration of a ArcSegment Element
        /// </summary>
        ArcSegment,
        /// <summary>
        /// Represents enumeration of a PolyBezierSegment Element
        /// </summary>
        PolyBezierSegment,
        /// <summary>
        /// Represents enumeration of a PolyLineSegment Element
        /// </summary>
        PolyLineSegment,
        /// <summary>
        /// Represents enumeration of a PolyQuadraticBezierSegment Element
        /// </summary>
        PolyQuadraticBezierSegment,
        /// <summary>
        /// Represents enumeration of a Brush Element
        /// </summary>
        Brush,
        /// <summary>
        /// Represents enumeration of a LinearGradientBrush Element
        /// </summary>
        LinearGradientBrush,
        /// <summary>
        /// Represents enumeration of a GradientStop Element
        /// </summary>
        GradientStop,
        /// <summary>
        /// Represents enumeration of a RadialGradientBrush Element
        /// </summary>
        RadialGradientBrush,
        /// <summary>
        /// Represents enumeration of a Path Element
        /// </summary>
        Path,
        /// <summary>
        /// Represents enumeration of a FixedPage Element
        /// </summary>
        FixedPage,
        /// <summary>
        /// Represents enumeration of a FixedDocument Element
        /// </summary>
        FixedDocument,
        /// <summary>
        /// Represents enumeration of a PageContent Element
        /// </summary>
        PageContent,
        /// <summary>
        /// Represents enumeration of a LinkTarget Element
        /// </summary>
        LinkTarget,
        /// <summary>
        /// Represents enumeration of a FixedDocumentSequence Element
        /// </summary>
        FixedDocumentSequence,
        /// <summary>
        /// Represents enumeration of a DocumentReference Element
        /// </summary>
        DocumentReference,
        /// <summary>
        /// Represents enumeration of a LinkTargets Element
        /// </summary>
        LinkTargets,
        /// <summary>
        /// Represents enumeration of a GradientStops Element
        /// </summary>
        GradientStops
    }
   
}
