/*
 * Turns the children of a WordprocessingML run, or of a run-like container such as ins or del,
 * into paragraph items by pulling nodes from an XmlReader. ParseRun moves the reader into a run
 * and hands it to ParseRunValues. ParseRunValues dispatches on each element's local name and keeps
 * the current character format in the shared field m_currentRunFormat, which CreateRunFormat and
 * the rPr case rebuild. Each item it produces goes to a math run, the paragraph's item collection
 * or PostParaItemsCollection. For mc:AlternateContent it tracks Choice and Fallback state across
 * iterations so the Choice result is kept, with the Fallback pict's data merged in through
 * UpdateTextBoxFormat and ImportDocxPropsAndXMLRelation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Syncfusion.Office;

namespace Syncfusion.DocIO.DLS.Convertors
{
    /// <summary>
	/// Class that parses Open XML.
	/// </summary>
    internal partial class DocxParser : DocumentParser
    {
        #region Character Format

        /// <summary>
        /// Creates the run format.
        /// </summary>
        /// <param name="paraItems">The para items.</param>
        private void CreateRunFormat(ParagraphItemCollection paraItems)
        {
            // The collection's direct owner is not always the paragraph: inside an inline content
            // control or an XML paragraph item, the paragraph is fetched through that owner
            // instead, replacing the OwnerBase cast.
            WParagraph paragraph = paraItems.OwnerBase as WParagraph;
            if (paraItems.Owner is InlineContentControl)
            {
                paragraph = (paraItems.Owner as InlineContentControl).GetOwnerParagraphValue();
            }
            else if (paraItems.Owner is XmlParagraphItem)
            {
                paragraph = (paraItems.Owner as XmlParagraphItem).GetOwnerParagraphValue();
            }

            // Replaces the shared m_currentRunFormat, so any format built by an earlier run is
            // dropped; the paragraph style's character format becomes the base only when both the
            // paragraph and its style are known, otherwise the new format has no base.
            this.m_currentRunFormat = new WCharacterFormat(this.m_doc);
            this.ApplyDirectionalOverride(this.m_currentRunFormat);

            if (paragraph != null && paragraph.ParaStyle != null)
            {
                this.m_currentRunFormat.ApplyBase(paragraph.ParaStyle.CharacterFormat);
            }
        }

        #endregion Character Format

        #region Run parsing
        /// <summary>
        /// Parses the runs in element.
        /// </summary>
        /// <param name="reader">Reader set to parent node of 'r' node.</param>
        /// <param name="paraItems">Paragraph items collection to add new items.</param>
        /// <param name="mathParaItem">Element where Run can be paced.</param>
        /// <param name="isMappedPictureContentControl">if set to <c>true</c> [is mapped picture content control].</param>
        /// <param name="isFromBody">if set to <c>true</c> [is from body].</param>
        private void ParseRunValues(XmlReader reader, ParagraphItemCollection paraItems,
            IOfficeMathRunElement mathParaItem, bool isMappedPictureContentControl, bool isFromBody)
        {
            // isFieldFound marks cases whose parser has already moved the reader past the element;
            // while it stays false the loop calls reader.Read itself after the switch, so it must
            // be reset on every iteration.
            bool isFieldFound = false;

            // AlternateContent state: isChoice is set on entering AlternateContent,
            // isChoiceValueAdded on a Choice inside it, isFallbackParsed on a non-empty Fallback,
            // isChoiceParsed when the Choice produced an added item; all four return to false when
            // AlternateContent ends.
            bool isChoice = false;
            bool isChoiceValueAdded = false;
            bool isFallbackParsed = false;
            bool isChoiceParsed = false;
            // oldItem keeps the result of the Choice drawing so the Fallback pict can be compared
            // with it or merged into it; nodeStream is filled by ParseDrawing through ref, handed
            // to the next ParseShape call and cleared after each pict.
            ParagraphItem oldItem = null;
            MemoryStream nodeStream = null;

            //Whether a nested paragraph has already been parsed.
            bool isParsed = false;
            // Holds the font attribute of a symEx element met inside a Choice until the next text
            // range is added, which receives it before the value is cleared.
            string symExFontValue = null;

            // Captured before whitespace is skipped, so that with isFromBody the loop can also
            // stop at the end tag of the element the reader started on.
            string parentNodeName = reader.LocalName;

            SkipWhitespaces(reader);

            // The loop stops at any end tag of r, ins or del, and, only when isFromBody is true,
            // at the end tag carrying the starting element's local name; all other nodes are
            // consumed inside the loop.
            while ((!(reader.LocalName == "r" && reader.NodeType == XmlNodeType.EndElement))
                && (!(reader.LocalName == "ins" && reader.NodeType == XmlNodeType.EndElement))
                && (!(reader.LocalName == "del" && reader.NodeType == XmlNodeType.EndElement)) && !(isFromBody
                ? (reader.LocalName == parentNodeName) && (reader.NodeType == XmlNodeType.EndElement)
                : false))
            {
                ParagraphItem item = null;
                isFieldFound = false;

                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.LocalName)
                    {
                        // A nested run: the format is saved and restored around ParseRun so
                        // properties parsed inside the nested run do not carry into the rest of
                        // the outer content. ParseRun gets isAlreadyChecked false, so it steps
                        // into the r element itself.
                        case "r":
                            //Applies the DirectionalOverride value of previous run.
                            ApplyDirectionalOverride(this.m_currentRunFormat);

                            //Store the current run instance for nested run case like picture watermark.
                            WCharacterFormat runFormat = this.m_currentRunFormat;
                            ParseRun(reader, paraItems, mathParaItem, false, reader.NodeType, isMappedPictureContentControl);
                            this.m_currentRunFormat = runFormat;
                            break;

                        case "rPr":
                            // The test uses the prefixed name, so only an rPr written with the m
                            // prefix goes to MathMLParser; that branch reads
                            // mathParaItem.MathFormat and so needs a math run element.
                            if (reader.Name == "m:rPr")
                            {
                                MathMLParser mathParser = new MathMLParser();
                                mathParser.ParseMathRunFormat(reader, mathParaItem.MathFormat as OfficeMathFormat);
                            }
                            else
                            {
                                // Every w:rPr starts a fresh format from the paragraph style, so
                                // properties never accumulate across two rPr elements. For a math
                                // run the paragraph comes from GetMathOwnerParagraph, otherwise
                                // through the same owner lookup as CreateRunFormat.
                                WParagraph paragraph = null;
                                if (mathParaItem != null)
                                    paragraph = GetMathOwnerParagraph(mathParaItem);
                                else
                                {
                                    paragraph = paraItems.OwnerBase as WParagraph;
                                    if (paraItems.Owner is InlineContentControl)
                                    {
                                        paragraph = (paraItems.Owner as InlineContentControl).GetOwnerParagraphValue();
                                    }
                                    else if (paraItems.Owner is XmlParagraphItem)
                                    {
                                        paragraph = (paraItems.Owner as XmlParagraphItem).GetOwnerParagraphValue();
                                    }
                                }

                                this.m_currentRunFormat = new WCharacterFormat(this.m_doc);
                                //Applies the DirectionalOverride value of previous run.
                                ApplyDirectionalOverride(this.m_currentRunFormat);

                                if (paragraph != null && paragraph.ParaStyle != null)
                                {
                                    //Base style should be taken to the para item character format.
                                    this.m_currentRunFormat.ApplyBase(paragraph.ParaStyle.CharacterFormat);
                                }

                                // ParseCharacterFormat reads the rPr children onto the fresh
                                // format, on top of the style base set just above.
                                ParseCharacterFormat(reader, this.m_currentRunFormat, paraItems);
                            }
                            break;

                        case "instrText":
                        case "delInstrText":
                        case "t":
                        case "delText":
                            // Visible text, deleted text and field instruction text all go through
                            // ParseText; the last argument tells it whether the run belongs to a
                            // math element.
                            item = ParseText(reader, paraItems, false, mathParaItem != null);
                            break;

                        // Entering AlternateContent only sets the flag; since isFieldFound stays
                        // false the reader then steps into its Choice and Fallback children on
                        // later iterations.
                        case "AlternateContent":
                            isChoice = true;
                            break;

                        // A Choice met outside AlternateContent is ignored, so it does not mark a
                        // Choice value.
                        case "Choice":
                            if (!isChoice)
                            {
                                break;
                            }
                            isChoiceValueAdded = true;
                            break;

                        case "symEx":
                            if (isChoiceValueAdded)
                                symExFontValue = reader.GetAttribute("font", "http://schemas.microsoft.com/office/word/2015/wordml/symex");
                            break;

                        case "drawing":
                            // First drawing of a Choice before any Fallback. The result is added
                            // at once only when it is a Shape, GroupShape, XmlParagraphItem,
                            // WChart or WPicture; any other result is dropped and not kept in
                            // oldItem either.
                            if (isChoice && isChoiceValueAdded && !isFallbackParsed)
                            {
                                oldItem = ParseDrawing(reader, paraItems, ref nodeStream, isMappedPictureContentControl);
                                item = oldItem;
                                if (!(item is Shape || item is GroupShape || item is XmlParagraphItem || item is WChart || item is WPicture))
                                {
                                    item = null;
                                    if (!(oldItem is XmlParagraphItem))
                                        oldItem = null;
                                }
                                else if (oldItem is Shape && (oldItem as Shape).AutoShapeType == AutoShapeType.Rectangle && (oldItem as Shape).TextBody.Count > 0)
                                {
                                    item = null;
                                }
                                // Records that the Choice already added an item; a later Fallback
                                // drawing then yields nothing, so the same content is not added
                                // twice.
                                if (item != null)
                                {
                                    isChoiceParsed = true;
                                }
                            }
                            else
                            {
                                // Drawings outside a Choice, or after the Fallback started. When
                                // both Choice and Fallback produced items of different entity
                                // types, the Choice item is used instead; with matching types, a
                                // Fallback result is dropped once the Choice has been added.
                                item = ParseDrawing(reader, paraItems, ref nodeStream, isMappedPictureContentControl);
                                if (isChoice)
                                {
                                    if (isChoiceValueAdded)
                                    {
                                        if (isFallbackParsed)
                                        {
                                            if (oldItem != null && item != null && oldItem.EntityType != item.EntityType)
                                            {
                                                // When we have mismatch in AlternateContent choice and fallback item type then we should consider choice item
                                                item = oldItem;
                                            }
                                            else if (isChoiceParsed)
                                                // Don't Parse fallback if choice is already parsed
                                                item = null;
                                        }
                                    }
                                }
                            }

                            // ParseDrawing reads through the element, so the loop must not call
                            // Read again.
                            isFieldFound = true;
                            break;

                        case "rStyle":
                            // A format is created on demand when no rPr has set one yet, so the
                            // style name has somewhere to go.
                            if (this.m_currentRunFormat == null)
                                CreateRunFormat(paraItems);
                            // The attribute is read in the strict or transitional namespace per
                            // IsStrict; ids missing from StyleNameId leave CharStyleName as it
                            // was.
                            string runStyle = reader.GetAttribute("val", this.IsStrict ? this.m_strictNameSpace : this.m_nameSpace);
                            if (!string.IsNullOrEmpty(runStyle) && this.StyleNameId.ContainsKey(runStyle))
                                this.m_currentRunFormat.CharStyleName = this.StyleNameId[runStyle];

                            //Hack to prevent the style id's from seting as custom style name.
                            List<string> colletion = new List<string>();
                            // Counts how many style ids map to each style name. When the run's
                            // name is shared, the id is kept too; for example, ids "A1" and "A2"
                            // both mapping to "Emphasis" give counts["Emphasis"] = 2, so
                            // CharStyleId is set to this run's id.
                            colletion.AddRange((IEnumerable<string>)this.StyleNameId.Values);
                            Dictionary<string, int> counts = CountOccurrencesOfValue(colletion);
                            if (this.m_currentRunFormat.CharStyleName != null && counts[this.m_currentRunFormat.CharStyleName] > 1)
                            {
                                this.m_currentRunFormat.CharStyleId = runStyle;
                            }
                            break;

                        case "object":
                            // With PreserveOleImageAsImage on, an embedded OLE object of type
                            // "PBrush" is replaced by a clone of its picture; linked objects and
                            // other types stay OLE objects.
                            item = ParseObject(reader);

                            // PreserveOleAsImage option will preserve OLE as image only in case bitmap image
                            if (m_doc.Settings.PreserveOleImageAsImage && item is WOleObject)
                            {
                                if (((item as WOleObject).LinkType == OleLinkType.Embed) && ((item as WOleObject).ObjectType == "PBrush"))
                                    item = ((item as WOleObject).OlePicture.Clone()) as WPicture;
                            }
                            isFieldFound = true;
                            break;

                        case "pict":

                            // The whole pict element is copied into a stream, which moves the
                            // reader past it; the stream can then be parsed again or stored on the
                            // Choice shape.
                            MemoryStream fallBackStream = ReadSingleNodeIntoStream(reader);
                            // When the Choice produced an XmlParagraphItem, the Fallback stream
                            // goes to ParseXmlParaItem and the case ends with no item.
                            if (oldItem != null && oldItem is XmlParagraphItem)
                            {
                                ParseXmlParaItem(fallBackStream);
                                break;
                            }
                            //Avoid the parsing of shape, if the second element(which is the first fallback in the sequence) is of Object type.
                            if (!IsWord2003ML || !HasOleObject(fallBackStream))
                            {
                                item = ParseShape(reader, paraItems, nodeStream, fallBackStream, oldItem);
                            }

                            //Shadow Effect get incorrectly applied when round trip
                            //Switch off shadow effect changes works only for word 2010 and word 2013
                            if (item is Shape && oldItem is Shape && (oldItem as Shape).EffectList.Count == (item as Shape).EffectList.Count)
                            {
                                //Shadow effect is available in choice and fall back format. There is a chance of mismatch in number of effects added in fall back and ision
                                for (int i = 0; i < (item as Shape).EffectList.Count; i++)
                                {
                                    if ((item as Shape).EffectList[i].IsShadowEffect && (oldItem as Shape).EffectList[i].IsShadowEffect)
                                    {
                                        (oldItem as Shape).EffectList[i].ShadowFormat.NonChoiceShadowOffsetX = (item as Shape).EffectList[i].ShadowFormat.ShadowOffsetX;
                                        (oldItem as Shape).EffectList[i].ShadowFormat.NonChoiceShadowOffsetY = (item as Shape).EffectList[i].ShadowFormat.ShadowOffsetY;
                                    }
                                }
                            }
                            if (isChoice)
                            {
                                if (isChoiceValueAdded)
                                {
                                    // A Fallback text box takes its graphics from a Choice
                                    // XmlParagraphItem through ParseTextBoxGraphics, or takes the
                                    // theme text colour and character format of a Choice shape.
                                    if (item is WTextBox)
                                    {
                                        if (oldItem is XmlParagraphItem)
                                        {
                                            ParseTextBoxGraphics(item as WTextBox, oldItem as XmlParagraphItem);
                                        }
                                        else if (oldItem != null && oldItem is Shape)
                                        {
                                            (item as WTextBox).TextBoxFormat.TextThemeColor = (oldItem as Shape).FontRefColor;
                                            (item as WTextBox).ApplyCharacterFormat(oldItem.ParaItemCharFormat);
                                        }

                                        // Outside Word 2007 compatibility, margins, line
                                        // visibility and auto-fit are copied from the Choice shape
                                        // only where its PropertiesHash holds the key, so unset
                                        // values keep the text box defaults. The text frame keys
                                        // are tested in order, so when several are present the
                                        // last one decides AutoFit.
                                        if (m_doc.Settings.CompatibilityMode != CompatibilityMode.Word2007 && oldItem != null && oldItem is Shape
                                            && item is WTextBox)
                                        {
                                            Shape oldShape = oldItem as Shape;
                                            WTextBox newTextBox = item as WTextBox;
                                            InternalMargin oldShape_inMargin = oldShape.TextFrame.InternalMargin;
                                            InternalMargin newShape_inMargin = newTextBox.TextBoxFormat.InternalMargin;
                                            if (oldShape_inMargin.PropertiesHash.ContainsKey(0))
                                                newShape_inMargin.Left = oldShape_inMargin.Left;
                                            if (oldShape_inMargin.PropertiesHash.ContainsKey(1))
                                                newShape_inMargin.Right = oldShape_inMargin.Right;
                                            if (oldShape_inMargin.PropertiesHash.ContainsKey(2))
                                                newShape_inMargin.Top = oldShape_inMargin.Top;
                                            if (oldShape_inMargin.PropertiesHash.ContainsKey(3))
                                                newShape_inMargin.Bottom = oldShape_inMargin.Bottom;
                                            if (oldShape.LineFormat.PropertiesHash.ContainsKey(14))
                                                newTextBox.TextBoxFormat.NoLine = !oldShape.LineFormat.Line;

                                            if (oldShape.TextFrame.PropertiesHash.ContainsKey(0))
                                                newTextBox.TextBoxFormat.AutoFit = true;
                                            if (oldShape.TextFrame.PropertiesHash.ContainsKey(1))
                                                newTextBox.TextBoxFormat.AutoFit = false;
                                            if (oldShape.TextFrame.PropertiesHash.ContainsKey(2))
                                                newTextBox.TextBoxFormat.AutoFit = false;
                                        }
                                    }
                                }
                            }
                            //Rectangle shape with in fallback fails to add in choice
                            if (nodeStream != null && item is WTextBox && oldItem is Shape && (oldItem as Shape).AutoShapeType == AutoShapeType.Rectangle && (oldItem as Shape).TextBody.Count > 0)
                            {
                                Shape shape = oldItem as Shape;
                                WTextBox textbox = item as WTextBox;
                                if (!shape.IsRelativeHorizontalPosition)
                                {
                                    textbox.TextBoxFormat.HorizontalAlignment = shape.HorizontalAlignment;
                                    textbox.TextBoxFormat.HorizontalOrigin = shape.HorizontalOrigin;
                                }
                                if (!shape.IsRelativeVerticalPosition)
                                {
                                    textbox.TextBoxFormat.VerticalAlignment = shape.VerticalAlignment;
                                    textbox.TextBoxFormat.VerticalOrigin = shape.VerticalOrigin;

                                }
                                // Without a stored line weight, the text box line width field is
                                // set directly to 0.75 instead of through the property.
                                if (shape.LineFormat.PropertiesHash.ContainsKey(11))
                                    textbox.TextBoxFormat.LineWidth = shape.LineFormat.Weight;
                                else
                                    textbox.TextBoxFormat.m_txbxLineWidth = 0.75f;
                                // The Choice shape's line join becomes Round only when no value is
                                // stored under that key, leaving an explicit join untouched.
                                if (!shape.LineFormat.PropertiesHash.ContainsKey(0))
                                    shape.LineFormat.LineJoin = Syncfusion.DocIO.ReaderWriter.DataStreamParser.Escher.LineJoin.Round;
                                textbox.TextBoxFormat.WrapDistanceTop = shape.WrapFormat.DistanceTop;
                                textbox.TextBoxFormat.WrapDistanceBottom = shape.WrapFormat.DistanceBottom;
                                textbox.TextBoxFormat.WrapDistanceLeft = shape.WrapFormat.DistanceLeft;
                                textbox.TextBoxFormat.WrapDistanceRight = shape.WrapFormat.DistanceRight;
                                textbox.IsShape = true;
                                textbox.Shape = oldItem.Clone() as Shape;
                                //Textbody doesn't parse with seqarte textbox write
                                if (shape.TextBody.ChildEntities.Count > 0)
                                {
                                    m_doc.IsCloning = true;
                                    textbox.m_textBody = shape.TextBody.Clone() as WTextBody;
                                    m_doc.IsCloning = false;
                                    textbox.m_textBody.ChildEntities.UpdateTrackRevision(textbox.m_textBody);
                                    textbox.m_textBody.SetOwner(item as WTextBox);
                                }
                                m_doc.RemoveRevisionFromCollection(shape.TextBody);
                                oldItem = null;
                            }
                            // After a Fallback, whenever a Choice item exists the Fallback item is
                            // discarded; a matching Shape or GroupShape first stores the pict
                            // stream and copies colours and relations through
                            // ImportDocxPropsAndXMLRelation, and group child text boxes are merged
                            // by name.
                            if (isFallbackParsed)
                            {
                                if (oldItem != null)
                                {
                                    if (oldItem is Shape && item is Shape)
                                    {
                                        ImportDocxPropsAndXMLRelation(oldItem as Shape, item, fallBackStream);
                                    }
                                    if (oldItem is GroupShape && item is GroupShape)
                                    {
                                        ImportDocxPropsAndXMLRelation(oldItem as GroupShape, item, fallBackStream);
                                        UpdateTextBoxFormat((oldItem as GroupShape).ChildShapes, (item as GroupShape).ChildShapes);
                                    }
                                    if (item is Shape)
                                        m_doc.RemoveRevisionFromCollection((item as Shape).TextBody);
                                    item = null;
                                }
                            }

                            // A pict inside a Choice that yields an item also counts as the Choice
                            // being added, which blocks the Fallback copy.
                            if (isChoice)
                            {
                                if (isChoiceValueAdded && !isFallbackParsed && item != null)
                                {
                                    isChoiceParsed = true;
                                }
                            }
                            isFieldFound = true;
                            // The stream from ParseDrawing belongs to one drawing, so it is
                            // cleared and never reaches a later pict.
                            nodeStream = null;
                            break;

                        case "br":
                        case "cr":

                            // After a nested paragraph has been parsed, a break opens a new
                            // paragraph in the owner text body and all later items of this loop go
                            // into it; this relies on the paragraph having an owner text body.
                            if (isParsed)
                            {
                                WParagraph paragraph = paraItems.OwnerBase as WParagraph;
                                if (paraItems.Owner is InlineContentControl)
                                {
                                    paragraph = (paraItems.Owner as InlineContentControl).GetOwnerParagraphValue();
                                }
                                else if (paraItems.Owner is XmlParagraphItem)
                                {
                                    paragraph = (paraItems.Owner as XmlParagraphItem).GetOwnerParagraphValue();
                                }
                                WParagraph tbParaItem = paragraph.OwnerTextBody.AddParagraph() as WParagraph;
                                paraItems = tbParaItem.Items;
                            }

                            // ParseBreak adds the break itself, so item stays null here.
                            ParseBreak(reader, paraItems, mathParaItem);
                            break;
                        case "Fallback":
                            {
                                // A Fallback counts only when it has content: Read moves to its
                                // first child, and an end tag of the same name at once means it
                                // was empty. When counted, the reader has already moved, so
                                // isFieldFound suppresses the extra Read.
                                if (isChoice)
                                {
                                    if (!reader.IsEmptyElement)
                                    {
                                        string valueCheck = reader.LocalName;
                                        reader.Read();
                                        if (valueCheck != reader.LocalName || reader.NodeType != XmlNodeType.EndElement)
                                        {
                                            isFallbackParsed = true;
                                            isFieldFound = true;
                                        }
                                    }
                                }
                            }
                            break;
                        case "footnoteReference":
                        case "endnoteReference":
                            // The run's format, when one exists, becomes the marker character
                            // format of the parsed note. Alternate chunks collected in the note's
                            // body are moved to the last section's body and then cleared from the
                            // note.
                            WCharacterFormat oldRunFormat = null;
                            if ((this.m_currentRunFormat != null))
                            {
                                //Applies the DirectionalOverride value of previous run.
                                ApplyDirectionalOverride(this.m_currentRunFormat);
                                oldRunFormat = this.m_currentRunFormat;
                            }

                            item = ParseFootnote(reader);
                            if ((item as WFootnote).TextBody.AlternateChunkCollection.Count > 0)
                            {
                                foreach (AlternateChunk alt in (item as WFootnote).TextBody.AlternateChunkCollection)
                                {
                                    this.m_doc.LastSection.Body.AlternateChunkCollection.Add(alt);
                                }
                            }
                            (item as WFootnote).TextBody.AlternateChunkCollection.Clear();

                            //The metadata format gets added for footnote/endnote reference if formats are applied for footnote/endnote reference.
                            if (oldRunFormat != null)
                                (item as WFootnote).MarkerCharacterFormat.ImportContainer(oldRunFormat);
                            break;
                        case "commentReference":
                            // The comment must have been parsed earlier under the same id; an id
                            // not in Comments adds nothing.
                            string namespaceUri = this.IsStrict ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
                            string comment_id = reader.GetAttribute("id", namespaceUri);
                            if (!Comments.ContainsKey(comment_id))
                                break;
                            item = Comments[comment_id];
                            break;
                        case "fldChar":
                            // ParseFieldMark consumes the field character element and places it in
                            // the collection or math run itself.
                            ParseFieldMark(reader, paraItems, mathParaItem);
                            isFieldFound = true;
                            break;
                        //Footnote and Endnote mark parsing needs to be done in Footnote\Endnote
                        case "footnoteRef":
                        case "endnoteRef":
                            // The marker inside a footnote or endnote body is built by
                            // ParseFootnoteMarker rather than read from the element.
                            item = ParseFootnoteMarker();
                            break;
                        case "tab":
                            // Tab, no-break hyphen and soft hyphen each become a one-character
                            // WTextRange in the current run format, after SetTriggerElement is
                            // called with the matching flag field and index.
                            m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_2, 9);


                            item = new WTextRange(m_doc);
                            string tabText = Convert.ToString('\t');
                            UpdateTextRange(item as WTextRange, tabText, m_currentRunFormat);
                            break;
                        case "noBreakHyphen":
                            m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_1, 28);
                            item = new WTextRange(m_doc);
                            UpdateTextRange(item as WTextRange, Convert.ToString('\u001E'), m_currentRunFormat);
                            break;
                        case "softHyphen":
                            m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_2, 7);
                            item = new WTextRange(m_doc);
                            UpdateTextRange(item as WTextRange, Convert.ToString('\u001F'), m_currentRunFormat);
                            break;
                        case "sym":
                            m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_2, 8);

                            // ParseSymbol builds the item from the sym element's attributes.
                            item = ParseSymbol(reader, paraItems);
                            break;


                        case "ptab":
                            m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_2, 1);
                            // ParseAbsoluteTab reads the ptab attributes into the returned item.
                            item = ParseAbsoluteTab(reader);
                            break;

                        case "separator":
                            {
                                // Footnote separators become one-character ranges whose format has
                                // Special set, so they are not plain text.
                                item = new WTextRange(m_doc);
                                string separatorText = Convert.ToString('\u0003');
                                UpdateTextRange(item as WTextRange, separatorText, m_currentRunFormat);
                                ((item as WTextRange) as WTextRange).CharacterFormat.Special = true;
                                break;
                            }
                        case "continuationSeparator":
                            {
                                item = new WTextRange(m_doc);
                                string continuationSeparatorText = Convert.ToString('\u0004');
                                UpdateTextRange(item as WTextRange, continuationSeparatorText, m_currentRunFormat);
                                ((item as WTextRange) as WTextRange).CharacterFormat.Special = true;
                                break;
                            }
                        case "fldSimple":
                            // ParseFieldSimple's return value tells whether it already moved the
                            // reader, replacing the usual flag.
                            isFieldFound = ParseFieldSimple(reader, paraItems);
                            break;

                        case "annotationRef":
                            // These date, page and year elements produce no item; they only call
                            // SetTriggerElement, and pgNum also appends a page field through
                            // AppendPageFieldForPgNum.
                            m_doc.SetTriggerElement(ref m_doc.m_notSupportedElementFlag, 4);
                            break;
                        case "dayLong":
                            m_doc.SetTriggerElement(ref m_doc.m_notSupportedElementFlag, 13);
                            break;
                        case "dayShort":
                            m_doc.SetTriggerElement(ref m_doc.m_notSupportedElementFlag, 14);
                            break;
                        case "monthLong":
                            m_doc.SetTriggerElement(ref m_doc.m_notSupportedElementFlag, 22);
                            break;
                        case "monthShort":
                            m_doc.SetTriggerElement(ref m_doc.m_notSupportedElementFlag, 23);
                            break;
                        case "pgNum":
                            m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_2, 18);
                            AppendPageFieldForPgNum(paraItems);
                            break;
                        case "yearLong":
                            m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_1, 0);
                            break;
                        case "yearShort":
                            m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_1, 1);
                            break;
                        case "oMath":
                        case "oMathPara":
                            // Math content is parsed and added by ParseMathMlElement, which also
                            // moves the reader.
                            ParseMathMlElement(reader, paraItems);
                            isFieldFound = true;
                            break;
                        case "p"://Usually a content control element
                            // isParsed is passed before being set, so the first nested paragraph
                            // sees false and every later one true; later breaks then open new
                            // paragraphs.
                            ParseNestedParagraph(reader, paraItems, isParsed);
                            isParsed = true;
                            break;
                        case "tbl"://Usually a content control element
                            // A table nested in the paragraph content is handed to
                            // ParseTableInsideParagraph.
                            ParseTableInsideParagraph(reader, paraItems);
                            break;
                        case "del":
                            // Deleted and inserted content is parsed recursively by
                            // UpdateInsDelRevision with the matching revision type, after two
                            // flags are set for each.
                            m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_1, 12);
                            m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_1, 30);
                            //Update the revision.
                            UpdateInsDelRevision(reader, paraItems, RevisionType.Deletions, mathParaItem, true);
                            break;
                        case "ins":
                            m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_1, 24);
                            m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_1, 30);
                            //Update the revision.
                            UpdateInsDelRevision(reader, paraItems, RevisionType.Insertions, mathParaItem, true);
                            break;
                        case "altChunk":
                            // The chunk's owner is a table cell when the paragraph sits in one, or
                            // the text box, shape or block content control owning the text body;
                            // in every other case ownerEntity stays null for AddAlternateChunk.
                            Entity ownerEntity = null;
                            Entity owner = paraItems.Owner;
                            if (owner != null)
                            {
                                owner = owner.Owner;

                                //Support alternate chunk inside table cell.
                                if (owner is WTableCell)
                                {
                                    ownerEntity = owner;
                                }

                                else if (owner is WTextBody)
                                {
                                    if ((owner as WTextBody).Owner is WTextBox ||
                                        (owner as WTextBody).Owner is Shape
                                        || (owner as WTextBody).Owner is BlockContentControl)
                                    {
                                        ownerEntity = owner.Owner;
                                    }
                                }
                            }
                            AlternateChunk chunk = AddAlternateChunk(ownerEntity);
                            AddBookmark(chunk);

                            ParseAlternateChunk(reader, chunk);
                            // Marks the chunk as found among paragraph items, after a bookmark was
                            // added and its content parsed.
                            chunk.IsParagraphItem = true;
                            break;

                        #region Word203ML
                        case "annotation":
                            // Only Word 2003 XML annotations of type Word.Comment become comments;
                            // other annotation types are skipped.
                            if (IsWord2003ML)
                            {
                                string annotationType = reader.GetAttribute("type", "http://schemas.microsoft.com/office/word/2003/wordml");

                                if (annotationType == "Word.Comment")
                                {
                                    item = Parse2003Comment(reader);
                                }
                            }
                            break;

                        case "footnote":
                            if (IsWord2003ML)
                                item = Parse2003FootnotePart(reader, true);
                            break;

                        case "endnote":
                            if (IsWord2003ML)
                                item = Parse2003FootnotePart(reader, false);
                            break;
                            #endregion
                    }

                    // Cases that left isFieldFound false have not moved the reader, so it is
                    // advanced here to avoid re-reading the same element.
                    if (!isFieldFound)
                        reader.Read();
                }
                else if (reader.LocalName == "AlternateContent" && reader.NodeType == XmlNodeType.EndElement)
                {
                    // Closing AlternateContent: the held Choice item goes to the paragraph with
                    // track changes checked, or to PostParaItemsCollection when there is no
                    // collection; then all Choice state is reset so the next AlternateContent
                    // starts clean.
                    isChoice = false;
                    // When AlternateContent closes with no Fallback parsed, or with a Fallback
                    // that did not take over a Choice shape, the Choice item is added now, unless
                    // it is a shape that the check below reports as already handled.
                    if (isChoiceValueAdded && (!isFallbackParsed || !isChoiceParsed && oldItem is Shape) && item == null && oldItem != null)
                    {
                        if (IsChoiceItemNotAdded(oldItem))
                        {
                            if (paraItems != null)
                            {
                                AddToParagraph(oldItem, paraItems);
                                CheckTrackChange(oldItem);
                            }
                            else
                                this.PostParaItemsCollection.Add(oldItem);
                        }
                    }
                    isChoiceValueAdded = false;
                    oldItem = null;
                    isFallbackParsed = false;
                    isChoiceParsed = false;
                    reader.Read();
                }

                else
                {
                    reader.Read();
                }

                SkipWhitespaces(reader);
                // The first text range added after a symEx takes its font, then the value is
                // cleared. Items replace the math run's Item, go to the paragraph with track
                // changes checked, or go to PostParaItemsCollection when there is no collection.
                if (item != null)
                {
                    if (!string.IsNullOrEmpty(symExFontValue) && item is WTextRange)
                    {
                        (item as WTextRange).CharacterFormat.SymExFontName = symExFontValue;
                        symExFontValue = null;
                    }
                    if (mathParaItem != null)
                        mathParaItem.Item = item;
                    else if (paraItems != null)
                    {
                        AddToParagraph(item, paraItems);
                        CheckTrackChange(item);

                        // An OLE object with revisions has track changes checked again for every
                        // item that follows it in the collection.
                        if (item is WOleObject && item.m_revisions != null)
                        {
                            for (int index = item.Index + 1; index < paraItems.Count; index++)
                            {
                                this.CheckTrackChange(paraItems[index]);
                            }
                        }

                        // A picture checks its text wrapping style only after it has been placed
                        // in the paragraph.
                        if (item is WPicture)
                            (item as WPicture).CheckTextWrappingStyle();
                    }
                    else
                        this.PostParaItemsCollection.Add(item);
                }
            }
        }

        /// <summary>
        /// Parses the runs in element.
        /// </summary>
        /// <param name="reader">Reader set to parent node of 'r' node.</param>
        /// <param name="paraItems">Paragraph items collection to add new items.</param>
        /// <param name="mathParaItem">Element where Run can be paced.</param>
        /// <param name="isAlreadyChecked">if set to <c>true</c> [is already checked].</param>
        /// <param name="nodeType"></param>
        /// <param name="isMappedPictureContentControl"></param>
        private void ParseRun(XmlReader reader, ParagraphItemCollection paraItems,
            IOfficeMathRunElement mathParaItem, bool isAlreadyChecked, XmlNodeType nodeType, bool isMappedPictureContentControl)
        {
            // The reader is meant to rest on the run element here; the loop tests the nodeType
            // argument, not the reader's current node.
            while (nodeType != XmlNodeType.Element)
            {
                reader.Read();
            }
            // With isAlreadyChecked the caller has already stepped inside the run, so its content
            // is parsed straight away.
            if (isAlreadyChecked)
            {
                ParseRunValues(reader, paraItems, mathParaItem, isMappedPictureContentControl, false);
                return;
            }

            // An empty run (<w:r/>) is skipped. Otherwise Read moves to the first child, and a
            // start tag followed at once by its own end tag also yields nothing.
            if (!reader.IsEmptyElement)
            {
                string parentNodeName = reader.LocalName;
                reader.Read();
                //If r-node is not empty by "<w:r />"
                if (!(parentNodeName == reader.LocalName && reader.NodeType == XmlNodeType.EndElement))
                {
                    ParseRunValues(reader, paraItems, mathParaItem, isMappedPictureContentControl, false);
                }
            }

        }
        #endregion
        /// <summary>
        /// Gets the shape border style options
        /// </summary>
        /// <param name="shape">Shape Instance</param>
        private bool GetShapeLineFillType(Shape shape)
        {
            // True for patterned, gradient and solid line formats; every other line format type
            // returns false.
            switch (shape.LineFormat.LineFormatType)
            {
                case LineFormatType.Patterned:
                case LineFormatType.Gradient:
                case LineFormatType.Solid:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Merges Fallback text boxes into Choice text boxes matched by element type and name:
        /// fill, line and font colour, plus margins stored in PropertiesHash outside Word 2007
        /// mode, copied only when the Choice box holds text. Child groups matched by name recurse,
        /// and every same-named Choice child receives the values.
        /// </summary>
        private void UpdateTextBoxFormat(ChildShapeCollection choiceCollection, ChildShapeCollection fallbackCollection)
        {
            for (int i = 0; i < fallbackCollection.Count; i++)
            {
                ChildShape fallbackShape = fallbackCollection[i];
                if (fallbackShape.ElementType == EntityType.TextBox)
                {
                    for (int j = 0; j < choiceCollection.Count; j++)
                    {
                        ChildShape choiceShape = choiceCollection[j];
                        if (choiceShape.ElementType == EntityType.TextBox && choiceShape.Name == fallbackShape.Name)
                        {
                            if (choiceShape.TextBody.Count > 0)
                            {
                                choiceShape.FillFormat.Fill = fallbackShape.FillFormat.Fill;
                                // IsDefaultFill is copied only while the Choice fill is marked
                                // default, so an explicit Choice fill keeps its flag.
                                if (choiceShape.FillFormat.IsDefaultFill)
                                    choiceShape.FillFormat.IsDefaultFill = fallbackShape.FillFormat.IsDefaultFill;
                                choiceShape.LineFormat.Line = fallbackShape.LineFormat.Line;
                                choiceShape.FontRefColor = fallbackShape.FontRefColor;
                                if (m_doc.Settings.CompatibilityMode != CompatibilityMode.Word2007)
                                {
                                    InternalMargin choiceShape_inMargin = choiceShape.TextFrame.InternalMargin;
                                    InternalMargin fallbackShape_inMargin = fallbackShape.TextFrame.InternalMargin;
                                    if (fallbackShape_inMargin.PropertiesHash.ContainsKey(0))
                                        choiceShape_inMargin.Left = fallbackShape_inMargin.Left;
                                    if (fallbackShape_inMargin.PropertiesHash.ContainsKey(1))
                                        choiceShape_inMargin.Right = fallbackShape_inMargin.Right;
                                    if (fallbackShape_inMargin.PropertiesHash.ContainsKey(2))
                                        choiceShape_inMargin.Top = fallbackShape_inMargin.Top;
                                    if (fallbackShape_inMargin.PropertiesHash.ContainsKey(3))
                                        choiceShape_inMargin.Bottom = fallbackShape_inMargin.Bottom;
                                }
                            }
                        }
                    }
                }
                else if (fallbackShape.ElementType == EntityType.ChildGroupShape)
                {
                    for (int j = 0; j < choiceCollection.Count; j++)
                    {
                        ChildShape choiceShape = choiceCollection[j];
                        if (choiceShape.ElementType == EntityType.ChildGroupShape && choiceShape.Name == fallbackShape.Name)
                        {
                            UpdateTextBoxFormat((choiceShape as ChildGroupShape).ChildShapes, (fallbackShape as ChildGroupShape).ChildShapes);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether the given choice item is of type rectangle using append text box
        /// </summary>
        /// <param name="item">source item</param>
        /// <returns></returns>
        private bool IsChoiceItemNotAdded(ParagraphItem item)
        {
            // Anything that is not a Shape is treated as not yet added. For shapes, true only for
            // a rectangle with text, the case the drawing handler holds back; for example a
            // rectangle with one paragraph returns true, an ellipse false.
            if (!(item is Shape))
                return true;

            //As no other shape types emulate with textbox graphics we can check the textbody child count
            return (item as Shape).AutoShapeType == AutoShapeType.Rectangle && (item as Shape).TextBody.Count > 0;
        }


        /// <summary>
		/// For AlternteContent element in Shape, w:Choice element should be preferred over w:Fallback element while importing
		/// Choice element has higher fidelity compare to fallback element
		/// </summary>
		private void ImportDocxPropsAndXMLRelation(GroupShape shape, ParagraphItem item, Stream shapeStream)
        {
            // The Fallback pict stream is stored under the "pict" key of the Choice group's
            // DocxProps. Colours are copied only where the Choice value is empty and the
            // Fallback's is not; image and other relations are added only for keys the Choice
            // lacks, so existing Choice entries win.
            shape.DocxProps.Add("pict", shapeStream);
            if (item is GroupShape)
            {
                GroupShape itemShape = item as GroupShape;
                string[] keys;
                if (shape.LineFormat.Color.IsEmpty && !itemShape.LineFormat.Color.IsEmpty)
                    shape.LineFormat.Color = itemShape.LineFormat.Color;
                if (shape.FillFormat.Color.IsEmpty && !itemShape.FillFormat.Color.IsEmpty)
                    shape.FillFormat.Color = itemShape.FillFormat.Color;
                if (shape.FillFormat.ForeColor.IsEmpty)
                {
                    if (!itemShape.FillFormat.ForeColor.IsEmpty)
                    {
                        shape.FillFormat.ForeColor = itemShape.FillFormat.ForeColor;
                    }
                }

                keys = new string[itemShape.ImageRelations.Count];
                (item as GroupShape).ImageRelations.Keys.CopyTo(keys, 0);
                for (int i = 0; i < keys.Length; i++)
                    if (!shape.ImageRelations.ContainsKey(keys[i]))
                        shape.ImageRelations.Add(keys[i], itemShape.ImageRelations[keys[i]]);
                keys = new string[itemShape.Relations.Count];
                itemShape.Relations.Keys.CopyTo(keys, 0);
                for (int i = 0; i < keys.Length; i++)
                    if (!shape.Relations.ContainsKey(keys[i]))
                        shape.Relations.Add(keys[i], itemShape.Relations[keys[i]]);
            }

        }

        private void ImportDocxPropsAndXMLRelation(Shape shape, ParagraphItem item, Stream shapeStream)
        {
            // Same merge as for group shapes, except that the Choice shape also takes the Fallback
            // shape's Docx2007Props outright, replacing its own.
            shape.DocxProps.Add("pict", shapeStream);
            if (item is Shape)
            {
                Shape itemShape = item as Shape;
                shape.Docx2007Props = itemShape.Docx2007Props;
                if (shape.LineFormat.Color.IsEmpty && !itemShape.LineFormat.Color.IsEmpty)
                    shape.LineFormat.Color = itemShape.LineFormat.Color;
                if (shape.FillFormat.Color.IsEmpty && !itemShape.FillFormat.Color.IsEmpty)
                    shape.FillFormat.Color = itemShape.FillFormat.Color;
                if (shape.FillFormat.ForeColor.IsEmpty)
                {
                    if (!itemShape.FillFormat.ForeColor.IsEmpty)
                    {
                        shape.FillFormat.ForeColor = itemShape.FillFormat.ForeColor;
                    }
                }
                string[] keys = new string[itemShape.ImageRelations.Count];
                (item as Shape).ImageRelations.Keys.CopyTo(keys, 0);
                for (int i = 0; i < keys.Length; i++)
                    if (!shape.ImageRelations.ContainsKey(keys[i]))
                        shape.ImageRelations.Add(keys[i], itemShape.ImageRelations[keys[i]]);
                keys = new string[itemShape.Relations.Count];
                itemShape.Relations.Keys.CopyTo(keys, 0);
                for (int i = 0; i < keys.Length; i++)
                    if (!shape.Relations.ContainsKey(keys[i]))
                        shape.Relations.Add(keys[i], itemShape.Relations[keys[i]]);
            }
        }
    }
}
