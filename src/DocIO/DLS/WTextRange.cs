using System.Drawing;
using Syncfusion.Layouting;
using Syncfusion.Office;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>A run of text with one character format.</summary>
    internal class WTextRange : ParagraphItem, IStringWidget
    {
        /// <summary>Layout info of a text range that holds a tab character.</summary>
        internal class LayoutTabInfo : TabsLayoutInfo { }

        private static readonly Graphics s_measureGraphics = Graphics.FromImage(new Bitmap(1, 1));
        private string m_text = string.Empty;
        private FontScriptType? m_scriptType;

        internal WTextRange(WordDocument doc) : base(doc) { }

        public override EntityType EntityType => EntityType.TextRange;
        internal virtual string Text { get => m_text; set => m_text = value ?? string.Empty; }
        internal WCharacterFormat CharacterFormat => m_charFormat;
        /// <summary>The script of the text; found from the text unless set.</summary>
        internal FontScriptType ScriptType { get => m_scriptType ?? TextSplitter.GetScriptType(Text); set => m_scriptType = value; }
        internal CharacterRangeType CharacterRange { get; set; }

        internal int GetIndexInOwnerCollection() => Index;

        /// <summary>The size of the text in its font, measured typographically.</summary>
        internal SizeF GetTextRangeSize()
        {
            Font font = CharacterFormat.GetFontToRender(ScriptType);
            lock (s_measureGraphics)
                return s_measureGraphics.MeasureString(Text, font, PointF.Empty, StringFormat.GenericTypographic);
        }
    }
}
