/*
 * Implements IQueryBuilder for variance mode. It resolves two period ranges, current and previous,
 * from the same defined period and current date. It builds the structure with the variance-mode
 * request, which carries both ranges. It then applies the settings shared by all modes and renders
 * the main SQL, total SQL and formatting from that one structure, in the same way as the
 * total-mode builder. The connection supplied at construction is forwarded into the structure
 * request.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure;
using Dorlavex.Database.Metadata;
using Dorlavex.QueryModels;
using Shared.Sql.Connection;
using System;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.VarianceMode
{
	internal class VarianceModeQueryBuilder : IQueryBuilder
	{
		public VarianceModeQueryBuilder(IWrappedDBConnection dbConnection)
		{
			DBConnection = dbConnection;
		}

		/// <summary>
		/// Held for the builder's lifetime and passed into each structure request.
		/// </summary>
		private IWrappedDBConnection DBConnection { get; }

		public IQueryBuilderResult Handle(QueryBuilderQuery query)
		{
			OverallQueryStructure data = ConstructStructure(query);
			// Must run before the SQL builders so that both outputs reflect the common properties.
			SetCommonPropertiesForStructure.ForQueryBuilderQuery(data, query);

			var mainSql = new SqlBuilders.MainSqlBuilder().Handle(data);
			var totalSql = new SqlBuilders.TotalSqlBuilder().Handle(data);

			// Formatting is read after construction, so it covers all four variance columns for
			// each measure.
			var formatting = SqlBuilders.BuilderHelpers.GetFormattingFromColumns(data.PropertyColumns, data.MeasureColumns);

			return new QueryBuilderResult
			{
				MainSql = mainSql,
				TotalSql = totalSql,
				Formatting = formatting,
				QueryStructure = data
			};
		}

		private OverallQueryStructure ConstructStructure(QueryBuilderQuery query)
		{
			// Both ranges use the same defined period and current date; only the handler differs,
			// so the previous range follows from the same inputs as the current one.
			var currentPeriodStartAndEnd = GetCurrentPeriodStartAndEnd(query.DatabaseMetadata, query.QueryPeriod, query.CurrentDate);
			var previousPeriodStartAndEnd = GetPreviousPeriodStartAndEnd(query.DatabaseMetadata, query.QueryPeriod, query.CurrentDate);
			// One lookup helper resolves the IDs here and is reused inside the structure build.
			var metadataLookup = new MetadataLookupHelper(query.DatabaseMetadata);

			// Because this builder lives in the variance-mode namespace, it uses that namespace's
			// request type, which carries both period ranges.
			var queryStructure = new ConstructOverallQueryStructure().Handle(new ConstructOverallQueryStructureQuery
			{
				Query = query.Query,
				DimensionID = metadataLookup.GetDimensionId(query.Query.View.Dimension),
				CurrentPeriodStartAndEnd = currentPeriodStartAndEnd,
				PreviousPeriodStartAndEnd = previousPeriodStartAndEnd,
				StreamID = metadataLookup.GetStreamId(query.Query.View.Stream),
				MeasureFormattingProvider = query.MeasureFormattingProvider,
				MetadataLookupHelper = metadataLookup,
				PeriodTypeID = query.QueryPeriod.PeriodTypeID,
				DBConnection = DBConnection,
				Restrictions = query.Restriction,
				QueryFlags = query.QueryFlags,
			});

			return queryStructure;
		}

		/// <summary>
		/// Gets the current range from DetermineCurrentPeriodStartAndEnd, using the database's
		/// period types.
		/// </summary>
		private PeriodStartAndEnd GetCurrentPeriodStartAndEnd(DatabaseMetadata databaseMetadata, IDefinedPeriod queryPeriod, DateTime currentDate)
		{
			return new DetermineCurrentPeriodStartAndEnd().Handle(new DeterminePeriodStartAndEndQuery
			{
				QueryPeriod = queryPeriod,
				CurrentDate = currentDate,
				DatabasePeriodTypes = databaseMetadata.PeriodTypes,
			});
		}

		/// <summary>
		/// Gets the previous range from DeterminePreviousPeriodStartAndEnd, with the same inputs as
		/// the current-range lookup.
		/// </summary>
		private PeriodStartAndEnd GetPreviousPeriodStartAndEnd(DatabaseMetadata databaseMetadata, IDefinedPeriod queryPeriod, DateTime currentDate)
		{
			return new DeterminePreviousPeriodStartAndEnd().Handle(new DeterminePeriodStartAndEndQuery
			{
				QueryPeriod = queryPeriod,
				CurrentDate = currentDate,
				DatabasePeriodTypes = databaseMetadata.PeriodTypes,
			});
		}
	}
}
