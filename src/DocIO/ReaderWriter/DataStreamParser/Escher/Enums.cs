/*
 * Line join kinds, numbered 0 to 2 in declaration order.
 */
namespace Syncfusion.DocIO.ReaderWriter.DataStreamParser.Escher
{
    internal enum LineJoin
    {
        Round,
        Bevel,
        Miter
    }
}
