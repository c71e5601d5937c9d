/*
 * Identifies a column for formatting rules by an ID and an Index, both XML attributes.
 */
using System;
using System.Xml.Serialization;

namespace Dorlavex.QueryModels
{
    public class ConditionalFormattingColumn
    {
        [XmlAttribute]
        public string ID { get; set; }

        [XmlAttribute]
        public int Index { get; set; }
    }
}
