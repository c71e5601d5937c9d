using System.Xml.Serialization;

namespace Dorlavex.QueryModels.Sorting.ColumnDescriptions
{
    /// <summary>
    /// A measure column: which value of the measure it shows, for which stream, column group and
    /// period.
    /// </summary>
    public class MeasureColumnDescription
    {
        [XmlAttribute]
        public string Group { get; set; }

        [XmlAttribute]
        public DescriptionMeasureColumnType MeasureColumnType { get; set; }

        [XmlAttribute]
        public DescriptionMeasureType MeasureType { get; set; }

        public PeriodDescription Period { get; set; }

        [XmlAttribute]
        public string Stream { get; set; }
    }
}
