/*
 * A named link whose name is stored as an XML attribute and whose value is the element's text.
 */
using System;
using System.Xml.Serialization;

namespace Dorlavex.Database.Metadata
{
	[Serializable]
	public class Link
	{
		/// <summary>
		/// True when the value starts with one of four scheme prefixes, compared case-sensitively;
		/// it is left out of XML serialization.
		/// </summary>
		[XmlIgnore]
		public virtual bool IsInternal => Value != null && (
				Value.StartsWith("dorlavex:") ||
				Value.StartsWith("database:") ||
				Value.StartsWith("favourite:") ||
				Value.StartsWith("dashboard:")
			);

		[XmlAttribute]
		public virtual string Name { get; set; }

		[XmlText]
		public virtual string Value { get; set; }
	}
}
