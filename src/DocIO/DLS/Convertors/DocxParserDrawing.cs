/*
 * Turns the XML of one DrawingML drawing from a .docx into document objects. ParseDrawing copies
 * the drawing into a stream, loads it as a small XmlDocument and builds a picture, shape, group or
 * canvas, chart, or raw-XML item, chosen by how the graphicData uri ends. ParsePicture,
 * ParseDrawingShape and ParseGroupContent fill pictures, shapes and groups, and they share
 * ApplyTransform, ParseFill, ParseLine and GetDrawingColor; ApplyAnchor sets size, position and
 * wrapping from the wp:inline or wp:anchor element. Group children recurse through
 * ParseGroupContent, so nested groups build a tree of child shapes. The DOM helpers at the end
 * match elements and attributes by local name only and treat a null parent as empty, so lookup
 * chains on missing elements yield null instead of throwing. LoadElement rewinds the drawing
 * stream after each load, so ParseShapeBaseProperties, charts and raw items can read it again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Syncfusion.DocIO.DLS.Convertors
{
    /// <summary>The .docx reader: DrawingML drawings (pictures, shapes, text boxes, groups, charts).</summary>
    internal partial class DocxParser
    {
        /// <summary>
        /// Set only by the fallback branch of ParseDrawing: this field holds the raw-XML item built
        /// for a drawing whose graphicData uri matched no known kind, and the next field holds the
        /// collection it was parsed for. Nothing here clears them, so they keep the last such
        /// drawing until other code changes them.
        /// </summary>
        private XmlParagraphItem m_xmlParaItem;
        private ParagraphItemCollection m_xmlParaItemOwner;

        /// <summary>Reads a w:drawing; the reader moves past it and drawingStream keeps its XML.</summary>
        private ParagraphItem ParseDrawing(XmlReader reader, ParagraphItemCollection paraItems, ref MemoryStream drawingStream, bool isMappedPictureContentControl)
        {
            // The drawing's XML is copied into a stream so it can be loaded as a DOM here and also
            // handed on whole. drawingStream is set before any checks, so the caller receives it
            // even when null is returned below.
            MemoryStream stream = ReadSingleNodeIntoStream(reader);
            drawingStream = stream;
            // The stream's root is the drawing element. Its first child element is the wp:inline
            // or wp:anchor that ApplyAnchor reads, and graphicData is searched for at any depth
            // beneath it.
            XmlElement anchor = FirstElement(LoadElement(stream), null);
            XmlElement graphicData = Descendant(anchor, "graphicData");
            // Without an anchor or graphicData there is nothing to build, so no item is produced.
            // Descendant already returns null for a null anchor, so the order of these two lookups
            // does no harm.
            if (anchor == null || graphicData == null)
                return null;
            // The kind of drawing is chosen only by how the uri ends. For example, a uri ending in
            // "/wordprocessingShape" selects the shape branch whatever text comes before it.
            string uri = graphicData.GetAttribute("uri");
            XmlElement content = FirstElement(graphicData, null);
            ParagraphItem item;
            if (uri.EndsWith("/picture") && content != null)
            {
                // The picture reads its own image, crop and transform. The anchor is read into a
                // separate Shape because ApplyAnchor works on ShapeBase, and CopyPosition then
                // moves size, position and wrapping across to the picture.
                WPicture picture = ParsePicture(content);
                Shape position = new Shape(m_doc);
                ApplyAnchor(anchor, position);
                CopyPosition(position, picture);
                item = picture;
            }
            else if (uri.EndsWith("/wordprocessingShape") && content != null)
            {
                Shape shape = new Shape(m_doc);
                // The shape passes its own fill, line, text frame and body so ParseDrawingShape
                // can fill them in place. The anchor is applied afterwards, so an extent in the
                // anchor replaces any size read from spPr/xfrm.
                ParseDrawingShape(content, shape, shape.FillFormat, shape.LineFormat, shape.TextFrame, shape.TextBody);
                ApplyAnchor(anchor, shape);
                item = shape;
            }
            else if ((uri.EndsWith("/wordprocessingGroup") || uri.EndsWith("/wordprocessingCanvas")) && content != null)
            {
                // Groups and drawing canvases share one path. The content element supplies the
                // group's child coordinate space, fill and children, and then the anchor sets the
                // group's outer size and placement.
                GroupShape group = new GroupShape(m_doc);
                ParseGroupContent(content, group.ChildShapes, group.Coordinates, group.FillFormat, group.LineFormat);
                ApplyAnchor(anchor, group);
                item = group;
            }
            else if (uri.EndsWith("/chart") || uri.EndsWith("/chartex"))
                item = ParseChart(reader, paraItems, stream);
            else
            {
                // Any other graphic is kept as raw XML in the stream, and the item and its
                // collection are stored in the fields above.
                m_xmlParaItem = new XmlParagraphItem(m_doc, stream);
                m_xmlParaItemOwner = paraItems;
                item = m_xmlParaItem;
            }
            // When a current run format exists, it is given to whichever item was built, so the
            // drawing takes the character format of the run that holds it.
            if (m_currentRunFormat != null)
                item.ApplyCharacterFormat(m_currentRunFormat);
            return item;
        }

        /// <summary>Reads the position, size and wrapping of the drawing in the stream into the item; a chart also gets its chart part.</summary>
        private void ParseShapeBaseProperties(XmlReader reader, ShapeBase shape, MemoryStream stream)
        {
            // The drawing XML is loaded again from the stream that ParseDrawing kept. LoadElement
            // rewinds the stream, so this works after earlier reads.
            XmlElement anchor = FirstElement(LoadElement(stream), null);
            if (anchor == null)
                return;
            // Size, position and wrapping are read the same way as for a newly parsed drawing.
            ApplyAnchor(anchor, shape);
            XmlElement graphicData = Descendant(anchor, "graphicData");
            // Only a chart also gets its chart content. A node reader placed on graphicData lets
            // ParseGraphicData use reader-based parsing on the DOM that is already loaded.
            if (shape is WChart && graphicData != null)
            {
                XmlNodeReader chartReader = new XmlNodeReader(graphicData);
                chartReader.MoveToContent();
                ParseGraphicData(chartReader, shape as WChart, stream);
            }
        }

        #region Anchor

        /// <summary>Reads wp:inline or wp:anchor: extent, position, wrapping, order and description.</summary>
        private void ApplyAnchor(XmlElement anchor, ShapeBase shape)
        {
            // extent cx and cy are EMUs, and 12700 EMUs make one point, so cx="914400" gives a
            // width of 72 points.
            XmlElement extent = Child(anchor, "extent");
            if (extent != null)
            {
                shape.Width = Measure(extent.GetAttribute("cx"), 12700);
                shape.Height = Measure(extent.GetAttribute("cy"), 12700);
            }
            XmlElement docPr = Child(anchor, "docPr");
            if (docPr != null)
            {
                shape.Name = docPr.GetAttribute("name");
                shape.AlternativeText = docPr.GetAttribute("descr");
                shape.Title = docPr.GetAttribute("title");
                // hidden is looked up with Attribute rather than GetAttribute so an absent
                // attribute can be told apart from an empty one. When it is absent it takes the
                // default "0" and the shape stays visible.
                shape.Visible = !GetBoolValue(Attribute(docPr, "hidden") ?? "0");
            }
            WrapFormat wrap = shape.WrapFormat;
            // An inline drawing flows with the text, so it gets the Inline style and the method
            // stops here. Wrap distances, z-order and the position children below are read only
            // for wp:anchor.
            if (anchor.LocalName == "inline")
            {
                wrap.TextWrappingStyle = TextWrappingStyle.Inline;
                return;
            }
            // The dist attributes are also EMUs, so distT="114300" gives 9 points of space above
            // the drawing.
            wrap.DistanceTop = Measure(anchor.GetAttribute("distT"), 12700);
            wrap.DistanceBottom = Measure(anchor.GetAttribute("distB"), 12700);
            wrap.DistanceLeft = Measure(anchor.GetAttribute("distL"), 12700);
            wrap.DistanceRight = Measure(anchor.GetAttribute("distR"), 12700);
            // behindDoc has to be read before the child loop, because wrapNone below chooses
            // Behind or InFrontOfText from IsBelowText.
            shape.IsBelowText = GetBoolValue(Attribute(anchor, "behindDoc") ?? "0");
            // relativeHeight is taken as the z-order position as it stands.
            shape.ZOrderPosition = ToInt(anchor.GetAttribute("relativeHeight"));
            // The values after ?? apply only when the attribute is absent: layoutInCell and
            // allowOverlap default to on, and locked defaults to off.
            shape.LayoutInCell = GetBoolValue(Attribute(anchor, "layoutInCell") ?? "1");
            shape.LockAnchor = GetBoolValue(Attribute(anchor, "locked") ?? "0");
            wrap.AllowOverlap = GetBoolValue(Attribute(anchor, "allowOverlap") ?? "1");
            // Children are handled in document order. When simplePos applies and a positionH
            // follows it, positionH sets the horizontal origin and offset again.
            foreach (XmlElement child in Elements(anchor))
            {
                switch (child.LocalName)
                {
                    case "simplePos":
                        // The simplePos child's x and y count only when the anchor's own simplePos
                        // attribute is true. They are then EMU offsets with the page as origin.
                        if (GetBoolValue(Attribute(anchor, "simplePos") ?? "0"))
                        {
                            shape.HorizontalOrigin = HorizontalOrigin.Page;
                            shape.VerticalOrigin = VerticalOrigin.Page;
                            shape.HorizontalPosition = Measure(child.GetAttribute("x"), 12700);
                            shape.VerticalPosition = Measure(child.GetAttribute("y"), 12700);
                        }
                        break;
                    case "positionH":
                        // relativeFrom values not listed in GetHorizOrigin, including column and
                        // an empty value, give Column.
                        HorizontalOrigin origin = GetHorizOrigin(child.GetAttribute("relativeFrom"));
                        foreach (XmlElement position in Elements(child))
                        {
                            if (position.LocalName == "align")
                                shape.HorizontalAlignment = GetHorizAlign(position.InnerText);
                            else if (position.LocalName == "posOffset")
                                shape.HorizontalPosition = Measure(position.InnerText, 12700);
                            else if (position.LocalName == "pctPosHOffset")
                            {
                                // pctPosHOffset is in thousandths of a percent, so 25000 becomes
                                // 25. It marks the position as relative and records the origin it
                                // is relative to.
                                shape.IsRelativeHorizontalPosition = true;
                                shape.RelativeHorizontalPosition = Measure(position.InnerText, 1000);
                                shape.RelativeHorizontalOrigin = origin;
                            }
                        }
                        // The origin is stored after the children, whether the position came from
                        // align, posOffset or a percentage.
                        shape.HorizontalOrigin = origin;
                        break;
                    case "positionV":
                        // ParsePictureVerticalPosition reads the vertical position and works on a
                        // reader, so a node reader is placed on this element.
                        XmlNodeReader positionReader = new XmlNodeReader(child);
                        positionReader.MoveToContent();
                        ParsePictureVerticalPosition(positionReader, shape);
                        // When positionV has no text content at all, meaning no align or offset
                        // value, the origin is set here from relativeFrom.
                        if (string.IsNullOrEmpty(child.InnerText))
                            shape.VerticalOrigin = GetVertOrigin(child.GetAttribute("relativeFrom"));
                        break;
                    case "wrapNone":
                        // A drawing with no wrapping sits either behind the text or in front of
                        // it, depending on the behindDoc value read above.
                        wrap.TextWrappingStyle = shape.IsBelowText ? TextWrappingStyle.Behind : TextWrappingStyle.InFrontOfText;
                        break;
                    case "wrapSquare":
                    case "wrapTight":
                    case "wrapThrough":
                        // The three wrap elements are handled together. The style is picked from
                        // the element name, ParseWrappingType then reads the element through a
                        // node reader, and that same reader goes to ParseWrapPolygon when a
                        // wrapPolygon child exists.
                        wrap.TextWrappingStyle = child.LocalName == "wrapSquare" ? TextWrappingStyle.Square : child.LocalName == "wrapTight" ? TextWrappingStyle.Tight : TextWrappingStyle.Through;
                        XmlNodeReader wrapReader = new XmlNodeReader(child);
                        wrapReader.MoveToContent();
                        ParseWrappingType(wrapReader, wrap);
                        if (Child(child, "wrapPolygon") != null)
                            ParseWrapPolygon(wrapReader, shape);
                        break;
                    case "wrapTopAndBottom":
                        wrap.TextWrappingStyle = TextWrappingStyle.TopAndBottom;
                        break;
                }
            }
        }

        /// <summary>Gives a picture the position and wrapping read into a shape.</summary>
        private static void CopyPosition(ShapeBase from, WPicture picture)
        {
            // The size is copied only when the anchor gave a positive width or height; otherwise
            // the picture keeps the size ParsePicture read from its own xfrm ext. Rotation and
            // flips are not copied, so the picture also keeps those as ParsePicture set them.
            if (from.Width > 0 || from.Height > 0)
            {
                picture.Width = from.Width;
                picture.Height = from.Height;
            }
            picture.Name = from.Name;
            picture.AlternativeText = from.AlternativeText;
            picture.Title = from.Title;
            picture.TextWrappingStyle = from.WrapFormat.TextWrappingStyle;
            picture.TextWrappingType = from.WrapFormat.TextWrappingType;
            picture.WrapPolygon = from.WrapFormat.WrapPolygon;
            picture.AllowOverlap = from.WrapFormat.AllowOverlap;
            picture.DistanceFromTop = from.WrapFormat.DistanceTop;
            picture.DistanceFromBottom = from.WrapFormat.DistanceBottom;
            picture.DistanceFromLeft = from.WrapFormat.DistanceLeft;
            picture.DistanceFromRight = from.WrapFormat.DistanceRight;
            picture.HorizontalPosition = from.HorizontalPosition;
            picture.VerticalPosition = from.VerticalPosition;
            picture.HorizontalOrigin = from.HorizontalOrigin;
            picture.VerticalOrigin = from.VerticalOrigin;
            picture.HorizontalAlignment = from.HorizontalAlignment;
            picture.VerticalAlignment = from.VerticalAlignment;
            picture.IsBelowText = from.IsBelowText;
            // The shape's ZOrderPosition, taken from relativeHeight, becomes the picture's
            // OrderIndex.
            picture.OrderIndex = from.ZOrderPosition;
            picture.LayoutInCell = from.LayoutInCell;
        }

        /// <summary>
        /// Maps the relativeFrom of wp:positionH to an origin. Any value not listed, including an
        /// empty one, falls back to Column.
        /// </summary>
        private static HorizontalOrigin GetHorizOrigin(string relativeFrom)
        {
            switch (relativeFrom)
            {
                case "margin": return HorizontalOrigin.Margin;
                case "page": return HorizontalOrigin.Page;
                case "character": return HorizontalOrigin.Character;
                case "leftMargin": return HorizontalOrigin.LeftMargin;
                case "rightMargin": return HorizontalOrigin.RightMargin;
                case "insideMargin": return HorizontalOrigin.InsideMargin;
                case "outsideMargin": return HorizontalOrigin.OutsideMargin;
                default: return HorizontalOrigin.Column;
            }
        }

        /// <summary>
        /// Maps the relativeFrom of wp:positionV to an origin. Values not listed, including an
        /// empty one, fall back to Paragraph.
        /// </summary>
        private static VerticalOrigin GetVertOrigin(string relativeFrom)
        {
            switch (relativeFrom)
            {
                case "margin": return VerticalOrigin.Margin;
                case "page": return VerticalOrigin.Page;
                case "line": return VerticalOrigin.Line;
                case "topMargin": return VerticalOrigin.TopMargin;
                case "bottomMargin": return VerticalOrigin.BottomMargin;
                case "insideMargin": return VerticalOrigin.InsideMargin;
                case "outsideMargin": return VerticalOrigin.OutsideMargin;
                default: return VerticalOrigin.Paragraph;
            }
        }

        /// <summary>
        /// Maps the text of a horizontal wp:align. Any other text gives None.
        /// </summary>
        private static ShapeHorizontalAlignment GetHorizAlign(string align)
        {
            switch (align)
            {
                case "left": return ShapeHorizontalAlignment.Left;
                case "center": return ShapeHorizontalAlignment.Center;
                case "right": return ShapeHorizontalAlignment.Right;
                case "inside": return ShapeHorizontalAlignment.Inside;
                case "outside": return ShapeHorizontalAlignment.Outside;
                default: return ShapeHorizontalAlignment.None;
            }
        }

        /// <summary>
        /// Maps a vertical align value. Anything other than the five listed values gives None.
        /// </summary>
        private static ShapeVerticalAlignment GetVertAlign(string align)
        {
            switch (align)
            {
                case "top": return ShapeVerticalAlignment.Top;
                case "center": return ShapeVerticalAlignment.Center;
                case "bottom": return ShapeVerticalAlignment.Bottom;
                case "inside": return ShapeVerticalAlignment.Inside;
                case "outside": return ShapeVerticalAlignment.Outside;
                default: return ShapeVerticalAlignment.None;
            }
        }

        #endregion

        #region Pictures, shapes and groups

        /// <summary>Reads pic:pic: image, crop, rotation and flips.</summary>
        private WPicture ParsePicture(XmlElement pic)
        {
            // The lookups below tolerate nulls because Child on a null parent returns null. A pic
            // without blipFill or spPr therefore yields a picture that holds only the parts
            // present.
            WPicture picture = new WPicture(m_doc);
            XmlElement blipFill = Child(pic, "blipFill"), blip = Child(blipFill, "blip");
            // The image is found through the relationship id in r:embed, looked up in the current
            // part's relationships. When GetImage returns null, ImageBytes is left unset.
            ImageRecord image = blip != null ? GetImage(CurrentRelations, blip.GetAttribute("embed", R)) : null;
            if (image != null)
                picture.ImageBytes = image.ImageBytes;
            XmlElement crop = Child(blipFill, "srcRect");
            if (crop != null)
            {
                // srcRect crop offsets are thousandths of a percent, so l="10000" crops 10 percent
                // from the left edge.
                picture.FillRectangle.LeftOffset = Measure(crop.GetAttribute("l"), 1000);
                picture.FillRectangle.TopOffset = Measure(crop.GetAttribute("t"), 1000);
                picture.FillRectangle.RightOffset = Measure(crop.GetAttribute("r"), 1000);
                picture.FillRectangle.BottomOffset = Measure(crop.GetAttribute("b"), 1000);
            }
            XmlElement alpha = Child(blip, "alphaModFix");
            if (alpha != null)
                picture.FillFormat.Transparency = 100 - Measure(alpha.GetAttribute("amt"), 1000);
            XmlElement xfrm = Child(Child(pic, "spPr"), "xfrm");
            if (xfrm != null)
            {
                // rot is in 60000ths of a degree, so rot="5400000" gives 90 degrees. Flips default
                // to off when their attributes are absent.
                picture.Rotation = Measure(xfrm.GetAttribute("rot"), 60000);
                picture.FlipHorizontal = GetBoolValue(Attribute(xfrm, "flipH") ?? "0");
                picture.FlipVertical = GetBoolValue(Attribute(xfrm, "flipV") ?? "0");
                XmlElement ext = Child(xfrm, "ext");
                if (ext != null)
                {
                    // When the anchor extent is positive, CopyPosition later replaces this size.
                    picture.Width = Measure(ext.GetAttribute("cx"), 12700);
                    picture.Height = Measure(ext.GetAttribute("cy"), 12700);
                }
            }
            return picture;
        }

        /// <summary>Reads wps:wsp (or a group's sp): geometry, fill, line, text frame and text.</summary>
        private void ParseDrawingShape(XmlElement wsp, ShapeBase shape, FillFormat fill, LineFormat line, TextFrame textFrame, WTextBody textBody)
        {
            XmlElement spPr = Child(wsp, "spPr"), style = Child(wsp, "style");
            XmlElement geometry = Child(spPr, "prstGeom");
            // Adjust values go into the guide dictionary of the concrete type, because Shape and
            // ChildShape each keep their own. The shape must be one of these two types.
            Dictionary<string, string> guides = shape is Shape ? (shape as Shape).ShapeGuide : (shape as ChildShape).ShapeGuide;
            // prstGeom gives a preset type, a custom geometry without a preset gives Unknown, and
            // a shape with neither is a Rectangle. For example, prst="roundRect" gives
            // RoundedRectangle through GetAutoShapeType.
            AutoShapeType type = geometry != null ? GetAutoShapeType(geometry.GetAttribute("prst")) : Child(spPr, "custGeom") != null ? AutoShapeType.Unknown : AutoShapeType.Rectangle;
            // Each avLst gd maps its name to its formula text, and a repeated name keeps the last
            // formula. With no prstGeom the loop runs zero times, because Elements treats null as
            // empty.
            foreach (XmlElement guide in Elements(Child(geometry, "avLst")))
                guides[guide.GetAttribute("name")] = guide.GetAttribute("fmla");
            // Custom paths are kept alongside the type. ParseCustomGeometry returns null when
            // there is no custGeom.
            List<Path2D> paths = ParseCustomGeometry(Child(spPr, "custGeom"));
            if (shape is Shape)
            {
                (shape as Shape).AutoShapeType = type;
                (shape as Shape).Path2DList = paths;
            }
            else
            {
                (shape as ChildShape).AutoShapeType = type;
                (shape as ChildShape).Path2DList = paths;
            }
            // For a top-level shape, ParseDrawing applies the anchor after this, so the anchor
            // extent can still replace the size read here.
            ApplyTransform(Child(spPr, "xfrm"), shape);
            // Fill and line each fall back to the style's fillRef and lnRef when spPr gives no
            // explicit setting.
            ParseFill(spPr, fill, Child(style, "fillRef"));
            ParseLine(Child(spPr, "ln"), line, Child(style, "lnRef"));
            XmlElement fontRef = Child(style, "fontRef");
            // The first child of fontRef is its colour. Without fontRef the colour is Empty.
            Color fontColor = fontRef != null ? GetDrawingColor(FirstElement(fontRef, null)) : Color.Empty;
            if (shape is Shape)
                (shape as Shape).FontRefColor = fontColor;
            else
                (shape as ChildShape).FontRefColor = fontColor;
            ParseBodyProperties(Child(wsp, "bodyPr"), textFrame);
            // txbxContent is searched for at any depth under txbx. Its paragraphs are parsed into
            // the shape's text body as a sub-document of the current file.
            XmlElement textContent = Descendant(Child(wsp, "txbx"), "txbxContent");
            if (textContent != null)
            {
                XmlNodeReader reader = new XmlNodeReader(textContent);
                reader.MoveToContent();
                ParseSubDocument(reader, textBody, m_currentFile);
                // A group child that has text is retyped here. A plain rectangle becomes a TextBox
                // and any other geometry an AutoShape, replacing the type ParseGroupContent set
                // before the call.
                if (shape is ChildShape)
                {
                    (shape as ChildShape).ElementType = type == AutoShapeType.Rectangle ? EntityType.TextBox : EntityType.AutoShape;
                    (shape as ChildShape).IsTextBoxShape = true;
                }
            }
        }

        /// <summary>Reads the children of a group (wpg:wgp, grpSp, wpc:wpc) into child shapes.</summary>
        private void ParseGroupContent(XmlElement group, ChildShapeCollection children, GroupCoordinates coordinates, FillFormat fill, LineFormat line)
        {
            // chOff and chExt define the group's internal coordinate space, in which the
            // children's off and ext are given. Both must be present, or the coordinates keep the
            // values they already had.
            XmlElement xfrm = Child(Child(group, "grpSpPr"), "xfrm");
            XmlElement offset = Child(xfrm, "chOff"), extent = Child(xfrm, "chExt");
            if (offset != null && extent != null)
            {
                coordinates.OffsetX = Measure(offset.GetAttribute("x"), 12700);
                coordinates.OffsetY = Measure(offset.GetAttribute("y"), 12700);
                coordinates.ExtentX = Measure(extent.GetAttribute("cx"), 12700);
                coordinates.ExtentY = Measure(extent.GetAttribute("cy"), 12700);
            }
            // ParseFill is called without a fillRef here, so a group with no fill element under
            // grpSpPr ends up with Fill off.
            if (fill != null)
                ParseFill(Child(group, "grpSpPr"), fill, null);
            // Children are read and added in document order. Elements other than wsp, pic and
            // grpSp, such as the group's own property elements, are skipped by continue.
            foreach (XmlElement element in Elements(group))
            {
                ChildShape child;
                switch (element.LocalName)
                {
                    case "wsp":
                        child = new ChildShape(m_doc);
                        child.ElementType = EntityType.AutoShape;
                        ParseDrawingShape(element, child, child.FillFormat, child.LineFormat, child.TextFrame, child.TextBody);
                        break;
                    case "pic":
                        child = new ChildShape(m_doc);
                        child.ElementType = EntityType.Picture;
                        // A picture child keeps only the image bytes from ParsePicture. Its
                        // offset, size, rotation and flips come from ApplyTransform on its spPr
                        // xfrm.
                        WPicture picture = ParsePicture(element);
                        if (picture.ImageBytes != null)
                            child.ImageRecord = new ImageRecord(picture.ImageBytes);
                        ApplyTransform(Child(Child(element, "spPr"), "xfrm"), child);
                        break;
                    case "grpSp":
                        ChildGroupShape childGroup = new ChildGroupShape(m_doc);
                        childGroup.ElementType = EntityType.ChildGroupShape;
                        // Nested groups recurse. The inner group's children and child space are
                        // read first, and then its own off and ext place it within the outer
                        // group's child space.
                        ParseGroupContent(element, childGroup.ChildShapes, childGroup.Coordinates, childGroup.FillFormat, childGroup.LineFormat);
                        ApplyTransform(Child(Child(element, "grpSpPr"), "xfrm"), childGroup);
                        child = childGroup;
                        break;
                    default:
                        continue;
                }
                // The first cNvPr in document order is used. Non-visual properties come before
                // content in wsp, pic and grpSp, so for a nested group this is the group's own
                // cNvPr and not a child's.
                XmlElement cNvPr = Descendant(element, "cNvPr");
                if (cNvPr != null)
                {
                    child.Name = cNvPr.GetAttribute("name");
                    child.AlternativeText = cNvPr.GetAttribute("descr");
                }
                children.Add(child);
            }
        }

        /// <summary>Reads a:xfrm: rotation, flips and, for group children, offset and size.</summary>
        private void ApplyTransform(XmlElement xfrm, ShapeBase shape)
        {
            // A missing xfrm leaves every value as it was.
            if (xfrm == null)
                return;
            shape.Rotation = Measure(xfrm.GetAttribute("rot"), 60000);
            shape.FlipHorizontal = GetBoolValue(Attribute(xfrm, "flipH") ?? "0");
            shape.FlipVertical = GetBoolValue(Attribute(xfrm, "flipV") ?? "0");
            XmlElement offset = Child(xfrm, "off"), extent = Child(xfrm, "ext");
            // Only group children take the offset, as margins inside the parent's child space; the
            // anchor places top-level shapes instead.
            if (shape is ChildShape && offset != null)
            {
                (shape as ChildShape).LeftMargin = Measure(offset.GetAttribute("x"), 12700);
                (shape as ChildShape).TopMargin = Measure(offset.GetAttribute("y"), 12700);
            }
            if (extent != null)
            {
                shape.Width = Measure(extent.GetAttribute("cx"), 12700);
                shape.Height = Measure(extent.GetAttribute("cy"), 12700);
            }
        }

        /// <summary>Reads a:custGeom paths (in path units) into Path2D commands.</summary>
        private static List<Path2D> ParseCustomGeometry(XmlElement custGeom)
        {
            List<Path2D> paths = new List<Path2D>();
            foreach (XmlElement element in Elements(Child(custGeom, "pathLst")))
            {
                Path2D path = new Path2D();
                // w and h are the path's own coordinate range, read unscaled, and the point values
                // below use the same units.
                path.Width = Measure(element.GetAttribute("w"), 1);
                path.Height = Measure(element.GetAttribute("h"), 1);
                // stroke defaults to on when absent. fill is on unless the attribute is exactly
                // "none", so an absent fill attribute also means filled.
                path.IsStroke = GetBoolValue(Attribute(element, "stroke") ?? "1");
                path.IsFill = Attribute(element, "fill") != "none";
                foreach (XmlElement command in Elements(element))
                {
                    List<double> values = new List<double>();
                    // arcTo carries its radii and angles as attributes, which are stored first in
                    // the order wR, hR, stAng, swAng.
                    if (command.LocalName == "arcTo")
                    {
                        foreach (string name in new string[] { "wR", "hR", "stAng", "swAng" })
                            values.Add(Measure(command.GetAttribute(name), 1));
                    }
                    // Each pt child adds its x and then its y, so a cubicBezTo with three points
                    // yields six values and close yields none.
                    foreach (XmlElement point in Elements(command))
                    {
                        values.Add(Measure(point.GetAttribute("x"), 1));
                        values.Add(Measure(point.GetAttribute("y"), 1));
                    }
                    Path2DCommandType type;
                    switch (command.LocalName)
                    {
                        case "moveTo": type = Path2DCommandType.MoveTo; break;
                        case "lnTo": type = Path2DCommandType.LineTo; break;
                        case "arcTo": type = Path2DCommandType.ArcTo; break;
                        case "quadBezTo": type = Path2DCommandType.QuadBezTo; break;
                        case "cubicBezTo": type = Path2DCommandType.CubicBezTo; break;
                        case "close": type = Path2DCommandType.Close; break;
                        // Unknown command elements are dropped without adding a command.
                        default: continue;
                    }
                    path.Commands.Add(new Path2DCommand(type, values.ToArray()));
                }
                paths.Add(path);
            }
            // An empty list is returned as null, which is also the result when custGeom is null or
            // has no pathLst.
            return paths.Count > 0 ? paths : null;
        }

        /// <summary>DrawingML preset names (with their AutoShapeType names) that differ from the member names other than by case.</summary>
        private static readonly string[] s_presetNames = ("rect Rectangle roundRect RoundedRectangle ellipse Oval lineInv Line straightConnector1 StraightConnector bentConnector3 ElbowConnector curvedConnector3 CurvedConnector "
            + "triangle IsoscelesTriangle rtTriangle RightTriangle pentagon RegularPentagon homePlate Pentagon plus Cross round1Rect RoundSingleCornerRectangle round2SameRect RoundSameSideCornerRectangle "
            + "round2DiagRect RoundDiagonalCornerRectangle snip1Rect SnipSingleCornerRectangle snip2SameRect SnipSameSideCornerRectangle snip2DiagRect SnipDiagonalCornerRectangle snipRoundRect SnipAndRoundSingleCornerRectangle "
            + "wedgeRectCallout RectangularCallout wedgeRoundRectCallout RoundedRectangularCallout wedgeEllipseCallout OvalCallout ribbon DownRibbon ribbon2 UpRibbon ellipseRibbon CurvedDownRibbon ellipseRibbon2 CurvedUpRibbon "
            + "irregularSeal1 Explosion1 irregularSeal2 Explosion2 bracketPair DoubleBracket bracePair DoubleBrace corner L_Shape diagStripe DiagonalStripe noSmoking NoSymbol mathDivide MathDivision flowChartPunchedCard FlowChartCard "
            + "flowChartMagneticTape FlowChartSequentialAccessStorage flowChartMagneticDrum FlowChartDirectAccessStorage flowChartOnlineStorage FlowChartStoredData callout1 LineCallout1NoBorder callout2 LineCallout2NoBorder "
            + "callout3 LineCallout3NoBorder borderCallout1 LineCallout1 borderCallout2 LineCallout2 borderCallout3 LineCallout3 accentCallout1 LineCallout1AccentBar accentCallout2 LineCallout2AccentBar accentCallout3 LineCallout3AccentBar "
            + "accentBorderCallout1 LineCallout1BorderAndAccentBar accentBorderCallout2 LineCallout2BorderAndAccentBar accentBorderCallout3 LineCallout3BorderAndAccentBar").Split(' ');

        /// <summary>
        /// Entries in s_presetNames sit in pairs. A match at an even index takes the next entry as
        /// the enum name, so "rtTriangle" becomes RightTriangle. A match at an odd index is an enum
        /// name rather than a preset, so it is not used as a pair. An empty preset is a Rectangle.
        /// </summary>
        private static AutoShapeType GetAutoShapeType(string preset)
        {
            if (string.IsNullOrEmpty(preset))
                return AutoShapeType.Rectangle;
            int index = Array.IndexOf(s_presetNames, preset);
            // Presets that begin with star get "Point" appended, so "star5" is tried as
            // "star5Point"; other presets without a pair are tried as they are. The parse ignores
            // case and gives Unknown when no member matches.
            string name = index >= 0 && index % 2 == 0 ? s_presetNames[index + 1] : preset.StartsWith("star") ? preset + "Point" : preset;
            AutoShapeType type;
            return Enum.TryParse(name, true, out type) ? type : AutoShapeType.Unknown;
        }

        /// <summary>Reads a:bodyPr: insets, anchoring, text direction, wrapping and autofit.</summary>
        private static void ParseBodyProperties(XmlElement bodyPr, TextFrame textFrame)
        {
            // A missing bodyPr leaves the text frame unchanged. Insets are set only when their
            // attribute is present, so absent ones keep the frame's existing values.
            if (bodyPr == null || textFrame == null)
                return;
            InternalMargin margin = textFrame.InternalMargin;
            if (bodyPr.HasAttribute("lIns")) margin.Left = Measure(bodyPr.GetAttribute("lIns"), 12700);
            if (bodyPr.HasAttribute("tIns")) margin.Top = Measure(bodyPr.GetAttribute("tIns"), 12700);
            if (bodyPr.HasAttribute("rIns")) margin.Right = Measure(bodyPr.GetAttribute("rIns"), 12700);
            if (bodyPr.HasAttribute("bIns")) margin.Bottom = Measure(bodyPr.GetAttribute("bIns"), 12700);
            string anchor = bodyPr.GetAttribute("anchor"), vert = bodyPr.GetAttribute("vert");
            // anchor "ctr" maps to Middle and "b" to Bottom. Every other value, including an
            // absent one, is Top.
            textFrame.TextVerticalAlignment = anchor == "ctr" ? VerticalAlignment.Middle : anchor == "b" ? VerticalAlignment.Bottom : VerticalAlignment.Top;
            // vert and eaVert both give top to bottom and vert270 gives bottom to top. Any other
            // value is horizontal.
            textFrame.TextDirection = vert == "vert" || vert == "eaVert" ? TextDirection.VerticalTopToBottom : vert == "vert270" ? TextDirection.VerticalBottomToTop : TextDirection.Horizontal;
            textFrame.NoWrap = bodyPr.GetAttribute("wrap") == "none";
            textFrame.Upright = GetBoolValue(Attribute(bodyPr, "upright") ?? "0");
            // Each autofit flag shows only whether its element is present, so when none of the
            // three is present all stay false.
            textFrame.ShapeAutoFit = Child(bodyPr, "spAutoFit") != null;
            textFrame.NoAutoFit = Child(bodyPr, "noAutofit") != null;
            textFrame.NormalAutoFit = Child(bodyPr, "normAutofit") != null;
        }

        #endregion

        #region Fill, line, colour

        /// <summary>Reads the fill of an spPr; without one, the style's fillRef colour fills the shape.</summary>
        private void ParseFill(XmlElement spPr, FillFormat fill, XmlElement fillRef)
        {
            // Only the first recognised fill element counts, because each case returns. Other spPr
            // children, such as xfrm or prstGeom, fall through the switch.
            foreach (XmlElement element in Elements(spPr))
            {
                switch (element.LocalName)
                {
                    case "noFill":
                        fill.Fill = false;
                        return;
                    case "solidFill":
                        fill.FillType = FillType.FillSolid;
                        // The solid colour is the first child element of solidFill, with its
                        // modifiers applied by GetDrawingColor.
                        SetFillColor(fill, FirstElement(element, null));
                        return;
                    case "gradFill":
                        fill.FillType = FillType.FillGradient;
                        fill.GradientFill = new GradientFill();
                        foreach (XmlElement stop in Elements(Child(element, "gsLst")))
                        {
                            GradientStop gradientStop = new GradientStop();
                            // gs pos is in thousandths of a percent, so pos="50000" places the
                            // stop at 50.
                            gradientStop.Position = Measure(stop.GetAttribute("pos"), 1000);
                            gradientStop.Color = GetDrawingColor(FirstElement(stop, null));
                            fill.GradientFill.GradientStops.Add(gradientStop);
                        }
                        // lin ang uses 60000ths of a degree, as rotation does. The first stop's
                        // colour also becomes the fill colour.
                        fill.GradientFill.Angle = Measure(Attribute(Child(element, "lin"), "ang"), 60000);
                        if (fill.GradientFill.GradientStops.Count > 0)
                            fill.Color = fill.GradientFill.GradientStops[0].Color;
                        return;
                    case "blipFill":
                        fill.FillType = FillType.FillPicture;
                        XmlElement blip = Child(element, "blip");
                        fill.ImageRecord = blip != null ? GetImage(CurrentRelations, blip.GetAttribute("embed", R)) : null;
                        return;
                    case "pattFill":
                        fill.FillType = FillType.FillPatterned;
                        fill.ForeColor = GetDrawingColor(FirstElement(Child(element, "fgClr"), null));
                        fill.Color = GetDrawingColor(FirstElement(Child(element, "bgClr"), null));
                        return;
                }
            }
            // With no explicit fill, a style fillRef with idx above 0 supplies the colour. An idx
            // of 0, or no fillRef, leaves the shape unfilled.
            if (fillRef != null && ToInt(fillRef.GetAttribute("idx")) > 0)
                SetFillColor(fill, FirstElement(fillRef, null));
            else
                fill.Fill = false;
        }

        /// <summary>
        /// Stores the colour fully opaque and moves its alpha into Transparency as a percentage, so
        /// alpha 128 gives (255-128)*100/255, about 49.8. An empty colour gives transparency 0 and
        /// still turns Fill on.
        /// </summary>
        private void SetFillColor(FillFormat fill, XmlElement colorElement)
        {
            Color color = GetDrawingColor(colorElement);
            fill.Color = Color.FromArgb(255, color);
            fill.Transparency = color.IsEmpty ? 0 : (255 - color.A) * 100f / 255;
            fill.Fill = true;
        }

        /// <summary>Reads a:ln (width, colour, dash, arrows); without one, the style's lnRef gives colour and width.</summary>
        private void ParseLine(XmlElement ln, LineFormat line, XmlElement lnRef)
        {
            // The style's lnRef sets the starting line. idx is 1-based into the theme line widths,
            // so idx="2" takes m_themeLineWidths[1], and an idx past the end falls back to 0.75.
            // Without lnRef, or with idx 0, the line starts off, and only a fill inside ln turns
            // it on.
            if (lnRef != null && ToInt(lnRef.GetAttribute("idx")) > 0)
            {
                line.Line = true;
                line.Color = GetDrawingColor(FirstElement(lnRef, null));
                int index = ToInt(lnRef.GetAttribute("idx")) - 1;
                line.Weight = index < m_themeLineWidths.Count ? m_themeLineWidths[index] : 0.75f;
            }
            else
                line.Line = false;
            if (ln == null)
                return;
            // An explicit width in EMUs replaces the theme width; for example, w="12700" is 1
            // point.
            if (ln.HasAttribute("w"))
                line.Weight = Measure(ln.GetAttribute("w"), 12700);
            // Children are applied in document order, so a later element replaces an earlier one
            // for the same setting.
            foreach (XmlElement element in Elements(ln))
            {
                switch (element.LocalName)
                {
                    case "noFill": line.Line = false; break;
                    case "solidFill":
                        line.Line = true;
                        line.Color = GetDrawingColor(FirstElement(element, null));
                        line.LineFormatType = LineFormatType.Solid;
                        break;
                    case "gradFill":
                        line.Line = true;
                        line.LineFormatType = LineFormatType.Gradient;
                        // A gradient line takes the colour of its first gradient stop, or Empty
                        // when there is none.
                        line.Color = GetDrawingColor(Descendant(element, "gs") != null ? FirstElement(Descendant(element, "gs"), null) : null);
                        break;
                    case "prstDash":
                        // Each sys dash shares the LineDashing of its plain form, sysDashDotDot
                        // shares DashDotDot with lgDashDotDot, and any unlisted value becomes
                        // Solid.
                        string dash = element.GetAttribute("val");
                        line.DashStyle = dash == "dot" || dash == "sysDot" ? LineDashing.Dot : dash == "dash" || dash == "sysDash" ? LineDashing.Dash : dash == "lgDash" ? LineDashing.LongDashGEL
                            : dash == "dashDot" || dash == "sysDashDot" ? LineDashing.DashDot : dash == "lgDashDot" ? LineDashing.LongDashDotGEL : dash == "lgDashDotDot" || dash == "sysDashDotDot" ? LineDashing.DashDotDot : LineDashing.Solid;
                        break;
                    case "round": line.LineJoin = ReaderWriter.DataStreamParser.Escher.LineJoin.Round; break;
                    case "bevel": line.LineJoin = ReaderWriter.DataStreamParser.Escher.LineJoin.Bevel; break;
                    case "miter": line.LineJoin = ReaderWriter.DataStreamParser.Escher.LineJoin.Miter; break;
                    case "headEnd":
                    case "tailEnd":
                        // A missing type or type "none" gives no arrowhead, "arrow" gives the open
                        // style, and every other type becomes a triangle.
                        ArrowheadStyle arrow = element.GetAttribute("type") == "none" || !element.HasAttribute("type") ? ArrowheadStyle.ArrowheadNone : element.GetAttribute("type") == "arrow" ? ArrowheadStyle.ArrowheadOpen : ArrowheadStyle.ArrowheadTriangle;
                        if (element.LocalName == "headEnd")
                            line.BeginArrowheadStyle = arrow;
                        else
                            line.EndArrowheadStyle = arrow;
                        break;
                }
            }
            // Only a double compound line is mapped; other cmpd values leave Style as it was.
            string compound = ln.GetAttribute("cmpd");
            if (compound == "dbl")
                line.Style = LineStyle.ThinThin;
        }

        /// <summary>A DrawingML colour element (srgbClr, schemeClr, sysClr, prstClr, scrgbClr) with its modifiers.</summary>
        private Color GetDrawingColor(XmlElement element)
        {
            if (element == null)
                return Color.Empty;
            Color color = Color.Empty;
            string val = element.GetAttribute("val");
            switch (element.LocalName)
            {
                // sysClr takes its colour from the RGB stored in lastClr, not from the system
                // colour name.
                case "srgbClr": color = GetColorValue(val); break;
                case "sysClr": color = GetColorValue(element.GetAttribute("lastClr")); break;
                case "prstClr": color = Color.FromName(val); break;
                // scrgbClr components are in thousandths of a percent. Dividing by 100000/255
                // scales 100000 to 255 and Min clamps anything above that, so r="50000" gives 127
                // after truncation.
                case "scrgbClr": color = Color.FromArgb((int)Math.Min(255, Measure(element.GetAttribute("r"), 100000f / 255)), (int)Math.Min(255, Measure(element.GetAttribute("g"), 100000f / 255)), (int)Math.Min(255, Measure(element.GetAttribute("b"), 100000f / 255))); break;
                case "schemeClr":
                    // Text and background aliases map to the theme's dark and light entries before
                    // the lookup: tx1 to dk1, bg1 to lt1, tx2 to dk2, bg2 to lt2. A name missing
                    // from the theme leaves the colour empty.
                    string name = val == "tx1" ? "dk1" : val == "bg1" ? "lt1" : val == "tx2" ? "dk2" : val == "bg2" ? "lt2" : val;
                    m_doc.Themes.SchemeColor.TryGetValue(name, out color);
                    break;
            }
            // An unresolved colour is returned without its modifiers.
            if (color.IsEmpty)
                return color;
            float r = color.R, g = color.G, b = color.B, alpha = 255;
            // Modifiers are applied one after another in document order to the running r, g and b,
            // each value scaled so that 100000 means 1.
            foreach (XmlElement modifier in Elements(element))
            {
                float value = Measure(modifier.GetAttribute("val"), 100000);
                switch (modifier.LocalName)
                {
                    // Luminance changes go through HSL. lumMod multiplies lightness and lumOff
                    // adds to it, the result is clamped to 0..1, and FromHsl converts back. For
                    // example, lumMod 75000 on lightness 0.8 gives 0.6.
                    case "lumMod":
                    case "lumOff":
                        Color current = Color.FromArgb((int)r, (int)g, (int)b);
                        float h = current.GetHue(), s = current.GetSaturation(), l = current.GetBrightness();
                        l = Math.Max(0, Math.Min(1, modifier.LocalName == "lumMod" ? l * value : l + value));
                        Color changed = FromHsl(h, s, l);
                        r = changed.R;
                        g = changed.G;
                        b = changed.B;
                        break;
                    case "shade":
                        // shade darkens by scaling each channel, so shade 50000 halves them.
                        r *= value;
                        g *= value;
                        b *= value;
                        break;
                    case "tint":
                        // tint blends toward white: with tint 40000, a channel of 0 becomes 0*0.4
                        // + 255*0.6 = 153.
                        r = r * value + 255 * (1 - value);
                        g = g * value + 255 * (1 - value);
                        b = b * value + 255 * (1 - value);
                        break;
                    // alpha sets the opacity outright from its fraction; 50000 gives 127.5, which
                    // is rounded to 128 at the end.
                    case "alpha": alpha = 255 * value; break;
                }
            }
            // Channels are rounded, not truncated, when the result is built.
            return Color.FromArgb((int)Math.Round(alpha), (int)Math.Round(r), (int)Math.Round(g), (int)Math.Round(b));
        }

        /// <summary>
        /// Converts a hue in degrees, as given by Color.GetHue, plus saturation and lightness in
        /// 0..1, to RGB. For hue 0, saturation 1 and lightness 0.5, q is 1 and p is 0. Red uses
        /// t=1/3 and gets q, green uses t=0 and gets p, and blue uses t=-1/3, wrapped to 2/3, and
        /// gets p, so the result is (255, 0, 0).
        /// </summary>
        private static Color FromHsl(float hue, float saturation, float lightness)
        {
            float q = lightness < 0.5f ? lightness * (1 + saturation) : lightness + saturation - lightness * saturation, p = 2 * lightness - q;
            float[] rgb = new float[3];
            for (int i = 0; i < 3; i++)
            {
                // Each channel is offset by a third of the hue circle (red +1/3, green 0, blue
                // -1/3) and then wrapped into 0..1.
                float t = hue / 360f + (1 - i) / 3f;
                t = t < 0 ? t + 1 : t > 1 ? t - 1 : t;
                rgb[i] = t < 1 / 6f ? p + (q - p) * 6 * t : t < 0.5f ? q : t < 2 / 3f ? p + (q - p) * (2 / 3f - t) * 6 : p;
            }
            return Color.FromArgb((int)Math.Round(rgb[0] * 255), (int)Math.Round(rgb[1] * 255), (int)Math.Round(rgb[2] * 255));
        }

        #endregion

        #region DOM helpers

        /// <summary>
        /// The stream is rewound before loading and again after, so it can be loaded again later or
        /// handed to another reader from its start.
        /// </summary>
        private static XmlElement LoadElement(Stream stream)
        {
            XmlDocument document = new XmlDocument();
            stream.Position = 0;
            document.Load(UtilityMethods.CreateReader(stream));
            stream.Position = 0;
            return document.DocumentElement;
        }

        /// <summary>
        /// Lazily yields only element children, skipping text, whitespace and comment nodes. A null
        /// parent yields nothing, which lets lookup chains in this class tolerate missing elements.
        /// </summary>
        private static IEnumerable<XmlElement> Elements(XmlElement parent)
        {
            if (parent == null)
                yield break;
            foreach (XmlNode node in parent.ChildNodes)
            {
                if (node is XmlElement)
                    yield return (XmlElement)node;
            }
        }

        /// <summary>The first child element (with the local name when given), or null.</summary>
        private static XmlElement FirstElement(XmlElement parent, string localName)
        {
            foreach (XmlElement element in Elements(parent))
            {
                // Matching is by local name only, so an element with the right name is found
                // whatever its namespace prefix.
                if (localName == null || element.LocalName == localName)
                    return element;
            }
            return null;
        }

        /// <summary>
        /// Same as FirstElement with a name: returns the first direct child with that local name.
        /// </summary>
        private static XmlElement Child(XmlElement parent, string localName)
        {
            return FirstElement(parent, localName);
        }

        /// <summary>The first descendant with the local name (or the first child element when null).</summary>
        private static XmlElement Descendant(XmlElement parent, string localName)
        {
            // The parent itself is never tested, only what lies below it.
            if (parent == null)
                return null;
            if (localName == null)
                return FirstElement(parent, null);
            // Searches depth first: each child is checked and then searched before its next
            // sibling, so the first match in document order wins.
            foreach (XmlElement element in Elements(parent))
            {
                XmlElement found = element.LocalName == localName ? element : Descendant(element, localName);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>The attribute with the local name in any namespace, or null when absent.</summary>
        private static string Attribute(XmlElement element, string localName)
        {
            // XmlElement.GetAttribute returns an empty string for a missing attribute, but this
            // returns null, so callers can apply the schema default with ?? only when the
            // attribute is absent.
            if (element == null)
                return null;
            foreach (XmlAttribute attribute in element.Attributes)
            {
                // The first attribute with the local name wins, whatever its namespace.
                if (attribute.LocalName == localName)
                    return attribute.Value;
            }
            return null;
        }

        #endregion
    }
}
