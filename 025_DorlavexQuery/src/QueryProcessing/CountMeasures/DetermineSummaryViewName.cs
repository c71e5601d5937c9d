/*
 * Finds the summary view for a set of dimension names and a period type. Each name is turned into
 * its metadata dimension ID, and GetSummaryView is asked for the matching view, whose name text is
 * returned.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.SqlBuilders;
using Shared.CQS;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Query.QueryProcessing.CountMeasures
{
	internal class DetermineSummaryViewName : IQueryHandler<DetermineSummaryViewNameQuery, string>
	{
		public string Handle(DetermineSummaryViewNameQuery query)
		{
			var dimensionIds = ResolveRequiredDimensionIDs(query.RequiredDimensions, query.DatabaseMetadata);

			return new GetSummaryView().Handle(new GetSummaryViewQuery
			{
				DimensionIds = dimensionIds,
				PeriodTypeId = query.QueryPeriodTypeId
			}).Name.Content;
		}

		private int GetDimensionID(string dimensionName, DatabaseMetadata databaseMetadata)
		{
			// Single throws if no dimension, or more than one, has exactly this name.
			return databaseMetadata.Dimensions.Single(dimension => dimension.Name == dimensionName).ID;
		}

		private IEnumerable<int> ResolveRequiredDimensionIDs(IEnumerable<string> requiredDimensions, DatabaseMetadata databaseMetadata)
		{
			// Lazy: names are resolved only when GetSummaryView enumerates the result, and again
			// on each enumeration.
			return requiredDimensions.Select(dimensionName => GetDimensionID(dimensionName, databaseMetadata));
		}
	}
}
