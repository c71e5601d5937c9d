/*
 * Implements IQueryBuilder for total mode. It resolves the current period range, builds the query
 * structure through ConstructOverallQueryStructure, and applies the settings shared by all modes.
 * It then renders the main SQL and the total SQL from that one structure, along with formatting
 * taken from its columns. The connection is supplied at construction and forwarded into the
 * structure request for the selection step.
 */
using Dorlavex.Query.Extensions;
using Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure;
using Dorlavex.Database.Metadata;
using Dorlavex.QueryModels;
using Shared.Sql.Connection;

using System;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.TotalMode
{
	internal class TotalModeQueryBuilder : IQueryBuilder
	{
		public TotalModeQueryBuilder(IWrappedDBConnection dbConnection)
		{
			DBConnection = dbConnection;
		}

		/// <summary>
		/// Held for the builder's lifetime and handed to every structure request built by this
		/// instance.
		/// </summary>
		private IWrappedDBConnection DBConnection { get; }

		public IQueryBuilderResult Handle(QueryBuilderQuery query)
		{
			OverallQueryStructure data = ConstructStructure(query);
			// Runs after construction and before the SQL builders, so both the main and total SQL
			// see the common properties.
			SetCommonPropertiesForStructure.ForQueryBuilderQuery(data, query);

			// The main and total SQL are built from the same structure instance, so their columns
			// and selections line up.
			var mainSql = new SqlBuilders.MainSqlBuilder().Handle(data);
			var totalSql = new SqlBuilders.TotalSqlBuilder().Handle(data);

			// Formatting comes from property and measure columns only, in that order.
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
			// Total mode needs only the current period range, worked out from the query's defined
			// period and the supplied current date.
			var periodStartAndEnd = GetPeriodStartAndEnd(query.DatabaseMetadata, query.QueryPeriod, query.CurrentDate);
			// One lookup helper resolves the dimension and stream IDs and is also passed into the
			// request, so every lookup uses the same metadata.
			var metadataLookup = new MetadataLookupHelper(query.DatabaseMetadata);

			var queryStructure = new ConstructOverallQueryStructure().Handle(new ConstructOverallQueryStructureQuery
			{
				Query = query.Query,
				DimensionID = metadataLookup.GetDimensionId(query.Query.View.Dimension),
				PeriodStartAndEnd = periodStartAndEnd,
				StreamID = metadataLookup.GetStreamId(query.Query.View.Stream),
				MeasureFormattingProvider = query.MeasureFormattingProvider,
				MetadataLookupHelper = metadataLookup,
				PeriodTypeID = query.QueryPeriod.PeriodTypeID,
				DBConnection = DBConnection,
				Restrictions = query.Restriction,
				QueryFlags = query.QueryFlags
			});

			return queryStructure;
		}

		/// <summary>
		/// Delegates to DetermineCurrentPeriodStartAndEnd, which gets the database's period types
		/// so it can interpret the defined period.
		/// </summary>
		private PeriodStartAndEnd GetPeriodStartAndEnd(DatabaseMetadata databaseMetadata, IDefinedPeriod queryPeriod, DateTime currentDate)
		{
			return new DetermineCurrentPeriodStartAndEnd().Handle(new DeterminePeriodStartAndEndQuery
			{
				QueryPeriod = queryPeriod,
				CurrentDate = currentDate,
				DatabasePeriodTypes = databaseMetadata.PeriodTypes,
			});
		}
	}
}
