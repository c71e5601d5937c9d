using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Dorlavex.Master.Models.Project
{

	/// <summary>
	/// Xml representation of multiple Links
	/// </summary>
	[XmlRoot(ElementName = "Links")]
	public class LinkXML
	{
		public LinkXML()
		{
		}

		/// <summary>
		/// The list is stored as given, not copied, so later changes to it show up in the
		/// serialised output.
		/// </summary>
		public LinkXML(List<Link> links)
		{
			Links = links;
		}

		[XmlElement(ElementName = "Link")]
		public List<Link> Links { get; set; }

		/// <summary>
		/// Converts a list of Link objects to a string containing its Xml representation.
		/// </summary>
		/// <param name="links"></param>
		/// <returns></returns>
		public static string ToString(List<Link> links)
		{
			// Null or empty input yields null rather than an empty Links element, so callers must
			// handle a null string.
			if (links == null || links.Count == 0)
			{
				return null;
			}

			var xmlLink = new LinkXML(links);
			using (var memoryStream = new MemoryStream())
			using (TextWriter textWriter = new StreamWriter(memoryStream))
			{
				// Make the default xmlns="" empty.
				XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
				// Mapping the empty prefix to the empty namespace stops the serializer from adding
				// xsi and xsd declarations to the root.
				ns.Add(string.Empty, string.Empty);

				var xmlWriterSettings = new XmlWriterSettings
				{
					OmitXmlDeclaration = true,
					Indent = false
				};

				// No declaration and no indentation, so the result can be embedded as a fragment
				// in a larger document.
				using (var xmlTextWriter = XmlWriter.Create(textWriter, xmlWriterSettings))
				{
					XmlSerializer xs = new XmlSerializer(typeof(LinkXML));
					xs.Serialize(xmlTextWriter, xmlLink, ns);
					// Both writers must be flushed before reading the stream, or the buffered tail
					// of the XML is missing from the bytes.
					xmlTextWriter.Flush();
					textWriter.Flush();
					// StreamWriter defaults to UTF-8, so decoding as UTF-8 matches the bytes
					// written.
					return Encoding.UTF8.GetString(memoryStream.ToArray());
				}
			}
		}
	}
}
