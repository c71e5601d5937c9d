/*
 * Rewrites names inside query model nodes in place using one DatabaseMapping. Each Visit method
 * overwrites a node's dimension, defined period, measure, stream or property names with what the
 * matching mapping list's GetMappingToName returns. The visitor keeps no state apart from the
 * mapping. Visiting the same node twice feeds already mapped names back into the lookups.
 */
namespace Dorlavex.QueryModels
{
    using static Dorlavex.QueryModels.Mapping;

    /// <summary>
    /// Encapsulates mapping names and expressions within a query to new mapped names. Modifies the query models in place.
    /// </summary>
    public class ApplyMappingVisitor : IQueryXmlVisitor
    {
        public ApplyMappingVisitor(DatabaseMapping databaseMapping)
        {
            DatabaseMapping = databaseMapping;
        }

        private DatabaseMapping DatabaseMapping { get; }

        /// <summary>
        /// These shortcuts read DatabaseMapping on every access, so they always reflect the lists
        /// it currently holds.
        /// </summary>
        private DefinedPeriodMappingsList DefinedPeriodMappings => DatabaseMapping.DefinedPeriods;

        private DimensionMappingsList DimensionMappings => DatabaseMapping.Dimensions;

        private StreamMappingsList StreamMappings => DatabaseMapping.Streams;

        public void VisitCriteria(QueryXml.Criteria criteria)
        {
            criteria.Dimension = DimensionMappings.GetMappingToName(criteria.Dimension);
        }

        public void VisitDataPoint(QueryXml.DataPoint dataPoint)
        {
            dataPoint.DefinedPeriod = DefinedPeriodMappings.GetMappingToName(dataPoint.DefinedPeriod);
            dataPoint.Dimension = DimensionMappings.GetMappingToName(dataPoint.Dimension);
        }

        public void VisitLevel(QueryXml.Level level)
        {
            level.Name = DimensionMappings.GetMappingToName(level.Name);
        }

        public void VisitMatrix(QueryXml.MatrixXml matrixXml)
        {
            matrixXml.Dimension = DimensionMappings.GetMappingToName(matrixXml.Dimension);
        }

        public void VisitMeasure(QueryXml.Measure measure)
        {
            measure.Name = DatabaseMapping.Measures.GetMappingToName(measure.Name);
        }

        public void VisitProperty(QueryXml.Property property, string parentEntityDimensionName = null)
        {
            if (property.IsMappableDimensionProperty(parentEntityDimensionName))
            {
                // A non-blank parentEntityDimensionName wins over the property's own Dimension;
                // null, empty or whitespace falls back to property.Dimension.
                string dimensionName = string.IsNullOrWhiteSpace(parentEntityDimensionName) ? property.Dimension : parentEntityDimensionName;
                property.Dimension = DimensionMappings.GetMappingToName(dimensionName);
                // The property lookup uses the source name held in dimensionName, because
                // property.Dimension was already overwritten with the mapped name on the line
                // above.
                property.Name = DimensionMappings.GetPropertyMappingToName(dimensionName, property.Name);
            }

            // This check runs independently of the one above; if both hold, the transaction
            // mapping receives the name already produced by the dimension property mapping.
            if (property.IsMappableTransactionProperty(parentEntityDimensionName))
            {
                property.Name = DatabaseMapping.TransactionProperties.GetMappingToName(property.Name);
            }
        }

        public void VisitPropertyList(QueryXml.PropertyList propertyList)
        {
            propertyList.Dimension = DimensionMappings.GetMappingToName(propertyList.Dimension);
        }

        public void VisitStream(QueryXml.Stream stream)
        {
            stream.Name = StreamMappings.GetMappingToName(stream.Name);
        }

        /// <summary>
        /// The view's main and market dimensions both go through the dimension mappings, while its
        /// stream uses the stream mappings.
        /// </summary>
        public void VisitView(QueryXml.ViewXml viewXml)
        {
            viewXml.Dimension = DimensionMappings.GetMappingToName(viewXml.Dimension);
            viewXml.DefinedPeriod = DefinedPeriodMappings.GetMappingToName(viewXml.DefinedPeriod);
            viewXml.MarketDimension = DimensionMappings.GetMappingToName(viewXml.MarketDimension);
            viewXml.Stream = StreamMappings.GetMappingToName(viewXml.Stream);
        }
    }
}
