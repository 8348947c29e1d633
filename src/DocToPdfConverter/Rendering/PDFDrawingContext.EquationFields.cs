using System;
using System.Linq;
using Syncfusion.DocIO.DLS.Rendering;
using Syncfusion.DocIO.DLS;
using System.Drawing;
using Syncfusion.DocIO;
using Syncfusion.Layouting;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf;
using System.IO;
using System.Drawing.Drawing2D;
using Syncfusion.DocIO.Rendering;
using Syncfusion.Pdf.Primitives;
#if WinRT
using Windows.UI.Xaml.Resources;
using GraphicsUnit = Syncfusion.Drawing.GraphicsUnit;
using FontStyle = Syncfusion.Drawing.FontStyle;
using SysFonts = Syncfusion.DocIO.FontResources;
#else
using System.Windows.Forms;
using GraphicsUnit = System.Drawing.GraphicsUnit;
using FontStyle = System.Drawing.FontStyle;
using SysFonts = System.Drawing.SystemFonts;
#endif


namespace Syncfusion.DocToPdfConverter.Rendering
{
    internal partial class PDFDrawingContext : DocumentLayouter
    {
        #region EquationField Rendering

        private void DrawRadicalSwitch(Syncfusion.Office.FontScriptType scriptType, LayoutedEQFields ltEQField, WCharacterFormat charFormat)
        {
            Color color = GetTextColor(charFormat);
            GetBrush(color);
            StringFormat drawFormat = new StringFormat(StringFormt);
            drawFormat.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
            Pen radicalPen = new Pen(Color.Black, 0.7f);
            radicalPen.LineJoin = LineJoin.Round;
            GraphicsPath lines = new GraphicsPath();
            //Intization of Pen and Graphical Path.
            for (int lastLine = 0; lastLine < ltEQField.ChildEQFileds.Count; lastLine++)
            {
                while (lastLine < ltEQField.ChildEQFileds.Count && ltEQField.ChildEQFileds[lastLine] is LineEQField)
                {
                    LineEQField lineEQField = ltEQField.ChildEQFileds[lastLine] as LineEQField;
                    lines.AddLine(lineEQField.Point1, lineEQField.Point2);
                    lastLine++;
                }
                if (lines.PointCount > 0)
                {
                    Graphics.DrawPath(radicalPen, lines);
                    lines.Reset();
                }
                if (lastLine < ltEQField.ChildEQFileds.Count && ltEQField.ChildEQFileds[lastLine] is TextEQField)
                {
                    TextEQField textEQField = ltEQField.ChildEQFileds[lastLine] as TextEQField;
                    Font font = textEQField.Font != null ? textEQField.Font : charFormat.GetFontToRender(scriptType);
                    float height = 0;
                    string fontName = charFormat.GetFontNameToRender(scriptType);
                    if (!IsListCharacter && (fontName == "DIN Offc" || fontName == "DIN OT"))
                    {
                        if ((currParagraph != null && currParagraph.IsContainDinOffcFont()))
                        {
                            height = textEQField.Bounds.Height * DEF_DINOFFC_TEXT_FACTOR;
                        }
                    }
                    RectangleF bounds = new RectangleF(textEQField.Bounds.X, textEQField.Bounds.Y + height, textEQField.Bounds.Width, textEQField.Bounds.Height);
                    PdfFont pdfFont = null;
                    string fontStyle = GetEmbedFontStyle(charFormat);
                    if (!string.IsNullOrEmpty(fontStyle))
                    {
                        fontStyle = charFormat.GetFontNameToRender(scriptType) + "_" + fontStyle;
                    }
                    if (m_privateFontStream != null && (m_privateFontStream.ContainsKey(fontStyle) || m_privateFontStream.ContainsKey(charFormat.GetFontNameToRender(scriptType))))
                    {
                        pdfFont = this.CreatePdfFont(fontStyle, charFormat.GetFontNameToRender(scriptType), font.Size, GetFontStyle(font.Style));
                    }
                    else
                    {
                        pdfFont = CreatePdfFont(font, this.EmbedFonts || this.EmbedCompleteFonts, EmbedCompleteFonts, textEQField.Text);
                    }
                    PdfStringFormat format = PDFGraphics.ConvertFormat(drawFormat, charFormat.ComplexScript || EnableComplexScript);
                    PdfBrush pdfBrush = new PdfSolidBrush(color);
                    if (this.FallbackFonts != null && this.FallbackFonts.Count > 0)
                    {
                        pdfFont = GetFallbackPdfFont(pdfFont, font, textEQField.Text, scriptType, format);
                    }
                    PDFGraphics.DrawString(textEQField.Text, pdfFont, pdfBrush, bounds, format, true);
                }
                else if (lastLine < ltEQField.ChildEQFileds.Count)
                {
                    //Draw Childs
                    DrawEquationField(scriptType, ltEQField.ChildEQFileds[lastLine], charFormat);
                }
            }
        }
        internal void DrawEditableDropDown(Syncfusion.DocIO.DLS.WDropDownFormField dropDownFormField, LayoutedWidget ltWidget)
        {
            if(string.IsNullOrEmpty(dropDownFormField.Name))
                dropDownFormField.Name = "dropdownformfield" ;
            float adjust = 15.0f;
            adjust += ltWidget.Bounds.Width;
            ltWidget.Bounds = new RectangleF(ltWidget.Bounds.X, ltWidget.Bounds.Y, adjust, ltWidget.Bounds.Height);

            PdfComboBoxField comboBoxField = new PdfComboBoxField(this.PDFGraphics.Page, dropDownFormField.Name);
            comboBoxField.Editable = true;
            comboBoxField.Bounds = ltWidget.Bounds;
            comboBoxField.ToolTip = dropDownFormField.StatusBarHelp ;
            comboBoxField.BorderColor = Color.Empty;
            comboBoxField.Visible = dropDownFormField.Enabled;
            comboBoxField.Font = new PdfTrueTypeFont(dropDownFormField.CharacterFormat.GetFontToRender(dropDownFormField.ScriptType));
            for (int k = 0, cnt = dropDownFormField.DropDownItems.Count; k <= cnt - 1; ++k)
            {
                comboBoxField.Items.Add(new PdfListFieldItem(dropDownFormField.DropDownItems[k].Text, dropDownFormField.DropDownItems[k].Text));
            }
            if (comboBoxField.Items.Count > 0)
            {
                comboBoxField.SelectedIndex = dropDownFormField.DropDownSelectedIndex;
                comboBoxField.SelectedValue = dropDownFormField.DropDownValue;
            }
            if (this.AutoTag)
            {
                comboBoxField.PdfTag = this.CreateAutoTag(PdfTagType.Form, "", "", IsOverLappedShapeWidget(ltWidget));
            }
            (this.PDFGraphics.Page as PdfPage).Document.Form.Fields.Add(comboBoxField);
            }
            #endregion

        #region Common Methods for EquationField Rendering

        private void AlignEqFieldSwitches(LayoutedEQFields ltEQField, float xPosition, float yPosition)
        {
            float height = yPosition - GetTopMostY(ltEQField, yPosition);
            if (height != 0)//move to max height of the childs to make sure that it is not overlap with parent text.
               ShiftEqFieldXYPosition(ltEQField, xPosition, height);
        }

        internal void ShiftEqFieldXYPosition(LayoutedEQFields ltEQField, float xPosition, float yPosition)
        {
            if (ltEQField is TextEQField)
            {
                RectangleF rect = (ltEQField as TextEQField).Bounds;
                (ltEQField as TextEQField).Bounds = new RectangleF(rect.X + xPosition, rect.Y + yPosition, rect.Width, rect.Height);
            }
            else if (ltEQField is LineEQField)
            {
                PointF point1 = (ltEQField as LineEQField).Point1;
                PointF point2 = (ltEQField as LineEQField).Point2;
                (ltEQField as LineEQField).Point1 = new PointF(point1.X + xPosition, point1.Y + yPosition);
                (ltEQField as LineEQField).Point2 = new PointF(point2.X + xPosition, point2.Y + yPosition);
                RectangleF rect = (ltEQField as LineEQField).Bounds;
                (ltEQField as LineEQField).Bounds = new RectangleF(rect.X + xPosition, rect.Y + yPosition, rect.Width, rect.Height);
            }
            else if (ltEQField != null)
            {
                ltEQField.Bounds = new RectangleF(ltEQField.Bounds.X + xPosition, ltEQField.Bounds.Y + yPosition, ltEQField.Bounds.Width, ltEQField.Bounds.Height);
                for (int i = 0; i < ltEQField.ChildEQFileds.Count; i++)
                {
                    ShiftEqFieldXYPosition(ltEQField.ChildEQFileds[i], xPosition, yPosition);

                }
            }
        }

        public void GenerateErrorFieldCode(LayoutedEQFields ltEQFiled, float xPosition, float yPosition, WCharacterFormat charFormat)
        {
            //Generating the error field code.
            TextEQField ltErrorFields = new TextEQField();
            ltErrorFields.Text = "Error!";
            ltErrorFields.Font = charFormat.Document.FontSettings.GetFont("Calibri", 11, FontStyle.Bold, Syncfusion.Office.FontScriptType.English);
            ltErrorFields.Bounds = new RectangleF(new PointF(xPosition, yPosition), MeasureString(ltErrorFields.Text, ltErrorFields.Font, null, charFormat, false, Syncfusion.Office.FontScriptType.English));

            float ascent = GetAscent(ltErrorFields.Font, Syncfusion.Office.FontScriptType.English);
            ShiftEqFieldYPosition(ltErrorFields, -ascent);
            ltEQFiled.ChildEQFileds.Add(ltErrorFields);
            ltEQFiled.Bounds = ltErrorFields.Bounds;
        }

        public void ShiftEqFieldYPosition(LayoutedEQFields LayoutedEQFields, float yPosition)
        {
            if (LayoutedEQFields is TextEQField)
            {
                TextEQField ltEQField = LayoutedEQFields as TextEQField;
                ltEQField.Bounds = new RectangleF(ltEQField.Bounds.X, ltEQField.Bounds.Y + yPosition, ltEQField.Bounds.Width, ltEQField.Bounds.Height);
            }
            else if (LayoutedEQFields is LineEQField)
            {
                LineEQField ltEQField = LayoutedEQFields as LineEQField;
                ltEQField.Point1 = new PointF(ltEQField.Point1.X, ltEQField.Point1.Y + yPosition);
                ltEQField.Point2 = new PointF(ltEQField.Point2.X, ltEQField.Point2.Y + yPosition);
                ltEQField.Bounds = new RectangleF(ltEQField.Bounds.X, ltEQField.Bounds.Y + yPosition, ltEQField.Bounds.Width, ltEQField.Bounds.Height);
            }
            else if (LayoutedEQFields != null)
            {
                LayoutedEQFields.Bounds = new RectangleF(LayoutedEQFields.Bounds.X, LayoutedEQFields.Bounds.Y + yPosition, LayoutedEQFields.Bounds.Width, LayoutedEQFields.Bounds.Height);
                for (int i = 0; i < LayoutedEQFields.ChildEQFileds.Count; i++)
                {
                    ShiftEqFieldYPosition(LayoutedEQFields.ChildEQFileds[i], yPosition);
                }
            }
        }

        internal float GetTopMostY(LayoutedEQFields ltEQField, float minY)
        {
            if (ltEQField is TextEQField)
            {
                if (ltEQField.Bounds.Y < minY)
                {
                    minY = ltEQField.Bounds.Y;
                }
            }
            else if (ltEQField is LineEQField)
            {
                if ((ltEQField as LineEQField).Point1.Y < minY)
                {
                    minY = (ltEQField as LineEQField).Point1.Y;
                }
            }
            else if (ltEQField != null)
            {
                if (ltEQField.Bounds.Y < minY)
                {
                    minY = ltEQField.Bounds.Y;
                }
                foreach (LayoutedEQFields ltChildEQField in ltEQField.ChildEQFileds)
                {
                    float maxY = GetTopMostY(ltChildEQField, minY);
                    if (maxY < minY)
                        minY = maxY;
                }
            }
            return minY;
        }
        #endregion
    }
}
