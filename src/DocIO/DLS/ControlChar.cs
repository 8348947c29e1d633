/*
 * Constants for tab, space, non-breaking space and hyphen, kept as char or string so text code can
 * use either form.
 */
namespace Syncfusion.DocIO.DLS
{
    /// <summary>Special characters of document text.</summary>
    internal static class ControlChar
    {
        internal const string Tab = "\t";
        internal const char SpaceChar = ' ';
        internal const char NonBreakingSpaceChar = '\u00A0';
        internal const string NonBreakingSpace = "\u00A0";
        internal const char HyphenChar = '-';
    }
}
