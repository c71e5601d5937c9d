/*
 * Holds formatting rules, written to XML as a Rules element with one Rule child each; the list
 * starts empty.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Dorlavex.QueryModels
{
    public class ConditionalFormatting
    {
        [XmlArray(ElementName = "Rules")]
        [XmlArrayItem(ElementName = "Rule")]
        public List<ConditionalFormattingRule> Rules { get; set; } = new List<ConditionalFormattingRule>();
    }
}
