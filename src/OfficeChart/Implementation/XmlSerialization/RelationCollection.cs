using System.Collections.Generic;
using System.Xml.Linq;

namespace Syncfusion.OfficeChart.Implementation.XmlSerialization
{
    /// <summary>Relationships of one part by id.</summary>
    internal class RelationCollection : Dictionary<string, Relation>
    {
        /// <summary>Reads a .rels part.</summary>
        internal static RelationCollection Parse(XElement relationships)
        {
            RelationCollection relations = new RelationCollection();
            if (relationships != null)
                foreach (XElement relation in relationships.Elements())
                    relations[(string)relation.Attribute("Id")] = new Relation((string)relation.Attribute("Target"), (string)relation.Attribute("Type"));
            return relations;
        }

        /// <summary>Target of the first relationship whose type ends with the given name, such as "/sharedStrings".</summary>
        internal string FindTarget(string typeEnd)
        {
            foreach (Relation relation in Values)
                if (relation.Type != null && relation.Type.EndsWith(typeEnd))
                    return relation.Target;
            return null;
        }
    }
}
