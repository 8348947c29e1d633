/*
 * A named package part that holds its data as a stream. It can look up an attribute on its XML
 * root and clone itself with a cloned stream; Relations derives from it and overrides the clone to
 * keep its type.
 */
using System.IO;
using System.Xml;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>One file of a package, kept as a stream.</summary>
    internal class Part
    {
        internal string Name { get; set; }
        internal Stream DataStream { get; set; }

        internal Part(string name, Stream dataStream)
        {
            Name = name;
            DataStream = dataStream;
        }

        /// <summary>Returns the root element's attribute with the given local name, or null.</summary>
        internal XmlAttribute GetXMLAttribute(string localName)
        {
            // A missing or empty stream gives null without any attempt to parse XML.
            if (DataStream == null || DataStream.Length == 0)
                return null;
            XmlDocument document = new XmlDocument();
            // The reader is built over the result of CloneStream rather than over DataStream
            // itself.
            using (XmlReader reader = UtilityMethods.CreateReader(UtilityMethods.CloneStream(DataStream)))
                document.Load(reader);
            if (document.DocumentElement == null)
                return null;
            foreach (XmlAttribute attribute in document.DocumentElement.Attributes)
            {
                // Matching is by local name only, so prefixed and unprefixed attributes with that
                // name both match; the first one in document order wins.
                if (attribute.LocalName == localName)
                    return attribute;
            }
            return null;
        }

        internal virtual Part Clone()
        {
            return new Part(Name, UtilityMethods.CloneStream(DataStream));
        }
    }
}
