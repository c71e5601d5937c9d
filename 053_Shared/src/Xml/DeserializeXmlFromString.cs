using System.IO;
using System.Xml.Serialization;

namespace Shared.Xml
{
    /// <summary>
    /// Reads an object back from the XML that SerializeXmlToString writes.
    /// </summary>
    public static class DeserializeXmlFromString
    {
        public static T FromString<T>(string xml)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var reader = new StringReader(xml))
            {
                return (T)serializer.Deserialize(reader);
            }
        }
    }
}
