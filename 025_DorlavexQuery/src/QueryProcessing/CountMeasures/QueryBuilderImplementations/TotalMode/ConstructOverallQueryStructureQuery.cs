/*
 * Carries the inputs the total-mode structure builder needs: the parsed query, one resolved period
 * range, resolved stream, dimension and period type IDs, and the metadata, formatting, connection,
 * restriction and flag services.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure;
using Dorlavex.QueryModels;

using Shared.CQS;
using Shared.Sql.Connection;
using Dorlavex.SharedModels;
using Dorlavex.Query.MeasureFormatting;


namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.TotalMode
{
	internal class ConstructOverallQueryStructureQuery : IQuery<OverallQueryStructure>
	{
		public QueryXml Query { get; set; }
		/// <summary>
		/// This single range is used for both the measure columns and the entity selections.
		/// </summary>
		internal PeriodStartAndEnd PeriodStartAndEnd { get; set; }
		internal int StreamID { get; set; }
		internal int DimensionID { get; set; }
		internal int PeriodTypeID { get; set; }
		internal IMeasureFormattingProvider MeasureFormattingProvider { get; set; }
		internal MetadataLookupHelper MetadataLookupHelper { get; set; }
		/// <summary>
		/// Passed through to the selection step, the only part of the build that receives a
		/// connection.
		/// </summary>
		internal IWrappedDBConnection DBConnection { get; set; }
		internal NormalizedRestriction Restrictions { get; set; }
		internal IQueryFlags QueryFlags { get; set; }
	}
}
