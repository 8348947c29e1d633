using System.Drawing;
using Syncfusion.Layouting;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>A balloon in the markup area: the kind of change, where it points to and its laid-out text.</summary>
    internal class TrackChangesMarkups
    {
        internal TrackChangesMarkups(RevisionType typeOfMarkup) { TypeOfMarkup = typeOfMarkup; }

        internal RevisionType TypeOfMarkup { get; set; }
        /// <summary>The point in the text the balloon's leader line starts from.</summary>
        internal PointF Position { get; set; }
        internal LayoutedWidget LtWidget { get; set; }
    }
}
