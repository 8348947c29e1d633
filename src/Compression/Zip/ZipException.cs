using System;

namespace Syncfusion.Compression.Zip
{
    /// <summary>Thrown when a stream is not a readable zip archive.</summary>
    internal class ZipException : Exception
    {
        internal ZipException(string message) : base(message) { }
    }
}
