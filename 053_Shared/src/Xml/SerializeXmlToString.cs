/*
 * Serializes an object to an XML string by running XmlSerializer through an XmlWriter into a
 * StringWriter, with no XML declaration, no namespace declarations and optional indentation.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Shared.Xml
{
    /// <summary>
    /// Writes an object as XML with XmlSerializer (its Xml* attributes apply), without the XML
    /// declaration and namespace declarations.
    /// </summary>
    public static class SerializeXmlToString
    {
        public static string ToString<T>(T value, bool isIndented = true)
        {
            // Uses the runtime type, so a derived object is written with its own members rather
            // than only those of T; a null value throws here.
            var serializer = new XmlSerializer(value.GetType());
            var namespaces = new XmlSerializerNamespaces();
            // One empty prefix mapped to the empty namespace stops the serializer from adding its
            // default xmlns:xsi and xmlns:xsd declarations.
            namespaces.Add(string.Empty, string.Empty);
            var settings = new XmlWriterSettings
            {
                OmitXmlDeclaration = true,
                Indent = isIndented,
                Encoding = Encoding.UTF8,
            };

            using (var text = new StringWriter())
            {
                using (var writer = XmlWriter.Create(text, settings))
                {
                    serializer.Serialize(writer, value, namespaces);
                }
                // Read only after the writer is disposed, since disposing flushes any XML it still
                // buffers into the StringWriter.
                return text.ToString();
            }
        }
    }
}
