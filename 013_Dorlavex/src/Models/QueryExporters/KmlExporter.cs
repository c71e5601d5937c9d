/*
 * Turns geocoded rows into KML bytes. It adds one Placemark per row that has both coordinates,
 * using Label as the name and Address as the description. Result builds a new document on every
 * read.
 */
using System.Data;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Dorlavex.Models.QueryExporters
{
    public class KmlExporter
    {
        public DataTable GeocodeQueryResult { get; set; }

        public KmlExporter(DataTable geocodeQueryResult)
        {
            this.GeocodeQueryResult = geocodeQueryResult;
        }

        public byte[] Result
        {
            get
            {
                var doc = new XmlDocument();
                // DocumentElement is still null here, so the declaration goes in as the first
                // node.
                doc.InsertBefore(
                    doc.CreateXmlDeclaration("1.0", "utf-8", null), doc.DocumentElement);
                var xmlRoot = doc.CreateElement("kml");
                xmlRoot.SetAttribute("xmlns", "http://www.opengis.net/kml/2.2");
                doc.AppendChild(xmlRoot);

                var documentNode = doc.CreateElement("Document");
                xmlRoot.AppendChild(documentNode);
                var nameNode = doc.CreateElement("Name");
                nameNode.AppendChild(doc.CreateTextNode("Points.kml"));
                documentNode.AppendChild(nameNode);

                foreach (DataRow dataRow in GeocodeQueryResult.Rows)
                {
                    // DBNull turns into an empty string, so rows missing either coordinate produce
                    // no placemark.
                    if (!string.IsNullOrEmpty(dataRow["Latitude"].ToString()) && !string.IsNullOrEmpty(dataRow["Longitude"].ToString()))
                    {
                        var placemarkNode = doc.CreateElement("Placemark");


                        //Children Of Placemark
                        var nameOfPlacemarkNode = doc.CreateElement("name");
                        nameOfPlacemarkNode.AppendChild(doc.CreateTextNode(dataRow["Label"].ToString()));
                        placemarkNode.AppendChild(nameOfPlacemarkNode);

                        var descriptionNode = doc.CreateElement("description");
                        descriptionNode.AppendChild(doc.CreateTextNode(dataRow["Address"].ToString()));
                        placemarkNode.AppendChild(descriptionNode);

                        var pointNode = doc.CreateElement("Point");

                        var coordinates = doc.CreateElement("coordinates");

                        // The direct casts require both columns to hold double values; any other
                        // stored type throws InvalidCastException.
                        var longitude = (double)dataRow["Longitude"];
                        var latitude = (double)dataRow["Latitude"];

                        // KML wants longitude before latitude, and the invariant culture keeps '.'
                        // as the decimal mark, so longitude 12.5 and latitude -3.25 give
                        // "12.5,-3.25" on any server locale.
                        coordinates.AppendChild(doc.CreateTextNode(longitude.ToString(CultureInfo.InvariantCulture) + "," + latitude.ToString(CultureInfo.InvariantCulture)));

                        pointNode.AppendChild(coordinates);
                        placemarkNode.AppendChild(pointNode);

                        documentNode.AppendChild(placemarkNode);
                    }

                }

                var memstream = new MemoryStream();
                doc.Save(memstream);
                // ToArray copies every written byte whatever the stream position is, so no rewind
                // is needed.
                return memstream.ToArray();
            }
        }
    }
}
