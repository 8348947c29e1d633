/*
 * Base node of the document tree: each entity keeps its document, its owner and the collection and
 * slot it sits in, and sibling navigation and revision checks are read from those. Index and
 * sibling lookups read m_coll and m_index directly, so they are right only while m_index matches
 * the entity's position in m_coll. Clone detaches the copy from its owner, collection and layout.
 */
using System.Collections.Generic;
using Syncfusion.Layouting;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>Base of every node of the document tree.</summary>
    internal abstract class Entity : IEntity, IWidget
    {
        internal ILayoutInfo m_layoutInfo;
        internal List<Revision> m_revisions;
        internal WordDocument m_doc;
        internal Entity m_owner;
        internal EntityCollection m_coll;
        /// <summary>
        /// -1 stands for not being in a collection.
        /// </summary>
        internal int m_index = -1;

        protected Entity(WordDocument doc, Entity owner)
        {
            m_doc = doc;
            m_owner = owner;
        }

        public WordDocument Document => m_doc;
        public Entity Owner => m_owner;
        public abstract EntityType EntityType { get; }

        /// <summary>The layout info the layouter set for this entity.</summary>
        public ILayoutInfo LayoutInfo => m_layoutInfo;

        public void InitLayoutInfo() { m_layoutInfo = null; }

        /// <summary>
        /// Gives -1 whenever no collection is set, whatever m_index holds.
        /// </summary>
        internal int Index => m_coll != null ? m_index : -1;

        /// <summary>
        /// Null at the end of the collection or when the entity is detached.
        /// </summary>
        public IEntity NextSibling => m_coll != null && m_index + 1 < m_coll.Count ? m_coll[m_index + 1] : null;

        public IEntity PreviousSibling => m_coll != null && m_index > 0 ? m_coll[m_index - 1] : null;

        /// <summary>
        /// The list is created on first access; HasRevision reads the field and never allocates it.
        /// </summary>
        internal List<Revision> RevisionsInternal => m_revisions ?? (m_revisions = new List<Revision>());

        /// <summary>
        /// A move-to counts as an insertion, just as a move-from counts as a deletion below.
        /// </summary>
        internal virtual bool IsInsertRevision => HasRevision(RevisionType.Insertions) || HasRevision(RevisionType.MoveTo);

        internal virtual bool IsDeleteRevision => HasRevision(RevisionType.Deletions) || HasRevision(RevisionType.MoveFrom);

        private bool HasRevision(RevisionType type)
        {
            if (m_revisions != null)
                foreach (Revision r in m_revisions)
                    if (r.RevisionType == type) return true;
            return false;
        }

        internal void SetOwner(Entity owner) { m_owner = owner; }

        internal void RemoveSelf()
        {
            if (m_coll != null) m_coll.Remove(this);
        }

        internal Entity Clone()
        {
            Entity e = CloneImpl();
            // The copy starts detached and without layout info; its revision list is a new list
            // holding the same Revision objects, so adding to one list leaves the other as it was.
            e.m_owner = null;
            e.m_coll = null;
            e.m_index = -1;
            e.m_layoutInfo = null;
            if (m_revisions != null) e.m_revisions = new List<Revision>(m_revisions);
            return e;
        }

        /// <summary>Copies the entity; overrides deep-copy what they own.</summary>
        protected virtual Entity CloneImpl() => (Entity)MemberwiseClone();

        /// <summary>The nearest text body that holds the entity.</summary>
        internal WTextBody GetOwnerTextBody(Entity entity)
        {
            // The search starts at the owner, so an entity that is itself a WTextBody yields its
            // enclosing body, not itself.
            Entity e = entity?.m_owner;
            while (e != null && !(e is WTextBody)) e = e.m_owner;
            return e as WTextBody;
        }

        /// <summary>The section that holds the entity, or null.</summary>
        internal Entity GetOwnerSection(Entity entity)
        {
            // Unlike GetOwnerTextBody this starts at the entity itself, so a WSection returns
            // itself.
            Entity e = entity;
            while (e != null && !(e is WSection)) e = e.m_owner;
            return e;
        }

        /// <summary>True for a picture, shape, text box or chart that is not inline; with
        /// isTextWrapAround, only those that text wraps around.</summary>
        internal bool IsFloatingItem(bool isTextWrapAround)
        {
            // Only paragraph items can float; anything else returns false.
            if (!(this is ParagraphItem item)) return false;
            TextWrappingStyle style = item.GetTextWrappingStyle();
            if (style == TextWrappingStyle.Inline) return false;
            // Without isTextWrapAround every non-inline item counts; with it, in-front-of-text and
            // behind-text items are left out.
            return !isTextWrapAround || style != TextWrappingStyle.InFrontOfText && style != TextWrappingStyle.Behind;
        }
    }
}
