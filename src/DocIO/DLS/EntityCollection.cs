/*
 * Keeps an ordered list of child entities for one owner, and keeps each child's collection
 * reference (m_coll), cached position (m_index), owner and document in step with that list. Insert
 * is the one path by which entities join: it detaches the entity from any collection it is in,
 * places it, renumbers from that point and then calls OnInserted. Remove, RemoveAt and Clear
 * detach entities by resetting those fields. IndexOf reads the cached position rather than
 * searching, so positions must be renumbered after every change to the list.
 */
using System.Collections;
using System.Collections.Generic;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>Ordered children of an entity; adding an entity takes it out of its former collection.</summary>
    internal class EntityCollection : IEnumerable<Entity>
    {
        private readonly List<Entity> m_items = new List<Entity>();
        private readonly Entity m_owner;
        private readonly WordDocument m_doc;

        internal EntityCollection(WordDocument doc, Entity owner)
        {
            m_doc = doc;
            m_owner = owner;
        }

        internal Entity Owner => m_owner;
        internal Entity OwnerBase => m_owner;
        internal WordDocument Document => m_doc;
        internal int Count => m_items.Count;
        internal List<Entity> InnerList => m_items;
        internal Entity this[int index] => m_items[index];
        internal Entity FirstItem => m_items.Count > 0 ? m_items[0] : null;
        internal Entity LastItem => m_items.Count > 0 ? m_items[m_items.Count - 1] : null;

        /// <summary>
        /// Appends through Insert, so an entity already in this collection moves to the end. With
        /// five items and the entity at 2, it ends at index 4, which is returned.
        /// </summary>
        internal int Add(IEntity entity)
        {
            Insert(m_items.Count, entity);
            return m_items.Count - 1;
        }

        internal void Insert(int index, IEntity entity)
        {
            Entity e = (Entity)entity;
            if (e.m_coll != null)
            {
                // Taking the entity out first shifts later items down, so a target past its old
                // position drops by one. Moving B to index 3 in [A,B,C,D] gives [A,C,B,D].
                if (e.m_coll == this && e.m_index < index) index--;
                e.m_coll.Remove(e);
            }
            // An index past the end appends.
            if (index > m_items.Count) index = m_items.Count;
            m_items.Insert(index, e);
            e.m_coll = this;
            e.SetOwner(m_owner);
            // An entity already tied to a document keeps that document.
            if (m_doc != null && e.m_doc == null) e.m_doc = m_doc;
            Renumber(index);
            OnInserted(e);
        }

        /// <summary>Called after an entity joined the collection.</summary>
        protected virtual void OnInserted(Entity entity) { }

        internal void Remove(IEntity entity)
        {
            Entity e = (Entity)entity;
            // Uses the cached position when the entity is in this collection and a linear search
            // otherwise. An entity that isn't found is ignored.
            int i = e.m_coll == this ? e.m_index : m_items.IndexOf(e);
            if (i >= 0) RemoveAt(i);
        }

        internal void RemoveAt(int index)
        {
            Entity e = m_items[index];
            m_items.RemoveAt(index);
            e.m_coll = null;
            e.m_index = -1;
            e.SetOwner(null);
            Renumber(index);
        }

        internal void Clear()
        {
            // Positions are reset here without renumbering, since the list is emptied right after.
            foreach (Entity e in m_items)
            {
                e.m_coll = null;
                e.m_index = -1;
                e.SetOwner(null);
            }
            m_items.Clear();
        }

        internal int IndexOf(IEntity entity)
        {
            Entity e = entity as Entity;
            return e != null && e.m_coll == this ? e.m_index : m_items.IndexOf(e);
        }

        internal bool Contains(IEntity entity) => IndexOf(entity) >= 0;

        private void Renumber(int from)
        {
            // Only entries owned by this collection get their position rewritten.
            for (int i = from; i < m_items.Count; i++)
                if (m_items[i].m_coll == this) m_items[i].m_index = i;
        }

        /// <summary>Fills this (empty) collection with clones of the source items.</summary>
        internal void CloneFrom(EntityCollection source)
        {
            foreach (Entity e in source.m_items) Add(e.Clone());
        }

        /// <summary>Registers the revisions of the body's paragraphs and items (e.g. of a cloned body) with the document.</summary>
        internal void UpdateTrackRevision(WTextBody body)
        {
            // Without a document there is no revision list to register with.
            if (m_doc == null) return;
            foreach (WParagraph p in body.GetAllParagraphs())
            {
                Track(p.BreakCharacterFormat.Revisions, p);
                foreach (Entity e in p.Items)
                    if (e.m_revisions != null) Track(e.m_revisions, e);
            }
        }

        private void Track(List<Revision> revisions, object item)
        {
            // Both lists are checked first, so repeated calls add no duplicates.
            foreach (Revision r in revisions)
            {
                if (!m_doc.Revisions.Contains(r)) m_doc.Revisions.Add(r);
                if (!r.Range.Contains(item)) r.Range.Add(item);
            }
        }

        public IEnumerator<Entity> GetEnumerator() => m_items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => m_items.GetEnumerator();
    }
}
