/*
 * Holds one Copts compatibility options object, created with each instance and never replaced.
 */
namespace Syncfusion.DocIO.DLS
{
    internal class Dop2000
    {
        internal Copts Copts { get; } = new Copts();
    }
}
