/*
 * Lists sections; the indexer casts each stored entity to WSection.
 */
namespace Syncfusion.DocIO.DLS
{
    internal class WSectionCollection : EntityCollection
    {
        internal WSectionCollection(WordDocument doc) : base(doc, null) { }

        internal new WSection this[int index] => (WSection)base[index];
    }
}
