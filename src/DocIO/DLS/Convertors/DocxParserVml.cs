/*
 * Turns the VML inside a buffered w:pict or w:object into document items. ParseShape picks the
 * first shape or group element, and ParseVmlShape sorts it into a watermark, a text box, a picture
 * or a plain autoshape. ParseVmlGroup builds a group's children in the group's own coordinate
 * units. Top-level shapes and watermarks first read the style attribute through ApplyVmlPosition
 * onto a scratch Shape, then copy or reuse that layout. Lengths, fractions and colours go through
 * VmlMeasure, VmlFraction and GetVmlColor, and fills and outlines through ParseVmlFill and
 * ParseVmlLine, with child fill and stroke elements overriding the shape's own attributes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using Syncfusion.DocIO.ReaderWriter.DataStreamParser.Escher;

namespace Syncfusion.DocIO.DLS.Convertors
{
    /// <summary>The .docx reader: VML (pict) shapes, text boxes, pictures, groups, watermarks and OLE objects.</summary>
    internal partial class DocxParser
    {
        /// <summary>Reads the VML of a pict (buffered in pictStream) into a shape, text box, picture or group;
        /// a watermark goes to its header and gives no item.</summary>
        private ParagraphItem ParseShape(XmlReader reader, ParagraphItemCollection paraItems, MemoryStream drawingStream, MemoryStream pictStream, ParagraphItem oldItem)
        {
            // The whole pict is loaded as one element and only its direct children are examined.
            // The first drawable shape or group decides the result, so a leading v:shapetype or
            // any other element is passed over.
            XmlElement pict = LoadElement(pictStream);
            foreach (XmlElement element in Elements(pict))
            {
                switch (element.LocalName)
                {
                    case "shape":
                    case "rect":
                    case "roundrect":
                    case "oval":
                    case "line":
                    case "image":
                    case "polyline":
                    case "arc":
                    case "curve":
                        // All these element names share one path; ParseVmlShape tells them apart
                        // by shape type number, text content and image data.
                        return ParseVmlShape(element, paraItems);
                    case "group":
                        GroupShape group = new GroupShape(m_doc);
                        // The group's layout is read onto a throwaway Shape and then copied
                        // across, so one reader handles the style attribute for every kind of
                        // item.
                        Shape position = new Shape(m_doc);
                        ApplyVmlPosition(element, position);
                        CopyShapeBase(position, group);
                        // Children are placed in the group's coordinate space rather than in
                        // points.
                        ParseVmlGroup(element, group.ChildShapes, group.Coordinates);
                        if (m_currentRunFormat != null)
                            group.ApplyCharacterFormat(m_currentRunFormat);
                        return group;
                }
            }
            // Null when the pict holds nothing recognised, for example only a shapetype
            // definition.
            return null;
        }

        private ParagraphItem ParseVmlShape(XmlElement element, ParagraphItemCollection paraItems)
        {
            string id = element.GetAttribute("id");
            // Watermarks are detected by the id prefix alone: the PowerPlus prefix marks a text
            // watermark and the other prefix a picture one. The element is consumed here, so the
            // caller gets null.
            if (id.StartsWith("PowerPlusWaterMarkObject") || id.StartsWith("WordPictureWatermark"))
            {
                ParseWatermark(element, paraItems, id.StartsWith("PowerPlusWaterMarkObject"));
                return null;
            }
            Shape position = new Shape(m_doc);
            ApplyVmlPosition(element, position);
            XmlElement textContent = Descendant(Child(element, "textbox"), "txbxContent"), imageData = Child(element, "imagedata");
            int shapeType = GetVmlShapeType(element);
            ParagraphItem item;
            // A text box needs txbxContent and a type of 202 or 1, which is what GetVmlShapeType
            // gives a v:rect. Any other shape with text falls to the autoshape branch and keeps
            // its geometry.
            if (textContent != null && (shapeType == 202 || shapeType == 1))
            {
                WTextBox textBox = new WTextBox(m_doc);
                WTextBoxFormat format = textBox.TextBoxFormat;
                CopyToTextBox(position, format);
                textBox.Name = id;
                textBox.Visible = position.Visible;
                Color color;
                XmlElement stroke = Child(element, "stroke"), fillElement = Child(element, "fill");
                // The v:fill child's color wins over the element's fillcolor attribute.
                if (GetVmlColor(Attribute(fillElement, "color") ?? element.GetAttribute("fillcolor"), out color))
                {
                    format.FillColor = color;
                    format.FillEfects.Type = BackgroundType.Color;
                }
                // filled defaults to true; an explicit false clears the fill colour even when one
                // was read above.
                if (!GetBoolValue(Attribute(element, "filled") ?? "t"))
                    format.FillColor = Color.Empty;
                if (GetVmlColor(element.GetAttribute("strokecolor"), out color))
                    format.LineColor = color;
                if (element.HasAttribute("strokeweight"))
                    format.LineWidth = VmlMeasure(element.GetAttribute("strokeweight"));
                format.NoLine = !GetBoolValue(Attribute(element, "stroked") ?? "t");
                // Values on v:stroke are applied after the element's strokecolor and strokeweight,
                // so they override them.
                if (stroke != null)
                {
                    format.LineDashing = GetVmlDashing(stroke.GetAttribute("dashstyle"));
                    if (GetVmlColor(stroke.GetAttribute("color"), out color))
                        format.LineColor = color;
                    if (stroke.HasAttribute("weight"))
                        format.LineWidth = VmlMeasure(stroke.GetAttribute("weight"));
                }
                Dictionary<string, string> style = ParseVmlStyle(element.GetAttribute("style"));
                // Style keys are exact strings; missing keys leave auto-fit off, horizontal text
                // and top anchoring.
                format.AutoFit = style.ContainsKey("mso-fit-shape-to-text") && style["mso-fit-shape-to-text"] == "t";
                format.TextDirection = style.ContainsKey("layout-flow") && style["layout-flow"].StartsWith("vertical") ? TextDirection.VerticalTopToBottom : TextDirection.Horizontal;
                string anchor = style.ContainsKey("v-text-anchor") ? style["v-text-anchor"] : null;
                // Anchors are matched by prefix, so any value beginning with middle or bottom
                // counts.
                format.TextVerticalAlignment = anchor != null && anchor.StartsWith("middle") ? VerticalAlignment.Middle : anchor != null && anchor.StartsWith("bottom") ? VerticalAlignment.Bottom : VerticalAlignment.Top;
                ParseInset(Child(element, "textbox"), format.InternalMargin);
                // The text box body is filled by the regular document parser.
                ParseVmlText(textContent, textBox.TextBoxBody);
                item = textBox;
            }
            else if (imageData != null && textContent == null)
            {
                WPicture picture = new WPicture(m_doc);
                // The image is looked up by relationship id in the current part's relations; a
                // missing record leaves the picture without bytes.
                ImageRecord image = GetImage(CurrentRelations, imageData.GetAttribute("id", R) ?? imageData.GetAttribute("pict", R));
                if (image != null)
                    picture.ImageBytes = image.ImageBytes;
                // Crop attributes become percentages through VmlFraction: cropleft="0.1" gives 10,
                // and an absent one gives 0.
                picture.FillRectangle.LeftOffset = VmlFraction(imageData.GetAttribute("cropleft"));
                picture.FillRectangle.TopOffset = VmlFraction(imageData.GetAttribute("croptop"));
                picture.FillRectangle.RightOffset = VmlFraction(imageData.GetAttribute("cropright"));
                picture.FillRectangle.BottomOffset = VmlFraction(imageData.GetAttribute("cropbottom"));
                CopyPosition(position, picture);
                picture.Rotation = position.Rotation;
                picture.FlipHorizontal = position.FlipHorizontal;
                picture.FlipVertical = position.FlipVertical;
                item = picture;
            }
            else
            {
                // Here the scratch shape itself becomes the result, keeping the position already
                // read onto it.
                Shape shape = position;
                // A shape without a preset number gets its geometry from its path attribute; see
                // GetVmlAutoShapeType.
                shape.AutoShapeType = GetVmlAutoShapeType(element, out List<Path2D> path);
                shape.Path2DList = path;
                shape.Is2007Shape = true;
                shape.Name = id;
                ParseVmlFill(element, shape.FillFormat);
                ParseVmlLine(element, shape.LineFormat);
                // A shape that is not a rectangle but holds text keeps that text inside its own
                // text frame.
                if (textContent != null)
                {
                    ParseInset(Child(element, "textbox"), shape.TextFrame.InternalMargin);
                    ParseVmlText(textContent, shape.TextBody);
                }
                item = shape;
            }
            // The run format current at the pict applies to whichever item was built.
            if (m_currentRunFormat != null)
                item.ApplyCharacterFormat(m_currentRunFormat);
            return item;
        }

        /// <summary>Reads a v:group's children in its coordinate space (coordorigin, coordsize).</summary>
        private void ParseVmlGroup(XmlElement group, ChildShapeCollection children, GroupCoordinates coordinates)
        {
            // Both attributes are padded so that indexes 0 and 1 exist when a value is short;
            // coordsize "500,400" becomes four parts, and only the first two are read. Offsets and
            // extents are plain group units, so the factor is 1.
            string[] origin = (group.GetAttribute("coordorigin") + ",").Split(','), size = (group.GetAttribute("coordsize") + ",1000,1000").Split(',');
            coordinates.OffsetX = Measure(origin[0], 1);
            coordinates.OffsetY = Measure(origin[1], 1);
            coordinates.ExtentX = Measure(size[0], 1);
            coordinates.ExtentY = Measure(size[1], 1);
            foreach (XmlElement element in Elements(group))
            {
                // Definition and layout-only children carry no shape of their own.
                if (element.LocalName == "shapetype" || element.LocalName == "lock" || element.LocalName == "wrap")
                    continue;
                ChildShape child = element.LocalName == "group" ? new ChildGroupShape(m_doc) : new ChildShape(m_doc);
                Dictionary<string, string> style = ParseVmlStyle(element.GetAttribute("style"));
                // Child geometry is taken from the style as raw numbers in the parent's coordinate
                // units, not as point lengths.
                child.LeftMargin = Measure(Value(style, "left"), 1);
                child.TopMargin = Measure(Value(style, "top"), 1);
                child.Width = Measure(Value(style, "width"), 1);
                child.Height = Measure(Value(style, "height"), 1);
                child.Rotation = Measure(Value(style, "rotation"), 1);
                child.Name = element.GetAttribute("id");
                if (child is ChildGroupShape)
                {
                    child.ElementType = EntityType.ChildGroupShape;
                    // A nested group recurses with its own coordinate space, so the depth follows
                    // the XML nesting.
                    ParseVmlGroup(element, (child as ChildGroupShape).ChildShapes, (child as ChildGroupShape).Coordinates);
                }
                else
                {
                    XmlElement textContent = Descendant(Child(element, "textbox"), "txbxContent"), imageData = Child(element, "imagedata");
                    child.AutoShapeType = GetVmlAutoShapeType(element, out List<Path2D> path);
                    child.Path2DList = path;
                    child.Is2007Shape = true;
                    ParseVmlFill(element, child.FillFormat);
                    ParseVmlLine(element, child.LineFormat);
                    if (textContent != null)
                    {
                        // Text inside a child makes it a text box only for a rectangle geometry;
                        // other geometries stay autoshapes that hold text.
                        child.ElementType = child.AutoShapeType == AutoShapeType.Rectangle ? EntityType.TextBox : EntityType.AutoShape;
                        child.IsTextBoxShape = true;
                        ParseInset(Child(element, "textbox"), child.TextFrame.InternalMargin);
                        ParseVmlText(textContent, child.TextBody);
                    }
                    else if (imageData != null)
                    {
                        child.ElementType = EntityType.Picture;
                        // The child picture keeps the image record itself rather than the image
                        // bytes.
                        child.ImageRecord = GetImage(CurrentRelations, imageData.GetAttribute("id", R));
                    }
                    else
                        child.ElementType = EntityType.AutoShape;
                }
                // Every child not skipped above is added, even one with no fill, line or text.
                children.Add(child);
            }
        }

        /// <summary>A text or picture watermark (VML shape in a header) becomes the header's watermark.</summary>
        private void ParseWatermark(XmlElement element, ParagraphItemCollection paraItems, bool isText)
        {
            // A watermark is kept only when the shape sits in a paragraph of a header or footer.
            // Anywhere else, including the null collection passed by ParseObject, it is dropped.
            WParagraph paragraph = paraItems != null ? paraItems.OwnerBase as WParagraph : null;
            HeaderFooter header = paragraph != null ? paragraph.OwnerTextBody as HeaderFooter : null;
            if (header == null)
                return;
            Shape position = new Shape(m_doc);
            ApplyVmlPosition(element, position);
            Watermark watermark;
            if (isText)
            {
                TextWatermark text = new TextWatermark(m_doc);
                XmlElement textPath = Child(element, "textpath");
                // A missing v:textpath gives empty text and no font settings.
                text.Text = textPath != null ? textPath.GetAttribute("string") : string.Empty;
                Dictionary<string, string> style = ParseVmlStyle(textPath != null ? textPath.GetAttribute("style") : string.Empty);
                if (style.ContainsKey("font-family"))
                    text.FontName = style["font-family"].Trim('"', '\'');
                if (style.ContainsKey("font-size"))
                    text.Size = VmlMeasure(style["font-size"]);
                Color color;
                if (GetVmlColor(element.GetAttribute("fillcolor"), out color))
                    text.Color = color;
                XmlElement fill = Child(element, "fill");
                // Any opacity under 100 percent marks the text semitransparent: opacity=".5" gives
                // 50, so true. No fill element, or no opacity, gives false.
                text.Semitransparent = fill != null && fill.HasAttribute("opacity") && VmlFraction(fill.GetAttribute("opacity")) < 100;
                // The text watermark takes its layout from the scratch shape field by field.
                text.Rotation = position.Rotation;
                text.Width = position.Width;
                text.Height = position.Height;
                text.HorizontalPosition = position.HorizontalPosition;
                text.VerticalPosition = position.VerticalPosition;
                text.HorizontalOrigin = position.HorizontalOrigin;
                text.VerticalOrigin = position.VerticalOrigin;
                text.HorizontalAlignment = position.HorizontalAlignment;
                text.VerticalAlignment = position.VerticalAlignment;
                text.TextWrappingStyle = position.WrapFormat.TextWrappingStyle;
                watermark = text;
            }
            else
            {
                PictureWatermark picture = new PictureWatermark(m_doc);
                XmlElement imageData = Child(element, "imagedata");
                ImageRecord image = imageData != null ? GetImage(CurrentRelations, imageData.GetAttribute("id", R)) : null;
                WPicture wordPicture = new WPicture(m_doc);
                if (image != null)
                    wordPicture.ImageBytes = image.ImageBytes;
                CopyPosition(position, wordPicture);
                picture.WordPicture = wordPicture;
                // Washout is set by the presence of gain or blacklevel, whatever their values.
                picture.Washout = imageData != null && (imageData.HasAttribute("gain") || imageData.HasAttribute("blacklevel"));
                watermark = picture;
            }
            // The header always gets the newest watermark, while the document keeps the first one
            // it saw.
            header.Watermark = watermark;
            if (m_doc.Watermark == null)
                m_doc.Watermark = watermark;
        }

        /// <summary>Reads the VML style position, size, rotation, flips, visibility and wrapping into a shape.</summary>
        private void ApplyVmlPosition(XmlElement element, ShapeBase shape)
        {
            Dictionary<string, string> style = ParseVmlStyle(element.GetAttribute("style"));
            // An absent width or height gives 0 through VmlMeasure.
            shape.Width = VmlMeasure(Value(style, "width"));
            shape.Height = VmlMeasure(Value(style, "height"));
            if (element.LocalName == "line")
            {
                // A v:line has no box in its style. Its from point becomes the position and the
                // distance to its to point becomes the size: from="10pt,20pt" and to="110pt,70pt"
                // give position 10,20 and size 100 by 50. The trailing comma keeps index 1
                // present.
                string[] from = (element.GetAttribute("from") + ",").Split(','), to = (element.GetAttribute("to") + ",").Split(',');
                shape.HorizontalPosition = VmlMeasure(from[0]);
                shape.VerticalPosition = VmlMeasure(from[1]);
                shape.Width = Math.Abs(VmlMeasure(to[0]) - shape.HorizontalPosition);
                shape.Height = Math.Abs(VmlMeasure(to[1]) - shape.VerticalPosition);
            }
            // Offsets are added, not assigned, so a line's from point is shifted by margin-left
            // and left, and both keys add up when present.
            shape.HorizontalPosition += VmlMeasure(Value(style, "margin-left")) + VmlMeasure(Value(style, "left"));
            shape.VerticalPosition += VmlMeasure(Value(style, "margin-top")) + VmlMeasure(Value(style, "top"));
            // Rotation is a plain number. flip is matched by letter, so "x y" sets both flips.
            shape.Rotation = Measure(Value(style, "rotation"), 1);
            string flip = Value(style, "flip") ?? string.Empty;
            shape.FlipHorizontal = flip.Contains("x");
            shape.FlipVertical = flip.Contains("y");
            // Only the exact value hidden hides the shape.
            shape.Visible = Value(style, "visibility") != "hidden";
            // The sign of z-index also decides below-text placement and the Behind wrapping
            // further down.
            int zIndex = ToInt(Value(style, "z-index"));
            shape.ZOrderPosition = zIndex;
            shape.HorizontalAlignment = GetHorizAlign(Value(style, "mso-position-horizontal"));
            shape.VerticalAlignment = GetVertAlign(Value(style, "mso-position-vertical"));
            string relative = Value(style, "mso-position-horizontal-relative");
            // Unknown or absent relative values fall back to Column horizontally and to Paragraph
            // vertically.
            shape.HorizontalOrigin = relative == "margin" ? HorizontalOrigin.Margin : relative == "page" ? HorizontalOrigin.Page : relative == "char" ? HorizontalOrigin.Character
                : relative == "left-margin-area" ? HorizontalOrigin.LeftMargin : relative == "right-margin-area" ? HorizontalOrigin.RightMargin
                : relative == "inner-margin-area" ? HorizontalOrigin.InsideMargin : relative == "outer-margin-area" ? HorizontalOrigin.OutsideMargin : HorizontalOrigin.Column;
            relative = Value(style, "mso-position-vertical-relative");
            shape.VerticalOrigin = relative == "margin" ? VerticalOrigin.Margin : relative == "page" ? VerticalOrigin.Page : relative == "line" ? VerticalOrigin.Line
                : relative == "top-margin-area" ? VerticalOrigin.TopMargin : relative == "bottom-margin-area" ? VerticalOrigin.BottomMargin
                : relative == "inner-margin-area" ? VerticalOrigin.InsideMargin : relative == "outer-margin-area" ? VerticalOrigin.OutsideMargin : VerticalOrigin.Paragraph;
            WrapFormat wrap = shape.WrapFormat;
            wrap.DistanceLeft = VmlMeasure(Value(style, "mso-wrap-distance-left"));
            wrap.DistanceRight = VmlMeasure(Value(style, "mso-wrap-distance-right"));
            wrap.DistanceTop = VmlMeasure(Value(style, "mso-wrap-distance-top"));
            wrap.DistanceBottom = VmlMeasure(Value(style, "mso-wrap-distance-bottom"));
            shape.IsBelowText = zIndex < 0;
            XmlElement wrapElement = Child(element, "wrap");
            string type = wrapElement != null ? wrapElement.GetAttribute("type") : null, side = wrapElement != null ? wrapElement.GetAttribute("side") : null;
            // Without position:absolute the shape is inline, whatever v:wrap says. With it, a
            // v:wrap type wins; without one, a negative z-index means behind text and any other
            // value means in front of it.
            if (Value(style, "position") != "absolute")
                wrap.TextWrappingStyle = TextWrappingStyle.Inline;
            else
                wrap.TextWrappingStyle = type == "square" ? TextWrappingStyle.Square : type == "tight" ? TextWrappingStyle.Tight : type == "through" ? TextWrappingStyle.Through
                    : type == "topAndBottom" ? TextWrappingStyle.TopAndBottom : zIndex < 0 ? TextWrappingStyle.Behind : TextWrappingStyle.InFrontOfText;
            // The wrap side defaults to both sides when v:wrap or its side attribute is absent.
            wrap.TextWrappingType = side == "left" ? TextWrappingType.Left : side == "right" ? TextWrappingType.Right : side == "largest" ? TextWrappingType.Largest : TextWrappingType.Both;
        }

        private static void CopyShapeBase(ShapeBase from, ShapeBase to)
        {
            // Copies the layout that ApplyVmlPosition reads onto another shape; name, fill and
            // line are not part of it.
            to.Width = from.Width;
            to.Height = from.Height;
            to.HorizontalPosition = from.HorizontalPosition;
            to.VerticalPosition = from.VerticalPosition;
            to.HorizontalOrigin = from.HorizontalOrigin;
            to.VerticalOrigin = from.VerticalOrigin;
            to.HorizontalAlignment = from.HorizontalAlignment;
            to.VerticalAlignment = from.VerticalAlignment;
            to.WrapFormat = from.WrapFormat;
            to.ZOrderPosition = from.ZOrderPosition;
            to.IsBelowText = from.IsBelowText;
            to.Rotation = from.Rotation;
            to.FlipHorizontal = from.FlipHorizontal;
            to.FlipVertical = from.FlipVertical;
            to.Visible = from.Visible;
        }

        private static void CopyToTextBox(ShapeBase from, WTextBoxFormat format)
        {
            // Maps the scratch shape's layout onto text box format fields: the z-index lands in
            // OrderIndex, and the wrap settings are flattened into separate fields. Visibility is
            // set by the caller.
            format.Width = from.Width;
            format.Height = from.Height;
            format.HorizontalPosition = from.HorizontalPosition;
            format.VerticalPosition = from.VerticalPosition;
            format.HorizontalOrigin = from.HorizontalOrigin;
            format.VerticalOrigin = from.VerticalOrigin;
            format.HorizontalAlignment = from.HorizontalAlignment;
            format.VerticalAlignment = from.VerticalAlignment;
            format.TextWrappingStyle = from.WrapFormat.TextWrappingStyle;
            format.TextWrappingType = from.WrapFormat.TextWrappingType;
            format.WrapDistanceLeft = from.WrapFormat.DistanceLeft;
            format.WrapDistanceRight = from.WrapFormat.DistanceRight;
            format.WrapDistanceTop = from.WrapFormat.DistanceTop;
            format.WrapDistanceBottom = from.WrapFormat.DistanceBottom;
            format.IsBelowText = from.IsBelowText;
            format.OrderIndex = from.ZOrderPosition;
            format.Rotation = from.Rotation;
            format.FlipHorizontal = from.FlipHorizontal;
            format.FlipVertical = from.FlipVertical;
        }

        private void ParseVmlText(XmlElement textContent, WTextBody body)
        {
            // The reader is moved onto txbxContent itself before ParseSubDocument reads its
            // content into the body, passing the current file along.
            XmlNodeReader reader = new XmlNodeReader(textContent);
            reader.MoveToContent();
            ParseSubDocument(reader, body, m_currentFile);
        }

        /// <summary>Reads v:textbox inset ("left,top,right,bottom"; defaults 0.1in, 0.05in).</summary>
        private static void ParseInset(XmlElement textBox, InternalMargin margin)
        {
            // No inset attribute leaves the margins as they are.
            string inset = textBox != null ? textBox.GetAttribute("inset") : string.Empty;
            if (string.IsNullOrEmpty(inset))
                return;
            // Padding with three commas guarantees four entries. An empty entry keeps that side,
            // so "5pt,,5pt" sets left and right only.
            string[] values = (inset + ",,,").Split(',');
            if (values[0].Length > 0) margin.Left = VmlMeasure(values[0]);
            if (values[1].Length > 0) margin.Top = VmlMeasure(values[1]);
            if (values[2].Length > 0) margin.Right = VmlMeasure(values[2]);
            if (values[3].Length > 0) margin.Bottom = VmlMeasure(values[3]);
        }

        private void ParseVmlFill(XmlElement element, FillFormat fill)
        {
            Color color;
            // Without fillcolor the fill starts white; filled defaults to true.
            fill.Color = GetVmlColor(element.GetAttribute("fillcolor"), out color) ? color : Color.White;
            fill.Fill = GetBoolValue(Attribute(element, "filled") ?? "t");
            XmlElement fillElement = Child(element, "fill");
            if (fillElement == null)
                return;
            if (GetVmlColor(fillElement.GetAttribute("color"), out color))
                fill.Color = color;
            if (fillElement.HasAttribute("opacity"))
                fill.Transparency = 100 - VmlFraction(fillElement.GetAttribute("opacity"));
            string type = fillElement.GetAttribute("type");
            // A gradient needs color2 and runs from the fill colour at 0 to color2 at 100, at the
            // given angle. Without color2 the fill stays solid.
            if (type.StartsWith("gradient") && GetVmlColor(fillElement.GetAttribute("color2"), out color))
            {
                fill.FillType = FillType.FillGradient;
                fill.GradientFill = new GradientFill();
                fill.GradientFill.GradientStops.Add(new GradientStop { Color = fill.Color, Position = 0 });
                fill.GradientFill.GradientStops.Add(new GradientStop { Color = color, Position = 100 });
                fill.GradientFill.Angle = Measure(fillElement.GetAttribute("angle"), 1);
            }
            else if ((type == "frame" || type == "tile") && fillElement.HasAttribute("id", R))
            {
                fill.FillType = FillType.FillPicture;
                fill.ImageRecord = GetImage(CurrentRelations, fillElement.GetAttribute("id", R));
            }
        }

        private void ParseVmlLine(XmlElement element, LineFormat line)
        {
            Color color;
            // Defaults are black, 0.75 points and stroked; v:stroke values then override them.
            line.Color = GetVmlColor(element.GetAttribute("strokecolor"), out color) ? color : Color.Black;
            line.Weight = element.HasAttribute("strokeweight") ? VmlMeasure(element.GetAttribute("strokeweight")) : 0.75f;
            line.Line = GetBoolValue(Attribute(element, "stroked") ?? "t");
            XmlElement stroke = Child(element, "stroke");
            if (stroke == null)
                return;
            if (GetVmlColor(stroke.GetAttribute("color"), out color))
                line.Color = color;
            if (stroke.HasAttribute("weight"))
                line.Weight = VmlMeasure(stroke.GetAttribute("weight"));
            // dashstyle is read only from v:stroke, so an element without one keeps the line's
            // existing dash style.
            line.DashStyle = GetVmlDashing(stroke.GetAttribute("dashstyle"));
            if (stroke.GetAttribute("linestyle") == "thinThin")
                line.Style = LineStyle.ThinThin;
            string start = stroke.GetAttribute("startarrow"), end = stroke.GetAttribute("endarrow");
            // Any arrow name other than none and open, such as block or classic, maps to a
            // triangle; an empty name means none.
            line.BeginArrowheadStyle = string.IsNullOrEmpty(start) || start == "none" ? ArrowheadStyle.ArrowheadNone : start == "open" ? ArrowheadStyle.ArrowheadOpen : ArrowheadStyle.ArrowheadTriangle;
            line.EndArrowheadStyle = string.IsNullOrEmpty(end) || end == "none" ? ArrowheadStyle.ArrowheadNone : end == "open" ? ArrowheadStyle.ArrowheadOpen : ArrowheadStyle.ArrowheadTriangle;
        }

        private static LineDashing GetVmlDashing(string dash)
        {
            // Values are matched exactly and case-sensitively; unrecognised and empty strings give
            // Solid.
            switch (dash)
            {
                case "dot":
                case "1 1":
                case "shortdot": return LineDashing.Dot;
                case "dash":
                case "shortdash": return LineDashing.Dash;
                case "dashDot":
                case "shortdashdot": return LineDashing.DashDot;
                case "longDash": return LineDashing.LongDashGEL;
                case "longDashDot": return LineDashing.LongDashDotGEL;
                case "longDashDotDot":
                case "shortdashdotdot": return LineDashing.DashDotDot;
                default: return LineDashing.Solid;
            }
        }

        /// <summary>The shape type number of a VML shape (o:spt, or the number of its #_x0000_tN type).</summary>
        private static int GetVmlShapeType(XmlElement element)
        {
            // Preset elements have fixed numbers and ignore spt and type.
            switch (element.LocalName)
            {
                case "rect": return 1;
                case "roundrect": return 2;
                case "oval": return 3;
                case "line": return 20;
                case "image": return 75;
            }
            // o:spt wins over the type reference.
            string spt = Attribute(element, "spt"), type = element.GetAttribute("type");
            if (spt != null)
                return ToInt(spt);
            // The number after the last _t is taken, so type="#_x0000_t202" gives 202. No _t gives
            // 0, which GetVmlAutoShapeType treats as a custom path.
            int index = type.LastIndexOf("_t", StringComparison.Ordinal);
            return index >= 0 ? ToInt(type.Substring(index + 2)) : 0;
        }

        /// <summary>The geometry of a VML shape: its preset type, or the path (with its coordsize) of a shape without one.</summary>
        private static AutoShapeType GetVmlAutoShapeType(XmlElement element, out List<Path2D> path)
        {
            // Only type 0 tries the path. A path that parses makes the shape Unknown with its own
            // geometry. Otherwise the number is looked up in ShapeContainer.ShapeTypes, with
            // Rectangle for numbers it lacks.
            int type = GetVmlShapeType(element);
            path = type == 0 ? ParseVmlPath(element) : null;
            return path != null ? AutoShapeType.Unknown : ShapeContainer.ShapeTypes.TryGetValue(type, out AutoShapeType shape) ? shape : AutoShapeType.Rectangle;
        }

        /// <summary>A VML path (m, l, c, their relative forms t, r, v, x, e, nf, ns) in the shape's coordinate space; null for other
        /// commands (arcs, formulas) or no line.</summary>
        private static List<Path2D> ParseVmlPath(XmlElement element)
        {
            // coordsize sets the path's own width and height, 1000 each when missing; coordorigin
            // is subtracted from absolute points.
            string[] origin = (element.GetAttribute("coordorigin") + ",").Split(','), size = (element.GetAttribute("coordsize") + ",").Split(',');
            Path2D path = new Path2D { Width = size[0].Length > 0 ? Measure(size[0], 1) : 1000, Height = size[1].Length > 0 ? Measure(size[1], 1) : 1000 };
            double[] point = { 0, 0 };
            string value = element.GetAttribute("path");
            // Formula references such as @0 cannot be evaluated here, so such paths give no
            // geometry.
            if (value.Contains("@"))
                return null;
            // Each match is one command name plus the text up to the next letter. Two-letter names
            // other than nf and ns, such as at, reject the whole path.
            foreach (Match match in Regex.Matches(value, "(nf|ns|[mlctrvxe]|[a-z]{2})([^a-z]*)"))
            {
                string command = match.Groups[1].Value;
                string[] values = Regex.Split(match.Groups[2].Value.Trim(), @"\s*,\s*|\s+");
                // kind is the position in mtlrcv: the even kinds m, l and c are absolute, and the
                // odd kinds t, r and v are relative. The first four take point pairs; c and v take
                // three pairs. x, e, nf and ns give -1 and add no points.
                int kind = "mtlrcv".IndexOf(command), count = kind < 4 ? 2 : 6;
                if (command == "x")
                    path.Commands.Add(new Path2DCommand(Path2DCommandType.Close));
                else if (command.Length > 1 && command != "nf" && command != "ns")
                    return null;
                // nf and ns switch fill or stroke off for the whole path, wherever they appear.
                path.IsFill &= command != "nf";
                path.IsStroke &= command != "ns";
                // Arguments are consumed in whole groups, so several pairs after one l give
                // several LineTo commands, and leftover values are ignored.
                for (int i = 0; kind >= 0 && i + count <= values.Length; i += count)
                {
                    double[] p = new double[count];
                    for (int k = 0; k < count; k++)
                        p[k] = Measure(values[i + k], 1) + (kind % 2 == 1 ? point[k % 2] : -Measure(origin[k % 2], 1));
                    // For a curve the last pair, its end point, becomes the current point.
                    point = new[] { p[count - 2], p[count - 1] };
                    path.Commands.Add(new Path2DCommand(kind < 2 ? Path2DCommandType.MoveTo : kind < 4 ? Path2DCommandType.LineTo : Path2DCommandType.CubicBezTo, p));
                }
            }
            // A lone MoveTo or an empty path gives null, so the caller falls back to a preset
            // type.
            return path.Commands.Count > 1 ? new List<Path2D> { path } : null;
        }

        private static Dictionary<string, string> ParseVmlStyle(string style)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            // Declarations split on semicolons and on their first colon, and keys and values are
            // trimmed. A part without a key is dropped, and a repeated key keeps its last value; a
            // null style gives an empty dictionary.
            foreach (string part in (style ?? string.Empty).Split(';'))
            {
                int colon = part.IndexOf(':');
                if (colon > 0)
                    values[part.Substring(0, colon).Trim()] = part.Substring(colon + 1).Trim();
            }
            return values;
        }

        private static string Value(Dictionary<string, string> style, string name)
        {
            string value;
            // Absent keys give null, which VmlMeasure reads as 0.
            return style.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>A VML length in points (pt, in, cm, mm, pc, px, emu; plain numbers are pixels).</summary>
        private static float VmlMeasure(string value)
        {
            // Null or empty gives 0, so absent style keys produce zero lengths.
            if (string.IsNullOrEmpty(value))
                return 0;
            value = value.Trim();
            if (value.EndsWith("px"))
                return Measure(value.Substring(0, value.Length - 2), 4f / 3);
            if (value.EndsWith("emu"))
                return Measure(value.Substring(0, value.Length - 3), 12700);
            // A value ending in a digit or a dot has no unit and counts as pixels, so 96 gives
            // 72pt. Other suffixes are left to Measure.
            if (char.IsDigit(value[value.Length - 1]) || value[value.Length - 1] == '.')
                return Measure(value, 4f / 3);
            return Measure(value, 1);
        }

        /// <summary>A VML fraction ("0.5", "50%" or "32768f" in 65536ths) as a percentage.</summary>
        private static float VmlFraction(string value)
        {
            if (string.IsNullOrEmpty(value))
                return 0;
            if (value.EndsWith("f"))
                return Measure(value.TrimEnd('f'), 655.36f);
            if (value.EndsWith("%"))
                return Measure(value.TrimEnd('%'), 1);
            // A bare number is a fraction of one, so 0.5 gives 50.
            return Measure(value, 0.01f);
        }

        /// <summary>A VML colour: #rgb, #rrggbb or a colour name, optionally followed by a bracketed index.</summary>
        private static bool GetVmlColor(string value, out Color color)
        {
            color = Color.Empty;
            if (string.IsNullOrEmpty(value))
                return false;
            // Only the first space-separated token counts, so "#ff0000 [4]" keeps #ff0000.
            value = value.Split(' ')[0].Trim();
            if (value.StartsWith("#"))
            {
                string hex = value.Substring(1);
                // #rgb doubles each digit, so #f80 becomes ff8800.
                if (hex.Length == 3)
                    hex = new string(new char[] { hex[0], hex[0], hex[1], hex[1], hex[2], hex[2] });
                color = GetColorValue(hex);
            }
            else
                color = Color.FromName(value);
            // Color.FromName gives a transparent unknown colour for an unrecognised name. That
            // result, or any parsed colour with zero alpha that is not a known colour, counts as
            // no colour.
            if (!color.IsKnownColor && color.A == 0)
                color = Color.Empty;
            return !color.IsEmpty;
        }

        /// <summary>Reads w:object: the OLE object with its preview picture; the reader moves past it.</summary>
        private ParagraphItem ParseObject(XmlReader reader)
        {
            XmlElement element = LoadElement(ReadSingleNodeIntoStream(reader));
            WOleObject oleObject = new WOleObject(m_doc);
            // Children are visited in order, so a later shape or OLEObject element overwrites what
            // an earlier one set.
            foreach (XmlElement child in Elements(element))
            {
                if (child.LocalName == "shape" || child.LocalName == "rect")
                    oleObject.OlePicture = ParseVmlShape(child, null) as WPicture;
                else if (child.LocalName == "OLEObject")
                {
                    oleObject.ObjectType = child.GetAttribute("ProgID");
                    // Any Type other than Link, including none at all, means embedded.
                    oleObject.LinkType = child.GetAttribute("Type") == "Link" ? OleLinkType.Link : OleLinkType.Embed;
                    if (oleObject.ObjectType.StartsWith("Equation"))
                        oleObject.OleObjectType = OleObjectType.Equation;
                }
            }
            if (m_currentRunFormat != null)
                oleObject.ApplyCharacterFormat(m_currentRunFormat);
            return oleObject;
        }

        /// <summary>True when the buffered pict holds an OLE object.</summary>
        private bool HasOleObject(MemoryStream stream)
        {
            // The search covers every depth, not just direct children.
            return Descendant(LoadElement(stream), "OLEObject") != null;
        }

        /// <summary>The fallback pict of an unsupported drawing: its shape becomes the drawing's content,
        /// and the drawing is added to its paragraph.</summary>
        private void ParseXmlParaItem(MemoryStream pictStream)
        {
            // The pending item is taken and cleared first, so it is handled once and a later pict
            // does not reuse it.
            XmlParagraphItem item = m_xmlParaItem;
            m_xmlParaItem = null;
            if (item == null)
                return;
            // The stored owner collection is passed so that a watermark can still find its header.
            ParagraphItem shape = ParseShape(null, m_xmlParaItemOwner, null, pictStream, null);
            if (shape != null)
                item.ParagraphItems.Add(shape);
            // The drawing is added only when it has no owner yet, so it is not inserted twice.
            if (m_xmlParaItemOwner != null && item.Owner == null)
                AddToParagraph(item, m_xmlParaItemOwner);
        }

        /// <summary>Gives a fallback text box the fill and outline of the drawing its choice held.</summary>
        private void ParseTextBoxGraphics(WTextBox textBox, XmlParagraphItem choice)
        {
            // The choice's stored XML is reloaded and searched for spPr at any depth; no choice,
            // no data or no spPr leaves the text box untouched.
            XmlElement spPr = choice != null && choice.DataNode != null ? Descendant(LoadElement(choice.DataNode), "spPr") : null;
            if (spPr == null)
                return;
            FillFormat fill = new FillFormat();
            ParseFill(spPr, fill, null);
            // The fill is parsed into a scratch FillFormat; an unfilled result clears the text box
            // fill colour.
            textBox.TextBoxFormat.FillColor = fill.Fill ? fill.Color : Color.Empty;
            LineFormat line = new LineFormat(null);
            XmlElement ln = Child(spPr, "ln");
            // Without a:ln the outline keeps the text box's existing settings.
            if (ln == null)
                return;
            ParseLine(ln, line, null);
            textBox.TextBoxFormat.NoLine = !line.Line;
            // Colour and width are copied only when set, so an empty colour or a weight of zero
            // does not overwrite them.
            if (!line.Color.IsEmpty)
                textBox.TextBoxFormat.LineColor = line.Color;
            if (line.Weight > 0)
                textBox.TextBoxFormat.LineWidth = line.Weight;
        }
    }
}
