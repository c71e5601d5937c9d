/*
 * Models widget settings as XML and converts with XmlSerializer: FromXml reads a UTF-8 encoded
 * string into an instance, and ToString(bool) writes one back with no XML declaration or namespace
 * attributes. Properties marked XmlAttribute become root attributes, while Content, each filter
 * pair and the three nested queries become child elements.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Dorlavex.QueryModels;

namespace Dorlavex.Master.Models
{
    public class WidgetXml
    {
        public string Content { get; set; }
        [XmlAttribute]
        public string EntityType { get; set; }
        /// <summary>
        /// XmlElement on a list writes each pair as its own Filters element, with no wrapper around
        /// them.
        /// </summary>
        [XmlElement]
        public List<KeyValuePair<string, string>> Filters { get; set; }
        [XmlAttribute]
        public int LinkToDashboard { get; set; }
        public NestedQuery Query1 { get; set; }
        public NestedQuery Query2 { get; set; }
        public NestedQuery Query3 { get; set; }
        [XmlAttribute]
        public string RunAs { get; set; }
        [XmlAttribute]
        public bool ShowUrl { get; set; }
        [XmlAttribute]
        public string SortBy { get; set; }
        [XmlAttribute]
        public string Url { get; set; }

        public class NestedQuery
        {
            [XmlAttribute]
            public int DatabaseID { get; set; }
            [XmlAttribute]
            public bool HideIfEmpty { get; set; }
            public QueryXml Query { get; set; }
        }

        /// <summary>
        /// This nested struct hides the framework KeyValuePair inside WidgetXml, and its settable
        /// Key and Value let XmlSerializer fill pairs back in.
        /// </summary>
        public struct KeyValuePair<K, V>
        {
            public KeyValuePair(K key, V value)
            {
                Key = key;
                Value = value;
            }
            public K Key { get; set; }
            public V Value { get; set; }
        }

        public static WidgetXml FromXml(string xml)
        {
            // Null or empty input gives a new instance with default values instead of a parse.
            if (string.IsNullOrEmpty(xml))
            {
                return new WidgetXml();
            }

            using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                var s = new XmlSerializer(typeof(WidgetXml));
                return (WidgetXml)s.Deserialize(memoryStream);
            }
        }

        public string ToString(bool isIndented)
        {
            using (var memoryStream = new MemoryStream())
            {
                using (TextWriter streamWriter = new StreamWriter(memoryStream))
                {
                    var ns = new XmlSerializerNamespaces();
                    // An empty prefix and namespace stop the serializer from adding its default
                    // xsi and xsd declarations.
                    ns.Add(string.Empty, string.Empty);

                    using (XmlWriter xmlWriter = XmlWriter.Create(streamWriter, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = isIndented }))
                    {
                        var xmlSerializer = new XmlSerializer(typeof(WidgetXml));
                        xmlSerializer.Serialize(xmlWriter, this, ns);
                        // StreamWriter defaults to UTF-8 without a byte-order mark, so decoding
                        // the buffer gives the bare XML text.
                        return Encoding.UTF8.GetString(memoryStream.ToArray());
                    }
                }
            }
        }
    }
}
