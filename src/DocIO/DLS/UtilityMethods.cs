using System.IO;
using System.Xml;

namespace Syncfusion.DocIO.DLS
{
    internal static class UtilityMethods
    {
        /// <summary>Creates a reader over the whole stream (from its start), placed on the root element.</summary>
        internal static XmlReader CreateReader(Stream stream)
        {
            stream.Position = 0;
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = true;
            settings.IgnoreProcessingInstructions = true;
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            XmlReader reader = XmlReader.Create(stream, settings);
            reader.MoveToContent();
            return reader;
        }

        /// <summary>Copies the whole stream into a new memory stream placed at its start; the source position is kept.</summary>
        internal static Stream CloneStream(Stream stream)
        {
            if (stream == null)
                return null;
            MemoryStream clone = new MemoryStream((int)stream.Length);
            long position = stream.Position;
            stream.Position = 0;
            stream.CopyTo(clone);
            stream.Position = position;
            clone.Position = 0;
            return clone;
        }
    }
}
