/*
 * A named link: the name is an XML attribute and JSON "name", the value is element text.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Dorlavex.Master.Models.Project
{
	public class Link
	{

		[XmlAttribute]
		[JsonProperty("name")]
		public string Name { get; set; }

		[XmlText]
		public string value { get; set; }
	}
}
