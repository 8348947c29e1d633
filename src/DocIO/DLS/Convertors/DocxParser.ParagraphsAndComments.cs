/*
 * Reads WordprocessingML paragraph content from an XmlReader and turns each child element (runs,
 * breaks, bookmarks, permission ranges, revisions, hyperlinks, fields, drawings, content controls,
 * math, nested paragraphs and tables) into items added to a ParagraphItemCollection, mostly by
 * handing it to a specialised parse method. Parser-wide fields carry state between these calls:
 * m_trackChangeType with m_trackchangeStack and moveRevision describe the revision in force while
 * runs are read, and m_biDirectionalOverride holds the current bdo direction. Comments are read
 * from the comments part into m_comments keyed by id, and comment range marks met later in the
 * body look them up by that id and link both ways. A comment stack tracks open comment ranges and
 * drops each one as its end mark is met. Extended comment entries go to m_commentsEx and the
 * document, and table parsing checks the element name before delegating to ParseTableValue.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Globalization;
using Syncfusion.Office;
using Syncfusion.DocIO.DLS;
using System.Linq;

namespace Syncfusion.DocIO.DLS.Convertors
{
    internal partial class DocxParser : DocumentParser
    {
        #region Paragraph Parser Code

        /// <summary>
        /// Walks the children of the current element until it reaches endnode, dispatching on each
        /// element's local name. Callers that pass a null endnode get the element's own name as the
        /// terminator. The loop also keeps going on a p, ins or del start tag even when its name
        /// equals endnode, so a nested paragraph or revision wrapper with the terminator's name
        /// does not end the walk early. Recursive calls with a null endnode handle moveFrom, moveTo
        /// and Word 2003 annotations.
        /// </summary>
        private void ParseParagraphItems(XmlReader reader, ParagraphItemCollection paraItems, string endnode, IOfficeMathRunElement mathRunElement, bool isMappedPictureContentControl)
        {
            // Skips leading non-element nodes such as whitespace or the XML declaration so that
            // the empty-element test and the captured name apply to a real element.
            while (reader.NodeType != XmlNodeType.Element)
            {
                reader.Read();
            }
            // An empty element such as <w:p/> has no children, so nothing is added and the reader
            // is left on it for the caller to advance.
            if (!reader.IsEmptyElement)
            {
                // The name is captured before any Read so that the closed-at-once test below
                // compares against the opening element.
                string localName = reader.LocalName;
                // With no terminator given, the element's own name becomes the terminator and the
                // reader steps into its content; with a terminator given the reader stays where it
                // is.
                if (endnode == null)
                {
                    endnode = reader.LocalName;
                    reader.Read();

                }
                // An element closed at once, as in <w:p></w:p>, returns here without adding items.
                if (localName == reader.LocalName && reader.NodeType == XmlNodeType.EndElement)
                    return;

                bool isFound = false;
                // Shared between the drawing and pict cases: ParseDrawing may fill it through its
                // ref parameter and a later pict passes it to ParseShape.
                MemoryStream drawingStream = null;
                SkipWhitespaces(reader);
                // Holds the id of the last move range start seen in this call; only a range end
                // carrying the same id clears moveRevision.
                string endMoveRangeName = string.Empty;
                // Becomes true after the first nested paragraph, which changes where later nested
                // paragraphs and br or cr breaks are placed.
                bool isFirstNestedParaOccured = false;
                while (reader.LocalName != endnode
                    || ((reader.LocalName == "p" || reader.LocalName == "ins" || reader.LocalName == "del") && reader.NodeType == XmlNodeType.Element))
                {
                    // Reset every pass; a case sets it to true when its parse method has already
                    // moved the reader past the element, so the closing Read at the bottom is
                    // skipped.
                    isFound = false;
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.LocalName)
                        {
                            // The paragraph that owns the format is resolved through
                            // GetOwnerParagraphValue when the collection belongs to an inline
                            // content control or XmlParagraphItem, since the collection's own
                            // owner is not the paragraph then.
                            case "pPr":
                                {
                                    WParagraph ownerPara = paraItems.OwnerBase as WParagraph;
                                    if (paraItems.Owner is InlineContentControl)
                                        ownerPara = (paraItems.Owner as InlineContentControl).GetOwnerParagraphValue();
                                    else if (paraItems.Owner is XmlParagraphItem)
                                        ownerPara = (paraItems.Owner as XmlParagraphItem).GetOwnerParagraphValue();

                                    // The format is not applied when the collection's OwnerBase is
                                    // itself an inline content control.
                                    if (ownerPara != null && !(paraItems.OwnerBase is InlineContentControl))
                                    {
                                        ParseParagraphFormat(reader, ownerPara.ParagraphFormat);
                                        // A paragraph left without a style name after its
                                        // properties are read gets the Normal style, but only if
                                        // the document defines one.
                                        if ((ownerPara.StyleName == null || ownerPara.StyleName == string.Empty)
                                            && this.m_doc.Styles.FindByName("Normal") != null)
                                        {
                                            ownerPara.ApplyStyle("Normal", false);
                                        }
                                    }
                                    break;
                                }
                            // Sets the direction used by ApplyDirectionalOverride for runs read
                            // inside this bdo; any val other than rtl or ltr leaves the current
                            // setting as it is. The bdo end tag resets it further down.
                            case "bdo":

                                // Strict documents use the purl.oclc.org namespace for
                                // wordprocessingml attributes, transitional ones the
                                // schemas.openxmlformats.org namespace.
                                string bidiValue = reader.GetAttribute("val", (IsStrict == true) ?
                                "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

                                switch (bidiValue)
                                {
                                    case "rtl":
                                        m_biDirectionalOverride = BiDirectionalOverride.RTL;
                                        break;
                                    case "ltr":
                                        m_biDirectionalOverride = BiDirectionalOverride.LTR;
                                        break;
                                }

                                break;

                            case "p":
                                // The flag is passed as it stood before this paragraph, so
                                // ParseNestedParagraph can tell the first nested paragraph from
                                // later ones.
                                ParseNestedParagraph(reader, paraItems, isFirstNestedParaOccured);
                                isFirstNestedParaOccured = true;
                                break;

                            case "tbl":
                                ParseTableInsideParagraph(reader, paraItems);
                                break;

                            case "r":
                                ParseRun(reader, paraItems, null, false, reader.NodeType, isMappedPictureContentControl);
                                // Clearing the current run format keeps the next run from picking
                                // up this run's formatting.
                                this.m_currentRunFormat = null;
                                break;

                            case "br":
                            case "cr":
                                WParagraph paragraph = null;
                                // Once a nested paragraph has been read, a break starts a fresh
                                // paragraph at the end of the owner's text body instead of going
                                // into the owner paragraph.
                                if (isFirstNestedParaOccured == true)
                                {
                                    WParagraph ownerParaBreak = paraItems.OwnerBase as WParagraph;
                                    if (paraItems.Owner is InlineContentControl)
                                        ownerParaBreak = (paraItems.Owner as InlineContentControl).GetOwnerParagraphValue();
                                    else if (paraItems.Owner is XmlParagraphItem)
                                        ownerParaBreak = (paraItems.Owner as XmlParagraphItem).GetOwnerParagraphValue();

                                    paragraph = ownerParaBreak.OwnerTextBody.AddParagraph() as WParagraph;
                                    // Reassigning the local collection sends this break and every
                                    // later item of this call into the new paragraph.
                                    paraItems = paragraph.Items;
                                }
                                ParseBreak(reader, paraItems, mathRunElement);
                                break;
                            case "bookmarkStart":
                                // Each SetTriggerElement call marks, in one of the document's flag
                                // fields, that an element of this kind was met; the parse call
                                // that follows does the actual work.
                                m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_1, 5);
                                ParseBookmarkStart(reader, paraItems);
                                break;
                            case "bookmarkEnd":
                                m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_1, 4);
                                ParseBookmarkEnd(reader, paraItems);
                                break;
                            case "permStart":
                                m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_2, 21);
                                ParseEditableRangeStart(reader, paraItems);
                                break;
                            case "permEnd":
                                m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_2, 22);
                                ParseEditableRangeEnd(reader, paraItems);
                                break;
                            case "commentRangeStart":
                                ParseCommentRangeStart(reader, paraItems);
                                break;
                            case "commentRangeEnd":
                                ParseCommentRangeEnd(reader, paraItems, null);
                                break;
                            case "del":
                                m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_1, 12);
                                m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_1, 30);
                                // Insertions and deletions are both handled by
                                // UpdateInsDelRevision with the matching revision type; the
                                // trailing false argument is the same for both.
                                UpdateInsDelRevision(reader, paraItems, RevisionType.Deletions, mathRunElement, false);
                                break;
                            case "moveFromRangeStart":
                                // Author and date are read before the move revision is created so
                                // that CreateMoveRangeRevision can use them; a non-paragraph owner
                                // yields null for the paragraph argument.
                                UpdateRevAuthorInformation(reader, null);
                                endMoveRangeName = reader.GetAttribute("id", (IsStrict) ? m_strictNameSpace : m_nameSpace);
                                CreateMoveRangeRevision(paraItems.Owner as WParagraph, RevisionType.MoveFrom);
                                break;

                            case "moveFrom":
                                m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_1, 26);
                                m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_1, 30);
                                UpdateRevAuthorInformation(reader, null);
                                // Content is marked as a move only while a move range revision is
                                // open; with moveRevision null it is recorded as a plain deletion.
                                m_trackChangeType = (moveRevision == null) ? RevisionType.Deletions : RevisionType.MoveFrom;
                                // The type is pushed before recursing so the nested content is
                                // read with it, and after the recursion the outer type is restored
                                // from the stack top. Example: if an outer handler pushed
                                // Insertions, m_trackChangeType is Insertions again after this
                                // moveFrom; with the stack empty it stays None.
                                m_trackchangeStack.Push(m_trackChangeType);
                                ParseParagraphItems(reader, paraItems, null, mathRunElement, isMappedPictureContentControl);
                                m_trackChangeType = RevisionType.None;
                                m_trackchangeStack.Pop();
                                if (m_trackchangeStack.Count > 0)
                                {
                                    m_trackChangeType = m_trackchangeStack.Peek();
                                }
                                break;

                            case "moveToRangeStart":
                                UpdateRevAuthorInformation(reader, null);
                                endMoveRangeName = reader.GetAttribute("id", (IsStrict) ? m_strictNameSpace : m_nameSpace);
                                CreateMoveRangeRevision(paraItems.Owner as WParagraph, RevisionType.MoveTo);
                                break;

                            case "moveTo":
                                m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_1, 27);
                                m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_1, 30);
                                UpdateRevAuthorInformation(reader, null);
                                // Mirrors moveFrom: inside an open move range the content is
                                // MoveTo, otherwise a plain insertion.
                                m_trackChangeType = (moveRevision == null) ? RevisionType.Insertions : RevisionType.MoveTo;
                                m_trackchangeStack.Push(m_trackChangeType);
                                ParseParagraphItems(reader, paraItems, null, mathRunElement, isMappedPictureContentControl);
                                m_trackChangeType = RevisionType.None;
                                m_trackchangeStack.Pop();
                                if (m_trackchangeStack.Count > 0)
                                {
                                    m_trackChangeType = m_trackchangeStack.Peek();
                                }
                                break;

                            case "moveFromRangeEnd":
                            case "moveToRangeEnd":
                                string id = reader.GetAttribute("id", (IsStrict) ? m_strictNameSpace : m_nameSpace);

                                // Only the end whose id matches the last start seen in this call
                                // closes the move; an end with another id leaves moveRevision
                                // open.
                                if (id == endMoveRangeName)
                                {
                                    moveRevision = null;
                                }
                                break;

                            case "ins":
                                m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_1, 24);
                                m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_1, 30);
                                UpdateInsDelRevision(reader, paraItems, RevisionType.Insertions, mathRunElement, false);
                                break;
                            case "customXmlInsRangeStart":
                                UpdateRevAuthorInformation(reader, null);
                                // The revision for a custom XML range is chosen by
                                // ContentControlRevision from the items already in the collection.
                                ContentControlRevision(paraItems, RevisionType.Insertions);
                                break;

                            case "customXmlDelRangeStart":
                                UpdateRevAuthorInformation(reader, null);
                                ContentControlRevision(paraItems, RevisionType.Deletions);
                                break;

                            case "hyperlink":
                                // Word 2003 XML hyperlinks use the hlink element, which the
                                // default branch handles, so a hyperlink element is skipped there.
                                if (IsWord2003ML)
                                    break;
                                ParseHyperlink(reader, paraItems);
                                break;

                            case "fldSimple":
                                // ParseFieldSimple reports whether it already moved the reader
                                // past the element.
                                isFound = ParseFieldSimple(reader, paraItems);
                                break;

                            case "drawing":
                                {
                                    ParagraphItem pItem = ParseDrawing(reader, paraItems, ref drawingStream, isMappedPictureContentControl);
                                    // The picture's wrapping style is checked only after it has
                                    // been added to the collection.
                                    paraItems.Add(pItem);
                                    if (pItem is WPicture)
                                        (pItem as WPicture).CheckTextWrappingStyle();
                                    m_currentRunFormat = null;
                                    // The reader is not read again after ParseDrawing returns.
                                    isFound = true;
                                }
                                break;

                            case "sdt":
                                InlineContentControl inlineContentControl = new InlineContentControl(this.m_doc);
                                // The control is added to the collection first and then filled by
                                // ParseStructureDocumentTagInline; an owning paragraph is flagged
                                // HasSDTInlineItem.
                                this.AddItem(inlineContentControl as ParagraphItem, paraItems);
                                if (paraItems.OwnerBase is WParagraph)
                                    (paraItems.OwnerBase as WParagraph).HasSDTInlineItem = true;
                                ParseStructureDocumentTagInline(reader, inlineContentControl as InlineContentControl);
                                break;

                            case "altChunk":
                                // The chunk is flagged as a paragraph item only after its content
                                // has been parsed.
                                AlternateChunk chunk = AddAlternateChunk(null);
                                AddBookmark(chunk);
                                ParseAlternateChunk(reader, chunk);
                                chunk.IsParagraphItem = true;
                                break;

                            case "oMath":
                            case "oMathPara":
                                ParseMathMlElement(reader, paraItems);
                                isFound = true;
                                break;
                            case "pict":
                                // The whole pict node is read into a memory stream and passed to
                                // ParseShape together with any drawing stream from an earlier
                                // drawing element.
                                MemoryStream stream = ReadSingleNodeIntoStream(reader);
                                ParagraphItem item = ParseShape(reader, paraItems, drawingStream, stream, null);
                                // Only a Shape whose text body holds content is added here, with
                                // its track change checked; other results are not added by this
                                // case.
                                if (item is Shape && (item as Shape).TextBody.Count > 0)
                                {
                                    this.AddToParagraph(item, paraItems);
                                    CheckTrackChange(item);
                                }
                                // When ParseShape leaves the reader on the paragraph's end tag,
                                // the Read is skipped so the loop can still see that tag and stop.
                                if (reader.LocalName == "p" && reader.NodeType == XmlNodeType.EndElement)
                                {
                                    isFound = true;
                                }
                                break;
                            default:
                                // A math-namespace element met outside oMath or oMathPara is
                                // flagged as not supported; the strict and transitional math
                                // namespaces are both recognised.
                                string nameSpace = reader.NamespaceURI;
                                if (!string.IsNullOrEmpty(nameSpace))
                                {
                                    if (nameSpace == (IsStrict ? "http://purl.oclc.org/ooxml/officeDocument/math" : "http://schemas.openxmlformats.org/officeDocument/2006/math"))
                                        m_doc.SetTriggerElement(ref m_doc.m_notSupportedElementFlag, 19);
                                }

                                if (this.IsWord2003ML)
                                {
                                    // Word 2003 XML marks bookmarks, comment ranges and revisions
                                    // as annotation elements told apart by their type attribute;
                                    // unrecognised types are ignored.
                                    if (reader.LocalName == "annotation")
                                    {
                                        string type = reader.GetAttribute("type", "http://schemas.microsoft.com/office/word/2003/wordml");
                                        switch (type)
                                        {
                                            case "Word.Bookmark.Start":
                                                {
                                                    this.ParseBookmarkStart(reader, paraItems);
                                                    break;
                                                }
                                            case "Word.Bookmark.End":
                                                {
                                                    this.ParseBookmarkEnd(reader, paraItems);
                                                    break;
                                                }
                                            case "Word.Comment.Start":
                                                {
                                                    this.ParseCommentRangeStart(reader, paraItems);
                                                    break;
                                                }
                                            case "Word.Comment.End":
                                                {
                                                    this.ParseCommentRangeEnd(reader, paraItems, null);
                                                    break;
                                                }
                                            case "Word.Insertion":
                                                {
                                                    // Unlike moveFrom and moveTo, these annotations use
                                                    // no stack: the type is simply reset to None after
                                                    // the nested content, so an outer revision type is
                                                    // not restored.
                                                    m_trackChangeType = RevisionType.Insertions;
                                                    this.ParseParagraphItems(reader, paraItems, null, mathRunElement, isMappedPictureContentControl);
                                                    m_trackChangeType = RevisionType.None;
                                                    break;
                                                }
                                            case "Word.Deletion":
                                                {
                                                    m_trackChangeType = RevisionType.Deletions;
                                                    this.ParseParagraphItems(reader, paraItems, null, mathRunElement, isMappedPictureContentControl);
                                                    m_trackChangeType = RevisionType.None;
                                                    break;
                                                }
                                        }
                                    }
                                    else if (reader.LocalName == "hlink")
                                    {
                                        ParseHyperlink(reader, paraItems);
                                    }
                                }
                                break;
                        }

                        // Advances past the element unless its handler already did.
                        if (!isFound)
                            reader.Read();
                    }
                    else if (reader.LocalName == "bdo" && reader.NodeType == XmlNodeType.EndElement)
                    {
                        // Leaving a bdo ends its override so later runs are not affected.
                        m_biDirectionalOverride = BiDirectionalOverride.None;
                        reader.Read();
                    }
                    else
                        reader.Read();
                }
            }
        }

        /// <summary>
        /// Places a paragraph found inside another paragraph. For an inline content control the
        /// owner paragraph is resolved through it and the control is flagged as having parsed its
        /// first nested paragraph. The first nested paragraph of a control inside a table cell is
        /// read into the control's own items; otherwise a target paragraph is chosen, filled, and
        /// if it has a following sibling its content and formatting are merged into that sibling.
        /// </summary>
        private void ParseNestedParagraph(XmlReader reader, ParagraphItemCollection paraItems, bool isFirstNestedParaOccured)
        {
            WParagraph ownerParaNestedPara = paraItems.OwnerBase as WParagraph;
            if (paraItems.Owner is InlineContentControl)
            {
                ownerParaNestedPara = (paraItems.Owner as InlineContentControl).GetOwnerParagraphValue();
                (paraItems.Owner as InlineContentControl).IsFirstNestedParaParsed = true;
            }
            else if (paraItems.Owner is XmlParagraphItem)
                ownerParaNestedPara = (paraItems.Owner as XmlParagraphItem).GetOwnerParagraphValue();

            // Without an owner paragraph in a text body there is nowhere to put the nested
            // paragraph, and the reader is not advanced here.
            if (ownerParaNestedPara != null && ownerParaNestedPara.OwnerTextBody != null)
            {
                if (paraItems.Owner is InlineContentControl && ownerParaNestedPara.Owner is WTableCell && !isFirstNestedParaOccured)
                {
                    ParseParagraphItems(reader, ((paraItems.Owner as InlineContentControl).ParagraphItems), null, null, false);
                    // UpdateLastItemRevision is given the owner paragraph and its items after the
                    // nested content is read, in both branches.
                    m_doc.UpdateLastItemRevision(ownerParaNestedPara, ownerParaNestedPara.Items);
                }
                else
                {

                    IWParagraph para = null;
                    //If the owner paragraph has only one break character child entity, add the nested paragraph in that.
                    if (ownerParaNestedPara.ChildEntities.Count == 1 && ownerParaNestedPara.ChildEntities[0] is Break && isFirstNestedParaOccured == true)
                    {
                        // Reuse case: a later nested paragraph fills an owner that holds only a
                        // single Break, instead of leaving that paragraph with just the break.
                        para = ownerParaNestedPara;
                    }
                    //Add a new paragraph for the nested paragraph.
                    else
                    {
                        para = ownerParaNestedPara.OwnerTextBody.AddParagraph();
                    }
                    ParseParagraphItems(reader, para.Items, null, null, false);
                    m_doc.UpdateLastItemRevision(para, para.Items);
                    //Update the formatting of the nested paragraph content with the owner paragraph.
                    if (para.NextSibling != null)
                    {
                        // The nested paragraph's items are cloned to the front of the following
                        // paragraph, then the nested paragraph is emptied and added to that
                        // paragraph's text body.
                        WParagraph copyPara = para.NextSibling as WParagraph;
                        for (int i = 0; i < para.ChildEntities.Count; i++)
                        {
                            // Inserting at index i keeps the original order: clone 0 goes to
                            // position 0, clone 1 to position 1, ahead of the sibling's existing
                            // items.
                            copyPara.ChildEntities.Insert(i, para.ChildEntities[i].Clone());
                        }
                        para.ChildEntities.Clear();
                        copyPara.OwnerTextBody.ChildEntities.Add(para);

                        // Formatting flows down the chain: the owner's paragraph format is applied
                        // to the nested paragraph through NestedParaFormatting, then the nested
                        // paragraph's to the sibling. A list format is imported only when the
                        // receiving paragraph has no current list level and the giving one has.
                        ownerParaNestedPara.ParagraphFormat.NestedParaFormatting(para.ParagraphFormat);
                        if (para.ListFormat.CurrentListLevel == null && ownerParaNestedPara.ListFormat.CurrentListLevel != null)
                        {
                            para.ListFormat.ImportListFormat(ownerParaNestedPara.ListFormat);
                        }
                        para.ParagraphFormat.NestedParaFormatting(copyPara.ParagraphFormat);
                        if (copyPara.ListFormat.CurrentListLevel == null && para.ListFormat.CurrentListLevel != null)
                        {
                            copyPara.ListFormat.ImportListFormat(para.ListFormat);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles a table found inside a paragraph. The table is parsed into the owner paragraph's
        /// text body, and if it has rows the paragraph items read so far are moved into the first
        /// paragraph of its first cell. For an inline content control the owner paragraph's whole
        /// item collection is moved rather than the control's collection.
        /// </summary>
        private void ParseTableInsideParagraph(XmlReader reader, ParagraphItemCollection paraItems)
        {
            WParagraph ownerParaNestedTable = paraItems.OwnerBase as WParagraph;
            if (paraItems.Owner is InlineContentControl)
                ownerParaNestedTable = (paraItems.Owner as InlineContentControl).GetOwnerParagraphValue();

            if (ownerParaNestedTable != null && ownerParaNestedTable.OwnerTextBody != null)
            {
                // The current local name is passed as the table element name, and the table is
                // parsed into the owner paragraph's text body.
                WTable nestedtable = ParseNestedTable(reader, ownerParaNestedTable.OwnerTextBody, reader.LocalName, false);
                if (nestedtable != null && nestedtable.Rows.Count > 0)
                {
                    // Only the first cell of the first row is used as the destination; without a
                    // paragraph there, nothing is moved.
                    WParagraph firstParaFromTable = nestedtable.Rows[0].Cells[0].GetTextBodyFirstPara(true);

                    if (firstParaFromTable != null)
                    {
                        if (paraItems.Owner is InlineContentControl)
                        {
                            this.MoveParaItemsToNestedTable(ownerParaNestedTable.Items, firstParaFromTable, true);
                        }
                        else
                            this.MoveParaItemsToNestedTable(paraItems, firstParaFromTable, false);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the items of paraItems into the given cell paragraph. copyItemCount is the index
        /// the source's last item has before the move; the code reads the cell paragraph at that
        /// index as the content control. In the content control case every entity after that index
        /// is cloned, removed from the paragraph and appended to the control. Example: three source
        /// items with the control last gives copyItemCount 2, and the entities from index 3 on are
        /// pulled into the control.
        /// </summary>
        private void MoveParaItemsToNestedTable(ParagraphItemCollection paraItems, WParagraph cellPara, bool isNestedInInlineContentControl)
        {
            int copyItemCount = paraItems.Count - 1;
            paraItems.MoveParaItems(cellPara.Items, false);
            if (isNestedInInlineContentControl)
            {
                InlineContentControl control = cellPara.ChildEntities[copyItemCount] as InlineContentControl;
                while (copyItemCount + 1 < cellPara.ChildEntities.Count)
                {
                    Entity item = cellPara.ChildEntities[copyItemCount + 1].Clone();
                    cellPara.ChildEntities.Remove(cellPara.ChildEntities[copyItemCount + 1]);
                    control.ParagraphItems.Add(item as ParagraphItem);
                }
            }
        }

        /// <summary>
        /// Copies the override set by the current bdo element onto a run's character format; with
        /// no override active the format is left untouched.
        /// </summary>
        private void ApplyDirectionalOverride(WCharacterFormat charFormat)
        {
            if (m_biDirectionalOverride != BiDirectionalOverride.None)
                charFormat.BiDirectionalOverride = m_biDirectionalOverride;
        }

        /// <summary>
        /// Chooses the revision for a custom XML insertion or deletion range. With an empty
        /// collection it creates emptyContentRevision once and clears contentRevision; later empty
        /// calls keep the existing one. Otherwise it reuses a revision of the same type and author
        /// found on the preceding paragraph's break character, on the preceding table's last row,
        /// or on the last renderable item, or creates a new one. When no candidate matches,
        /// contentRevision keeps its earlier value.
        /// </summary>
        private void ContentControlRevision(ParagraphItemCollection paraItems, RevisionType revisionType)
        {
            if (paraItems.Count == 0)
            {
                if (this.emptyContentRevision == null)
                {
                    this.emptyContentRevision = m_doc.CreateNewChildRevision(revisionType, m_revAuthorName, m_revDateTime, m_name); ;
                    this.contentRevision = null;
                }
                return;
            }
            // This branch is taken only while no content revision is held yet.
            if (m_doc.HasRenderableItemBefore(paraItems.LastItem as ParagraphItem) && this.contentRevision == null)
            {
                // Looks at whatever precedes the collection's owner; only a paragraph or a table
                // carrying revisions is searched for one to reuse.
                Entity previousSibling = paraItems.Owner.PreviousSibling as Entity;
                if (previousSibling is WParagraph && (paraItems.Owner.PreviousSibling as WParagraph).BreakCharacterFormat.Revisions.Count > 0)
                {
                    List<Revision> rev = (paraItems.Owner.PreviousSibling as WParagraph).BreakCharacterFormat.Revisions;
                    foreach (Revision revision in rev)
                    {
                        if (revision.RevisionType == revisionType && revision.Author == m_revAuthorName)
                        {
                            this.contentRevision = revision;
                            break;
                        }
                    }
                }
                else if (previousSibling is WTable && (previousSibling as WTable).LastRow.RowFormat.Revisions.Count > 0)
                {
                    List<Revision> rev = (previousSibling as WTable).LastRow.RowFormat.Revisions;
                    foreach (Revision revision in rev)
                    {
                        if (revision.RevisionType == revisionType && revision.Author == m_revAuthorName)
                        {
                            this.contentRevision = revision;
                            break;
                        }
                    }
                }
                else
                {
                    // With neither such a paragraph nor such a table before it, a new child
                    // revision is created from the stored author, date and name.
                    this.contentRevision = m_doc.CreateNewChildRevision(revisionType, m_revAuthorName, m_revDateTime, m_name); ;
                    return;
                }
            }
            else
            {
                // Finds the last item that can carry a revision: an inline content control with
                // items is replaced by its last item, bookmark and editable range marks are
                // stepped back over, and this repeats while the result is another non-empty
                // content control. An empty control stays as the result.
                Entity lastRenderableEntity = paraItems.LastItem as Entity;
                do
                {
                    lastRenderableEntity = (lastRenderableEntity is InlineContentControl) ? ((lastRenderableEntity as InlineContentControl).ParagraphItems.Count > 0) ? (lastRenderableEntity as InlineContentControl).ParagraphItems.LastItem as Entity : lastRenderableEntity : lastRenderableEntity;
                    while (lastRenderableEntity is BookmarkStart || lastRenderableEntity is BookmarkEnd || lastRenderableEntity is EditableRangeStart || lastRenderableEntity is EditableRangeEnd)
                        lastRenderableEntity = lastRenderableEntity.PreviousSibling as Entity;
                } while (lastRenderableEntity is InlineContentControl && (lastRenderableEntity as InlineContentControl).ParagraphItems.Count > 0);
                // The first revision on that item with the same type and author is reused.
                if (lastRenderableEntity != null && lastRenderableEntity.RevisionsInternal.Count > 0)
                {
                    foreach (Revision revision in lastRenderableEntity.RevisionsInternal)
                    {
                        if (revision.RevisionType == revisionType && revision.Author == m_revAuthorName)
                        {
                            this.contentRevision = revision;
                            break;
                        }
                    }
                }
            }
        }
        #endregion

        #region Comments
        /// <summary>
        /// Builds one WComment from a comments part element. The id is stored both as the
        /// dictionary key and as the format's bookmark tag; author and initials are applied only
        /// when present and non-empty. The comment is registered before its body is parsed, and
        /// only the first comment with a given id is kept in the dictionary, though later
        /// duplicates still have their bodies parsed.
        /// </summary>
        private void ParseComment(XmlReader reader)
        {
            if (m_comments == null)
                m_comments = new Dictionary<string, WComment>();
            WComment comment = new WComment(m_doc);
            string id = reader.GetAttribute("id", IsStrict == true ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            comment.Format.TagBkmk = reader.GetAttribute("id", IsStrict == true ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            string auather = reader.GetAttribute("author", IsStrict == true ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (!string.IsNullOrEmpty(auather))
                comment.Format.User = auather;
            string initials = reader.GetAttribute("initials", IsStrict == true ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (!string.IsNullOrEmpty(initials))
                comment.Format.UserInitials = initials;
            string strDate = reader.GetAttribute("date", IsStrict == true ? "http://purl.oclc.org/ooxml/wordprocessingml/main" : "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (!string.IsNullOrEmpty(strDate))
            {
                DateTime date = new DateTime();
                // The result of TryParse is not checked: an unparsable date leaves
                // DateTime.MinValue, and a value carrying an offset is converted to UTC.
                DateTime.TryParse(strDate, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out date);
                comment.Format.DateTime = date;
            }
            if (m_comments != null && id != null)
            {
                if (!m_comments.ContainsKey(id))
                    m_comments.Add(id, comment);
            }
            if (!reader.IsEmptyElement)
            {
                // An empty comment element has no body, so ParseBody is called only for non-empty
                // ones.
                ParseBody(reader, comment, false, false, false);
            }

        }

        /// <summary>
        /// Word 2003 XML form of a comment: id, author and creation date come from the aml core
        /// namespace and initials from the wordml namespace. Dictionary.Add is used without a key
        /// check, so a second comment with the same id throws ArgumentException. The body is parsed
        /// even for an empty element, and the comment is returned to the caller.
        /// </summary>
        private WComment Parse2003Comment(XmlReader reader)
        {
            if (m_comments == null)
                m_comments = new Dictionary<string, WComment>();
            WComment comment = new WComment(m_doc);
            string id = reader.GetAttribute("id", "http://schemas.microsoft.com/aml/2001/core");
            comment.Format.TagBkmk = reader.GetAttribute("id", "http://schemas.microsoft.com/aml/2001/core");
            string auather = reader.GetAttribute("author", "http://schemas.microsoft.com/aml/2001/core");
            if (!string.IsNullOrEmpty(auather))
                comment.Format.User = auather;
            string strDate = reader.GetAttribute("createdate", "http://schemas.microsoft.com/aml/2001/core");
            if (!string.IsNullOrEmpty(strDate))
            {
                DateTime date = new DateTime();
                DateTime.TryParse(strDate, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out date);
                comment.Format.DateTime = date;
            }
            string initials = reader.GetAttribute("initials", "http://schemas.microsoft.com/office/word/2003/wordml");
            if (!string.IsNullOrEmpty(initials))
                comment.Format.UserInitials = initials;
            if (m_comments != null && id != null)
            {
                m_comments.Add(id, comment);
            }
            ParseBody(reader, comment, false, false, false);
            return comment;
        }

        /// <summary>
        /// Reads the word/comments.xml part, if it exists and is non-empty, through ParseBody with
        /// no owner. m_currentFile and IsInComments are set only for that call and reset
        /// afterwards.
        /// </summary>
        private void ParseComments()
        {
            Part part = FindPart("word/", "comments.xml");
            if (part == null || part.DataStream == null || part.DataStream.Length == 0)
                return;
            // The part stream is rewound so that reading starts at its beginning.
            part.DataStream.Position = 0;
            XmlReader reader = UtilityMethods.CreateReader(part.DataStream);
            m_currentFile = "comments.xml";
            IsInComments = true;
            ParseBody(reader, null, false, false, false);
            m_currentFile = string.Empty;
            IsInComments = false;
        }

        /// <summary>
        /// Creates the start mark for a comment range. The id namespace depends on the format: aml
        /// core for Word 2003 XML, otherwise the strict or transitional wordprocessingml namespace.
        /// A collection with no owner cannot take the mark, so it is kept in m_postCommMark for
        /// later placement.
        /// </summary>
        private void ParseCommentRangeStart(XmlReader reader, ParagraphItemCollection paraItems)
        {
            string commId = reader.GetAttribute("id", (IsWord2003ML) ? "http://schemas.microsoft.com/aml/2001/core" : (IsStrict) ? "http://purl.oclc.org/ooxml/wordprocessingml/main" :
                "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            WCommentMark start = new WCommentMark(m_doc, commId);
            if (paraItems != null && paraItems.OwnerBase != null)
            {
                paraItems.Add(start);
            }
            else
            {
                m_postCommMark = start;
            }

            bool isCommentNull = (m_comments == null);

            // Outside Word 2003 XML, a comment whose id is known is pushed onto CommentsStack as
            // an open range.
            if (!IsWord2003ML && Comments != null && commId != null && Comments.ContainsKey(commId))
            {
                this.CommentsStack.Push(Comments[commId]);
            }

            if (paraItems == null)
            {
                if (isCommentNull)
                {
                    m_postCommMark = start;
                }
            }
            // When the id is known, mark and comment are linked both ways; an unknown id leaves
            // the mark without a comment.
            if (Comments != null && commId != null && Comments.ContainsKey(commId))
            {
                start.Comment = Comments[commId];
                Comments[commId].CommentRangeStart = start;
            }
        }

        /// <summary>
        /// Creates the end mark for a comment range and places it. With no owning collection and no
        /// entity the mark waits in m_postCommMark. With an entity, the end paragraph of its owner
        /// table's last row is used when there is such a table, otherwise the entity's owner
        /// paragraph. A mark placed for a table row is flagged as coming after the cell mark. The
        /// comment is then taken off the open-comment stack and linked to the mark.
        /// </summary>
        private void ParseCommentRangeEnd(XmlReader reader, ParagraphItemCollection paraItems, IEntity ent)
        {
            string commId = reader.GetAttribute("id", (IsWord2003ML) ? "http://schemas.microsoft.com/aml/2001/core" : (IsStrict) ? "http://purl.oclc.org/ooxml/wordprocessingml/main" :
                "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            WCommentMark end = new WCommentMark(m_doc, commId, CommentMarkType.CommentEnd);
            if (paraItems != null && paraItems.OwnerBase != null)
            {
                paraItems.Add(end);
            }
            else
            {
                if (ent == null)
                    m_postCommMark = end;
                else
                {
                    WTable table = GetOwnerTable(ent);
                    bool isLastRow = (table != null && table.LastRow != null);
                    WParagraph para = GetOwnerParagraph(ent, isLastRow);
                    if (isLastRow)
                        para = GetEndParagraph(table.LastRow);
                    if (para != null)
                    {
                        para.Items.Add(end);
                        if (ent is WTableRow)
                        {
                            end.IsAfterCellMark = true;
                        }
                    }
                    else
                        m_postCommMark = end;
                }
            }
            // UpdateCommentsStack peeks at the stack, so it is called only when the stack has
            // entries.
            if (this.m_commStack != null && this.m_commStack.Count > 0)
            {
                UpdateCommentsStack(commId);
            }
            if (Comments != null && commId != null && Comments.ContainsKey(commId))
            {
                end.Comment = Comments[commId];
                Comments[commId].CommentRangeEnd = end;
            }
        }

        /// <summary>
        /// Removes the comment with this id from the open-comment stack while keeping the others in
        /// their order. If it is on top it is popped directly; otherwise entries are popped into a
        /// list until it is found, it is popped, and the list is pushed back in reverse. Example:
        /// top to bottom C, B, A and ending B gives list [C], stack A, then C pushed back for C, A.
        /// An id not on the stack empties it into the list and restores it unchanged; an unknown id
        /// changes nothing.
        /// </summary>
        private void UpdateCommentsStack(string id)
        {
            WComment current = null;
            if (Comments != null && id != null && Comments.ContainsKey(id))
            {
                current = Comments[id];
            }
            List<WComment> list = new List<WComment>();

            if (current != null && current != this.m_commStack.Peek())
            {
                while (this.m_commStack.Count > 0)
                {
                    list.Add(this.m_commStack.Peek());
                    this.m_commStack.Pop();
                    if (this.m_commStack.Count > 0 && this.m_commStack.Peek() == current)
                    {
                        this.m_commStack.Pop();
                        break;
                    }
                }
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    this.m_commStack.Push(list[i]);
                }
            }
            else if (current != null)
            {
                this.m_commStack.Pop();
            }
        }

        /// <summary>
        /// Records the item as part of the current comment's commented content; does nothing when
        /// no comment is current.
        /// </summary>
        private void UpdateCommentItems(ParagraphItem item)
        {
            if (CurrentComment != null)
            {
                CurrentComment.CommentedItems.InnerList.Add(item);
            }
        }

        /// <summary>
        /// Parses CommentsEx
        /// </summary>
        /// <param name="reader">XmlReader</param>
        private void ParseCommentsExtended(XmlReader reader)
        {
            // Walks the commentEx children of a commentsEx element. The loop runs while the
            // reader's local name is commentEx, so the first node with another name, such as the
            // closing commentsEx tag, ends it. The reader is advanced after each entry and
            // whitespace is skipped.
            if (reader == null)
                throw new ArgumentNullException("reader");
            // An empty commentsEx element has no entries to read.
            if (!reader.IsEmptyElement)
            {
                string str = reader.LocalName;
                reader.Read();

                if (str == reader.LocalName && reader.NodeType == XmlNodeType.EndElement)
                    return;

                // Skips non-element nodes until the first child element or the closing tag of the
                // container.
                while (reader.NodeType != XmlNodeType.Element &&
                    !(str == reader.LocalName && reader.NodeType == XmlNodeType.EndElement))
                    reader.Read();

                SkipWhitespaces(reader);

                while (reader.LocalName == "commentEx")
                {
                    bool isFount = false;
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        ParseCommentExtended(reader);
                        if (!isFount)
                            reader.Read();
                    }
                    else
                        reader.Read();
                    SkipWhitespaces(reader);
                }
            }
        }

        /// <summary>
        /// Parse CommentExtended
        /// </summary>
        /// <param name="reader">XmlReader</param>
        private void ParseCommentExtended(XmlReader reader)
        {
            // Records one extended comment entry with its paragraph id and parent paragraph id
            // from the 2012 wordml namespace.
            if (m_commentsEx == null)
                m_commentsEx = new List<WCommentExtended>();

            WCommentExtended commentEx = new WCommentExtended();

            string attributeParaId = reader.GetAttribute("paraId", "http://schemas.microsoft.com/office/word/2012/wordml");
            commentEx.ParaId = attributeParaId;

            string attributeParaIdParent = reader.GetAttribute("paraIdParent", "http://schemas.microsoft.com/office/word/2012/wordml");
            commentEx.ParentParaId = attributeParaIdParent;

            string attributeDone = reader.GetAttribute("done", "http://schemas.microsoft.com/office/word/2012/wordml");
            // Only a done value of exactly "0" marks the comment unresolved; any other value,
            // including a missing attribute, counts as resolved.
            bool isResovled = true;
            if(attributeDone == "0")
                isResovled = false;
            commentEx.IsResolved = isResovled;

            // The entry is kept both in the parser's list and in the document's CommentsEx
            // collection.
            this.m_commentsEx.Add(commentEx);
            this.m_doc.CommentsEx.Add(commentEx);
        }
        #endregion

        #region Table Parser 
        /// <summary>
        /// Parses a tbl element into the given table; any other element name throws XmlException.
        /// When the caller has already stepped into the element, ParseTableValue runs at once.
        /// Otherwise an empty element leaves the table unchanged, and an element closed at once
        /// returns after one Read.
        /// </summary>
        private void ParseTable(XmlReader reader, WTable table, bool isAlreadyCheck, string m_localName)
        {
            if (m_localName != "tbl")
                throw new XmlException("table element");
            if (isAlreadyCheck)
            {
                ParseTableValue(reader, table);
                return;
            }
            if (!reader.IsEmptyElement)
            {
                string localName = reader.LocalName;
                reader.Read();
                if (localName == reader.LocalName && reader.NodeType == XmlNodeType.EndElement)
                    return;

                ParseTableValue(reader, table);
            }
        }
        #endregion
    }
}
