/*
 * Runs the two SQL statements of a built count-measure query and packages the results. The main
 * SQL runs first, then the total SQL; each is rendered from its fragment to text and passed to the
 * injected runner. Both tables then go through the display step and are returned with a copy of
 * the formatting list.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure;
using Shared.CQS;
using System.Data;
using System.Linq;

namespace Dorlavex.Query.QueryProcessing.CountMeasures
{
	internal class CountMeasuresQueryRunner : IQueryHandler<CountMeasuresQueryRunnerCommand, CountMeasureQueryResult>
	{
		private IQueryHandler<QuerySqlRunnerQuery, DataTable> QueryRunner { get; }

		public CountMeasuresQueryRunner(IQueryHandler<QuerySqlRunnerQuery, DataTable> queryRunner)
		{
			this.QueryRunner = queryRunner;
		}

		public CountMeasureQueryResult Handle(CountMeasuresQueryRunnerCommand command)
		{
			var dataTable = this.QueryRunner.Handle(new QuerySqlRunnerQuery { Sql = ConvertQueryFragmentToString.ForQueryFragment(command.QueryBuilderResult.MainSql) });
			var totalDataTable = this.QueryRunner.Handle(new QuerySqlRunnerQuery { Sql = ConvertQueryFragmentToString.ForQueryFragment(command.QueryBuilderResult.TotalSql) });
			var queryStructure = command.QueryBuilderResult;

			// Its return value is not used. The tables passed in are the same objects placed in
			// the result, so any changes it makes to them reach the caller.
			new ProcessCountMeasuresResultForDisplay().Handle(new ProcessCountMeasureResultForDisplayCommand { CountMeasuresResult = dataTable, CountMeasuresTotalResult = totalDataTable, Query = command.Query, Result= queryStructure });

			var formatting = queryStructure.Formatting.ToList();

			return new CountMeasureQueryResult { MainDataTable = dataTable, TotalDataTable = totalDataTable, Formatting= formatting };
		}
	}
}
