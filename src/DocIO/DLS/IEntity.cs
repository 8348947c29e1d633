/*
 * Gives a common view of a document element: its document, owner, kind and the siblings on either
 * side.
 */
namespace Syncfusion.DocIO.DLS
{
    internal interface IEntity
    {
        WordDocument Document { get; }
        Entity Owner { get; }
        EntityType EntityType { get; }
        IEntity NextSibling { get; }
        IEntity PreviousSibling { get; }
    }
}
