/*
 * Builds the DocIO document model from the body-level children of a WordprocessingML or Word 2003
 * XML body, header, footer, comment or content-control body. ParseBody reads up to the matching
 * end tag and hands each child element to a handler: paragraphs, tables, section properties,
 * bookmarks, editable ranges, comments, drawings, content controls and alternate chunks. Items
 * found between paragraphs wait in PostParaItemsCollection until AddPostParaItems moves them into
 * the next paragraph, or AddBookmark moves the bookmarks into an alternate chunk. The
 * IsNeedToApplyParaFormat flag links a stray pPr to the p that follows it. Block content controls
 * that hold section breaks are later split across new sections.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.Office;

namespace Syncfusion.DocIO.DLS.Convertors
{
	internal partial class DocxParser : DocumentParser
	{
		#region Methods
		/// <summary>
		/// Reads one body element up to its closing tag. When isRunElementTextBody is set, only the
		/// first p goes into the document's existing last paragraph; the flag is then cleared. When
		/// isFromDocument is set, the loop stops at a document or background node, not at the
		/// element's own end tag.
		/// </summary>
		private void ParseBody(System.Xml.XmlReader reader, IEntity entity, bool isRunElementTextBody, bool isFromDocument, bool isMappedPictureContentControl)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");

			// Skips non-element nodes such as the XML declaration or whitespace, so bodyTag holds
			// the real element name.
			while (reader.NodeType != XmlNodeType.Element)
				reader.Read();

			string bodyTag = reader.LocalName;
			// Every drawing parsed in this call passes this stream by ref, so they all share it.
			MemoryStream shapeStreamCopy = null;
			if (!reader.IsEmptyElement)
			{
				string start = reader.LocalName;
				reader.Read();

				// After one Read, being on the matching end tag means the element was written as
				// an open and close pair with nothing inside, so nothing is parsed.
				if (start != reader.LocalName || reader.NodeType != XmlNodeType.EndElement)
				{
					// Set by handlers that already left the reader on the next node, so the Read
					// at the end of the loop body is skipped.
					bool needRead = false;
					SkipWhitespaces(reader);
					while ((isFromDocument) ? (reader.LocalName != "document" && reader.LocalName != "background") : reader.LocalName != bodyTag)
					{
						needRead = false;
						if (reader.NodeType == XmlNodeType.Element)
						{
							string elementName = reader.LocalName;
							switch (elementName)
							{
								// A pPr directly under the body creates a paragraph that holds
								// only the format. The flag makes the next p fill that paragraph
								// instead of creating a new one.
								case "pPr":
									IWParagraph paragraph = m_doc.LastSection.AddParagraph();
									ParseParagraphFormat(reader, paragraph.ParagraphFormat);
									IsNeedToApplyParaFormat = true;
									break;
								case "p":
									if (isRunElementTextBody)
									{
										IWParagraph p = m_doc.LastParagraph;
										(p as WParagraph).ParaId = reader.GetAttribute("paraId", "http://schemas.microsoft.com/office/word/2010/wordml");
										// Buffered items are added first so they come before the
										// paragraph's own runs.
										AddPostParaItems(p);
										ParseParagraphItems(reader, p.Items, null, null, isMappedPictureContentControl);
										m_doc.UpdateLastItemRevision(p, p.Items);
										// The style is applied only after the items are parsed, so
										// it reaches them too.
										if (!string.IsNullOrEmpty(p.StyleName))
											(p as WParagraph).ApplyStyle(p.StyleName, false);
										
										isRunElementTextBody = false;
									}
									else if (IsNeedToApplyParaFormat)
									{
										// If the last section has no paragraph, the fallback is
										// the last paragraph of the preceding section. That
										// section must exist and hold at least one paragraph.
										IWParagraph para = null;
										if (m_doc.LastParagraph == null)
										{
                                            WSection res = m_doc.LastSection.PreviousSibling as WSection;
                                            int lastParaIndex = res.Paragraphs.Count - 1;
                                            para = res.Paragraphs[lastParaIndex];
                                        }
										else
										{
                                            para = m_doc.LastParagraph;
                                        }
										ParseParagraphItems(reader, para.Items, null, null, isMappedPictureContentControl);
										m_doc.UpdateLastItemRevision(para, para.Items);
                                        IsNeedToApplyParaFormat = false;
									}
									else
									{
                                        // Normal case: AddParagraph chooses the container from the
                                        // type of entity.
                                        IWParagraph p = AddParagraph(entity);
                                        (p as WParagraph).ParaId = reader.GetAttribute("paraId", "http://schemas.microsoft.com/office/word/2010/wordml");
                                        AddPostParaItems(p);
										ParseParagraphItems(reader, p.Items, null, null, isMappedPictureContentControl);
										m_doc.UpdateLastItemRevision(p, p.Items);
										// If a sibling follows the new paragraph and it is not an
										// alternate chunk, UpdateNestedParaItems moves this
										// paragraph's content and format into that sibling.
										if (p.NextSibling != null)
										{
											if (!(p.NextSibling is AlternateChunk))
												UpdateNestedParaItems(p as WParagraph);
										}
										if (!string.IsNullOrEmpty(p.StyleName))
											(p as WParagraph).ApplyStyle(p.StyleName, false);
									}
									break;
								case "tbl":
                                    // If a pending pPr paragraph exists and the last section has
                                    // no child entities, that section is removed before the table
                                    // is added.
                                    if (IsNeedToApplyParaFormat && m_doc.LastSection.ChildEntities.Count == 0)
                                        m_doc.LastSection.RemoveSelf();
									m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_2, (int)WordDocument.Elements.Table);
									IWTable table = AddTable(entity);
									table.TableFormat.IsAutoResized = true;
									// ParseTable can overwrite m_gridCount, for example for nested
									// tables, so it is saved here and restored afterwards.
									short gridCount = m_gridCount;
									ParseTable(reader, table as WTable, false,reader.LocalName);
									m_gridCount = gridCount;
									// A table left with no rows is removed from its owning text
									// body by index.
									if (table.Rows.Count == 0)
										(table.Owner as WTextBody).ChildEntities.RemoveAt((table as WTable).Index);

									// A table is merged into the table just before it when
									// IsNeedToMergeTables allows it.
									if (IsNeedToMergeTables(table as WTable))
									{
										(table.PreviousSibling as WTable).MergeTables(table as WTable);
									}
									break;
								case "sectPr":
									// Before the section properties are read, buffered items go
									// into a new paragraph if any of them renders. Otherwise they
									// join the last paragraph. With no last paragraph, they stay
									// buffered.
									if (IsPostParaItemsContainRenderableItem())
									{
										IWParagraph p = AddParagraph(entity);
										AddPostParaItems(p);
									}
									else if (m_doc.LastParagraph != null)
									{
										AddPostParaItems(m_doc.LastParagraph);
									}
									ParseSectionProperties(reader, m_doc.LastSection);
									break;
								case "bookmarkStart":
									m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_1, (int)WordDocument.Elements.BookmarkStart);
									ParseBookmarkStart(reader, null);
									break;
								case "bookmarkEnd":
									m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_1, (int)WordDocument.Elements.Bookmark);
									ParseBookmarkEnd(reader, entity);
									break;
								case "permStart":
									m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_2,(int)WordDocument.Elements.EditableRangeStart);
									ParseEditableRangeStart(reader, null);
									break;
								case "permEnd":
									m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_2, (int)WordDocument.Elements.EditableRangeEnd);
									ParseEditableRangeEnd(reader, entity);
									break;
								case "comment":
									m_doc.SetTriggerElement(ref m_doc.m_notSupportedElementFlag, (int)WordDocument.Elements.Comment);
									m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_1, (int)WordDocument.Elements.EmbComment);

									ParseComment(reader);
									break;
								case "commentRangeStart":
									ParseCommentRangeStart(reader, null);
									break;
								case "commentRangeEnd":
									ParseCommentRangeEnd(reader, null, null);
									break;
								// The move revision ends with its range, so a later move range
								// starts fresh.
								case "moveToRangeEnd":
								case "moveFromRangeEnd":
									ParseMoveRangeEnd(reader, entity);
									moveRevision = null;
									break;
                                case "AlternateContent":
									ParseRunValues(reader, null, null, false, true);
                                    break;
                                case "drawing":
                                    // ParseDrawing leaves the reader past the drawing, hence
                                    // needRead. The drawing waits in the buffer for the next
                                    // paragraph, and the current run format is reset so it is not
                                    // reused.
                                    Entity item = ParseDrawing(reader, null, ref shapeStreamCopy, isMappedPictureContentControl);
                                    PostParaItemsCollection.Add(item);
                                    m_currentRunFormat = null;
                                    needRead = true;
                                    break;
								case "sdt":
									ParseBlockContentControl(reader, entity);
									break;
								case "altChunk":
									m_doc.SetTriggerElement(ref m_doc.m_supportedElementFlag_1, (int)WordDocument.Elements.AltChunk);

									// AddBookmark moves the buffered bookmark markers into the
									// chunk, then clears the whole buffer, other items included.
									AlternateChunk altChunk = AddAlternateChunk(entity);
									AddBookmark(altChunk);
									ParseAlternateChunk(reader, altChunk);
									break;
								case "br":
									// A temporary paragraph serves only as a container for
									// ParseBreak. Only its last item is kept, as a buffered item.
									WParagraph paragraphBreak = new WParagraph(m_doc);
									ParseBreak(reader, paragraphBreak.Items, null);
									if (paragraphBreak.ChildEntities.Count > 0)
									{
										PostParaItemsCollection.Add(paragraphBreak.LastItem);
									}
									break;
								case "footerReference":
								case "headerReference":
									ParseHeaderFooter(reader);
									break;
								default:
									// Word 2003 XML marks bookmark and comment ranges with
									// annotation elements that carry a type attribute; types not
									// listed are ignored. Headers and footers appear as hdr and
									// ftr elements.
									if (IsWord2003ML)
									{
										string typeAttribute;
										switch (reader.LocalName)
										{
											case "annotation":
												typeAttribute = reader.GetAttribute("type", "http://schemas.microsoft.com/office/word/2003/wordml");
												switch (typeAttribute)
												{
													case "Word.Bookmark.Start":
														ParseBookmarkStart(reader, null);
														break;
													case "Word.Bookmark.End":
														ParseBookmarkEnd(reader, entity);
														break;
													case "Word.Comment.Start":
														ParseCommentRangeStart(reader, null);
														break;
													case "Word.Comment.End":
														ParseCommentRangeEnd(reader, null, null);
														break;
												}
												break;
																								
											case "hdr":
											case "ftr":
												typeAttribute = reader.GetAttribute("type", "http://schemas.microsoft.com/office/word/2003/wordml");
												ParseHeaderFooter(m_doc.LastSection.HeadersFooters, reader, typeAttribute, reader.LocalName == "hdr");
												break;
										}
									}
									break;
							}
							// Moves past the current node unless a handler has already moved the
							// reader.
							if (!needRead)
								reader.Read();
						}
						else
							reader.Read();
					}
					// A pPr paragraph that no p ever filled is removed. If the last section has no
					// paragraph, the last paragraph of the previous section is removed, and then
					// the last section itself.
					if (IsNeedToApplyParaFormat)
                    {
                        if (m_doc.LastParagraph != null)
                        {
                            m_doc.LastParagraph.RemoveSelf();
                        }
                        else
                        {
                            WSection res = m_doc.LastSection.PreviousSibling as WSection;
                            int lastParaIndex = res.Paragraphs.Count - 1;
                            res.Paragraphs[lastParaIndex].RemoveSelf();
                            m_doc.LastSection.RemoveSelf();
                        }
                        IsNeedToApplyParaFormat = false;
                    }
				}
			}
			else
				reader.Read();
		}

		/// <summary>
		/// Before the control is added, buffered items that render are placed in a paragraph and
		/// any unused pPr paragraph is discarded, so neither ends up inside the control. The
		/// section split runs only when the control sits directly in a section's body and parsing
		/// set IsSDTHasSectionBreak.
		/// </summary>
		private void ParseBlockContentControl(XmlReader reader, IEntity entity)
		{
			if (IsPostParaItemsContainRenderableItem())
			{
				IWParagraph par = AddParagraph(entity);
				AddPostParaItems(par);
			}
            if (IsNeedToApplyParaFormat)
            {
                if (m_doc.LastParagraph != null)
                {
                    m_doc.LastParagraph.RemoveSelf();
                }
                else
                {
                    WSection res = m_doc.LastSection.PreviousSibling as WSection;
                    int lastParaIndex = res.Paragraphs.Count - 1;
                    res.Paragraphs[lastParaIndex].RemoveSelf();
                    m_doc.LastSection.RemoveSelf();
                }
                IsNeedToApplyParaFormat = false;
            }
            IBlockContentControl sdTagBlock = AddStructureDocumentTagBlock(entity);
			ParseStructureDocumentTagBlock(reader, sdTagBlock as BlockContentControl);

            if (sdTagBlock.Owner != null && sdTagBlock.Owner.Owner != null && sdTagBlock.Owner.Owner is WSection && IsSDTHasSectionBreak)
            {
                SDTContentWithSectionBreakParagraph(sdTagBlock as BlockContentControl);
                IsSDTHasSectionBreak = false;
            }
		}

		/// <summary>
		/// A mapped picture control is filled from its mapping. Any other control with an
		/// XmlMapping is queued in BlockContentControls. Buffered items that render become a final
		/// paragraph inside the control.
		/// </summary>
		private void PostProcessBlockContentControl(BlockContentControl sdTagBlock)
		{
			if (sdTagBlock.ContentControlProperties.XmlMapping != null && sdTagBlock.ContentControlProperties.XmlMapping.IsMapped &&
				sdTagBlock.ContentControlProperties.Type == ContentControlType.Picture)
			{
				MapPictureContentControl(sdTagBlock);
			}
			else if (sdTagBlock.ContentControlProperties.XmlMapping != null)
			{
				BlockContentControls.Add(sdTagBlock);
			}
			if (IsPostParaItemsContainRenderableItem())
			{
				IWParagraph par = AddParagraph(sdTagBlock);
				AddPostParaItems(par);
			}
		}

		/// <summary>
		/// Bookmark and editable-range markers do not count as renderable. Returns false for an
		/// empty buffer, and true as soon as any other item is found.
		/// </summary>
		private bool IsPostParaItemsContainRenderableItem()
		{
			foreach (Entity entity in PostParaItemsCollection)
			{
				if (entity.EntityType != EntityType.BookmarkStart && entity.EntityType != EntityType.BookmarkEnd && entity.EntityType != EntityType.EditableRangeStart && entity.EntityType != EntityType.EditableRangeEnd)
					return true;
			}

			return false;
		}

		/// <summary>
		/// If the next sibling is a paragraph, each child is cloned and inserted at the same index
		/// in it, so the moved items come first in their original order. For example, items A, B
		/// and a next paragraph holding X give A', B', X. The emptied paragraph is then added to
		/// the owner's child collection again. If the next sibling is a table, only the format goes
		/// to the first paragraph of its first cell. List formatting is copied only when the target
		/// has no list level of its own.
		/// </summary>
		private void UpdateNestedParaItems(WParagraph paragraph)
		{
			WParagraph para = null;
			if (paragraph.NextSibling is WParagraph)
			{
				para = paragraph.NextSibling as WParagraph;
				for (int i = 0; i < paragraph.ChildEntities.Count; i++)
				{
					Entity entity = paragraph.ChildEntities[i].Clone();
					if (entity is BookmarkStart || entity is BookmarkEnd)
					{
						paragraph.ChildEntities.Remove(entity);
					}
					para.ChildEntities.Insert(i, entity);
				}
				paragraph.ChildEntities.Clear();
				para.OwnerTextBody.ChildEntities.Add(paragraph);
			}
			else if (paragraph.NextSibling is WTable)
			{
				WTable table = paragraph.NextSibling as WTable;
				para = table.Rows[0].Cells[0].GetTextBodyFirstPara(true);
				table.OwnerTextBody.ChildEntities.Add(paragraph);
			}
			if (para != null)
			{
				paragraph.ParagraphFormat.NestedParaFormatting(para.ParagraphFormat);
				if (para.ListFormat.CurrentListLevel == null && paragraph.ListFormat.CurrentListLevel != null)
				{
					para.ListFormat.ImportListFormat(paragraph.ListFormat);
				}
			}
		}
		/// <summary>
		/// Finds paragraphs in the control whose XmlProps keep a raw sectPr. Each one closes the
		/// current last section and starts a new section, which gets an empty clone of the control.
		/// Following children move into the clone until the next sectPr paragraph, whose items go
		/// into a fresh paragraph there. The inner loops never advance their index, so they rely on
		/// each Add taking the child out of its source collection.
		/// </summary>
		internal void SDTContentWithSectionBreakParagraph(BlockContentControl sdttagblock)
		{
			WTextBody textbody = sdttagblock.TextBody;
			for (int i = 0; i < textbody.ChildEntities.Count; i++)
			{
				if (textbody.ChildEntities[i] is WParagraph && (textbody.ChildEntities[i] as WParagraph).ParagraphFormat.XmlProps.ContainsKey("sectPr"))
				{
					WParagraph paragraph = textbody.ChildEntities[i] as WParagraph;
					// The stored sectPr markup is read again through a new reader. Its key is then
					// removed so the paragraph is not handled twice.
					XmlReader reader = UtilityMethods.CreateReader(paragraph.ParagraphFormat.XmlProps["sectPr"]);
					reader.MoveToElement();
					ParseSectionProperties(reader, m_doc.LastSection);
					m_doc.AddSection();
					paragraph.ParagraphFormat.XmlProps.Remove("sectPr");
					BlockContentControl lastsdtcontrol = sdttagblock.Clone();
					lastsdtcontrol.TextBody.ChildEntities.Clear();
					m_doc.LastSection.Body.ChildEntities.Add(lastsdtcontrol);
					for (int j = i + 1; j < textbody.ChildEntities.Count; )
					{
						if (textbody.ChildEntities[j] is WParagraph && (textbody.ChildEntities[j] as WParagraph).ParagraphFormat.XmlProps.ContainsKey("sectPr"))
						{
							lastsdtcontrol.TextBody.AddParagraph();
							for (int k = 0; k < (textbody.ChildEntities[j] as WParagraph).ChildEntities.Count; )
							{
								lastsdtcontrol.TextBody.LastParagraph.ChildEntities.Add((textbody.ChildEntities[j] as WParagraph).ChildEntities[k]);
							}
							break;
						}
						else
						{
							lastsdtcontrol.TextBody.ChildEntities.Add(textbody.ChildEntities[j]);
						}
					}
				}
				else if (textbody.ChildEntities[i] is BlockContentControl)
				{
					// Handles one level of nesting the same way, with a clone of the inner control
					// inside the clone of the outer one. If the inner control has no further
					// sectPr, the outer siblings that follow are moved instead.
					BlockContentControl childsdtcontrol = textbody.ChildEntities[i] as BlockContentControl;
					WTextBody childtextbody = childsdtcontrol.TextBody;
					for (int j = 0; j < childtextbody.ChildEntities.Count; j++)
					{
						if (childtextbody.ChildEntities[j] is WParagraph && (childtextbody.ChildEntities[j] as WParagraph).ParagraphFormat.XmlProps.ContainsKey("sectPr"))
						{
							WParagraph paragraph = childtextbody.ChildEntities[j] as WParagraph;
							XmlReader reader = UtilityMethods.CreateReader(paragraph.ParagraphFormat.XmlProps["sectPr"]);
							reader.MoveToElement();
							ParseSectionProperties(reader, m_doc.LastSection);
							m_doc.AddSection();
							paragraph.ParagraphFormat.XmlProps.Remove("sectPr");
							BlockContentControl lastsdtcontrol = sdttagblock.Clone();
							lastsdtcontrol.TextBody.ChildEntities.Clear();
							m_doc.LastSection.Body.ChildEntities.Add(lastsdtcontrol);
							BlockContentControl sdtcontrol = childsdtcontrol.Clone();
							sdtcontrol.TextBody.ChildEntities.Clear();
							lastsdtcontrol.TextBody.ChildEntities.Add(sdtcontrol);
							bool isSectionProperty = false;
							for (int k = j + 1; k < childtextbody.ChildEntities.Count; )
							{
								if (childtextbody.ChildEntities[k] is WParagraph && (childtextbody.ChildEntities[k] as WParagraph).ParagraphFormat.XmlProps.ContainsKey("sectPr"))
								{
									sdtcontrol.TextBody.AddParagraph();
									for (int l = 0; l < (childtextbody.ChildEntities[k] as WParagraph).ChildEntities.Count; )
									{
										sdtcontrol.TextBody.LastParagraph.ChildEntities.Add((childtextbody.ChildEntities[k] as WParagraph).ChildEntities[l]);
									}
									isSectionProperty = true;
									break;
								}
								else
								{
									sdtcontrol.TextBody.ChildEntities.Add(childtextbody.ChildEntities[k]);
								}
							}
							if (!isSectionProperty)
							{
								for (int k = i + 1; k < textbody.ChildEntities.Count; )
								{
									if (textbody.ChildEntities[k] is WParagraph && (textbody.ChildEntities[k] as WParagraph).ParagraphFormat.XmlProps.ContainsKey("sectPr"))
									{
										lastsdtcontrol.TextBody.AddParagraph();
										for (int l = 0; l < (textbody.ChildEntities[k] as WParagraph).ChildEntities.Count; )
										{
											lastsdtcontrol.TextBody.LastParagraph.ChildEntities.Add((textbody.ChildEntities[k] as WParagraph).ChildEntities[l]);
										}
										isSectionProperty = true;
										break;
									}
									else
									{
										lastsdtcontrol.TextBody.ChildEntities.Add(textbody.ChildEntities[k]);
									}
								}
								if (isSectionProperty)
								{
									break;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Picks the paragraph's container from the entity type. A null or any other entity falls
		/// back to the last section of the document.
		/// </summary>
		private IWParagraph AddParagraph(IEntity entity)
		{
			IWParagraph paragraph = null;
			if (entity is HeaderFooter)
			{
				paragraph = (entity as HeaderFooter).AddParagraph();
			}
			else if (entity is WFootnote)
			{
				paragraph = (entity as WFootnote).TextBody.AddParagraph();
			}
			else if (entity is WComment)
			{
				paragraph = (entity as WComment).TextBody.AddParagraph();
			}
			else if (entity is BlockContentControl)
			{
				paragraph = (entity as BlockContentControl).TextBody.AddParagraph();
			}
			else if (entity is WTextBody)
			{
				paragraph = (entity as WTextBody).AddParagraph();
			}
			else
			{
				paragraph = m_doc.LastSection.AddParagraph();
			}
			return paragraph;
		}

		/// <summary>
		/// Moves buffered items into the paragraph in order and clears the buffer. A pending
		/// comment mark is added after them, then cleared.
		/// </summary>
		private void AddPostParaItems(IWParagraph paragraph)
		{
			if (PostParaItemsCollection.Count > 0)
			{
				foreach (Entity entity in PostParaItemsCollection)
				{
					paragraph.Items.Add(entity);
				}
				PostParaItemsCollection.Clear();
			}
			if (m_postCommMark != null)
			{
				paragraph.Items.Add(m_postCommMark);
				m_postCommMark = null;
			}
		}

		/// <summary>
		/// Only bookmark markers reach the chunk, but clearing the buffer drops every other
		/// buffered item as well.
		/// </summary>
		private void AddBookmark(AlternateChunk altchunk)
		{
			if (PostParaItemsCollection.Count > 0)
			{
				foreach (Entity entity in PostParaItemsCollection)
				{
					if (entity.EntityType == EntityType.BookmarkStart || entity.EntityType == EntityType.BookmarkEnd)
					{
						altchunk.AltChunkBookmarks.Add(entity);
					}
				}
				PostParaItemsCollection.Clear();
			}
		}

		#endregion
	}
}
