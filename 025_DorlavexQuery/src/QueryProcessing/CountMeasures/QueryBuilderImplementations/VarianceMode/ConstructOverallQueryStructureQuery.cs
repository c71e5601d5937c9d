/*
 * Carries the inputs for building a variance-mode query structure. It matches the total-mode
 * request except that it holds two resolved period ranges, current and previous, instead of one.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure;
using Dorlavex.QueryModels;

using Shared.CQS;
using Shared.Sql.Connection;
using Dorlavex.SharedModels;
using Dorlavex.Query.MeasureFormatting;


namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.VarianceMode
{
	internal class ConstructOverallQueryStructureQuery : IQuery<OverallQueryStructure>
	{
		public QueryXml Query { get; set; }
		/// <summary>
		/// The range for the current column of each measure pair.
		/// </summary>
		internal PeriodStartAndEnd CurrentPeriodStartAndEnd { get; set; }
		/// <summary>
		/// The range for the previous column. Each measure is built once for each of the two
		/// ranges.
		/// </summary>
		internal PeriodStartAndEnd PreviousPeriodStartAndEnd { get; set; }
		internal int StreamID { get; set; }
		internal int DimensionID { get; set; }
		internal int PeriodTypeID { get; set; }
		internal IMeasureFormattingProvider MeasureFormattingProvider { get; set; }
		internal MetadataLookupHelper MetadataLookupHelper { get; set; }
		/// <summary>
		/// Forwarded for the entity-selection step, which receives the connection.
		/// </summary>
		internal IWrappedDBConnection DBConnection { get; set; }
		internal NormalizedRestriction Restrictions { get; set; }
		internal IQueryFlags QueryFlags { get; set; }
	}
}
