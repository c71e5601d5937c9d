/*
 * Runs a query through QueryRunner and copies each result part onto a new QueryResult. The parts
 * are the main rows, the pareto, total, market and average sets, the formatting, the row count,
 * the summaries, the column descriptions, the durations and the sort column. The call is then
 * timed and logged.
 */
using System;
using System.Diagnostics;
using Dorlavex.Query.Logging;
using Dorlavex.Query.QueryProcessing;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;
using Shared.CQS;

namespace Dorlavex.Query.CQS.RetrieveQueryResultQuery
{
	class RetrieveQueryResultQueryHandler : QueryEngineQueryHandler, IQueryHandler<IQueryRequest, QueryResult>
	{
		public RetrieveQueryResultQueryHandler(IQueryContext queryContext, IQueryFlags queryFlags)
			: base(queryContext, queryFlags)
		{
		}

		public QueryResult Handle(IQueryRequest query)
		{
			var queryResult = new QueryResult();

            // Two clocks are kept: a UTC wall-clock start time for LogQuery, and a stopwatch for
            // the duration.
            var startTime = DateTime.UtcNow;
			var queryTimer = Stopwatch.StartNew();

			using (var queryRunner = new QueryRunner(QueryContext, QueryFlags))
			{
				queryRunner.Process(query);

				// All values are copied out inside the using block, before the runner is disposed.
				queryResult.Main = queryRunner.Main;
				queryResult.Pareto = queryRunner.Pareto;
				queryResult.Total = queryRunner.Total;
                queryResult.Market = queryRunner.Market;
				queryResult.Average = queryRunner.Average;
				queryResult.Formatting = queryRunner.Formatting;
				queryResult.RowCount = queryRunner.RowCount;
				queryResult.Summaries = queryRunner.SummaryList;
				queryResult.ColumnDescriptions = queryRunner.ColumnDescriptions;
				queryResult.QeDuration = queryRunner.QeDuration;
				queryResult.SqlDuration = queryRunner.SqlDuration;
				queryResult.SortedColumnIndex = queryRunner.SortedColumnIndex;
			}

			// Logging happens only after Process returns, so a query that throws is not logged
			// here. The info entry is written only when DoLog is set, but LogQuery runs on every
			// successful call. Convert.ToInt32 throws OverflowException if the elapsed
			// milliseconds exceed int.MaxValue.
			if (query.DoLog)
			{ 
				QueryContext.InfoLogDestination.Save(new InfoEntry(query, Convert.ToInt32(queryTimer.ElapsedMilliseconds)));
			}
			QueryContext.LogQuery(query, Convert.ToInt32(queryTimer.ElapsedMilliseconds), startTime);

			return queryResult;
		}
	}
}
