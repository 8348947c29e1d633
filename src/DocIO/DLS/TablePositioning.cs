/*
 * Holds where a floating table sits: offsets or alignments against an origin, its distances to the
 * surrounding text, and whether it may overlap other content.
 */
namespace Syncfusion.DocIO.DLS
{
    /// <summary>Position of a floating table (tblpPr), distances in points.</summary>
    internal class TablePositioning
    {
        internal float HorizPosition { get; set; }
        internal float VertPosition { get; set; }
        internal HorizontalOrigin HorizRelationTo { get; set; } = HorizontalOrigin.Column;
        internal VerticalOrigin VertRelationTo { get; set; } = VerticalOrigin.Margin;
        /// <summary>Alignment that replaces HorizPosition when set.</summary>
        internal ShapeHorizontalAlignment HorizPositionAbs { get; set; }
        internal ShapeVerticalAlignment VertPositionAbs { get; set; }
        internal float DistanceFromLeft { get; set; }
        internal float DistanceFromTop { get; set; }
        internal float DistanceFromRight { get; set; }
        internal float DistanceFromBottom { get; set; }
        internal bool AllowOverlap { get; set; } = true;

        /// <summary>
        /// MemberwiseClone copies every property value into a new positioning object.
        /// </summary>
        internal TablePositioning Clone() => (TablePositioning)MemberwiseClone();
    }
}
