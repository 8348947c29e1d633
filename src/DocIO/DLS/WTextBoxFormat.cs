/*
 * Holds the geometry, anchoring, wrapping, fill and outline values of a text box, mostly as plain
 * settable properties with Word-like defaults. The text box reads LineWidth and NoLine to decide
 * how far to shrink its text area. Clone starts from a shallow copy and then rebuilds the internal
 * margin for the new format and copies the wrap polygon, so those two are not shared with the
 * source.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>Size, position, wrapping, fill and outline of a text box; lengths in points.</summary>
    internal class WTextBoxFormat
    {
        /// <summary>
        /// Backing field for LineWidth, 0.75 pt by default. WTextBox removes the whole width from
        /// the size and half of it from each side: a 100 x 50 box keeps 99.25 x 49.25 of room,
        /// starting 0.375 pt in.
        /// </summary>
        internal float m_txbxLineWidth = 0.75f;

        internal WTextBoxFormat(WordDocument doc)
        {
            InternalMargin = new InternalMargin(this);
            // The margin object is built with this format as its owner; Clone has to rebuild it so
            // a copy does not point back to the source.
            FillEfects = new Background();
        }

        internal float Width { get; set; }
        internal float Height { get; set; }
        internal float HorizontalPosition { get; set; }
        internal float VerticalPosition { get; set; }
        internal HorizontalOrigin HorizontalOrigin { get; set; } = HorizontalOrigin.Column;
        internal VerticalOrigin VerticalOrigin { get; set; } = VerticalOrigin.Paragraph;
        internal ShapeHorizontalAlignment HorizontalAlignment { get; set; }
        internal ShapeVerticalAlignment VerticalAlignment { get; set; }
        /// <summary>
        /// New boxes float in front of text, anchored to the column horizontally and to the
        /// paragraph vertically.
        /// </summary>
        internal TextWrappingStyle TextWrappingStyle { get; set; } = TextWrappingStyle.InFrontOfText;
        internal TextWrappingType TextWrappingType { get; set; } = TextWrappingType.Both;
        internal float WrapDistanceTop { get; set; }
        internal float WrapDistanceBottom { get; set; }
        /// <summary>
        /// Text keeps 9 pt away on the left and right by default and touches the box at the top and
        /// bottom.
        /// </summary>
        internal float WrapDistanceLeft { get; set; } = 9f;
        internal float WrapDistanceRight { get; set; } = 9f;
        internal WrapPolygon WrapPolygon { get; set; }
        internal bool IsBelowText { get; set; }
        /// <summary>Drawing order; higher is drawn later.</summary>
        internal int OrderIndex { get; set; }
        internal bool AllowOverlap { get; set; } = true;
        /// <summary>Clockwise rotation in degrees.</summary>
        internal float Rotation { get; set; }
        internal bool FlipHorizontal { get; set; }
        internal bool FlipVertical { get; set; }
        internal InternalMargin InternalMargin { get; private set; }
        /// <summary>The box grows to fit its text.</summary>
        internal bool AutoFit { get; set; }
        internal WrapMode WrappingMode { get; set; } = WrapMode.Square;
        internal TextDirection TextDirection { get; set; } = TextDirection.Horizontal;
        internal VerticalAlignment TextVerticalAlignment { get; set; } = Syncfusion.DocIO.DLS.VerticalAlignment.Top;
        /// <summary>
        /// Filled white and outlined black with a solid single line unless the reader sets
        /// otherwise.
        /// </summary>
        internal Color FillColor { get; set; } = Color.White;
        /// <summary>Gradient or picture fill of the box.</summary>
        internal Background FillEfects { get; private set; }
        internal Color LineColor { get; set; } = Color.Black;
        internal float LineWidth { get => m_txbxLineWidth; set => m_txbxLineWidth = value; }
        internal TextBoxLineStyle LineStyle { get; set; } = TextBoxLineStyle.Simple;
        internal LineDashing LineDashing { get; set; } = LineDashing.Solid;
        internal bool NoLine { get; set; }
        /// <summary>Text colour the box's style gives.</summary>
        internal Color TextThemeColor { get; set; } = Color.Empty;
        /// <summary>Outline points of a VML box, or null for a rectangle.</summary>
        internal List<PointF> VMLPathPoints { get; set; }

        internal WTextBoxFormat Clone()
        {
            // MemberwiseClone copies value fields and object references as they are; FillEfects
            // and VMLPathPoints are not replaced below, so the clone refers to the same objects as
            // the source.
            WTextBoxFormat f = (WTextBoxFormat)MemberwiseClone();
            f.InternalMargin = (InternalMargin)InternalMargin.CloneFor(f);
            // A box without a wrap polygon keeps null in the clone.
            f.WrapPolygon = WrapPolygon?.Clone();
            return f;
        }
    }
}
