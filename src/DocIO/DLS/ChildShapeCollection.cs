/*
 * Entity collection of a document and owner, whose indexer returns each item cast to ChildShape.
 */
namespace Syncfusion.DocIO.DLS
{
    internal class ChildShapeCollection : EntityCollection
    {
        internal ChildShapeCollection(WordDocument doc, Entity owner) : base(doc, owner) { }

        internal new ChildShape this[int index] => (ChildShape)base[index];
    }
}
