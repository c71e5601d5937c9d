/*
 * Holds one sort column description for XmlSerializer, with the type and name as attributes and
 * the measure or property details as child elements. The factories set the type and fill only the
 * matching details, leaving the other null so that it is left out of the XML.
 */
using System.Xml.Serialization;

namespace Dorlavex.QueryModels.Sorting.ColumnDescriptions
{
    /// <summary>
    /// Describes a result column by name and kind; a measure column or a property column carries
    /// the matching details.
    /// </summary>
    public class ColumnDescription
    {
        /// <summary>
        /// Property is the zero value, so a description made with new and no type set counts as a
        /// property column.
        /// </summary>
        [XmlAttribute]
        public DescriptionColumnType ColumnType { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        public MeasureColumnDescription MeasureColumnDescription { get; set; }

        public PropertyColumnDescription PropertyColumnDescription { get; set; }

        public static ColumnDescription ForMeasure(string name, MeasureColumnDescription measureColumnDescription)
        {
            return new ColumnDescription
            {
                ColumnType = DescriptionColumnType.Measure,
                Name = name,
                MeasureColumnDescription = measureColumnDescription
            };
        }

        public static ColumnDescription ForProperty(string name, PropertyColumnDescription propertyColumnDescription)
        {
            return new ColumnDescription
            {
                ColumnType = DescriptionColumnType.Property,
                Name = name,
                PropertyColumnDescription = propertyColumnDescription
            };
        }
    }
}
