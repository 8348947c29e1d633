/*
 * Draws a laid-out math widget tree into the PDF graphics held by a shared PDFDrawingContext.
 * Draw(WMath, LayoutedWidget) walks the top-level equations, and Draw(LayoutedOMathWidget)
 * switches on each function type and recurses into that function's sub-equations. Text runs are
 * handed back to the drawing context, rule lines are drawn with a pen, and single glyphs such as
 * delimiters, n-ary operators, accents and group characters go through the private string Draw.
 * Scale transforms set while drawing a glyph are reset right after it, so the graphics state seen
 * by the next call is left unscaled.
 */
using Syncfusion.Compression;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIO.ReaderWriter;
using Syncfusion.DocIO.Rendering;
using Syncfusion.Layouting;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.IO;
using Syncfusion.Pdf.Interactive;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syncfusion.DocToPdfConverter.Rendering
{
    /// <summary>
    /// Maths the renderer.
    /// </summary>
    internal class MathRenderer
    {
        #region Fields

        /// <summary>
        /// Supplies the PDF graphics, fonts, text colors, string format and transform calls used by
        /// every drawing method; it is passed in by the caller and only referenced here.
        /// </summary>
        PDFDrawingContext m_drawingContext;
        #endregion Fields

        #region Constructor

        internal MathRenderer(PDFDrawingContext drawingContext)
        {
            m_drawingContext = drawingContext;
        }
        #endregion Constructor

        #region Properties

        internal PDFDrawingContext DrawingContext
        {
            get { return m_drawingContext; }
        }
        #endregion Properties

        #region Drawing

        /// <summary>
        /// Casts the layouted widget to LayoutedMathWidget and draws each child equation in list
        /// order through the recursive Draw.
        /// </summary>
        internal void Draw(WMath math, LayoutedWidget ltWidget)
        {
            LayoutedMathWidget layoutedMathWidget = ltWidget as LayoutedMathWidget;
            for (int i = 0; i < layoutedMathWidget.ChildWidgets.Count; i++)
            {
                LayoutedOMathWidget layoutedOMathFunctionWidget = layoutedMathWidget.ChildWidgets[i];
                Draw(layoutedOMathFunctionWidget);
            }
        }

        /// <summary>
        /// Each case casts the function widget to the layouted type matching its function type,
        /// then draws its parts; a function type with no case here draws nothing.
        /// </summary>
        internal void Draw(LayoutedOMathWidget layoutedOMathWidget)
        {
            for (int index = 0; index < layoutedOMathWidget.ChildWidgets.Count; index++)
            {
                ILayoutedFuntionWidget layoutedFunctionWidget = layoutedOMathWidget.ChildWidgets[index];
                switch (layoutedFunctionWidget.Widget.Type)
                {
                    case Office.MathFunctionType.Fraction:
                        // Draws the numerator, then the fraction line, then the denominator.
                        LayoutedFractionWidget fractionFunctionWidget = layoutedFunctionWidget as LayoutedFractionWidget;
                        Draw(fractionFunctionWidget.Numerator);
                        Draw(fractionFunctionWidget.FractionLine);
                        Draw(fractionFunctionWidget.Denominator);
                        break;
                    case Office.MathFunctionType.Delimiter:
                        LayoutedDelimiterWidget delimiterFunctionWidget = layoutedFunctionWidget as LayoutedDelimiterWidget;
                        // The delimiter's control properties give the character format, and so the
                        // text color, for the begin, separator and end glyphs; all three are
                        // stretched to the delimiter's full height.
                        Office.IOfficeMathDelimiter delimiterProperties = delimiterFunctionWidget.Widget as Office.IOfficeMathDelimiter;
                        if (delimiterFunctionWidget.BeginCharacter != null)
                            DrawDelimiterCharacter(delimiterFunctionWidget.BeginCharacter,
                                delimiterFunctionWidget.Bounds.Height,
                                delimiterProperties.ControlProperties as WCharacterFormat);
                        // The separator's original Y is captured once before the loop because its
                        // Bounds are overwritten on each pass; only X moves, while Y stays at this
                        // value.
                        float seperatorY = delimiterFunctionWidget.Seperator != null ? delimiterFunctionWidget.Seperator.Bounds.Y : 0;
                        for (int i = 0; i < delimiterFunctionWidget.Equation.Count; i++)
                        {
                            LayoutedOMathWidget delimiterWidget = delimiterFunctionWidget.Equation[i];
                            Draw(delimiterWidget);
                            // With three equations the separator is drawn twice, each time placed
                            // at the right edge of the equation just drawn; none follows the last
                            // equation.
                            if (delimiterFunctionWidget.Seperator != null && i != delimiterFunctionWidget.Equation.Count - 1)
                            {
                                delimiterFunctionWidget.Seperator.Bounds =
                                    new System.Drawing.RectangleF(delimiterWidget.Bounds.Right, seperatorY,
                                        delimiterFunctionWidget.Seperator.Bounds.Width, delimiterFunctionWidget.Seperator.Bounds.Height);
                                DrawDelimiterCharacter(delimiterFunctionWidget.Seperator,
                                    delimiterFunctionWidget.Bounds.Height,
                                    delimiterProperties.ControlProperties as WCharacterFormat);
                            }
                        }
                        if (delimiterFunctionWidget.EndCharacter != null)
                            DrawDelimiterCharacter(delimiterFunctionWidget.EndCharacter,
                                delimiterFunctionWidget.Bounds.Height,
                                delimiterProperties.ControlProperties as WCharacterFormat);
                        break;
                    case Office.MathFunctionType.Function:
                        // Draws the function name first, then its argument equation.
                        LayoutedMathFunctionWidget functionWidget = layoutedFunctionWidget as LayoutedMathFunctionWidget;
                        Draw(functionWidget.FunctionName);
                        Draw(functionWidget.Equation);
                        break;
                    case Office.MathFunctionType.BorderBox:
                        // Draws the boxed equation first, then each border line over it.
                        LayoutedBoderBoxWidget borderBoxWidget = layoutedFunctionWidget as LayoutedBoderBoxWidget;
                        Draw(borderBoxWidget.Equation);
                        foreach (LayoutedLineWidget line in borderBoxWidget.BorderLines)
                        {
                            Draw(line);
                        }
                        break;
                    case Office.MathFunctionType.EquationArray:
                        // Draws every cell equation row by row, left to right; the matrix case
                        // below uses the same order over Rows.
                        LayoutedEquationArrayWidget equationArrayWidget = layoutedFunctionWidget as LayoutedEquationArrayWidget;
                        for (int rowIndex = 0; rowIndex < equationArrayWidget.Equation.Count; rowIndex++)
                        {
                            List<LayoutedOMathWidget> row = equationArrayWidget.Equation[rowIndex];
                            for (int colIndex = 0; colIndex < row.Count; colIndex++)
                            {
                                Draw(row[colIndex]);
                            }
                        }
                        break;
                    case Office.MathFunctionType.Radical:
                        // The degree is optional and is drawn only when present; the radical
                        // sign's lines are drawn last.
                        LayoutedRadicalWidget radicalWidget = layoutedFunctionWidget as LayoutedRadicalWidget;
                        Draw(radicalWidget.Equation);
                        if (radicalWidget.Degree != null)
                            Draw(radicalWidget.Degree);
                        foreach (LayoutedLineWidget line in radicalWidget.RadicalLines)
                        {
                            Draw(line);
                        }
                        break;
                    case Office.MathFunctionType.Bar:
                        LayoutedBarWidget barWidget = layoutedFunctionWidget as LayoutedBarWidget;
                        Draw(barWidget.Equation);
                        Draw(barWidget.BarLine);
                        break;
                    case Office.MathFunctionType.Matrix:
                        LayoutedMatrixWidget matrixWidget = layoutedFunctionWidget as LayoutedMatrixWidget;
                        for (int rowIndex = 0; rowIndex < matrixWidget.Rows.Count; rowIndex++)
                        {
                            List<LayoutedOMathWidget> row = matrixWidget.Rows[rowIndex];
                            for (int colIndex = 0; colIndex < row.Count; colIndex++)
                            {
                                Draw(row[colIndex]);
                            }
                        }
                        break;
                    case Office.MathFunctionType.RunElement:
                        // Runs of plain text inside the equation are drawn by the drawing
                        // context's own Draw, with true as the second argument.
                        LayoutedOfficeRunWidget runWidget = layoutedFunctionWidget as LayoutedOfficeRunWidget;
                        DrawingContext.Draw(runWidget.LayoutedWidget, true);
                        break;
                    case Office.MathFunctionType.LeftSubSuperscript:
                    case Office.MathFunctionType.SubSuperscript:
                    case Office.MathFunctionType.RightSubSuperscript:
                        // When the widget carries IOfficeMathScript, only the script named by
                        // ScriptType is drawn, superscript or subscript; otherwise both scripts
                        // are drawn. The base equation is drawn last in every case.
                        LayoutedScriptWidget subSuperScriptWidget = layoutedFunctionWidget as LayoutedScriptWidget;
                        Office.IOfficeMathScript officeMathScript = layoutedFunctionWidget.Widget as Office.IOfficeMathScript;
                        if (officeMathScript != null)
                        {
                            if (officeMathScript.ScriptType == Office.ScriptType.Superscript)
                                Draw(subSuperScriptWidget.Superscript);
                            else
                                Draw(subSuperScriptWidget.Subscript);
                        }
                        else
                        {
                            Draw(subSuperScriptWidget.Superscript);
                            Draw(subSuperScriptWidget.Subscript);
                        }
                        Draw(subSuperScriptWidget.Equation);
                        break;
                    case Office.MathFunctionType.Limit:
                        LayoutedLimitWidget limitWidget = layoutedFunctionWidget as LayoutedLimitWidget;
                        Draw(limitWidget.Equation);
                        Draw(limitWidget.Limit);
                        break;
                    case Office.MathFunctionType.Phantom:
                        // When Show is false, the phantom's equation is not drawn at all.
                        LayoutedPhantomWidget phantomWidget = layoutedFunctionWidget as LayoutedPhantomWidget;
                        if (phantomWidget.Show)
                            Draw(phantomWidget.Equation);
                        break;
                    case Office.MathFunctionType.Box:
                        LayoutedBoxWidget boxWidget = layoutedFunctionWidget as LayoutedBoxWidget;
                        Draw(boxWidget.Equation);
                        break;
                    case Office.MathFunctionType.NArray:
                        // Draws the operand, then the n-ary operator glyph at scale 1, then each
                        // limit unless the corresponding Hide flag in the n-ary properties is set.
                        LayoutedNArrayWidget narrayWidget = layoutedFunctionWidget as LayoutedNArrayWidget;
                        Office.IOfficeMathNArray officeMathNArray = narrayWidget.Widget as Office.IOfficeMathNArray;
                        Draw(narrayWidget.Equation);
                        Draw(narrayWidget.NArrayCharacter, officeMathNArray.ControlProperties as WCharacterFormat, 1);
                        if (!officeMathNArray.HideUpperLimit)
                            Draw(narrayWidget.Superscript);
                        if (!officeMathNArray.HideLowerLimit)
                            Draw(narrayWidget.Subscript);
                        break;
                    case Office.MathFunctionType.Accent:
                        LayoutedAccentWidget accentWidget = layoutedFunctionWidget as LayoutedAccentWidget;
                        Office.IOfficeMathAccent officeMathAccent = accentWidget.Widget as Office.IOfficeMathAccent;
                        Draw(accentWidget.Equation);
                        System.Drawing.RectangleF accentCharBounds = accentWidget.AccentCharacter.Bounds;
                        float accentScallingFactor = accentWidget.ScalingFactor;
                        // The glyph Draw scales X by this factor through the transform, so X is
                        // divided first to keep the drawn position where layout put it. For
                        // example, X 40 with factor 2 is stored as 20 and lands at 20 × 2 = 40,
                        // while the glyph is drawn twice as wide.
                        if (accentScallingFactor != 1)
                        {
                            float x = accentCharBounds.X / accentScallingFactor;
                            accentWidget.AccentCharacter.Bounds = new System.Drawing.RectangleF(x, accentCharBounds.Y, accentCharBounds.Width, accentCharBounds.Height);
                        }
                        Draw(accentWidget.AccentCharacter, officeMathAccent.ControlProperties as WCharacterFormat, accentScallingFactor);
                        break;
                    case Office.MathFunctionType.GroupCharacter:
                        LayoutedGroupCharacterWidget groupCharWidget = layoutedFunctionWidget as LayoutedGroupCharacterWidget;
                        Office.IOfficeMathGroupCharacter officeMathGroupChar = groupCharWidget.Widget as Office.IOfficeMathGroupCharacter;
                        Draw(groupCharWidget.Equation);
                        System.Drawing.RectangleF groupChar = groupCharWidget.GroupCharacter.Bounds;
                        float gScallingFactor = groupCharWidget.ScalingFactor;
                        // Same X pre-division as for accents, so the horizontally scaled group
                        // character starts at its laid-out X.
                        if (gScallingFactor != 1)
                        {
                            float x = groupChar.X / gScallingFactor;
                            groupCharWidget.GroupCharacter.Bounds = new System.Drawing.RectangleF(x, groupChar.Y, groupChar.Width, groupChar.Height);
                        }
                        Draw(groupCharWidget.GroupCharacter, officeMathGroupChar.ControlProperties as WCharacterFormat, gScallingFactor);
                        break;
                }
            }
        }

        /// <summary>
        /// Vertically stretches a stretchable glyph to stretchableHeight. sy is the target height
        /// over the glyph's exact ink height, and Y is reworked so the scaled ink top lands on the
        /// laid-out Y. For example, b.Y 100, ink Y 2, ink height 10 and target 30 give sy 3 and y
        /// (100 − 6) / 3 ≈ 31.33; scaled, that is 94, and the ink top is 94 + 2 × 3 = 100.
        /// </summary>
        private void DrawDelimiterCharacter(LayoutedStringWidget delimiterCharacterWidget, float stretchableHeight, WCharacterFormat format)
        {
            if (delimiterCharacterWidget.IsStretchable)
            {
                System.Drawing.RectangleF b = delimiterCharacterWidget.Bounds;
                System.Drawing.RectangleF stretchHeightBounds = DrawingContext.GetExactStringBounds(delimiterCharacterWidget.Text, delimiterCharacterWidget.Font);
                float sy = stretchableHeight / stretchHeightBounds.Height;
                if (sy > 0)
                {
                    DrawingContext.SetScaleTransform(1, sy);
                    float textHeight = (stretchHeightBounds.Y * sy);
                    float y = (b.Y - textHeight) / sy;
                    delimiterCharacterWidget.Bounds = new System.Drawing.RectangleF(b.X, y, b.Width, b.Height);
                }
            }
            // Called with factor 1, so the string Draw sets no transform of its own and cannot
            // replace the vertical scale set above.
            Draw(delimiterCharacterWidget, format, 1);
            // The reset is keyed on IsStretchable, the same condition under which the scale may
            // have been set, so no stretch carries over to later glyphs.
            if (delimiterCharacterWidget.IsStretchable)
                DrawingContext.ResetTransform();
        }

        /// <summary>
        /// Lines flagged Skip are left undrawn; any other line is stroked from Point1 to Point2
        /// with a pen of the widget's color and width.
        /// </summary>
        internal void Draw(LayoutedLineWidget lineWidget)
        {
            if (!lineWidget.Skip)
            {
                PdfPen linePen = new PdfPen(new PdfColor(lineWidget.Color), lineWidget.Width);
                DrawingContext.PDFGraphics.DrawLine(linePen, lineWidget.Point1, lineWidget.Point2);
            }
        }

        /// <summary>
        /// Draws one glyph string in its bounds. A factor other than 1 sets a horizontal-only scale
        /// matrix on the graphics and resets it after drawing. Text color comes from the character
        /// format, and the font is created with the context's embedding options and the text
        /// itself.
        /// </summary>
        private void Draw(LayoutedStringWidget stringWidget, WCharacterFormat characterFormat, float scalingFactor)
        {
            if (scalingFactor != 1)
            {
                System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
                matrix.Scale(scalingFactor, 1);
                DrawingContext.PDFGraphics.Transform = matrix;
            }
            PdfGraphics graphics = DrawingContext.PDFGraphics;
            PdfStringFormat pdfFormat = graphics.ConvertFormat(DrawingContext.StringFormt);
            PdfBrush stringBrush = new PdfSolidBrush(DrawingContext.GetTextColor(characterFormat));
            PdfFont font = DrawingContext.CreatePdfFont(stringWidget.Font, DrawingContext.EmbedFonts || DrawingContext.EmbedCompleteFonts, DrawingContext.EmbedCompleteFonts, stringWidget.Text);
            DrawingContext.PDFGraphics.DrawString(stringWidget.Text, font, stringBrush, stringWidget.Bounds, pdfFormat, true);
            if (scalingFactor != 1)
                DrawingContext.ResetTransform();
        }
        #endregion Drawing

        #region Dispose
        /// <summary>
        /// Only drops the reference to the drawing context; the context itself is not disposed
        /// here, and any Draw call made after this would reach a null context.
        /// </summary>
        internal void Dispose()
        {
            m_drawingContext = null;
        }
        #endregion
    }
}
