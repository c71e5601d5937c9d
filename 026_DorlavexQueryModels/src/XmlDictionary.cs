/*
 * A Dictionary that writes itself to XML as a sequence of Entry elements with Key and Value
 * children. Its indexer returns the default value for a missing key instead of throwing.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Dorlavex.QueryModels
{
    public class XmlDictionary<T, V> : Dictionary<T, V>, IXmlSerializable
    {
        /// <summary>
        /// The new indexer hides the base one only when the object is typed as XmlDictionary;
        /// through Dictionary or IDictionary, a missing key still throws KeyNotFoundException.
        /// </summary>
        public new V this[T key]
        {
            get
            {
                TryGetValue(key, out V value);
                return value;
            }
            set
            {
                base[key] = value;
            }
        }

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // Clearing first makes reading replace any existing entries rather than merge with
            // them.
            Clear();
            var serializer = new XmlSerializer(typeof(Entry));
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }
            // The wrapper element must be named Options, so the type reads correctly only under
            // that element name.
            reader.ReadStartElement("Options");
            while (reader.Name == "Entry")
            {
                var entry = (Entry)serializer.Deserialize(reader);
                // Add throws on a duplicate key, so XML with repeated keys fails to read.
                Add(entry.Key, entry.Value);
            }
            reader.ReadEndElement();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            var xmlNamespaces = new XmlSerializerNamespaces();
            // Mapping an empty prefix to an empty namespace stops each serialised Entry from
            // carrying xmlns declarations.
            xmlNamespaces.Add("", "");

            XmlSerializer serializer = new XmlSerializer(typeof(Entry));
            foreach (var item in this)
            {
                serializer.Serialize(writer, new Entry(item.Key, item.Value), xmlNamespaces);
            }
        }

        [XmlType("Entry")]
        public struct Entry
        {
            public Entry(T key, V value) : this()
            {
                Key = key;
                Value = value;
            }

            [XmlElement("Key")]
            public T Key { get; set; }

            [XmlElement("Value")]
            public V Value { get; set; }
        }
    }
}
