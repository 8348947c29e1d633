using System.Collections.Generic;
using System.Drawing;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>An item of a group shape; ElementType tells what it stands for (shape, picture, text box, chart, group).
    /// Its position and size are in its group's child coordinate space.</summary>
    internal class ChildShape : ShapeBase
    {
        private WTextBody m_textBody;

        internal ChildShape(WordDocument doc) : base(doc)
        {
            m_textBody = new WTextBody(doc, this);
            TextFrame = new TextFrame(this);
            FillFormat = new FillFormat();
            LineFormat = new LineFormat(this);
            ElementType = EntityType.AutoShape;
        }

        public override EntityType EntityType => EntityType.ChildShape;
        /// <summary>The kind of item this child stands for.</summary>
        internal EntityType ElementType { get; set; }
        internal AutoShapeType AutoShapeType { get; set; } = AutoShapeType.Rectangle;
        internal Dictionary<string, string> ShapeGuide { get; private set; } = new Dictionary<string, string>();
        internal WTextBody TextBody => m_textBody;
        internal TextFrame TextFrame { get; private set; }
        internal FillFormat FillFormat { get; private set; }
        internal LineFormat LineFormat { get; private set; }
        internal List<Path2D> Path2DList { get; set; }
        internal List<PointF> VMLPathPoints { get; set; }
        internal bool Is2007Shape { get; set; }
        /// <summary>The child is a text box drawn as a shape (wps:txbx).</summary>
        internal bool IsTextBoxShape { get; set; }
        internal Color FontRefColor { get; set; } = Color.Empty;
        internal RectangleF TextLayoutingBounds { get; set; }
        /// <summary>The image of a picture child.</summary>
        internal ImageRecord ImageRecord { get; set; }
        internal WChart Chart { get; set; }
        /// <summary>Position of the child in its group's child coordinate space (see GroupCoordinates); the same value as HorizontalPosition.</summary>
        internal float LeftMargin { get => HorizontalPosition; set => HorizontalPosition = value; }
        internal float TopMargin { get => VerticalPosition; set => VerticalPosition = value; }
        internal bool FlipHorizantal { get => FlipHorizontal; set => FlipHorizontal = value; }

        /// <summary>The flip as drawn: a flip of an enclosing group turns the child over too.</summary>
        internal bool FlipHorizantalToRender => FlipHorizontal ^ GroupFlips(true);
        internal bool FlipVerticalToRender => FlipVertical ^ GroupFlips(false);

        /// <summary>The rotation as drawn: each enclosing group flipped one way mirrors it.</summary>
        internal float RotationToRender
        {
            get
            {
                float r = Rotation;
                if (GroupFlips(true) ^ GroupFlips(false)) r = (360 - r) % 360;
                return r;
            }
        }

        /// <summary>The group shape at the top of the nesting.</summary>
        internal GroupShape GetOwnerGroupShape()
        {
            Entity e = Owner;
            while (e is ChildGroupShape) e = e.Owner;
            return e as GroupShape;
        }

        private bool GroupFlips(bool horizontal)
        {
            bool flip = false;
            for (Entity e = Owner; e is ShapeBase; e = e.Owner)
            {
                if (!(e is GroupShape || e is ChildGroupShape)) break;
                flip ^= horizontal ? ((ShapeBase)e).FlipHorizontal : ((ShapeBase)e).FlipVertical;
            }
            return flip;
        }

        protected override Entity CloneImpl()
        {
            ChildShape s = (ChildShape)base.CloneImpl();
            s.m_textBody = (WTextBody)m_textBody.Clone();
            s.m_textBody.SetOwner(s);
            s.TextFrame = TextFrame.Clone(s);
            s.FillFormat = FillFormat.Clone();
            s.LineFormat = (LineFormat)LineFormat.CloneFor(s);
            s.ShapeGuide = new Dictionary<string, string>(ShapeGuide);
            return s;
        }
    }
}
