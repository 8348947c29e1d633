/*
 * A package folder holding its parts keyed by file name and its relationship parts keyed by full
 * path. Clone builds a new container with every part and relationships part cloned one by one
 * under the same keys.
 */
using System.Collections.Generic;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>A folder of a package: its files by file name and its relationship parts by full path.</summary>
    internal class PartContainer
    {
        internal string Name { get; set; }
        internal Dictionary<string, Part> XmlParts { get; } = new Dictionary<string, Part>();
        internal Dictionary<string, Relations> Relations { get; } = new Dictionary<string, Relations>();

        internal PartContainer(string name)
        {
            Name = name;
        }

        internal PartContainer Clone()
        {
            PartContainer container = new PartContainer(Name);
            foreach (KeyValuePair<string, Part> part in XmlParts)
                container.XmlParts.Add(part.Key, part.Value.Clone());
            foreach (KeyValuePair<string, Relations> relation in Relations)
                container.Relations.Add(relation.Key, (Relations)relation.Value.Clone());
            return container;
        }
    }
}
