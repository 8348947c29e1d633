using System;
using System.Collections.Generic;
using System.Drawing;

namespace Syncfusion.DocIO.DLS.RtfStructure
{
    /// <summary>The RTF reader: drawing shapes (\shp) as shapes, text boxes or floating pictures, and frame paragraphs.</summary>
    internal partial class RtfParser
    {
        /// <summary>A \shp being read: placement words, properties (\sp), picture and text; Item is what it gives.</summary>
        private class Shp
        {
            internal readonly int[] Box = new int[4];
            internal readonly Dictionary<string, string> Props = new Dictionary<string, string>();
            internal Shape Shape;
            internal WPicture Picture;
            internal ParagraphItem Item;
            internal int Wrap = 3, Side;
            internal bool Text, Below;
        }

        private static readonly string[] s_shapeWords = { "shpleft", "shptop", "shpright", "shpbottom", "shpbxmargin", "shpbxpage", "shpbxcolumn",
            "shpbymargin", "shpbypage", "shpbypara", "shpwr", "shpwrk", "shpfblwtxt", "shpz" };
        private static readonly Dictionary<int, AutoShapeType> s_shapeTypes = new Dictionary<int, AutoShapeType>
        {
            { 2, AutoShapeType.RoundedRectangle }, { 3, AutoShapeType.Oval }, { 4, AutoShapeType.Diamond }, { 5, AutoShapeType.IsoscelesTriangle },
            { 6, AutoShapeType.RightTriangle }, { 7, AutoShapeType.Parallelogram }, { 8, AutoShapeType.Trapezoid }, { 9, AutoShapeType.Hexagon },
            { 10, AutoShapeType.Octagon }, { 11, AutoShapeType.Cross }, { 12, AutoShapeType.Star5Point }, { 13, AutoShapeType.RightArrow },
            { 20, AutoShapeType.Line }, { 32, AutoShapeType.StraightConnector }, { 56, AutoShapeType.RegularPentagon }, { 66, AutoShapeType.LeftArrow },
            { 67, AutoShapeType.DownArrow }, { 68, AutoShapeType.UpArrow }, { 69, AutoShapeType.LeftRightArrow }, { 70, AutoShapeType.UpDownArrow }
        };
        private static readonly LineDashing[] s_dashes = { LineDashing.Solid, LineDashing.Dash, LineDashing.Dot, LineDashing.DashDot, LineDashing.DashDotDot,
            LineDashing.DotGEL, LineDashing.DashGEL, LineDashing.LongDashGEL, LineDashing.DashDotGEL, LineDashing.LongDashDotGEL, LineDashing.LongDashDotDotGEL };
        private static readonly string[] s_frameWords = { "posxl", "posxc", "posxr", "posxi", "posxo", "posyil", "posyt", "posyc", "posyb", "posyin", "posyout",
            "phmrg", "phpg", "phcol", "pvmrg", "pvpg", "pvpara", "nowrap", "wraparound", "", "wraptight", "wrapthrough",
            "posx", "posy", "absw", "absh", "dxfrtext", "dfrmtxtx", "dfrmtxty", "dropcapli", "dropcapt" };

        private Shp m_shp;
        private int m_shapeCount;

        /// <summary>Reads a \shp group; a shape read from its instance replaces its result (\shprslt).</summary>
        private void ReadShape()
        {
            Shp outer = m_shp;
            Shp shp = m_shp = new Shp { Shape = new Shape(m_doc) };
            Body();
            m_shp = outer;
            if (shp.Item != null)
                AddItem(shp.Item);
        }

        /// <summary>Reads \shpinst: placement words, properties and text, and makes the shape's item.</summary>
        private void ReadShapeInstance()
        {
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
                        ReadStory(s.Shape.TextBody);
                    }
                    else
                        SkipGroup();
                }
            }
            s.Item = MakeShape(s);
        }

        /// <summary>Reads {\sp{\sn name}{\sv value}}; a picture in the value becomes the shape's picture.</summary>
        private void ReadProperty()
        {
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
                else
                {
                    for (t = Next(); t != RtfTokenType.GroupEnd && t != RtfTokenType.Eof; t = Next())
                    {
                        if (t == RtfTokenType.Text)
                            value += m_lexer.Value;
                        else if (t == RtfTokenType.GroupStart && GroupWord(out star) == "pict" && name == "pib")
                            m_shp.Picture = m_shp.Picture ?? ReadPicture();
                        else if (t == RtfTokenType.GroupStart)
                            SkipGroup();
                    }
                }
            }
            if (name != null)
                m_shp.Props[name] = value.Trim();
        }

        /// <summary>The item a shape gives: a floating picture, a text box (text box or rectangle with text), an autoshape, or null.</summary>
        private ParagraphItem MakeShape(Shp s)
        {
            Shape shape = s.Shape;
            Func<string, long, long> num = (name, def) => s.Props.TryGetValue(name, out string v) && long.TryParse(v, out long n) ? n : def;
            Func<string, long, Color> color = (name, def) => WordColor.ConvertRGBToColor((uint)(num(name, def) & 0xFFFFFF));
            int type = (int)num("shapeType", s.Picture != null ? 75 : 0), anchor = (int)num("anchorText", 0);
            long posH = num("posrelh", -1), posV = num("posrelv", -1), side = Math.Min(Math.Max(s.Side, 0), 3);
            shape.Width = (s.Box[2] - s.Box[0]) / 20f;
            shape.Height = (s.Box[3] - s.Box[1]) / 20f;
            shape.HorizontalPosition = s.Box[0] / 20f;
            shape.VerticalPosition = s.Box[1] / 20f;
            if (posH > 0 && posH < 5)
                shape.HorizontalOrigin = new[] { HorizontalOrigin.Margin, HorizontalOrigin.Page, HorizontalOrigin.Column, HorizontalOrigin.Character }[posH - 1];
            if (posV > 0 && posV < 5)
                shape.VerticalOrigin = new[] { VerticalOrigin.Margin, VerticalOrigin.Page, VerticalOrigin.Paragraph, VerticalOrigin.Line }[posV - 1];
            shape.HorizontalAlignment = (ShapeHorizontalAlignment)new[] { 0, 2, 1, 3, 4, 5 }[Math.Min(Math.Max(num("posh", 0), 0), 5)];
            shape.VerticalAlignment = (ShapeVerticalAlignment)Math.Min(Math.Max(num("posv", 0), 0), 5);
            shape.IsBelowText = s.Below || num("fBehindDocument", 0) != 0;
            WrapFormat wrap = shape.WrapFormat;
            wrap.TextWrappingStyle = s.Wrap == 1 ? TextWrappingStyle.TopAndBottom : s.Wrap == 2 ? TextWrappingStyle.Square : s.Wrap == 4 ? TextWrappingStyle.Tight
                : s.Wrap == 5 ? TextWrappingStyle.Through : shape.IsBelowText ? TextWrappingStyle.Behind : TextWrappingStyle.InFrontOfText;
            wrap.TextWrappingType = new[] { TextWrappingType.Both, TextWrappingType.Left, TextWrappingType.Right, TextWrappingType.Largest }[side];
            wrap.DistanceLeft = num("dxWrapDistLeft", 114300) / 12700f;
            wrap.DistanceRight = num("dxWrapDistRight", 114300) / 12700f;
            wrap.DistanceTop = num("dyWrapDistTop", 0) / 12700f;
            wrap.DistanceBottom = num("dyWrapDistBottom", 0) / 12700f;
            shape.Rotation = num("rotation", 0) / 65536f;
            shape.FlipHorizontal = num("fFlipH", 0) != 0;
            shape.FlipVertical = num("fFlipV", 0) != 0;
            shape.Name = s.Props.TryGetValue("wzName", out string name) ? name : null;
            bool filled = num("fFilled", 1) != 0 && type != 20, line = num("fLine", 1) != 0;
            Color fill = color("fillColor", 0xFFFFFF), lineColor = color("lineColor", 0);
            float lineWidth = num("lineWidth", 9525) / 12700f;
            LineDashing dash = s_dashes[Math.Min(Math.Max(num("lineDashing", 0), 0), 10)];
            InternalMargin margin = shape.TextFrame.InternalMargin;
            margin.Left = num("dxTextLeft", 91440) / 12700f;
            margin.Top = num("dyTextTop", 45720) / 12700f;
            margin.Right = num("dxTextRight", 91440) / 12700f;
            margin.Bottom = num("dyTextBottom", 45720) / 12700f;
            if (s.Picture != null)
            {
                WPicture picture = s.Picture;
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
                return picture;
            }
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
                f.FillColor = filled ? fill : Color.Empty;
                if (filled)
                    f.FillEfects.Type = BackgroundType.Color;
                f.NoLine = !line;
                f.LineColor = lineColor;
                f.LineWidth = lineWidth;
                f.LineDashing = dash;
                f.InternalMargin.Left = margin.Left;
                f.InternalMargin.Top = margin.Top;
                f.InternalMargin.Right = margin.Right;
                f.InternalMargin.Bottom = margin.Bottom;
                f.TextVerticalAlignment = (VerticalAlignment)(anchor % 3);
                f.AutoFit = num("fFitShapeToText", 0) != 0;
                box.m_textBody = shape.TextBody;
                shape.TextBody.SetOwner(box);
                return box;
            }
            if (!s_shapeTypes.TryGetValue(type, out AutoShapeType autoShape) && type != 1)
                return null;
            shape.AutoShapeType = autoShape;
            shape.Is2007Shape = true;
            shape.FillFormat.Fill = filled;
            shape.FillFormat.Color = fill;
            shape.FillFormat.Transparency = 100 - num("fillOpacity", 65536) * 100 / 65536f;
            LineFormat lf = shape.LineFormat;
            lf.Line = line;
            lf.Color = lineColor;
            lf.Weight = lineWidth;
            lf.DashStyle = dash;
            Func<string, ArrowheadStyle> arrow = key => new[] { ArrowheadStyle.ArrowheadNone, ArrowheadStyle.ArrowheadTriangle, ArrowheadStyle.ArrowheadStealth,
                ArrowheadStyle.ArrowheadTriangle, ArrowheadStyle.ArrowheadTriangle, ArrowheadStyle.ArrowheadOpen }[Math.Min(Math.Max(num(key, 0), 0), 5)];
            lf.BeginArrowheadStyle = arrow("lineStartArrowhead");
            lf.EndArrowheadStyle = arrow("lineEndArrowhead");
            shape.TextFrame.TextVerticalAlignment = (VerticalAlignment)(anchor % 3);
            return shape;
        }

        /// <summary>A frame word of a paragraph (\posx, \absw, \phpg ...); false for other words.</summary>
        private bool FrameWord(string w, int p)
        {
            WParagraphFormat f = m_state.Para;
            int i = Array.IndexOf(s_frameWords, w);
            if (i < 0)
                return false;
            if (!f.HasKey(WParagraphFormat.FrameHorizontalPosKey))
                f.FrameHorizontalPos = 2;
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
                        f.FrameHeight = Math.Abs(p) / 20f;
                        f.FrameHeightRule = (byte)(p > 0 ? 1 : p < 0 ? 2 : 0);
                        break;
                    case "dxfrtext": f.FrameHorizontalDistanceFromText = f.FrameVerticalDistanceFromText = p / 20f; break;
                    case "dfrmtxtx": f.FrameHorizontalDistanceFromText = p / 20f; break;
                    case "dfrmtxty": f.FrameVerticalDistanceFromText = p / 20f; break;
                    case "dropcapli": f.LinesToDrop = Math.Max(p, 1); break;
                    default: f.DropCap = (byte)Math.Min(Math.Max(p, 0), 2); break;
                }
            }
            return true;
        }
    }
}
