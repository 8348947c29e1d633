using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using Syncfusion.Layouting;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>A picture: its image bytes, its size in points (the image's own size times the scale), crop and position.</summary>
    internal class WPicture : ParagraphItem
    {
        private byte[] m_imageBytes;
        private SizeF m_size = SizeF.Empty;
        private float m_width = -1, m_height = -1;

        internal WPicture(WordDocument doc) : base(doc)
        {
            PictureShape = new InlineShapeObject();
            FillFormat = new FillFormat { Fill = false };
            FillRectangle = new TileRectangle();
        }

        public override EntityType EntityType => EntityType.Picture;

        internal byte[] ImageBytes
        {
            get => m_imageBytes;
            set { m_imageBytes = value; m_size = SizeF.Empty; }
        }

        /// <summary>The image's own size in points (pixels at its resolution); empty when the image cannot be read.</summary>
        internal SizeF Size
        {
            get
            {
                if (m_size.IsEmpty && m_imageBytes != null && m_imageBytes.Length > 0)
                {
                    try
                    {
                        using (Image img = Image.FromStream(new MemoryStream(m_imageBytes)))
                            m_size = new SizeF(img.Width * 72f / (img.HorizontalResolution > 0 ? img.HorizontalResolution : 96),
                                img.Height * 72f / (img.VerticalResolution > 0 ? img.VerticalResolution : 96));
                    }
                    catch (Exception) { }
                }
                return m_size.IsEmpty ? new SizeF(Math.Max(m_width, 0), Math.Max(m_height, 0)) : m_size;
            }
        }

        /// <summary>Width as drawn, in points.</summary>
        internal float Width { get => m_width >= 0 ? m_width : Size.Width; set => m_width = value; }
        internal float Height { get => m_height >= 0 ? m_height : Size.Height; set => m_height = value; }
        /// <summary>Width as a percentage of the image's own width.</summary>
        internal float WidthScale { get => Size.Width > 0 ? Width * 100 / Size.Width : 100; set => m_width = Size.Width * value / 100; }
        internal float HeightScale { get => Size.Height > 0 ? Height * 100 / Size.Height : 100; set => m_height = Size.Height * value / 100; }

        /// <summary>Clockwise rotation in degrees.</summary>
        internal float Rotation { get; set; }
        internal bool FlipHorizontal { get; set; }
        internal bool FlipVertical { get; set; }
        internal TextWrappingStyle TextWrappingStyle { get; set; } = TextWrappingStyle.Inline;
        internal TextWrappingType TextWrappingType { get; set; } = TextWrappingType.Both;
        internal float HorizontalPosition { get; set; }
        internal float VerticalPosition { get; set; }
        internal HorizontalOrigin HorizontalOrigin { get; set; } = HorizontalOrigin.Column;
        internal VerticalOrigin VerticalOrigin { get; set; } = VerticalOrigin.Paragraph;
        internal ShapeHorizontalAlignment HorizontalAlignment { get; set; }
        internal ShapeVerticalAlignment VerticalAlignment { get; set; }
        internal bool IsBelowText { get; set; }
        /// <summary>Drawing order; higher is drawn later.</summary>
        internal int OrderIndex { get; set; }
        internal bool LayoutInCell { get; set; } = true;
        internal bool AllowOverlap { get; set; } = true;
        internal WrapPolygon WrapPolygon { get; set; }
        /// <summary>Distances in points that wrapping text keeps from the picture.</summary>
        internal float DistanceFromTop { get; set; }
        internal float DistanceFromBottom { get; set; }
        internal float DistanceFromLeft { get; set; }
        internal float DistanceFromRight { get; set; }
        internal string Name { get; set; }
        internal string AlternativeText { get; set; }
        internal string Title { get; set; }
        /// <summary>The picture was read as a shape (with an outline), not as a plain image.</summary>
        internal bool IsShape { get; set; }
        internal InlineShapeObject PictureShape { get; private set; }
        internal FillFormat FillFormat { get; private set; }
        /// <summary>Crop offsets in percent of the image's size; negative offsets add space.</summary>
        internal TileRectangle FillRectangle { get; private set; }

        internal override TextWrappingStyle GetTextWrappingStyle() => TextWrappingStyle;

        /// <summary>The image of the bytes (kept in its Tag, for metafile playback); a placeholder when they hold no readable image, null without bytes.</summary>
        internal Image GetImage(byte[] imageBytes, bool isImageFromScratch)
        {
            if (imageBytes == null || imageBytes.Length == 0) return null;
            try
            {
                Image image = Image.FromStream(new MemoryStream(imageBytes));
                image.Tag = imageBytes;
                return image;
            }
            catch (Exception)
            {
                return GetDefaultImage();
            }
        }

        /// <summary>A placeholder drawn for an image that cannot be shown: a grey box with a red cross.</summary>
        internal Image GetDefaultImage()
        {
            Bitmap bmp = new Bitmap(32, 32);
            using (Graphics g = Graphics.FromImage(bmp))
            using (Pen pen = new Pen(Color.Red, 2))
            {
                g.Clear(Color.LightGray);
                g.DrawRectangle(Pens.Gray, 0, 0, 31, 31);
                g.DrawLine(pen, 8, 8, 24, 24);
                g.DrawLine(pen, 24, 8, 8, 24);
            }
            return bmp;
        }

        /// <summary>Brings the floating wrap styles in line with the below-text flag (wrapNone is in front of or behind the text).</summary>
        internal void CheckTextWrappingStyle()
        {
            if (TextWrappingStyle == TextWrappingStyle.InFrontOfText || TextWrappingStyle == TextWrappingStyle.Behind)
                TextWrappingStyle = IsBelowText ? TextWrappingStyle.Behind : TextWrappingStyle.InFrontOfText;
        }

        protected override Entity CloneImpl()
        {
            WPicture p = (WPicture)base.CloneImpl();
            p.PictureShape = PictureShape.Clone();
            p.FillFormat = FillFormat.Clone();
            p.FillRectangle = new TileRectangle { LeftOffset = FillRectangle.LeftOffset, TopOffset = FillRectangle.TopOffset, RightOffset = FillRectangle.RightOffset, BottomOffset = FillRectangle.BottomOffset };
            p.WrapPolygon = WrapPolygon?.Clone();
            return p;
        }
    }
}
