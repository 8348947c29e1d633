using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>A drawing object of a paragraph (shape, group, chart): size, position, wrapping.</summary>
    internal abstract class ShapeBase : ParagraphItem
    {
        private Dictionary<string, Stream> m_docxProps;
        private Dictionary<string, DictionaryEntry> m_relations;
        private Dictionary<string, ImageRecord> m_imageRelations;

        protected ShapeBase(WordDocument doc) : base(doc) { }

        /// <summary>Width in points.</summary>
        internal float Width { get; set; }
        internal float Height { get; set; }
        /// <summary>Offset in points from the HorizontalOrigin.</summary>
        internal float HorizontalPosition { get; set; }
        internal float VerticalPosition { get; set; }
        internal HorizontalOrigin HorizontalOrigin { get; set; } = HorizontalOrigin.Column;
        internal VerticalOrigin VerticalOrigin { get; set; } = VerticalOrigin.Paragraph;
        /// <summary>Alignment that replaces HorizontalPosition when not None.</summary>
        internal ShapeHorizontalAlignment HorizontalAlignment { get; set; }
        internal ShapeVerticalAlignment VerticalAlignment { get; set; }
        /// <summary>The position is a percentage of the origin's size.</summary>
        internal bool IsRelativeHorizontalPosition { get; set; }
        internal bool IsRelativeVerticalPosition { get; set; }
        internal float RelativeHorizontalPosition { get; set; }
        internal float RelativeVerticalPosition { get; set; }
        internal HorizontalOrigin RelativeHorizontalOrigin { get; set; }
        internal VerticalOrigin RelativeVerticalOrigin { get; set; }
        internal WrapFormat WrapFormat { get; set; } = new WrapFormat();
        /// <summary>Drawing order; higher is drawn later.</summary>
        internal int ZOrderPosition { get; set; }
        internal bool IsBelowText { get; set; }
        internal bool Visible { get; set; } = true;
        internal bool LayoutInCell { get; set; } = true;
        internal bool LockAnchor { get; set; }
        internal string Name { get; set; }
        internal string AlternativeText { get; set; }
        internal string Title { get; set; }
        /// <summary>Clockwise rotation in degrees.</summary>
        internal float Rotation { get; set; }
        internal bool FlipHorizontal { get; set; }
        internal bool FlipVertical { get; set; }
        /// <summary>Raw parts kept with the shape (the fallback pict, chart parts ...).</summary>
        internal Dictionary<string, Stream> DocxProps => m_docxProps ?? (m_docxProps = new Dictionary<string, Stream>());
        /// <summary>Relations of the shape: id to (type, target).</summary>
        internal Dictionary<string, DictionaryEntry> Relations => m_relations ?? (m_relations = new Dictionary<string, DictionaryEntry>());
        internal Dictionary<string, ImageRecord> ImageRelations => m_imageRelations ?? (m_imageRelations = new Dictionary<string, ImageRecord>());

        internal override TextWrappingStyle GetTextWrappingStyle() => WrapFormat.TextWrappingStyle;

        /// <summary>The origin the vertical position is measured from.</summary>
        internal VerticalOrigin GetVerticalOrigin() => IsRelativeVerticalPosition ? RelativeVerticalOrigin : VerticalOrigin;

        protected override Entity CloneImpl()
        {
            ShapeBase s = (ShapeBase)base.CloneImpl();
            s.WrapFormat = WrapFormat.Clone();
            if (m_docxProps != null) s.m_docxProps = new Dictionary<string, Stream>(m_docxProps);
            if (m_relations != null) s.m_relations = new Dictionary<string, DictionaryEntry>(m_relations);
            if (m_imageRelations != null) s.m_imageRelations = new Dictionary<string, ImageRecord>(m_imageRelations);
            return s;
        }
    }
}
