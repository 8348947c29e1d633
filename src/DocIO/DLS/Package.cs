using System.Collections.Generic;
using System.IO;
using Syncfusion.Compression.Zip;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>An Open Packaging Conventions package read from a zip archive; the root folder has the name "".</summary>
    internal class Package : PartContainer
    {
        private readonly Dictionary<string, PartContainer> m_containers = new Dictionary<string, PartContainer>();

        internal Package() : base(string.Empty)
        {
            m_containers.Add(string.Empty, this);
        }

        /// <summary>Reads the package; a stream that is not a zip archive throws ZipException.</summary>
        internal void Load(Stream stream)
        {
            ZipArchive archive = new ZipArchive();
            archive.Open(stream);
            foreach (KeyValuePair<string, MemoryStream> item in archive.Items)
            {
                string path = item.Key.Replace('\\', '/').TrimStart('/');
                int slash = path.LastIndexOf('/');
                string folder = path.Substring(0, slash + 1), file = path.Substring(slash + 1);
                if (folder.EndsWith("_rels/"))
                    GetContainer(folder.Substring(0, folder.Length - 6)).Relations[path] = new Relations(path, item.Value);
                else
                    GetContainer(folder).XmlParts[file] = new Part(file, item.Value);
            }
        }

        /// <summary>Returns the folder with that name ("word/", "word/theme/" ...), or the root folder when there is none.</summary>
        internal PartContainer FindPartContainer(string name)
        {
            PartContainer container;
            return m_containers.TryGetValue(name, out container) ? container : this;
        }

        private PartContainer GetContainer(string name)
        {
            PartContainer container;
            if (!m_containers.TryGetValue(name, out container))
            {
                container = new PartContainer(name);
                m_containers.Add(name, container);
            }
            return container;
        }
    }
}
