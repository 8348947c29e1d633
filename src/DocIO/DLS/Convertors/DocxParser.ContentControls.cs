/*
 * Reads the content-control (sdt) markup of a WordprocessingML body with a forward-only XmlReader
 * and builds the block content control, its properties, and the paragraphs and tables under it.
 * ParseStructureDocumentTagBlock drives the walk. It passes the property element to
 * ParseSDTProperties, which calls the checkbox, list, date, placeholder and building-block
 * helpers. It passes the content element to ParseBody with a flag that depends on properties
 * already read, so properties must be parsed first. Every helper uses the same loop: move to the
 * start element, remember its local name, and read nodes until a node with that name comes back.
 * Parsing also sets trigger flags on m_doc and saves and restores the shared m_gridCount around
 * nested tables, while MapPictureContentControl separately matches a picture control's data
 * binding against the customXml property parts.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;

using Syncfusion.Compression;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Linq;
using System.Reflection;
using Syncfusion.Office;
namespace Syncfusion.DocIO.DLS.Convertors
{
    internal partial class DocxParser : DocumentParser
    {
        #region Structured Document Tags
        /// <summary>
        /// Parses one block-level sdt element into sdTagBlock. Its properties, end-mark character
        /// format and content are passed to helpers, and any paragraphs, tables or nested sdt
        /// elements met directly in the loop are handled here. The reader must be on or before the
        /// sdt start element; on return it is on the node that ended the loop.
        /// </summary>
        private void ParseStructureDocumentTagBlock(XmlReader reader, BlockContentControl sdTagBlock)
        {
            // Steps over non-element nodes such as whitespace so the reader rests on the sdt start
            // element before its name and emptiness are checked.
            while (reader.NodeType != XmlNodeType.Element)
                reader.Read();

            // Records that the document contained an sdt element in m_supportedElementFlag_2.
            m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_2, (int)FFDOCXTriggerElements.sdt);

            // A self-closing element such as <w:sdt/> has no children and no end tag, so nothing
            // is parsed and no further read is made.
            bool isEmpty = reader.IsEmptyElement;
            if (!isEmpty)
            {
                // The element's local name also ends the loop: parsing stops when the reader
                // reaches a node with this name again, normally the matching end tag.
                string tableName = reader.LocalName;

                reader.Read();

                // An element with an explicit but empty body, like <w:sdt></w:sdt>, lands on its
                // own end tag after one read, so the method returns there.
                if (tableName == reader.LocalName && reader.NodeType == XmlNodeType.EndElement)
                    return;

                bool needRead = false;
                SkipWhitespaces(reader);

                // Nested content controls share the name sdt, so a start element named sdt must
                // not end the loop; only a non-start node with the remembered name, in practice
                // the closing tag, stops it. For example, in <sdt><sdtContent/><sdt>…</sdt></sdt>
                // the inner <sdt> start goes to ParseBlockContentControl instead of ending the
                // outer loop.
                while (reader.LocalName != tableName || ((reader.LocalName == "sdt" && reader.NodeType == XmlNodeType.Element)))
                {
                    // needRead is reset on each pass; only the sdtContent branch sets it.
                    needRead = false;
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.LocalName)
                        {
                            case "sdtPr":
                                // ParseSDTContent reads the type and data binding set here, so
                                // this branch must run before the sdtContent branch, as the schema
                                // order sdtPr, sdtEndPr, sdtContent ensures.
                                ParseSDTProperties(reader, sdTagBlock.ContentControlProperties);
                                break;

                            case "sdtContent":
                                ParseSDTContent(reader, sdTagBlock);
                                // With needRead set, the loop does not call Read again after
                                // ParseSDTContent returns, so the node the reader was left on is
                                // tested by the loop condition directly instead of being skipped.
                                needRead = true;
                                // Post-processing runs after the content has been added, so it
                                // sees the populated control; it runs again after each nested sdt
                                // handled below.
                                PostProcessBlockContentControl(sdTagBlock);
                                break;

                            case "sdtEndPr":
                                // The run properties of sdtEndPr go into BreakCharacterFormat, not
                                // into the formatting of the control's content.
                                ParseSDTEndCharacterFormat(reader, sdTagBlock.BreakCharacterFormat);
                                break;


                            case "p":
                                // Paragraphs found directly under the sdt, outside sdtContent, are
                                // still appended to the control's body.
                                WParagraph para = (WParagraph)AddParagraph(sdTagBlock);
                                // The paragraph id is read from the 2010 wordml namespace, not the
                                // main namespace; it is null when the attribute is absent.
                                para.ParaId = reader.GetAttribute("paraId", "http://schemas.microsoft.com/office/word/2010/wordml");
                                AddPostParaItems(para);
                                ParseParagraphItems(reader, para.Items, null, null, false);
                                // Once the runs are in para.Items, the revision of the last item
                                // is updated against that item list.
                                m_doc.UpdateLastItemRevision(para, para.Items);
                                // ApplyStyle is called only when the markup named a style; a
                                // paragraph without one keeps just the formatting parsed from its
                                // own markup.
                                if (!string.IsNullOrEmpty(para.StyleName))
                                    para.ApplyStyle(para.StyleName, false);
                                break;

                            case "tbl":
                                // When paragraph formatting is still pending and the last section
                                // has no children, that section is removed before the table is
                                // added.
                                if (IsNeedToApplyParaFormat && m_doc.LastSection.ChildEntities.Count == 0)
                                    m_doc.LastSection.RemoveSelf();

                                m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_2, (int)FFDOCXTriggerElements.tbl);

                                // The table is created as a child of the control and set to
                                // auto-resize before its rows are parsed.
                                WTable table = (WTable)AddTable(sdTagBlock);
                                WTable tableInfo = (WTable)table;
                                tableInfo.TableFormat.IsAutoResized = true;

                                // m_gridCount is parser state that ParseTable may change while
                                // reading this table's grid; saving and restoring it keeps the
                                // value of any enclosing table for the rest of that table's
                                // parsing.
                                short gridcount = m_gridCount;
                                ParseTable(reader, table, false, reader.LocalName);
                                m_gridCount = gridcount;

                                // A table that produced no rows is removed again from its owning
                                // text body by its index, so no empty table stays in the control.
                                if (table.Rows.Count == 0)
                                    (table.Owner as WTextBody).ChildEntities.RemoveAt(table.Index);

                                // When IsNeedToMergeTables accepts the table, MergeTables is
                                // called on the table just before it, with this table as the
                                // argument.
                                if (IsNeedToMergeTables(table))
                                    (table.PreviousSibling as WTable).MergeTables(table);
                                break;

                            case "sdt":
                                // A nested block sdt is parsed by ParseBlockContentControl with
                                // this control as its container, then the post-processing step is
                                // repeated.
                                ParseBlockContentControl(reader, sdTagBlock);
                                PostProcessBlockContentControl(sdTagBlock);
                                break;
                        }
                    }

                    // Every branch except sdtContent needs this read to move past the node just
                    // handled; without it the loop would examine the same node again.
                    if (!needRead)
                        reader.Read();
                }
            }
        }



        /// <summary>
        /// Matches a picture content control's data binding against the customXml parts. Each
        /// property part whose root carries an itemID equal to the control's StoreItemID is
        /// recorded under the part name, and a control left unmatched is recorded separately. The
        /// collected pairs go to ResetBlockControlWithMappedItem together with the container.
        /// </summary>
        private void MapPictureContentControl(BlockContentControl sdTagBlock)
        {
            // The list holds only the control passed in; the matching loops below iterate over it
            // like any list of controls.
            List<BlockContentControl> pictureControls = new List<BlockContentControl>();
            pictureControls.Add(sdTagBlock);
            // Maps a customXml part name to the controls whose StoreItemID matched that part's
            // itemID.
            Dictionary<string, List<BlockContentControl>> keyValuePairs = new Dictionary<string, List<BlockContentControl>>();

            //This method will get the references of props file part
            //If we got the references for props file, we are going find the match in one by one.
            //Finally, we will be using the matched XML text information for display actual content into picture content control
            PartContainer container = m_doc.DocxPackage.FindPartContainer("customXml/");
            // Matching and resetting happen only when the container found is named exactly
            // customXml/; otherwise the method does nothing.
            if (container.Name == "customXml/")
            {
                foreach (KeyValuePair<string, Part> item in container.XmlParts)
                {
                    string partName = item.Key;

                    //Props file will be having the mapped information for content controls
                    //For every props file, we will check for matching content controls that are available in current document
                    if (partName.Contains("Props") && container.XmlParts[item.Key].DataStream.Length > 0)
                    {
                        // Only parts whose name contains Props (case-sensitive) and whose stream
                        // is non-empty reach this point; matches for the current part collect in
                        // blockControls.
                        List<BlockContentControl> blockControls = new List<BlockContentControl>();
                        // The XmlDocument is loaded from the stream returned by CloneStream, not
                        // directly from the part's DataStream.
                        Stream cloneStream = UtilityMethods.CloneStream(container.XmlParts[item.Key].DataStream);
                        XmlDocument document = new XmlDocument();
                        // With Namespaces off, attribute names keep their prefix, so a name such
                        // as ds:itemID still passes the Contains test below. DTD declarations are
                        // ignored rather than processed.
                        using (XmlTextReader txtReader = new XmlTextReader(cloneStream) { Namespaces = false, DtdProcessing = DtdProcessing.Ignore })
                        {
                            document.Load(txtReader);
                        }

                        XmlElement element = document.DocumentElement;
                        if (element != null)
                        {
                            XmlAttributeCollection attributeCol = element.Attributes;
                            foreach (XmlAttribute att in attributeCol)
                            {
                                // Every root attribute whose name contains itemID is compared,
                                // ordinally and case-sensitively, with each control's StoreItemID;
                                // a control is added once for each attribute that matches.
                                if (att.Name.Contains("itemID"))
                                {
                                    foreach (BlockContentControl blockControl in pictureControls)
                                    {
                                        if (att.Value.Equals(blockControl.ContentControlProperties.XmlMapping.StoreItemID))
                                            blockControls.Add(blockControl);
                                    }
                                }
                            }
                        }
                        // Only parts with at least one match get an entry, keyed by the part name.
                        if (blockControls.Count > 0)
                            keyValuePairs.Add(partName, new List<BlockContentControl>(blockControls));

                        // The dictionary holds a copy of the list, so the Clear leaves the
                        // stored entry intact.
                        blockControls.Clear();
                    }
                }

                // Get the un matched picture content controls, which are not having mapped information
                List<BlockContentControl> unMatchControls = GetIdMisMatchedContentControl(keyValuePairs, pictureControls);
                // Unmatched controls are stored under string.Empty. Every part name gathered above
                // contains Props, so this key cannot clash with any of them, and these controls
                // still reach ResetBlockControlWithMappedItem.
                if (unMatchControls.Count > 0)
                    keyValuePairs.Add(string.Empty, unMatchControls);

                // With no matched part and no unmatched control, the reset step is skipped.
                if (keyValuePairs.Count > 0)
                    ResetBlockControlWithMappedItem(container, keyValuePairs);

                // Both collections are local and are cleared once the reset has used them.
                unMatchControls.Clear();
                keyValuePairs.Clear();
            }
        }

        /// <summary>
        /// Reads the sdtEndPr element. Its only handled child is rPr, whose run properties are
        /// parsed into charFormat; any other child is read past.
        /// </summary>
        private void ParseSDTEndCharacterFormat(XmlReader reader, WCharacterFormat charFormat)
        {
            while (reader.NodeType != XmlNodeType.Element)
                reader.Read();

            bool isEmpty = reader.IsEmptyElement;
            if (!isEmpty)
            {
                string tableName = reader.LocalName;

                reader.Read();

                if (tableName == reader.LocalName && reader.NodeType == XmlNodeType.EndElement)
                    return;

                bool needRead = false;
                SkipWhitespaces(reader);

                // Unlike the sdt loop, here any node with the remembered name ends the loop,
                // whether it is a start or an end tag.
                while (reader.LocalName != tableName)
                {
                    needRead = false;
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.LocalName)
                        {
                            case "rPr":
                                ParseCharacterFormat(reader, charFormat, null);
                                break;
                        }
                    }

                    if (!needRead)
                        reader.Read();
                }
            }
        }

        /// <summary>
        /// Parses the sdtContent body into the control. The flag passed to ParseBody is true only
        /// when the type is Picture and a data binding exists and is marked mapped. It reads
        /// properties set by ParseSDTProperties, so an sdtPr placed after sdtContent would not
        /// affect it.
        /// </summary>
        private void ParseSDTContent(XmlReader reader, BlockContentControl sdTagBlock)
        {
            bool isMappedPictureControl = (sdTagBlock.ContentControlProperties.Type == ContentControlType.Picture &&
                sdTagBlock.ContentControlProperties.XmlMapping != null && sdTagBlock.ContentControlProperties.XmlMapping.IsMapped);
            ParseBody(reader, sdTagBlock, false, false, isMappedPictureControl);
        }

        /// <summary>
        /// Fills properties from the children of sdtPr, and unknown children are read past. The
        /// elements that set Type overwrite one another, so the last one in the markup decides the
        /// type. These are picture, text, richText, comboBox, dropDownList, group,
        /// repeatingSection, date and checkbox, plus the gallery and category children of
        /// docPartObj and docPartList.
        /// </summary>
        private void ParseSDTProperties(XmlReader reader, ContentControlProperties properties)
        {
            while (reader.NodeType != XmlNodeType.Element)
                reader.Read();

            bool isEmpty = reader.IsEmptyElement;
            if (!isEmpty)
            {
                string tableName = reader.LocalName;

                reader.Read();

                if (tableName == reader.LocalName && reader.NodeType == XmlNodeType.EndElement)
                    return;

                bool needRead = false;
                SkipWhitespaces(reader);

                while (reader.LocalName != tableName)
                {
                    needRead = false;
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        string colorVal;
                        string multiLine;
                        string localName = reader.LocalName;

                        switch (localName)
                        {
                            case "rPr":
                                ParseCharacterFormat(reader, properties.CharacterFormat, null);
                                break;

                            case "id":
                                // Attributes of main-namespace elements are looked up in the
                                // Strict namespace when IsStrict is set and in the transitional
                                // namespace otherwise; a missing attribute gives null.
                                properties.ID = reader.GetAttribute("val", IsStrict ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                break;

                            case "showingPlcHdr":
                                // The presence of showingPlcHdr alone sets the flag; any val
                                // attribute on it is not read.
                                properties.HasPlaceHolderText = true;
                                break;

                            case "alias":
                                properties.Title = reader.GetAttribute("val", IsStrict ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                break;

                            case "bibliography":
                                properties.Bibliograph = true;
                                break;

                            case "citation":
                                properties.Citation = true;
                                break;

                            case "temporary":
                                properties.IsTemporary = true;
                                break;

                            case "appearance":
                                // The appearance value is read from the 2012 wordml namespace
                                // whatever IsStrict says. An unknown value maps to BoundingBox
                                // through GetAppearance, while a missing or empty one leaves
                                // Appearance unchanged.
                                string name = reader.GetAttribute("val", "http://schemas.microsoft.com/office/word/2012/wordml");
                                if (!string.IsNullOrEmpty(name))
                                    properties.Appearance = GetAppearance(name);
                                break;
                            case "color":
                                // consider namespace type
                                colorVal = reader.GetAttribute("val", IsStrict ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                // GetColorValue converts the val string; a missing or empty value
                                // leaves Color as it was.
                                if (!string.IsNullOrEmpty(colorVal))
                                    properties.Color = GetColorValue(colorVal);
                                break;

                            case "picture":
                                properties.Type = ContentControlType.Picture;
                                break;

                            case "text":
                                properties.Type = ContentControlType.Text;

                                // consider namespace type
                                multiLine = reader.GetAttribute("multiLine", IsStrict ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                // A missing or empty multiLine attribute leaves Multiline at its
                                // previous value.
                                if (!string.IsNullOrEmpty(multiLine))
                                    properties.Multiline = GetBoolValue(multiLine);
                                break;

                            case "richText":
                                properties.Type = ContentControlType.RichText;
                                break;

                            case "comboBox":
                                // comboBox and dropDownList record different trigger flags, in
                                // m_supportedElementFlag_2 and m_supportedElementFlag_1
                                // respectively, before their items are parsed.
                                m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_2, (int)FFDOCXTriggerElements.combobox);

                                properties.Type = ContentControlType.ComboBox;
                                //consider namespace type
                                properties.ContentControlListItems.LastValue = reader.GetAttribute("lastValue", IsStrict ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                // Both list kinds add their items to the same
                                // ContentControlListItems collection of properties.
                                ParseSDTComboBox(reader, properties.ContentControlListItems);
                                break;

                            case "dropDownList":
                                m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_1, (int)FFDOCXTriggerElements.dropDownList);

                                properties.Type = ContentControlType.DropDownList;
                                //consider namespace type
                                properties.ContentControlListItems.LastValue = reader.GetAttribute("lastValue", IsStrict ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                ParseSDTDropDownList(reader, properties.ContentControlListItems);
                                break;

                            case "group":
                                properties.Type = ContentControlType.Group;
                                break;

                            case "repeatingSection":
                                properties.Type = ContentControlType.RepeatingSection;
                                break;

                            case "placeholder":
                                ParseSDTPlaceHolder(reader, properties);
                                break;

                            case "lock":
                                string lockType = reader.GetAttribute("val", IsStrict ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                // A lock element without a val attribute changes nothing.
                                if (lockType == null)
                                    break;

                                // Lock flags are only set here, never cleared, so the flags from
                                // several lock elements add up; sdtContentLocked sets both flags,
                                // and an unrecognised value is ignored.
                                switch (lockType)
                                {
                                    case "sdtLocked":
                                        properties.LockContentControl = true;
                                        break;

                                    case "sdtContentLocked":
                                        properties.LockContentControl = true;
                                        properties.LockContents = true;
                                        break;

                                    case "contentLocked":
                                        properties.LockContents = true;
                                        break;

                                    case "unlocked":
                                        properties.Unlocked = true;
                                        break;
                                }
                                break;

                            case "date":
                                properties.Type = ContentControlType.Date;
                                string date = reader.GetAttribute("fullDate", IsStrict ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                // The test filters out only an empty attribute; when fullDate is
                                // absent, GetAttribute returns null and FullDate is set to null.
                                if (date != string.Empty)
                                    properties.FullDate = date;
                                // ParseSDTDate reads the format, locale, storage and calendar
                                // children; fullDate has to be taken before this call because the
                                // helper moves the reader off the date element.
                                ParseSDTDate(reader, properties);
                                break;

                            case "dataBinding":
                                // Each dataBinding element creates a new XmlMapping for the
                                // properties' owner, replacing any earlier one.
                                properties.XmlMapping = new XmlMapping(properties.Owner);
                                XmlMapping xmlMapping = properties.XmlMapping;

                                xmlMapping.XPath = reader.GetAttribute("xpath", IsStrict ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                properties.XmlMapping.StoreItemID = reader.GetAttribute("storeItemID", IsStrict ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                properties.XmlMapping.PrefixMapping = reader.GetAttribute("prefixMappings", IsStrict ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                // IsMapped is set even when the binding attributes are missing.
                                properties.XmlMapping.IsMapped = true;

                                // The dataBinding element may come from the 2010 or 2012 wordml
                                // namespace instead of the main one; either marks the mapping with
                                // IsSupportWordML, while its attributes are still looked up in the
                                // main namespace.
                                if (reader.NamespaceURI == "http://schemas.microsoft.com/office/word/2010/wordml" || reader.NamespaceURI == "http://schemas.microsoft.com/office/word/2012/wordml")
                                    properties.XmlMapping.IsSupportWordML = true;
                                break;

                            case "checkbox":
                                m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_1, (int)FFDOCXTriggerElements.checkBox);

                                properties.Type = ContentControlType.CheckBox;
                                // parseSDTCheckBox reads the state attributes of the checkbox
                                // children from the 2010 wordml namespace.
                                parseSDTCheckBox(reader, properties);
                                break;

                            case "docPartObj":
                                // A new DocPartObj or DocPartList is created for each element and
                                // filled by the shared ParseDocPartItem, which may also switch
                                // Type to BuildingBlockGallery.
                                properties.DocPartObj = new DocPartObj();
                                ParseDocPartObj(reader, properties.DocPartObj, properties);
                                break;

                            case "docPartList":
                                properties.DocPartList = new DocPartList();
                                ParseDocPartList(reader, properties.DocPartList, properties);
                                break;

                            case "repeatingSectionItem":
                                // repeatingSectionItem is recorded through ContentRepeatingType
                                // and leaves Type untouched.
                                properties.ContentRepeatingType = ContentRepeatingType.RepeatingSectionItem;
                                break;

                            case "tag":
                                properties.Tag = reader.GetAttribute("val", IsStrict ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                break;
                        }
                    }

                    // Moves past the node just handled, so the next pass sees a new node.
                    if (!needRead)
                        reader.Read();
                }
            }
        }

        /// <summary>
        /// Reads the placeholder element and stores the id named by its docPart child; other
        /// children are read past.
        /// </summary>
        private void ParseSDTPlaceHolder(XmlReader reader, ContentControlProperties properties)
        {
            while (reader.NodeType != XmlNodeType.Element)
                reader.Read();

            bool isEmpty = reader.IsEmptyElement;
            if (!isEmpty)
            {
                string tableName = reader.LocalName;

                reader.Read();

                if (tableName == reader.LocalName && reader.NodeType == XmlNodeType.EndElement)
                    return;

                bool needRead = false;
                SkipWhitespaces(reader);

                while (reader.LocalName != tableName)
                {
                    needRead = false;
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        string localName = reader.LocalName;
                        switch (localName)
                        {
                            case "docPart":
                                string val = reader.GetAttribute("val", IsStrict ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                // Only an empty val is filtered out; a missing one sets
                                // PlaceHolderDocPartId to null.
                                if (val != string.Empty)
                                    properties.PlaceHolderDocPartId = val;
                                break;
                        }
                    }

                    if (!needRead)
                        reader.Read();
                }
            }
        }

        /// <summary>
        /// Maps an appearance string case-sensitively: "hidden" and "tags" map to their own
        /// members, and every other string, including "boundingBox", falls back to BoundingBox.
        /// </summary>
        private ContentControlAppearance GetAppearance(string appearance)
        {
            switch (appearance)
            {
                case "hidden":
                    return ContentControlAppearance.Hidden;

                case "tags":
                    return ContentControlAppearance.Tags;
            }
            return ContentControlAppearance.BoundingBox;
        }
        /// <summary>
        /// DocPartList and DocPartObj are both parsed as a DocPartItem with the same set of
        /// children.
        /// </summary>
        private void ParseDocPartList(XmlReader reader, DocPartList docPartList, ContentControlProperties controlProperties)
        {
            ParseDocPartItem(reader, docPartList, controlProperties);
        }

        /// <summary>
        /// Parses the children of docPartObj or docPartList. docPartUnique is a flag set by
        /// presence alone, and a gallery or category child changes the control type to
        /// BuildingBlockGallery.
        /// </summary>
        private void ParseDocPartItem(XmlReader reader, DocPartItem docPartItem, ContentControlProperties controlProperties)
        {
            while (reader.NodeType != XmlNodeType.Element)
                reader.Read();

            bool isEmpty = reader.IsEmptyElement;
            if (!isEmpty)
            {
                string tableName = reader.LocalName;

                reader.Read();

                if (tableName == reader.LocalName && reader.NodeType == XmlNodeType.EndElement)
                    return;

                bool needRead = false;
                SkipWhitespaces(reader);

                while (reader.LocalName != tableName)
                {
                    needRead = false;
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.LocalName)
                        {
                            case "docPartUnique":
                                docPartItem.IsDocPartUnique = true;
                                break;

                            case "docPartGallery":
                                // Consider both STrict and normal Namespace
                                controlProperties.Type = ContentControlType.BuildingBlockGallery;
                                docPartItem.DocPartGallery = reader.GetAttribute("val", IsStrict ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                // The comparison is ordinal and case-sensitive, so only a gallery
                                // named exactly Cover Pages marks the whole document as having a
                                // cover page.
                                if (docPartItem.DocPartGallery.Equals("Cover Pages"))
                                    m_doc.HasCoverPage = true;
                                break;

                            case "docPartCategory":
                                // Consider both STrict and normal Namespace
                                controlProperties.Type = ContentControlType.BuildingBlockGallery;
                                docPartItem.DocPartCategory = reader.GetAttribute("val", IsStrict ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                break;
                        }
                    }
                    if (!needRead)
                        reader.Read();
                }
            }
        }

        private void ParseDocPartObj(XmlReader reader, DocPartObj docPartobj, ContentControlProperties controlProperties)
        {
            // Same parsing as for a docPartList, applied to a DocPartObj.
            ParseDocPartItem(reader, docPartobj, controlProperties);
        }

        /// <summary>
        /// Reads the checkbox children from the 2010 wordml namespace. checked sets IsChecked
        /// through GetBooleanValue, and checkedState and uncheckedState give the symbol and font
        /// for each state.
        /// </summary>
        private void parseSDTCheckBox(XmlReader reader, ContentControlProperties properties)
        {
            while (reader.NodeType != XmlNodeType.Element)
                reader.Read();

            bool isEmpty = reader.IsEmptyElement;
            if (!isEmpty)
            {
                string tableName = reader.LocalName;

                reader.Read();

                if (tableName == reader.LocalName && reader.NodeType == XmlNodeType.EndElement)
                    return;

                bool needRead = false;
                SkipWhitespaces(reader);

                while (reader.LocalName != tableName)
                {
                    needRead = false;
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.LocalName)
                        {
                            case "checked":
                                properties.IsChecked = GetBooleanValue(reader, "http://schemas.microsoft.com/office/word/2010/wordml");
                                break;

                            case "checkedState":
                                string chkValue = reader.GetAttribute("val", "http://schemas.microsoft.com/office/word/2010/wordml");
                                int ch;
                                // val is a hexadecimal character code parsed with the invariant
                                // culture, so "2612" becomes 0x2612, or 9746. If val is missing or
                                // not valid hex, TryParse leaves ch at 0 and the state value
                                // becomes the single character U+0000.
                                Int32.TryParse(chkValue, System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ch);
                                // The char cast keeps only the low 16 bits, so a code above FFFF
                                // such as 1F600 becomes F600.
                                properties.CheckedState.Value = ((char)ch).ToString();
                                properties.CheckedState.Font = reader.GetAttribute("font", "http://schemas.microsoft.com/office/word/2010/wordml");
                                break;

                            case "uncheckedState":
                                string unChkValue = reader.GetAttribute("val", "http://schemas.microsoft.com/office/word/2010/wordml");
                                int unCh;
                                // Parsed the same way as checkedState, with the same fallback to
                                // character 0 when val is missing or invalid.
                                Int32.TryParse(unChkValue, System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture, out unCh);
                                properties.UncheckedState.Font = reader.GetAttribute("font", "http://schemas.microsoft.com/office/word/2010/wordml");
                                properties.UncheckedState.Value = ((char)unCh).ToString();
                                break;
                        }
                    }

                    if (!needRead)
                        reader.Read();
                }
            }
        }

        /// <summary>
        /// Collects the listItem children of dropDownList in document order. Each becomes a
        /// ContentControlListItem whose display text or value is null when that attribute is
        /// missing.
        /// </summary>
        private void ParseSDTDropDownList(XmlReader reader, ContentControlListItems dropDownList)
        {
            while (reader.NodeType != XmlNodeType.Element)
                reader.Read();

            bool isEmpty = reader.IsEmptyElement;
            if (!isEmpty)
            {
                string tableName = reader.LocalName;

                reader.Read();

                if (tableName == reader.LocalName && reader.NodeType == XmlNodeType.EndElement)
                    return;

                bool needRead = false;
                SkipWhitespaces(reader);

                while (reader.LocalName != tableName)
                {
                    needRead = false;
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.LocalName)
                        {
                            case "listItem":
                                ContentControlListItem item = new ContentControlListItem();
                                // consider namespace type
                                item.DisplayText = reader.GetAttribute("displayText", IsStrict ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                item.Value = reader.GetAttribute("value", IsStrict ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                dropDownList.Add(item);
                                break;
                        }
                    }

                    if (!needRead)
                        reader.Read();
                }
            }
        }

        /// <summary>
        /// Collects the listItem children of comboBox in document order, exactly as for a drop-down
        /// list; nextElementName holds the same name as tableName and ends the loop.
        /// </summary>
        private void ParseSDTComboBox(XmlReader reader, ContentControlListItems comboBox)
        {
            while (reader.NodeType != XmlNodeType.Element)
                reader.Read();

            bool isEmpty = reader.IsEmptyElement;
            if (!isEmpty)
            {
                string nextElementName = reader.LocalName;
                string tableName = reader.LocalName;

                reader.Read();

                if (tableName == reader.LocalName && reader.NodeType == XmlNodeType.EndElement)
                    return;

                bool needRead = false;
                SkipWhitespaces(reader);

                while (reader.LocalName != nextElementName)
                {
                    needRead = false;
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.LocalName)
                        {
                            case "listItem":
                                ContentControlListItem item = new ContentControlListItem();
                                item.DisplayText = reader.GetAttribute("displayText", IsStrict ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                item.Value = reader.GetAttribute("value", IsStrict ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                comboBox.Add(item);
                                break;
                        }
                    }

                    if (!needRead)
                        reader.Read();
                }
            }
        }

        /// <summary>
        /// Reads the date format, locale, storage format and calendar children of the date element
        /// into controlProperties; unknown children are read past.
        /// </summary>
        private void ParseSDTDate(XmlReader reader, ContentControlProperties controlProperties)
        {
            while (reader.NodeType != XmlNodeType.Element)
                reader.Read();

            bool isEmpty = reader.IsEmptyElement;
            if (!isEmpty)
            {
                string nextElementName = reader.LocalName;
                string tableName = reader.LocalName;

                reader.Read();

                if (tableName == reader.LocalName && reader.NodeType == XmlNodeType.EndElement)
                    return;

                bool needRead = false;
                SkipWhitespaces(reader);

                while (reader.LocalName != tableName)
                {
                    needRead = false;
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        string lid;
                        string dateStorage;
                        switch (reader.LocalName)
                        {
                            case "dateFormat":
                                // consider namespace type
                                controlProperties.DateDisplayFormat = reader.GetAttribute("val", IsStrict ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                break;

                            case "lid":
                                lid = reader.GetAttribute("val", IsStrict ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                // Any locale set earlier and any raw localeId stored earlier are
                                // dropped first, so when there are several lid elements only the
                                // last one counts.
                                if (controlProperties.DateDisplayLocale != 0)
                                    controlProperties.DateDisplayLocale = default(LocaleIDs);
                                if (controlProperties.XmlProps.ContainsKey("localeId"))
                                    controlProperties.XmlProps.Remove("localeId");

                                // Hyphens are replaced with underscores to form an enum member
                                // name, e.g. en-US becomes en_US. If LocaleIDs defines exactly
                                // that name (case-sensitive), it becomes DateDisplayLocale;
                                // otherwise, including an empty or missing lid, the element is
                                // kept raw in XmlProps under localeId.
                                if (!string.IsNullOrEmpty(lid) && Enum.IsDefined(typeof(LocaleIDs), lid.Replace('-', '_')))
                                    controlProperties.DateDisplayLocale = (LocaleIDs)Enum.Parse(typeof(LocaleIDs), lid.Replace('-', '_'));
                                else
                                    controlProperties.XmlProps.Add("localeId", ReadSingleNodeIntoStream(reader));
                                break;

                            case "storeMappedDataAs":
                                // consider namespace type
                                dateStorage = reader.GetAttribute("val", IsStrict ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                // A missing or empty storage value leaves DateStorageFormat
                                // unchanged.
                                if (string.IsNullOrEmpty(dateStorage))
                                    break;
                                // GetDateStorageType maps date and text to their own formats and
                                // any other value to DateTime.
                                controlProperties.DateStorageFormat = GetDateStorageType(reader.GetAttribute("val", IsStrict ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
                                break;

                            case "calendar":
                                string calType = reader.GetAttribute("val", IsStrict ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                // A missing or empty calendar value leaves DateCalendarType
                                // unchanged.
                                if (!string.IsNullOrEmpty(calType))
                                {
                                    CalendarType calendarType = GetCalendarType(reader.GetAttribute("val", IsStrict ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
                                    controlProperties.DateCalendarType = calendarType;
                                }
                                break;
                        }
                    }

                    if (!needRead)
                        reader.Read();
                }
            }
        }

        /// <summary>
        /// Maps a calendar string case-sensitively. Some names differ from their members:
        /// gregorianUs gives GregorianEnglish, gregorianMeFrench gives GregorianMiddleEastFrench,
        /// the Xlit values give the Transliterated members, and korea gives Korean. An unknown
        /// string falls back to Gregorian, which is the same result as an explicit gregorian.
        /// </summary>
        private CalendarType GetCalendarType(string type)
        {
            switch (type)
            {
                case "gregorian":
                    return CalendarType.Gregorian;

                case "gregorianArabic":
                    return CalendarType.GregorianArabic;

                case "gregorianMeFrench":
                    return CalendarType.GregorianMiddleEastFrench;

                case "gregorianUs":
                    return CalendarType.GregorianEnglish;

                case "gregorianXlitEnglish":
                    return CalendarType.GregorianTransliteratedEnglish;

                case "gregorianXlitFrench":
                    return CalendarType.GregorianTransliteratedFrench;

                case "hebrew":
                    return CalendarType.Hebrew;

                case "hijri":
                    return CalendarType.Hijri;

                case "japan":
                    return CalendarType.Japan;

                case "korea":
                    return CalendarType.Korean;

                case "saka":
                    return CalendarType.Saka;

                case "taiwan":
                    return CalendarType.Taiwan;

                case "thai":
                    return CalendarType.Thai;
            }
            return CalendarType.Gregorian;
        }

        /// <summary>
        /// "date" and "text" select their own storage formats; every other string, including
        /// "dateTime", gives DateStorageDateTime.
        /// </summary>
        private ContentControlDateStorageFormat GetDateStorageType(string type)
        {
            switch (type)
            {
                case "date":
                    return ContentControlDateStorageFormat.DateStorageDate;

                case "text":
                    return ContentControlDateStorageFormat.DateStorageText;
            }
            return ContentControlDateStorageFormat.DateStorageDateTime;
        }

        #endregion
    }
}
