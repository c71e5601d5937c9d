using System.Xml.Serialization;

namespace Dorlavex.QueryModels.Sorting.ColumnDescriptions
{
    /// <summary>
    /// A property column of a dimension shown at a level of the query.
    /// </summary>
    public class PropertyColumnDescription
    {
        [XmlAttribute]
        public string Dimension { get; set; }

        [XmlAttribute]
        public int Level { get; set; }
    }
}
