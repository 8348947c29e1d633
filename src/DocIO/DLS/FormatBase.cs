using System;
using System.Collections.Generic;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>A property bag keyed by number: own values first, then the base chain, then defaults.</summary>
    internal abstract class FormatBase
    {
        internal Dictionary<int, object> m_propertiesHash = new Dictionary<int, object>();
        internal object m_owner;
        internal WordDocument m_doc;
        internal FormatBase m_baseFormat;

        protected FormatBase(WordDocument doc, object owner)
        {
            m_doc = doc;
            m_owner = owner;
        }

        internal Dictionary<int, object> PropertiesHash => m_propertiesHash;
        internal object OwnerBase => m_owner;
        internal WordDocument Document => m_doc ?? (m_owner as Entity)?.Document;

        /// <summary>The format this one inherits from (a style's format, or a paragraph's).</summary>
        internal FormatBase BaseFormat
        {
            get => m_baseFormat ?? GetImplicitBase();
            set
            {
                for (FormatBase f = value; f != null; f = f.m_baseFormat)
                    if (f == this) return;
                m_baseFormat = value;
            }
        }

        internal void ApplyBase(FormatBase baseFormat) => BaseFormat = baseFormat;

        internal bool HasKey(int key) => m_propertiesHash.ContainsKey(key);

        /// <summary>True when the value is set here or anywhere in the inheritance chain.</summary>
        internal bool HasValue(int key) => TryGetValue(key, out _);

        internal virtual bool TryGetValue(int key, out object value)
        {
            if (m_propertiesHash.TryGetValue(key, out value)) return true;
            FormatBase b = BaseFormat;
            return b != null && b != this && b.TryGetValue(key, out value);
        }

        /// <summary>The base used when no explicit base format is set (e.g. the owner's style).</summary>
        protected virtual FormatBase GetImplicitBase() => null;

        /// <summary>The document-wide defaults of this kind of format.</summary>
        protected virtual FormatBase GetDocDefaults() => null;

        protected abstract object GetDefValue(int key);

        /// <summary>Looks a value up in a paragraph's style chain, with the table style of the paragraph's cell
        /// (its conditional formats first) placed before the Normal style, as Word does.</summary>
        protected static bool TryGetFromStyles(WParagraph para, int key, Func<Style, FormatBase> styleFormat,
            Func<ConditionalFormat, FormatBase> conditionalFormat, out object value)
        {
            value = null;
            Style normal = null;
            for (Style s = para.ParaStyle; s != null; s = s.BaseStyle)
            {
                if (s.Name == "Normal") { normal = s; break; }
                FormatBase f = styleFormat(s);
                if (f != null && f.m_propertiesHash.TryGetValue(key, out value)) return true;
            }
            WTableCell cell = para.GetOwnerEntity() as WTableCell;
            WTableStyle tableStyle = cell?.OwnerRow?.OwnerTable?.TableStyle;
            if (tableStyle != null)
            {
                foreach (ConditionalFormat c in cell.GetConditionalFormats())
                    if (conditionalFormat(c).TryGetValue(key, out value)) return true;
                if (styleFormat(tableStyle).TryGetValue(key, out value)) return true;
            }
            FormatBase nf = normal == null ? null : styleFormat(normal);
            return nf != null && nf.TryGetValue(key, out value);
        }

        /// <summary>True when the value is set in the chain or in the document defaults.</summary>
        internal bool TryGetEffectiveValue(int key, out object value)
        {
            if (TryGetValue(key, out value)) return true;
            FormatBase def = GetDocDefaults();
            return def != null && def != this && def.TryGetValue(key, out value);
        }

        internal object GetPropertyValue(int key) => TryGetEffectiveValue(key, out object v) ? v : GetDefValue(key);

        internal void SetPropertyValue(int key, object value) => m_propertiesHash[key] = value;

        protected T Get<T>(int key) => (T)GetPropertyValue(key);

        protected void Set(int key, object value) => m_propertiesHash[key] = value;

        /// <summary>Copies the values set on the source into this format.</summary>
        internal virtual void ImportContainer(FormatBase source)
        {
            foreach (KeyValuePair<int, object> kv in source.m_propertiesHash)
                m_propertiesHash[kv.Key] = kv.Value;
        }

        internal void ClearFormatting() => m_propertiesHash.Clear();

        /// <summary>A copy of this format that belongs to another owner.</summary>
        internal FormatBase CloneFor(object owner)
        {
            FormatBase f = (FormatBase)MemberwiseClone();
            f.m_owner = owner;
            f.m_propertiesHash = new Dictionary<int, object>(m_propertiesHash);
            f.OnCloned(this);
            return f;
        }

        protected virtual void OnCloned(FormatBase source) { }
    }
}
