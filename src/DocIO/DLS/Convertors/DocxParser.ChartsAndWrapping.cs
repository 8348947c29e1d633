using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.OfficeChart;
using Syncfusion.OfficeChart.Implementation;
#if !IOSCHART
using Syncfusion.OfficeChart.Implementation.Charts;
#endif
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
using System.Globalization;
using System.IO;


namespace Syncfusion.DocIO.DLS.Convertors
{
    internal partial class DocxParser
    {
#if !IOSCHART
        private void ParsePictureVerticalPosition(XmlReader reader, ShapeBase shape)
        {
            while (reader.NodeType != XmlNodeType.Element)
            {
                reader.Read();
            }
            if (reader.LocalName != "positionV")
            {
                throw new XmlException("PositionV");
            }
            if (!reader.IsEmptyElement)
            {
                string tagName = reader.LocalName;
                string relativeFrom = reader.GetAttribute("relativeFrom");
                reader.Read();
                if (tagName != reader.LocalName || reader.NodeType != XmlNodeType.EndElement)
                {
                    bool bPos = false;
                    string align;
                    VerticalOrigin vertOrigin = VerticalOrigin.Margin;
                    if (!string.IsNullOrEmpty(relativeFrom))
                    {
                        vertOrigin = GetVertOrigin(relativeFrom);
                    }
                    SkipWhitespaces(reader);
                    while (reader.LocalName != "positionV")
                    {
                        bPos = false;
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            string tag = reader.LocalName;
                            switch (tag)
                            {
                                case "align":
                                    {
                                        align = reader.ReadString();
                                        if (align != null)
                                        {
                                            shape.VerticalAlignment = GetVertAlign(align);
                                        }
                                        shape.VerticalOrigin = vertOrigin;
                                        break;
                                    }
                                case "posOffset":
                                    {
                                        float value = float.MaxValue;
                                        float.TryParse(reader.ReadString(), NumberStyles.Number, CultureInfo.InvariantCulture, out value);
                                        if (value != float.MaxValue)
                                        {
                                            shape.VerticalPosition = (float)Math.Round(value / 12700f, 2);
                                        }
                                        shape.VerticalOrigin = vertOrigin;
                                        break;
                                    }
                                case "pctPosVOffset":
                                    {
                                        shape.IsRelativeVerticalPosition = true;
                                        float value = float.MaxValue;
                                        float.TryParse(reader.ReadString(), NumberStyles.Number, CultureInfo.InvariantCulture, out value);
                                        if (value != float.MaxValue)
                                        {
                                            shape.RelativeVerticalPosition = (float)Math.Round(value / 1000f, 2);
                                        }
                                        shape.RelativeVerticalOrigin = vertOrigin;
                                        break;
                                    }
                            }
                            if (!bPos)
                                reader.Read();
                        }
                        else
                        {
                            reader.Read();
                        }
                        SkipWhitespaces(reader);
                    }
                }
            }
        }
#endif

        private void ParseWrappingType(XmlReader reader, WrapFormat wrapFormat)
        {
            string wrapText = reader.GetAttribute("wrapText");
            if (wrapText == null)
                return;
            switch (wrapText)
            {
                case "right":
                    wrapFormat.TextWrappingType = TextWrappingType.Right;
                    break;
                case "left":
                    wrapFormat.TextWrappingType = TextWrappingType.Left;
                    break;
                case "bothSides":
                    wrapFormat.TextWrappingType = TextWrappingType.Both;
                    break;
                case "largest":
                    wrapFormat.TextWrappingType = TextWrappingType.Largest;
                    break;
            }
        }

        private void ParseWrapPolygon(XmlReader reader, IEntity entity)
        {
            reader.Read();
            while (reader.NodeType != XmlNodeType.Element)
            {
                reader.Read();
            }
            if (reader.LocalName != "wrapPolygon")
            {
                throw new XmlException("Unexpected xml tag " + reader.LocalName);
            }
            if (!reader.IsEmptyElement)
            {
                string tag = reader.LocalName;
                reader.Read();
                if (tag != reader.LocalName || reader.NodeType != XmlNodeType.EndElement)
                {
                    WrapPolygon wPolygon = null;
                    if (entity is WPicture)
                    {
                        (entity as WPicture).WrapPolygon = new WrapPolygon();
                        wPolygon = (entity as WPicture).WrapPolygon;
                    }
                    else if (entity is Shape)
                    {
                        (entity as Shape).WrapFormat.WrapPolygon = new WrapPolygon();
                        wPolygon = (entity as Shape).WrapFormat.WrapPolygon;
                    }
                    else if (entity is GroupShape)
                    {
                        (entity as GroupShape).WrapFormat.WrapPolygon = new WrapPolygon();
                        wPolygon = (entity as GroupShape).WrapFormat.WrapPolygon;
                    }
                    else if(entity is WChart)
                    {
                        (entity as WChart).WrapFormat.WrapPolygon=new WrapPolygon();
                        wPolygon = (entity as WChart).WrapFormat.WrapPolygon;
                    }
                    else if(entity is WTextBox)
                    {
                        (entity as WTextBox).TextBoxFormat.WrapPolygon = new WrapPolygon();
                        wPolygon = (entity as WTextBox).TextBoxFormat.WrapPolygon;
                    }
                    string edit = reader.GetAttribute("edited");
                    if (!string.IsNullOrEmpty(edit))
                    {
                        wPolygon.Edited = edit == "0" || edit == "false" ? false : true;
                    }
                    SkipWhitespaces(reader);
                    while (reader.LocalName != "wrapPolygon")
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            float positionX;
                            float positionY;
                            string attribute;
                            switch (reader.LocalName)
                            {
                                case "start":
                                case "lineTo":
                                    {
                                        positionX = float.MaxValue;
                                        positionY = float.MaxValue;

                                        attribute = reader.GetAttribute("x");
                                        if (!string.IsNullOrEmpty(attribute))
                                        {
                                            float.TryParse(attribute, NumberStyles.Number, CultureInfo.InvariantCulture, out positionX);
                                        }

                                        attribute = reader.GetAttribute("y");
                                        if (!string.IsNullOrEmpty(attribute))
                                        {
                                            float.TryParse(attribute, NumberStyles.Number, CultureInfo.InvariantCulture, out positionY);
                                        }

                                        if (positionX != float.MaxValue && positionY != float.MaxValue)
                                        {
                                            wPolygon.Vertices.Add(new PointF(positionX, positionY));
                                        }                                        
                                        break;
                                    }
                            }
                            reader.Read();
                        }
                        else
                        {
                            reader.Read();
                        }
                        SkipWhitespaces(reader);
                    }
                    reader.Read();
                }
            }
        }
#region Parsing Chart
        
        private ParagraphItem ParseChart(XmlReader picReader, ParagraphItemCollection paraItems, MemoryStream drawingStream)
        {
            WChart chart = new WChart(m_doc);
            picReader = UtilityMethods.CreateReader(drawingStream);
            picReader.Read();
            ParseShapeBaseProperties(picReader, chart, drawingStream);
            return chart;
        }

        private void ParseChartRelations(Stream stream, Dictionary<string, DictionaryEntry> relations)
        {
            XmlReader reader = UtilityMethods.CreateReader(stream);

            ParseRelations(reader, relations);
        }

        private void ParseGraphicData(XmlReader reader, WChart chart, MemoryStream drawingStream)
        {
            while (reader.NodeType != XmlNodeType.Element)
            {
                reader.Read();
            }
            if (reader.LocalName != "graphicData")
            {
            throw new XmlException("Unexpected xml tag " + reader.LocalName);
            }
            if (!reader.IsEmptyElement)
            {
                string tag = reader.LocalName;
                reader.Read();
                if (tag != reader.LocalName || reader.NodeType != XmlNodeType.EndElement)
                {
                    SkipWhitespaces(reader);
                    string chartRelationID = reader.GetAttribute("id", IsStrict ? "http://purl.oclc.org/ooxml/officeDocument/relationships" : "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
                    string strFilePath;
                    Dictionary<string, DictionaryEntry> dicFileRelations;
                    DictionaryEntry relationEntry;
                    if (StartsWithExt(m_currentFile, "header") || StartsWithExt(m_currentFile, "footer") || IsInFootnote || IsInEndnote || IsInComments)
                    {
                        if (IsInComments)
                            dicFileRelations = GetFileRelations("comments.xml.rels");
                        else
                            dicFileRelations = GetFileRelations(m_currentFile);
                        relationEntry = dicFileRelations[chartRelationID];
                        strFilePath = (string)relationEntry.Value;
                    }
                    else
                    {
                        strFilePath = m_docRelations[chartRelationID].Value.ToString();
                    }

                    int startPos = strFilePath.LastIndexOf('/');

                    if ((startPos > 0) && (strFilePath.Substring(startPos + 1, strFilePath.Length - (startPos + 1)).Length > 0))
                        strFilePath = strFilePath.Replace(strFilePath.Substring(0, startPos + 1), null);
                    if (strFilePath.Contains("chartEx"))
                        chart.Is2016Chart = true;
                    PartContainer wordPartContainer = m_doc.DocxPackage.FindPartContainer("word/charts/");
                    if (wordPartContainer != null && wordPartContainer.Relations.ContainsKey("word/charts/_rels/" + strFilePath + ".rels"))
                    {
                        Relations relations = wordPartContainer.Relations["word/charts/_rels/" + strFilePath + ".rels"];
                        ParseChartRelations(relations.DataStream, ChartRelations);
                    }

                    XmlReader chartReader = UtilityMethods.CreateReader(wordPartContainer.XmlParts[strFilePath].DataStream);
                    if (chart.Is2016Chart)
                        chartReader.ReadToDescendant("cx:externalData");
                    else
                    chartReader.ReadToDescendant("c:externalData");
                    string chartID = chartReader.GetAttribute("id", IsStrict ? "http://purl.oclc.org/ooxml/officeDocument/relationships" : "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
                    string chartUserShapeRelation = string.Empty;
                    ChartImpl chartImpl = chart.OfficeChart as ChartImpl;
                    while (chartReader.Read())
                    {
                        SkipWhitespaces(chartReader);
                        if (chartReader.LocalName == "chartSpace")
                            break;
                        else if (chartReader.LocalName == "userShapes")
                        {
                            chartUserShapeRelation = chartReader.GetAttribute("id", IsStrict ? "http://purl.oclc.org/ooxml/officeDocument/relationships" : "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
                            break;
                        }

                    }
                    foreach (string relationID in ChartRelations.Keys)
                    {
                        DictionaryEntry relation = ChartRelations[relationID];
                        string strTargetPath = relation.Value.ToString();
                        int iExtLength = strTargetPath.Length - (strTargetPath.Contains(".") ? strTargetPath.LastIndexOf('.') : 0);
                        string strTargetFileName = strTargetPath.Substring(0, strTargetPath.Length - iExtLength);

                        if (!object.Equals(relation.Key, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/oleObject") && string.Equals(GetExtension(strTargetPath), ".xlsx") || (object.Equals(relation.Key, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/oleObject") && strTargetPath.EndsWith(".xltx")))
                        {
                            int index = strTargetPath.Contains("/") ? strTargetPath.LastIndexOf('/') : 0;
                            strTargetPath = strTargetPath.Substring(index + 1, strTargetPath.Length - index - 1);
                            iExtLength = strTargetPath.Length - (strTargetPath.Contains(".") ? strTargetPath.LastIndexOf('.') : 0);
                            strTargetFileName = strTargetPath.Substring(0, strTargetPath.Length - iExtLength);
                            PartContainer embeddingsContainer = m_doc.DocxPackage.FindPartContainer("word/embeddings/");
                            if (embeddingsContainer != null && embeddingsContainer.XmlParts.ContainsKey(strTargetPath))
                            {
                                Stream chartItem = embeddingsContainer.XmlParts[strTargetPath].DataStream;
                                chart.DocxProps.Add(strTargetFileName, chartItem);
                                chartImpl.ChartIteams.Add(relation.Value.ToString(), chartItem);
                            }
                            if (relationID == chartID)
                                chart.InternalDataPath = strTargetPath.EndsWith(".xltx") ? strTargetPath : strTargetFileName;
                        }
                        else if (object.Equals(relation.Key, "http://schemas.microsoft.com/office/2011/relationships/chartColorStyle"))
                        {
                            if (wordPartContainer != null && wordPartContainer.XmlParts.ContainsKey(strTargetPath))
                            {
                                Stream chartItem = wordPartContainer.XmlParts[strTargetPath].DataStream;
                                chart.DocxProps.Add(strTargetFileName + "/chartColorStyle", chartItem);
                                chartImpl.ChartIteams.Add(relation.Value.ToString(), chartItem);
                            }
                        }
                        else if (object.Equals(relation.Key, "http://schemas.microsoft.com/office/2011/relationships/chartStyle"))
                        {
                            if (wordPartContainer != null && wordPartContainer.XmlParts.ContainsKey(strTargetPath))
                            {
                                Stream chartItem = wordPartContainer.XmlParts[strTargetPath].DataStream;
                                chart.DocxProps.Add(strTargetFileName + "/chartStyle", chartItem);
                                chartImpl.ChartIteams.Add(relation.Value.ToString(), chartItem);
                            }
                        }
                        else if (object.Equals(relation.Key, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/chartUserShapes"))
                        {
                            int index = strTargetPath.Contains("/") ? strTargetPath.LastIndexOf('/') : 0;
                            strTargetPath = strTargetPath.Substring(index + 1, strTargetPath.Length - index - 1);
                            iExtLength = strTargetPath.Length - (strTargetPath.Contains(".") ? strTargetPath.LastIndexOf('.') : 0);
                            strTargetFileName = strTargetPath.Substring(0, strTargetPath.Length - iExtLength);
                            PartContainer drawingsContainer = m_doc.DocxPackage.FindPartContainer("word/drawings/");
                            if (drawingsContainer != null && drawingsContainer.XmlParts.ContainsKey(strTargetPath))
                            {
                                Stream chartItem = drawingsContainer.XmlParts[strTargetPath].DataStream;
                                chart.DocxProps.Add(strTargetFileName + "/chartUserShapes", chartItem);
                                chartImpl.ChartIteams.Add(relation.Value.ToString(), chartItem);
                                if (drawingsContainer.Relations.Count > 0 && drawingsContainer.Relations.ContainsKey("word/drawings/_rels/" + strTargetPath + ".rels"))
                                {
                                    chartImpl.ChartIteams.Add((relation.Value.ToString()) + "/relation", drawingsContainer.Relations["word/drawings/_rels/" + strTargetPath + ".rels"].DataStream);
                                    chart.DocxProps.Add(strTargetFileName + "/relation", drawingsContainer.Relations["word/drawings/_rels/" + strTargetPath + ".rels"].DataStream);
                                }
                            }
                            if (relationID == chartUserShapeRelation)
                            {
                                chart.UserShapes = strTargetFileName;
                            }
                        }
                        else if (object.Equals(relation.Key, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/oleObject") && IsExcelSheet(strTargetPath) && IsExternalHyperlink.ContainsKey(relationID) && IsExternalHyperlink[relationID])
                        {
                            chart.ExternalDataPath = strTargetPath;
                            chart.IsExternalRelation = true;
                        }
                        else if (object.Equals(relation.Key, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image"))
                        {
                            int index = strTargetPath.Contains("/") ? strTargetPath.LastIndexOf('/') : 0;
                            strTargetPath = strTargetPath.Substring(index + 1, strTargetPath.Length - index - 1);
                            iExtLength = strTargetPath.Length - (strTargetPath.Contains(".") ? strTargetPath.LastIndexOf('.') : 0);
                            strTargetFileName = strTargetPath.Substring(0, strTargetPath.Length - iExtLength);
                            PartContainer drawingsContainer = m_doc.DocxPackage.FindPartContainer("word/media/");
                            if (drawingsContainer != null && drawingsContainer.XmlParts.ContainsKey(strTargetPath))
                            {
                                chartImpl.RelationPreservedStreamCollection.Add(relationID, drawingsContainer.XmlParts[strTargetPath].DataStream);
                            }
                        }
                    }

                    chartReader = UtilityMethods.CreateReader(wordPartContainer.XmlParts[strFilePath].DataStream);
                    Syncfusion.OfficeChart.Implementation.XmlSerialization.RelationCollection chartRelations = new Syncfusion.OfficeChart.Implementation.XmlSerialization.RelationCollection();
                    foreach (System.Collections.Generic.KeyValuePair<string, DictionaryEntry> entry in ChartRelations)
                    {
                        relationEntry = entry.Value;
                        Syncfusion.OfficeChart.Implementation.XmlSerialization.Relation relation = new Syncfusion.OfficeChart.Implementation.XmlSerialization.Relation(relationEntry.Value.ToString(), relationEntry.Key.ToString());
                        chartRelations[entry.Key] = relation;
                    }
                    if(!string.IsNullOrEmpty(chart.InternalDataPath)&&chart.DocxProps.ContainsKey(chart.InternalDataPath))
                    chart.Workbook.DataHolder.ParseDocument(chart.DocxProps[chart.InternalDataPath]);
                    else
                    chartImpl.HasExternalWorkbook=true;
                    ParseChartWorkbookThemes(chart.Workbook);
                    double version = string.IsNullOrEmpty(m_appVersion) ? 16 : Convert.ToDouble(m_appVersion, CultureInfo.InvariantCulture);
                    if (chart.Is2016Chart)
                    {
                        Syncfusion.OfficeChart.Implementation.XmlSerialization.Charts.ChartExParser parser = new Syncfusion.OfficeChart.Implementation.XmlSerialization.Charts.ChartExParser(chart.Workbook);
                        parser.ParseChartEx(chartReader, chartImpl, chartRelations);
                    }
                    else
                    {
                        Syncfusion.OfficeChart.Implementation.XmlSerialization.Charts.ChartParser chartParser = new Syncfusion.OfficeChart.Implementation.XmlSerialization.Charts.ChartParser(chart.Workbook);
                        chartParser.ParseChart(chartReader, chart.OfficeChart as ChartImpl, chartRelations, version);
                    }
                    ChartRelations.Clear();
                    string[] RelationPreservedStreamCollection = new string[chartImpl.RelationPreservedStreamCollection.Keys.Count];
                    chartImpl.RelationPreservedStreamCollection.Keys.CopyTo(RelationPreservedStreamCollection, 0);
                    for (int keyItem = 0; keyItem < RelationPreservedStreamCollection.Length; keyItem++)
                    {
                        if (RelationPreservedStreamCollection[keyItem].StartsWith("rId") && chartImpl.RelationPreservedStreamCollection.ContainsKey(RelationPreservedStreamCollection[keyItem]))
                        {
                            chartImpl.RelationPreservedStreamCollection.Remove(RelationPreservedStreamCollection[keyItem]);
                        }
                    }
                }
            }
        }

        private bool IsExcelSheet(string relation)
        {
            string extension = GetExtension(relation);
            return string.Equals(extension, ".xlsx") || string.Equals(extension, ".xlsm");
        }
        private string GetExtension(string path)
        {
            if (string.IsNullOrEmpty(path))
                return string.Empty;
            if (!path.Contains("."))
                return path;
            return path.Substring(path.LastIndexOf("."));
        }

        private void ParseChartWorkbookThemes(WorkbookImpl workBook)
        {

            workBook.DataHolder.Parser.m_dicThemeColors = new Dictionary<string, Color>(m_doc.Themes.SchemeColor.Count);
            foreach (KeyValuePair<string, System.Drawing.Color> item in m_doc.Themes.SchemeColor)
            {
                workBook.DataHolder.Parser.m_dicThemeColors.Add(item.Key, item.Value);
            }

            //Fix, when chart has no scheme color "tx1", "tx2"
            if (!workBook.DataHolder.Parser.m_dicThemeColors.ContainsKey("tx1") && workBook.DataHolder.Parser.m_dicThemeColors.ContainsKey("dk1"))
                workBook.DataHolder.Parser.m_dicThemeColors.Add("tx1", workBook.DataHolder.Parser.m_dicThemeColors["dk1"]);
            if (!workBook.DataHolder.Parser.m_dicThemeColors.ContainsKey("tx2") && workBook.DataHolder.Parser.m_dicThemeColors.ContainsKey("dk2"))
                workBook.DataHolder.Parser.m_dicThemeColors.Add("tx2", workBook.DataHolder.Parser.m_dicThemeColors["dk2"]);

            if (workBook.MajorFonts != null)
                workBook.MajorFonts.Clear();
            else
                workBook.MajorFonts = new Dictionary<string, FontImpl>();
            if (workBook.MinorFonts != null)
                workBook.MinorFonts.Clear();
            else
                workBook.MinorFonts = new Dictionary<string, FontImpl>();
            string[] values = new string[3] { "latin", "ea", "cs" };
            for (int i = 0; i < values.Length; i++)
            {
                switch (values[i])
                {
                    case "latin":
                        FontImpl font = workBook.CreateFont(null, false) as FontImpl;
                        font.Size = 11.0;
                        font.FontName = m_majorLatinFontName;
                        workBook.MajorFonts.Add(values[i], font);

                        font = workBook.CreateFont(null, false) as FontImpl;
                        font.Size = 11.0;
                        font.FontName = m_minorLatinFontName;
                        workBook.MinorFonts.Add(values[i], font);
                        break;
                    case "ea":
                        font = workBook.CreateFont(null, false) as FontImpl;
                        font.Size = 11.0;
                        font.FontName = m_majorEaFontName;
                        workBook.MajorFonts.Add(values[i], font);

                        font = workBook.CreateFont(null, false) as FontImpl;
                        font.Size = 11.0;
                        font.FontName = m_minorEaFontName;
                        workBook.MinorFonts.Add(values[i], font);
                        break;
                    case "cs":
                        font = workBook.CreateFont(null, false) as FontImpl;
                        font.Size = 11.0;
                        font.FontName = m_minorCsFontName;
                        workBook.MajorFonts.Add(values[i], font);

                        font = workBook.CreateFont(null, false) as FontImpl;
                        font.Size = 11.0;
                        font.FontName = m_minorCsFontName;
                        workBook.MinorFonts.Add(values[i], font);
                        break;
                }
            }
        }

        /// <summary>
        /// Sets the category range.
        /// </summary>
        /// <param name="categoryRange">The category range.</param>
        /// <param name="chartSheet">The chart sheet.</param>
        /// <param name="chart">The chart.</param>
        private void SetCategortyRange(string categoryRange, WorksheetImpl chartSheet, ChartImpl chart)
        {
            List<string> cateRange = new List<string>();
            if (categoryRange.Contains(","))
            {
                string[] strsplit = categoryRange.Split(new char[] { ',' });
                for (int i = 0; i < strsplit.Length; i++)
                {
                    cateRange.Add(categoryRange.Split(new char[] { ',' })[i]);
                }
            }
            else
            {
                cateRange.Add(categoryRange);
            }
            string[] cateRangevalues = cateRange.ToArray();
            if (cateRangevalues != null && cateRangevalues.Length > 0)
            {
                for (int i = 0, j = 0; i < cateRangevalues.Length; i++)
                {
                    foreach (IRange range in chartSheet[cateRangevalues[i].Split('!')[1]])
                    {

                        if (chart.CategoryLabelValues == null)
                        {
                            if (((chart.Series[0] as ChartSerieImpl).EnteredDirectlyCategoryLabels == null) || (j >= (chart.Series[0] as ChartSerieImpl).EnteredDirectlyCategoryLabels.Length))
                                break;
                            chartSheet[range.AddressLocal].Value2 = (chart.Series[0] as ChartSerieImpl).EnteredDirectlyCategoryLabels[j++];
                        }
                        else
                        {
                            if (j >= chart.CategoryLabelValues.Length)
                                break;
                            chartSheet[range.AddressLocal].Value2 = chart.CategoryLabelValues[j++];
                        }
                    }
                }
            }
        }
#endregion

    }
}
