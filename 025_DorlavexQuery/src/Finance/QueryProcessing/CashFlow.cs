/*
 * Prepares cash-flow additional query results, then merges them into the level results with the
 * same level. Balance-sheet-style results get any missing measure columns added as zero-filled
 * doubles, using the first level query's headers. Retained-earnings results are rewritten with
 * info fetched once per request. MergeQueries folds each matching result into its level table.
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
	public static class CashFlow
	{
		public static IEnumerable<AdditionalQueryResult> ProcessAdditionalQueries(
			IQueryRequest request,
			IQueryHandler<QuerySqlRunnerQuery, DataTable> sqlRunner,
			IEnumerable<LevelQueryResult> levels, 
			IEnumerable<AdditionalQueryResult> additional)
		{
			// Throws if levels is empty, and only the first level's headers are used as measure
			// columns.
			var valueColumnNames = levels.First().Query.QueryXml.Columns.Select(c => c.Header).ToArray();

			var retainedEarningsInfo = RetainedEarningsUtilities.GetRetainedEarningsInfo(sqlRunner, request);

			return additional
				.Select(t =>
				{
					switch (t.Query.Mode)
					{
						case "CashFlowBSQueryGenerator":
							// Changes the table in place, so the same result object is returned.
							AddIfNotExistsMeasureColumns(valueColumnNames, t.Result);
							return t;
						case "CashFlowRetainedEarningsQueryGenerator":
							// Passes false here, where the balance-sheet path passes true.
							var updated = RetainedEarningsUtilities.ProcessRetainedEarningsQuery(request.InputQueryXml, retainedEarningsInfo, t.Query, t.Result, false);
							return updated;
					}

					return t;
				}).ToArray();
		}
		
		public static void MergeQueries(IEnumerable<LevelQueryResult> levels, IEnumerable<AdditionalQueryResult> additionalQueryResults)
		{
			var additionalModes = new[]{"CashFlowBSQueryGenerator", "CashFlowRetainedEarningsQueryGenerator" };

			var additional = additionalQueryResults.Where(q => additionalModes.Contains(q.Query.Mode));

			// GroupJoin visits every level, and a level with no matching additional result gets an
			// empty group and stays unchanged.
			var joined = levels.GroupJoin(additional, l => l.Query.Level, a => a.Query.Level, (l, aa) => (l, aa));

			foreach (var (level, additionalQueries) in joined)
			{
				MergeQueries(level, additionalQueries);
			}
		}

		private static void MergeQueries(LevelQueryResult level, IEnumerable<AdditionalQueryResult> additional)
		{
			var levelColumnNames = Utilities.GetLevelColumnNames(level.Query.Level.GetValueOrDefault());
			var queryColumnNames = level.Query.QueryXml.Columns.Select(c => c.Header).ToArray();

			// Each result is merged in turn into the same level table.
			foreach (var (_, result) in additional)
			{
				Utilities.MergeDataTables(level.Result, levelColumnNames, queryColumnNames, result);
			}
		}

		private static void AddIfNotExistsMeasureColumns(IEnumerable<string> measureColumnNames, DataTable dataTable)
		{
			foreach (var measureColumnName in measureColumnNames)
			{
				// Existing columns keep their values, and only absent headers are added.
				if (dataTable.Columns.Contains(measureColumnName)) continue;

				var column = new DataColumn(measureColumnName, typeof(double));
				column.DefaultValue = 0.0;
				dataTable.Columns.Add(column);
			}
		}
	}
}
