/*
 * Removes bookkeeping elements from a sync configuration XML and returns the result as a new
 * stream positioned at its start.
 */
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Dorlavex.Master.Contexts.SyncSource.Storage
{
    public class SyncConfigFileSanitiser: ISyncConfigFileSanitiser
    {
        private static System.Collections.Generic.IEnumerable<string> FieldsToSanitise { get; } =
            new[] { "MD5Hash", "Children", "LastUsedChildID", "LastPartsCount" };

        public Stream Sanitise(Stream inputStream)
        {
            // DTDs are refused and no resolver is set, so the document cannot pull in external
            // content while it loads; whitespace-only text nodes are dropped.
            var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null, IgnoreWhitespace = true };
            var xmlDocument = XDocument.Load(XmlReader.Create(inputStream, readerSettings));

            // Matching elements are removed at any depth below the root. The match uses the full
            // name, which includes any namespace, so a namespaced element with the same local name
            // is kept.
            xmlDocument.Root.Descendants().Where(e => FieldsToSanitise.Contains(e.Name.ToString())).Remove();
            var memoryStream = new MemoryStream();
            xmlDocument.Save(memoryStream);
            // The stream is rewound so the caller can hash and upload it from the start.
            memoryStream.Position = 0;

            return memoryStream;
        }
    }
}
