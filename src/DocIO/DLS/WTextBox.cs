using System.Drawing;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>A text box: a body of paragraphs and tables in a frame placed by its format.</summary>
    internal class WTextBox : ParagraphItem
    {
        internal WTextBody m_textBody;

        internal WTextBox(WordDocument doc) : base(doc)
        {
            m_textBody = new WTextBody(doc, this);
            TextBoxFormat = new WTextBoxFormat(doc);
        }

        public override EntityType EntityType => EntityType.TextBox;
        internal WTextBody TextBoxBody => m_textBody;
        internal WTextBody TextBody => m_textBody;
        internal WTextBoxFormat TextBoxFormat { get; private set; }
        /// <summary>The shape the box was read from (wps shape with text), when IsShape.</summary>
        internal Shape Shape { get; set; }
        internal bool IsShape { get; set; }
        internal bool Visible { get; set; } = true;
        internal string Name { get; set; }
        /// <summary>Where the body was laid out.</summary>
        internal RectangleF TextLayoutingBounds { get; set; }

        internal override TextWrappingStyle GetTextWrappingStyle() => TextBoxFormat.TextWrappingStyle;

        internal VerticalOrigin GetVerticalOrigin() => TextBoxFormat.VerticalOrigin;

        /// <summary>The border style that draws a text box line style.</summary>
        internal BorderStyle GetBordersStyle(TextBoxLineStyle lineStyle)
        {
            switch (lineStyle)
            {
                case TextBoxLineStyle.Double: return BorderStyle.Double;
                case TextBoxLineStyle.Triple: return BorderStyle.Triple;
                case TextBoxLineStyle.ThinThick: return BorderStyle.ThinThickSmallGap;
                case TextBoxLineStyle.ThickThin: return BorderStyle.ThickThinMediumGap;
                default: return BorderStyle.Single;
            }
        }

        /// <summary>True when no outline takes room inside the box.</summary>
        internal bool IsNoNeedToConsiderLineWidth() => TextBoxFormat.NoLine || TextBoxFormat.LineWidth <= 0 || (IsShape && Shape != null && !Shape.LineFormat.Line);

        /// <summary>Shrinks the bounds by half the outline width on every side, the part of the stroke inside the box.</summary>
        internal void CalculateBoundsBasedOnLineWidth(ref RectangleF bounds, WTextBoxFormat format)
        {
            if (IsNoNeedToConsiderLineWidth()) return;
            float half = format.LineWidth / 2;
            bounds = new RectangleF(bounds.X + half, bounds.Y + half, bounds.Width - format.LineWidth, bounds.Height - format.LineWidth);
        }

        protected override Entity CloneImpl()
        {
            WTextBox t = (WTextBox)base.CloneImpl();
            t.m_textBody = (WTextBody)m_textBody.Clone();
            t.m_textBody.SetOwner(t);
            t.TextBoxFormat = TextBoxFormat.Clone();
            if (Shape != null) t.Shape = (Shape)Shape.Clone();
            return t;
        }
    }
}
