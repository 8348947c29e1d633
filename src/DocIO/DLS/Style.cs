namespace Syncfusion.DocIO.DLS
{
    /// <summary>A named style; unset values come from the style it is based on.</summary>
    internal abstract class Style
    {
        private string m_name;
        private string m_baseStyleName;
        private string m_idName;

        protected Style(WordDocument doc)
        {
            Document = doc;
            CharacterFormat = new WCharacterFormat(doc, this);
        }

        internal WordDocument Document { get; }
        internal abstract StyleType StyleType { get; }
        internal WCharacterFormat CharacterFormat { get; }
        /// <summary>The style id used in the file.</summary>
        internal string StyleIdName { get => m_idName; set { m_idName = value; Document?.Styles.ResetIndex(); } }
        /// <summary>Number of a built-in style (85 Hyperlink ...), 4094 for a user style.</summary>
        internal int StyleId { get; set; } = 4094;
        internal bool IsCustom { get; set; }
        internal bool IsSemiHidden { get; set; }

        internal string Name
        {
            get => m_name;
            set
            {
                m_name = value;
                Document?.Styles.ResetIndex();
                if (value == "Hyperlink") StyleId = 85;
                else if (value == "Normal") StyleId = 0;
                else if (value != null && value.Length == 9 && value.StartsWith("heading ", System.StringComparison.OrdinalIgnoreCase) && char.IsDigit(value[8]) && value[8] != '0') StyleId = value[8] - '0';
            }
        }

        /// <summary>The style this one is based on; null when missing or when the chain loops.</summary>
        internal Style BaseStyle
        {
            get
            {
                if (m_baseStyleName == null || Document == null) return null;
                Style b = Document.Styles.FindByName(m_baseStyleName, StyleType);
                for (Style s = b; s != null; s = s.m_baseStyleName == null ? null : Document.Styles.FindByName(s.m_baseStyleName, s.StyleType))
                    if (s == this) return null;
                return b;
            }
        }


        internal void ApplyBaseStyle(string baseStyleName) => m_baseStyleName = baseStyleName == m_name ? null : baseStyleName;

        public override string ToString() => m_name;
    }
}
