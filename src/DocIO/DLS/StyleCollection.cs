/*
 * Keeps styles in the order they were added and finds them by type and name through a dictionary
 * that is built on first use. Add and ResetIndex drop that dictionary, and the next lookup
 * rebuilds it. So a style rename or id change is only seen once ResetIndex has run; the Style
 * setters call it.
 */
using System.Collections;
using System.Collections.Generic;

namespace Syncfusion.DocIO.DLS
{
    internal class StyleCollection : IEnumerable<Style>
    {
        private readonly List<Style> m_styles = new List<Style>();
        private Dictionary<string, Style> m_byName;

        internal void Add(Style style)
        {
            m_styles.Add(style);
            m_byName = null;
        }

        /// <summary>The style of the given name (or style id), paragraph styles first.</summary>
        internal Style FindByName(string name) =>
            FindByName(name, StyleType.ParagraphStyle) ?? FindByName(name, StyleType.CharacterStyle) ?? FindByName(name, StyleType.TableStyle) ?? FindByName(name, StyleType.NumberingStyle);

        internal Style FindByName(string name, StyleType type)
        {
            if (name == null) return null;
            if (m_byName == null)
            {
                m_byName = new Dictionary<string, Style>();
                for (int i = m_styles.Count - 1; i >= 0; i--)
                {
                    Style s = m_styles[i];
                    if (s.StyleIdName != null) m_byName["\u0001" + (int)s.StyleType + s.StyleIdName] = s;
                }
                for (int i = m_styles.Count - 1; i >= 0; i--)
                    if (m_styles[i].Name != null) m_byName[(int)m_styles[i].StyleType + m_styles[i].Name] = m_styles[i];
            }
            // A name match is tried before an id match for the same type, so a style named X wins
            // over another style whose id is X.
            return m_byName.TryGetValue((int)type + name, out Style st) || m_byName.TryGetValue("\u0001" + (int)type + name, out st) ? st : null;
        }

        /// <summary>Drops the name index after a style was renamed.</summary>
        internal void ResetIndex() => m_byName = null;

        public IEnumerator<Style> GetEnumerator() => m_styles.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => m_styles.GetEnumerator();
    }
}
