/*
 * Turns RTF drawing objects (\shp, \shpgrp) into document items, and applies paragraph frame words
 * to the current paragraph format. ReadShape points m_shp at a fresh Shp for the length of a shape
 * group; ReadShapeInstance and ReadProperty fill whichever Shp m_shp holds with placement words,
 * raw string properties, a picture and text. At the end of an instance, MakeShape converts that
 * data into a floating picture, text box, header watermark or autoshape. Group members are kept on
 * their parent and are built only when the outermost group closes, through MakeGroup and the
 * recursive AddMembers. FrameWord works apart from shapes and writes into m_state.Para.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Syncfusion.DocIO.ReaderWriter.DataStreamParser.Escher;

namespace Syncfusion.DocIO.DLS.RtfStructure
{
    /// <summary>The RTF reader: drawing shapes (\shp) as shapes, text boxes or floating pictures, and frame paragraphs.</summary>
    internal partial class RtfParser
    {
        /// <summary>A \shp being read: placement words, properties (\sp), picture and text; Item is what it gives.</summary>
        private class Shp
        {
            /// <summary>
            /// The \shpleft, \shptop, \shpright and \shpbottom values in twips, in s_shapeWords
            /// order; MakeShape takes the width as Box[2] - Box[0].
            /// </summary>
            internal readonly int[] Box = new int[4];
            /// <summary>
            /// Raw \sv text keyed by the trimmed \sn name; a repeated name overwrites. Prop and
            /// PropColor fall back to a default when a name is missing or its value is not an
            /// integer.
            /// </summary>
            internal readonly Dictionary<string, string> Props = new Dictionary<string, string>();
            /// <summary>
            /// Created by ReadShape; it gathers the \shpbx origins, z-order and \shptxt text, and
            /// for a group it also carries the group's own placement.
            /// </summary>
            internal Shape Shape;
            internal WPicture Picture;
            /// <summary>
            /// Result of MakeShape or MakeGroup; while it is null, ReadShape adds nothing to the
            /// story.
            /// </summary>
            internal ParagraphItem Item;
            /// <summary>
            /// Wrap is \shpwr, whose default 3 matches no wrap case in MakeShape and so ends as
            /// Behind or InFrontOfText; Side is \shpwrk, clamped there to 0..3.
            /// </summary>
            internal int Wrap = 3, Side;
            /// <summary>
            /// Text is set once \shptxt was read, Below comes from \shpfblwtxt, and Group marks a
            /// \shpgrp.
            /// </summary>
            internal bool Text, Below, Group;
            /// <summary>The group (\shpgrp) this shape belongs to, and a group's members.</summary>
            internal Shp Parent;
            /// <summary>
            /// Appended by ReadShape when each member's group closes, so members stay in document
            /// order.
            /// </summary>
            internal readonly List<Shp> Children = new List<Shp>();
        }

        /// <summary>
        /// ReadShapeInstance dispatches on the index: 0-3 box, 4-6 horizontal origin, 7-9 vertical
        /// origin, 10 wrap, 11 wrap side, 12 below text, 13 z-order; reordering the entries breaks
        /// that mapping.
        /// </summary>
        private static readonly string[] s_shapeWords = { "shpleft", "shptop", "shpright", "shpbottom", "shpbxmargin", "shpbxpage", "shpbxcolumn",
            "shpbymargin", "shpbypage", "shpbypara", "shpwr", "shpwrk", "shpfblwtxt", "shpz" };
        /// <summary>
        /// Indexed by the lineDashing property, clamped to 0..10.
        /// </summary>
        private static readonly LineDashing[] s_dashes = { LineDashing.Solid, LineDashing.Dash, LineDashing.Dot, LineDashing.DashDot, LineDashing.DashDotDot,
            LineDashing.DotGEL, LineDashing.DashGEL, LineDashing.LongDashGEL, LineDashing.DashDotGEL, LineDashing.LongDashDotGEL, LineDashing.LongDashDotDotGEL };
        /// <summary>
        /// FrameWord relies on these index ranges: 0-4 horizontal positions, 5-10 vertical
        /// positions, 11-13 horizontal anchors, 14-16 vertical anchors and 17-21 wrap modes, where
        /// the empty entry holds index 19 so \wraptight gives 20 - 16 = 4; later words go to the
        /// switch.
        /// </summary>
        private static readonly string[] s_frameWords = { "posxl", "posxc", "posxr", "posxi", "posxo", "posyil", "posyt", "posyc", "posyb", "posyin", "posyout",
            "phmrg", "phpg", "phcol", "pvmrg", "pvpg", "pvpara", "nowrap", "wraparound", "", "wraptight", "wrapthrough",
            "posx", "posy", "absw", "absh", "dxfrtext", "dfrmtxtx", "dfrmtxty", "dropcapli", "dropcapt" };

        /// <summary>
        /// Null outside any shape group, in which case ReadShapeInstance skips its group.
        /// </summary>
        private Shp m_shp;
        /// <summary>
        /// Grows by one per \shpz, so two shapes with the same \shpz still get distinct z-order
        /// keys.
        /// </summary>
        private int m_shapeCount;
        /// <summary>
        /// While m_background is set, a top-level shape fills the page background instead of
        /// becoming an item, and ReadProperty keeps a fillBlip picture.
        /// </summary>
        private bool m_background, m_viewBackground;

        /// <summary>Reads a \shp or \shpgrp group; a shape read from its instance replaces its result (\shprslt).
        /// A group's member joins its group; the shape of \background fills the page background.</summary>
        private void ReadShape(bool group)
        {
            Shp outer = m_shp;
            // Parent is set only when the container is a group; a shape nested in a plain shape
            // stands alone.
            Shp shp = m_shp = new Shp { Shape = new Shape(m_doc), Group = group, Parent = outer != null && outer.Group ? outer : null };
            Body();
            m_shp = outer;
            // A member is not added as an item; its parent's MakeGroup builds it later.
            if (shp.Parent != null)
                shp.Parent.Children.Add(shp);
            else if (m_background)
            {
                Background background = m_doc.Background;
                // A picture wins over a fill colour; a shape with neither and fFilled 0 leaves the
                // background unchanged.
                if (shp.Picture != null)
                {
                    background.Type = BackgroundType.Picture;
                    background.ImageBytes = shp.Picture.ImageBytes;
                }
                else if (Prop(shp, "fFilled", 1) != 0)
                {
                    background.Type = BackgroundType.Color;
                    background.Color = PropColor(shp, "fillColor", 0xFFFFFF);
                }
            }
            else if ((shp.Item = shp.Item ?? MakeGroup(shp)) != null && !(shp.Item is Watermark))
                AddItem(shp.Item);
        }

        /// <summary>
        /// For example, "fFilled" = "0" gives 0, while a missing or non-numeric value gives def.
        /// </summary>
        private static long Prop(Shp s, string name, long def) => s.Props.TryGetValue(name, out string v) && long.TryParse(v, out long n) ? n : def;

        /// <summary>
        /// Bits above the low 24 are dropped before the value is converted to a colour.
        /// </summary>
        private static Color PropColor(Shp s, string name, long def) => WordColor.ConvertRGBToColor((uint)(Prop(s, name, def) & 0xFFFFFF));

        /// <summary>Reads \shpinst: placement words, properties and text, and makes the shape's item.</summary>
        private void ReadShapeInstance()
        {
            // A \shpinst outside any \shp has no Shp to fill, so its whole group is skipped.
            Shp s = m_shp;
            if (s == null)
            {
                SkipGroup();
                return;
            }
            for (RtfTokenType t = Next(); t != RtfTokenType.GroupEnd && t != RtfTokenType.Eof; t = Next())
            {
                if (t == RtfTokenType.ControlWord)
                {
                    // Param is the word's numeric argument; words not in s_shapeWords are ignored.
                    int i = Array.IndexOf(s_shapeWords, m_lexer.Value), p = m_lexer.Param;
                    if (i < 0)
                        continue;
                    if (i < 4)
                        s.Box[i] = p;
                    else if (i < 7)
                        s.Shape.HorizontalOrigin = (HorizontalOrigin)(i - 4);
                    else if (i < 10)
                        s.Shape.VerticalOrigin = new[] { VerticalOrigin.Margin, VerticalOrigin.Page, VerticalOrigin.Paragraph }[i - 7];
                    else if (i == 10)
                        s.Wrap = p;
                    else if (i == 11)
                        s.Side = p;
                    else if (i == 12)
                        s.Below = p != 0;
                    else
                        s.Shape.ZOrderPosition = (p + 1) * 4096 + ++m_shapeCount % 4096; // unique and non-zero: the drawing keys shapes by it
                }
                else if (t == RtfTokenType.GroupStart)
                {
                    string word = GroupWord(out bool star);
                    if (word == "sp")
                        ReadProperty();
                    else if (word == "pict")
                        s.Picture = s.Picture ?? ReadPicture();
                    else if (word == "shptxt")
                    {
                        s.Text = true;
                        // The text goes into the shape's own body and is moved later to a text box
                        // or a group member.
                        ReadStory(s.Shape.TextBody);
                    }
                    else if (word == "shp" || word == "shpgrp")
                    {
                        // The nested shape reads with a copy of the state, so formatting set
                        // inside it does not leak into this shape.
                        State saved = m_state;
                        m_state = saved.Clone();
                        ReadShape(word == "shpgrp");
                        m_state = saved;
                    }
                    else
                        SkipGroup();
                }
            }
            // Groups and members are finished by MakeGroup once all members are known, so they
            // make no item here.
            if (!s.Group && s.Parent == null)
                s.Item = MakeShape(s);
        }

        /// <summary>Reads {\sp{\sn name}{\sv value}}; a picture in the value becomes the shape's picture (the background's fill picture too).</summary>
        private void ReadProperty()
        {
            // A \sp without \sv stores an empty value; one without \sn is dropped below.
            string name = null, value = string.Empty;
            for (RtfTokenType t = Next(); t != RtfTokenType.GroupEnd && t != RtfTokenType.Eof; t = Next())
            {
                if (t != RtfTokenType.GroupStart)
                    continue;
                string word = GroupWord(out bool star);
                if (word == "sn")
                    name = Walk(null).Trim();
                else if (word != "sv")
                    SkipGroup();
                else if (name != "pib" && (name != "fillBlip" || !m_background))
                    value = Walk(null);
                else
                {
                    // Only a \pict group is used; other groups inside the value are skipped, and
                    // the first picture kept wins.
                    for (t = Next(); t != RtfTokenType.GroupEnd && t != RtfTokenType.Eof; t = Next())
                    {
                        if (t == RtfTokenType.GroupStart && GroupWord(out star) == "pict")
                            m_shp.Picture = m_shp.Picture ?? ReadPicture();
                        else if (t == RtfTokenType.GroupStart)
                            SkipGroup();
                    }
                }
            }
            if (name != null)
                m_shp.Props[name] = value.Trim();
        }

        /// <summary>The item a shape gives: a floating picture, a text box (text box or rectangle with text), an autoshape,
        /// a header's watermark, or null.</summary>
        private ParagraphItem MakeShape(Shp s)
        {
            Shape shape = s.Shape;
            Func<string, long, long> num = (name, def) => Prop(s, name, def);
            // With no shapeType, a shape holding a picture counts as type 75 and any other shape
            // as 0, which later allows only a freeform.
            int type = (int)num("shapeType", s.Picture != null ? 75 : 0);
            // -1 marks posrelh or posrelv as absent, so the origin from the \shpbx and \shpby
            // words is kept.
            long posH = num("posrelh", -1), posV = num("posrelv", -1), side = Math.Min(Math.Max(s.Side, 0), 3);
            // Twips to points; \shpleft1440 with \shpright4320 gives width 144 and position 72.
            shape.Width = (s.Box[2] - s.Box[0]) / 20f;
            shape.Height = (s.Box[3] - s.Box[1]) / 20f;
            shape.HorizontalPosition = s.Box[0] / 20f;
            shape.VerticalPosition = s.Box[1] / 20f;
            if (posH >= 0 && posH < 4)
                shape.HorizontalOrigin = new[] { HorizontalOrigin.Margin, HorizontalOrigin.Page, HorizontalOrigin.Column, HorizontalOrigin.Character }[posH];
            if (posV >= 0 && posV < 4)
                shape.VerticalOrigin = new[] { VerticalOrigin.Margin, VerticalOrigin.Page, VerticalOrigin.Paragraph, VerticalOrigin.Line }[posV];
            // posh is clamped to 0..5 and remapped so that 1 and 2 swap before the cast; posv is
            // cast directly.
            shape.HorizontalAlignment = (ShapeHorizontalAlignment)new[] { 0, 2, 1, 3, 4, 5 }[Math.Min(Math.Max(num("posh", 0), 0), 5)];
            shape.VerticalAlignment = (ShapeVerticalAlignment)Math.Min(Math.Max(num("posv", 0), 0), 5);
            shape.IsBelowText = s.Below || num("fBehindDocument", 0) != 0;
            WrapFormat wrap = shape.WrapFormat;
            // \shpwr 1, 2, 4 and 5 map directly; any other value, including the default 3, falls
            // to Behind or InFrontOfText according to IsBelowText.
            wrap.TextWrappingStyle = s.Wrap == 1 ? TextWrappingStyle.TopAndBottom : s.Wrap == 2 ? TextWrappingStyle.Square : s.Wrap == 4 ? TextWrappingStyle.Tight
                : s.Wrap == 5 ? TextWrappingStyle.Through : shape.IsBelowText ? TextWrappingStyle.Behind : TextWrappingStyle.InFrontOfText;
            wrap.TextWrappingType = new[] { TextWrappingType.Both, TextWrappingType.Left, TextWrappingType.Right, TextWrappingType.Largest }[side];
            // EMUs to points at 12700 per point, so the default 114300 gives 9.
            wrap.DistanceLeft = num("dxWrapDistLeft", 114300) / 12700f;
            wrap.DistanceRight = num("dxWrapDistRight", 114300) / 12700f;
            wrap.DistanceTop = num("dyWrapDistTop", 0) / 12700f;
            wrap.DistanceBottom = num("dyWrapDistBottom", 0) / 12700f;
            // 16.16 fixed-point degrees; 5898240 gives 90.
            shape.Rotation = num("rotation", 0) / 65536f;
            shape.FlipHorizontal = num("fFlipH", 0) != 0;
            shape.FlipVertical = num("fFlipV", 0) != 0;
            shape.Name = s.Props.TryGetValue("wzName", out string name) ? name : null;
            // Fill and line are set on the shape in every branch, so the text box and text
            // watermark can read them from it.
            FillAndLine(s, type, shape.FillFormat, shape.LineFormat, shape.TextFrame);
            // A header's shape named as a watermark is the header's watermark, not an item.
            HeaderFooter header = name != null && (name.StartsWith("PowerPlusWaterMarkObject") || name.StartsWith("WordPictureWatermark")) ? m_story.Body as HeaderFooter : null;
            if (s.Picture != null)
            {
                WPicture picture = s.Picture;
                // An empty or inverted box keeps the picture's own size.
                if (shape.Width > 0 && shape.Height > 0)
                {
                    picture.Width = shape.Width;
                    picture.Height = shape.Height;
                }
                picture.HorizontalPosition = shape.HorizontalPosition;
                picture.VerticalPosition = shape.VerticalPosition;
                picture.HorizontalOrigin = shape.HorizontalOrigin;
                picture.VerticalOrigin = shape.VerticalOrigin;
                picture.HorizontalAlignment = shape.HorizontalAlignment;
                picture.VerticalAlignment = shape.VerticalAlignment;
                picture.IsBelowText = shape.IsBelowText;
                picture.TextWrappingStyle = wrap.TextWrappingStyle;
                picture.TextWrappingType = wrap.TextWrappingType;
                picture.OrderIndex = shape.ZOrderPosition;
                picture.Rotation = shape.Rotation;
                picture.FlipHorizontal = shape.FlipHorizontal;
                picture.FlipVertical = shape.FlipVertical;
                picture.Name = shape.Name;
                if (header != null)
                    return SetWatermark(header, new PictureWatermark(m_doc) { WordPicture = picture, Washout = s.Props.ContainsKey("pictureGain") || s.Props.ContainsKey("pictureBlackLevel") });
                return picture;
            }
            if (header != null)
            {
                // Rotation is folded into 0..360, so -45 becomes (-45 + 360) % 360 = 315; opacity
                // below the full 65536 makes the text semitransparent.
                TextWatermark text = new TextWatermark(m_doc)
                {
                    Text = s.Props.TryGetValue("gtextUNICODE", out string value) ? value : string.Empty, Color = shape.FillFormat.Color,
                    Semitransparent = num("fillOpacity", 65536) < 65536, Rotation = (shape.Rotation % 360 + 360) % 360, Width = shape.Width, Height = shape.Height,
                    HorizontalPosition = shape.HorizontalPosition, VerticalPosition = shape.VerticalPosition, HorizontalOrigin = shape.HorizontalOrigin,
                    VerticalOrigin = shape.VerticalOrigin, HorizontalAlignment = shape.HorizontalAlignment, VerticalAlignment = shape.VerticalAlignment, TextWrappingStyle = wrap.TextWrappingStyle
                };
                if (s.Props.TryGetValue("gtextFont", out value))
                    text.FontName = value;
                // gtextSize is 16.16 fixed-point, so 2359296 gives 36.
                if (s.Props.ContainsKey("gtextSize"))
                    text.Size = num("gtextSize", 0) / 65536f;
                return SetWatermark(header, text);
            }
            // This reads as type 202, or type 1 when \shptxt text was read.
            if (type == 202 || type == 1 && s.Text)
            {
                WTextBox box = new WTextBox(m_doc) { Name = shape.Name };
                WTextBoxFormat f = box.TextBoxFormat;
                f.Width = shape.Width;
                f.Height = shape.Height;
                f.HorizontalPosition = shape.HorizontalPosition;
                f.VerticalPosition = shape.VerticalPosition;
                f.HorizontalOrigin = shape.HorizontalOrigin;
                f.VerticalOrigin = shape.VerticalOrigin;
                f.HorizontalAlignment = shape.HorizontalAlignment;
                f.VerticalAlignment = shape.VerticalAlignment;
                f.TextWrappingStyle = wrap.TextWrappingStyle;
                f.TextWrappingType = wrap.TextWrappingType;
                f.WrapDistanceLeft = wrap.DistanceLeft;
                f.WrapDistanceRight = wrap.DistanceRight;
                f.WrapDistanceTop = wrap.DistanceTop;
                f.WrapDistanceBottom = wrap.DistanceBottom;
                f.IsBelowText = shape.IsBelowText;
                f.OrderIndex = shape.ZOrderPosition;
                f.Rotation = shape.Rotation;
                f.FlipHorizontal = shape.FlipHorizontal;
                f.FlipVertical = shape.FlipVertical;
                // Color.Empty marks an unfilled box.
                f.FillColor = shape.FillFormat.Fill ? shape.FillFormat.Color : Color.Empty;
                if (shape.FillFormat.Fill)
                    f.FillEfects.Type = BackgroundType.Color;
                LineFormat line = shape.LineFormat;
                f.NoLine = !line.Line;
                f.LineColor = line.Color;
                f.LineWidth = line.Weight;
                f.LineDashing = line.DashStyle;
                f.InternalMargin.ImportContainer(shape.TextFrame.InternalMargin);
                f.TextVerticalAlignment = shape.TextFrame.TextVerticalAlignment;
                f.AutoFit = num("fFitShapeToText", 0) != 0;
                // The shape's text body is handed to the box and re-owned, so the text read from
                // \shptxt is not copied.
                box.m_textBody = shape.TextBody;
                shape.TextBody.SetOwner(box);
                return box;
            }
            // Null, so no item, when the type is not in ShapeTypes, is not 1, and is either
            // non-zero or gives no freeform path; for type 0 the path is stored as a side effect.
            if (!ShapeContainer.ShapeTypes.TryGetValue(type, out AutoShapeType autoShape) && type != 1 && (type != 0 || (shape.Path2DList = GetFreeform(s)) == null))
                return null;
            shape.AutoShapeType = type == 0 ? AutoShapeType.Unknown : autoShape;
            shape.Is2007Shape = true;
            return shape;
        }

        /// <summary>The path of a freeform from pVerticies ("8;n;(x,y);...") and pSegmentInfo ("2;n;info;...") in its geometry's space.</summary>
        private static List<Path2D> GetFreeform(Shp s)
        {
            // The first two ';' fields are skipped and each point is split into its numbers, so
            // "8;2;(0,0);(100,50)" gives 0, 0, 100, 50. A missing property gives an empty list,
            // and an unparsable number gives 0.
            Func<string, List<double>> numbers = name => (s.Props.TryGetValue(name, out string value) ? value : string.Empty).Split(';').Skip(2)
                .SelectMany(v => v.Trim('(', ')', ' ').Split(',')).Select(v => double.TryParse(v, out double n) ? n : 0).ToList();
            return ShapeContainer.GetFreeform(numbers("pVerticies"), numbers("pSegmentInfo").ConvertAll(v => (int)v), Prop(s, "geoLeft", 0), Prop(s, "geoTop", 0), Prop(s, "geoRight", 21600), Prop(s, "geoBottom", 21600));
        }

        /// <summary>Fill, outline, text margins and text anchoring of a shape or group member from its properties.</summary>
        private static void FillAndLine(Shp s, int type, FillFormat fill, LineFormat line, TextFrame frame)
        {
            // Type 20 is never filled, whatever fFilled says.
            fill.Fill = Prop(s, "fFilled", 1) != 0 && type != 20;
            fill.Color = PropColor(s, "fillColor", 0xFFFFFF);
            // fillOpacity 65536 gives 0 transparency and 32768 gives 50.
            fill.Transparency = 100 - Prop(s, "fillOpacity", 65536) * 100 / 65536f;
            line.Line = Prop(s, "fLine", 1) != 0;
            line.Color = PropColor(s, "lineColor", 0);
            // The default 9525 EMUs gives 0.75 points.
            line.Weight = Prop(s, "lineWidth", 9525) / 12700f;
            line.DashStyle = s_dashes[Math.Min(Math.Max(Prop(s, "lineDashing", 0), 0), 10)];
            // Values are clamped to 0..5; 1, 3 and 4 all give a triangle.
            Func<string, ArrowheadStyle> arrow = key => new[] { ArrowheadStyle.ArrowheadNone, ArrowheadStyle.ArrowheadTriangle, ArrowheadStyle.ArrowheadStealth,
                ArrowheadStyle.ArrowheadTriangle, ArrowheadStyle.ArrowheadTriangle, ArrowheadStyle.ArrowheadOpen }[Math.Min(Math.Max(Prop(s, key, 0), 0), 5)];
            line.BeginArrowheadStyle = arrow("lineStartArrowhead");
            line.EndArrowheadStyle = arrow("lineEndArrowhead");
            InternalMargin margin = frame.InternalMargin;
            // The defaults 91440 and 45720 EMUs give 7.2 and 3.6 points.
            margin.Left = Prop(s, "dxTextLeft", 91440) / 12700f;
            margin.Top = Prop(s, "dyTextTop", 45720) / 12700f;
            margin.Right = Prop(s, "dxTextRight", 91440) / 12700f;
            margin.Bottom = Prop(s, "dyTextBottom", 45720) / 12700f;
            // anchorText is taken modulo 3, so 4 anchors the same as 1.
            frame.TextVerticalAlignment = (VerticalAlignment)(Prop(s, "anchorText", 0) % 3);
        }

        /// <summary>
        /// The header always takes the watermark; the document keeps only the first one set, and
        /// the caller receives it back as its item.
        /// </summary>
        private Watermark SetWatermark(HeaderFooter header, Watermark watermark)
        {
            header.Watermark = watermark;
            if (m_doc.Watermark == null)
                m_doc.Watermark = watermark;
            return watermark;
        }

        /// <summary>A group shape (\shpgrp) placed as its instance says, with its members; null for a shape or an empty group.</summary>
        private GroupShape MakeGroup(Shp s)
        {
            // Only a group with at least one member gives a GroupShape.
            if (!s.Group || s.Children.Count == 0)
                return null;
            // Called for its settings on s.Shape; its return value is not used.
            MakeShape(s);
            Shape p = s.Shape;
            GroupShape group = new GroupShape(m_doc)
            {
                Width = p.Width, Height = p.Height, HorizontalPosition = p.HorizontalPosition, VerticalPosition = p.VerticalPosition, HorizontalOrigin = p.HorizontalOrigin,
                VerticalOrigin = p.VerticalOrigin, HorizontalAlignment = p.HorizontalAlignment, VerticalAlignment = p.VerticalAlignment, WrapFormat = p.WrapFormat,
                ZOrderPosition = p.ZOrderPosition, IsBelowText = p.IsBelowText, Rotation = p.Rotation, FlipHorizontal = p.FlipHorizontal, FlipVertical = p.FlipVertical, Name = p.Name
            };
            // Members are laid out in the group's coordinate space, not in points.
            AddMembers(s, group.ChildShapes, group.Coordinates);
            return group;
        }

        /// <summary>The members of a group in its coordinate space (groupLeft ... groupBottom); each member is placed by relLeft ... relBottom.</summary>
        private void AddMembers(Shp s, ChildShapeCollection children, GroupCoordinates coordinates)
        {
            // The group space defaults to 0..20000 on each axis; groupLeft 100 with groupRight
            // 5100 gives ExtentX 5000.
            coordinates.OffsetX = Prop(s, "groupLeft", 0);
            coordinates.OffsetY = Prop(s, "groupTop", 0);
            coordinates.ExtentX = Prop(s, "groupRight", 20000) - coordinates.OffsetX;
            coordinates.ExtentY = Prop(s, "groupBottom", 20000) - coordinates.OffsetY;
            foreach (Shp m in s.Children)
            {
                ChildShape child = m.Group ? new ChildGroupShape(m_doc) : new ChildShape(m_doc);
                // relLeft to relBottom place the member in its parent's group space, so no point
                // conversion is applied.
                child.LeftMargin = Prop(m, "relLeft", 0);
                child.TopMargin = Prop(m, "relTop", 0);
                child.Width = Prop(m, "relRight", 0) - child.LeftMargin;
                child.Height = Prop(m, "relBottom", 0) - child.TopMargin;
                child.Rotation = Prop(m, "rotation", 0) / 65536f;
                child.FlipHorizontal = Prop(m, "fRelFlipH", 0) != 0;
                child.FlipVertical = Prop(m, "fRelFlipV", 0) != 0;
                child.Name = m.Props.TryGetValue("wzName", out string name) ? name : null;
                // Here a missing shapeType means 1, unlike MakeShape's default.
                int type = (int)Prop(m, "shapeType", 1);
                // A nested group fills its own coordinate space and members by recursion and takes
                // no fill or line.
                if (child is ChildGroupShape group)
                    AddMembers(m, group.ChildShapes, group.Coordinates);
                else if (m.Picture != null)
                {
                    child.ElementType = EntityType.Picture;
                    child.ImageRecord = new ImageRecord(m.Picture.ImageBytes);
                }
                else
                {
                    // An unknown type becomes a rectangle; a type 0 with a valid path then becomes
                    // a freeform.
                    child.AutoShapeType = ShapeContainer.ShapeTypes.TryGetValue(type, out AutoShapeType autoShape) ? autoShape : AutoShapeType.Rectangle;
                    if (type == 0 && (child.Path2DList = GetFreeform(m)) != null)
                        child.AutoShapeType = AutoShapeType.Unknown;
                    child.Is2007Shape = true;
                    FillAndLine(m, type, child.FillFormat, child.LineFormat, child.TextFrame);
                    if (m.Text)
                    {
                        child.IsTextBoxShape = true;
                        // Types 202 and 1 count as text boxes; any other type holding text is an
                        // autoshape with text.
                        child.ElementType = type == 202 || type == 1 ? EntityType.TextBox : EntityType.AutoShape;
                        // Moves the member's text in order; the loop ends only as each Add
                        // detaches entity 0 from the member's body.
                        while (m.Shape.TextBody.Count > 0)
                            child.TextBody.ChildEntities.Add(m.Shape.TextBody.ChildEntities[0]);
                    }
                }
                children.Add(child);
            }
        }

        /// <summary>A frame word of a paragraph (\posx, \absw, \phpg ...); false for other words.</summary>
        private bool FrameWord(string w, int p)
        {
            WParagraphFormat f = m_state.Para;
            int i = Array.IndexOf(s_frameWords, w);
            if (i < 0)
                return false;
            // Any frame word first sets the horizontal anchor to 2, the value \phcol gives, unless
            // an anchor is already set.
            if (!f.HasKey(WParagraphFormat.FrameHorizontalPosKey))
                f.FrameHorizontalPos = 2;
            // Named positions are stored as negative codes; \posxr at index 2 gives -8.
            if (i < 5)
                f.FrameX = -4 * i;
            else if (i < 11)
                f.FrameY = -4 * (i - 5);
            else if (i < 14)
                f.FrameHorizontalPos = (byte)(i - 11);
            else if (i < 17)
                f.FrameVerticalPos = (byte)(i - 14);
            else if (i < 22)
                f.WrapFrameAround = (byte)(i - 16);
            else
            {
                switch (w)
                {
                    case "posx": f.FrameX = p / 20f; break;
                    case "posy": f.FrameY = p / 20f; break;
                    case "absw": f.FrameWidth = p / 20f; break;
                    case "absh":
                        // The sign picks the height rule and the magnitude gives the height, so
                        // \absh-720 gives 36 points with rule 2, and \absh0 gives rule 0.
                        f.FrameHeight = Math.Abs(p) / 20f;
                        f.FrameHeightRule = (byte)(p > 0 ? 1 : p < 0 ? 2 : 0);
                        break;
                    // \dxfrtext sets both distances; \dfrmtxtx and \dfrmtxty set one each.
                    case "dxfrtext": f.FrameHorizontalDistanceFromText = f.FrameVerticalDistanceFromText = p / 20f; break;
                    case "dfrmtxtx": f.FrameHorizontalDistanceFromText = p / 20f; break;
                    case "dfrmtxty": f.FrameVerticalDistanceFromText = p / 20f; break;
                    case "dropcapli": f.LinesToDrop = Math.Max(p, 1); break;
                    // Only \dropcapt reaches here; its value is clamped to 0..2.
                    default: f.DropCap = (byte)Math.Min(Math.Max(p, 0), 2); break;
                }
            }
            return true;
        }
    }
}
