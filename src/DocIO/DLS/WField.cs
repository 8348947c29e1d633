using System;
using System.Collections.Generic;
using System.Text;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>The start of a field: its code runs follow up to the separator, then its result up to the end mark.</summary>
    internal class WField : WTextRange
    {
        private static readonly Dictionary<string, FieldType> s_types = new Dictionary<string, FieldType>(StringComparer.OrdinalIgnoreCase)
        {
            { "PAGE", FieldType.FieldPage }, { "NUMPAGES", FieldType.FieldNumPages }, { "SECTIONPAGES", FieldType.FieldSectionPages },
            { "SECTION", FieldType.FieldSection }, { "HYPERLINK", FieldType.FieldHyperlink }, { "REF", FieldType.FieldRef },
            { "PAGEREF", FieldType.FieldPageRef }, { "NOTEREF", FieldType.FieldNoteRef }, { "TOC", FieldType.FieldTOC },
            { "TC", FieldType.FieldTOCEntry }, { "INDEX", FieldType.FieldIndex }, { "XE", FieldType.FieldIndexEntry },
            { "DOCVARIABLE", FieldType.FieldDocVariable }, { "DOCPROPERTY", FieldType.FieldDocProperty }, { "EQ", FieldType.FieldExpression },
            { "AUTONUM", FieldType.FieldAutoNum }, { "AUTONUMLGL", FieldType.FieldAutoNumLegal }, { "AUTONUMOUT", FieldType.FieldAutoNumOutline },
            { "LISTNUM", FieldType.FieldListNum }, { "SEQ", FieldType.FieldSequence }, { "FORMTEXT", FieldType.FieldFormTextInput },
            { "FORMCHECKBOX", FieldType.FieldFormCheckBox }, { "FORMDROPDOWN", FieldType.FieldFormDropDown }, { "MERGEFIELD", FieldType.FieldMergeField },
            { "IF", FieldType.FieldIf }, { "SYMBOL", FieldType.FieldSymbol }, { "DATE", FieldType.FieldDate }, { "TIME", FieldType.FieldTime },
            { "CREATEDATE", FieldType.FieldCreateDate }, { "SAVEDATE", FieldType.FieldSaveDate }, { "PRINTDATE", FieldType.FieldPrintDate },
            { "AUTHOR", FieldType.FieldAuthor }, { "TITLE", FieldType.FieldTitle }, { "SUBJECT", FieldType.FieldSubject },
            { "FILENAME", FieldType.FieldFileName }, { "NUMWORDS", FieldType.FieldNumWords }, { "NUMCHARS", FieldType.FieldNumChars },
            { "INCLUDEPICTURE", FieldType.FieldIncludePicture }, { "INCLUDETEXT", FieldType.FieldIncludeText }, { "SHAPE", FieldType.FieldShape },
            { "EMBED", FieldType.FieldEmbed }, { "ADVANCE", FieldType.FieldAdvance }, { "QUOTE", FieldType.FieldQuote },
            { "STYLEREF", FieldType.FieldStyleRef }, { "BARCODE", FieldType.FieldBarcode }, { "GOTOBUTTON", FieldType.FieldGoToButton },
            { "MACROBUTTON", FieldType.FieldMacroButton }, { "=", FieldType.FieldFormula }
        };

        private string m_fieldCode;
        private string m_result;
        private FieldType? m_fieldType;
        private WFieldMark m_separator;
        private WFieldMark m_end;

        internal WField(WordDocument doc) : base(doc) { }

        public override EntityType EntityType => EntityType.Field;

        /// <summary>The field code: set explicitly (simple fields) or read from the runs up to the separator.</summary>
        internal string FieldCode { get => m_fieldCode ?? GetRangeText(false); set => m_fieldCode = value; }

        internal FieldType FieldType
        {
            get
            {
                if (m_fieldType.HasValue) return m_fieldType.Value;
                string name = GetTokens(FieldCode).Count > 0 ? GetTokens(FieldCode)[0] : string.Empty;
                if (name.StartsWith("=")) name = "=";
                return s_types.TryGetValue(name, out FieldType t) ? t : FieldType.FieldUnknown;
            }
            set => m_fieldType = value;
        }

        internal WFieldMark FieldSeparator
        {
            get => m_separator;
            set { m_separator = value; if (value != null) value.ParentField = this; }
        }

        internal WFieldMark FieldEnd
        {
            get => m_end;
            set { m_end = value; if (value != null) value.ParentField = this; }
        }

        /// <summary>The first argument of the code, quotes kept (a hyperlink's target, a variable's name ...).</summary>
        internal string FieldValue => GetArgument(true) ?? (LocalReference != null ? "\"" + LocalReference + "\"" : string.Empty);

        /// <summary>The first argument that is not a switch or a switch's argument, or null.</summary>
        internal string GetArgument(bool keepQuotes)
        {
            List<string> t = GetTokens(FieldCode, keepQuotes);
            for (int i = 1; i < t.Count; i++)
            {
                if (t[i].StartsWith("\\")) { if (t[i].Length == 2 && "lot@#*".IndexOf(t[i][1]) >= 0) i++; continue; }
                return t[i];
            }
            return null;
        }

        /// <summary>The place in the target given by the \l switch.</summary>
        internal string LocalReference => GetSwitchArgument("\\l");
        internal bool IsLocal => LocalReference != null;

        /// <summary>The result text: set explicitly (e.g. by the layout for page numbers) or read from the result runs.</summary>
        internal string FieldResult { get => m_result ?? GetRangeText(true); set => m_result = value; }

        internal bool HasExplicitResult => m_result != null;

        /// <summary>The field and its items up to the end mark within the paragraph.</summary>
        internal EntityCollection Range
        {
            get
            {
                EntityCollection range = new EntityCollection(Document, null);
                range.InnerList.Add(this);
                range.InnerList.AddRange(GetRangeItems(null));
                return range;
            }
        }

        /// <summary>The run whose format draws the result: the first result run, else the field itself.</summary>
        internal WTextRange GetCurrentTextRange()
        {
            foreach (Entity e in GetRangeItems(true))
                if (e is WTextRange tr && !(e is WField)) return tr;
            return this;
        }

        internal WCharacterFormat GetCharacterFormatValue() => GetCurrentTextRange().CharacterFormat;

        /// <summary>The format of the field's own start run.</summary>
        internal WCharacterFormat GetCharFormat() => CharacterFormat;

        /// <summary>True for a REF or PAGEREF field with \h that links to a bookmark; gives the bookmark name.</summary>
        internal bool IsBookmarkCrossRefField(ref string bookmarkName)
        {
            FieldType type = FieldType;
            if (type != FieldType.FieldRef && type != FieldType.FieldPageRef) return false;
            List<string> t = GetTokens(FieldCode);
            if (t.Count < 2 || t[1].StartsWith("\\") || !t.Exists(s => s.Equals("\\h", StringComparison.OrdinalIgnoreCase))) return false;
            bookmarkName = t[1];
            return true;
        }

        internal string GetSwitchArgument(string name)
        {
            List<string> t = GetTokens(FieldCode);
            int i = t.FindIndex(s => s.Equals(name, StringComparison.OrdinalIgnoreCase));
            return i >= 0 && i + 1 < t.Count ? t[i + 1] : null;
        }

        /// <summary>Splits a field code into words; quoted text is one word (quotes dropped unless kept).</summary>
        internal static List<string> GetTokens(string code, bool keepQuotes = false)
        {
            List<string> tokens = new List<string>();
            StringBuilder sb = new StringBuilder();
            bool quoted = false;
            foreach (char c in code ?? string.Empty)
            {
                if (c == '"')
                {
                    if (keepQuotes) sb.Append(c);
                    if (quoted) { tokens.Add(sb.ToString()); sb.Clear(); }
                    quoted = !quoted;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (sb.Length > 0) { tokens.Add(sb.ToString()); sb.Clear(); }
                }
                else sb.Append(c);
            }
            if (sb.Length > 0) tokens.Add(sb.ToString());
            return tokens;
        }

        /// <summary>Text of the runs of the code (result false) or the result (true).</summary>
        private string GetRangeText(bool result)
        {
            StringBuilder sb = new StringBuilder();
            foreach (Entity e in GetRangeItems(result))
                if (e is WTextRange tr && !(e is WField)) sb.Append(tr.Text);
            return sb.ToString();
        }

        /// <summary>The items after the field start: code (result false), result (true) or all (null),
        /// up to the end mark or the paragraph end; nested fields included.</summary>
        private List<Entity> GetRangeItems(bool? result)
        {
            List<Entity> items = new List<Entity>();
            EntityCollection coll = m_coll;
            if (coll == null) return items;
            bool inResult = false;
            for (int i = Index + 1; i < coll.Count; i++)
            {
                Entity e = coll[i];
                if (e == m_end) { if (result == null) items.Add(e); break; }
                if (e == m_separator) { inResult = true; if (result == null) items.Add(e); continue; }
                if (result == null || result == inResult) items.Add(e);
            }
            return items;
        }
    }
}
