using System.IO;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Dorlavex.Extensions
{
    public static class XmlExtensions
    {
        /// <summary>
        /// Gets the attribute value.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="name">The name.</param>
        public static string AttributeValue(this XElement element, string name)
        {
            // Returns null when the attribute is missing, so callers can tell missing apart from
            // empty.
            return element.Attribute(name) == null ? null : element.Attribute(name).Value;
        }

        /// <summary>
        /// Sets the attribute value.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public static void AttributeValue(this XElement element, string name, object value)
        {
            // Passing null as value removes the attribute.
            element.SetAttributeValue(name, value);
        }

        /// <summary>
        /// Generics the xdocument extension that converts xelement into a class
        /// </summary>
        /// <param name="xElement">The x element.</param>
        public static T FromXElement<T>(this XElement xElement)
        {
            // Builds a new XmlSerializer for T on every call; the element must match T's root
            // element name or Deserialize throws.
            var xmlSerializer = new XmlSerializer(typeof(T));
            // The XML is encoded as UTF-8 so every character survives before it is parsed.
            using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(xElement.ToString())))
            {
                return (T)xmlSerializer.Deserialize(memoryStream);
            }
        }

        /// <summary>
        /// Determines whether the specified element has attribute.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="name">The name.</param>
        public static bool HasAttribute(this XElement element, string name)
        {
            return element.Attribute(name) != null;
        }

        /// <summary>
        /// Generics to the xelement extension that converts the specified object into a XElement
        /// </summary>
        /// <param name="obj">The specified object.</param>
        public static XElement ToXElement<T>(this object obj)
        {
            using (var memoryStream = new MemoryStream())
            {
                using (TextWriter streamWriter = new StreamWriter(memoryStream))
                {
                    var xmlSerializerNamespaces = new XmlSerializerNamespaces();
                    var xmlSerializer = new XmlSerializer(typeof(T));
                    xmlSerializer.Serialize(streamWriter, obj, xmlSerializerNamespaces);
                    // The stream is read while the writer is still open; the bytes are decoded as
                    // UTF-8 to match the writer's encoding.
                    return XElement.Parse(Encoding.UTF8.GetString(memoryStream.ToArray()));
                }
            }
        }
    }
}
