/*
 * Two enums naming the leader fill and the alignment kind of a tab stop.
 */
namespace Syncfusion.Layouting
{
    internal enum TabLeader
    {
        NoLeader,
        Single,
        Dotted,
        Hyphenated
    }

    internal enum TabJustification
    {
        Left,
        Centered,
        Right,
        Decimal,
        Bar,
        List
    }
}
