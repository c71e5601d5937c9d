/*
 * Turns a parsed query into SQL for count measures by picking a builder from the view mode.
 * GenerateQuery packs all its inputs into one QueryBuilderQuery. It then hands that object to a
 * new Period, Total, Variance or Stream builder, each given the connection stored at construction,
 * and returns that builder's result unchanged.
 */
using Dorlavex.Query.MeasureFormatting;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;
using Shared.Sql.Connection;
using System;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.PeriodMode;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.TotalMode;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.VarianceMode;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.StreamMode;
using Dorlavex.Database.Metadata;

namespace Dorlavex.Query.QueryProcessing.CountMeasures
{
	internal class CountMeasureQueryConstructor
	{
		private IWrappedDBConnection DBConnection { get; }

		public CountMeasureQueryConstructor(IWrappedDBConnection dbConnection)
		{
			this.DBConnection = dbConnection;
		}

		public QueryBuilderImplementations.IQueryBuilderResult GenerateQuery(
			 QueryXml queryXml,
			 DatabaseMetadata databaseMetadata,
			 IDefinedPeriod queryPeriod,
			 System.DateTime currentDate,
			 NormalizedRestriction restriction,
			 MeasureFormattingProvider measureFormattingProvider,
			 IQueryFlags queryFlags)
		{
			var queryBuilderQuery = new QueryBuilderImplementations.QueryBuilderQuery
			{
				CurrentDate = currentDate,
				Query = queryXml,
				DatabaseMetadata = databaseMetadata,
				QueryPeriod = queryPeriod,
				Restriction = restriction,
				MeasureFormattingProvider = measureFormattingProvider,
				QueryFlags = queryFlags
			};
			// Mode names are matched exactly and case-sensitively. The four cases are the same set
			// CanRunCountMeasuresQuery accepts, so a query that passed that check never reaches
			// the default.
			switch (queryXml.View.Mode)
			{
				case "Period":
					return new PeriodModeQueryBuilder(this.DBConnection).Handle(queryBuilderQuery);
				case "Total":
					return new TotalModeQueryBuilder(this.DBConnection).Handle(queryBuilderQuery);
				case "Variance":
					return new VarianceModeQueryBuilder(this.DBConnection).Handle(queryBuilderQuery);
				case "Stream":
					return new StreamModeQueryBuilder(this.DBConnection).Handle(queryBuilderQuery);
				default:
					// Any other mode, null included, ends here with NotImplementedException.
					throw new System.NotImplementedException("This mode is not supported by the C# query engine.");
			}
		}
	}
}
