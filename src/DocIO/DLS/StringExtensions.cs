/*
 * Gives strings an ordinal prefix test, so the result does not change with the current culture.
 */
using System;

namespace Syncfusion.DocIO.DLS
{
    internal static class StringExtensions
    {
        /// <summary>Culture-independent (ordinal) StartsWith.</summary>
        internal static bool StartsWithExt(this string text, string value) => text.StartsWith(value, StringComparison.Ordinal);
    }
}
