/*
 * One conditional formatting rule for XML: Order, UseColumnIndex, Condition and Value are
 * attributes, target columns form a Columns list of Column elements, and CompareColumn and Colour
 * are optional child elements. Columns starts empty, while CompareColumn and Colour stay null
 * until set.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Dorlavex.QueryModels
{
    public class ConditionalFormattingRule
    {
        [XmlAttribute]
        public int Order { get; set; }

        [XmlAttribute]
        public bool UseColumnIndex { get; set; }

        [XmlAttribute]
        public ConditionalFormattingCondition Condition { get; set; }

        [XmlAttribute]
        public string Value { get; set; }

        [XmlArray(ElementName = "Columns")]
        [XmlArrayItem(ElementName = "Column")]
        public List<ConditionalFormattingColumn> Columns { get; set; } = new List<ConditionalFormattingColumn>();

        [XmlElement(ElementName = "CompareColumn")]
        public ConditionalFormattingColumn CompareColumn { get; set; }

        [XmlElement(ElementName = "Colour")]
        public Colour Colour { get; set; }
    }
}
