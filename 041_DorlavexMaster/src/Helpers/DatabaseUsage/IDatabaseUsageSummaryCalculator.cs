/*
 * Computes usage summaries for a set of database IDs over one time period; the result is an
 * IEnumerable, so callers should not assume it is materialised.
 */
using System.Collections.Generic;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Services.DatabaseBuild;

namespace Dorlavex.Master.Helpers.DatabaseUsage
{
	public interface IDatabaseUsageSummaryCalculator
	{
		IEnumerable<DatabaseUsageSummary> GetUsageSummariesForPeriod(IEnumerable<int> databaseIds, TimePeriod timePeriod);
	}
}
