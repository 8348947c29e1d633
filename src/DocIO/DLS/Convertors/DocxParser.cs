/*
 * Reads the parts of an unpacked Word package in a fixed order, hands each one to its own parser,
 * and then fills content controls from the package's custom XML data. ParseDocument(Package)
 * drives the sequence: relation files first, then theme, numbering, styles, notes, settings,
 * comments, the main document, extended comments, web settings, font table and the VBA parts.
 * After that it attaches the custom UI containers and the customXml container to the document. For
 * custom XML, SortCustomXmlbyRid reorders the parts by relationship id. MapContentControl then
 * groups the parser's block, inline and cell content control lists by the itemProps part whose
 * itemID equals their store item id, and the Reset methods write each mapped XPath value into its
 * control. The shared m_reader field is reused, opened and closed, for each XML part read through
 * it, and m_doc receives every parsed result.
 */
#region Namespaces

using System;
using System.Collections.Generic;

using System.IO;
using System.Xml;
using System.Globalization;
using System.Web;
using Syncfusion.Office;
using Syncfusion.Compression.Zip;

#endregion

namespace Syncfusion.DocIO.DLS.Convertors
{
    /// <summary>
    /// Parser class for .Docx documents
    /// </summary>
    internal partial class DocxParser: DocumentParser
    {
        #region Parser Implementations

        /// <summary>
        /// Parses the document.
        /// </summary>
        /// <param name="wordPackage">Word package.</param>
        private void ParseDocument(Package wordPackage)
        {
            // Relations dictionary keys are full package paths such as
            // "word/_rels/fontTable.xml.rels", while XmlParts keys in the same container are names
            // relative to "word/", as in "styles.xml". Both relation files are read before any XML
            // part of the container.
            PartContainer container = wordPackage.FindPartContainer("word/");

            if (container.Relations.ContainsKey("word/_rels/fontTable.xml.rels"))
            {
                ParseFontTableRelations(container.Relations["word/_rels/fontTable.xml.rels"].DataStream);
            }

            // The relations key for the main document is built from m_documentPath, so the
            // relation file must be named after that part with ".rels" appended under
            // "word/_rels/".
            if (container.Relations.ContainsKey("word/_rels/" + m_documentPath + ".rels"))
            {
                ParseDocumentRelations(container.Relations["word/_rels/" + m_documentPath + ".rels"].DataStream);
            }
            // The theme has its own container. The name theme1.xml is tried first; otherwise the
            // first key containing "theme", in the dictionary's enumeration order, is used. If
            // neither is present, the theme is skipped and DocHasThemes is left untouched.
            container = wordPackage.FindPartContainer("word/theme/");
            string themePath = "theme1.xml";

            if (!container.XmlParts.ContainsKey(themePath))
            {
                foreach (string key in container.XmlParts.Keys)
                {
                    if (key.Contains("theme"))
                    {
                        themePath = key;
                        break;
                    }
                }
            }

            if (container.XmlParts.ContainsKey(themePath))
            {
                ParseThemes(container.XmlParts[themePath].DataStream);
                // The flag is set only after the theme stream has been handed to ParseThemes, and
                // only when a theme part was found.
                this.m_doc.DocHasThemes = true;
            }

            // Switches back to the "word/" container, because the variable still points at the
            // theme container. Numbering uses the same lookup as the theme: the exact name first,
            // then the first key containing "numbering".
            container = wordPackage.FindPartContainer("word/");

            string numberingPath = "numbering.xml";

            if (!container.XmlParts.ContainsKey(numberingPath))
            {
                foreach (string key in container.XmlParts.Keys)
                {
                    if (key.Contains("numbering"))
                    {
                        numberingPath = key;
                        break;
                    }
                }
            }

            if (container.XmlParts.ContainsKey(numberingPath))
            {
                Part numberingPart = container.XmlParts[numberingPath];
                // A null part, a null stream or a zero-length stream skips numbering entirely, so
                // an empty numbering part produces no reader. The shared m_reader is closed right
                // after use so it can be reassigned for the styles part.
                if (numberingPart != null)
                {
                    if (numberingPart.DataStream != null && numberingPart.DataStream.Length > 0)
                    {
                        this.m_reader = UtilityMethods.CreateReader(numberingPart.DataStream);
                        ParseNumberings(this.m_reader);
                        this.m_reader.Close();
                    }
                }
            }

            // The styles part is found the same way: styles.xml, or else the first key containing
            // "styles". Its stream is given to a fresh reader without a length check.
            string stylesPath = "styles.xml";

            if (!container.XmlParts.ContainsKey(stylesPath))
            {
                foreach (string key in container.XmlParts.Keys)
                {
                    if (key.Contains("styles"))
                    {
                        stylesPath = key;
                        break;
                    }
                }
            }
            if (container.XmlParts.ContainsKey(stylesPath))
            {
                // HasStyleSheets is set before ParseStyles runs, so the flag is already true while
                // the styles are being parsed.
                m_doc.HasStyleSheets = true;
                m_reader = UtilityMethods.CreateReader(container.XmlParts[stylesPath].DataStream);
                ParseStyles(m_reader);
                m_reader.Close();
            }

            // One method handles both note kinds. The flag is true for footnotes.xml and false for
            // endnotes.xml, and each is parsed only when its exact part name exists.
            if (container.XmlParts.ContainsKey("footnotes.xml"))
            {
                ParseFootnotePart(true);
            }

            if (container.XmlParts.ContainsKey("endnotes.xml"))
            {
                ParseFootnotePart(false);
            }


            
            // Settings relations are read before settings.xml itself. Both lookups use exact
            // names, with no fallback search.
            if (container.Relations.ContainsKey("word/_rels/" + "settings.xml.rels"))
            {
                ParseSettingsRelations(container.Relations["word/_rels/" + "settings.xml.rels"].DataStream);            
            }

            if (container.XmlParts.ContainsKey("settings.xml"))
            {
                ParseSettings(container.XmlParts["settings.xml"].DataStream);
            }

            //Comments should be parsed before document part - for revision support.
            if (container.XmlParts.ContainsKey("comments.xml"))
            {
                ParseComments();
            }

            // Walking the keys and stopping at the first one equal to m_documentPath is the same
            // as an exact key check. The main document is therefore parsed only when a part with
            // exactly that name exists.
            foreach (string str in container.XmlParts.Keys)
            {
                if (str == this.m_documentPath)
                {
                    ParseDocument(container.XmlParts[this.m_documentPath].DataStream);
                    break;
                }
            }

            // The browser flag is reset after the document body is parsed and before
            // webSettings.xml is read, so any value that ParseWebSettings assigns later is not
            // overwritten here.
            m_doc.Settings.IsOptimizedForBrowser = false;
            //Should be parsed after document as the comments' para id and range start para is  mapped in ParseDocument Stage.
            if (container.XmlParts.ContainsKey("commentsExtended.xml"))
            {
                // The extended comments part is looked up again through FindPart. Parsing it needs
                // a non-null part with a non-empty stream, and SetParentParaIDAndIsResolved is
                // called only after that parse succeeds.
                Part commentsExtended = FindPart("word/", "commentsExtended.xml");
                if (commentsExtended != null)
                {
                    if (commentsExtended.DataStream != null && commentsExtended.DataStream.Length > 0)
                    {
                        this.m_reader = UtilityMethods.CreateReader(commentsExtended.DataStream);
                        ParseCommentsExtended(m_reader);
                        this.m_reader.Close();
                        //To assign parent comments.
                        m_doc.Comments.SetParentParaIDAndIsResolved();
                    }
                }
            }
            // Web settings, font table and each VBA part are optional and independent. Each one is
            // parsed only when its exact name exists under "word/".
            if (container.XmlParts.ContainsKey("webSettings.xml"))
            {
                ParseWebSettings(container.XmlParts["webSettings.xml"].DataStream);
            }
            if (container.XmlParts.ContainsKey("fontTable.xml"))
            {
                ParseFontTable(container.XmlParts["fontTable.xml"].DataStream);
            }
            // The binary VBA project and its signature parts are also stored in the XmlParts
            // dictionary, so they are found by the same key lookup as the XML parts.
            if (container.XmlParts.ContainsKey("vbaProject.bin"))
            {
                ParseVbaProject(container.XmlParts["vbaProject.bin"].DataStream);
            }

            if (container.XmlParts.ContainsKey("vbaProjectSignature.bin"))
            {
                ParseVbaProjectSignature(container.XmlParts["vbaProjectSignature.bin"].DataStream);
            }

            if (container.XmlParts.ContainsKey("vbaProjectSignatureAgile.bin"))
            {
                ParseVbaProjectSignatureAgile(container.XmlParts["vbaProjectSignatureAgile.bin"].DataStream);
            }

            if (container.XmlParts.ContainsKey("vbaData.xml"))
            {
                ParseVbaData(container.XmlParts["vbaData.xml"].DataStream);
            }

            // Custom UI containers are read from m_doc.DocxPackage, not from the wordPackage
            // argument. They are not parsed; the whole container is kept on the document when it
            // holds customUI.xml.
            container = m_doc.DocxPackage.FindPartContainer("customUI/");
            if (container.XmlParts.ContainsKey("customUI.xml"))
            {
                m_doc.CustomUIPartContainer = container;
            }

            container = m_doc.DocxPackage.FindPartContainer("userCustomization/");
            if (container.XmlParts.ContainsKey("customUI.xml"))
            {
                m_doc.UserCustomizationPartContainer = container;
            }

            //Parse CustomXml Part
            container = m_doc.DocxPackage.FindPartContainer("customXml/");
            // Binding happens only when the returned container's name is exactly "customXml/".
            // Sorting comes before the container is stored and bound, so both the document and the
            // content control mapping see the rId-ordered parts.
            if (container.Name == "customXml/")
            {
                SortCustomXmlbyRid(container);
                m_doc.CustomXMLContainer = container;
                BindCustomXmlData(container);
            }

            // For an alt chunk owner, a clone of the owner's customXml container is bound against
            // this parser's content controls. The clone is not stored on m_doc.
            if(m_doc.m_AltChunkOwner != null)
            {
                container = m_doc.m_AltChunkOwner.DocxPackage.FindPartContainer("customXml/").Clone();
                BindCustomXmlData(container);
            }            
        }

        /// <summary>
        /// Method to sort the exact sequence of custom xml parts from the document relationship rid element
        /// </summary>
        /// <param name="partContainer">CustomXml part container</param>
        private void SortCustomXmlbyRid(PartContainer partContainer)
        {
            // Scans the document relations that target "customxml/item" and parses the number
            // after "rid" from each key. A key whose number is smaller than the one before it
            // marks the set as out of order. For example, rId5 followed by rId3 gives 3 < 5, so
            // sorting is needed, and maxnumber becomes 5.
            Dictionary<string, Part> sortedXmlParts = new Dictionary<string, Part>();
            Dictionary<string, Part> prevXmlParts = partContainer.XmlParts;
            bool isOutOfOrder = false;
            int lastNumber = 0;
            int maxnumber = 0;
            foreach (string key in this.DocumentRelations.Keys)
            {
                if (DocumentRelations[key].Value.ToString().ToLower().Contains("customxml/item"))
                {
                    string relation = key.ToLower();
                    // A customXml relation whose id does not start with "rid" ends the scan. Only
                    // the numbers gathered so far decide whether the parts are resorted.
                    if (!relation.StartsWith("rid"))
                    {
                        break;
                    }
                    int number = 0;
                    // If TryParse fails, number stays 0. A key such as "ridx" therefore counts as
                    // 0 and marks the set out of order whenever an earlier number was positive.
                    Int32.TryParse(relation.Replace("rid", ""), out number);
                    if (!isOutOfOrder)
                    {
                        // Once the set is marked out of order, the flag is never cleared by later
                        // relations.
                        isOutOfOrder = (number < lastNumber);
                    }
                    if (number > maxnumber)
                    {
                        maxnumber = number;
                    }
                    lastNumber = number;
                }
            }

            if (isOutOfOrder)
            {
                // Rebuilds the order by probing "rId0", "rId1" and so on up to maxnumber. The
                // lookup uses exact "rId" casing, while the scan above compared lowercase keys.
                // The loop stops early once every original part has been placed.
                for (int i = 0; (sortedXmlParts.Count < prevXmlParts.Count) && (i <= maxnumber); i++)
                {
                    string rId = "rId" + i;
                    if (DocumentRelations.ContainsKey(rId) && DocumentRelations[rId].Value.ToString().ToLower().Contains("customxml/item"))
                    {
                        string relValues = DocumentRelations[rId].Value.ToString();
                        // The part key is the text after the last '/' of the relation target, so
                        // ".../customXml/item2.xml" yields "item2.xml". Its partner key
                        // "itemProps2.xml" is made by replacing "item" with "itemProps".
                        string relKeyVal = relValues.Substring(relValues.LastIndexOf('/') + 1);
                        if (!prevXmlParts.ContainsKey(relKeyVal))
                        {
                            // If an item or its itemProps partner is not in the container, the
                            // rebuild stops. The count check below then keeps the original order.
                            break;
                        }
                        // Dictionary.Add throws when a key is already present, so each item part
                        // must be reached by a single rId.
                        sortedXmlParts.Add(relKeyVal, prevXmlParts[relKeyVal]);
                        string propKey = relKeyVal.Replace("item", "itemProps");
                        if (!prevXmlParts.ContainsKey(propKey))
                        {
                            break;
                        }
                        sortedXmlParts.Add(propKey, prevXmlParts[propKey]);
                    }
                }

                // Null check is added for sortedXmlParts items, In case if the custom xml part is illformed then skip the sort validation. 
                if (sortedXmlParts.Count == prevXmlParts.Count)
                {
                    // prevXmlParts is the same dictionary as partContainer.XmlParts, so Clear also
                    // empties prevXmlParts. The Part references survive in sortedXmlParts and are
                    // written back in rId order.
                    partContainer.XmlParts.Clear();
                    foreach (string key in sortedXmlParts.Keys)
                    {
                        partContainer.XmlParts[key] = sortedXmlParts[key];
                    }
                }
            }
        }

        /// <summary>
        /// Bind CustomXML data with contentcontrol
        /// </summary>
        /// <param name="partContainer">Custom xml part container</param>
        private void BindCustomXmlData(PartContainer partContainer)
        {
            // Content control mapping runs only when at least one of the three control lists
            // collected by this parser is non-empty. Metadata properties are parsed whether or not
            // any control exists.
            if (BlockContentControls.Count > 0 || InlineContentControls.Count > 0 || CellContentControls.Count > 0)
            {
                MapContentControl(partContainer);
            }

            //To parse the property item part.
            ParseMetaDataProperties(partContainer);
        }

        /// <summary>
        /// To parse the property item part.
        /// </summary>
        private void ParseMetaDataProperties(PartContainer partContainer)
        {
            // Loads every part that has a non-empty key and a non-empty stream, then looks for two
            // root shapes. One is a "properties" element whose first child is
            // "documentManagement"; the other is a "contentTypeSchema" root. If several parts
            // match the same shape, the last one enumerated wins, and m_metaXmlItem keeps its key.
            XmlDocument contentTypeSchemaProperties = null;
            XmlDocument documentManageProperties = null;
            if (partContainer.XmlParts.Count > 0)
            {
                foreach (KeyValuePair<string, Part> xmlPart in partContainer.XmlParts)
                {
                    string key = xmlPart.Key;
                    if (key != "" && partContainer.XmlParts[key].DataStream.Length != 0)
                    {
                        Stream stream = UtilityMethods.CloneStream(partContainer.XmlParts[key].DataStream);
                        //Loads XML part.
                        XmlDocument document = new XmlDocument();
                        using (XmlTextReader reader = new XmlTextReader(stream))
                        {
                            // With XmlResolver set to null, XmlTextReader does not fetch external
                            // DTDs or entities while the part is loaded.
                            reader.XmlResolver = null;
                            document.Load(reader);
                        }
                        XmlElement rootElement = document.DocumentElement;
                        if (rootElement.LocalName == "properties" && rootElement.HasChildNodes && rootElement.FirstChild.Name == "documentManagement")
                        {
                            m_doc.m_metaXmlItem = key;
                            documentManageProperties = document;
                        }
                        if (rootElement.LocalName == "contentTypeSchema")
                        {
                            contentTypeSchemaProperties = document;
                        }
                    }
                }
                // A MetaProperty is built only when both the schema part and the document
                // management part were found. Otherwise m_contentTypeProperties is left unassigned
                // here.
                if (contentTypeSchemaProperties != null && documentManageProperties != null)
                {
                    MetaProperty metaProperty = new MetaProperty();
                    //Get MetaProperty's object from MetaProperty class.
                    m_doc.m_contentTypeProperties = metaProperty.ParseMetaProperty(contentTypeSchemaProperties.DocumentElement, documentManageProperties);
                }
            }
        }

        /// <summary>
        /// Reset contentcontrol in case of unassigned xmlpart.
        /// </summary>
        /// <param name="partContainer">Custom xml part container</param>
        private void ResetControls(PartContainer partContainer, Dictionary<string, List<InlineContentControl>> resultInlineControls, Dictionary<string, List<BlockContentControl>> resultBlockControls, Dictionary<string, List<WTableCell>> resultCellControls)
        {
            // Takes the key of the last part, in enumeration order, whose name contains "Props".
            // In the single-item case that key is something like "itemProps1.xml"; the Reset
            // methods strip "Props" from it and match "item1.xml".
            string KeyValue = string.Empty;
            foreach (KeyValuePair<string, Part> xmlPart in partContainer.XmlParts)
            {
                if (xmlPart.Key.Contains("Props"))
                {

                    KeyValue = xmlPart.Key;
                }
            }
            // With an empty container, KeyValue stays "". Each whole control list is then added
            // under the empty key, and the Reset methods take their Count == 0 branch and pass a
            // null root. Controls here are bound without comparing their store item id.
            if ((partContainer.XmlParts.Count == 0 || KeyValue != string.Empty))
            {
                if (BlockContentControls.Count > 0)
                {
                    resultBlockControls.Add(KeyValue, this.BlockContentControls);
                    ResetBlockControlWithMappedItem(partContainer, resultBlockControls);
                }

                if (InlineContentControls.Count > 0)
                {
                    resultInlineControls.Add(KeyValue, this.InlineContentControls);
                    ResetInlineControlWithMappedItem(partContainer, resultInlineControls);
                }

                if (CellContentControls.Count > 0)
                {
                    resultCellControls.Add(KeyValue, this.CellContentControls);
                    ResetCellControlWithMappedItem(partContainer, resultCellControls);
                }
            }
        }

        /// <summary>
        /// Returns true as soon as any part key contains "Props"; the check is case-sensitive. An
        /// empty container returns false.
        /// </summary>
        internal bool IsXmlPartsContainsProps(PartContainer partContainer)
        {
            foreach (KeyValuePair<string, Part> xmlPart in partContainer.XmlParts)
            {
                if (xmlPart.Key.Contains("Props"))
                {
                    return true;
                }
            }
            return false;
        }
                
        /// <summary>
        /// Map custom xml mapped elements with contentcontrols.
        /// </summary>
        /// <param name="partContainer">Custom xml part container</param>
        internal void MapContentControl(PartContainer partContainer)
        {
            // The first branch covers an empty container, or exactly two parts where one is a
            // props part, which is treated as a single item plus its properties. In that case
            // every control is bound to that item without checking itemID.
            Dictionary<string, List<InlineContentControl>> resultInlineControls = new Dictionary<string, List<InlineContentControl>>();
            Dictionary<string, List<BlockContentControl>> resultBlockControls = new Dictionary<string, List<BlockContentControl>>();
            Dictionary<string, List<WTableCell>> resultCellControls = new Dictionary<string, List<WTableCell>>();
            if (partContainer.XmlParts.Count == 0 || partContainer.XmlParts.Count == 2 && IsXmlPartsContainsProps(partContainer))
            {
                ResetControls(partContainer, resultInlineControls, resultBlockControls, resultCellControls);
                return;
            }
            // For each non-empty props part, reads its itemID attribute and collects the controls
            // whose StoreItemID equals that value with an exact string comparison. Each group is
            // stored under the props key, such as "itemProps2.xml".
            foreach (KeyValuePair<string, Part> xmlPart in partContainer.XmlParts)
            {
                string itemProps = xmlPart.Key;
                if (itemProps.Contains("Props") && partContainer.XmlParts[xmlPart.Key].DataStream.Length > 0)
                {
                    List<InlineContentControl> inlineControls = new List<InlineContentControl>();
                    List<BlockContentControl> blockControls = new List<BlockContentControl>();
                    List<WTableCell> cellControls = new List<WTableCell>();
                    // A props part without an itemID attribute produces empty lists, so no group
                    // is added for that part.
                    XmlAttribute element = partContainer.XmlParts[xmlPart.Key].GetXMLAttribute("itemID");
                    if (element != null)
                    {
                        foreach (InlineContentControl control in this.InlineContentControls)
                        {
                            if (element.Value.Equals(control.ContentControlProperties.XmlMapping.StoreItemID))
                            {
                                inlineControls.Add(control);
                            }
                        }
                        foreach (BlockContentControl control in this.BlockContentControls)
                        {
                            if (element.Value.Equals(control.ContentControlProperties.XmlMapping.StoreItemID))
                            {
                                blockControls.Add(control);
                            }
                        }
                        foreach (WTableCell control in this.CellContentControls)
                        {
                            if (element.Value.Equals(control.ContentControl.ContentControlProperties.XmlMapping.StoreItemID))
                            {
                                cellControls.Add(control);
                            }
                        }
                    }
                    if (inlineControls.Count > 0)
                    {
                        resultInlineControls.Add(itemProps, inlineControls);
                    }
                    if (blockControls.Count > 0)
                    {
                        resultBlockControls.Add(itemProps, blockControls);
                    }
                    if (cellControls.Count > 0)
                    {
                        resultCellControls.Add(itemProps, cellControls);
                    }
                }
            }
            // Controls that have an XPath and a store item id but matched no props part are
            // grouped under the empty key. For that key, ResetBlockControlWithMappedItem tries
            // every part in the container. The block overload takes its list as an argument; the
            // inline and cell overloads read the fields directly.
            List<BlockContentControl> idMisMatchedBlockControls = GetIdMisMatchedContentControl(resultBlockControls, this.BlockContentControls);
            if (idMisMatchedBlockControls.Count > 0)
            {
                resultBlockControls.Add(string.Empty, idMisMatchedBlockControls);
            }
            if (resultBlockControls.Count > 0)
            {
                ResetBlockControlWithMappedItem(partContainer, resultBlockControls);
            }
            idMisMatchedBlockControls.Clear();
            // The inline controls go through the same steps as the blocks: collect the unmatched
            // ones under the empty key, then reset every group against the parts.
            List<InlineContentControl> idMisMatchedInlineControls = GetIdMisMatchedContentControl(resultInlineControls);
            if (idMisMatchedInlineControls.Count > 0)
            {
                resultInlineControls.Add(string.Empty, idMisMatchedInlineControls);
            }
            if (resultInlineControls.Count > 0)
            {
                ResetInlineControlWithMappedItem(partContainer, resultInlineControls);
            }
            idMisMatchedInlineControls.Clear();

            // Cell controls follow the same pattern. Their mapping data is read through each
            // cell's ContentControl.
            List<WTableCell> idMisMatchedCellControls = GetIdMisMatchedContentControl(resultCellControls);
            if (idMisMatchedCellControls.Count > 0)
            {
                resultCellControls.Add(string.Empty, idMisMatchedCellControls);
            }
            if (resultCellControls.Count > 0)
            {
                ResetCellControlWithMappedItem(partContainer, resultCellControls);
            }
            idMisMatchedCellControls.Clear();
        }

        /// <summary>
        /// To check whether the BlockContentControls are not contained in the resultBlockControls dictionary
        /// </summary>
        /// <param name="resultBlockControls">Mapped block controls</param>
        /// <param name="ContentControls">Block controls to check</param>
        private List<BlockContentControl> GetIdMisMatchedContentControl(Dictionary<string, List<BlockContentControl>> resultBlockControls, List<BlockContentControl> ContentControls)
        {
            // Returns the controls in ContentControls that have a non-empty XPath and a store item
            // id different from string.Empty, but appear in none of the mapped groups. Membership
            // is tested with ==, and the inner loops keep running after a match.
            List<BlockContentControl> idMisMatchedBlockControls = new List<BlockContentControl>();
            foreach (BlockContentControl control in ContentControls)
            {
                if (!string.IsNullOrEmpty(control.ContentControlProperties.XmlMapping.XPath) && control.ContentControlProperties.XmlMapping.StoreItemID != string.Empty)
                {
                    bool isContains = false;
                    foreach (KeyValuePair<string, List<BlockContentControl>> entry in resultBlockControls)
                    {
                        foreach (BlockContentControl mappedControl in entry.Value)
                        {
                            if (mappedControl == control)
                            {
                                isContains = true;
                            }
                        }
                    }
                    if (!isContains)
                    {
                        idMisMatchedBlockControls.Add(control);
                    }
                }
            }

            return idMisMatchedBlockControls;
        }

        /// <summary>
        /// To check whether the WTableCells are not contained in the resultCellControls dictionary
        /// </summary>
        /// <param name="resultCellControls">Mapped cell controls</param>
        private List<WTableCell> GetIdMisMatchedContentControl(Dictionary<string, List<WTableCell>> resultCellControls)
        {
            // Same selection as the block overload, but it reads CellContentControls and each
            // cell's ContentControl mapping.
            List<WTableCell> idMisMatchedCellControls = new List<WTableCell>();
            foreach (WTableCell control in CellContentControls)
            {
                if (!string.IsNullOrEmpty(control.ContentControl.ContentControlProperties.XmlMapping.XPath) && control.ContentControl.ContentControlProperties.XmlMapping.StoreItemID != string.Empty)
                {
                    bool isContains = false;
                    foreach (KeyValuePair<string, List<WTableCell>> entry in resultCellControls)
                    {
                        foreach (WTableCell mappedControl in entry.Value)
                        {
                            if (mappedControl == control)
                            {
                                isContains = true;
                            }
                        }
                    }
                    if (!isContains)
                    {
                        idMisMatchedCellControls.Add(control);
                    }
                }
            }

            return idMisMatchedCellControls;
        }

        /// <summary>
        /// To check whether the InlineContentControls are not contained in the resultInlineControls dictionary
        /// </summary>
        /// <param name="resultInlineControls">Mapped inline controls</param>
        private List<InlineContentControl> GetIdMisMatchedContentControl(Dictionary<string, List<InlineContentControl>> resultInlineControls)
        {
            // Same selection for InlineContentControls. A control with an empty XPath is never
            // reported, even when it has no group.
            List<InlineContentControl> idMisMatchedInlineControls = new List<InlineContentControl>();
            foreach (InlineContentControl control in InlineContentControls)
            {
                if (!string.IsNullOrEmpty(control.ContentControlProperties.XmlMapping.XPath) && control.ContentControlProperties.XmlMapping.StoreItemID != string.Empty)
                {
                    bool isContains = false;
                    foreach (KeyValuePair<string, List<InlineContentControl>> entry in resultInlineControls)
                    {
                        foreach (InlineContentControl mappedControl in entry.Value)
                        {
                            if (mappedControl == control)
                            {
                                isContains = true;
                            }
                        }
                    }
                    if (!isContains)
                    {
                        idMisMatchedInlineControls.Add(control);
                    }
                }
            }

            return idMisMatchedInlineControls;
        }

        /// <summary>
        /// Reset cellcontrol content control with mapped item.
        /// </summary>
        /// <param name="partContainer">Custom xml part container</param>        
        private void ResetCellControlWithMappedItem(PartContainer partContainer, Dictionary<string, List<WTableCell>> resultCellControls)
        {
            // With an empty container, each group is reset with a null root. Otherwise a part is
            // used for a group when the group key minus "Props" equals the part key
            // ("itemProps3.xml" matches "item3.xml"), or when the group key is empty, or when the
            // container has an odd number of parts. In the last two cases every part, props parts
            // included, is tried in turn, so a cell can be rewritten several times and the last
            // matching part decides.
            foreach (KeyValuePair<string, List<WTableCell>> entry in resultCellControls)
            {
                if (partContainer.XmlParts.Count == 0)
                {
                    ResetCellControls(entry, null);
                }
                else
                {
                    foreach (string item in partContainer.XmlParts.Keys)
                    {
                        if ((entry.Key.Replace("Props", "") == item) || ((partContainer.XmlParts.Keys.Count % 2) != 0) || entry.Key == "")
                        {
                            // GetXmlElement parses the part again on each call and returns null
                            // for an empty stream.
                            ResetCellControls(entry, GetXmlElement(item, partContainer));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reset mapped cell controls elements
        /// </summary>
        /// <param name="control">Cell control</param>
        /// <param name="rootElement">Root Element</param>
        private void ResetCellControls(KeyValuePair<string, List<WTableCell>> control, XmlElement rootElement)
        {
            // Each cell's XPath is split on '/' into segments. If any segment names coreProperties
            // or coverPageProperties, the value comes from the built-in document properties and
            // rootElement is not used.
            foreach (WTableCell cellContentControl in control.Value)
            {
                bool isDocProperty = false;
                if (!string.IsNullOrEmpty(cellContentControl.ContentControl.ContentControlProperties.XmlMapping.XPath))
                {
                    List<string> xPathList = GetListPath(cellContentControl.ContentControl.ContentControlProperties.XmlMapping.XPath, ref isDocProperty);
                    if (isDocProperty)
                    {
                        SetCoreProperty(cellContentControl, xPathList);
                    }
                    else
                    {
                        if (rootElement != null)
                        {
                            XmlDocument doc = rootElement.OwnerDocument;

                            // The namespace manager is built from the mapping's prefix
                            // declarations, so prefixed XPath steps resolve against the custom XML
                            // document.
                            XmlNamespaceManager manager = cellContentControl.ContentControl.ContentControlProperties.XmlMapping.GetXmlNamespaceManager(doc, cellContentControl.ContentControl.ContentControlProperties.XmlMapping.PrefixMapping);
                            XmlNode selectedNode = null;
                            try
                            {
                                selectedNode = doc.SelectSingleNode(cellContentControl.ContentControl.ContentControlProperties.XmlMapping.XPath, manager);
                            }
                            catch
                            {
                                // An XPath that SelectSingleNode cannot evaluate skips only this
                                // cell; the remaining cells are still processed.
                                continue;
                            }
                            if (selectedNode != null)
                            {
                                string innerText = selectedNode.InnerText;
                                string contentControlText = string.Empty;
                                // The current text is the concatenation of every WTextRange in the
                                // paragraphs directly inside the cell. It is compared with the
                                // mapped node's inner text to decide whether the cell must be
                                // rewritten.
                                foreach (Entity entity in cellContentControl.ChildEntities)
                                {
                                    if (entity is WParagraph)
                                    {
                                        foreach (Entity innerEntity in (entity as WParagraph).ChildEntities)
                                        {
                                            if (innerEntity is WTextRange)
                                            {
                                                contentControlText += (innerEntity as WTextRange).Text;
                                            }
                                        }
                                    }
                                }
                                if (!contentControlText.Equals(innerText) && cellContentControl.ContentControl.ContentControlProperties.Type != ContentControlType.Picture)
                                {
                                    // Multiline controls turn line breaks into soft breaks; other
                                    // controls go through ReplaceBreakChars. The result is then
                                    // formatted as a date where the control's properties call for
                                    // it.
                                    string xmlValue = cellContentControl.ContentControl.ContentControlProperties.Multiline ? ReplaceAsSoftBreaks(innerText) : ReplaceBreakChars(innerText);
                                    xmlValue = ConvertTextToDateFormat(cellContentControl.ContentControl.ContentControlProperties, xmlValue);
                                    // A single-segment XPath uses the mapping's IsWordML flag.
                                    // Longer paths use the WordML route only for rich text
                                    // controls whose mapping supports WordML. All other cases
                                    // write the value as plain text with SetMappedCell.
                                    if (xPathList.Count == 1 ? cellContentControl.ContentControl.ContentControlProperties.XmlMapping.IsWordML : (cellContentControl.ContentControl.ContentControlProperties.XmlMapping.IsSupportWordML && cellContentControl.ContentControl.ContentControlProperties.Type == ContentControlType.RichText))
                                    {
                                        ConvertWordMLToText(cellContentControl, xmlValue);
                                    }
                                    else
                                    {
                                        SetMappedCell(cellContentControl, xmlValue);
                                    }
                                }
                                else if (cellContentControl.ContentControl.ContentControlProperties.Type == ContentControlType.Picture)
                                {
                                    // Picture controls skip the text comparison. Whenever the node
                                    // is found, the raw inner text is passed to SetMappedPicture.
                                    SetMappedPicture(cellContentControl, innerText);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reset blockcontrol content control with mapped item.
        /// </summary>
        /// <param name="partContainer">Custom xml part container</param>
        private void ResetBlockControlWithMappedItem(PartContainer partContainer, Dictionary<string, List<BlockContentControl>> resultBlockControls)
        {
            // Applies the same part-selection rule as the cell version: an empty key, a matching
            // item name, or an odd part count. Each block group is rewritten once per selected
            // part.
            foreach (KeyValuePair<string, List<BlockContentControl>> entry in resultBlockControls)
            {
                if (partContainer.XmlParts.Count == 0)
                {
                    ResetBlockControls(entry, null);
                }
                else
                {
                    foreach (string item in partContainer.XmlParts.Keys)
                    {
                        if (entry.Key == "" || (entry.Key.Replace("Props", "") == item) || ((partContainer.XmlParts.Keys.Count % 2) != 0))
                        {
                            ResetBlockControls(entry, GetXmlElement(item, partContainer));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reset mapped block controls elements
        /// </summary>
        /// <param name="blockControl">Block control</param>
        /// <param name="rootElement">Root Element</param>
        private void ResetBlockControls(KeyValuePair<string, List<BlockContentControl>> blockControl, XmlElement rootElement)
        {
            foreach (BlockContentControl control in blockControl.Value)
            {
                if (!string.IsNullOrEmpty(control.ContentControlProperties.XmlMapping.XPath))
                {
                    bool isWordML = false;
                    bool IsMappedNodeExists = false;
                    bool isDocProperty = false;
                    // GetOrUpdateMappedValue resolves the XPath against rootElement. Through its
                    // ref arguments it also reports whether the value is WordML, whether the
                    // mapped node exists, and whether the path targets document properties.
                    string mappingValue = control.ContentControlProperties.XmlMapping.GetOrUpdateMappedValue(m_doc, control, rootElement, null, ref isWordML, ref IsMappedNodeExists, ref isDocProperty);
                    // When the node exists, only a non-empty value is applied. When it does not
                    // exist, the control is still processed unless the path is a document property
                    // path.
                    if (IsMappedNodeExists ? !string.IsNullOrEmpty(mappingValue) : !isDocProperty)
                    {
                        string contentControlText = string.Empty;
                        foreach (Entity childEntity in control.TextBody.ChildEntities)
                        {
                            if (childEntity is WParagraph)
                            {
                                foreach (Entity innerEntity in (childEntity as WParagraph).ChildEntities)
                                {
                                    if (innerEntity is WTextRange)
                                    {
                                        contentControlText += (innerEntity as WTextRange).Text;
                                    }
                                }
                            }
                        }
                        // Outside WordML, a control is also rewritten when both its text and the
                        // mapped value are empty, so an empty mapping still reaches
                        // SetMappedParagraph. Picture controls never take this branch.
                        if ((((isWordML && !contentControlText.Equals(mappingValue)) || (!isWordML && (!contentControlText.Equals(mappingValue) || contentControlText == string.Empty && mappingValue == string.Empty))) && control.ContentControlProperties.Type != ContentControlType.Picture))
                        {
                            string xmlValue = control.ContentControlProperties.Multiline ? ReplaceAsSoftBreaks(mappingValue) : ReplaceBreakChars(mappingValue);
                            xmlValue = ConvertTextToDateFormat(control.ContentControlProperties, xmlValue);
                            // isWordML comes from the mapped value. When it is true, the mapping's
                            // own IsWordML flag decides; otherwise rich text controls whose
                            // mapping supports WordML are converted, and all others receive plain
                            // paragraph text.
                            if (isWordML ? control.ContentControlProperties.XmlMapping.IsWordML : (control.ContentControlProperties.XmlMapping.IsSupportWordML && control.ContentControlProperties.Type == ContentControlType.RichText))
                            {
                                ConvertWordMLToText(control, xmlValue);
                            }
                            else
                            {
                                SetMappedParagraph(control, xmlValue);
                            }
                        }
                        else if (control.ContentControlProperties.Type == ContentControlType.Picture)
                        {
                            // Picture controls receive the raw mapped value, whether or not it
                            // differs from the current text.
                            SetMappedPicture(control, mappingValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set core properties in control's mapped properties.
        /// </summary>
        /// <param name="control">Object may be block or inline content control or cell content control</param>
        /// <param name="xPathList">xpath of control</param>
        private void SetCoreProperty(object control, List<string> xPathList)
        {
            // Every XPath segment except the one containing "coreProperties" is treated as a
            // property name. The check is case-sensitive, unlike the lowercase detection in
            // GetListPath. For example, "ns0:title[1]" loses its prefix to become "title[1]", with
            // '[' at 5 and ']' at 7, and is cut to "title".
            foreach (string xPath in xPathList)
            {
                if (!xPath.Contains("coreProperties"))
                {
                    int startIndex = 0, endIndex = 0;
                    string path = GetPathIndex(xPath, ref startIndex, ref endIndex);
                    // Segments with only an opening or only a closing bracket are skipped.
                    // Segments with no brackets are matched by name as they are.
                    if ((startIndex != -1 && endIndex != -1) || (startIndex == -1 && endIndex == -1))
                    {
                        if (startIndex != -1 && endIndex != -1)
                        {
                            path = path.Substring(0, startIndex);
                        }
                        string mappedValue = string.Empty;
                        switch (path)
                        {
                            case "title":
                                mappedValue = this.m_doc.BuiltinDocumentProperties.Title;
                                break;
                            case "creator":
                                mappedValue = this.m_doc.BuiltinDocumentProperties.Author;
                                break;
                            case "category":
                                mappedValue = this.m_doc.BuiltinDocumentProperties.Category;
                                break;
                            case "created":
                                // Date properties are turned into text with the invariant culture,
                                // so the written value does not depend on the current thread
                                // culture.
                                mappedValue = Convert.ToString(this.m_doc.BuiltinDocumentProperties.CreateDate, CultureInfo.InvariantCulture);
                                break;
                            case "description":
                                mappedValue = this.m_doc.BuiltinDocumentProperties.Comments;
                                break;
                            case "keywords":
                                mappedValue = this.m_doc.BuiltinDocumentProperties.Keywords;
                                break;
                            case "lastModifiedBy":
                                mappedValue = this.m_doc.BuiltinDocumentProperties.LastAuthor;
                                break;
                            case "lastPrinted":
                                mappedValue = Convert.ToString(this.m_doc.BuiltinDocumentProperties.LastPrinted, CultureInfo.InvariantCulture);
                                break;
                            case "modified":
                                mappedValue = Convert.ToString(this.m_doc.BuiltinDocumentProperties.LastSaveDate, CultureInfo.InvariantCulture);
                                break;
                            case "subject":
                                mappedValue = this.m_doc.BuiltinDocumentProperties.Subject;
                                break;
                            case "revision":
                                mappedValue = this.m_doc.BuiltinDocumentProperties.RevisionNumber;
                                break;
                            case "contentStatus":
                                mappedValue = this.m_doc.BuiltinDocumentProperties.ContentStatus;
                                break;
                        }
                        // Unknown names and empty property values write nothing, so the control
                        // keeps its current content. If several segments match, each one
                        // overwrites the previous value.
                        if (!string.IsNullOrEmpty(mappedValue))
                        {
                            if (control is BlockContentControl)
                            {
                                SetMappedParagraph(control as BlockContentControl, mappedValue);
                            }
                            else if (control is InlineContentControl)
                            {
                                SetMappedItem(control as InlineContentControl, mappedValue);
                            }
                            else if (control is WTableCell)
                            {
                                SetMappedCell(control as WTableCell, mappedValue);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reset inlinecontrol content control with mapped item.
        /// </summary>
        /// <param name="partContainer">Custom xml part container</param>
        private void ResetInlineControlWithMappedItem(PartContainer partContainer, Dictionary<string, List<InlineContentControl>> resultInlineControls)
        {
            // Uses the same part selection as the block and cell versions. isCustomXmlItem is true
            // only when a part's root element is passed, and false in the empty-container branch.
            foreach (KeyValuePair<string, List<InlineContentControl>> entry in resultInlineControls)
            {
                if (partContainer.XmlParts.Count == 0)
                {
                    ResetInlineControls(entry, null, false);
                }
                else
                {
                    foreach (string item in partContainer.XmlParts.Keys)
                    {
                        if ((entry.Key.Replace("Props", "") == item) || ((partContainer.XmlParts.Keys.Count % 2) != 0) || entry.Key == "")
                        {
                            ResetInlineControls(entry, GetXmlElement(item, partContainer), true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reset mapped inline controls elements
        /// </summary>
        /// <param name="inlineControl">inline content control</param>
        /// <param name="rootElement">Root Element</param>
        private void ResetInlineControls(KeyValuePair<string, List<InlineContentControl>> inlineControl, XmlElement rootElement, bool isCustomXmlItem)
        {
            foreach (InlineContentControl control in inlineControl.Value)
            {
                if (!string.IsNullOrEmpty(control.ContentControlProperties.XmlMapping.XPath))
                {
                    bool isWordML = false;
                    bool IsMappedNodeExists = false;
                    bool isDocProperty = false;
                    // This GetOrUpdateMappedValue overload also receives isCustomXmlItem. Its ref
                    // results drive the same decisions as in ResetBlockControls.
                    string mappingValue = control.ContentControlProperties.XmlMapping.GetOrUpdateMappedValue(m_doc, control, rootElement, null, isCustomXmlItem, ref isWordML, ref IsMappedNodeExists, ref isDocProperty);
                    if (IsMappedNodeExists ? !string.IsNullOrEmpty(mappingValue) : !isDocProperty)
                    {
                        string contentControlText = string.Empty;
                        // Only the WTextRange items directly in the control's paragraph items are
                        // joined for the comparison.
                        foreach (ParagraphItem paraItem in control.ParagraphItems)
                        {
                            if (paraItem is WTextRange)
                            {
                                contentControlText += (paraItem as WTextRange).Text;
                            }
                        }
                        // Unlike block controls, an inline control whose text and mapped value are
                        // both empty is not rewritten.
                        if ((!contentControlText.Equals(mappingValue)) && control.ContentControlProperties.Type != ContentControlType.Picture)
                        {
                            string xmlValue = control.ContentControlProperties.Multiline? ReplaceAsSoftBreaks(mappingValue): ReplaceBreakChars(mappingValue);
                            xmlValue = ConvertTextToDateFormat(control.ContentControlProperties, xmlValue);

                            // The route choice mirrors the block version. SetMappedItem writes
                            // plain text into the inline control.
                            if (isWordML ? control.ContentControlProperties.XmlMapping.IsWordML : (control.ContentControlProperties.XmlMapping.IsSupportWordML && control.ContentControlProperties.Type == ContentControlType.RichText))
                            {
                                ConvertWordMLToText(control, xmlValue);
                            }
                            else
                            {
                                SetMappedItem(control, xmlValue);
                            }
                        }
                        else if (control.ContentControlProperties.Type == ContentControlType.Picture)
                        {
                            SetMappedPicture(control, mappingValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// To get root element from custom xml part.
        /// </summary>
        /// <param name="xmlPartsPath">xml parts path</param>
        /// <param name="partContainer"></param>
        /// <returns>Root element of custom content</returns>
        private XmlElement GetXmlElement(string xmlPartsPath, PartContainer partContainer)
        {
            // A zero-length part gives null, which the Reset methods treat as having no root to
            // read from.
            if (partContainer.XmlParts[xmlPartsPath].DataStream.Length > 0)
            {
                Stream stream = UtilityMethods.CloneStream(partContainer.XmlParts[xmlPartsPath].DataStream);
                stream.Position = 0;
                XmlDocument doc = new XmlDocument();
                // Whitespace is preserved so mapped text nodes keep their spaces. Load exceptions
                // on malformed XML are not caught here and reach the caller.
                doc.PreserveWhitespace = true;
                doc.XmlResolver = null;
                doc.Load(stream);
                return doc.DocumentElement;
            }
            return null;
        }

        private List<string> GetParamListPath(string path, ref bool isDocProperty)
        {
            // Removes every "//", splits on '[' and ']', strips '@' and drops empty pieces. For
            // example, "//a[@b='c']" becomes "a" and "b='c'".
            if (path.Contains("//"))
            {
                path = path.Replace("//", "");
            }
            var pathSplits = path.Split(new Char[] { '[', ']' });
            List<string> xPathList = new List<string>();

            foreach (string xPath in pathSplits)
            {
                string modifiedXpath = xPath;
                if (xPath.Contains("@"))
                {
                    modifiedXpath = xPath.Replace("@", "");
                }
                if (modifiedXpath != "")
                {
                    xPathList.Add(modifiedXpath);
                }

                // isDocProperty is only ever set to true here, never reset, so the caller's
                // starting value stays when no segment names core or cover page properties.
                if (modifiedXpath.ToLower().Contains("coreproperties") || modifiedXpath.ToLower().Contains("coverpageproperties"))
                {
                    isDocProperty = true;
                }
            }
            return xPathList;
        }

        private List<string> GetListPath(string path, ref bool isDocProperty)
        {
            // Splits on '/' and drops empty segments. For example, "/ns0:root[1]/ns0:name[1]"
            // gives "ns0:root[1]" and "ns0:name[1]". Empty segments are still checked for the
            // property names, which cannot match them.
            var pathSplits = path.Split(new Char[] { '/' });
            List<string> xPathList = new List<string>();

            foreach (string xPath in pathSplits)
            {
                if (xPath != "")
                {
                    xPathList.Add(xPath);
                }
                if (xPath.ToLower().Contains("coreproperties") || xPath.ToLower().Contains("coverpageproperties"))
                {
                    isDocProperty = true;
                }
            }
            return xPathList;
        }

        private List<string> GetListPath(string path)
        {
            // Same split as the overload above; the document property flag is discarded.
            bool isDocProperty = false;
            return GetListPath(path, ref isDocProperty);
        }

        private string GetPathIndex(string path, ref int startIndex, ref int endIndex)
        {
            // Removes everything up to and including the first ':', so "ns0:title[1]" becomes
            // "title[1]". The indices of the first '[' and first ']' are returned through the
            // refs, or -1 when absent.
            if (path.Contains(":"))
            {
                path = path.Substring(path.IndexOf(":") + 1);
            }
            startIndex = path.IndexOf("[");
            endIndex = path.IndexOf("]");

            return path;

        }

        private XmlNode GetCurrentNode(XmlNodeList childNodes, XmlNode currentNode, ref int toIterate, int nodeIndex, string path, string parentInfo, string attributeName, string attributeValue)
        {
            // Compares each child's name after its first ':' with path. Each match that has a
            // non-null parentInfo and passes CheckValidNode increases the by-ref counter
            // toIterate. The search stops when the counter equals nodeIndex, or when the named
            // attribute has the given value. With nodeIndex 2, toIterate 0 and children a, b, a,
            // the second "a" is returned. If nothing matches, currentNode comes back unchanged,
            // and the counter carries over to the next call.
            foreach (XmlNode childNode in childNodes)
            {
                string nodeName = childNode.Name;
                if (nodeName.Contains(":"))
                {
                    nodeName = nodeName.Substring(nodeName.IndexOf(":") + 1);
                }

                if (nodeName.Equals(path))
                {
                    if (parentInfo != null && CheckValidNode(parentInfo, childNode))
                    {
                        toIterate++;
                        if (nodeIndex == toIterate || (!string.IsNullOrEmpty(attributeName) && !string.IsNullOrEmpty(attributeValue) && childNode.Attributes[attributeName] != null && childNode.Attributes[attributeName].Value == attributeValue))
                        {
                            currentNode = childNode;
                            break;
                        }
                    }
                }
            }

            return currentNode;
        }
        #endregion
    }
}
