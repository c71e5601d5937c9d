/*
 * Holds a list of Link elements and parses that list from stored text. Text that is not XML
 * becomes a single unnamed link, and unreadable XML becomes an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Dorlavex.Database.Metadata
{
	[Serializable, XmlRoot]
	public class Links
	{
		public Links()
		{
			List = new List<Link>();
		}

		[XmlElement(ElementName = "Link")]
		public List<Link> List { get; set; }

		public static Links FromXml(string xml)
		{
			if (string.IsNullOrEmpty(xml)) return new Links();

			// Text not starting with '<' is treated as a bare value, so "abc" gives one link with
			// name "" and value "abc".
			if (!xml.StartsWith("<")) return new Links { List = { new Link { Name = "", Value = xml } } };


			try
			{
				using (var ms = new MemoryStream())
				{
					var streamBytes = Encoding.UTF8.GetBytes(xml);
					ms.Write(streamBytes, 0, streamBytes.Length);
					ms.Position = 0;

					var xser = new XmlSerializer(typeof(Links));
					return (Links)xser.Deserialize(ms);
				}
			}
			catch
			{
				// Any error while deserializing yields an empty Links instead of propagating.
				return new Links();
			}
		}
	}
}
