/*
 * Holds a group of shapes and turns its children into standalone pictures, text boxes or shapes.
 * The constructor creates the child collection bound to this group and sets both fill and outline
 * off. Each conversion method builds a new object on the group's document, copies the child's
 * size, rotation and flips, then copies the formatting that suits that kind of object. The text
 * box and shape conversions also place their result in front of text. Cloning gives the copy its
 * own fill, line, coordinates and child collection instead of keeping the original's.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>A group of shapes placed together; children are laid out in its coordinate space.</summary>
    internal class GroupShape : ShapeBase
    {
        private ChildShapeCollection m_childShapes;

        internal GroupShape(WordDocument doc) : base(doc)
        {
            // The collection is created with this group as its owner, so children added to it
            // belong to this group.
            m_childShapes = new ChildShapeCollection(doc, this);
            // A group starts with no fill and no outline of its own.
            FillFormat = new FillFormat { Fill = false };
            LineFormat = new LineFormat(this) { Line = false };
        }

        public override EntityType EntityType => EntityType.GroupShape;
        internal ChildShapeCollection ChildShapes => m_childShapes;
        internal FillFormat FillFormat { get; private set; }
        internal LineFormat LineFormat { get; private set; }
        /// <summary>The child coordinate space (chOff, chExt) that maps onto the group's size.</summary>
        internal GroupCoordinates Coordinates { get; private set; } = new GroupCoordinates();

        /// <summary>A picture that draws a picture child.</summary>
        internal WPicture ConvertChildShapeToPicture(ChildShape child)
        {
            WPicture pic = new WPicture(Document);
            // A child without an image record leaves the picture's image bytes untouched by this
            // method.
            if (child.ImageRecord != null) pic.ImageBytes = child.ImageRecord.ImageBytes;
            pic.Width = child.Width;
            pic.Height = child.Height;
            pic.Rotation = child.Rotation;
            pic.FlipHorizontal = child.FlipHorizontal;
            pic.FlipVertical = child.FlipVertical;
            pic.Name = child.Name;
            pic.AlternativeText = child.AlternativeText;
            pic.Title = child.Title;
            // Only the two blip transparency values are taken from the child's fill; the picture's
            // other fill settings are not set here.
            pic.FillFormat.BlipFormat.Transparency = child.FillFormat.BlipFormat.Transparency;
            pic.FillFormat.BlipFormat.BlipTransparency = child.FillFormat.BlipFormat.BlipTransparency;
            return pic;
        }

        /// <summary>A text box that draws the frame of a text box child.</summary>
        internal WTextBox ConvertChildShapeToTextbox(ChildShape child)
        {
            WTextBox box = new WTextBox(Document);
            WTextBoxFormat f = box.TextBoxFormat;
            f.Width = child.Width;
            f.Height = child.Height;
            f.Rotation = child.Rotation;
            f.FlipHorizontal = child.FlipHorizontal;
            f.FlipVertical = child.FlipVertical;
            f.TextWrappingStyle = TextWrappingStyle.InFrontOfText;
            // The fill colour is kept only when the child fills and its transparency is under 100.
            // For example, Fill true with Transparency 40 keeps the child's colour, while
            // Transparency 100 or Fill false gives Color.Empty.
            f.FillColor = child.FillFormat.Fill && child.FillFormat.Transparency < 100 ? child.FillFormat.Color : Color.Empty;
            // NoLine is the inverse of the child's Line flag.
            f.NoLine = !child.LineFormat.Line;
            // A child line with no explicit colour (Color.Empty) becomes black in the text box.
            f.LineColor = child.LineFormat.Color.IsEmpty ? Color.Black : child.LineFormat.Color;
            f.LineWidth = child.LineFormat.Weight;
            f.LineDashing = child.LineFormat.DashStyle;
            f.TextDirection = child.TextFrame.TextDirection;
            f.TextVerticalAlignment = child.TextFrame.TextVerticalAlignment;
            // Margins are imported into the box's existing margin object rather than replacing
            // that object.
            f.InternalMargin.ImportContainer(child.TextFrame.InternalMargin);
            f.VMLPathPoints = child.VMLPathPoints;
            f.TextThemeColor = child.FontRefColor;
            box.Name = child.Name;
            box.Visible = child.Visible;
            box.TextLayoutingBounds = child.TextLayoutingBounds;
            return box;
        }

        /// <summary>A shape that draws an autoshape child.</summary>
        internal Shape ConvertChildShapeToShape(ChildShape child)
        {
            // The autoshape type is passed to the constructor rather than assigned afterwards.
            Shape shape = new Shape(Document, child.AutoShapeType);
            shape.Width = child.Width;
            shape.Height = child.Height;
            shape.Rotation = child.Rotation;
            shape.FlipHorizontal = child.FlipHorizontal;
            shape.FlipVertical = child.FlipVertical;
            shape.Name = child.Name;
            shape.AlternativeText = child.AlternativeText;
            shape.Title = child.Title;
            shape.Visible = child.Visible;
            shape.WrapFormat.TextWrappingStyle = TextWrappingStyle.InFrontOfText;
            // Guides are copied entry by entry into the shape's own dictionary, and a key already
            // present is overwritten.
            foreach (KeyValuePair<string, string> g in child.ShapeGuide) shape.ShapeGuide[g.Key] = g.Value;
            // Fill settings are copied property by property; the image record object ends up
            // shared with the child.
            shape.FillFormat.Fill = child.FillFormat.Fill;
            shape.FillFormat.Color = child.FillFormat.Color;
            shape.FillFormat.ForeColor = child.FillFormat.ForeColor;
            shape.FillFormat.FillType = child.FillFormat.FillType;
            shape.FillFormat.Transparency = child.FillFormat.Transparency;
            shape.FillFormat.GradientFill = child.FillFormat.GradientFill;
            shape.FillFormat.ImageRecord = child.FillFormat.ImageRecord;
            shape.FillFormat.IsDefaultFill = child.FillFormat.IsDefaultFill;
            // Line and text frame settings come over through ImportContainer on the shape's
            // existing formats.
            shape.LineFormat.ImportContainer(child.LineFormat);
            shape.TextFrame.ImportContainer(child.TextFrame);
            // The text frame's internal margin is imported as a separate step.
            shape.TextFrame.InternalMargin.ImportContainer(child.TextFrame.InternalMargin);
            shape.Path2DList = child.Path2DList;
            shape.VMLPathPoints = child.VMLPathPoints;
            shape.Is2007Shape = child.Is2007Shape;
            shape.FontRefColor = child.FontRefColor;
            shape.TextLayoutingBounds = child.TextLayoutingBounds;
            return shape;
        }

        protected override Entity CloneImpl()
        {
            GroupShape g = (GroupShape)base.CloneImpl();
            g.FillFormat = FillFormat.Clone();
            // CloneFor makes the copy the owner of its line format.
            g.LineFormat = (LineFormat)LineFormat.CloneFor(g);
            g.Coordinates = Coordinates.Clone();
            // A fresh collection bound to the copy is filled from the original's children, so the
            // two groups don't share a collection.
            g.m_childShapes = new ChildShapeCollection(Document, g);
            g.m_childShapes.CloneFrom(m_childShapes);
            return g;
        }
    }
}
