namespace Syncfusion.DocIO.DLS
{
    /// <summary>How a cell takes part in a horizontal or vertical merge.</summary>
    internal enum CellMerge { None, Start, Continue }

    internal enum TableRowHeightType { AtLeast, Exactly, Auto }

    internal enum RowAlignment { Left, Center, Right }

    /// <summary>Which conditional formats of its style a table shows (tblLook bits).</summary>
    [System.Flags]
    internal enum TableStyleOptions
    {
        None = 0, FirstRow = 0x20, LastRow = 0x40, FirstColumn = 0x80, LastColumn = 0x100, NoHorizontalBanding = 0x200, NoVerticalBanding = 0x400,
        Default = FirstRow | FirstColumn | NoVerticalBanding
    }

    /// <summary>The parts of a table a table style formats apart (tblStylePr types), lowest priority first.</summary>
    internal enum ConditionalFormattingType
    {
        WholeTable, OddColumnBanding, EvenColumnBanding, OddRowBanding, EvenRowBanding, FirstColumn, LastColumn,
        FirstRow, LastRow, FirstRowFirstCell, FirstRowLastCell, LastRowFirstCell, LastRowLastCell
    }
}
