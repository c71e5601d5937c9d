/*
 * Chart settings for XML: a Type attribute, an Options element of key/value entries and a list of
 * ranges. Equality and hashing look only at Type, so charts that differ only in Options or Ranges
 * compare equal.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Dorlavex.QueryModels
{

    public class ChartXml : IEquatable<ChartXml>
    {
        /// <summary>
        /// Both collections start empty rather than null.
        /// </summary>
        public ChartXml() {
            Options = new XmlDictionary<string, string>();
            Ranges = new List<Range>();
        }

        /// <summary>
        /// Options is written through XmlDictionary's own IXmlSerializable code, which reads only
        /// an element named Options.
        /// </summary>
        [XmlElement("Options", Type = typeof(XmlDictionary<string, string>))]
        public XmlDictionary<string, string> Options { get; set; }

        public List<Range> Ranges { get; set; }

        [XmlAttribute]
        public string Type { get; set; }

        public override bool Equals(object obj) {
            ChartXml c = obj as ChartXml;
            return c != null && Equals(c);
        }

        public bool Equals(ChartXml other) {
            if (other == null) {
                return false;
            }
            if (ReferenceEquals(this, other)) {
                return true;
            }
            return string.Equals(Type, other.Type);
        }

        public override int GetHashCode() {
            return HashCode.Combine(Type);
        }
    }
}
