/*
 * Models an autoshape paragraph item that owns its text body, text frame, fill and line format;
 * all of them are created in the constructor and copied as new instances when the shape is cloned.
 * The preset geometry type and its guide values decide where text may go:
 * GetBoundsToLayoutShapeTextBody narrows a rectangle to the geometry's text area, and
 * UpdateShapeBoundsToLayoutTextBody takes the internal margins off a rectangle in place. Guide
 * values are read as strings such as "val 16667".
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Syncfusion.Layouting;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>An autoshape: preset or custom geometry with fill, outline and a text body.</summary>
    internal class Shape : ShapeBase
    {
        private WTextBody m_textBody;
        private Dictionary<string, Stream> m_docx2007Props;

        internal Shape(WordDocument doc) : this(doc, AutoShapeType.Rectangle) { }

        internal Shape(WordDocument doc, AutoShapeType type) : base(doc)
        {
            AutoShapeType = type;
            m_textBody = new WTextBody(doc, this);
            TextFrame = new TextFrame(this);
            FillFormat = new FillFormat();
            LineFormat = new LineFormat(this);
        }

        public override EntityType EntityType => EntityType.AutoShape;
        internal AutoShapeType AutoShapeType { get; set; }
        /// <summary>Adjust values of the preset geometry by guide name (e.g. "adj" → "val 16667").</summary>
        internal Dictionary<string, string> ShapeGuide { get; private set; } = new Dictionary<string, string>();
        internal WTextBody TextBody => m_textBody;
        internal TextFrame TextFrame { get; private set; }
        internal FillFormat FillFormat { get; private set; }
        internal LineFormat LineFormat { get; private set; }
        /// <summary>Paths of a custom geometry.</summary>
        internal List<Path2D> Path2DList { get; set; }
        /// <summary>Outline points of a VML shape, in points relative to the shape.</summary>
        internal List<PointF> VMLPathPoints { get; set; }
        /// <summary>Read from a VML (Word 2007) shape.</summary>
        internal bool Is2007Shape { get; set; }
        internal bool IsHorizontalRule { get; set; }
        /// <summary>Text colour the shape's style gives (fontRef).</summary>
        internal Color FontRefColor { get; set; } = Color.Empty;
        /// <summary>The fill is written on the shape, not taken from its style.</summary>
        internal bool IsFillStyleInline { get; set; }
        /// <summary>Where the text body was laid out.</summary>
        internal RectangleF TextLayoutingBounds { get; set; }
        /// <summary>
        /// The dictionary is created on first read, so the getter never returns null.
        /// </summary>
        internal Dictionary<string, Stream> Docx2007Props { get => m_docx2007Props ?? (m_docx2007Props = new Dictionary<string, Stream>()); set => m_docx2007Props = value; }
        internal List<EffectFormat> EffectList { get; private set; } = new List<EffectFormat>();

        /// <summary>The part of the bounds a preset geometry leaves for text.</summary>
        internal RectangleF GetBoundsToLayoutShapeTextBody(AutoShapeType type, Dictionary<string, string> guide, RectangleF bounds)
        {
            // The text area is worked out in shape-local offsets and moved to the bounds' origin
            // at the end; types not listed keep the whole rectangle. For an oval of 200 × 100, l =
            // 29.29 and t = 14.645, which gives a 141.42 × 70.71 area.
            float w = bounds.Width, h = bounds.Height, ss = Math.Min(w, h);
            float l = 0, t = 0, r = w, b = h;
            switch (type)
            {
                case AutoShapeType.Oval:
                case AutoShapeType.FlowChartConnector:
                    l = w * 0.14645f; t = h * 0.14645f; r = w - l; b = h - t;
                    break;
                case AutoShapeType.RoundedRectangle:
                case AutoShapeType.FlowChartAlternateProcess:
                    // The inset follows the corner adjust value and the shorter side. With the
                    // default 16667 and a 200 × 100 shape, 100 × 0.16667 × 0.29289 ≈ 4.88 points
                    // is taken off each side.
                    l = t = ss * GetGuideValue(guide, "adj", 16667) / 100000 * 0.29289f; r = w - l; b = h - t;
                    break;
                case AutoShapeType.Diamond:
                case AutoShapeType.FlowChartDecision:
                    l = w / 4; t = h / 4; r = w * 3 / 4; b = h * 3 / 4;
                    break;
                case AutoShapeType.IsoscelesTriangle:
                    // The bottom stays at the full height. With the default adjust value 50000 and
                    // a 200 × 100 shape, l = 50, r = 150 and t = 50, so the text sits in the lower
                    // middle half.
                    l = w * GetGuideValue(guide, "adj", 50000) / 200000; t = h / 2; r = l + w / 2;
                    break;
                case AutoShapeType.RightTriangle:
                    l = w / 12; t = h * 7 / 12; r = w * 7 / 12; b = h * 11 / 12;
                    break;
            }
            return new RectangleF(bounds.X + l, bounds.Y + t, r - l, b - t);
        }

        /// <summary>Takes the internal margins off the text bounds.</summary>
        internal void UpdateShapeBoundsToLayoutTextBody(ref RectangleF bounds, InternalMargin margin, LayoutedWidget ltWidget)
        {
            // Changes the rectangle in place: the left and top margins move the origin, and both
            // margins of each axis shrink the size, which can become negative when the margins are
            // larger than the size.
            bounds.X += margin.Left;
            bounds.Y += margin.Top;
            bounds.Width -= margin.Left + margin.Right;
            bounds.Height -= margin.Top + margin.Bottom;
        }

        private static float GetGuideValue(Dictionary<string, string> guide, string name, float def)
        {
            // A missing guide map, a missing name or a null value gives the default. A "val "
            // prefix is removed and the rest is parsed with the invariant culture, so "val 16667"
            // gives 16667; text that cannot be parsed also gives the default.
            if (guide == null || !guide.TryGetValue(name, out string v) || v == null) return def;
            v = v.StartsWith("val ") ? v.Substring(4) : v;
            return float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : def;
        }

        protected override Entity CloneImpl()
        {
            Shape s = (Shape)base.CloneImpl();
            // The cloned text body must be given the new shape as its owner; otherwise it would
            // still point at the source shape.
            s.m_textBody = (WTextBody)m_textBody.Clone();
            s.m_textBody.SetOwner(s);
            s.TextFrame = TextFrame.Clone(s);
            s.FillFormat = FillFormat.Clone();
            s.LineFormat = (LineFormat)LineFormat.CloneFor(s);
            // The guide, effect and property collections are new collections, but they hold the
            // same EffectFormat and Stream instances as the source.
            s.ShapeGuide = new Dictionary<string, string>(ShapeGuide);
            s.EffectList = new List<EffectFormat>(EffectList);
            if (m_docx2007Props != null) s.m_docx2007Props = new Dictionary<string, Stream>(m_docx2007Props);
            return s;
        }
    }
}
