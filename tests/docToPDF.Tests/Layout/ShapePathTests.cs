/*
 * Tests ShapePath, which turns a shape's bounds and optional adjustment values into PDF or GDI+
 * paths. Every test uses the same fixed 200 by 100 box at (10, 20). Each test builds a fresh
 * ShapePath through Make and reads its points. It compares them with coordinates worked out from
 * the box, using Extent for the overall bounds and Near for single points.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.Rendering;
using Syncfusion.Pdf.Graphics;
using Xunit;

namespace docToPDF.Tests.Layout
{
    public class ShapePathTests
    {
        /// <summary>
        /// Left 10, top 20, right 210, bottom 120 and centre (110, 70); every expected coordinate
        /// below is derived from these.
        /// </summary>
        private static readonly RectangleF Box = new RectangleF(10, 20, 200, 100);

        /// <summary>
        /// With a name, the guide dictionary maps it to "val " plus the number, so Make("adj", "0")
        /// gives { adj: "val 0" }. Without a name the dictionary is null, and the first
        /// rounded-rectangle assertion shows the resulting default.
        /// </summary>
        private static ShapePath Make(string name = null, string value = null) => new ShapePath(Box, name == null ? null : new Dictionary<string, string> { { name, "val " + value } });

        private static RectangleF Extent(PointF[] p) => RectangleF.FromLTRB(p.Min(q => q.X), p.Min(q => q.Y), p.Max(q => q.X), p.Max(q => q.Y));

        /// <summary>
        /// Both axes must agree within 0.01, and a failure message shows the expected and actual
        /// points.
        /// </summary>
        private static void Near(PointF expected, PointF actual) => Assert.True(Math.Abs(expected.X - actual.X) < 0.01 && Math.Abs(expected.Y - actual.Y) < 0.01, expected + " != " + actual);

        [Fact]
        public void RoundedRectangleFillsBoundsAndAdjustMovesCorner()
        {
            PdfPath path = Make().GetRoundedRectanglePath();
            Assert.Equal(Box, Extent(path.PathPoints));
            // The default corner is 0.16667 of the 100-point short side, so the path starts 16.667
            // below the top-left corner.
            Near(new PointF(10, 20 + 100 * 0.16667f), path.PathPoints[0]);
            Near(new PointF(10, 20), Make("adj", "0").GetRoundedRectanglePath().PathPoints[0]);
            // The expected start of 70 is 20 plus half the 100-point height, so adj 90000 is
            // expected to give 50 rather than 90.
            Near(new PointF(10, 70), Make("adj", "90000").GetRoundedRectanglePath().PathPoints[0]);
        }

        [Theory]
        [InlineData("Right", 210, 70)]
        [InlineData("Left", 10, 70)]
        [InlineData("Down", 110, 120)]
        [InlineData("Up", 110, 20)]
        public void ArrowTipIsAtTheEdgeMiddle(string kind, float x, float y)
        {
            // The arrow builders are non-public instance methods, so they are found by name
            // through reflection. For example, "Down" calls GetDownArrowPath, whose tip must be at
            // the bottom centre (110, 120).
            PdfPath path = (PdfPath)typeof(ShapePath).GetMethod("Get" + kind + "ArrowPath", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(Make(), null);
            Assert.Equal(Box, Extent(path.PathPoints));
            Assert.Contains(path.PathPoints, p => Math.Abs(p.X - x) < 0.01 && Math.Abs(p.Y - y) < 0.01);
        }

        [Fact]
        public void ArcsStayOnTheEllipse()
        {
            PdfPath path = Make().GetFlowChartConnectorPath();
            // Stepping by 3 visits the start point and the end of each cubic Bézier segment, which
            // are the on-curve points; the control points between them lie off the ellipse.
            for (int i = 0; i < path.PointCount; i += 3)
            {
                PointF p = path.PathPoints[i];
                // Ellipse equation for centre (110, 70) with radii 100 and 50; each point must
                // give 1 within 0.001.
                Assert.InRange(Math.Pow((p.X - 110) / 100, 2) + Math.Pow((p.Y - 70) / 50, 2), 0.999, 1.001);
            }
            // 0x80 is the close-subpath flag of GDI+ path point types, so the last point must
            // close the figure.
            Assert.Equal(0x80, path.PathTypes.Last() & 0x80);
        }

        [Fact]
        public void CustomGeometryArcIsDrawnInPathSpace()
        {
            Path2D path2D = new Path2D { Width = 100, Height = 100 };
            path2D.Commands.Add(new Path2DCommand(Path2DCommandType.MoveTo, 100, 50));
            // The arc starts at angle 0 from (100, 50) and swings 2700000 sixty-thousandths of a
            // degree, which is 45 degrees, on a radius-50 circle.
            path2D.Commands.Add(new Path2DCommand(Path2DCommandType.ArcTo, 50, 50, 0, 2700000));
            Shape shape = new Shape(new WordDocument()) { Path2DList = new List<Path2D> { path2D } };
            PdfPath path = Make().GetCustomGeomentryPath(Box, new PdfPath(), shape);
            // The arc ends at 50 + 50·cos 45° = 85.355 on both axes in the 100 by 100 path space.
            // Scaling to the 200 by 100 box doubles X and keeps Y, and then the box origin (10,
            // 20) is added.
            Near(new PointF(10 + 2 * 85.355f, 20 + 85.355f), path.PathPoints.Last());
        }

        [Fact]
        public void StrokeOnlyLinesAreTracedBackAndVmlPointsFitTheBounds()
        {
            PointF[] points = Make().GetFlowChartOrPath().PathPoints;
            // The top centre is expected four points from the end, and the left centre as the very
            // last point.
            Near(new PointF(110, 20), points[points.Length - 4]);
            Near(new PointF(10, 70), points[points.Length - 1]);
            // VML coordinates run from 0 to 21600, so 21600 maps to the far edge and 10800 to the
            // middle; (10800, 21600) becomes (110, 120).
            GraphicsPath vml = Make().GetVMLCustomShapePath(new List<PointF> { new PointF(0, 0), new PointF(21600, 0), new PointF(10800, 21600) });
            Assert.Equal(new[] { new PointF(10, 20), new PointF(210, 20), new PointF(110, 120) }, vml.PathPoints);
            // An empty point list yields an empty path, and the returned GraphicsPath is cast to
            // PdfPath.
            Assert.Equal(0, ((PdfPath)Make().GetVMLCustomShapePath(new List<PointF>())).PointCount);
        }

        [Fact]
        public void DegenerateBoundsGiveAnEmptyPath()
        {
            // A box of zero width gives a moon path with no points.
            Assert.Equal(0, new ShapePath(new RectangleF(0, 0, 0, 50), null).GetMoonPath().PointCount);
        }
    }
}
