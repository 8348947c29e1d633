using System;
using System.Xml;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>Binding of a content control to a node of a custom XML part (dataBinding).</summary>
    internal class XmlMapping
    {
        internal XmlMapping(object owner) { Owner = owner; }

        /// <summary>The content control that is bound.</summary>
        internal object Owner { get; set; }
        internal string XPath { get; set; }
        /// <summary>Id of the custom XML part the XPath applies to.</summary>
        internal string StoreItemID { get; set; }
        /// <summary>Prefix declarations of the XPath, e.g. "xmlns:ns0='urn:a'".</summary>
        internal string PrefixMapping { get; set; }
        internal bool IsMapped { get; set; }
        /// <summary>The binding was written in the Word 2010/2013 namespace.</summary>
        internal bool IsSupportWordML { get; set; }
        /// <summary>The mapped value is a WordprocessingML package, not plain text.</summary>
        internal bool IsWordML { get; set; }

        /// <summary>A namespace manager that knows the prefixes of the mapping.</summary>
        internal XmlNamespaceManager GetXmlNamespaceManager(XmlDocument doc, string prefixMapping)
        {
            XmlNamespaceManager manager = new XmlNamespaceManager(doc.NameTable);
            if (string.IsNullOrEmpty(prefixMapping)) return manager;
            foreach (string decl in prefixMapping.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = decl.IndexOf('=');
                if (!decl.StartsWith("xmlns:") || eq < 0) continue;
                manager.AddNamespace(decl.Substring(6, eq - 6), decl.Substring(eq + 1).Trim('\'', '"'));
            }
            return manager;
        }

        internal string GetOrUpdateMappedValue(WordDocument doc, Entity control, XmlElement rootElement, string newValue,
            ref bool isWordML, ref bool isMappedNodeExists, ref bool isDocProperty)
            => GetOrUpdateMappedValue(doc, control, rootElement, newValue, false, ref isWordML, ref isMappedNodeExists, ref isDocProperty);

        /// <summary>The text of the bound node, which takes newValue first when that is given. Bindings to the
        /// document's core or cover page properties are only flagged; their node is not in rootElement.</summary>
        internal string GetOrUpdateMappedValue(WordDocument doc, Entity control, XmlElement rootElement, string newValue, bool isCustomXmlItem,
            ref bool isWordML, ref bool isMappedNodeExists, ref bool isDocProperty)
        {
            isMappedNodeExists = false;
            string path = XPath ?? string.Empty, lower = path.ToLowerInvariant();
            isDocProperty = lower.Contains("coreproperties") || lower.Contains("coverpageproperties");
            if (isDocProperty || rootElement == null || path.Length == 0) return string.Empty;
            XmlDocument xml = rootElement.OwnerDocument;
            XmlNode node;
            try
            {
                node = xml.SelectSingleNode(path, GetXmlNamespaceManager(xml, PrefixMapping));
            }
            catch (XmlException) { return string.Empty; }
            catch (System.Xml.XPath.XPathException) { return string.Empty; }
            if (node == null) return string.Empty;
            isMappedNodeExists = true;
            if (newValue != null) node.InnerText = newValue;
            string value = node.InnerText;
            isWordML = IsWordML = value.Contains("<pkg:package") || value.Contains("<w:document");
            return value;
        }

        internal XmlMapping Clone(object owner)
        {
            XmlMapping m = (XmlMapping)MemberwiseClone();
            m.Owner = owner;
            return m;
        }
    }
}
