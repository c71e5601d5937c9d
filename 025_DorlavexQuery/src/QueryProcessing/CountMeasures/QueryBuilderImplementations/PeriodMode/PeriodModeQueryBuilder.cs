/*
 * Builds the SQL for a period-mode query. The query structure is constructed first and common
 * properties from the incoming query are copied onto it. That same structure then feeds the main
 * SQL builder, the total SQL builder and the formatting lookup, and all four are returned
 * together.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.PeriodMode.QueryStructure;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.SqlBuilders;
using Shared.Sql.Connection;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.PeriodMode
{
	internal class PeriodModeQueryBuilder : IQueryBuilder
	{
		public PeriodModeQueryBuilder(IWrappedDBConnection dbConnection)
		{
			this.DBConnection = dbConnection;
		}

		/// <summary>
		/// Only passed on to ConstructQueryStructure; the builder uses it nowhere else.
		/// </summary>
		private IWrappedDBConnection DBConnection { get; }

		public IQueryBuilderResult Handle(QueryBuilderQuery query)
		{
			var queryStructure = new ConstructQueryStructure(this.DBConnection).Handle(new ConstructQueryStructureQuery
			{
				Metadata = query.DatabaseMetadata,
				QueryXml = query.Query,
				Restriction = query.Restriction,
				DefinedPeriod = query.QueryPeriod,
				CurrentDate = query.CurrentDate,
				MeasureFormattingProvider = query.MeasureFormattingProvider,
				QueryFlags = query.QueryFlags,
			});

			// Runs before the SQL builders read the structure, so whatever it sets there is
			// visible to them.
			SetCommonPropertiesForStructure.ForQueryBuilderQuery(queryStructure, query);

			var mainSql = new MainSqlBuilder().Handle(queryStructure);

			var totalSql = new TotalSqlBuilder().Handle(queryStructure);

			var formatting = BuilderHelpers.GetFormattingFromColumns(queryStructure.PropertyColumns, queryStructure.MeasureColumns);

			return new QueryBuilderResult
			{
				MainSql = mainSql,
				TotalSql = totalSql,
				Formatting = formatting,
				QueryStructure = queryStructure,
			};
		}
	}
}
