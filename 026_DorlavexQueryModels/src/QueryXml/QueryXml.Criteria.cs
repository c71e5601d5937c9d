using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Dorlavex.QueryModels
{
    public partial class QueryXml
    {
        /// <summary>
        /// One selection on a dimension: chosen entities, a property search, a measure or count
        /// condition over data points, an expression, or a group (Type Group) of child criteria
        /// joined by its Condition.
        /// </summary>
        public class Criteria
        {
            public Criteria()
            {
                DataPoints = new List<DataPoint>();
                Entities = new List<Entity>();
                Measures = new List<Measure>();
                Properties = new List<Property>();
                Selections = new SelectionsList();
            }

            /// <summary>
            /// A group of criteria on the dimension, joined by the condition.
            /// </summary>
            public Criteria(string dimension, Condition condition) : this()
            {
                Dimension = dimension;
                Condition = condition;
                Type = CriteriaType.Group;
            }

            /// <summary>
            /// The single entity with the given link.
            /// </summary>
            public Criteria(string dimension, string entityLink) : this()
            {
                Dimension = dimension;
                Condition = Condition.Equal;
                Type = CriteriaType.Entity;
                Entities.Add(new Entity(entityLink));
            }

            /// <summary>
            /// A search on one property of the dimension; search2 is the upper value of a range.
            /// </summary>
            public Criteria(string dimension, string property, SearchType searchType, string search1, string search2) : this()
            {
                Dimension = dimension;
                Type = CriteriaType.Property;
                Properties.Add(new Property(property));
                SearchType = searchType;
                Search1 = search1;
                Search2 = search2;
            }

            [XmlAttribute]
            public Condition Condition { get; set; }

            [XmlAttribute]
            public int Count { get; set; }

            public DataPoint DataPointBase { get; set; }

            [XmlArray(ElementName = "DataPoints")]
            [XmlArrayItem(ElementName = "DataPoint")]
            public List<DataPoint> DataPoints { get; set; }

            public DataPoint DataPointVariance { get; set; }

            [XmlAttribute]
            public string Dimension { get; set; }

            [XmlArray(ElementName = "Entities")]
            [XmlArrayItem(ElementName = "Entity")]
            public List<Entity> Entities { get; set; }

            [XmlAttribute]
            public string Expression { get; set; }

            [XmlArray(ElementName = "Measures")]
            [XmlArrayItem(ElementName = "Measure")]
            public List<Measure> Measures { get; set; }

            [XmlAttribute]
            public bool PercentageVariance { get; set; }

            [XmlArray(ElementName = "Properties")]
            [XmlArrayItem(ElementName = "Property")]
            public List<Property> Properties { get; set; }

            /// <summary>
            /// The searched value; several values are joined with ';'.
            /// </summary>
            [XmlAttribute]
            public string Search1 { get; set; }

            [XmlAttribute]
            public string Search2 { get; set; }

            [XmlAttribute]
            public SearchType SearchType { get; set; }

            [XmlArray(ElementName = "Selections")]
            [XmlArrayItem(ElementName = "Criteria")]
            public SelectionsList Selections { get; set; }

            [XmlAttribute]
            public CriteriaType Type { get; set; }

            [XmlAttribute]
            public string Value { get; set; }

            public bool ShouldSerializeDataPoints() => DataPoints != null && DataPoints.Count > 0;

            public bool ShouldSerializeEntities() => Entities != null && Entities.Count > 0;

            public bool ShouldSerializeMeasures() => Measures != null && Measures.Count > 0;

            public bool ShouldSerializeProperties() => Properties != null && Properties.Count > 0;

            public bool ShouldSerializeSelections() => Selections != null && Selections.Count > 0;

            public void PopulateDefinedPeriodNames(Func<int, string> getDefinedPeriodNameByID)
            {
                DataPointBase?.PopulateDefinedPeriodNames(getDefinedPeriodNameByID);
                DataPointVariance?.PopulateDefinedPeriodNames(getDefinedPeriodNameByID);
                DataPoints?.ForEach(dp => dp.PopulateDefinedPeriodNames(getDefinedPeriodNameByID));
                Selections?.PopulateDefinedPeriodNames(getDefinedPeriodNameByID);
            }

            /// <summary>
            /// Visits the criteria, then its data points, measures, properties (as properties of
            /// the criteria's dimension) and child criteria.
            /// </summary>
            public void Accept(IQueryXmlVisitor visitor)
            {
                visitor.VisitCriteria(this);

                DataPointBase?.Accept(visitor);
                DataPointVariance?.Accept(visitor);
                DataPoints?.ForEach(dp => dp.Accept(visitor));
                Measures?.ForEach(m => m.Accept(visitor));
                Properties?.ForEach(p => p.Accept(visitor, Dimension));
                Selections?.Accept(visitor);
            }

            /// <summary>
            /// Two criteria are equal when they are written to the same XML.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (!(obj is Criteria other))
                {
                    return false;
                }

                return ReferenceEquals(this, other) || this.ToXmlString(false) == other.ToXmlString(false);
            }

            /// <summary>
            /// Made from the criteria's own values only: XmlSerializer asks for hash codes while it
            /// writes, so hashing through the XML would never end.
            /// </summary>
            public override int GetHashCode() => HashCode.Combine(Type, Dimension, Condition, SearchType, Search1, Value);
        }

        public enum CriteriaType
        {
            Entity,
            Property,
            Measure,
            Count,
            CountMeasure,
            Calculated,
            Expression,
            Group,
            Range,
            CodeList,
            DataPoint,
            Dimension,
            ResultCount,
            Selection
        }

        /// <summary>
        /// How a criteria compares, or how a group joins its children. Both spellings of the
        /// joins occur in saved queries, so both are kept.
        /// </summary>
        public enum Condition
        {
            Equal,
            EqualTo,
            NotEquals,
            NotEqualTo,
            GreaterThan,
            LessThan,
            Include,
            Exclude,
            And,
            AndNot,
            AND,
            OR,
            ALL,
            GroupBy
        }

        public enum SearchType
        {
            Any,
            Equals,
            In,
            Like,
            StartsWith,
            EndsWith,
            Tagged
        }

        public class Entity
        {
            public Entity()
            {
            }

            public Entity(string link)
            {
                Link = link;
            }

            [XmlAttribute]
            public string Link { get; set; }

            [XmlAttribute]
            public string Name { get; set; }
        }
    }
}
