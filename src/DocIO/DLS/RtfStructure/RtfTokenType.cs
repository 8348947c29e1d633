/*
 * Kinds of token the RTF lexer hands to the parser.
 */
namespace Syncfusion.DocIO.DLS.RtfStructure
{
    internal enum RtfTokenType { Eof, GroupStart, GroupEnd, ControlWord, Text, HexByte, Binary }
}
