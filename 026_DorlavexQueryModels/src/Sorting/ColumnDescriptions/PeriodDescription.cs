using System.Xml.Serialization;

namespace Dorlavex.QueryModels.Sorting.ColumnDescriptions
{
    /// <summary>
    /// The period of a measure column: its place among the query's periods (Offset), its name
    /// (Placeholder) and its period type.
    /// </summary>
    public class PeriodDescription
    {
        [XmlAttribute]
        public int Offset { get; set; }

        [XmlAttribute]
        public int PeriodTypeId { get; set; }

        [XmlAttribute]
        public string Placeholder { get; set; }

        [XmlAttribute]
        public DescriptionPeriodType Type { get; set; }
    }
}
