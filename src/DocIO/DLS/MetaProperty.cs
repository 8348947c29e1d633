/*
 * Builds the list of document library fields declared by a content type schema, each with its
 * value. It first collects the element children of every documentManagement element into a map
 * from name to text. It then walks the schema's XML Schema element declarations, keeps those that
 * have both a name and a display name, and looks up each one's value by name.
 */
using System.Collections.Generic;
using System.Xml;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>A document library property (SharePoint metadata): its schema entry and its value.</summary>
    internal class MetaProperty
    {
        /// <summary>
        /// This is the namespace of the displayName attribute read from the schema element
        /// declarations.
        /// </summary>
        private const string MetaAttributes = "http://schemas.microsoft.com/office/2006/metadata/properties/metaAttributes";

        internal string Name { get; set; }
        internal string DisplayName { get; set; }
        internal string Value { get; set; }

        /// <summary>The fields the content type schema declares, with their values from the documentManagement element.</summary>
        internal List<MetaProperty> ParseMetaProperty(XmlElement schema, XmlDocument documentManagement)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            // Fields are matched by local name only, ignoring namespace, and a later field with
            // the same name overwrites an earlier one.
            foreach (XmlNode dm in documentManagement.GetElementsByTagName("documentManagement"))
                foreach (XmlNode field in dm.ChildNodes)
                    if (field.NodeType == XmlNodeType.Element) values[field.LocalName] = field.InnerText;
            List<MetaProperty> list = new List<MetaProperty>();
            foreach (XmlNode n in schema.GetElementsByTagName("element", "http://www.w3.org/2001/XMLSchema"))
            {
                XmlElement e = (XmlElement)n;
                string display = e.GetAttribute("displayName", MetaAttributes);
                // A declaration that lacks either a display name or a name is skipped.
                if (string.IsNullOrEmpty(display) || string.IsNullOrEmpty(e.GetAttribute("name"))) continue;
                MetaProperty p = new MetaProperty { Name = e.GetAttribute("name"), DisplayName = display };
                // A declared field with no value in documentManagement keeps a null Value, not an
                // empty string.
                p.Value = values.TryGetValue(p.Name, out string v) ? v : null;
                list.Add(p);
            }
            return list;
        }
    }
}
