/*
 * A fluent builder that edits the given RestrictionXml in place; each method returns the builder
 * so calls chain. Split criteria must be added for a dimension before AddEntityCriteria can attach
 * filters to it, so call order matters. The SetAllowed methods replace whole lists rather than
 * appending.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.QueryModels
{
    public class RestrictionXmlBuilder
    {
        public RestrictionXmlBuilder(RestrictionXml restriction)
        {
            Restriction = restriction;
        }
 
        public RestrictionXml Restriction { get; private set; }

        /// <summary>
        /// Any condition other than And is written as "OR". Adding a second entry for the same
        /// dimension makes later AddEntityCriteria calls for it throw.
        /// </summary>
        public RestrictionXmlBuilder AddDimensionSplitCriteria(string dimension, RestrictionCondition condition)
        {
            Restriction.DimensionSplitCriteria.Add(new RestrictionXml.DimensionCriteria
            {
                Dimension = dimension,
                Condition = condition == RestrictionCondition.And ? "AND" : "OR",
                EntityCriteria = new List<RestrictionXml.EntityCriteria>()
            });

            return this;
        }

        /// <summary>
        /// Single needs exactly one split criterion with this dimension and throws
        /// InvalidOperationException when there are none or several. isNot becomes the string
        /// "true" or "false", while ApplyFilter and PropertyID stay unset.
        /// </summary>
        public RestrictionXmlBuilder AddEntityCriteria(string dimension, string property, string value, bool isNot)
        {
            var dimensionCriteria = Restriction.DimensionSplitCriteria
                .Single(d => d.Dimension == dimension);
        
            var entityCriteria = new RestrictionXml.EntityCriteria
            {
                Dimension = dimension,
                Property = property,
                Filter = value,
                NotFilter = isNot ? "true" : "false"
            };
        
            dimensionCriteria.EntityCriteria.Add(entityCriteria);

            return this;
        }
 
        /// <summary>
        /// Calling with no arguments leaves an empty list, which ShouldSerializeDimensions then
        /// omits from the XML.
        /// </summary>
        public RestrictionXmlBuilder SetAllowedDimensions(params string[] dimensions)
        {
            Restriction.Dimensions = dimensions.Select(d => new RestrictionXml.ListItem(d)).ToList();
    
            return this;
        }
        
        public RestrictionXmlBuilder SetAllowedMeasures(params string[] measures)
        {
            Restriction.Measures = measures.Select(d => new RestrictionXml.ListItem(d)).ToList();
            
            return this;
        }

        public RestrictionXmlBuilder SetAllowedStreams(params string[] streams)
        {
            Restriction.Streams = streams.Select(d => new RestrictionXml.ListItem(d)).ToList();
            
            return this;
        }
    }
 
}
