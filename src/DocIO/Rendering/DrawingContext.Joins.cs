/*
 * Measures text and draws a page's text, fills, borders, list labels, table backgrounds, pictures,
 * shapes, form fields, comment brackets and EQ fields onto the Graphics held in m_graphics.
 * Measuring runs from MeasureString through GetTextProperties, which reads each character format
 * once, to MeasureGdi, which measures on a private 1×1 bitmap surface with fonts 100 times larger
 * and caches sizes per font for the life of the context. Drawing enters at Draw(IWidget,
 * LayoutedWidget), which dispatches on the widget's type to the matching drawing method. Clipping
 * helpers read the rectangle on top of ClipBoundsContainer. Drawing a paragraph sets
 * currParagraph, which later runs use for automatic text colour and exact-spacing clip tops.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.Layouting;
using Syncfusion.Office;

namespace Syncfusion.DocIO.Rendering
{
    /// <summary>The members the System.Drawing pieces call on their own class that no piece holds.</summary>
    internal partial class DrawingContext
    {
        /// <summary>True when form fields are kept editable instead of being drawn.</summary>
        internal bool PreserveFormField { get; set; }

        #region Measure
        /// <summary>
        /// Passes no character format, so no caps, scaling, spacing or sub/superscript change
        /// applies: the text keeps its case and is measured in the given font.
        /// </summary>
        public SizeF MeasureString(string text, Font font, StringFormat format, FontScriptType scriptType)
            => MeasureString(text, font, format, null, false, false, scriptType);

        /// <summary>
        /// Forwards with isMeasureFromSmallCapString false, so a format with small caps set has its
        /// width replaced by MeasureSmallCaps.
        /// </summary>
        public SizeF MeasureString(string text, Font font, StringFormat format, WCharacterFormat charFormat, bool isMeasureFromTabList, FontScriptType scriptType)
            => MeasureString(text, font, format, charFormat, isMeasureFromTabList, false, scriptType);

        /// <summary>The size of text as drawn with the format's caps, scaling, spacing and sub/superscript.</summary>
        public SizeF MeasureString(string text, Font font, StringFormat format, WCharacterFormat charFormat, bool isMeasureFromTabList, bool isMeasureFromSmallCapString, FontScriptType scriptType)
        {
            // Null or empty text measures as zero; testing first keeps Replace from being called
            // on null.
            if (string.IsNullOrEmpty(text))
                return SizeF.Empty;
            // Both hyphen constants are measured as an ordinary '-', and U+200D is removed. A text
            // made only of U+200D becomes empty, and the next check then returns zero.
            text = text.Replace(NONBREAK_HYPHEN, '-').Replace(SOFT_HYPHEN, '-').Replace("\u200D", "");
            if (text.Length == 0)
                return SizeF.Empty;
            // Only the first 4000 characters are measured. Every later step, including the
            // per-character spacing term, uses the cut length.
            if (text.Length > 4000)
                text = text.Substring(0, 4000);
            // A null format falls back to the context's shared StringFormt.
            format = format ?? StringFormt;
            Font measureFont = font;
            // Properties are read only when a character format is given. With none, the result is
            // the plain GDI measure with the height rule below.
            TextProperties properties = charFormat != null ? GetTextProperties(charFormat) : null;
            if (properties != null)
            {
                // All-caps text is upper-cased before any width step, so the small-caps measure
                // below also sees the upper-cased text.
                if (properties.AllCaps)
                    text = text.ToUpper();
                // Sub- and superscript text gets a smaller font from the document's font settings
                // for this script, sized by GetSubSuperScriptFontSize. That font affects only the
                // width.
                if (properties.IsSubSuperScript)
                    measureFont = charFormat.Document.FontSettings.GetFont(font.Name, GetSubSuperScriptFontSize(font), font.Style, scriptType);
            }
            // Width comes from the whole text in measureFont, but height comes from the first
            // character alone in the original font, so a sub/superscript run keeps the full line
            // height. Example: superscript "Ab" at 12 pt is as wide as "Ab" in the reduced font
            // and as tall as "A" at 12 pt.
            SizeF size = new SizeF(MeasureGdi(text, measureFont, format).Width, MeasureGdi(text.Substring(0, 1), font, format).Height);
            if (properties != null)
            {
                // Small caps replaces the width with the sum of its case runs. The flag stops this
                // when the caller is already measuring one small-caps piece.
                if (properties.SmallCaps && !isMeasureFromSmallCapString)
                    size.Width = MeasureSmallCaps(text, measureFont, format, charFormat, scriptType);
                // Scaling is a percentage, and 100 or a non-positive value leaves the width alone.
                // Example: width 40 at scaling 150 becomes 60.
                if (properties.Scaling != 100 && properties.Scaling > 0)
                    size.Width *= properties.Scaling / 100f;
                // Spacing is added once per character, the last one included, so negative spacing
                // narrows the text. Example: 5 characters at spacing 0.5 add 2.5.
                size.Width += text.Length * properties.CharacterSpacing;
            }
            if (text == "\u001F")
                size.Width = 0;
            return size;
        }

        /// <summary>The character properties that change a measured width, read once per format.</summary>
        private class TextProperties
        {
            /// <summary>
            /// Flags copied from the format the first time it is measured.
            /// </summary>
            internal bool AllCaps, SmallCaps, IsSubSuperScript;
            /// <summary>
            /// Scaling as a percentage, and the spacing added after every character.
            /// </summary>
            internal float Scaling, CharacterSpacing;
        }

        /// <summary>
        /// Keyed by the format object itself and never cleared here, so a format's values are read
        /// only once for the life of the context.
        /// </summary>
        private readonly Dictionary<WCharacterFormat, TextProperties> m_textProperties = new Dictionary<WCharacterFormat, TextProperties>();

        private TextProperties GetTextProperties(WCharacterFormat format)
        {
            TextProperties properties;
            // On a miss the five values are read from the format and stored. A hit returns the
            // stored object without reading the format again.
            if (!m_textProperties.TryGetValue(format, out properties))
                m_textProperties[format] = properties = new TextProperties { AllCaps = format.AllCaps, SmallCaps = format.SmallCaps,
                    IsSubSuperScript = format.SubSuperScript != SubSuperScript.None, Scaling = format.Scaling, CharacterSpacing = format.CharacterSpacing };
            return properties;
        }

        /// <summary>
        /// Adds up the widths of the runs SplitByCase returns. Runs flagged true are upper-cased
        /// and measured in the smaller font; the others are measured as they are in the given font.
        /// </summary>
        private float MeasureSmallCaps(string text, Font font, StringFormat format, WCharacterFormat charFormat, FontScriptType scriptType)
        {
            // The small font is 80 % of the size, at least 2. Example: 10 pt gives 8 pt, while 2
            // pt stays at 2 because 1.6 is below the floor.
            Font small = charFormat.Document.FontSettings.GetFont(font.Name, Math.Max(2, font.Size * 0.8f), font.Style, scriptType);
            float width = 0;
            foreach (KeyValuePair<string, bool> run in SplitByCase(text))
                width += MeasureGdi(run.Value ? run.Key.ToUpper() : run.Key, run.Value ? small : font, format).Width;
            return width;
        }

        /// <summary>
        /// Built on the first measure and reused afterwards. It only measures and never draws to
        /// the page.
        /// </summary>
        private Graphics m_pixelGraphics;
        /// <summary>
        /// Maps each measured font to its 100-times pixel-unit copy. An entry here also means
        /// m_charSizes holds a table for that font.
        /// </summary>
        private readonly Dictionary<Font, Font> m_scaledFonts = new Dictionary<Font, Font>();

        /// <summary>Measures in points with a font 100 times larger on a pixel-unit Graphics, which keeps glyph
        /// advances free of pixel rounding and of the page-unit handling that some GDI+ builds ignore.</summary>
        private SizeF MeasureGdi(string text, Font font, StringFormat format)
        {
            // The measuring surface is made lazily from a 1×1 bitmap. Pixel units make the scaled
            // font's pixel size the same number as 100 times its point size.
            if (m_pixelGraphics == null)
            {
                m_pixelGraphics = GetGraphicsFromImage(CreateBitmap(1, 1));
                m_pixelGraphics.PageUnit = GraphicsUnit.Pixel;
            }
            Font scaled;
            Dictionary<char, SizeF> advances;
            // On a font's first use, the scaled copy and an empty character table are created
            // together; the next lookup relies on that pairing.
            if (!m_scaledFonts.TryGetValue(font, out scaled))
            {
                // Example: an 11 pt font becomes an 1100-pixel font, so each measured size divided
                // by 100 is on the original point scale.
                m_scaledFonts[font] = scaled = new Font(font.FontFamily, font.SizeInPoints * 100, font.Style, GraphicsUnit.Pixel);
                m_charSizes[font] = new Dictionary<char, SizeF>();
            }
            advances = m_charSizes[font];
            // Texts longer than 200 characters always take the whole-string path, even when every
            // character is simple.
            bool isSimple = text.Length <= 200;
            foreach (char c in text)
                if (c >= 0x0590 && !(c >= 0x2000 && c < 0x2100) || char.IsSurrogate(c)) { isSimple = false; break; }
            if (!isSimple)
            {
                // Short texts of other scripts (words, mostly) are measured once per font.
                Dictionary<string, SizeF> words;
                SizeF size;
                // The word table for a font is created on its first whole-string measure.
                if (!m_wordSizes.TryGetValue(font, out words))
                    m_wordSizes[font] = words = new Dictionary<string, SizeF>();
                // Texts over 64 characters are measured every time and never stored, which keeps
                // the cache to short pieces.
                if (text.Length > 64 || !words.TryGetValue(text, out size))
                {
                    // Measured from origin (0,0) with the scaled font and the caller's format,
                    // then divided by 100 back to the point scale.
                    size = m_pixelGraphics.MeasureString(text, scaled, new PointF(0, 0), format);
                    size = new SizeF(size.Width / 100, size.Height / 100);
                    if (text.Length <= 64)
                        words[text] = size;
                }
                return size;
            }
            // Text of simple scripts is as wide as its characters' advances, which are measured once per font.
            float width = 0, height = 0;
            // Each character's advance is measured once per font and then reused. The width is
            // their sum and the height the tallest of them. Example: "aab" measures "a" and "b"
            // once each and counts a's width twice.
            foreach (char c in text)
            {
                SizeF size;
                if (!advances.TryGetValue(c, out size))
                {
                    size = m_pixelGraphics.MeasureString(c.ToString(), scaled, new PointF(0, 0), format);
                    // The stored size is already divided, so cached values are in the same units
                    // as the returned size.
                    advances[c] = size = new SizeF(size.Width / 100, size.Height / 100);
                }
                width += size.Width;
                height = Math.Max(height, size.Height);
            }
            return new SizeF(width, height);
        }

        /// <summary>
        /// Per-font single-character sizes, filled by the simple path of MeasureGdi.
        /// </summary>
        private readonly Dictionary<Font, Dictionary<char, SizeF>> m_charSizes = new Dictionary<Font, Dictionary<char, SizeF>>();
        /// <summary>
        /// Per-font sizes of whole texts up to 64 characters, filled by the complex path.
        /// </summary>
        private readonly Dictionary<Font, Dictionary<string, SizeF>> m_wordSizes = new Dictionary<Font, Dictionary<string, SizeF>>();

        /// <summary>The size of text drawn with the substitute font (the font that holds its characters).</summary>
        private SizeF MeasureString(string text, Font originalFont, Font substituteFont, StringFormat format, WCharacterFormat charFormat, FontScriptType scriptType)
            => MeasureString(text, substituteFont ?? originalFont, format, charFormat, false, scriptType);

        /// <summary>The size of a picture as scaled in the document.</summary>
        public SizeF MeasureImage(WPicture image) => new SizeF(image.Size.Width * image.WidthScale / 100, image.Size.Height * image.HeightScale / 100);
        #endregion

        #region Graphics state and clipping
        internal void ResetTransform() => m_graphics.ResetTransform();
        internal void ResetClip() => m_graphics.ResetClip();

        /// <summary>
        /// An empty rectangle leaves the clip as it is rather than clipping everything away; any
        /// other rectangle replaces the clip instead of intersecting with it.
        /// </summary>
        private void SetClip(RectangleF bounds)
        {
            if (bounds != RectangleF.Empty)
                m_graphics.SetClip(bounds, CombineMode.Replace);
        }

        /// <summary>The clip cut to the current container's clip (swapped axes for rotated containers).</summary>
        private RectangleF UpdateClipBounds(RectangleF clipBounds, bool reverseClipping)
        {
            // Creates the stack on first use. While nothing has been pushed, the requested bounds
            // come back unchanged.
            if (ClipBoundsContainer == null)
                ClipBoundsContainer = new Stack<RectangleF>();
            if (ClipBoundsContainer.Count == 0)
                return clipBounds;
            RectangleF owner = ClipBoundsContainer.Peek();
            // For rotated containers, the owner's width and height are swapped about the same
            // top-left corner.
            if (reverseClipping)
                owner = new RectangleF(owner.X, owner.Y, owner.Height, owner.Width);
            // Intersects the two rectangles, clamping width and height at 0 when they do not
            // overlap. Example: owner (0,0,100,50) and clip (80,10,40,60) give (80,10,20,40).
            float left = Math.Max(owner.X, clipBounds.X), top = Math.Max(owner.Y, clipBounds.Y);
            float right = Math.Min(owner.Right, clipBounds.Right), bottom = Math.Min(owner.Bottom, clipBounds.Bottom);
            return new RectangleF(left, top, Math.Max(0, right - left), Math.Max(0, bottom - top));
        }

        internal RectangleF GetClipBounds(RectangleF bounds, float clipWidth) => GetClipBounds(bounds, clipWidth, 0);
        /// <summary>
        /// Keeps the left edge, moves the top down by clipTop, shortens the height by the same
        /// amount and sets the width to clipWidth. Example: bounds (10,20,50,30), clipWidth 40 and
        /// clipTop 5 give (10,25,40,25).
        /// </summary>
        internal RectangleF GetClipBounds(RectangleF bounds, float clipWidth, float clipTop)
            => new RectangleF(bounds.X, bounds.Y + clipTop, clipWidth, bounds.Height - clipTop);

        /// <summary>How far the top of a line's text is cut when an exact line spacing is lower than the text.</summary>
        private float GetClipTopPosition(RectangleF bounds, bool isInlinePicture)
        {
            // Only exact line spacing in the current paragraph cuts text; isInlinePicture does not
            // change the result.
            if (currParagraph == null || currParagraph.ParagraphFormat.LineSpacingRule != LineSpacingRule.Exactly)
                return 0;
            // The stored spacing is taken as absolute, so a negative value counts by its size.
            float lineSpacing = Math.Abs(currParagraph.ParagraphFormat.LineSpacing);
            // Half of the overflow is cut from the top. Example: line bounds 20 high with an exact
            // spacing of 14 give a clip top of 3.
            return lineSpacing < bounds.Height ? (bounds.Height - lineSpacing) / 2 : 0;
        }

        private bool IsNeedToClip(RectangleF itemBounds)
        {
            // With no container clip pushed, nothing needs clipping.
            if (ClipBoundsContainer == null || ClipBoundsContainer.Count == 0)
                return false;
            RectangleF clip = ClipBoundsContainer.Peek();
            // True when the item leaves the top clip on any side. Left edges are compared rounded
            // to 2 decimals and bottoms rounded to whole units, and equal rounded bottoms already
            // count. Example: item bottom 99.6 against clip bottom 100.2 rounds to 100 and 100, so
            // the item is clipped.
            return Math.Round(itemBounds.X, 2) < Math.Round(clip.X, 2) || itemBounds.Y < clip.Y || itemBounds.Right > clip.Right
                || Math.Round(itemBounds.Bottom) >= Math.Round(clip.Bottom);
        }

        /// <summary>True when the widget lies in a container (cell, text box, shape) whose clip it passes.</summary>
        private bool IsTextNeedToClip(LayoutedWidget ltWidget)
        {
            // Walks up the owners and decides at the nearest cell, text box, shape or child shape.
            // A widget with no such owner is not clipped by this test.
            for (LayoutedWidget owner = ltWidget.Owner; owner != null; owner = owner.Owner)
                if (owner.Widget is WTableCell || owner.Widget is WTextBox || owner.Widget is Shape || owner.Widget is ChildShape)
                    return ClipBoundsContainer != null && ClipBoundsContainer.Count > 0 && IsNeedToClip(ltWidget.Bounds);
            return false;
        }

        /// <summary>Cuts the clip width to the container's right edge when the widget passes it.</summary>
        private bool IsWidgetNeedToClipBasedOnXPosition(LayoutedWidget ltWidget, ref float clipWidth, RectangleF bounds)
        {
            // Without a pushed container clip the width is left untouched.
            if (ClipBoundsContainer == null || ClipBoundsContainer.Count == 0)
                return false;
            RectangleF clip = ClipBoundsContainer.Peek();
            // A widget that ends at or before the clip's right edge keeps its width.
            if (bounds.X + clipWidth <= clip.Right)
                return false;
            // Example: bounds.X 90 with clipWidth 30 and clip right 100 leaves clipWidth 10. A
            // widget that starts past the edge gets 0.
            clipWidth = Math.Max(0, clip.Right - bounds.X);
            return true;
        }

        /// <summary>Rotates the graphics about the centre of a child shape's text bounds.</summary>
        private void Rotate(ChildShape shape, float rotation, bool flipV, bool flipH, RectangleF bounds)
            => m_graphics.Transform = GetTransformMatrix(bounds, rotation, flipH, flipV);

        /// <summary>
        /// Replaces the current transform outright. The flags arrive as flipV, flipH and are handed
        /// on in GetTransformMatrix's flipH, flipV order.
        /// </summary>
        private void SetRotateTransform(RectangleF bounds, float rotation, bool flipV, bool flipH)
            => m_graphics.Transform = GetTransformMatrix(bounds, rotation, flipH, flipV);

        /// <summary>Rotation about the centre of the bounds, after the flips.</summary>
        private Matrix GetTransformMatrix(RectangleF bounds, float angle, bool flipH, bool flipV)
        {
            Matrix matrix = new Matrix();
            PointF center = new PointF(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
            // A vertical flip mirrors y, then shifts by twice the centre's y so the centre maps
            // onto itself. Example: with centre y 50, y 30 goes to -30 + 100 = 70.
            if (flipV)
            {
                matrix.Multiply(new Matrix(1, 0, 0, -1, 0, 0), MatrixOrder.Append);
                matrix.Translate(0, center.Y * 2, MatrixOrder.Append);
            }
            // A horizontal flip mirrors about the centre's x in the same way. Both flips are
            // appended ahead of the rotation.
            if (flipH)
            {
                matrix.Multiply(new Matrix(-1, 0, 0, 1, 0, 0), MatrixOrder.Append);
                matrix.Translate(center.X * 2, 0, MatrixOrder.Append);
            }
            // Rotation in degrees about the same centre is appended last, so it turns the already
            // flipped points.
            matrix.RotateAt(angle, center, MatrixOrder.Append);
            return matrix;
        }

        /// <summary>
        /// A null translate point becomes (0,0) before calling the overload that takes a PointF.
        /// </summary>
        private void RotateAndScaleTransform(ref RectangleF bounds, ref RectangleF clipBounds, float scaling, PointF? translatePoint, float rotationAngle, bool isListCharacter, bool flipH, bool flipV)
            => RotateAndScaleTransform(ref bounds, ref clipBounds, scaling, translatePoint ?? PointF.Empty, rotationAngle, isListCharacter, flipH, flipV);

        /// <summary>The axis-aligned bounds of a rectangle rotated about its centre.</summary>
        private RectangleF GetBoundingBoxCoordinates(RectangleF bounds, float rotation)
        {
            // The four corners, clockwise from top-left.
            PointF[] points = { bounds.Location, new PointF(bounds.Right, bounds.Y), new PointF(bounds.Right, bounds.Bottom), new PointF(bounds.X, bounds.Bottom) };
            using (Matrix matrix = new Matrix())
            {
                // The corners turn about the rectangle's own centre.
                matrix.RotateAt(rotation, new PointF(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2));
                matrix.TransformPoints(points);
            }
            // The minimum and maximum of the turned corners give the box. Example: a 100×20
            // rectangle turned 90° gives a 20×100 box with the same centre.
            float left = float.MaxValue, top = float.MaxValue, right = float.MinValue, bottom = float.MinValue;
            foreach (PointF p in points)
            {
                left = Math.Min(left, p.X); top = Math.Min(top, p.Y); right = Math.Max(right, p.X); bottom = Math.Max(bottom, p.Y);
            }
            return new RectangleF(left, top, right - left, bottom - top);
        }

        /// <summary>The rotation and flips of the text box or shape that holds a text range; a run inside one gets no comment highlight.</summary>
        private void GetTextboxOrShapesRotationValue(ref float rotation, ref bool flipV, ref bool flipH, ref bool isShape, ref TextWrappingStyle wrappingStyle, ref bool hasCommentsHighlighter, WTextRange textRange)
        {
            // Only a run placed directly in a paragraph is looked up. For any other run, or an
            // owner of none of the three kinds, every ref value keeps what the caller set.
            Entity owner = textRange != null && textRange.Owner is WParagraph ? (textRange.Owner as WParagraph).GetOwnerEntity() : null;
            if (owner is WTextBox)
            {
                WTextBoxFormat format = (owner as WTextBox).TextBoxFormat;
                // A text box supplies its rotation, both flips and its wrapping style, marks the
                // run as in a shape and turns off the comment highlight.
                rotation = format.Rotation; flipV = format.FlipVertical; flipH = format.FlipHorizontal; wrappingStyle = format.TextWrappingStyle; isShape = true; hasCommentsHighlighter = false;
            }
            else if (owner is Shape)
            {
                Shape shape = owner as Shape;
                rotation = shape.Rotation; flipV = shape.FlipVertical; flipH = shape.FlipHorizontal; wrappingStyle = shape.WrapFormat.TextWrappingStyle; isShape = true; hasCommentsHighlighter = false;
            }
            else if (owner is ChildShape)
            {
                ChildShape shape = owner as ChildShape;
                // Child shapes use their render-time rotation and flips and leave wrappingStyle as
                // the caller set it.
                rotation = shape.RotationToRender; flipV = shape.FlipVerticalToRender; flipH = shape.FlipHorizantalToRender; isShape = true; hasCommentsHighlighter = false;
            }
        }

        /// <summary>The centre and rotation of the rotated text box or shape that holds the widget.</summary>
        private void TransformGraphicsPosition(LayoutedWidget ltWidget, bool isNeedToScale, ref PointF translatePoint, ref float rotation, WParagraph ownerParagraph)
        {
            // The nearest owner with a non-zero angle wins. It sets the translate point to its
            // centre, sets the rotation, and replaces the transform with a rotation about that
            // centre without flips, then stops. isNeedToScale and ownerParagraph do not change the
            // result.
            for (LayoutedWidget owner = ltWidget.Owner; owner != null; owner = owner.Owner)
            {
                float angle = owner.Widget is WTextBox ? (owner.Widget as WTextBox).TextBoxFormat.Rotation
                    : owner.Widget is Shape ? (owner.Widget as Shape).Rotation : owner.Widget is ChildShape ? (owner.Widget as ChildShape).RotationToRender : 0;
                if (angle != 0)
                {
                    RectangleF b = owner.Bounds;
                    translatePoint = new PointF(b.X + b.Width / 2, b.Y + b.Height / 2);
                    rotation = angle;
                    m_graphics.Transform = GetTransformMatrix(b, angle, false, false);
                    return;
                }
            }
        }

        /// <summary>
        /// Intersects the bounds with the current container clip without swapping axes.
        /// </summary>
        private RectangleF TextboxClipBounds(WTable table, RectangleF bounds) => UpdateClipBounds(bounds, false);

        private RectangleF GetClippingBounds(LayoutedWidget ltWidget)
        {
            // A cell whose first child is a framed paragraph with a positive frame width is
            // clipped to that width, at the left, top and height of ltWidget.Owner.Owner.
            WTableCell cell = ltWidget.Widget as WTableCell;
            WParagraph paragraph = cell != null && cell.ChildEntities.Count > 0 ? cell.ChildEntities[0] as WParagraph : null;
            if (paragraph != null && paragraph.ParagraphFormat.IsFrame && paragraph.ParagraphFormat.FrameWidth > 0)
                return new RectangleF(ltWidget.Owner.Owner.Bounds.X, ltWidget.Owner.Owner.Bounds.Y, paragraph.ParagraphFormat.FrameWidth, ltWidget.Owner.Owner.Bounds.Height);
            // Otherwise the clip is the bounds two owner levels up, or the widget's own bounds
            // when either level is missing.
            return ltWidget.Owner != null && ltWidget.Owner.Owner != null ? ltWidget.Owner.Owner.Bounds : ltWidget.Bounds;
        }

        private float GetLayoutedTextBoxContentHeight(LayoutedWidget ltWidget)
        {
            float height = 0;
            // Adds the heights of the direct children only, so gaps between them and the first
            // child's offset are not counted.
            foreach (LayoutedWidget child in ltWidget.ChildWidgets)
                height += child.Bounds.Height;
            return height;
        }
        #endregion

        #region Widget tree helpers
        /// <summary>
        /// The first matching type test wins, so a widget that matches several goes to the
        /// earliest. Split wrappers are unwrapped to their real widget and dispatched again, and
        /// anything unmatched goes to DrawImpl.
        /// </summary>
        internal void Draw(IWidget widget, LayoutedWidget ltWidget)
        {
            if (widget is WTextRange) Draw(widget as WTextRange, ltWidget);
            else if (widget is WParagraph) { DrawParagraphWidget(widget as WParagraph, ltWidget); }
            else if (widget is WPicture) Draw(widget as WPicture, ltWidget);
            else if (widget is WTextBox) Draw(widget as WTextBox, ltWidget);
            else if (widget is Shape) Draw(widget as Shape, ltWidget);
            else if (widget is ChildShape) Draw(widget as ChildShape, ltWidget);
            else if (widget is WChart) Draw(widget as WChart, ltWidget);
            else if (widget is WTable) Draw(widget as WTable, ltWidget);
            else if (widget is WTableRow) Draw(widget as WTableRow, ltWidget);
            else if (widget is WTableCell) Draw(widget as WTableCell, ltWidget);
            else if (widget is WSymbol) Draw(widget as WSymbol, ltWidget);
            else if (widget is WOleObject) Draw(widget as WOleObject, ltWidget);
            else if (widget is WCheckBox) Draw(widget as WCheckBox, ltWidget);
            else if (widget is WDropDownFormField) Draw(widget as WDropDownFormField, ltWidget);
            else if (widget is WTextFormField) Draw(widget as WTextFormField, ltWidget);
            else if (widget is WField) Draw(widget as WField, ltWidget);
            else if (widget is WAbsoluteTab) Draw(widget as WAbsoluteTab, ltWidget);
            else if (widget is WCommentMark) Draw(widget as WCommentMark, ltWidget);
            else if (widget is WFootnote) DrawImpl(widget as WFootnote, ltWidget);
            else if (widget is SplitStringWidget) Draw(widget as SplitStringWidget, ltWidget);
            else if (widget is SplitWidgetContainer) Draw((widget as SplitWidgetContainer).RealWidgetContainer, ltWidget);
            else if (widget is SplitTableWidget) Draw((widget as SplitTableWidget).TableWidget, ltWidget);
            else if (widget is LeafEmtyWidget) Draw(widget as LeafEmtyWidget, ltWidget);
            else DrawImpl(ltWidget);
        }

        /// <summary>Draws a paragraph's shading, borders and list label once, on the widget that starts it.</summary>
        private void DrawParagraphWidget(WParagraph paragraph, LayoutedWidget ltWidget)
        {
            // currParagraph is set before the paragraph's runs are drawn; automatic text colour
            // and the exact-spacing clip read it afterwards.
            currParagraph = paragraph;
            // Full paragraph drawing happens only when the first child's widget is the paragraph
            // itself. Otherwise only line backgrounds are drawn, and only when lines meet floating
            // items.
            if (ltWidget.ChildWidgets.Count > 0 && ltWidget.ChildWidgets[0].Widget == paragraph)
                DrawParagraph(paragraph, ltWidget);
            else if (IsLinesInteresectWithFloatingItems(ltWidget, false))
                DrawLineBackGroundColors(paragraph, ltWidget);
        }

        private bool IsTabWidget(LayoutedWidget ltWidget)
        {
            // True only for a run laid out as a tab with no leader.
            TabsLayoutInfo info = ltWidget.Widget is WTextRange ? (ltWidget.Widget as WTextRange).m_layoutInfo as TabsLayoutInfo : null;
            return info != null && info.CurrTabLeader == TabLeader.NoLeader;
        }

        /// <summary>
        /// Split containers resolve to their real container; any other widget gives null.
        /// </summary>
        private static WParagraph GetOwnerParagraph(LayoutedWidget ltWidget)
            => ltWidget.Widget is WParagraph ? ltWidget.Widget as WParagraph
            : ltWidget.Widget is SplitWidgetContainer ? (ltWidget.Widget as SplitWidgetContainer).RealWidgetContainer as WParagraph : null;

        private static WTableCell GetCellWidget(LayoutedWidget ltWidget)
            => ltWidget.Widget is WTableCell ? ltWidget.Widget as WTableCell
            : ltWidget.Widget is SplitWidgetContainer ? (ltWidget.Widget as SplitWidgetContainer).RealWidgetContainer as WTableCell : null;

        private static LayoutedWidget GetTextBoxWidget(LayoutedWidget ltWidget)
        {
            // The nearest text box among the owners, or null.
            for (LayoutedWidget owner = ltWidget.Owner; owner != null; owner = owner.Owner)
                if (owner.Widget is WTextBox) return owner;
            return null;
        }

        private static bool IsTableInTextBoxOrShape(Entity entity, bool checkTextBoxOnly)
        {
            if (!(entity is WTableCell))
                return false;
            // Climbs from a cell through its row and table to the table's owner until the entity
            // is no longer a cell, so a nested table reaches the outermost one.
            while (entity is WTableCell)
                entity = (entity as WTableCell).OwnerRow.OwnerTable.Owner;
            // With checkTextBoxOnly true only a text box counts; otherwise a shape counts too.
            return entity.Owner is WTextBox || !checkTextBoxOnly && entity.Owner is Shape;
        }

        /// <summary>The z-order of a floating item, or the next free order for items without one.</summary>
        internal int GetOrderIndex(IWidget widget)
        {
            int index = widget is WPicture ? (widget as WPicture).OrderIndex : widget is Shape ? (widget as Shape).ZOrderPosition
                : widget is WTextBox ? (widget as WTextBox).TextBoxFormat.OrderIndex : widget is GroupShape ? (widget as GroupShape).ZOrderPosition
                : widget is WChart ? (widget as WChart).ZOrderPosition : 0;
            // 0 and int.MaxValue mean no order. Such items take m_orderIndex and advance it, so
            // each call gives them a new number. Example: with m_orderIndex at 5, two unordered
            // pictures get 5 and 6.
            return index == 0 || index == int.MaxValue ? m_orderIndex++ : index;
        }

        private bool IsNeedToSkip(IWidget widget)
        {
            // Hidden shapes and text boxes are skipped only when rotated, while hidden group and
            // child shapes are always skipped. Anything else is drawn.
            return widget is Shape && !(widget as Shape).Visible && (widget as Shape).Rotation != 0
                || widget is WTextBox && !(widget as WTextBox).Visible && (widget as WTextBox).TextBoxFormat.Rotation != 0
                || widget is GroupShape && !(widget as GroupShape).Visible || widget is ChildShape && !(widget as ChildShape).Visible;
        }

        /// <summary>True for floating items drawn after the text (in front of it).</summary>
        private bool IsOverLappedShapeWidget(LayoutedWidget ltWidget)
        {
            ParagraphItem item = ltWidget.Widget as ParagraphItem;
            // A table counts only when text wraps around it and the document uses the
            // CompatibilityMode.Word2013 setting.
            if (ltWidget.Widget is WTable)
                return (ltWidget.Widget as WTable).TableFormat.WrapTextAround && (ltWidget.Widget as WTable).Document.Settings.CompatibilityMode == CompatibilityMode.Word2013;
            // Besides tables, only pictures, charts, shapes, group shapes and text boxes can
            // count.
            if (item == null || !(item is WPicture || item is WChart || item is Shape || item is GroupShape || item is WTextBox))
                return false;
            TextWrappingStyle style = item.GetTextWrappingStyle();
            // Inline and behind-text items are excluded; every other wrapping style counts as in
            // front of the text.
            return style != TextWrappingStyle.Inline && style != TextWrappingStyle.Behind;
        }

        /// <summary>True for the containers whose clip was pushed while they were drawn.</summary>
        private bool IsNeedToRemoveClipBounds(IWidget widget)
            => widget is WTextBox || widget is Shape || widget is WTable && (widget as WTable).IsFrame;

        private bool IsParagraphContainingListHasBreak(LayoutedWidget ltWidget)
        {
            // Looks at the first line's children, passing over bookmarks, and decides on the first
            // other child. The result is true only when that child is a break other than a line or
            // text-wrapping break and the paragraph is not in a cell.
            if (ltWidget.ChildWidgets.Count == 0)
                return false;
            foreach (LayoutedWidget child in ltWidget.ChildWidgets[0].ChildWidgets)
            {
                if (child.Widget is BookmarkStart || child.Widget is BookmarkEnd)
                    continue;
                Break item = child.Widget as Break;
                return item != null && item.BreakType != BreakType.LineBreak && item.BreakType != BreakType.TextWrappingBreak && !GetOwnerParagraph(ltWidget).IsInCell;
            }
            return false;
        }

        /// <summary>Takes the justification spacing out of a line that is drawn as a last line.</summary>
        private void AlignChildWidgets(LayoutedWidget line, WParagraph paragraph)
        {
            // Text children are placed one after another from the first child's left edge. Any
            // other child keeps its place, and x continues from its right edge.
            float x = line.ChildWidgets.Count > 0 ? line.ChildWidgets[0].Bounds.X : 0;
            foreach (LayoutedWidget child in line.ChildWidgets)
            {
                if (child.Widget is WTextRange || child.Widget is SplitStringWidget)
                {
                    // The spacing is removed only when SubWidth is non-zero. Example: a run 60
                    // wide with 3 spaces at a word space of 4 becomes 48 wide.
                    float width = child.Bounds.Width - (child.SubWidth != 0 ? child.Spaces * child.WordSpace : 0);
                    child.Bounds = new RectangleF(x, child.Bounds.Y, width, child.Bounds.Height);
                }
                x = child.Bounds.Right;
            }
        }

        private bool IsSoftHyphen(LayoutedWidget ltWidget)
        {
            // A split string resolves to the real text range it came from.
            WTextRange textRange = ltWidget == null ? null : ltWidget.Widget is WTextRange ? ltWidget.Widget as WTextRange
                : ltWidget.Widget is SplitStringWidget ? (ltWidget.Widget as SplitStringWidget).RealStringWidget as WTextRange : null;
            return textRange != null && textRange.Text == "\u001F" && ltWidget.Bounds.Width > 0;
        }

        /// <summary>
        /// True for a single space inside a current paragraph whose text is empty and which has no
        /// items.
        /// </summary>
        private bool IsOwnerParagraphEmpty(string text) => text == " " && currParagraph != null && currParagraph.Text == "" && currParagraph.Items.Count == 0;

        /// <summary>True for a run of a paragraph that holds a TOC or hyperlink field.</summary>
        private bool IsTOC(WTextRange textRange)
        {
            WParagraph paragraph = textRange != null ? textRange.Owner as WParagraph : null;
            if (paragraph == null)
                return false;
            // One TOC or hyperlink field anywhere in the paragraph makes every run of that
            // paragraph count.
            foreach (Entity item in paragraph.ChildEntities)
                if (item is TableOfContent || item is WField && (item as WField).FieldType == FieldType.FieldHyperlink)
                    return true;
            return false;
        }

        private static void ReverseString(ref string text)
        {
            // Reverses the UTF-16 code units one by one.
            char[] chars = text.ToCharArray();
            Array.Reverse(chars);
            text = new string(chars);
        }
        #endregion

        #region Fonts and colours
        private Font GetPrivateFont(string fontName, float size, FontStyle style)
        {
            // A mapped name replaces the requested one first, and the match against private
            // families ignores case.
            if (FontNames != null && FontNames.ContainsKey(fontName))
                fontName = FontNames[fontName];
            // A private family with the name is used in preference to creating the font by name.
            if (PrivateFonts != null)
                foreach (FontFamily family in PrivateFonts.Families)
                    if (family.Name.Equals(fontName, StringComparison.OrdinalIgnoreCase))
                        return new Font(family, size, style);
            // An empty name gives null rather than a default font.
            return string.IsNullOrEmpty(fontName) ? null : new Font(fontName, size, style);
        }

        private Font GetFont(WTextRange textRange, WCharacterFormat charFormat, string text) => GetFont(textRange.ScriptType, charFormat, text);

        /// <summary>The font a run is drawn with, or a fallback font that holds its characters.</summary>
        private Font GetFont(FontScriptType scriptType, WCharacterFormat charFormat, string text)
        {
            // The format's own font for the script. It is replaced only when fallback fonts are
            // configured and the render helper exists.
            Font font = charFormat.GetFontToRender(scriptType);
            if (charFormat.Document.FontSettings.FallbackFonts.Count > 0 && WordDocument.RenderBaseHelper != null)
                font = WordDocument.RenderBaseHelper.GetFallbackFont(font, text, scriptType, charFormat, charFormat.Document.FontSettings.FallbackFonts, charFormat.Document.FontSettings.FontStreams);
            return font;
        }

        /// <summary>The font named by the format's font hint, when it differs from the one given.</summary>
        private Font GetDefaultFont(FontScriptType scriptType, Font font, WCharacterFormat charFormat)
        {
            // Applies only when the format has HasValue(72) set and the script is not East Asian.
            // A non-far-east name that differs from the hint name and is not a theme font is
            // fetched at the same size and style.
            if (charFormat.HasValue(72) && !TextSplitter.IsEastAsiaScript(scriptType))
            {
                string fontName = charFormat.GetFontNameFromHint(scriptType);
                if (charFormat.FontNameNonFarEast != fontName && !charFormat.IsThemeFont(charFormat.FontNameNonFarEast))
                    font = charFormat.Document.FontSettings.GetFont(charFormat.FontNameNonFarEast, font.Size, font.Style, scriptType);
            }
            return font;
        }

        private void EnsureComplexScript(WCharacterFormat charFormat)
        {
            // Only ever turns EnableComplexScript on; this method never turns it off.
            if (charFormat.ComplexScript || charFormat.Bidi)
                EnableComplexScript = true;
        }

        /// <summary>The colour text is drawn in: revision colour, its own colour, or automatic (black, white on dark shading).</summary>
        internal Color GetTextColor(WCharacterFormat charFormat)
        {
            // Revision colours come first, insertions before deletions, and only when revision
            // marks are shown.
            RevisionOptions options = charFormat.Document.RevisionOptions;
            if (options.ShowRevisionMarks && charFormat.IsInsertRevision)
                return GetRevisionColor(options.InsertedTextColor);
            if (options.ShowRevisionMarks && charFormat.IsDeleteRevision)
                return GetRevisionColor(options.DeletedTextColor);
            // An explicit colour wins unless it is empty or has the same ARGB as Color.Empty.
            if (!charFormat.TextColor.IsEmpty && charFormat.TextColor.ToArgb() != Color.Empty.ToArgb())
                return charFormat.TextColor;
            // Automatic colour looks at the run's own background first, then at the current
            // paragraph's back colour.
            Color back = !charFormat.TextBackgroundColor.IsEmpty ? charFormat.TextBackgroundColor
                : currParagraph != null ? currParagraph.ParagraphFormat.BackColor : Color.Empty;
            // Black unless a background is set and is very dark, in which case white.
            return back.IsEmpty || WordColor.IsNotVeryDarkColor(back) ? Color.Black : Color.White;
        }

        /// <summary>
        /// Remaps three colours and passes every other colour through; the third is matched by its
        /// Name string.
        /// </summary>
        private Color GetHightLightColor(Color color)
            => color == Color.Green ? Color.FromArgb(255, 0, 255, 0) : color == Color.Gold ? Color.FromArgb(255, 128, 128, 0)
            : color.Name == "808080" ? Color.FromArgb(255, 128, 128, 128) : color;

        /// <summary>The colour of a revision mark.</summary>
        private Color GetRevisionColor(RevisionColor color)
        {
            // Classic and plain variants of blue and red share one colour, and any value not
            // listed gets the fixed default.
            switch (color)
            {
                case RevisionColor.Black: return Color.Black;
                case RevisionColor.Blue: case RevisionColor.ClassicBlue: return Color.Blue;
                case RevisionColor.BrightGreen: return Color.Lime;
                case RevisionColor.DarkBlue: return Color.DarkBlue;
                case RevisionColor.DarkRed: return Color.DarkRed;
                case RevisionColor.DarkYellow: return Color.Olive;
                case RevisionColor.Green: return Color.Green;
                case RevisionColor.Pink: return Color.Magenta;
                case RevisionColor.Red: case RevisionColor.ClassicRed: return Color.Red;
                case RevisionColor.Teal: return Color.Teal;
                case RevisionColor.Turquoise: return Color.Cyan;
                case RevisionColor.Violet: return Color.Purple;
                case RevisionColor.White: return Color.White;
                case RevisionColor.Yellow: return Color.Yellow;
                default: return Color.FromArgb(0xB5, 0x08, 0x2E);
            }
        }

        private SolidBrush GetBrush(Color color) => CreateSolidBrush(color);
        private Pen CreatePen(Color color) => new Pen(color);
        private Pen CreatePen(Color color, float width) => new Pen(color, width);

        private Pen GetDashStyle(LineDashing dashing, Pen pen)
        {
            switch (dashing)
            {
                // Dashings with no case of their own, including the plain dash kinds, draw as
                // Dash.
                case LineDashing.Dot: case LineDashing.DotGEL: pen.DashStyle = DashStyle.Dot; break;
                case LineDashing.DashDot: case LineDashing.DashDotGEL: pen.DashStyle = DashStyle.DashDot; break;
                case LineDashing.DashDotDot: pen.DashStyle = DashStyle.DashDotDot; break;
                case LineDashing.Solid: pen.DashStyle = DashStyle.Solid; break;
                default: pen.DashStyle = DashStyle.Dash; break;
            }
            return pen;
        }

        /// <summary>
        /// Bevel and Miter map across; every other join draws round.
        /// </summary>
        private LineJoin GetLineJoin(DocIO.ReaderWriter.DataStreamParser.Escher.LineJoin lineJoin)
            => lineJoin == DocIO.ReaderWriter.DataStreamParser.Escher.LineJoin.Bevel ? LineJoin.Bevel : lineJoin == DocIO.ReaderWriter.DataStreamParser.Escher.LineJoin.Miter ? LineJoin.Miter : LineJoin.Round;

        /// <summary>
        /// Only the format decides; the run and script type do not change the result.
        /// </summary>
        private bool HasUnderlineOrStricthrough(WTextRange textRange, WCharacterFormat charFormat, FontScriptType scriptType)
            => charFormat.UnderlineStyle != UnderlineStyle.None || charFormat.Strikeout || charFormat.DoubleStrike;

        private Image GetImage(Image image) => image;
        /// <summary>
        /// GDI+ needs the stream kept open for as long as the image is used.
        /// </summary>
        private Image CreateImageFromStream(Stream stream) => Image.FromStream(stream);
        #endregion

        #region Text
        /// <summary>
        /// Draws straight with GDI+; the script type does not change the call.
        /// </summary>
        private void DrawUnicodeString(string text, Font font, Brush brush, RectangleF bounds, StringFormat format, FontScriptType scriptType)
            => m_graphics.DrawString(text, font, brush, bounds, format);

        private void DrawRTLText(FontScriptType scriptType, CharacterRangeType rangeType, string text, WCharacterFormat charFormat, Font font, Brush brush, RectangleF bounds, StringFormat format)
        {
            // Copies the format so that adding right-to-left leaves the caller's format unchanged.
            StringFormat rtl = new StringFormat(format);
            rtl.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            m_graphics.DrawString(text, font, brush, bounds, rtl);
        }

        private void DrawChineseText(FontScriptType scriptType, CharacterRangeType rangeType, string text, WCharacterFormat charFormat, Font font, Brush brush, RectangleF bounds, StringFormat format)
            => m_graphics.DrawString(text, font, brush, bounds, format);

        /// <summary>Draws the characters one by one, each followed by the format's character spacing.</summary>
        private void DrawStringBasedOnCharSpacing(FontScriptType scriptType, CharacterRangeType rangeType, Font font, Brush brush, RectangleF bounds, string text, StringFormat format, WCharacterFormat charFormat)
        {
            // Each character is measured alone with no character format, so spacing is added here
            // and only once. Example: in "ab", with "a" 5 wide and spacing 1, "b" starts at X + 6.
            float x = bounds.X;
            foreach (char c in text)
            {
                float width = MeasureString(c.ToString(), font, format, scriptType).Width;
                m_graphics.DrawString(c.ToString(), font, brush, new RectangleF(x, bounds.Y, width, bounds.Height), format);
                x += width + charFormat.CharacterSpacing;
            }
        }

        /// <summary>Draws lower-case runs upper-cased at 80 % of the size, on the same baseline.</summary>
        private void DrawSmallCapString(FontScriptType scriptType, CharacterRangeType rangeType, string text, WCharacterFormat charFormat, RectangleF bounds, Font font, StringFormat format, Brush brush, bool isCharacterSpacing)
        {
            // The same 80 % small font with a floor of 2 as MeasureSmallCaps, so drawn runs match
            // their measured widths.
            Font small = charFormat.Document.FontSettings.GetFont(font.Name, Math.Max(2, font.Size * 0.8f), font.Style, scriptType);
            // The ascent difference lowers small runs so their baseline meets the full-size text.
            // Example: ascents of 9 and 7.2 move small runs down by 1.8.
            float ascent = (float)FontMetric.Ascent(font, scriptType), smallAscent = (float)FontMetric.Ascent(small, scriptType);
            float x = bounds.X;
            foreach (KeyValuePair<string, bool> run in SplitByCase(text))
            {
                string part = run.Value ? run.Key.ToUpper() : run.Key;
                Font runFont = run.Value ? small : font;
                // Each run moves x by its own GDI width. isCharacterSpacing and rangeType do not
                // change the drawing.
                float width = MeasureGdi(part, runFont, format).Width;
                m_graphics.DrawString(part, runFont, brush, new RectangleF(x, bounds.Y + (run.Value ? ascent - smallAscent : 0), width, bounds.Height), format);
                x += width;
            }
        }

        private void DrawUnderLine(WCharacterFormat charFormat, RectangleF bounds)
        {
            // Thickness is the font size over 14, at least 0.5. Example: 11 pt gives about 0.79,
            // and 6 pt gives 0.5.
            float width = Math.Max(0.5f, charFormat.GetFontSizeToRender() / 14f);
            // Placed one thickness above the bottom of the bounds, in the underline colour, or in
            // the text colour when none is set.
            float y = bounds.Bottom - width;
            m_graphics.DrawLine(GetPen(charFormat.UnderlineStyle, width, charFormat.UnderlineColor.IsEmpty ? GetTextColor(charFormat) : charFormat.UnderlineColor), bounds.X, y, bounds.Right, y);
        }

        private void DrawStrikeThrough(WCharacterFormat charFormat, RectangleF bounds)
        {
            // Same thickness rule as the underline, always in the text colour.
            float width = Math.Max(0.5f, charFormat.GetFontSizeToRender() / 14f);
            Pen pen = CreatePen(GetTextColor(charFormat), width);
            // A single strike runs through the middle of the bounds. A double strike draws one
            // line a width above the middle and the other a width below. Example: middle 10 with
            // width 1 gives lines at 9 and 11.
            float y = bounds.Y + bounds.Height / 2;
            if (charFormat.DoubleStrike)
            {
                m_graphics.DrawLine(pen, bounds.X, y - width, bounds.Right, y - width);
                y += width;
            }
            m_graphics.DrawLine(pen, bounds.X, y, bounds.Right, y);
        }
        #endregion

        #region Fills, borders, lists, tables
        private void DrawTextureStyle(TextureStyle texture, Color foreColor, Color backColor, RectangleF bounds)
        {
            // Nothing is filled when the texture colour comes back empty.
            Color color = GetTextureColor(texture, foreColor, backColor);
            if (!color.IsEmpty)
                m_graphics.FillRectangle(CreateSolidBrush(color), bounds);
        }

        private void DrawRevisionMark(PointF start, PointF end, Color color, float width) => m_graphics.DrawLine(CreatePen(color, width), start, end);

        /// <summary>The paragraph's shading area: its lines from the top border space to its bottom, across its indents.</summary>
        private RectangleF GetBoundsToDrawParagraphBackGroundColor(WParagraph paragraph, LayoutedWidget ltWidget, bool isParagraphMarkHidden, bool isLineDrawing, ref bool resetTransform)
        {
            RectangleF bounds = ltWidget.Bounds;
            // When a single line is drawn, the line's owner is used as the paragraph widget; in
            // that case the bounds keep the line's own vertical span.
            LayoutedWidget paragraphWidget = isLineDrawing && ltWidget.Owner != null ? ltWidget.Owner : ltWidget;
            ParagraphLayoutInfo info = paragraph.m_layoutInfo as ParagraphLayoutInfo;
            if (!isLineDrawing && paragraphWidget.ChildWidgets.Count > 0)
            {
                // When the whole paragraph is drawn, the span runs from the top border space above
                // the first line to the bottom border space below the last.
                float top = paragraphWidget.ChildWidgets[0].Bounds.Y - paragraph.ParagraphFormat.Borders.Top.Space;
                bounds = RectangleF.FromLTRB(bounds.X, top, bounds.Right, paragraphWidget.ChildWidgets[paragraphWidget.ChildWidgets.Count - 1].Bounds.Bottom + paragraph.ParagraphFormat.Borders.Bottom.Space);
            }
            // A negative first-line indent moves the left edge out by its size. Example: X 72 with
            // an indent of -18 gives a left edge of 54.
            if (info != null && info.FirstLineIndent < 0)
                bounds = RectangleF.FromLTRB(bounds.X + info.FirstLineIndent, bounds.Y, bounds.Right, bounds.Bottom);
            return bounds;
        }

        /// <summary>Draws the paragraph's box borders around its lines.</summary>
        private void DrawParagraphBorders(WParagraph paragraph, WParagraphFormat format, LayoutedWidget ltWidget, bool isParagraphMarkHidden)
        {
            Borders borders = format.Borders;
            // Nothing is drawn when there are no borders or no lines.
            if (borders.NoBorder || ltWidget.ChildWidgets.Count == 0)
                return;
            ParagraphLayoutInfo info = paragraph.m_layoutInfo as ParagraphLayoutInfo;
            // Layout's skip flags drop the top or bottom edge together with its spacing.
            bool skipTop = info != null && info.SkipTopBorder, skipBottom = info != null && info.SkipBottomBorder;
            // The left edge sits the left border space outside the bounds, and further left by any
            // negative first-line indent.
            float left = ltWidget.Bounds.X - borders.Left.Space - (info != null && info.FirstLineIndent < 0 ? -info.FirstLineIndent : 0);
            // The right edge takes both layout margins off the bounds' right side, then adds the
            // right border space. Example: right 540, margins 36 and 0, and space 4 give 508.
            float right = ltWidget.Bounds.Right - (info != null ? info.Margins.Left + info.Margins.Right : 0) + borders.Right.Space;
            float top = ltWidget.ChildWidgets[0].Bounds.Y - (skipTop ? 0 : borders.Top.Space);
            float bottom = ltWidget.ChildWidgets[ltWidget.ChildWidgets.Count - 1].Bounds.Bottom + (skipBottom ? 0 : borders.Bottom.Space);
            if (!skipTop) DrawParagraphBorderLine(borders.Top, left, top, right, top);
            if (!skipBottom) DrawParagraphBorderLine(borders.Bottom, left, bottom, right, bottom);
            // Side borders span the full top-to-bottom range, which already reflects any skipped
            // edge.
            DrawParagraphBorderLine(borders.Left, left, top, left, bottom);
            DrawParagraphBorderLine(borders.Right, right, top, right, bottom);
        }

        private void DrawParagraphBorderLine(Border border, float x1, float y1, float x2, float y2)
        {
            // A border of style none or cleared, or with no positive width, draws nothing.
            if (border.BorderType != BorderStyle.None && border.BorderType != BorderStyle.Cleared && border.LineWidth > 0)
                m_graphics.DrawLine(GetPen(border, true), x1, y1, x2, y2);
        }

        /// <summary>Draws a list paragraph's number or bullet before its first line.</summary>
        private void DrawList(WParagraph paragraph, LayoutedWidget ltWidget, WListFormat listFormat)
        {
            ParagraphLayoutInfo info = ltWidget.Widget.LayoutInfo as ParagraphLayoutInfo;
            // Returns without drawing when there are no lines, or layout gave no list text or list
            // font.
            if (info == null || ltWidget.ChildWidgets.Count == 0 || string.IsNullOrEmpty(info.ListValue) || info.ListFont == null)
                return;
            Font font = info.ListFont.GetFont(paragraph.Document, FontScriptType.English);
            // Measured with the list's character format, so its caps, scaling and spacing apply to
            // the label's width.
            SizeF size = MeasureString(info.ListValue, font, null, info.CharacterFormat, true, FontScriptType.English);
            // The label's anchor sits the tab distance before the first line's text. A left label
            // starts there, a centred one moves back by half its width and a right one by its full
            // width. Example: text at 90, tab 18 and width 10 give x 72, 67 or 62.
            float x = ltWidget.ChildWidgets[0].Bounds.X - Math.Abs(info.ListTab);
            if (info.ListAlignment == ListNumberAlignment.Center) x -= size.Width / 2;
            else if (info.ListAlignment == ListNumberAlignment.Right) x -= size.Width;
            // Queued y positions are used one per call from the front; once none are left, the
            // first line's top is used.
            float y = info.ListYPositions.Count > 0 ? info.ListYPositions[0] : ltWidget.ChildWidgets[0].Bounds.Y;
            if (info.ListYPositions.Count > 0) info.ListYPositions.RemoveAt(0);
            // IsListCharacter is raised only around the label's DrawString call.
            IsListCharacter = true;
            m_graphics.DrawString(info.ListValue, font, GetBrush(GetTextColor(info.CharacterFormat)), new RectangleF(x, y, size.Width, size.Height), StringFormt);
            IsListCharacter = false;
        }

        private void DrawTable(WTable table, LayoutedWidget ltWidget)
        {
            // Only a non-empty back colour fills the table's bounds.
            if (!table.TableFormat.BackColor.IsEmpty)
                m_graphics.FillRectangle(CreateSolidBrush(table.TableFormat.BackColor), ltWidget.Bounds);
        }

        private void DrawTableRow(WTableRow row, LayoutedWidget ltWidget)
        {
            if (!row.RowFormat.BackColor.IsEmpty)
                m_graphics.FillRectangle(CreateSolidBrush(row.RowFormat.BackColor), ltWidget.Bounds);
        }

        private void DrawTableCell(WTableCell cell, LayoutedWidget ltWidget)
        {
            // A cell is filled only when its owner widget is a row.
            if (ltWidget.Owner == null || !(ltWidget.Owner.Widget is WTableRow))
                return;
            // A texture takes precedence over a plain back colour.
            if (cell.CellFormat.TextureStyle != TextureStyle.TextureNone)
                DrawTextureStyle(cell.CellFormat.TextureStyle, cell.CellFormat.ForeColor, cell.CellFormat.BackColor, ltWidget.Bounds);
            else if (!cell.CellFormat.BackColor.IsEmpty)
                m_graphics.FillRectangle(CreateSolidBrush(cell.CellFormat.BackColor), ltWidget.Bounds);
        }

        /// <summary>Draws the resolved borders of a cell around its bounds with its margins.</summary>
        private void DrawCellBorders(WTableCell cell, LayoutedWidget ltWidget, float previousCellsTopBorderWidth)
        {
            // Borders come from the cell's layout info; without it nothing is drawn.
            CellLayoutInfo info = ltWidget.Widget.LayoutInfo as CellLayoutInfo;
            if (info == null)
                return;
            RectangleF b = ltWidget.Bounds;
            // Each edge has its own skip flag, and every edge runs exactly along the cell's
            // bounds.
            if (!info.SkipTopBorder) DrawCellBorderLine(info.TopBorder, b.Left, b.Top, b.Right, b.Top);
            if (!info.SkipBottomBorder) DrawCellBorderLine(info.BottomBorder, b.Left, b.Bottom, b.Right, b.Bottom);
            if (!info.SkipLeftBorder) DrawCellBorderLine(info.LeftBorder, b.Left, b.Top, b.Left, b.Bottom);
            if (!info.SkipRightBorder) DrawCellBorderLine(info.RightBorder, b.Right, b.Top, b.Right, b.Bottom);
        }

        private void DrawCellBorderLine(CellLayoutInfo.CellBorder border, float x1, float y1, float x2, float y2)
        {
            // A null border, a style of none or cleared, or a width that is not positive draws
            // nothing.
            if (border != null && border.BorderType != BorderStyle.None && border.BorderType != BorderStyle.Cleared && border.BorderLineWidth > 0)
                m_graphics.DrawLine(GetPen(border.BorderType, border.BorderLineWidth, border.BorderColor), x1, y1, x2, y2);
        }
        #endregion

        #region Pictures, shapes, form fields, comments
        private void DrawPicture(WPicture picture, LayoutedWidget ltWidget)
        {
            // Nothing is drawn when the bytes give no image.
            Image image = picture.GetImage(picture.ImageBytes, false);
            if (image == null)
                return;
            RectangleF bounds = ltWidget.Bounds;
            // Rotation or a flip sets a transform about the picture's centre before drawing.
            if (picture.Rotation != 0 || picture.FlipHorizontal || picture.FlipVertical)
                m_graphics.Transform = GetTransformMatrix(bounds, picture.Rotation, picture.FlipHorizontal, picture.FlipVertical);
            m_graphics.DrawImage(image, bounds);
            // The transform is reset after every picture, which also clears any transform set
            // before the call.
            m_graphics.ResetTransform();
        }

        private void DrawPictureFill(ImageRecord imageRecord, GraphicsPath path, RectangleF bounds, float transparency)
        {
            // The image is decoded from the record's bytes on each call and disposed after
            // drawing.
            using (MemoryStream stream = new MemoryStream(imageRecord.ImageBytes))
            using (Image image = Image.FromStream(stream))
            {
                // Saving the state lets Restore undo the path clip, which is intersected with the
                // current clip.
                GraphicsState state = m_graphics.Save();
                // A missing or empty path leaves the clip as it is, so the image fills its whole
                // bounds.
                if (path != null && path.PointCount > 0)
                    m_graphics.SetClip(path, CombineMode.Intersect);
                m_graphics.DrawImage(image, bounds);
                m_graphics.Restore(state);
            }
        }

        /// <summary>Draws an auto shape as its outline (oval, line or rectangle) with its fill and line.</summary>
        private void DrawShape(Shape shape, LayoutedWidget ltWidget)
            => DrawShapeOutline(ltWidget.Bounds, shape.AutoShapeType, shape.FillFormat.Fill ? shape.FillFormat.Color : Color.Empty,
                shape.LineFormat.Line ? (shape.LineFormat.Color.IsEmpty ? Color.Black : shape.LineFormat.Color) : Color.Empty, shape.LineFormat.Weight, shape.Rotation, shape.FlipHorizontal, shape.FlipVertical);

        /// <summary>
        /// Like DrawShape, but with the render-time rotation and flips. There is a fill only when
        /// filling is on, a black line when the line colour is empty, and no outline when the line
        /// is off.
        /// </summary>
        private void DrawChildShape(ChildShape shape, LayoutedWidget ltWidget)
            => DrawShapeOutline(ltWidget.Bounds, shape.AutoShapeType, shape.FillFormat.Fill ? shape.FillFormat.Color : Color.Empty,
                shape.LineFormat.Line ? (shape.LineFormat.Color.IsEmpty ? Color.Black : shape.LineFormat.Color) : Color.Empty, shape.LineFormat.Weight, shape.RotationToRender, shape.FlipHorizantalToRender, shape.FlipVerticalToRender);

        private void DrawShapeOutline(RectangleF bounds, AutoShapeType type, Color fill, Color line, float weight, float rotation, bool flipH, bool flipV)
        {
            using (GraphicsPath path = new GraphicsPath())
            {
                // Ovals trace an ellipse, and lines and straight connectors run from the top-left
                // to the bottom-right corner. Every other type is drawn as its rectangle.
                if (type == AutoShapeType.Oval) path.AddEllipse(bounds);
                else if (type == AutoShapeType.Line || type == AutoShapeType.StraightConnector) path.AddLine(bounds.Location, new PointF(bounds.Right, bounds.Bottom));
                else path.AddRectangle(bounds);
                // A transform is set only for rotated or flipped shapes, and it is reset after
                // drawing either way.
                if (rotation != 0 || flipH || flipV)
                    m_graphics.Transform = GetTransformMatrix(bounds, rotation, flipH, flipV);
                // An empty colour means no fill, or below, no outline.
                if (!fill.IsEmpty)
                    m_graphics.FillPath(CreateSolidBrush(fill), path);
                if (!line.IsEmpty)
                    m_graphics.DrawPath(CreatePen(line, weight), path);
                m_graphics.ResetTransform();
            }
        }

        private void DrawCheckBox(WCheckBox checkBox, LayoutedWidget ltWidget)
        {
            // Uses a 0.7-wide pen in the text colour, with the box inset by the pen width on every
            // side. Example: 10×10 bounds give an 8.6×8.6 box.
            Pen pen = CreatePen(GetTextColor(checkBox.CharacterFormat), 0.7f);
            RectangleF r = RectangleF.Inflate(ltWidget.Bounds, -pen.Width, -pen.Width);
            m_graphics.DrawRectangle(pen, r.X, r.Y, r.Width, r.Height);
            // A checked box gets both diagonals drawn.
            if (checkBox.Checked)
            {
                m_graphics.DrawLine(pen, r.Left, r.Top, r.Right, r.Bottom);
                m_graphics.DrawLine(pen, r.Right, r.Top, r.Left, r.Bottom);
            }
        }

        /// <summary>Draws the leader of an absolute tab across its width.</summary>
        private void DrawAbsoluteTab(WAbsoluteTab absoluteTab, LayoutedWidget ltWidget)
        {
            // UpdateAbsoluteTabLeader fills in the leader text; an empty result draws nothing.
            string text = string.Empty;
            UpdateAbsoluteTabLeader(absoluteTab, ltWidget, ref text);
            if (text.Length > 0)
                m_graphics.DrawString(text, absoluteTab.CharacterFormat.GetFontToRender(FontScriptType.English), GetBrush(GetTextColor(absoluteTab.CharacterFormat)), ltWidget.Bounds, StringFormt);
        }

        /// <summary>Records a comment's start or end bracket; the brackets are stroked after the page.</summary>
        private void AddCommentMark(WCommentMark commentMark, LayoutedWidget ltWidget)
        {
            // The list is created on the first mark. Each mark is four points tracing a bracket
            // from just above the top to just below the bottom.
            if (m_commentMarks == null)
                m_commentMarks = new List<PointF[]>();
            RectangleF b = ltWidget.Bounds;
            // Start marks turn their ends 0.3 to the right and end marks 0.3 to the left.
            float offset = commentMark.Type == CommentMarkType.CommentStart ? 0.3f : -0.3f;
            m_commentMarks.Add(new[] { new PointF(b.X + offset, b.Y - 0.3f), b.Location, new PointF(b.X, b.Bottom), new PointF(b.X + offset, b.Bottom + 0.3f) });
            // m_commentId follows the first open comment. A start sets it only when none is open,
            // and only that same comment's end clears it, so nested comments leave it alone.
            if (commentMark.Type == CommentMarkType.CommentStart && m_commentId == null)
                m_commentId = commentMark.CommentId;
            else if (commentMark.Type != CommentMarkType.CommentStart && m_commentId == commentMark.CommentId)
                m_commentId = null;
        }
        #endregion

        #region Equation fields
        /// <summary>Draws the text and lines of a laid-out EQ field.</summary>
        internal void DrawEquationField(FontScriptType scriptType, LayoutedEQFields ltEQField, WCharacterFormat charFormat)
        {
            // One brush in the run's colour serves every text piece, nested ones included.
            Brush brush = GetBrush(GetTextColor(charFormat));
            foreach (LayoutedEQFields child in ltEQField.ChildEQFileds)
            {
                // Text pieces use their own font or else the run's. Line pieces are always black
                // and 0.5 wide. Any other non-null piece is walked as a sub-field with the same
                // format.
                if (child is TextEQField)
                    m_graphics.DrawString((child as TextEQField).Text, (child as TextEQField).Font ?? charFormat.GetFontToRender(scriptType), brush, child.Bounds, StringFormt);
                else if (child is LineEQField)
                    m_graphics.DrawLine(CreatePen(Color.Black, 0.5f), (child as LineEQField).Point1, (child as LineEQField).Point2);
                else if (child != null)
                    DrawEquationField(scriptType, child, charFormat);
            }
        }

        /// <summary>Moves a laid-out EQ field (laid out from 0,0) to where its field is on the page.</summary>
        private void AlignEqFieldSwitches(LayoutedEQFields ltEQField, float x, float y)
        {
            // Shifts by the difference between the target and the field's current top-left.
            // Example: a field at (2,3) aligned to (100,50) moves every part by (98,47).
            ShiftEqField(ltEQField, x - ltEQField.Bounds.X, y - ltEQField.Bounds.Y);
        }

        private static void ShiftEqField(LayoutedEQFields field, float dx, float dy)
        {
            // Every part's bounds move by the same amount.
            field.Bounds = new RectangleF(field.Bounds.X + dx, field.Bounds.Y + dy, field.Bounds.Width, field.Bounds.Height);
            LineEQField line = field as LineEQField;
            // Line endpoints are stored apart from the bounds, so they need the same shift to stay
            // in place with their field.
            if (line != null)
            {
                line.Point1 = new PointF(line.Point1.X + dx, line.Point1.Y + dy);
                line.Point2 = new PointF(line.Point2.X + dx, line.Point2.Y + dy);
            }
            // Recursing into the children moves the whole tree.
            foreach (LayoutedEQFields child in field.ChildEQFileds)
                ShiftEqField(child, dx, dy);
        }
        #endregion
    }
}
