/*
 * Holds a table style's own table, cell and paragraph formats, plus one conditional format per
 * table part (header row, banded rows, corner cells and so on). Conditional formats are made on
 * demand, either from a tblStylePr type name or from the enum value, and kept in a dictionary, so
 * later lookups return the same object. ImportBase links each format to the matching format of a
 * base style, so values this style leaves unset come from the base.
 */
using System.Collections.Generic;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>A table style: table, row, cell, paragraph and run formats, and conditional formats for table parts.</summary>
    internal class WTableStyle : Style
    {
        /// <summary>
        /// Maps tblStylePr type names to conditional format kinds; any name not listed here gets no
        /// conditional format.
        /// </summary>
        private static readonly Dictionary<string, ConditionalFormattingType> s_types = new Dictionary<string, ConditionalFormattingType>
        {
            { "wholeTable", ConditionalFormattingType.WholeTable }, { "firstRow", ConditionalFormattingType.FirstRow },
            { "lastRow", ConditionalFormattingType.LastRow }, { "firstCol", ConditionalFormattingType.FirstColumn },
            { "lastCol", ConditionalFormattingType.LastColumn }, { "band1Horz", ConditionalFormattingType.OddRowBanding },
            { "band2Horz", ConditionalFormattingType.EvenRowBanding }, { "band1Vert", ConditionalFormattingType.OddColumnBanding },
            { "band2Vert", ConditionalFormattingType.EvenColumnBanding }, { "neCell", ConditionalFormattingType.FirstRowLastCell },
            { "nwCell", ConditionalFormattingType.FirstRowFirstCell }, { "seCell", ConditionalFormattingType.LastRowLastCell },
            { "swCell", ConditionalFormattingType.LastRowFirstCell }
        };

        internal WTableStyle(WordDocument doc) : base(doc)
        {
            ParagraphFormat = new WParagraphFormat(doc, this);
            TableFormat = new RowFormat(doc, this);
            CellFormat = new CellFormat(doc, this);
        }

        internal override StyleType StyleType => StyleType.TableStyle;
        internal WParagraphFormat ParagraphFormat { get; }
        internal RowFormat TableFormat { get; }
        internal CellFormat CellFormat { get; }
        internal Dictionary<ConditionalFormattingType, ConditionalFormat> ConditionalFormats { get; } = new Dictionary<ConditionalFormattingType, ConditionalFormat>();

        /// <summary>The conditional format for a tblStylePr type name (created when missing); null for an unknown name.</summary>
        internal ConditionalFormat GetConditionalFormat(string typeName)
        {
            // The null check comes first because Dictionary.TryGetValue throws on a null key.
            return typeName != null && s_types.TryGetValue(typeName, out ConditionalFormattingType t) ? GetConditionalFormat(t) : null;
        }

        internal ConditionalFormat GetConditionalFormat(ConditionalFormattingType type)
        {
            // Creates the entry on first request and returns that same instance afterwards, so
            // formats filled in by a reader and links set by ImportBase stay on one object.
            if (!ConditionalFormats.TryGetValue(type, out ConditionalFormat f)) ConditionalFormats[type] = f = new ConditionalFormat(this, type);
            return f;
        }

        /// <summary>Makes the formats inherit what they do not set from the base table style.</summary>
        internal void ImportBase(WTableStyle baseStyle)
        {
            // Linking a style to itself would make each format its own base, so a lookup through
            // the base chain would never end.
            if (baseStyle == null || baseStyle == this) return;
            ParagraphFormat.BaseFormat = baseStyle.ParagraphFormat;
            TableFormat.BaseFormat = baseStyle.TableFormat;
            CellFormat.BaseFormat = baseStyle.CellFormat;
            // A part that only the base defines gets an empty entry here first, so it still
            // inherits from the base; parts only this style defines keep whatever base they had.
            foreach (KeyValuePair<ConditionalFormattingType, ConditionalFormat> kv in baseStyle.ConditionalFormats)
            {
                ConditionalFormat own = GetConditionalFormat(kv.Key);
                own.ParagraphFormat.BaseFormat = kv.Value.ParagraphFormat;
                own.CharacterFormat.BaseFormat = kv.Value.CharacterFormat;
                own.TableFormat.BaseFormat = kv.Value.TableFormat;
                own.CellFormat.BaseFormat = kv.Value.CellFormat;
            }
        }
    }
}
