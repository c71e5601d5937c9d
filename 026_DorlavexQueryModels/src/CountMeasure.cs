/*
 * A Name attribute; the data point builder uses it instead of a measure.
 */
using System.Xml.Serialization;

namespace Dorlavex.QueryModels
{
    public class CountMeasure
    {
        [XmlAttribute]
        public string Name { get; set; }
    }
}
