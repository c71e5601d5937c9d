using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Dorlavex.QueryModels
{
    public partial class QueryXml
    {
        /// <summary>
        /// A summary level: the rows are grouped by this dimension above the view's dimension.
        /// Levels are equal when their names are.
        /// </summary>
        public class Level : IEquatable<Level>
        {
            public Level()
            {
            }

            public Level(string name)
            {
                Name = name;
            }

            [XmlAttribute]
            public string Name { get; set; }

            public void Accept(IQueryXmlVisitor visitor)
            {
                visitor.VisitLevel(this);
            }

            public override bool Equals(object obj) => Equals(obj as Level);

            public bool Equals(Level other) => other != null && Name == other.Name;

            public override int GetHashCode() => HashCode.Combine(Name);
        }

        /// <summary>
        /// The properties shown for one dimension.
        /// </summary>
        public class PropertyList
        {
            public PropertyList()
            {
                Properties = new List<Property>();
            }

            public PropertyList(string dimension) : this()
            {
                Dimension = dimension;
            }

            [XmlAttribute]
            public string Dimension { get; set; }

            [XmlElement(ElementName = "Property")]
            public List<Property> Properties { get; set; }

            /// <summary>
            /// Visits the list, then each property as a property of the list's dimension.
            /// </summary>
            public void Accept(IQueryXmlVisitor visitor)
            {
                visitor.VisitPropertyList(this);

                foreach (var property in Properties)
                {
                    property.Accept(visitor, Dimension);
                }
            }
        }

        /// <summary>
        /// A property of a dimension, or of the transactions when it has no dimension. Code marks
        /// the dimension's code.
        /// </summary>
        public class Property
        {
            public Property()
            {
            }

            public Property(string name)
            {
                Name = name;
            }

            public Property(string dimension, string name)
            {
                Dimension = dimension;
                Name = name;
            }

            [XmlAttribute]
            public bool Code { get; set; }

            [XmlAttribute]
            public string Dimension { get; set; }

            [XmlAttribute]
            public string Name { get; set; }

            /// <summary>
            /// A property of a dimension: it sits in a dimension's list (parentEntityDimensionName)
            /// or names its own dimension.
            /// </summary>
            public bool IsMappableDimensionProperty(string parentEntityDimensionName)
            {
                return !string.IsNullOrWhiteSpace(parentEntityDimensionName) || !string.IsNullOrWhiteSpace(Dimension);
            }

            /// <summary>
            /// A property outside any dimension's list, i.e. one of the view's transaction
            /// properties; one that also names a dimension is a dimension property too.
            /// </summary>
            public bool IsMappableTransactionProperty(string parentEntityDimensionName)
            {
                return string.IsNullOrWhiteSpace(parentEntityDimensionName);
            }

            public void Accept(IQueryXmlVisitor visitor, string parentEntityDimensionName)
            {
                visitor.VisitProperty(this, parentEntityDimensionName);
            }
        }
    }
}
