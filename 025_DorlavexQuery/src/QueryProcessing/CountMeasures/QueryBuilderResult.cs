/*
 * Output of a mode query builder: SQL fragments for the main rows and the totals, formatting
 * strings and the overall structure. CountMeasuresQueryRunner runs both fragments.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder;
using System.Collections.Generic;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations;

namespace Dorlavex.Query.QueryProcessing.CountMeasures
{
	internal class QueryBuilderResult : IQueryBuilderResult
	{
		public IQueryFragment MainSql { get; set; }

		public IQueryFragment TotalSql { get; set; }

		public IList<string> Formatting { get; set; }

		public OverallQueryStructure QueryStructure { get; set; }
	}
}
