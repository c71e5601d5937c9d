/*
 * Stores a saved custom view for a database and keeps its column definitions as XML text in Xml.
 * Xml is the only stored state, so Columns and Column are typed views over it. Columns
 * deserializes the XML through the nested XmlModel on every read. It serializes a fresh XML
 * document on every write. Column is a single-column shortcut built on top of Columns.
 */
using static Dorlavex.QueryModels.QueryXml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace Dorlavex.Models.Master
{
    public class CustomView
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int DatabaseID { get; set; }
        public int? OwnerID { get; set; }
        public string Dimension { get; set; }
        public string Xml { get; set; }
        public DateTime ModifiedOn { get; set; }

        public virtual Database Database { get; set; }
        public virtual User Owner { get; set; }

        /// <summary>
        /// The getter returns null when there is no XML and throws when more than one column is
        /// stored; otherwise it returns the first column. The setter replaces the whole list with
        /// just the given column, or clears the XML on null.
        /// </summary>
        public Column Column
        {
            get
            {
                if (Columns == null)
                {
                    return null;
                }

                if (Columns.Count > 1)
                {
                    throw new Exception("Columns greater than 1");
                }

                return Columns.First();
            }
            set
            {
                if (value == null)
                {
                    this.Columns = null;
                }
                else
                {
                    this.Columns = new List<Column>() { value };
                }
            }
        }

        /// <summary>
        /// Each read parses Xml again and returns a new list, so editing the returned list changes
        /// nothing. Assign a list back to persist the change.
        /// </summary>
        public List<Column> Columns
        {
            get
            {
                if (string.IsNullOrEmpty(Xml))
                {
                    return null;
                }
                return XmlModel.FromXml(Xml).Columns;
            }
            set
            {
                // An empty list is stored as null XML, so a later read returns null rather than an
                // empty list.
                if (value == null || value.Count == 0)
                {
                    this.Xml = null;
                }
                else
                {
                    var model = new XmlModel();
                    model.Columns = value;

                    this.Xml = model.ToString();
                }
            }
        }

        /// <summary>
        /// Serialized shape is a CustomColumnList root with one CustomColumn element per column.
        /// </summary>
        [XmlRoot(ElementName="CustomColumnList")]
        public class XmlModel
        {
            [XmlElement(ElementName="CustomColumn")]
            public List<Column> Columns { get; set; }

            public static XmlModel FromXml(string xml)
            {
                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
                {
                    var serializer = new XmlSerializer(typeof(XmlModel));
                    return (XmlModel)serializer.Deserialize(stream);
                }
            }
            
            public override string ToString()
            {
                // The parameterless overload writes indented output, so the Columns setter stores
                // multi-line XML.
                return ToString(isIndented: true);
            }

            public string ToString(bool isIndented)
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    using (TextWriter writer = new StreamWriter(stream))
                    {
                        var namespaces = new XmlSerializerNamespaces();
                        // Mapping the empty prefix to the empty namespace stops XmlSerializer from
                        // adding its xsi and xsd namespace declarations to the root element.
                        namespaces.Add(string.Empty, string.Empty);

                        var settings = new System.Xml.XmlWriterSettings();
                        // No XML declaration is written, so the stored text begins directly with
                        // the root element.
                        settings.OmitXmlDeclaration = true;
                        settings.Indent = isIndented;

                        using (var xwriter = System.Xml.XmlWriter.Create(writer, settings))
                        {
                            var serializer = new XmlSerializer(typeof(XmlModel));
                            serializer.Serialize(xwriter, this, namespaces);
                            return Encoding.UTF8.GetString(stream.ToArray());
                        }
                    }
                }
            }

        }
    }
}
