/*
 * Builds the PDF outline for a Word auto shape by switching on its AutoShapeType. Rectangles,
 * ovals, right triangles, diamonds and horizontal rules are built directly from the bounds. Most
 * other types are handed to a ShapePath built from the bounds and the shape's guide values. Lines
 * and straight connectors may get arrow heads through DrawArrowHead. Smiley face, arc and
 * horizontal scroll consist of several paths, which are filled and stroked on PDFGraphics right
 * here. Types that break out of the switch, or are not matched, fall through to VML path points or
 * Path2DList custom geometry; otherwise the path built so far is returned, which may be empty.
 */
#region Namespaces
using Syncfusion.Compression.Zip;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.DLS.Convertors;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.DocIO.Rendering;
using Syncfusion.DocToPdfConverter.Rendering;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using System.Drawing;
#endregion

namespace Syncfusion.DocToPdfConverter.Rendering
{
    internal partial class PDFDrawingContext : DocumentLayouter
    {
		/// <summary>
		/// The pen is passed by ref so the line branch can adjust its width and put it back before
		/// returning. For smiley face, arc and horizontal scroll the drawing happens here as a side
		/// effect. Those cases return the still-empty shapePath unless the VML or custom-geometry
		/// fallback below applies.
		/// </summary>
		private PdfPath GetGraphicsPath(Shape shape, RectangleF bounds, ref PdfPen pen)
		{
			// Created up front for every type, even the ones built inline. Its path methods read
			// the adjustment values from shape.ShapeGuide, so the same bounds can give different
			// outlines for different guide values.
			ShapePath shapeRender = new ShapePath(bounds, shape.ShapeGuide);
			// Starts empty. Inline cases add to it, DrawArrowHead may replace it, and it is the
			// final return value when nothing else produces a path.
			PdfPath shapePath = new PdfPath();
			switch (shape.AutoShapeType)
			{
				case AutoShapeType.Rectangle:
				case AutoShapeType.FlowChartProcess:
					// FlowChartProcess shares the rectangle branch, so its outline is exactly the
					// bounds with no guide values involved.
					shapePath.AddRectangle(bounds);
					return shapePath;
				case AutoShapeType.RoundedRectangle:
					return shapeRender.GetRoundedRectanglePath();
				case AutoShapeType.SnipSingleCornerRectangle:
					return shapeRender.GetSnipSingleCornerRectanglePath();
				case AutoShapeType.SnipSameSideCornerRectangle:
					return shapeRender.GetSnipSameSideCornerRectanglePath();
				case AutoShapeType.SnipDiagonalCornerRectangle:
					return shapeRender.GetSnipDiagonalCornerRectanglePath();
				case AutoShapeType.SnipAndRoundSingleCornerRectangle:
					return shapeRender.GetSnipAndRoundSingleCornerRectanglePath();
				case AutoShapeType.RoundSingleCornerRectangle:
					return shapeRender.GetRoundSingleCornerRectanglePath();
				case AutoShapeType.RoundSameSideCornerRectangle:
					return shapeRender.GetRoundSameSideCornerRectanglePath();
				case AutoShapeType.RoundDiagonalCornerRectangle:
					return shapeRender.GetRoundDiagonalCornerRectanglePath();
				case AutoShapeType.Line:
				case AutoShapeType.StraightConnector:
					// A horizontal rule stored as a line or connector is returned as a rectangle
					// covering its bounds rather than as a stroked segment.
					if (shape.IsHorizontalRule)
					{
						shapePath.AddRectangle(bounds);
						return shapePath;
					}
					else
					{
						// The original width is saved so it can be restored after the arrow-head
						// step. PdfPen is a reference type, so the temporary change is visible to
						// every holder of this pen.
						float linewidth = pen.Width;
						// A width below 1 is raised to 1 while arrow heads are worked out. For
						// example, 0.25 becomes 1 for DrawArrowHead and goes back to 0.25 before
						// returning.
						if (pen.Width < 1)
							pen.Width = 1;
						bool isArrowHeadDrawn = false;
						// The two end points depend on the shape's horizontal and vertical flip
						// flags, so a flipped line runs across the bounds in the other direction.
						PointF[] linePoints = GetLinePointsBasedOnFlip(shape.FlipHorizontal, shape.FlipVertical, bounds);
						// DrawArrowHead may set isArrowHeadDrawn and may replace shapePath through
						// its ref parameters, using the same line points.
						DrawArrowHead(shape, pen, bounds, ref isArrowHeadDrawn, ref shapePath, linePoints);
						// When arrow heads were handled, the plain segment is not added again;
						// otherwise the path is just the straight line between the two points.
						if(!isArrowHeadDrawn)
							shapePath.AddLines(linePoints);
						// Restores the caller's width so the returned path is stroked with the
						// line's real thickness.
						pen.Width = linewidth;
						return shapePath;
					}
				case AutoShapeType.ElbowConnector:
					// Assigning to shapePath before returning gives the same result as returning
					// the ShapePath result directly.
					shapePath = shapeRender.GetBentConnectorPath();
					return shapePath;
				case AutoShapeType.BentConnector2:
					return shapeRender.GetBendConnector2Path();
				case AutoShapeType.BentConnector4:
					return shapeRender.GetBentConnector4Path();
				case AutoShapeType.BentConnector5:
					return shapeRender.GetBentConnector5Path();
				case AutoShapeType.CurvedConnector:
					return shapeRender.GetCurvedConnectorPath();
				case AutoShapeType.CurvedConnector2:
					return shapeRender.GetCurvedConnector2Path();
				case AutoShapeType.CurvedConnector4:
					return shapeRender.GetCurvedConnector4Path();
				case AutoShapeType.CurvedConnector5:
					return shapeRender.GetCurvedConnector5Path();
				case AutoShapeType.Oval:
					shapePath.AddEllipse(bounds);
					return shapePath;
				case AutoShapeType.RightTriangle:
					// Vertices are bottom-left, top-left and bottom-right, so the right angle sits
					// at the bottom-left corner. For bounds (0,0,100,50) the points are (0,50),
					// (0,0) and (100,50).
					PointF[] ExternapoPoints = new PointF[3];
					ExternapoPoints[0] = new PointF(bounds.X, bounds.Bottom);
					ExternapoPoints[1] = new PointF(bounds.X, bounds.Y);
					ExternapoPoints[2] = new PointF(bounds.Right, bounds.Bottom);
					shapePath.AddLines(ExternapoPoints);
					// Closing the figure adds the hypotenuse from (Right, Bottom) back to (X,
					// Bottom) so the triangle can be filled.
					shapePath.CloseFigure();
					return shapePath;
				case AutoShapeType.IsoscelesTriangle:
					return shapeRender.GetTrianglePath();
				case AutoShapeType.Parallelogram:
				case AutoShapeType.FlowChartData:
					return shapeRender.GetParallelogramPath();
				case AutoShapeType.Trapezoid:
					// For a shape flagged as a 2007 shape the trapezoid reuses the flowchart
					// manual operation outline; otherwise ShapePath's own trapezoid geometry is
					// used.
					if (shape.Is2007Shape)
						return shapeRender.GetFlowChartManualOperationPath();
					else
						return shapeRender.GetTrapezoidPath();
				case AutoShapeType.Diamond:
				case AutoShapeType.FlowChartDecision:
					// Vertices lie at the midpoints of the four edges. For bounds (0,0,100,50)
					// they are (0,25), (50,0), (100,25) and (50,50).
					PointF[] DiamondPoints = new PointF[4];
					DiamondPoints[0] = new PointF(bounds.X, bounds.Y + bounds.Height / 2);
					DiamondPoints[1] = new PointF(bounds.X + bounds.Width / 2, bounds.Y);
					DiamondPoints[2] = new PointF(bounds.Right, bounds.Y + bounds.Height / 2);
					DiamondPoints[3] = new PointF(bounds.X + bounds.Width / 2, bounds.Bottom);
					shapePath.AddLines(DiamondPoints);
					shapePath.CloseFigure();
					// Unlike most cases this breaks instead of returning. A 2007 shape with VML
					// points therefore gets the VML path instead of this diamond, and the
					// custom-geometry branch receives this diamond path as input.
					break;
				case AutoShapeType.RegularPentagon:
					return shapeRender.GetRegularPentagonPath();
				case AutoShapeType.Hexagon:
					return shapeRender.GetHexagonPath();
				case AutoShapeType.Heptagon:
					return shapeRender.GetHeptagonPath();
				case AutoShapeType.Octagon:
					return shapeRender.GetOctagonPath();
				case AutoShapeType.Decagon:
					return shapeRender.GetDecagonPath();
				case AutoShapeType.Dodecagon:
					return shapeRender.GetDodecagonPath();
				case AutoShapeType.Pie:
					return shapeRender.GetPiePath();
				case AutoShapeType.Chord:
					return shapeRender.GetChordPath();
				case AutoShapeType.Teardrop:
					return shapeRender.GetTearDropPath();
				case AutoShapeType.Frame:
					return shapeRender.GetFramePath();
				case AutoShapeType.HalfFrame:
					return shapeRender.GetHalfFramePath();
				case AutoShapeType.L_Shape:
					return shapeRender.GetL_ShapePath();
				case AutoShapeType.DiagonalStripe:
					return shapeRender.GetDiagonalStripePath();
				case AutoShapeType.Cross:
					return shapeRender.GetCrossPath();
				case AutoShapeType.Plaque:
					return shapeRender.GetPlaquePath();
				case AutoShapeType.Can:
					return shapeRender.GetCanPath();
				case AutoShapeType.Cube:
					return shapeRender.GetCubePath();
				case AutoShapeType.Bevel:
					return shapeRender.GetBevelPath();
				case AutoShapeType.Donut:
					return shapeRender.GetDonutPath();
				case AutoShapeType.NoSymbol:
					return shapeRender.GetNoSymbolPath();
				case AutoShapeType.BlockArc:
					return shapeRender.GetBlockArcPath();
				case AutoShapeType.FoldedCorner:
					return shapeRender.GetFoldedCornerPath();
				case AutoShapeType.SmileyFace:
					// The smiley face comes back as several paths that are drawn one by one here
					// instead of being returned.
					PdfPath[] SmileyPaths = shapeRender.GetSmileyFacePath();
					int i = 0;
					// Colour priority is FillFormat.Color, then ForeColor. Color.Empty means no
					// solid fill is drawn.
					Color renderedColor = shape.FillFormat.Color.IsEmpty ? (!shape.FillFormat.ForeColor.IsEmpty ? shape.FillFormat.ForeColor : Color.Empty) : shape.FillFormat.Color;
					// A gradient is not reproduced. The colour of the last gradient stop is used
					// as a flat fill instead.
					if (shape.FillFormat.FillType == FillType.FillGradient && shape.FillFormat.GradientFill != null && shape.FillFormat.GradientFill.GradientStops.Count > 0)
					{
						GradientStop stop1 = shape.FillFormat.GradientFill.GradientStops[shape.FillFormat.GradientFill.GradientStops.Count - 1];
						renderedColor = stop1.Color;
					}
					foreach (PdfPath path in SmileyPaths)
					{
						// At the third path the colour is darkened by 0.2 once. Because
						// renderedColor is overwritten, that path and every later path keep the
						// darker shade, while the first two use the base colour.
						if (i == 2)
							renderedColor = ChangeColorBrightness(renderedColor, -0.2f);
						i++;

						// A picture fill takes precedence over any solid colour and is clipped to
						// the current path with the blip's transparency.
						if (shape.FillFormat.FillType == FillType.FillPicture && shape.FillFormat.ImageRecord != null)
							DrawPictureFill(shape.FillFormat.ImageRecord, path, bounds, shape.FillFormat.BlipFormat.Transparency);
						else if (renderedColor != Color.Empty)
						{
							PdfSolidBrush brush = new PdfSolidBrush(renderedColor);
							PDFGraphics.DrawPath(brush, path);
						}
						// Every path is outlined with the pen, whatever fill was applied.
						PDFGraphics.DrawPath(pen, path);
					}
					// The break leads to the fallback checks, and shapePath is still empty at this
					// point.
					break;
				case AutoShapeType.Heart:
					return shapeRender.GetHeartPath();
				case AutoShapeType.LightningBolt:
					return shapeRender.GetLightningBoltPath();
				case AutoShapeType.Sun:
					return shapeRender.GetSunPath();
				case AutoShapeType.Moon:
					return shapeRender.GetMoonPath();
				case AutoShapeType.Cloud:
					return shapeRender.GetCloudPath();
				case AutoShapeType.Arc:
					// Based on its use below, index 0 is the arc that gets stroked and index 1 is
					// the region that gets filled.
					PdfPath[] arcPath = shapeRender.GetArcPath();

					// Same colour priority and gradient handling as the smiley face: Color, then
					// ForeColor, then the last gradient stop.
					Color renderedColor2 = shape.FillFormat.Color.IsEmpty ? (!shape.FillFormat.ForeColor.IsEmpty ? shape.FillFormat.ForeColor : Color.Empty) : shape.FillFormat.Color;
					if (shape.FillFormat.FillType == FillType.FillGradient && shape.FillFormat.GradientFill != null && shape.FillFormat.GradientFill.GradientStops.Count > 0)
					{
						GradientStop stop2 = shape.FillFormat.GradientFill.GradientStops[shape.FillFormat.GradientFill.GradientStops.Count - 1];
						renderedColor2 = stop2.Color;
					}

					// Only the filled region, arcPath[1], receives a picture or solid fill.
					if (shape.FillFormat.FillType == FillType.FillPicture && shape.FillFormat.ImageRecord != null)
						DrawPictureFill(shape.FillFormat.ImageRecord, arcPath[1], bounds, shape.FillFormat.BlipFormat.Transparency);
					else if (renderedColor2 != Color.Empty && shape.FillFormat.Fill && !shape.FillFormat.IsDefaultFill)
					{
						PdfSolidBrush brush = new PdfSolidBrush(renderedColor2);
						PDFGraphics.DrawPath(brush, arcPath[1]);
					}

					// The arc outline is drawn only when the line is turned on, whereas the smiley
					// face and scroll always stroke their paths.
					if (shape.LineFormat.Line)
						PDFGraphics.DrawPath(pen, arcPath[0]);

					// Falls to the fallback checks with an empty shapePath.
					break;
				case AutoShapeType.DoubleBracket:
					return shapeRender.GetDoubleBracketPath();
				case AutoShapeType.DoubleBrace:
					return shapeRender.GetDoubleBracePath();
				case AutoShapeType.LeftBracket:
					return shapeRender.GetLeftBracketPath();
				case AutoShapeType.RightBracket:
					return shapeRender.GetRightBracketPath();
				case AutoShapeType.LeftBrace:
					return shapeRender.GetLeftBracePath();
				case AutoShapeType.RightBrace:
					return shapeRender.GetRightBracePath();
				case AutoShapeType.RightArrow:
					return shapeRender.GetRightArrowPath();
				case AutoShapeType.LeftArrow:
					return shapeRender.GetLeftArrowPath();
				case AutoShapeType.UpArrow:
					return shapeRender.GetUpArrowPath();
				case AutoShapeType.DownArrow:
					return shapeRender.GetDownArrowPath();
				case AutoShapeType.LeftRightArrow:
					return shapeRender.GetLeftRightArrowPath();
				case AutoShapeType.UpDownArrow:
					return shapeRender.GetUpDownArrowPath();
				case AutoShapeType.QuadArrow:
					return shapeRender.GetQuadArrowPath();
				case AutoShapeType.BentArrow:
					return shapeRender.GetBentArrowPath();
				case AutoShapeType.LeftRightUpArrow:
					return shapeRender.GetLeftRightUpArrowPath();
				case AutoShapeType.UTurnArrow:
					return shapeRender.GetUTrunArrowPath();
				case AutoShapeType.LeftUpArrow:
					return shapeRender.GetLeftUpArrowPath();
				case AutoShapeType.BentUpArrow:
					return shapeRender.GetBentUpArrowPath();
				case AutoShapeType.CurvedRightArrow:
					return shapeRender.GetCurvedRightArrowPath();
				case AutoShapeType.CurvedLeftArrow:
					return shapeRender.GetCurvedLeftArrowPath();
				case AutoShapeType.CurvedDownArrow:
					return shapeRender.GetCurvedDownArrowPath();
				case AutoShapeType.CurvedUpArrow:
					return shapeRender.GetCurvedUpArrowPath();
				case AutoShapeType.StripedRightArrow:
					return shapeRender.GetStripedRightArrowPath();
				case AutoShapeType.NotchedRightArrow:
					return shapeRender.GetNotchedRightArrowPath();
				case AutoShapeType.Pentagon:
					return shapeRender.GetPentagonPath();
				case AutoShapeType.Chevron:
					return shapeRender.GetChevronPath();
				case AutoShapeType.RightArrowCallout:
					return shapeRender.GetRightArrowCalloutPath();
				case AutoShapeType.DownArrowCallout:
					return shapeRender.GetDownArrowCalloutPath();
				case AutoShapeType.LeftArrowCallout:
					return shapeRender.GetLeftArrowCalloutPath();
				case AutoShapeType.UpArrowCallout:
					return shapeRender.GetUpArrowCalloutPath();
				case AutoShapeType.LeftRightArrowCallout:
					return shapeRender.GetLeftRightArrowCalloutPath();
				case AutoShapeType.QuadArrowCallout:
					return shapeRender.GetQuadArrowCalloutPath();
				case AutoShapeType.CircularArrow:
					return shapeRender.GetCircularArrowPath();
				case AutoShapeType.MathPlus:
					return shapeRender.GetMathPlusPath();
				case AutoShapeType.MathMinus:
					return shapeRender.GetMathMinusPath();
				case AutoShapeType.MathMultiply:
					return shapeRender.GetMathMultiplyPath();
				case AutoShapeType.MathDivision:
					return shapeRender.GetMathDivisionPath();
				case AutoShapeType.MathEqual:
					return shapeRender.GetMathEqualPath();
				case AutoShapeType.MathNotEqual:
					return shapeRender.GetMathNotEqualPath();
				case AutoShapeType.FlowChartAlternateProcess:
					return shapeRender.GetFlowChartAlternateProcessPath();
				case AutoShapeType.FlowChartPredefinedProcess:
					return shapeRender.GetFlowChartPredefinedProcessPath();
				case AutoShapeType.FlowChartInternalStorage:
					return shapeRender.GetFlowChartInternalStoragePath();
				case AutoShapeType.FlowChartDocument:
					return shapeRender.GetFlowChartDocumentPath();
				case AutoShapeType.FlowChartMultiDocument:
					return shapeRender.GetFlowChartMultiDocumentPath();
				case AutoShapeType.FlowChartPreparation:
					return shapeRender.GetFlowChartPreparationPath();
				case AutoShapeType.FlowChartManualInput:
					return shapeRender.GetFlowChartManualInputPath();
				case AutoShapeType.FlowChartManualOperation:
					return shapeRender.GetFlowChartManualOperationPath();
				case AutoShapeType.FlowChartConnector:
					return shapeRender.GetFlowChartConnectorPath();
				case AutoShapeType.FlowChartOffPageConnector:
					return shapeRender.GetFlowChartOffPageConnectorPath();
				case AutoShapeType.FlowChartCard:
					return shapeRender.GetFlowChartCardPath();
				case AutoShapeType.FlowChartTerminator:
					return shapeRender.GetFlowChartTerminatorPath();
				case AutoShapeType.FlowChartPunchedTape:
					return shapeRender.GetFlowChartPunchedTapePath();
				case AutoShapeType.FlowChartSummingJunction:
					return shapeRender.GetFlowChartSummingJunctionPath();
				case AutoShapeType.FlowChartOr:
					return shapeRender.GetFlowChartOrPath();
				case AutoShapeType.FlowChartCollate:
					return shapeRender.GetFlowChartCollatePath();
				case AutoShapeType.FlowChartSort:
					return shapeRender.GetFlowChartSortPath();
				case AutoShapeType.FlowChartExtract:
					return shapeRender.GetFlowChartExtractPath();
				case AutoShapeType.FlowChartMerge:
					return shapeRender.GetFlowChartMergePath();
				case AutoShapeType.FlowChartStoredData:
					return shapeRender.GetFlowChartOnlineStoragePath();
				case AutoShapeType.FlowChartDelay:
					return shapeRender.GetFlowChartDelayPath();
				case AutoShapeType.FlowChartSequentialAccessStorage:
					return shapeRender.GetFlowChartSequentialAccessStoragePath();
				case AutoShapeType.FlowChartMagneticDisk:
					return shapeRender.GetFlowChartMagneticDiskPath();
				case AutoShapeType.FlowChartDirectAccessStorage:
					return shapeRender.GetFlowChartDirectAccessStoragePath();
				case AutoShapeType.FlowChartDisplay:
					return shapeRender.GetFlowChartDisplayPath();
				case AutoShapeType.RectangularCallout:
					return shapeRender.GetRectangularCalloutPath();
				case AutoShapeType.RoundedRectangularCallout:
					return shapeRender.GetRoundedRectangularCalloutPath();
				case AutoShapeType.OvalCallout:
					return shapeRender.GetOvalCalloutPath();
				case AutoShapeType.CloudCallout:
					return shapeRender.GetCloudCalloutPath();
				case AutoShapeType.LineCallout1:
				case AutoShapeType.LineCallout1NoBorder:
					return shapeRender.GetLineCallout1Path();
				case AutoShapeType.LineCallout2:
				case AutoShapeType.LineCallout2NoBorder:
					return shapeRender.GetLineCallout2Path();
				case AutoShapeType.LineCallout3:
				case AutoShapeType.LineCallout3NoBorder:
					return shapeRender.GetLineCallout3Path();
				case AutoShapeType.LineCallout1AccentBar:
				case AutoShapeType.LineCallout1BorderAndAccentBar:
					return shapeRender.GetLineCallout1AccentBarPath();
				case AutoShapeType.LineCallout2AccentBar:
				case AutoShapeType.LineCallout2BorderAndAccentBar:
					return shapeRender.GetLineCallout2AccentBarPath();
				case AutoShapeType.LineCallout3AccentBar:
				case AutoShapeType.LineCallout3BorderAndAccentBar:
					return shapeRender.GetLineCallout3AccentBarPath();
				case AutoShapeType.Explosion1:
					return shapeRender.GetExplosion1();
				case AutoShapeType.Explosion2:
					return shapeRender.GetExplosion2();
				case AutoShapeType.Star4Point:
					return shapeRender.GetStar4Point();
				case AutoShapeType.Star5Point:
					return shapeRender.GetStar5Point();
				case AutoShapeType.Star6Point:
					return shapeRender.GetStar6Point();
				case AutoShapeType.Star7Point:
					return shapeRender.GetStar7Point();
				case AutoShapeType.Star8Point:
					return shapeRender.GetStar8Point();
				case AutoShapeType.Star10Point:
					return shapeRender.GetStar10Point();
				case AutoShapeType.Star12Point:
					return shapeRender.GetStar12Point();
				case AutoShapeType.Star16Point:
					return shapeRender.GetStar16Point();
				case AutoShapeType.Star24Point:
					return shapeRender.GetStar24Point();
				case AutoShapeType.Star32Point:
					return shapeRender.GetStar32Point();
				case AutoShapeType.UpRibbon:
					return shapeRender.GetUpRibbon();
				case AutoShapeType.DownRibbon:
					return shapeRender.GetDownRibbon();
				case AutoShapeType.CurvedUpRibbon:
					return shapeRender.GetCurvedUpRibbon();
				case AutoShapeType.CurvedDownRibbon:
					return shapeRender.GetCurvedDownRibbon();
				case AutoShapeType.VerticalScroll:
					return shapeRender.GetVerticalScroll();
				case AutoShapeType.HorizontalScroll:
					// The horizontal scroll is also several paths, drawn here in order.
					PdfPath[] HorizontalScrollPaths = shapeRender.GetHorizontalScroll();

					// This is the same Color-then-ForeColor priority as the other multi-path
					// shapes, written with the condition the other way round.
					Color renderedColor3 = !shape.FillFormat.Color.IsEmpty ? shape.FillFormat.Color : (!shape.FillFormat.ForeColor.IsEmpty ? shape.FillFormat.ForeColor : Color.Empty);
					if (shape.FillFormat.FillType == FillType.FillGradient && shape.FillFormat.GradientFill != null && shape.FillFormat.GradientFill.GradientStops.Count > 0)
					{
						GradientStop stop3 = shape.FillFormat.GradientFill.GradientStops[shape.FillFormat.GradientFill.GradientStops.Count - 1];
						renderedColor3 = stop3.Color;
					}

					// Each path is filled and then stroked before the next one is drawn, so later
					// paths are painted over earlier ones.
					foreach (PdfPath path in HorizontalScrollPaths)
					{
						if (shape.FillFormat.FillType == FillType.FillPicture && shape.FillFormat.ImageRecord != null)
							DrawPictureFill(shape.FillFormat.ImageRecord, path, bounds, shape.FillFormat.BlipFormat.Transparency);
						else if (renderedColor3 != Color.Empty)
						{
							PdfSolidBrush brush = new PdfSolidBrush(renderedColor3);
							PDFGraphics.DrawPath(brush, path);
						}
						PDFGraphics.DrawPath(pen, path);
					}
					// Falls to the fallback checks with an empty shapePath.
					break;
				case AutoShapeType.Wave:
					return shapeRender.GetWave();
				case AutoShapeType.DoubleWave:
					return shapeRender.GetDoubleWave();
			}

			// Reached by the diamond, smiley face, arc and scroll cases and by any type with no
			// case. For 2007 shapes, VML path points take precedence over Path2DList geometry.
			if (shape.Is2007Shape && shape.VMLPathPoints != null && shape.VMLPathPoints.Count > 0)
				return shapeRender.GetVMLCustomShapePath(shape.VMLPathPoints);
			else if (shape.Path2DList != null && shape.Path2DList.Count > 0)
				// Implemented Geometry path for shapes
				return shapeRender.GetCustomGeomentryPath(bounds,shapePath,shape);
			// With no case matched and no custom data, this is the empty path created above.
			return shapePath;
		}
    }
}
