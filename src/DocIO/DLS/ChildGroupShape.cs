namespace Syncfusion.DocIO.DLS
{
    /// <summary>A group nested in a group; its children are placed in its own coordinate space.</summary>
    internal class ChildGroupShape : ChildShape
    {
        private ChildShapeCollection m_childShapes;

        internal ChildGroupShape(WordDocument doc) : base(doc)
        {
            m_childShapes = new ChildShapeCollection(doc, this);
            ElementType = EntityType.ChildGroupShape;
        }

        public override EntityType EntityType => EntityType.ChildGroupShape;
        internal ChildShapeCollection ChildShapes => m_childShapes;
        /// <summary>The child coordinate space (chOff, chExt) that maps onto the group's size.</summary>
        internal GroupCoordinates Coordinates { get; private set; } = new GroupCoordinates();

        protected override Entity CloneImpl()
        {
            ChildGroupShape g = (ChildGroupShape)base.CloneImpl();
            g.Coordinates = Coordinates.Clone();
            g.m_childShapes = new ChildShapeCollection(Document, g);
            g.m_childShapes.CloneFrom(m_childShapes);
            return g;
        }
    }
}
