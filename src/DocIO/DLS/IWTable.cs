/*
 * Gives read access to a table's rows and its table-level row format.
 */
namespace Syncfusion.DocIO.DLS
{
    internal interface IWTable : IEntity
    {
        WRowCollection Rows { get; }
        RowFormat TableFormat { get; }
    }
}
