namespace Syncfusion.DocIO.DLS
{
    /// <summary>Rows of a table; a row joining it takes its missing borders from the table.</summary>
    internal class WRowCollection : EntityCollection
    {
        internal WRowCollection(WTable owner) : base(owner.Document, owner) { }

        internal new WTableRow this[int index] => (WTableRow)base[index];

        protected override void OnInserted(Entity entity)
        {
            ((WTableRow)entity).RowFormat.Borders.BaseBorders = ((WTable)Owner).TableFormat.Borders;
        }
    }

    /// <summary>Cells of a row.</summary>
    internal class WCellCollection : EntityCollection
    {
        internal WCellCollection(WTableRow owner) : base(owner.Document, owner) { }

        internal new WTableCell this[int index] => (WTableCell)base[index];
    }
}
