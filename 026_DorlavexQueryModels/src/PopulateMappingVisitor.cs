/*
 * Walks the elements of a query and records every name it meets as an unmapped entry, with
 * FromName only, in the given DatabaseMapping. The result lists what a query uses and can later
 * receive target names. Each Visit method writes to the list that matches the element kind; none
 * sets a ToName or removes entries. Blank names are dropped by the lists themselves.
 */
namespace Dorlavex.QueryModels
{
	public class PopulateMappingVisitor : IQueryXmlVisitor
	{
		/// <summary>
		/// The mapping must not be null, because every Visit method reaches its lists through it.
		/// It is kept by reference, so additions appear in the caller's object.
		/// </summary>
		public PopulateMappingVisitor( Mapping.DatabaseMapping databaseMapping )
		{
			DatabaseMapping = databaseMapping;
		}

		private Mapping.DatabaseMapping DatabaseMapping { get; }

		private Mapping.DefinedPeriodMappingsList DefinedPeriodMappings => DatabaseMapping.DefinedPeriods;
		private Mapping.DimensionMappingsList     DimensionMappings     => DatabaseMapping.Dimensions;
		private Mapping.StreamMappingsList        StreamMappings        => DatabaseMapping.Streams;

		public void VisitCriteria( QueryXml.Criteria criteria )
		{
			DimensionMappings.AddUnmappedMapping( criteria.Dimension );
		}

		public void VisitDataPoint( QueryXml.DataPoint dataPoint )
		{
			DefinedPeriodMappings.AddUnmappedMapping( dataPoint.DefinedPeriod );
			DimensionMappings.AddUnmappedMapping( dataPoint.Dimension );
		}

		public void VisitLevel( QueryXml.Level level )
		{
			DimensionMappings.AddUnmappedMapping( level.Name );
		}

		public void VisitMatrix( QueryXml.MatrixXml matrixXml )
		{
			DimensionMappings.AddUnmappedMapping( matrixXml.Dimension );
		}

		public void VisitMeasure( QueryXml.Measure measure )
		{
			DatabaseMapping.Measures.AddUnmappedMapping( measure.Name );
		}

		/// <summary>
		/// A property is recorded under both kinds when both checks pass.
		/// </summary>
		public void VisitProperty( QueryXml.Property property, string parentEntityDimensionName = null )
		{
			if ( property.IsMappableDimensionProperty( parentEntityDimensionName ) )
			{
				// A non-blank parent entity dimension takes precedence over the property's own
				// dimension.
				var dimensionName = string.IsNullOrWhiteSpace( parentEntityDimensionName ) ? property.Dimension : parentEntityDimensionName;
				// "->" is turned into a space for the dimension property entry, so "Address->City"
				// is stored as "Address City". The transaction property entry below keeps the raw
				// name.
				DimensionMappings.AddUnmappedPropertyMapping( dimensionName, property.Name?.Replace( "->", " " ) );
			}

			if ( property.IsMappableTransactionProperty( parentEntityDimensionName ) )
			{
				DatabaseMapping.TransactionProperties.AddUnmappedMapping( property.Name );
			}
		}

		public void VisitPropertyList( QueryXml.PropertyList propertyList )
		{
			DimensionMappings.AddUnmappedMapping( propertyList.Dimension );
		}

		public void VisitStream( QueryXml.Stream stream )
		{
			StreamMappings.AddUnmappedMapping( stream.Name );
		}

		/// <summary>
		/// A view contributes up to four names across three lists; the market dimension goes into
		/// the same dimension list as the main dimension.
		/// </summary>
		public void VisitView( QueryXml.ViewXml viewXml )
		{
			DimensionMappings.AddUnmappedMapping( viewXml.Dimension );
			DefinedPeriodMappings.AddUnmappedMapping( viewXml.DefinedPeriod );
			DimensionMappings.AddUnmappedMapping( viewXml.MarketDimension );
			StreamMappings.AddUnmappedMapping( viewXml.Stream );
		}
	}
}
