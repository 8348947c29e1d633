/*
 * Tests model objects for pictures, shapes, group shapes, XML data bindings and content-type
 * metadata without laying out a document. The picture tests build PNG bytes with Png and check how
 * pixel size, resolution, set size and scale percentages derive from one another. The shape tests
 * check the text area inside an oval and the default text margins. They then check how flips and
 * rotation pass from nested groups down to a child. The last two tests parse small XML documents
 * to check reading and writing a bound node and pairing schema fields with their values.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;
using Syncfusion.DocIO.DLS;
using Xunit;

namespace docToPDF.Tests.Model
{
    public class ShapeModelTests
    {
        /// <summary>
        /// The resolution is stored in the PNG, so w pixels at dpi give w / dpi inches; for
        /// example, 96 pixels at 96 dpi is one inch.
        /// </summary>
        private static byte[] Png(int w, int h, float dpi)
        {
            using (Bitmap bmp = new Bitmap(w, h))
            using (MemoryStream ms = new MemoryStream())
            {
                bmp.SetResolution(dpi, dpi);
                bmp.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        [Fact]
        public void PictureSizeComesFromImageAndScale()
        {
            WPicture pic = new WPicture(new WordDocument()) { ImageBytes = Png(96, 48, 96) };
            // 96 by 48 pixels at 96 dpi is 1 by 0.5 inch, which is 72 by 36 points.
            Assert.Equal(new SizeF(72, 36), pic.Size);
            Assert.Equal(72f, pic.Width);
            pic.Width = 144;
            // 144 points is twice the natural width of 72, so the width scale is 200 percent.
            Assert.Equal(200f, pic.WidthScale);
            pic.HeightScale = 50;
            // 50 percent of the natural 36-point height is 18.
            Assert.Equal(18f, pic.Height);
        }

        [Fact]
        public void UnreadableImageGivesPlaceholderAndKeepsSetSize()
        {
            // Three bytes do not form a valid image.
            WPicture pic = new WPicture(new WordDocument()) { ImageBytes = new byte[] { 1, 2, 3 }, Width = 30, Height = 20 };
            // Unreadable bytes still yield a non-null image.
            using (Image img = pic.GetImage(pic.ImageBytes, false))
                Assert.NotNull(img);
            // Null bytes yield null.
            Assert.Null(pic.GetImage(null, false));
            // The set size is kept, and the scale stays at 100 percent instead of being derived
            // from the unreadable image.
            Assert.Equal(100f, pic.WidthScale);
            Assert.Equal(20f, pic.Height);
        }

        [Theory]
        [InlineData("InFrontOfText", true, "Behind")]
        [InlineData("Behind", false, "InFrontOfText")]
        [InlineData("Square", true, "Square")]
        public void NoWrapPictureFollowsBelowTextFlag(string style, bool below, string expected)
        {
            WPicture pic = new WPicture(new WordDocument()) { IsBelowText = below };
            pic.TextWrappingStyle = (TextWrappingStyle)System.Enum.Parse(typeof(TextWrappingStyle), style);
            // InFrontOfText and Behind are each switched to match IsBelowText, while other styles
            // such as Square are left unchanged.
            pic.CheckTextWrappingStyle();
            Assert.Equal(expected, pic.TextWrappingStyle.ToString());
        }

        [Fact]
        public void TextOfOvalSitsInsideTheEllipseAndMargins()
        {
            Shape shape = new Shape(new WordDocument(), AutoShapeType.Oval);
            // The text area of an oval in a 100 by 100 box is the square inscribed in the circle.
            // Its side is 100 / √2 = 70.71 and its offset is (100 − 70.71) / 2 = 14.64.
            RectangleF r = shape.GetBoundsToLayoutShapeTextBody(shape.AutoShapeType, shape.ShapeGuide, new RectangleF(0, 0, 100, 100));
            Assert.Equal(14.64f, r.X, 1);
            Assert.Equal(70.71f, r.Width, 1);
            RectangleF rect = new RectangleF(0, 0, 100, 50);
            // The default internal margins remove 7.2 points at the left and right and 3.6 points
            // at the top and bottom: 100 − 14.4 = 85.6 and 50 − 7.2 = 42.8.
            shape.UpdateShapeBoundsToLayoutTextBody(ref rect, shape.TextFrame.InternalMargin, null);
            Assert.Equal(new RectangleF(7.2f, 3.6f, 85.6f, 42.8f), rect);
        }

        [Fact]
        public void ChildTakesFlipsOfItsGroupsAndMirrorsRotation()
        {
            WordDocument doc = new WordDocument();
            GroupShape group = new GroupShape(doc) { FlipHorizontal = true };
            ChildGroupShape inner = new ChildGroupShape(doc);
            ChildShape child = new ChildShape(doc) { Rotation = 30 };
            group.ChildShapes.Add(inner);
            inner.ChildShapes.Add(child);
            // The outer group's flip reaches the child through the inner group.
            Assert.True(child.FlipHorizantalToRender);
            Assert.False(child.FlipVerticalToRender);
            // A single horizontal flip mirrors the 30-degree rotation to 360 − 30 = 330.
            Assert.Equal(330f, child.RotationToRender);
            // The owner group shape is the outermost group, not the inner one.
            Assert.Same(group, child.GetOwnerGroupShape());
            inner.FlipHorizontal = true;
            // Two horizontal flips cancel each other, which restores the rotation to 30.
            Assert.False(child.FlipHorizantalToRender);
            Assert.Equal(30f, child.RotationToRender);
        }

        [Fact]
        public void MappingReadsAndUpdatesTheBoundNode()
        {
            XmlDocument xml = new XmlDocument();
            xml.LoadXml("<r:root xmlns:r='urn:t'><r:name>Ann</r:name></r:root>");
            // PrefixMapping binds ns0 to urn:t, so the XPath selects the r:name element.
            XmlMapping map = new XmlMapping(null) { XPath = "/ns0:root[1]/ns0:name[1]", PrefixMapping = "xmlns:ns0='urn:t'" };
            bool wordML = false, exists = false, docProp = false;
            // With no new value the mapped text is read, and exists is set.
            Assert.Equal("Ann", map.GetOrUpdateMappedValue(null, null, xml.DocumentElement, null, ref wordML, ref exists, ref docProp));
            Assert.True(exists);
            // Passing a value writes it to the node and returns it.
            Assert.Equal("Bob", map.GetOrUpdateMappedValue(null, null, xml.DocumentElement, "Bob", ref wordML, ref exists, ref docProp));
            map.XPath = "/ns1:coreProperties[1]/ns0:title[1]";
            // A coreProperties path is treated as a document property: it returns an empty string,
            // sets docProp and clears exists.
            Assert.Equal(string.Empty, map.GetOrUpdateMappedValue(null, null, xml.DocumentElement, null, ref wordML, ref exists, ref docProp));
            Assert.True(docProp);
            Assert.False(exists);
        }

        [Fact]
        public void MetaPropertiesPairSchemaFieldsWithTheirValues()
        {
            XmlDocument schema = new XmlDocument(), values = new XmlDocument();
            schema.LoadXml("<ct:contentTypeSchema xmlns:ct='urn:ct' xmlns:xsd='http://www.w3.org/2001/XMLSchema' xmlns:ma='http://schemas.microsoft.com/office/2006/metadata/properties/metaAttributes'>"
                + "<xsd:schema><xsd:element name='Owner' ma:displayName='Doc Owner'/><xsd:element name='properties'/></xsd:schema></ct:contentTypeSchema>");
            values.LoadXml("<p:properties xmlns:p='urn:p'><documentManagement><Owner xmlns='urn:x'>Ann</Owner></documentManagement></p:properties>");
            // The schema lists Owner and properties, but only Owner yields an entry. Its display
            // name comes from ma:displayName, and its value comes from the Owner element even
            // though that element sits in the urn:x namespace.
            var list = new MetaProperty().ParseMetaProperty(schema.DocumentElement, values);
            Assert.Single(list);
            Assert.Equal("Doc Owner", list[0].DisplayName);
            Assert.Equal("Ann", list[0].Value);
        }
    }
}
