/*
 * Reads WordprocessingML content into the document model. Runs, breaks, symbols and tabs become
 * paragraph items; fldChar, fldSimple, pgNum and hyperlink elements become a field, its code, a
 * separator, the result and an end mark, with open fields waiting on m_fieldStack. Bookmark ends
 * find their names through ids recorded by their starts, and items inside ins, del or move
 * elements share revisions built by CheckTrackChange. Notes and headers are read by
 * ParseSubDocument, which saves and restores reader state; alternate chunks are read into a
 * separate document and then moved into place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using Syncfusion.Layouting;
using Syncfusion.Office;

namespace Syncfusion.DocIO.DLS.Convertors
{
    /// <summary>The .docx reader: text, breaks, fields, links, bookmarks, notes, headers, revisions, content controls, equations.</summary>
    internal partial class DocxParser
    {
        /// <summary>
        /// Fields opened by a begin fldChar; a separate peeks at the top and an end pops it, so
        /// nested fields close innermost first. ParseSubDocument swaps in a fresh stack for each
        /// story.
        /// </summary>
        private Stack<WField> m_fieldStack = new Stack<WField>();
        /// <summary>
        /// Last revision made by CheckTrackChange, reused by the following items of the same type;
        /// it is set to null when a new ins, del or move element starts and after one ends, so each
        /// element gets its own revision.
        /// </summary>
        private Revision m_currentRevision;
        /// <summary>
        /// Raw XML of each normal note, keyed by note id; ParseFootnotePart fills these and
        /// ParseFootnote reads a note's body each time it is referenced.
        /// </summary>
        private readonly Dictionary<string, MemoryStream> m_footnotes = new Dictionary<string, MemoryStream>();
        private readonly Dictionary<string, MemoryStream> m_endnotes = new Dictionary<string, MemoryStream>();
        /// <summary>
        /// Maps a bookmarkStart id to its name, because bookmarkEnd carries only the id; an end
        /// whose id was never recorded is dropped.
        /// </summary>
        private readonly Dictionary<string, string> m_bookmarkNames = new Dictionary<string, string>();
        /// <summary>
        /// The equation being read, so math control formats can find the owning paragraph; it is
        /// saved and restored around nested equations.
        /// </summary>
        private WMath m_currentMath;
        /// <summary>
        /// Related part of each chunk, filled by ParseAlternateChunk and read later by
        /// ImportAlternateChunks after the whole body is read.
        /// </summary>
        private readonly Dictionary<AlternateChunk, Part> m_chunkParts = new Dictionary<AlternateChunk, Part>();

        #region Text items

        /// <summary>Reads t, delText, instrText or delInstrText; the reader stops on the element's end tag.</summary>
        private ParagraphItem ParseText(XmlReader reader, ParagraphItemCollection paraItems, bool isFieldCode, bool isMath)
        {
            string text = ReadText(reader);
            // Empty text gives no item: the method returns null rather than an empty text range.
            if (text.Length == 0)
                return null;
            WTextRange textRange = new WTextRange(m_doc);
            UpdateTextRange(textRange, text, m_currentRunFormat);
            return textRange;
        }

        private void UpdateTextRange(WTextRange textRange, string text, WCharacterFormat format)
        {
            textRange.Text = text;
            // Format is null for field codes made by AddFieldStart, so those ranges get only the
            // directional override and no run format.
            if (format != null)
                textRange.ApplyCharacterFormat(format);
            ApplyDirectionalOverride(textRange.CharacterFormat);
        }

        private void ParseBreak(XmlReader reader, ParagraphItemCollection paraItems, IOfficeMathRunElement mathRunElement)
        {
            // The break kind is chosen in order: page, then column, then any clear value other
            // than none gives a text wrapping break, else a line break. Example: no type and
            // clear="left" gives TextWrappingBreak with TextWrappingClear 1.
            string type = Attr(reader, "type"), clear = Attr(reader, "clear");
            Break item = new Break(m_doc, type == "page" ? BreakType.PageBreak : type == "column" ? BreakType.ColumnBreak
                : clear != null && clear != "none" ? BreakType.TextWrappingBreak : BreakType.LineBreak);
            // Clear codes: left 1, right 2, all 3; none or a missing value gives 0.
            item.TextWrappingClear = (byte)(clear == "left" ? 1 : clear == "right" ? 2 : clear == "all" ? 3 : 0);
            if (m_currentRunFormat != null)
                item.ApplyCharacterFormat(m_currentRunFormat);
            // Inside an equation the break becomes the math run's item instead of a paragraph
            // item, and it is not passed to CheckTrackChange.
            if (mathRunElement != null)
                mathRunElement.Item = item;
            else if (paraItems != null)
            {
                AddToParagraph(item, paraItems);
                CheckTrackChange(item);
            }
        }

        private ParagraphItem ParseSymbol(XmlReader reader, ParagraphItemCollection paraItems)
        {
            WSymbol symbol = new WSymbol(m_doc);
            symbol.FontName = Attr(reader, "font");
            int code;
            // If the char attribute is missing or not hex, TryParse leaves code at 0.
            int.TryParse(Attr(reader, "char"), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code);
            // Codes at or above 0xF000 are shifted down by 0xF000; for example "F0A7" gives 0xF0A7
            // - 0xF000 = 0xA7, while "41" stays 0x41.
            symbol.CharacterCode = code >= 0xF000 ? code - 0xF000 : code;
            if (m_currentRunFormat != null)
                symbol.ApplyCharacterFormat(m_currentRunFormat);
            return symbol;
        }

        private ParagraphItem ParseAbsoluteTab(XmlReader reader)
        {
            WAbsoluteTab tab = new WAbsoluteTab(m_doc);
            string alignment = Attr(reader, "alignment"), leader = Attr(reader, "leader");
            // Any alignment other than center or right, including a missing one, gives Left.
            tab.Alignment = alignment == "center" ? HorizontalAbsolutePosition.Center : alignment == "right" ? HorizontalAbsolutePosition.Right : HorizontalAbsolutePosition.Left;
            tab.IsRelativeToIndent = Attr(reader, "relativeTo") == "indent";
            // Both dot and middleDot map to Dotted, hyphen to Hyphenated and underscore to Single;
            // any other value gives no leader.
            tab.Leader = leader == "dot" || leader == "middleDot" ? TabLeader.Dotted : leader == "hyphen" ? TabLeader.Hyphenated : leader == "underscore" ? TabLeader.Single : TabLeader.NoLeader;
            if (m_currentRunFormat != null)
                tab.ApplyCharacterFormat(m_currentRunFormat);
            return tab;
        }

        /// <summary>Adds an item to a paragraph (or inline content control) and records it for comments.</summary>
        private void AddToParagraph(ParagraphItem item, ParagraphItemCollection paraItems)
        {
            paraItems.Add(item);
            // A comment is added to the document's list only once, even if the same item is added
            // to a paragraph again.
            if (item is WComment && !m_doc.Comments.Contains(item as WComment))
                m_doc.Comments.Add(item as WComment);
            // Every item, not only comments, goes through UpdateCommentItems after it is added.
            UpdateCommentItems(item);
        }

        private void AddItem(ParagraphItem item, ParagraphItemCollection paraItems)
        {
            // Same as AddToParagraph, plus revision marking when the item lies inside a tracked
            // element.
            AddToParagraph(item, paraItems);
            CheckTrackChange(item);
        }

        #endregion

        #region Fields

        /// <summary>Reads fldChar: begin opens a field (a form field when it has ffData), separate and end add the marks.
        /// The reader moves past the element.</summary>
        private void ParseFieldMark(XmlReader reader, ParagraphItemCollection paraItems, IOfficeMathRunElement mathRunElement)
        {
            string type = Attr(reader, "fldCharType");
            // A begin creates a plain field unless the element has an ffData child; ParseFormField
            // then reads the children of ffData and returns a form field in its place.
            if (type == "begin")
            {
                WField field = new WField(m_doc);
                foreach (string name in Children(reader))
                {
                    if (name == "ffData")
                        field = ParseFormField(reader);
                }
                if (m_currentRunFormat != null)
                    field.ApplyCharacterFormat(m_currentRunFormat);
                if (paraItems != null)
                {
                    AddToParagraph(field, paraItems);
                    CheckTrackChange(field);
                }
                // The field is pushed even when there is no paragraph to hold it, so the separate
                // and end marks that follow still pair with it.
                m_fieldStack.Push(field);
            }
            else if ((type == "separate" || type == "end") && m_fieldStack.Count > 0)
            {
                // End pops the field because it closes it; separate only peeks, so the field stays
                // open for its end mark.
                WField field = type == "end" ? m_fieldStack.Pop() : m_fieldStack.Peek();
                WFieldMark mark = new WFieldMark(m_doc, type == "end" ? FieldMarkType.FieldEnd : FieldMarkType.FieldSeparator);
                if (m_currentRunFormat != null)
                    mark.ApplyCharacterFormat(m_currentRunFormat);
                if (type == "end")
                    field.FieldEnd = mark;
                else
                    field.FieldSeparator = mark;
                if (paraItems != null)
                {
                    AddToParagraph(mark, paraItems);
                    CheckTrackChange(mark);
                }
            }
            else
            {
                // Unknown types, or a separate or end with no open field, add nothing; their
                // children are consumed so the reader stays in step.
                foreach (string name in Children(reader))
                {
                }
            }
            // Moves past the fldChar element itself, whether it was empty or ended with an end
            // tag.
            reader.Read();
        }

        private WField ParseFormField(XmlReader reader)
        {
            WFormField field = null;
            string fieldName = null, help = null, helpText = null;
            // Defaults when ffData omits them: enabled, and no recalculation on exit.
            bool enabled = true, calculate = false;
            foreach (string name in Children(reader))
            {
                switch (name)
                {
                    case "name": fieldName = Attr(reader, "val"); break;
                    case "enabled": enabled = GetBooleanValue(reader, W); break;
                    case "calcOnExit": calculate = GetBooleanValue(reader, W); break;
                    case "statusText": help = Attr(reader, "val"); break;
                    case "helpText": helpText = Attr(reader, "val"); break;
                    case "checkBox":
                        WCheckBox checkBox = new WCheckBox(m_doc);
                        foreach (string child in Children(reader))
                        {
                            if (child == "size")
                                checkBox.CheckBoxSize = Measure(Attr(reader, "val"), 2);
                            else if (child == "default")
                                checkBox.DefaultCheckBoxValue = checkBox.Checked = GetBooleanValue(reader, W);
                            else if (child == "checked")
                                checkBox.Checked = GetBooleanValue(reader, W);
                        }
                        field = checkBox;
                        break;
                    case "ddList":
                        WDropDownFormField dropDown = new WDropDownFormField(m_doc);
                        foreach (string child in Children(reader))
                        {
                            if (child == "listEntry")
                                dropDown.DropDownItems.Add(new DropDownItem(Attr(reader, "val")));
                            else if (child == "result" || (child == "default" && dropDown.DropDownSelectedIndex == 0))
                                dropDown.DropDownSelectedIndex = ToInt(Attr(reader, "val"));
                        }
                        field = dropDown;
                        break;
                    case "textInput":
                        WTextFormField textField = new WTextFormField(m_doc);
                        foreach (string child in Children(reader))
                        {
                            if (child == "default")
                                textField.DefaultText = Attr(reader, "val") ?? string.Empty;
                            else if (child == "maxLength")
                                textField.MaximumLength = ToInt(Attr(reader, "val"));
                            else if (child == "format")
                                textField.StringFormat = Attr(reader, "val");
                        }
                        field = textField;
                        break;
                }
            }
            // ffData without checkBox, ddList or textInput still gives a form field, as a text
            // field.
            if (field == null)
                field = new WTextFormField(m_doc);
            field.Name = fieldName;
            field.Enabled = enabled;
            field.CalculateOnExit = calculate;
            field.StatusBarHelp = help;
            field.Help = helpText;
            return field;
        }

        /// <summary>Reads fldSimple as a field (code, separator, result runs, end); the reader stops on its end tag.</summary>
        private bool ParseFieldSimple(XmlReader reader, ParagraphItemCollection paraItems)
        {
            // Without a paragraph nothing is created and the element's children are not read here.
            if (paraItems == null)
                return false;
            // A missing instr gives an empty code; the child runs are then read as the result
            // between the separator and the end mark.
            WField field = AddFieldStart(paraItems, Attr(reader, "instr") ?? string.Empty, null);
            if (!reader.IsEmptyElement)
                ParseParagraphItems(reader, paraItems, null, null, false);
            AddFieldEnd(paraItems, field);
            return false;
        }

        /// <summary>A pgNum element: a PAGE field.</summary>
        private void AppendPageFieldForPgNum(ParagraphItemCollection paraItems)
        {
            if (paraItems == null)
                return;
            // pgNum gives a PAGE field whose result text is "1", formatted with the current run
            // format.
            WField field = AddFieldStart(paraItems, "PAGE", FieldType.FieldPage);
            WTextRange result = new WTextRange(m_doc);
            UpdateTextRange(result, "1", m_currentRunFormat);
            AddToParagraph(result, paraItems);
            AddFieldEnd(paraItems, field);
        }

        /// <summary>Adds a field, a text range with its code and the separator.</summary>
        private WField AddFieldStart(ParagraphItemCollection paraItems, string code, FieldType? type)
        {
            // The field item is passed to CheckTrackChange, but the code range and separator are
            // not; the code range gets no run format.
            WField field = new WField(m_doc);
            if (type.HasValue)
                field.FieldType = type.Value;
            AddToParagraph(field, paraItems);
            CheckTrackChange(field);
            WTextRange codeRange = new WTextRange(m_doc);
            UpdateTextRange(codeRange, code, null);
            AddToParagraph(codeRange, paraItems);
            WFieldMark separator = new WFieldMark(m_doc, FieldMarkType.FieldSeparator);
            AddToParagraph(separator, paraItems);
            field.FieldSeparator = separator;
            return field;
        }

        private void AddFieldEnd(ParagraphItemCollection paraItems, WField field)
        {
            // The end mark is added without run format and without revision marking.
            WFieldMark end = new WFieldMark(m_doc, FieldMarkType.FieldEnd);
            AddToParagraph(end, paraItems);
            field.FieldEnd = end;
        }

        /// <summary>Reads a hyperlink as a HYPERLINK field around its runs; the reader stops on its end tag.</summary>
        private void ParseHyperlink(XmlReader reader, ParagraphItemCollection paraItems)
        {
            // The relationship id lives in the R namespace; the anchor falls back to the bookmark
            // attribute and the tooltip to screenTip.
            string id = reader.GetAttribute("id", R), anchor = Attr(reader, "anchor") ?? Attr(reader, "bookmark"), tooltip = Attr(reader, "tooltip") ?? Attr(reader, "screenTip");
            // A relationship target is preferred; the dest attribute is used only when the id
            // resolves to nothing.
            string target = GetTarget(CurrentRelations, id) ?? Attr(reader, "dest");
            StringBuilder code = new StringBuilder("HYPERLINK");
            // Switches are added only for non-empty values. Example: target a"b, anchor top and
            // tooltip say "hi" give HYPERLINK "a%22b" \l "top" \o "say 'hi'"; quotes become %22 in
            // the target and apostrophes in the tooltip.
            if (!string.IsNullOrEmpty(target))
                code.Append(" \"").Append(target.Replace("\"", "%22")).Append('"');
            if (!string.IsNullOrEmpty(anchor))
                code.Append(" \\l \"").Append(anchor).Append('"');
            if (!string.IsNullOrEmpty(tooltip))
                code.Append(" \\o \"").Append(tooltip.Replace("\"", "'")).Append('"');
            WField field = AddFieldStart(paraItems, code.ToString(), FieldType.FieldHyperlink);
            if (!reader.IsEmptyElement)
                ParseParagraphItems(reader, paraItems, null, null, false);
            AddFieldEnd(paraItems, field);
        }

        #endregion

        #region Bookmarks, editable ranges, moves

        private void ParseBookmarkStart(XmlReader reader, ParagraphItemCollection paraItems)
        {
            // Name and id are read from the main namespace first, then from the other namespace
            // named here.
            string name = Attr(reader, "name") ?? reader.GetAttribute("name", "http://schemas.microsoft.com/aml/2001/core");
            string id = Attr(reader, "id") ?? reader.GetAttribute("id", "http://schemas.microsoft.com/aml/2001/core");
            // A start without a name is dropped and its id is not recorded, so its end is dropped
            // too.
            if (string.IsNullOrEmpty(name))
                return;
            // A repeated id overwrites the earlier name, so later ends use the newest start's
            // name.
            if (id != null)
                m_bookmarkNames[id] = name;
            BookmarkStart start = new BookmarkStart(m_doc, name);
            // A column range is read only when colFirst is present; both column values are then
            // set.
            if (Attr(reader, "colFirst") != null)
            {
                start.ColumnFirst = (short)ToInt(Attr(reader, "colFirst"));
                start.ColumnLast = (short)ToInt(Attr(reader, "colLast"));
            }
            AddMark(start, paraItems);
        }

        private void ParseBookmarkEnd(XmlReader reader, ParagraphItemCollection paraItems)
        {
            BookmarkEnd end = CreateBookmarkEnd(reader);
            if (end != null)
                AddMark(end, paraItems);
        }

        /// <summary>
        /// An end read between block elements attaches to the paragraph before it, not to the next
        /// paragraph.
        /// </summary>
        private void ParseBookmarkEnd(XmlReader reader, IEntity entity)
        {
            BookmarkEnd end = CreateBookmarkEnd(reader);
            if (end != null)
                AddMarkAfter(end, entity);
        }

        private BookmarkEnd CreateBookmarkEnd(XmlReader reader)
        {
            string id = Attr(reader, "id") ?? reader.GetAttribute("id", "http://schemas.microsoft.com/aml/2001/core");
            // An end whose id is missing or unknown gives null, and both callers then add nothing.
            return id != null && m_bookmarkNames.ContainsKey(id) ? new BookmarkEnd(m_doc, m_bookmarkNames[id]) : null;
        }

        private void ParseEditableRangeStart(XmlReader reader, ParagraphItemCollection paraItems)
        {
            EditableRangeStart start = new EditableRangeStart(m_doc, Attr(reader, "id"));
            // The editor group comes from edGrp and falls back to ed.
            start.EditorGroup = Attr(reader, "edGrp") ?? Attr(reader, "ed");
            AddMark(start, paraItems);
        }

        private void ParseEditableRangeEnd(XmlReader reader, ParagraphItemCollection paraItems)
        {
            AddMark(new EditableRangeEnd(m_doc, Attr(reader, "id")), paraItems);
        }

        private void ParseEditableRangeEnd(XmlReader reader, IEntity entity)
        {
            AddMarkAfter(new EditableRangeEnd(m_doc, Attr(reader, "id")), entity);
        }

        /// <summary>A mark in a paragraph, or waiting for the next paragraph when read outside one.</summary>
        private void AddMark(ParagraphItem mark, ParagraphItemCollection paraItems)
        {
            // A mark read outside a paragraph is queued in PostParaItemsCollection instead of
            // being lost.
            if (paraItems != null)
                AddToParagraph(mark, paraItems);
            else
                PostParaItemsCollection.Add(mark);
        }

        /// <summary>An end mark read after a paragraph, table or row ends the paragraph before it.</summary>
        private void AddMarkAfter(ParagraphItem mark, IEntity entity)
        {
            // For a table or a row the mark goes to the last paragraph of the last cell of the
            // table's last row; a row also resolves through its owner table. Otherwise the last
            // paragraph of the entity's body is used.
            WTable table = GetOwnerTable(entity);
            WParagraph paragraph = table != null && table.LastRow != null ? GetEndParagraph(table.LastRow) : GetOwnerParagraph(entity, false);
            // With no paragraph to take it, the mark is queued like a mark outside a paragraph.
            if (paragraph != null)
                paragraph.Items.Add(mark);
            else
                PostParaItemsCollection.Add(mark);
        }

        /// <summary>A move range ends: later revisions no longer take the move range's name.</summary>
        private void ParseMoveRangeEnd(XmlReader reader, IEntity entity)
        {
            // Clearing m_name means later revisions are created without the move range's name.
            m_name = null;
        }

        private void CreateMoveRangeRevision(WParagraph paragraph, RevisionType type)
        {
            // Stored in moveRevision, which CheckTrackChange uses for moveFrom and moveTo items
            // instead of creating a new revision.
            moveRevision = m_doc.CreateNewChildRevision(type, m_revAuthorName, m_revDateTime, m_name);
            if (paragraph != null)
                moveRevision.Range.Add(paragraph);
        }

        private static WTable GetOwnerTable(IEntity entity)
        {
            // A table gives itself, a row gives its owner table, and anything else gives null.
            return entity is WTable ? entity as WTable : entity is WTableRow ? (entity as WTableRow).OwnerTable : null;
        }

        /// <summary>The last paragraph of the body the entity stands for (the document when null).</summary>
        private WParagraph GetOwnerParagraph(IEntity entity, bool isLastRow)
        {
            if (entity is WTableRow)
                return GetEndParagraph(entity as WTableRow);
            // Bodies are found for text bodies, block content controls, notes and comments; a null
            // entity means the last section's body. Any other entity gives no paragraph.
            WTextBody body = entity is WTextBody ? entity as WTextBody : entity is BlockContentControl ? (entity as BlockContentControl).TextBody
                : entity is WFootnote ? (entity as WFootnote).TextBody : entity is WComment ? (entity as WComment).TextBody : entity == null && m_doc.LastSection != null ? m_doc.LastSection.Body : null;
            if (body == null || body.ChildEntities.Count == 0)
                return null;
            Entity last = body.ChildEntities.LastItem;
            // If the body ends with a table, its last row's end paragraph is used; if it ends with
            // something other than a table or paragraph, the result is null.
            return last is WTable && (last as WTable).LastRow != null ? GetEndParagraph((last as WTable).LastRow) : last as WParagraph;
        }

        private static WParagraph GetEndParagraph(WTableRow row)
        {
            // A row with no cells gives null, so a mark attached to it is queued instead.
            return row.Cells.Count > 0 ? row.Cells[row.Cells.Count - 1].LastParagraph : null;
        }

        #endregion

        #region Revisions

        private void UpdateRevAuthorInformation(XmlReader reader, WCharacterFormat format)
        {
            // A missing author becomes an empty string; a date that fails to parse becomes
            // DateTime.MinValue, and parsed dates are adjusted to UTC.
            m_revAuthorName = Attr(reader, "author") ?? string.Empty;
            DateTime date;
            m_revDateTime = DateTime.TryParse(Attr(reader, "date"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out date) ? date : DateTime.MinValue;
            m_name = Attr(reader, "name");
            // Forgets the previous revision, so the next tracked item starts a new one with this
            // author and date.
            m_currentRevision = null;
        }

        /// <summary>Reads ins or del around runs: their items carry an insertion or deletion. The reader stops on the end tag.</summary>
        private void UpdateInsDelRevision(XmlReader reader, ParagraphItemCollection paraItems, RevisionType type, IOfficeMathRunElement mathRunElement, bool isFromRun)
        {
            // Author information is read even when the element is skipped below.
            UpdateRevAuthorInformation(reader, null);
            if (paraItems == null || reader.IsEmptyElement)
            {
                // With no paragraph or an empty element, the children are consumed and nothing is
                // marked.
                foreach (string name in Children(reader))
                {
                }
                return;
            }
            // The outer type is saved and restored, so when the element ends, items after it
            // return to the enclosing element's revision type. The type is pushed on
            // m_trackchangeStack and popped around the children.
            RevisionType previous = m_trackChangeType;
            m_trackChangeType = type;
            m_trackchangeStack.Push(type);
            ParseParagraphItems(reader, paraItems, null, mathRunElement, false);
            m_trackchangeStack.Pop();
            m_trackChangeType = previous;
            // Reset, so items after the element do not join its revision.
            m_currentRevision = null;
        }

        /// <summary>Marks an item read inside ins, del, moveFrom or moveTo with the revision of that element.</summary>
        private void CheckTrackChange(ParagraphItem item)
        {
            // Items outside any tracked element are left unmarked.
            if (item == null || m_trackChangeType == RevisionType.None)
                return;
            // Move items use the move range's revision when there is one; all other items use the
            // current revision.
            Revision revision = (m_trackChangeType == RevisionType.MoveFrom || m_trackChangeType == RevisionType.MoveTo) && moveRevision != null ? moveRevision : m_currentRevision;
            // A new revision is made when none exists or its type differs, and it becomes current.
            // Example: two runs in one ins share one revision; a del read next gets a new one.
            if (revision == null || revision.RevisionType != m_trackChangeType)
                revision = m_currentRevision = m_doc.CreateNewChildRevision(m_trackChangeType, m_revAuthorName, m_revDateTime, m_name);
            // The revision is linked three ways: to the item, to the item's character format, and
            // to the revision's own range.
            item.RevisionsInternal.Add(revision);
            item.ParaItemCharFormat.Revisions.Add(revision);
            revision.Range.Add(item);
        }

        #endregion

        #region Footnotes, headers and footers

        /// <summary>Keeps the notes of footnotes.xml or endnotes.xml by id; a reference reads its note.</summary>
        private void ParseFootnotePart(bool isFootnote)
        {
            Part part = FindPart("word/", isFootnote ? "footnotes.xml" : "endnotes.xml");
            // A missing or empty part leaves no notes, so every reference later gives an empty
            // note.
            if (part == null || part.DataStream.Length == 0)
                return;
            XmlReader reader = UtilityMethods.CreateReader(part.DataStream);
            Dictionary<string, MemoryStream> notes = isFootnote ? m_footnotes : m_endnotes;
            reader.Read();
            while (!reader.EOF)
            {
                // Each element at depth 1 is one note and is copied out as a stream; any other
                // node is passed over with Read.
                if (reader.NodeType == XmlNodeType.Element && reader.Depth == 1)
                {
                    string id = Attr(reader, "id"), type = Attr(reader, "type");
                    MemoryStream note = ReadSingleNodeIntoStream(reader);
                    // Only notes with no type or type normal are kept; a later note with the same
                    // id replaces an earlier one.
                    if (id != null && (type == null || type == "normal"))
                        notes[id] = note;
                }
                else
                    reader.Read();
            }
        }

        /// <summary>A footnoteReference or endnoteReference: a footnote item with the note's body.</summary>
        private ParagraphItem ParseFootnote(XmlReader reader)
        {
            bool isEndnote = reader.LocalName == "endnoteReference";
            WFootnote footnote = new WFootnote(m_doc);
            footnote.FootnoteType = isEndnote ? FootnoteType.Endnote : FootnoteType.Footnote;
            // A true customMarkFollows means the note is not auto-numbered.
            if (Attr(reader, "customMarkFollows") != null && GetBoolValue(Attr(reader, "customMarkFollows")))
                footnote.IsAutoNumbered = false;
            string id = Attr(reader, "id");
            MemoryStream note;
            // A missing id or an unknown note gives a footnote with an empty body.
            if (id != null && (isEndnote ? m_endnotes : m_footnotes).TryGetValue(id, out note))
            {
                // The flags are set for the note's story and then put back, so a note read inside
                // another story does not change that story's state.
                bool inFootnote = IsInFootnote, inEndnote = IsInEndnote;
                IsInFootnote = !isEndnote;
                IsInEndnote = isEndnote;
                ParseSubDocument(UtilityMethods.CreateReader(note), footnote, isEndnote ? "endnotes.xml" : "footnotes.xml");
                IsInFootnote = inFootnote;
                IsInEndnote = inEndnote;
            }
            return footnote;
        }

        /// <summary>A footnote or endnote written inside a run (Word 2003 XML).</summary>
        private ParagraphItem Parse2003FootnotePart(XmlReader reader, bool isFootnote)
        {
            WFootnote footnote = new WFootnote(m_doc);
            footnote.FootnoteType = isFootnote ? FootnoteType.Footnote : FootnoteType.Endnote;
            // The reader is already on the inline note, so its content is read directly.
            ParseSubDocument(reader, footnote, m_currentFile);
            return footnote;
        }

        private ParagraphItem ParseFootnoteMarker()
        {
            WTextRange marker = new WTextRange(m_doc);
            // The marker is a single control character formatted with the current run format.
            UpdateTextRange(marker, "\u0002", m_currentRunFormat);
            return marker;
        }

        /// <summary>Reads a story (note, header, footer) into its text body, keeping the state of the story around it.</summary>
        private void ParseSubDocument(XmlReader reader, IEntity owner, string file)
        {
            // The outer story's run format, field stack, pending marks, apply-format flag and
            // current file are saved; the story gets a fresh field stack and an empty pending
            // list, so fields and marks never cross from one story into another.
            WCharacterFormat runFormat = m_currentRunFormat;
            Stack<WField> fields = m_fieldStack;
            List<Entity> pending = new List<Entity>(PostParaItemsCollection);
            bool applyFormat = IsNeedToApplyParaFormat;
            string currentFile = m_currentFile;
            m_fieldStack = new Stack<WField>();
            PostParaItemsCollection.Clear();
            IsNeedToApplyParaFormat = false;
            m_currentFile = file;
            ParseBody(reader, owner, false, false, false);
            // Marks still waiting when the story ends go into a new paragraph appended to the
            // story.
            if (PostParaItemsCollection.Count > 0)
            {
                IWParagraph paragraph = AddParagraph(owner);
                AddPostParaItems(paragraph);
            }
            m_currentFile = currentFile;
            // The outer story's pending marks are added back, then its other state is restored.
            PostParaItemsCollection.AddRange(pending);
            IsNeedToApplyParaFormat = applyFormat;
            m_fieldStack = fields;
            m_currentRunFormat = runFormat;
        }

        private void ParseHeaderFooter(XmlReader reader)
        {
            // Header and footer references read outside a given section go to the last section.
            ParseHeaderFooter(reader, m_doc.LastSection);
        }

        /// <summary>A headerReference or footerReference: reads the related header or footer part into the section.</summary>
        private void ParseHeaderFooter(XmlReader reader, WSection section)
        {
            bool isHeader = reader.LocalName == "headerReference";
            string type = Attr(reader, "type");
            string id = reader.GetAttribute("id", R);
            // The type attribute picks first-page, even or odd; any other value, including a
            // missing one, picks the odd header or footer.
            HeaderFooter headerFooter = section.HeadersFooters[GetHeaderFooterType(type, isHeader)];
            Part part = GetRelatedPart(DocumentRelations, id);
            // If the relationship has no part, the header or footer is left as it was, still
            // linked to the previous section.
            if (part == null)
                return;
            // Unlinked and cleared before reading, so the part's content replaces whatever the
            // section had.
            headerFooter.LinkToPrevious = false;
            headerFooter.ChildEntities.Clear();
            // The relationship's value becomes the current file while the part is read.
            ParseSubDocument(UtilityMethods.CreateReader(part.DataStream), headerFooter, (string)DocumentRelations[id].Value);
        }

        /// <summary>A header or footer written inline (Word 2003 XML: hdr, ftr with type odd, even or first).</summary>
        private void ParseHeaderFooter(WHeadersFooters headersFooters, XmlReader reader, string type, bool isHeader)
        {
            // odd is mapped to default, so it selects the odd header or footer; existing content
            // is not cleared here.
            HeaderFooter headerFooter = headersFooters[GetHeaderFooterType(type == "odd" ? "default" : type, isHeader)];
            headerFooter.LinkToPrevious = false;
            ParseSubDocument(reader, headerFooter, m_currentFile);
        }

        private static HeaderFooterType GetHeaderFooterType(string type, bool isHeader)
        {
            // Only first and even are recognized; every other value gives the odd kind.
            if (type == "first")
                return isHeader ? HeaderFooterType.FirstPageHeader : HeaderFooterType.FirstPageFooter;
            if (type == "even")
                return isHeader ? HeaderFooterType.EvenHeader : HeaderFooterType.EvenFooter;
            return isHeader ? HeaderFooterType.OddHeader : HeaderFooterType.OddFooter;
        }

        #endregion

        #region Bodies, alternate chunks, content controls

        /// <summary>The text body of an owner entity; the last section's body for any other owner.</summary>
        private WTextBody GetOwnerBody(IEntity entity)
        {
            // Checks run in this order; an entity that is none of these types uses the last
            // section's body.
            if (entity is WTextBody)
                return entity as WTextBody;
            if (entity is WFootnote)
                return (entity as WFootnote).TextBody;
            if (entity is WComment)
                return (entity as WComment).TextBody;
            if (entity is BlockContentControl)
                return (entity as BlockContentControl).TextBody;
            if (entity is WTextBox)
                return (entity as WTextBox).TextBody;
            if (entity is Shape)
                return (entity as Shape).TextBody;
            return m_doc.LastSection.Body;
        }

        private WTable AddTable(IEntity entity)
        {
            // The table is appended to the end of the owner's body.
            WTable table = new WTable(m_doc);
            GetOwnerBody(entity).ChildEntities.Add(table);
            return table;
        }

        private IBlockContentControl AddStructureDocumentTagBlock(IEntity entity)
        {
            BlockContentControl control = new BlockContentControl(m_doc);
            GetOwnerBody(entity).ChildEntities.Add(control);
            return control;
        }

        private AlternateChunk AddAlternateChunk(IEntity entity)
        {
            AlternateChunk chunk = new AlternateChunk(m_doc);
            WTextBody body = GetOwnerBody(entity);
            // A chunk inside a cell is attached through the cell; elsewhere it is appended to the
            // body.
            if (entity is WTableCell)
                (entity as WTableCell).AddAltChunk(chunk);
            else
                body.ChildEntities.Add(chunk);
            (m_doc.LastSection?.Body ?? body).AlternateChunkCollection.Add(chunk);
            return chunk;
        }

        /// <summary>Reads altChunk: the related part's id and content type.</summary>
        private void ParseAlternateChunk(XmlReader reader, AlternateChunk chunk)
        {
            // The relationship's part is stored even when it is null; ImportAlternateChunks then
            // skips the chunk.
            chunk.TargetId = reader.GetAttribute("id", R);
            string target = GetTarget(CurrentRelations, chunk.TargetId);
            m_chunkParts[chunk] = GetRelatedPart(CurrentRelations, chunk.TargetId);
            if (target != null)
            {
                // The content type comes from the target's extension, ignoring case; an unknown
                // extension gives application/xml, which ReadAlternateChunk does not read. With no
                // target the content type is not set.
                string extension = Path.GetExtension(target).ToLowerInvariant();
                chunk.ContentType = extension == ".docx" || extension == ".docm" || extension == ".dotx" ? "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml"
                    : extension == ".rtf" ? "application/rtf" : extension == ".htm" || extension == ".html" || extension == ".mht" ? "text/html" : extension == ".txt" ? "text/plain" : "application/xml";
            }
        }

        /// <summary>Puts the content of each chunk that the sections list in the chunk's place. A chunk in a section's body
        /// brings its section breaks: its earlier sections (the first one taking the text before the chunk) come before the holding section.</summary>
        private void ImportAlternateChunks()
        {
            // Gives each chunk its own prefix, AltChunk0_, AltChunk1_ and so on, for renaming its
            // lists.
            int count = 0;
            // Iterates over a copy, because chunks that bring sections insert new sections into
            // the document.
            foreach (WSection section in new List<Entity>(m_doc.Sections))
            {
                foreach (AlternateChunk chunk in section.Body.AlternateChunkCollection)
                {
                    Part part;
                    // Sections are collected only for a chunk placed directly in this section's
                    // body; a chunk in a cell or control takes only items.
                    List<WSection> sections = chunk.OwnerTextBody == section.Body ? new List<WSection>() : null;
                    // Items are read only when the chunk still has an owner body and a part with
                    // data; the stream is cloned, leaving the part's stream untouched.
                    List<Entity> items = chunk.OwnerTextBody != null && m_chunkParts.TryGetValue(chunk, out part) && part?.DataStream != null
                        ? ReadAlternateChunk(chunk.ContentType ?? string.Empty, UtilityMethods.CloneStream(part.DataStream), "AltChunk" + count++ + "_", sections) : null;
                    // A chunk that could not be read stays where it is.
                    if (items == null)
                        continue;
                    WTextBody body = chunk.OwnerTextBody;
                    // start keeps the chunk's original index, because index moves forward as items
                    // are inserted.
                    int index = chunk.Index, start = index;
                    chunk.RemoveSelf();
                    WParagraph first = null;
                    // The first paragraph is looked for in the first new section when there is
                    // one, otherwise in the inserted items.
                    foreach (Entity item in sections?.Count > 0 ? sections[0].Body.ChildEntities : (IEnumerable<Entity>)items)
                        first = first ?? item as WParagraph;
                    // The chunk's items take its place in order, starting at its old index.
                    foreach (Entity item in items)
                        body.ChildEntities.Insert(index++, item);
                    for (int i = 0; i < sections?.Count; i++)
                    {
                        // Only for the first new section, the body's leading entities are moved to
                        // its start one at a time, start times. Then each section is inserted at
                        // the holding section's index, so they come before it in their own order.
                        // Example: chunk at index 2 with three sections moves two items into the
                        // first section.
                        for (int j = 0; i == 0 && j < start; j++)
                            sections[0].Body.ChildEntities.Insert(j, body.ChildEntities[0]);
                        m_doc.Sections.Insert(section.Index, sections[i]);
                    }
                    // The chunk's bookmarks are inserted at the start of the first paragraph in
                    // their order; with no paragraph they are not placed.
                    for (int i = 0; first != null && i < chunk.AltChunkBookmarks.Count; i++)
                        first.Items.Insert(i, chunk.AltChunkBookmarks[i]);
                }
                // Chunks that were imported have no owner any more and are removed from the list;
                // skipped chunks stay.
                section.Body.AlternateChunkCollection.RemoveAll(chunk => chunk.Owner == null);
            }
        }

        /// <summary>The body items of a .docx, RTF or plain-text chunk, read into a document of its own (styles,
        /// lists, revisions and comments joining this one); null for another kind (HTML is not read). Given a list,
        /// the chunk's sections but the last are kept whole in it, and only the last one's items are returned.</summary>
        private List<Entity> ReadAlternateChunk(string type, Stream stream, string prefix, List<WSection> sections)
        {
            List<Entity> items = new List<Entity>();
            if (type == "text/plain")
            {
                // Plain text becomes one paragraph per line, UTF-8 unless a byte order mark says
                // otherwise; empty lines give empty paragraphs. No styles or lists are merged in
                // this case.
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8, true))
                    for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                        items.Add(new WParagraph(m_doc) { Text = line });
                return items;
            }
            // The chunk is read into its own document, with m_AltChunkOwner set to this document.
            WordDocument doc = new WordDocument { m_AltChunkOwner = m_doc };
            if (type.StartsWith("application/vnd.openxmlformats-officedocument.wordprocessingml.document"))
                new DocxParser().Read(stream, doc);
            else if (type == "application/rtf")
                new RtfStructure.RtfParser().Read(((MemoryStream)stream).ToArray(), 0, doc);
            else
                return null;
            foreach (WSection section in doc.Sections)
            {
                // With a list, every section but the last is kept whole in it; the last section's
                // items, or every section's items without a list, are moved into the result.
                if (sections != null && section != doc.LastSection)
                    sections.Add(section);
                else
                    while (section.Body.Count > 0)
                    {
                        // Always takes index 0 and removes it, so the body empties in order.
                        items.Add(section.Body.ChildEntities[0]);
                        section.Body.ChildEntities.RemoveAt(0);
                    }
            }
            // List and override names get the chunk's prefix, so AltChunk0_ plus a name cannot
            // clash with this document's lists.
            foreach (ListStyle list in doc.ListStyles)
                list.Name = prefix + list.Name;
            foreach (ListOverrideStyle list in doc.ListOverrides)
            {
                list.Name = prefix + list.Name;
                list.ListStyleName = prefix + list.ListStyleName;
            }
            // Repoints all reachable objects of the chunk at this document and collects the
            // paragraphs and table formats met.
            List<object> found = MoveToDocument(new object[] { items, sections ?? new List<WSection>(), doc.Styles, doc.ListStyles, doc.ListOverrides, doc.Revisions, doc.Comments }, doc, prefix);
            foreach (Style style in doc.Styles)
                if (m_doc.Styles.FindByName(style.Name, style.StyleType) == null)
                    m_doc.Styles.Add(style);
            foreach (object item in found)
            {
                if (item is WParagraph)
                    (item as WParagraph).ApplyStyle((item as WParagraph).StyleName, false);
                else
                    (item as DocxTableFormat).StyleName = (item as DocxTableFormat).StyleName;
            }
            // Lists, overrides, revisions and comments of the chunk are appended to this document.
            m_doc.ListStyles.AddRange(doc.ListStyles);
            m_doc.ListOverrides.AddRange(doc.ListOverrides);
            m_doc.Revisions.AddRange(doc.Revisions);
            m_doc.Comments.AddRange(doc.Comments);
            return items;
        }

        /// <summary>Makes every model object reachable from the roots point at this document instead of the other;
        /// list references get the prefix. Returns the paragraphs and table formats met, whose styles are looked up again.</summary>
        private List<object> MoveToDocument(object[] roots, WordDocument from, string prefix)
        {
            List<object> found = new List<object>();
            // Tracks visited objects by reference, so shared objects and cycles are handled once
            // and the walk ends.
            ObjectIDGenerator ids = new ObjectIDGenerator();
            Stack<object> stack = new Stack<object>(roots);
            while (stack.Count > 0)
            {
                object o = stack.Pop();
                bool isNew;
                ids.GetId(o, out isNew);
                if (!isNew)
                    continue;
                WListFormat listFormat = o as WListFormat;
                if (listFormat != null)
                {
                    // Style names of list formats get the same prefix as the renamed lists; null
                    // names stay null.
                    listFormat.CustomStyleName = listFormat.CustomStyleName == null ? null : prefix + listFormat.CustomStyleName;
                    listFormat.LFOStyleName = listFormat.LFOStyleName == null ? null : prefix + listFormat.LFOStyleName;
                }
                if (o is WParagraph || o is DocxTableFormat)
                    found.Add(o);
                IDictionary dictionary = o as IDictionary;
                // For dictionaries both keys and values are followed; other enumerables give their
                // elements. Arrays of primitives, value types, strings and nulls are not pushed.
                foreach (IEnumerable items in dictionary != null ? new IEnumerable[] { dictionary.Keys, dictionary.Values } : new IEnumerable[] { o as IEnumerable })
                    if (items != null && !(o is Array && o.GetType().GetElementType().IsPrimitive))
                        foreach (object item in items)
                            if (item != null && !item.GetType().IsValueType && !(item is string))
                                stack.Push(item);
                // Walks up the type's bases while the namespace starts with the library's prefix,
                // reading each level's declared instance fields.
                for (Type type = o.GetType(); type != null && type.Namespace != null && type.Namespace.StartsWith("Syncfusion."); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.GetValue(o);
                        // Any field holding the chunk's document is set to this document.
                        if (value == from)
                            field.SetValue(o, m_doc);
                        else if (value != null && !value.GetType().IsValueType && !(value is WordDocument) && !(value is string)
                            && (value is IEnumerable || value.GetType().Namespace?.StartsWith("Syncfusion.") == true))
                            stack.Push(value);
                    }
            }
            return found;
        }

        /// <summary>Reads an inline sdt: properties, end format and content; the reader stops on its end tag.</summary>
        private void ParseStructureDocumentTagInline(XmlReader reader, InlineContentControl control)
        {
            foreach (string name in Children(reader))
            {
                switch (name)
                {
                    case "sdtPr": ParseSDTProperties(reader, control.ContentControlProperties); break;
                    case "sdtEndPr": ParseSDTEndCharacterFormat(reader, control.BreakCharacterFormat); break;
                    case "sdtContent":
                        // A picture control with an active mapping is flagged to the item reader.
                        bool isMappedPicture = control.ContentControlProperties.Type == ContentControlType.Picture && control.ContentControlProperties.XmlMapping != null && control.ContentControlProperties.XmlMapping.IsMapped;
                        ParseParagraphItems(reader, control.ParagraphItems, null, null, isMappedPicture);
                        break;
                }
            }
            // Only controls with an XML mapping are kept for later binding.
            if (control.ContentControlProperties.XmlMapping != null)
                InlineContentControls.Add(control);
        }

        #endregion

        #region Mapped content controls

        private static string ReplaceBreakChars(string text)
        {
            // Replaces \r\n before single characters, so one pair gives one space: "a\r\nb" gives
            // "a b".
            return text.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ').Replace('\v', ' ');
        }

        private static string ReplaceAsSoftBreaks(string text)
        {
            // Line ends become vertical tabs, which AddMappedText turns into line breaks: "a\r\nb"
            // gives "a\vb".
            return text.Replace("\r\n", "\v").Replace('\n', '\v').Replace('\r', '\v');
        }

        /// <summary>A mapped date value shown in the control's date format.</summary>
        private static string ConvertTextToDateFormat(ContentControlProperties properties, string value)
        {
            DateTime date;
            // The value is returned unchanged unless the control is a date control with a display
            // format and the value parses as a date.
            if (properties.Type != ContentControlType.Date || string.IsNullOrEmpty(properties.DateDisplayFormat)
                || !DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return value;
            // am/pm and AM/PM become the .NET designator tt; for example h:mm am/pm becomes h:mm
            // tt.
            return date.ToString(properties.DateDisplayFormat.Replace("am/pm", "tt").Replace("AM/PM", "tt"), CultureInfo.InvariantCulture);
        }

        /// <summary>True when the node's parent is the step named by parentInfo (prefixes ignored).</summary>
        private static bool CheckValidNode(string parentInfo, XmlNode node)
        {
            // A node without a parent never matches.
            if (node.ParentNode == null)
                return false;
            // A predicate is dropped from the step: "w:p[2]" gives "w:p".
            string parent = parentInfo.Contains("[") ? parentInfo.Substring(0, parentInfo.IndexOf('[')) : parentInfo;
            string name = node.ParentNode.Name;
            // Names match whole or by local part, so "ns0:p" matches "w:p"; a name without a colon
            // is used entire.
            return name == parent || name.Substring(name.IndexOf(':') + 1) == parent.Substring(parent.IndexOf(':') + 1);
        }

        /// <summary>Text of the WordML value of a rich text control: its paragraphs joined with line breaks.</summary>
        private void ConvertWordMLToText(object control, string wordML)
        {
            // If the value is not valid XML, the raw string is used as the text.
            string text = wordML;
            try
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(wordML);
                StringBuilder builder = new StringBuilder();
                foreach (XmlNode paragraph in document.SelectNodes("//*[local-name()='body']/*[local-name()='p']"))
                {
                    // Paragraphs are separated by vertical tabs, so each later becomes a line
                    // break; a paragraph without text gives an empty line.
                    if (builder.Length > 0)
                        builder.Append('\v');
                    foreach (XmlNode t in paragraph.SelectNodes(".//*[local-name()='t']"))
                        builder.Append(t.InnerText);
                }
                text = builder.ToString();
            }
            catch (XmlException)
            {
            }
            // Other control kinds receive no text.
            if (control is BlockContentControl)
                SetMappedParagraph(control as BlockContentControl, text);
            else if (control is InlineContentControl)
                SetMappedItem(control as InlineContentControl, text);
            else if (control is WTableCell)
                SetMappedCell(control as WTableCell, text);
        }

        private void SetMappedParagraph(BlockContentControl control, string text)
        {
            SetMappedText(control.TextBody, text);
        }

        private void SetMappedCell(WTableCell cell, string text)
        {
            SetMappedText(cell, text);
        }

        /// <summary>Replaces the body's content with one paragraph holding the text, in the format of the first paragraph and run.</summary>
        private void SetMappedText(WTextBody body, string text)
        {
            // Only top-level paragraphs are searched; the first one gives the paragraph format,
            // style and run format.
            WParagraph first = null;
            foreach (Entity entity in body.ChildEntities)
            {
                if (entity is WParagraph)
                {
                    first = entity as WParagraph;
                    break;
                }
            }
            WParagraph paragraph = new WParagraph(m_doc);
            WCharacterFormat format = null;
            if (first != null)
            {
                paragraph.ParagraphFormat.ImportContainer(first.ParagraphFormat);
                if (first.StyleName != null)
                    paragraph.ApplyStyle(first.StyleName, false);
                format = FirstTextFormat(first.Items);
            }
            // All content, tables included, is replaced by the single new paragraph; with no
            // paragraph found, default formats are used.
            body.ChildEntities.Clear();
            body.ChildEntities.Add(paragraph);
            AddMappedText(paragraph.Items, text, format);
        }

        private void SetMappedItem(InlineContentControl control, string text)
        {
            // The format is taken before the items are cleared.
            WCharacterFormat format = FirstTextFormat(control.ParagraphItems);
            control.ParagraphItems.Clear();
            AddMappedText(control.ParagraphItems, text, format);
        }

        private static WCharacterFormat FirstTextFormat(ParagraphItemCollection items)
        {
            foreach (Entity entity in items)
            {
                // Field items are passed over; the first other text range gives the format.
                if (entity is WTextRange && !(entity is WField))
                    return (entity as WTextRange).CharacterFormat;
            }
            return null;
        }

        /// <summary>Adds text ranges for the text, with line breaks for vertical tab characters.</summary>
        private void AddMappedText(ParagraphItemCollection items, string text, WCharacterFormat format)
        {
            // "a\vb" gives range a, a line break and range b; empty text gives one empty range.
            string[] lines = text.Split('\v');
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0)
                    items.Add(new Break(m_doc, BreakType.LineBreak));
                WTextRange textRange = new WTextRange(m_doc);
                UpdateTextRange(textRange, lines[i], format);
                items.Add(textRange);
            }
        }

        /// <summary>A picture control mapped to base64 image data shows that image in its first picture.</summary>
        private void SetMappedPicture(object control, string base64)
        {
            byte[] image;
            try
            {
                // Surrounding whitespace is removed; data that is not valid base64 leaves the
                // control unchanged.
                image = Convert.FromBase64String(base64.Trim());
            }
            catch (FormatException)
            {
                return;
            }
            // The items to search depend on the control kind; any other kind gives no picture.
            IEnumerable<Entity> items = control is InlineContentControl ? (control as InlineContentControl).ParagraphItems
                : control is BlockContentControl ? (control as BlockContentControl).TextBody.ChildEntities : control is WTableCell ? (control as WTableCell).ChildEntities : null;
            WPicture picture = items != null ? FindPicture(items) : null;
            // Empty image data leaves the picture unchanged.
            if (picture != null && image.Length > 0)
            {
                // Width and height are put back after ImageBytes, so the picture keeps its
                // displayed size.
                float width = picture.Width, height = picture.Height;
                picture.ImageBytes = image;
                picture.Width = width;
                picture.Height = height;
            }
        }

        private static WPicture FindPicture(IEnumerable<Entity> items)
        {
            foreach (Entity entity in items)
            {
                // Depth-first search into paragraphs and inline controls; tables are not searched.
                WPicture picture = entity as WPicture ?? (entity is WParagraph ? FindPicture((entity as WParagraph).Items) : entity is InlineContentControl ? FindPicture((entity as InlineContentControl).ParagraphItems) : null);
                if (picture != null)
                    return picture;
            }
            return null;
        }

        #endregion

        #region Equations

        /// <summary>Reads oMath or oMathPara into an equation item; the reader moves past the element.</summary>
        private void ParseMathMlElement(XmlReader reader, ParagraphItemCollection paraItems)
        {
            WMath math = new WMath(m_doc);
            // The equation is added to its paragraph before its content is read; without a
            // paragraph it is read but not placed.
            if (paraItems != null)
                AddToParagraph(math, paraItems);
            // The outer equation is saved and restored, so nested equations find their own
            // paragraph.
            WMath outer = m_currentMath;
            m_currentMath = math;
            // The math parser calls back into this reader for each run and each control format.
            new MathMLParser().ParseMath(reader, math, ParseMathRun, ParseMathControlFormat);
            m_currentMath = outer;
            // Revision marking happens after the whole equation is read.
            CheckTrackChange(math);
        }

        private void ParseMathRun(XmlReader reader, IOfficeMathRunElement runElement)
        {
            WParagraph paragraph = GetMathOwnerParagraph(runElement);
            // A fresh run format based on the owning paragraph style's character format, so math
            // runs do not inherit the format of the previous run.
            m_currentRunFormat = new WCharacterFormat(m_doc);
            if (paragraph != null && paragraph.ParaStyle != null)
                m_currentRunFormat.ApplyBase(paragraph.ParaStyle.CharacterFormat);
            ParseRun(reader, null, runElement, false, XmlNodeType.Element, false);
            // Cleared after the run, so text read later does not use the math format.
            m_currentRunFormat = null;
        }

        private WCharacterFormat ParseMathControlFormat(XmlReader reader)
        {
            WCharacterFormat format = new WCharacterFormat(m_doc);
            // Control formats start from the character format of the current equation's paragraph
            // style; with a null reader only that base is returned.
            WParagraph paragraph = m_currentMath != null ? m_currentMath.GetOwnerParagraphValue() : null;
            if (paragraph != null && paragraph.ParaStyle != null)
                format.ApplyBase(paragraph.ParaStyle.CharacterFormat);
            if (reader != null)
                ParseCharacterFormat(reader, format, null);
            return format;
        }

        /// <summary>The paragraph that holds the equation of a math run.</summary>
        private WParagraph GetMathOwnerParagraph(IOfficeMathRunElement runElement)
        {
            object owner = runElement;
            // Walks owners upward: functions by OwnerMath, math and math paragraphs by Owner; any
            // other type ends the walk.
            while (owner != null && !(owner is WMath))
            {
                if (owner is IOfficeMathFunctionBase)
                    owner = (owner as IOfficeMathFunctionBase).OwnerMath;
                else if (owner is OfficeMath)
                    owner = (owner as OfficeMath).Owner;
                else if (owner is OfficeMathParagraph)
                    owner = (owner as OfficeMathParagraph).Owner;
                else
                    owner = null;
            }
            // When the walk finds no equation, the current one is used.
            WMath math = owner as WMath ?? m_currentMath;
            return math != null ? math.GetOwnerParagraphValue() : null;
        }

        #endregion
    }
}
