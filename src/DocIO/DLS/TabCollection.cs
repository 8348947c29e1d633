/*
 * Holds the tab stops of a paragraph format in position order. AddTab inserts each new stop at its
 * sorted place, and ImportContainer re-adds another collection's stops one by one.
 */
using System.Collections.Generic;
using Syncfusion.Layouting;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>Tab stops of a paragraph format, kept sorted by position.</summary>
    internal class TabCollection
    {
        private readonly List<Tab> m_tabs = new List<Tab>();

        internal TabCollection(object owner) { OwnerBase = owner; }

        internal object OwnerBase { get; }
        internal int Count => m_tabs.Count;
        internal Tab this[int index] => m_tabs[index];

        internal Tab AddTab(float position, TabJustification justification, TabLeader leader)
        {
            Tab tab = new Tab(position, justification, leader);
            // The scan moves past stops at an equal position, so duplicates keep insertion order;
            // for example, stops at 36 and 72 plus a new 36 give 36, the new 36, then 72.
            int i = 0;
            while (i < m_tabs.Count && m_tabs[i].Position <= position) i++;
            m_tabs.Insert(i, tab);
            return tab;
        }



        internal void ImportContainer(TabCollection source)
        {
            foreach (Tab t in source.m_tabs)
                AddTab(t.Position, t.Justification, t.TabLeader).DeletePosition = t.DeletePosition;
        }
    }
}
