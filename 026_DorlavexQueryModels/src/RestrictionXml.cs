/*
 * An XML-serializable restriction whose root element is Criteria. It lists allowed streams,
 * measures and dimensions, plus per-dimension split criteria built from entity filters. The
 * constructor fills every list so callers can add to them at once, and the ShouldSerialize methods
 * keep empty lists out of the output. FromXml and ToString go through the FromXmlString and
 * ToXmlString extensions. TryParse turns any parse exception into false. The nested criteria types
 * define value equality so restrictions can be compared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Dorlavex.QueryModels
{
    [XmlRoot(ElementName = "Criteria")]
    public class RestrictionXml
    {
        public RestrictionXml()
        {
            Streams = new List<ListItem>();
            Measures = new List<ListItem>();
            Dimensions = new List<ListItem>();
            DimensionSplitCriteria = new List<DimensionCriteria>();
        }

        /// <summary>
        /// XmlElement without a wrapper writes each DimensionCriteria directly under the root as a
        /// repeated AggregateSplitCriteria element. The three lists below instead sit inside
        /// wrapper elements.
        /// </summary>
        [XmlElement(ElementName = "AggregateSplitCriteria")]
        public List<DimensionCriteria> DimensionSplitCriteria { get; set; }

        /// <summary>
        /// The property names differ from the XML names: dimensions go to
        /// BranchSplitCriteria/VisiblePillar. Renaming either side changes which documents parse.
        /// </summary>
        [XmlArray(ElementName = "BranchSplitCriteria")]
        [XmlArrayItem(ElementName = "VisiblePillar")]
        public List<ListItem> Dimensions { get; set; }

        [XmlArray(ElementName = "FunctionSplitCriteria")]
        [XmlArrayItem(ElementName = "VisibleFunction")]
        public List<ListItem> Measures { get; set; }

        [XmlArray(ElementName = "StreamSplitCriteria")]
        [XmlArrayItem(ElementName = "VisibleStream")]
        public List<ListItem> Streams { get; set; }
        
        /// <summary>
        /// XmlSerializer skips this property, so it never appears in the XML and stays unset after
        /// FromXml.
        /// </summary>
        [XmlIgnore]
        public string SubDatabase { get; set; }

        public static RestrictionXml FromXml(string xml) => xml.FromXmlString<RestrictionXml>();

        /// <summary>
        /// Any exception from FromXml is caught. On failure the out value stays null and false is
        /// returned, so callers must check the result first.
        /// </summary>
        public static bool TryParse(string xmlString, out RestrictionXml restrictionXml)
        {
            restrictionXml = null;
            try
            {
                restrictionXml = FromXml(xmlString);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// XmlSerializer finds ShouldSerialize&lt;Property&gt; methods by naming convention. Each
        /// of these returns false for a null or empty list, so an empty restriction is written
        /// without these elements.
        /// </summary>
        public bool ShouldSerializeDimensionSplitCriteria() => DimensionSplitCriteria != null && DimensionSplitCriteria.Count > 0;

        public bool ShouldSerializeDimensions() => Dimensions != null && Dimensions.Count > 0;

        public bool ShouldSerializeMeasures() => Measures != null && Measures.Count > 0;

        public bool ShouldSerializeStreams() => Streams != null && Streams.Count > 0;

        /// <summary>
        /// Defaults to indented output; ToString(false) gives the compact form.
        /// </summary>
        public override string ToString()
        {
            return ToString(true);
        }

        public string ToString(bool isIndented)
        {
            return this.ToXmlString(isIndented);
        }

        public class DimensionCriteria
        {
            public DimensionCriteria()
            {
                EntityCriteria = new List<EntityCriteria>();
            }

            [XmlAttribute]
            public string Condition { get; set; }

            [XmlAttribute(AttributeName = "BranchName")]
            public string Dimension { get; set; }

            [XmlElement(ElementName = "EntityCriterion")]
            public List<EntityCriteria> EntityCriteria { get; set; }
            
            /// <summary>
            /// The hash combines the list count, while Equals compares list contents, so two
            /// equal instances with distinct lists hash the same.
            /// </summary>
            public override int GetHashCode() => HashCode.Combine(Condition, Dimension, EntityCriteria?.Count);

            /// <summary>
            /// Condition and Dimension are compared as strings, and entity criteria element by
            /// element in order, using EntityCriteria.Equals. The same items in a different order
            /// are not equal. SequenceEqual needs both lists to be non-null.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (!(obj is DimensionCriteria other))
                {
                    return false;
                }

                return Condition == other.Condition &&
                       Dimension == other.Dimension &&
                       EntityCriteria.SequenceEqual(other.EntityCriteria);
            }
        }

        /// <summary>
        /// Equality depends only on ID, so entities with the same ID match inside SequenceEqual and
        /// in hashed collections.
        /// </summary>
        public class Entity
        {
            [XmlAttribute]
            public string ID { get; set; }
            
            public override int GetHashCode() => ID.GetHashCode();

            public override bool Equals(object obj)
            {
                if (!(obj is Entity other))
                {
                    return false;
                }

                return ID == other.ID;
            }
        }

        public class EntityCriteria
        {
            public EntityCriteria()
            {
                Entity = new List<Entity>();
            }
            
            [XmlAttribute]
            public string ApplyFilter { get; set; }

            [XmlAttribute(AttributeName = "BranchName")]
            public string Dimension { get; set; }

            [XmlArray(ElementName = "Entities")]
            [XmlArrayItem(ElementName = "Entity")]
            public List<Entity> Entity { get; set; }

            [XmlAttribute]
            public string Filter { get; set; }

            [XmlAttribute]
            public string NotFilter { get; set; }

            [XmlAttribute(AttributeName = "CategoryName")]
            public string Property { get; set; }

            /// <summary>
            /// Being an int, PropertyID is always written as an attribute, as 0 when it was never
            /// set.
            /// </summary>
            [XmlAttribute(AttributeName = "CategoryTypeID")]
            public int PropertyID { get; set; }
            
            /// <summary>
            /// As with DimensionCriteria, Entity is hashed by count but compared by sequence.
            /// </summary>
            public override int GetHashCode() => HashCode.Combine(ApplyFilter, Dimension, Entity?.Count, Filter, NotFilter, Property, PropertyID);


            /// <summary>
            /// All seven members must match, and both Entity lists must hold equal IDs in the same
            /// order.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (!(obj is EntityCriteria other))
                {
                    return false;
                }

                return ApplyFilter == other.ApplyFilter &&
                       Dimension == other.Dimension &&
                       Entity.SequenceEqual(other.Entity) &&
                       Filter == other.Filter &&
                       NotFilter == other.NotFilter &&
                       Property == other.Property &&
                       PropertyID == other.PropertyID;   
            }
        }

        public class ListItem
        {
            /// <summary>
            /// XmlSerializer needs a public parameterless constructor to create items during
            /// deserialization.
            /// </summary>
            public ListItem()
            {
            }

            public ListItem(string name)
            {
                Name = name;
            }

            [XmlAttribute]
            public string Name { get; set; }
        }
    }
}
