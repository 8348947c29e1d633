namespace Syncfusion.DocIO.DLS
{
    /// <summary>A block of a text body: paragraph, table, block content control, alternate chunk.</summary>
    internal abstract class TextBodyItem : Entity
    {
        protected TextBodyItem(WordDocument doc) : base(doc, null) { }

        internal WTextBody OwnerTextBody => Owner as WTextBody;

        /// <summary>True when the item lies in a table cell (directly or through content controls).</summary>
        internal bool IsInCell
        {
            get
            {
                Entity e = Owner;
                while (e is WTextBody && e.Owner is BlockContentControl) e = e.Owner.Owner;
                return e is WTableCell;
            }
        }

        /// <summary>The entity that holds the owner text body (cell, text box, shape, section ...).</summary>
        internal Entity GetOwnerEntity()
        {
            Entity e = Owner;
            while (e is WTextBody && e.Owner is BlockContentControl) e = e.Owner.Owner;
            return e is WTextBody && !(e is WTableCell) && !(e is HeaderFooter) && e.Owner != null ? e.Owner : e;
        }
    }
}
