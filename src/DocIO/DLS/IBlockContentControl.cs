/*
 * Exposes a block-level content control's properties and the body of text it wraps.
 */
namespace Syncfusion.DocIO.DLS
{
    internal interface IBlockContentControl : IEntity
    {
        ContentControlProperties ContentControlProperties { get; }
        WTextBody TextBody { get; }
    }
}
