/*
 * Keeps the ordered child items of a body that holds paragraphs, tables and block content
 * controls. It can find the last paragraph and add a new one. GetAllParagraphs walks into tables,
 * row by row and cell by cell, and into content controls, so a caller gets every paragraph in
 * reading order. Cloning copies the items into a fresh collection owned by the clone.
 */
using System.Collections.Generic;
using Syncfusion.Layouting;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>A sequence of paragraphs, tables and block content controls (section body, cell, header ...).</summary>
    internal class WTextBody : Entity, IWidgetContainer
    {
        private EntityCollection m_items;
        private List<AlternateChunk> m_altChunks;

        internal WTextBody(WordDocument doc, Entity owner) : base(doc, owner)
        {
            m_items = new EntityCollection(doc, this);
        }

        public override EntityType EntityType => EntityType.TextBody;
        internal EntityCollection ChildEntities => m_items;
        internal int Count => m_items.Count;
        /// <summary>
        /// Builds a new wrapper over the item collection on each call, so callers should not keep
        /// it around or compare instances.
        /// </summary>
        internal WParagraphCollection Paragraphs => new WParagraphCollection(m_items);
        internal List<AlternateChunk> AlternateChunkCollection => m_altChunks ?? (m_altChunks = new List<AlternateChunk>());

        internal WParagraph LastParagraph
        {
            get
            {
                // Scans from the end and skips tables and content controls; returns null when the
                // body has no paragraph at all.
                for (int i = m_items.Count - 1; i >= 0; i--)
                    if (m_items[i] is WParagraph p) return p;
                return null;
            }
        }

        internal IWParagraph AddParagraph()
        {
            WParagraph p = new WParagraph(Document);
            m_items.Add(p);
            return p;
        }

        /// <summary>The paragraphs of the body, those of its tables and content controls included, in order.</summary>
        internal IEnumerable<WParagraph> GetAllParagraphs()
        {
            // Depth first: a table yields its paragraphs before the items that follow it, and item
            // types other than paragraphs, tables and block content controls are skipped.
            foreach (Entity e in m_items)
            {
                if (e is WParagraph p) yield return p;
                else if (e is WTable t)
                {
                    foreach (WTableRow row in t.Rows)
                        foreach (WTableCell cell in row.Cells)
                            foreach (WParagraph q in cell.GetAllParagraphs()) yield return q;
                }
                else if (e is BlockContentControl b)
                    foreach (WParagraph q in b.TextBody.GetAllParagraphs()) yield return q;
            }
        }

        /// <summary>True when the body belongs to a text box or shape that sits in a framed paragraph.</summary>
        internal bool IsInFrame() => (Owner as ParagraphItem)?.GetOwnerParagraphValue()?.ParagraphFormat.IsInFrame() == true;

        protected override Entity CloneImpl()
        {
            WTextBody body = (WTextBody)base.CloneImpl();
            // Gives the clone its own collection, owned by the clone, in place of the source
            // collection reference that the base clone carried over.
            body.m_items = new EntityCollection(Document, body);
            body.m_items.CloneFrom(m_items);
            // Alternate chunks are not carried into the clone; the property creates an empty list
            // the next time it is read.
            body.m_altChunks = null;
            return body;
        }
    }
}
