/*
 * Describes one column for XML under ColumnName and DataType elements, is enabled by default, and
 * prints as Type:Name, e.g. int:Id.
 */
using System.Xml.Serialization;
using Dorlavex.Sync.CrossRuntime.ColumnContract;

namespace Dorlavex.Sync.Client
{
    public class Column : IColumnContract
    {
        [XmlElement("ColumnName")]
        public string Name { get; set; }
        [XmlElement("DataType")]
        public string Type { get; set; }
        public override string ToString() => $"{Type}:{Name}";
        [XmlElement(nameof(IsEnabled))]
        public bool IsEnabled { get; set; } = true;
    }
}
