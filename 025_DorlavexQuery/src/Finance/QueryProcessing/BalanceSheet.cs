/*
 * Rewrites each balance-sheet current-year earnings query result using retained-earnings info
 * fetched once per request. It then merges those rewritten tables into the level results that have
 * the same level number. ProcessAdditionalQueries must run before MergeQueries, so that the merged
 * tables are the processed ones.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dorlavex.Query.Finance.Utilities;
using Dorlavex.Query.InternalResult;
using Dorlavex.Query.QueryProcessing;
using Shared.CQS;

namespace Dorlavex.Query.Finance.QueryProcessing
{
	public static class BalanceSheet
	{
		public static IEnumerable<AdditionalQueryResult> ProcessAdditionalQueries(
			IQueryRequest request,
			IQueryHandler<QuerySqlRunnerQuery, DataTable> sqlRunner,
			IEnumerable<AdditionalQueryResult> additional)
		{
			// Fetched once before the loop, so every matching query shares one SQL lookup.
			var retainedEarningsInfo = RetainedEarningsUtilities.GetRetainedEarningsInfo(sqlRunner, request);

			// ToArray runs the processing at once, and results in any other mode pass through
			// unchanged.
			return additional
				.Select(t => t.Query.Mode == "BalanceSheetCurrentYearEarningsQueryGenerator"
					? RetainedEarningsUtilities.ProcessRetainedEarningsQuery(request.InputQueryXml, retainedEarningsInfo, t.Query, t.Result, true)
					: t)
				.ToArray();
		}
		
		public static void MergeQueries(IEnumerable<LevelQueryResult> levels, IEnumerable<AdditionalQueryResult> additional)
		{
			var retainedEarningsQueries = additional
				.Where(q => q.Query.Mode == "BalanceSheetCurrentYearEarningsQueryGenerator")
				.ToArray();

			// This is an inner join, so a level with no earnings query at its level is left
			// untouched.
			var joined = levels.Join(retainedEarningsQueries, l => l.Query.Level, r => r.Query.Level, (l, r) => (l, r));

			foreach (var (level, retainedEarnings) in joined.ToArray())
			{
				MergeQueries(level, retainedEarnings);
			}
		}

		private static void MergeQueries(LevelQueryResult level, AdditionalQueryResult retainedEarnings)
		{
			var levelColumnNames = Utilities.GetLevelColumnNames(level.Query.Level.GetValueOrDefault());
			var queryColumnNames = level.Query.QueryXml.Columns.Select(c => c.Header).ToArray();
			Utilities.MergeDataTables(level.Result, levelColumnNames, queryColumnNames, retainedEarnings.Result);
		}
	}
}
