/*
 * A typed collection of paragraph items that adds inserted comments to the document's comment list
 * and can move all its items into another collection.
 */
namespace Syncfusion.DocIO.DLS
{
    internal class ParagraphItemCollection : EntityCollection
    {
        internal ParagraphItemCollection(WordDocument doc, Entity owner) : base(doc, owner) { }

        internal new ParagraphItem this[int index] => (ParagraphItem)base[index];

        protected override void OnInserted(Entity entity)
        {
            // The Contains check keeps a comment from being listed twice when it is inserted
            // again.
            if (entity is WComment c && Document != null && !Document.Comments.Contains(c)) Document.Comments.Add(c);
        }

        /// <summary>Moves all items into another collection, at its end or at its start.</summary>
        internal void MoveParaItems(ParagraphItemCollection target, bool append)
        {
            // The loop relies on each Insert taking base[0] out of this collection. Because at
            // advances, order is kept: moving [a,b] to the start of [x] gives [a,b,x].
            int at = append ? target.Count : 0;
            while (Count > 0) target.Insert(at++, base[0]);
        }
    }
}
