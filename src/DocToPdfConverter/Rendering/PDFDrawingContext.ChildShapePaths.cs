using System;
using System.Linq;
using System.Text;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.DLS.Rendering;
using System.Drawing;
using System.Drawing.Drawing2D;
using Syncfusion.Pdf.Graphics;
using Syncfusion.DocIO;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Interactive;
using System.Web;
using Syncfusion.Pdf.Barcode;
using Syncfusion.DocIO.Rendering;
#if !WindowsUWP
using System.Drawing.Imaging;
#else
using Windows.UI.Input.Inking;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Text;
using Windows.Storage.Streams;
using Windows.UI.Core;
using Windows.UI.Text.Core;
using Windows.UI.Xaml.Documents;
using Windows.UI.Popups;
#endif
using Syncfusion.Office;


namespace Syncfusion.DocToPdfConverter.Rendering
{
    internal partial class PDFDrawingContext : DocumentLayouter
    {
        #region AutoShapes

        /// <summary>
        /// Gets the graphics path.
        /// </summary>
        /// <param name="shape">Shape object of the AutoShape</param>
        /// <param name="bounds">Bounds to be drawn</param>
        /// <param name="pen">Pen to draw the AutoShape</param>
        private Syncfusion.Pdf.Graphics.PdfPath GetGraphicsPath(ChildShape shape, RectangleF bounds, ref PdfPen pen)
        {
            ShapePath path = new ShapePath(bounds, shape.ShapeGuide);
            PdfPath graphicsPath = new Syncfusion.Pdf.Graphics.PdfPath();
            AutoShapeType type = shape.AutoShapeType;
            if (type == AutoShapeType.Unknown && shape.IsTextBoxShape)
                type = AutoShapeType.Rectangle;
            switch (type)
            {
                case AutoShapeType.Rectangle:
                case AutoShapeType.FlowChartProcess:
                    graphicsPath.AddRectangle(bounds);
                    return graphicsPath;
                case AutoShapeType.RoundedRectangle:
                    return path.GetRoundedRectanglePath();
                case AutoShapeType.SnipSingleCornerRectangle:
                    return path.GetSnipSingleCornerRectanglePath();
                case AutoShapeType.SnipSameSideCornerRectangle:
                    return path.GetSnipSameSideCornerRectanglePath();
                case AutoShapeType.SnipDiagonalCornerRectangle:
                    return path.GetSnipDiagonalCornerRectanglePath();
                case AutoShapeType.SnipAndRoundSingleCornerRectangle:
                    return path.GetSnipAndRoundSingleCornerRectanglePath();
                case AutoShapeType.RoundSingleCornerRectangle:
                    return path.GetRoundSingleCornerRectanglePath();
                case AutoShapeType.RoundSameSideCornerRectangle:
                    return path.GetRoundSameSideCornerRectanglePath();
                case AutoShapeType.RoundDiagonalCornerRectangle:
                    return path.GetRoundDiagonalCornerRectanglePath();
                case AutoShapeType.Line:
                case AutoShapeType.StraightConnector:
                    if (pen.Width < 1)
                        pen.Width = 1;
                    bool isCustomFlip = false;
                    PointF[] points = GetLinePointsBasedOnFlip(shape.FlipHorizantal, shape.FlipVertical, bounds);
                    DrawArrowHead(shape, pen, bounds, ref isCustomFlip, ref graphicsPath, points);
                    if (!isCustomFlip)
                        graphicsPath.AddLines(points);
                    return graphicsPath;
                case AutoShapeType.ElbowConnector:
                    graphicsPath = path.GetBentConnectorPath();
                    if (shape.FlipVertical || shape.FlipHorizantal)
                        this.PDFGraphics.Transform = GetTransformMatrix(bounds, 0, shape.FlipHorizantal, shape.FlipVertical);
                    return graphicsPath;
                case AutoShapeType.CurvedConnector:
                    return path.GetCurvedConnectorPath();
                case AutoShapeType.Oval:
                    graphicsPath.AddEllipse(bounds);
                    return graphicsPath;
                case AutoShapeType.RightTriangle:
                    PointF[] trianlePoints = new PointF[3];
                    trianlePoints[0] = new PointF(bounds.X, bounds.Bottom);
                    trianlePoints[1] = new PointF(bounds.X, bounds.Y);
                    trianlePoints[2] = new PointF(bounds.Right, bounds.Bottom);
                    graphicsPath.AddLines(trianlePoints);
                    graphicsPath.CloseFigure();
                    return graphicsPath;
                case AutoShapeType.IsoscelesTriangle:
                    return path.GetTrianglePath();
                case AutoShapeType.Parallelogram:
                case AutoShapeType.FlowChartData:
                    return path.GetParallelogramPath();
                case AutoShapeType.Trapezoid:
                    if (shape.Is2007Shape)
                        return path.GetFlowChartManualOperationPath();
                    else
                        return path.GetTrapezoidPath();
                case AutoShapeType.Diamond:
                case AutoShapeType.FlowChartDecision:
                    PointF[] diamondPoints = new PointF[4];
                    diamondPoints[0] = new PointF(bounds.X, bounds.Y + bounds.Height / 2);// Left
                    diamondPoints[1] = new PointF(bounds.X + bounds.Width / 2, bounds.Y);// Top
                    diamondPoints[2] = new PointF(bounds.Right, bounds.Y + bounds.Height / 2);//Right
                    diamondPoints[3] = new PointF(bounds.X + bounds.Width / 2, bounds.Bottom);//Bottom
                    graphicsPath.AddLines(diamondPoints);
                    graphicsPath.CloseFigure();
                    break;
                case AutoShapeType.RegularPentagon:
                    return path.GetRegularPentagonPath();
                case AutoShapeType.Hexagon:
                    return path.GetHexagonPath();
                case AutoShapeType.Heptagon:
                    return path.GetHeptagonPath();
                case AutoShapeType.Octagon:
                    return path.GetOctagonPath();
                case AutoShapeType.Decagon:
                    return path.GetDecagonPath();
                case AutoShapeType.Dodecagon:
                    return path.GetDodecagonPath();
                case AutoShapeType.Pie:
                    return path.GetPiePath();
                case AutoShapeType.Chord:
                    return path.GetChordPath();
                case AutoShapeType.Teardrop:
                    return path.GetTearDropPath();
                case AutoShapeType.Frame:
                    return path.GetFramePath();
                case AutoShapeType.HalfFrame:
                    return path.GetHalfFramePath();
                case AutoShapeType.L_Shape:
                    return path.GetL_ShapePath();
                case AutoShapeType.DiagonalStripe:
                    return path.GetDiagonalStripePath();
                case AutoShapeType.Cross:
                    return path.GetCrossPath();
                case AutoShapeType.Plaque:
                    return path.GetPlaquePath();
                case AutoShapeType.Can:
                    return path.GetCanPath();
                case AutoShapeType.Cube:
                    return path.GetCubePath();
                case AutoShapeType.Bevel:
                    return path.GetBevelPath();
                case AutoShapeType.Donut:
                    return path.GetDonutPath();
                case AutoShapeType.NoSymbol:
                    return path.GetNoSymbolPath();
                case AutoShapeType.BlockArc:
                    return path.GetBlockArcPath();
                case AutoShapeType.FoldedCorner:
                    return path.GetFoldedCornerPath();
                case AutoShapeType.SmileyFace:
                    PdfPath[] smilePaths = path.GetSmileyFacePath();
                    Color foreColor = shape.FillFormat.Color.IsEmpty ? !shape.FillFormat.ForeColor.IsEmpty ? shape.FillFormat.ForeColor : Color.Empty : shape.FillFormat.Color;
                    if (shape.FillFormat.FillType == FillType.FillGradient && shape.FillFormat.GradientFill != null && shape.FillFormat.GradientFill.GradientStops.Count > 0)
                    {
                        GradientStop stop = shape.FillFormat.GradientFill.GradientStops[shape.FillFormat.GradientFill.GradientStops.Count - 1];
                        foreColor = stop.Color;
                    }
                    foreach (PdfPath smilePath in smilePaths)
                    {
                        if (foreColor != Color.Empty)
                        {
                            PdfBrush backBrush = new PdfSolidBrush(foreColor);
                            this.PDFGraphics.DrawPath(backBrush, smilePath);
                        }
                        this.PDFGraphics.DrawPath(pen, smilePath);
                    }
                    break;
                case AutoShapeType.Heart:
                    return path.GetHeartPath();
                case AutoShapeType.LightningBolt:
                    return path.GetLightningBoltPath();
                case AutoShapeType.Sun:
                    return path.GetSunPath();
                case AutoShapeType.Moon:
                    return path.GetMoonPath();
                case AutoShapeType.Cloud:
                    return path.GetCloudPath();
                case AutoShapeType.Arc:
                    {
                        PdfPath[] paths = path.GetArcPath();
                        Color bgColor = shape.FillFormat.Color.IsEmpty ? !shape.FillFormat.ForeColor.IsEmpty ? shape.FillFormat.ForeColor : Color.Empty : shape.FillFormat.Color;
                        if (shape.FillFormat.FillType == FillType.FillGradient && shape.FillFormat.GradientFill != null && shape.FillFormat.GradientFill.GradientStops.Count > 0)
                        {
                            GradientStop stop = shape.FillFormat.GradientFill.GradientStops[shape.FillFormat.GradientFill.GradientStops.Count - 1];
                            bgColor = stop.Color;
                        }
                        if (bgColor != Color.Empty)
                        {
                            PdfBrush backBrush = new PdfSolidBrush(bgColor);
                            this.PDFGraphics.DrawPath(backBrush, paths[1]);
                        }
                        this.PDFGraphics.DrawPath(pen, paths[0]);
                    }
                    break;
                case AutoShapeType.DoubleBracket:
                    return path.GetDoubleBracketPath();
                case AutoShapeType.DoubleBrace:
                    return path.GetDoubleBracePath();
                case AutoShapeType.LeftBracket:
                    return path.GetLeftBracketPath();
                case AutoShapeType.RightBracket:
                    return path.GetRightBracketPath();
                case AutoShapeType.LeftBrace:
                    return path.GetLeftBracePath();
                case AutoShapeType.RightBrace:
                    return path.GetRightBracePath();
                case AutoShapeType.RightArrow:
                    return path.GetRightArrowPath();
                case AutoShapeType.LeftArrow:
                    return path.GetLeftArrowPath();
                case AutoShapeType.UpArrow:
                    return path.GetUpArrowPath();
                case AutoShapeType.DownArrow:
                    return path.GetDownArrowPath();
                case AutoShapeType.LeftRightArrow:
                    return path.GetLeftRightArrowPath();
                case AutoShapeType.UpDownArrow:
                    return path.GetUpDownArrowPath();
                case AutoShapeType.QuadArrow:
                    return path.GetQuadArrowPath();
                case AutoShapeType.BentArrow:
                    return path.GetBentArrowPath();
                case AutoShapeType.LeftRightUpArrow:
                    return path.GetLeftRightUpArrowPath();
                case AutoShapeType.UTurnArrow:
                    return path.GetUTrunArrowPath();
                case AutoShapeType.LeftUpArrow:
                    return path.GetLeftUpArrowPath();
                case AutoShapeType.BentUpArrow:
                    return path.GetBentUpArrowPath();
                case AutoShapeType.CurvedRightArrow:
                    return path.GetCurvedRightArrowPath();
                case AutoShapeType.CurvedLeftArrow:
                    return path.GetCurvedLeftArrowPath();
                case AutoShapeType.CurvedDownArrow:
                    return path.GetCurvedDownArrowPath();
                case AutoShapeType.CurvedUpArrow:
                    return path.GetCurvedUpArrowPath();
                case AutoShapeType.StripedRightArrow:
                    return path.GetStripedRightArrowPath();
                case AutoShapeType.NotchedRightArrow:
                    return path.GetNotchedRightArrowPath();
                case AutoShapeType.Pentagon:
                    return path.GetPentagonPath();
                case AutoShapeType.Chevron:
                    return path.GetChevronPath();
                case AutoShapeType.RightArrowCallout:
                    return path.GetRightArrowCalloutPath();
                case AutoShapeType.DownArrowCallout:
                    return path.GetDownArrowCalloutPath();
                case AutoShapeType.LeftArrowCallout:
                    return path.GetLeftArrowCalloutPath();
                case AutoShapeType.UpArrowCallout:
                    return path.GetUpArrowCalloutPath();
                case AutoShapeType.LeftRightArrowCallout:
                    return path.GetLeftRightArrowCalloutPath();
                case AutoShapeType.QuadArrowCallout:
                    return path.GetQuadArrowCalloutPath();
                case AutoShapeType.CircularArrow:
                    return path.GetCircularArrowPath();
                case AutoShapeType.MathPlus:
                    return path.GetMathPlusPath();
                case AutoShapeType.MathMinus:
                    return path.GetMathMinusPath();
                case AutoShapeType.MathMultiply:
                    return path.GetMathMultiplyPath();
                case AutoShapeType.MathDivision:
                    return path.GetMathDivisionPath();
                case AutoShapeType.MathEqual:
                    return path.GetMathEqualPath();
                case AutoShapeType.MathNotEqual:
                    return path.GetMathNotEqualPath();
                case AutoShapeType.FlowChartAlternateProcess:
                    return path.GetFlowChartAlternateProcessPath();
                case AutoShapeType.FlowChartPredefinedProcess:
                    return path.GetFlowChartPredefinedProcessPath();
                case AutoShapeType.FlowChartInternalStorage:
                    return path.GetFlowChartInternalStoragePath();
                case AutoShapeType.FlowChartDocument:
                    return path.GetFlowChartDocumentPath();
                case AutoShapeType.FlowChartMultiDocument:
                    return path.GetFlowChartMultiDocumentPath();
                case AutoShapeType.FlowChartPreparation:
                    return path.GetFlowChartPreparationPath();
                case AutoShapeType.FlowChartManualInput:
                    return path.GetFlowChartManualInputPath();
                case AutoShapeType.FlowChartManualOperation:
                    return path.GetFlowChartManualOperationPath();
                case AutoShapeType.FlowChartConnector:
                    return path.GetFlowChartConnectorPath();
                case AutoShapeType.FlowChartOffPageConnector:
                    return path.GetFlowChartOffPageConnectorPath();
                case AutoShapeType.FlowChartCard:
                    return path.GetFlowChartCardPath();
                case AutoShapeType.FlowChartTerminator:
                    return path.GetFlowChartTerminatorPath();
                case AutoShapeType.FlowChartPunchedTape:
                    return path.GetFlowChartPunchedTapePath();
                case AutoShapeType.FlowChartSummingJunction:
                    return path.GetFlowChartSummingJunctionPath();
                case AutoShapeType.FlowChartOr:
                    return path.GetFlowChartOrPath();
                case AutoShapeType.FlowChartCollate:
                    return path.GetFlowChartCollatePath();
                case AutoShapeType.FlowChartSort:
                    return path.GetFlowChartSortPath();
                case AutoShapeType.FlowChartExtract:
                    return path.GetFlowChartExtractPath();
                case AutoShapeType.FlowChartMerge:
                    return path.GetFlowChartMergePath();
                case AutoShapeType.FlowChartStoredData:
                    return path.GetFlowChartOnlineStoragePath();
                case AutoShapeType.FlowChartDelay:
                    return path.GetFlowChartDelayPath();
                case AutoShapeType.FlowChartSequentialAccessStorage:
                    return path.GetFlowChartSequentialAccessStoragePath();
                case AutoShapeType.FlowChartMagneticDisk:
                    return path.GetFlowChartMagneticDiskPath();
                case AutoShapeType.FlowChartDirectAccessStorage:
                    return path.GetFlowChartDirectAccessStoragePath();
                case AutoShapeType.FlowChartDisplay:
                    return path.GetFlowChartDisplayPath();
                case AutoShapeType.RectangularCallout:
                    return path.GetRectangularCalloutPath();
                case AutoShapeType.RoundedRectangularCallout:
                    return path.GetRoundedRectangularCalloutPath();
                case AutoShapeType.OvalCallout:
                    return path.GetOvalCalloutPath();
                case AutoShapeType.CloudCallout:
                    return path.GetCloudCalloutPath();
                case AutoShapeType.LineCallout1:
                case AutoShapeType.LineCallout1NoBorder:
                    return path.GetLineCallout1Path();
                case AutoShapeType.LineCallout2:
                case AutoShapeType.LineCallout2NoBorder:
                    return path.GetLineCallout2Path();
                case AutoShapeType.LineCallout3:
                case AutoShapeType.LineCallout3NoBorder:
                    return path.GetLineCallout3Path();
                case AutoShapeType.LineCallout1AccentBar:
                case AutoShapeType.LineCallout1BorderAndAccentBar:
                    return path.GetLineCallout1AccentBarPath();
                case AutoShapeType.LineCallout2AccentBar:
                case AutoShapeType.LineCallout2BorderAndAccentBar:
                    return path.GetLineCallout2AccentBarPath();
                case AutoShapeType.LineCallout3AccentBar:
                case AutoShapeType.LineCallout3BorderAndAccentBar:
                    return path.GetLineCallout3AccentBarPath();
                case AutoShapeType.Explosion1:
                    return path.GetExplosion1();
                case AutoShapeType.Explosion2:
                    return path.GetExplosion2();
                case AutoShapeType.Star4Point:
                    return path.GetStar4Point();
                case AutoShapeType.Star5Point:
                    return path.GetStar5Point();
                case AutoShapeType.Star6Point:
                    return path.GetStar6Point();
                case AutoShapeType.Star7Point:
                    return path.GetStar7Point();
                case AutoShapeType.Star8Point:
                    return path.GetStar8Point();
                case AutoShapeType.Star10Point:
                    return path.GetStar10Point();
                case AutoShapeType.Star12Point:
                    return path.GetStar12Point();
                case AutoShapeType.Star16Point:
                    return path.GetStar16Point();
                case AutoShapeType.Star24Point:
                    return path.GetStar24Point();
                case AutoShapeType.Star32Point:
                    return path.GetStar32Point();
                case AutoShapeType.UpRibbon:
                    return path.GetUpRibbon();
                case AutoShapeType.DownRibbon:
                    return path.GetDownRibbon();
                case AutoShapeType.CurvedUpRibbon:
                    return path.GetCurvedUpRibbon();
                case AutoShapeType.CurvedDownRibbon:
                    return path.GetCurvedDownRibbon();
                case AutoShapeType.VerticalScroll:
                    return path.GetVerticalScroll();
                case AutoShapeType.HorizontalScroll:
                    {
                        PdfPath[] scrollPaths = path.GetHorizontalScroll();
                        Color bgColor = !shape.FillFormat.Color.IsEmpty ? shape.FillFormat.Color : !shape.FillFormat.ForeColor.IsEmpty ? shape.FillFormat.ForeColor : Color.Empty;
                        if (shape.FillFormat.FillType == FillType.FillGradient && shape.FillFormat.GradientFill != null && shape.FillFormat.GradientFill.GradientStops.Count > 0)
                        {
                            GradientStop stop = shape.FillFormat.GradientFill.GradientStops[shape.FillFormat.GradientFill.GradientStops.Count - 1];
                            bgColor = stop.Color;
                        }
                        foreach (PdfPath scrollPath in scrollPaths)
                        {
                            if (bgColor != Color.Empty)
                            {
                                PdfBrush backBrush = new PdfSolidBrush(bgColor);
                                this.PDFGraphics.DrawPath(backBrush, scrollPath);
                            }
                            this.PDFGraphics.DrawPath(pen, scrollPath);
                        }
                    }
                    break;
                case AutoShapeType.Wave:
                    return path.GetWave();
                case AutoShapeType.DoubleWave:
                    return path.GetDoubleWave();
            }
            return graphicsPath;
        }

        #endregion  
        #region Measure

        /// <summary>
        /// Measures the image.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <returns>Size of the image</returns>
        public SizeF MeasureImage(WPicture image)
        {
            float width, height;
            width = image.Size.Width * image.WidthScale / 100;
            height = image.Size.Height * image.HeightScale / 100;
            return new SizeF(width, height);
        }
        public SizeF MeasurePictureBulletSize(WPicture picture, Font font)
        {
            SizeF imageBulletSize = this.MeasureImage(picture);
            float fontSize = font.Size <= 4 ? 4 : font.Size;
            float w = (float)Math.Round(imageBulletSize.Width / imageBulletSize.Height, MidpointRounding.AwayFromZero);
            float h = (float)Math.Round(imageBulletSize.Height / imageBulletSize.Width, MidpointRounding.AwayFromZero);
            w = w <= 0 ? 1 : w;
            h = h <= 0 ? 1 : h;
            imageBulletSize.Width = fontSize == DEF_FONT_SIZE ? w * DEF_PICBULLET_SCALE_FACTOR : w * (fontSize - DEF_FONT_SIZE + DEF_PICBULLET_SCALE_FACTOR);
            imageBulletSize.Height = fontSize == DEF_FONT_SIZE ? h * DEF_PICBULLET_SCALE_FACTOR : h * (fontSize - DEF_FONT_SIZE + DEF_PICBULLET_SCALE_FACTOR);
            return imageBulletSize;
        }

        /// <summary>
        /// Measures the string.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="font">The font.</param>
        /// <param name="format">The format.</param>
        /// <returns></returns>
        public SizeF MeasureString(string text, Font font, StringFormat format, FontScriptType scriptType)
        {
            return this.MeasureString(text, font, format, (WCharacterFormat)null, false, scriptType);
        }

        /// <summary>
        /// Measures the string.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="font">The font.</param>
        /// <param name="format">The format.</param>
        /// <param name="charFormat">The character format.</param>
        /// <returns></returns>
        public SizeF MeasureString(string text, Font font, StringFormat format, WCharacterFormat charFormat,bool isMeasureFromTabList,FontScriptType scriptType)
        {
            return this.MeasureString(text, font, format, charFormat, isMeasureFromTabList, false, scriptType);
        }
        public RectangleF GetExactStringBounds(string text, Font font)
        {
            RectangleF r = new RectangleF();

            using (GraphicsPath gp = new GraphicsPath())
            {
                gp.AddString(text, font.FontFamily, (int)font.Style, font.Size, new PointF(0, 0), StringFormat.GenericTypographic);

                r = gp.GetBounds();
            }

            return r;
        }
        /// <summary>
        /// Measures the string.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="font">The font.</param>
        /// <param name="format">The format.</param>
        /// <param name="charFormat">The character format.</param>
        /// <param name="isMeasureFromSmallCapString">if set to <c>true</c> [is measure from small cap string].</param>
        /// <returns></returns>
        /// 
        public SizeF MeasureString(string text, Font font, StringFormat format, WCharacterFormat charFormat, bool isMeasureFromTabList, bool isMeasureFromSmallCapString, FontScriptType scriptType)
        {
            float charSpacing = 0;
            float scaling = 0;
            if (charFormat != null)
            {
                charSpacing = charFormat.CharacterSpacing;
                scaling = charFormat.Scaling;
            }
            if (text == null || text.Length == 0)
            {
                return SizeF.Empty;
            }

            //Replace special char U001E to -, to support the win-7 symbol measure issue.
            text = text.Replace(NONBREAK_HYPHEN.ToString(), "-");
            text = text.Replace(SOFT_HYPHEN.ToString(), "-");

            text = text.Replace(Zero_Width_Joiner.ToString(), "");
            if (text.Length == 0)
                return SizeF.Empty;
            if (format == null)
            {
                format = new StringFormat(StringFormt);
            }
            string fontName = font.Name;
            if (charFormat != null && fontName == "Arial Unicode MS")
            {
                FontStyle fontStyle = font.Style & ~FontStyle.Bold;
                font = charFormat.Document.FontSettings.GetFont(fontName, font.Size, fontStyle, scriptType);
            }
            SizeF layoutSize = SizeF.Empty;
            if (text.Length > 4000)
            {
                int index = 4000;
                text = text.Substring(0, index);
            }
            if (charFormat != null && charFormat.AllCaps)
            {
                text = text.ToUpper();
            }
            StringBuilder sBuffer = new StringBuilder(text);
            sBuffer = sBuffer.Replace(NONBREAK_HYPHEN.ToString(), "-");
            if ((fontName == "Arial Narrow" && font.Style == FontStyle.Bold) || (fontName == "Bookman Old Style" && (font.Style == FontStyle.Regular || font.Style == FontStyle.Italic)))
            {
                sBuffer = sBuffer.Replace(ControlChar.NonBreakingSpaceChar, ControlChar.SpaceChar);
            }
            sBuffer = sBuffer.Replace(SOFT_HYPHEN.ToString(), "-"); //line breaking
            text = sBuffer.ToString();
            Font subSuperSctriptFont = (charFormat != null && charFormat.SubSuperScript != SubSuperScript.None) ? charFormat.Document.FontSettings.GetFont(fontName, GetSubSuperScriptFontSize(font), font.Style, scriptType) : font;

            if (charFormat != null && charFormat.Document.FontSettings.FallbackFonts.Count > 0 && WordDocument.RenderBaseHelper != null)
            {
                subSuperSctriptFont = WordDocument.RenderBaseHelper.GetFallbackFont(subSuperSctriptFont, text, scriptType, charFormat, charFormat.Document.FontSettings.FallbackFonts, charFormat.Document.FontSettings.FontStreams);
            }
            if (charFormat != null && charFormat.IsKernFont)
            {
                SizeF textSize = Measurer.MeasureString(text.ToString(), subSuperSctriptFont, format, scriptType);
                layoutSize.Width = textSize.Width;
            }
            else
            {
                SizeF textSize = Measurer.MeasureString(text, subSuperSctriptFont, format, scriptType);
                layoutSize.Width = textSize.Width;
            }
            layoutSize.Height = Measurer.MeasureString(text[0].ToString(), font, format, scriptType).Height;
            if (charFormat != null && charFormat.SmallCaps)
            {
                this.MeasureSmallCapString(text, ref layoutSize, subSuperSctriptFont, format, charFormat, scriptType);
            }
            if (charFormat != null && scaling != 100 && !isMeasureFromSmallCapString)
            {
                layoutSize = new SizeF(layoutSize.Width * (scaling / 100), layoutSize.Height);
            }
            if (charSpacing != 0 )
            {
                layoutSize.Width += text.Length * charSpacing;
            }
            if (!isMeasureFromTabList)
            {
                if (charFormat == null || (!charFormat.ComplexScript && text != ""))
                {
                    if (fontName == "Arial Unicode MS")
                    {
                        // Ascent value of arial unicode ms font is larger than the original height.
                        // So the ascent value is minimized to render the Top and Bottom values in DocToPDFConvter.
                        layoutSize.Height = this.GetExceededLineHeightForArialUnicodeMSFont(font, false);
                    }
                }
            }
            layoutSize.Height += GetFactor(fontName) * font.Size;
            if (text == '\u001F'.ToString())
            {
                layoutSize.Width = 0;
            }
            return layoutSize;
        }
        #endregion
    }
}
