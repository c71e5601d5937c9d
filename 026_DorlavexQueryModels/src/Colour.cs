/*
 * A colour written as four XML attributes: a decimal Alpha and integer Red, Green and Blue
 * channels.
 */
using System.Xml.Serialization;

namespace Dorlavex.QueryModels
{
    public class Colour
    {
        [XmlAttribute]
        public decimal Alpha { get; set; }

        [XmlAttribute]
        public int Red { get; set; }

        [XmlAttribute]
        public int Green { get; set; }

        [XmlAttribute]
        public int Blue { get; set; }
    }
}
