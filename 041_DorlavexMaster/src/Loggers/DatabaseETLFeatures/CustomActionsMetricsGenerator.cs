/*
 * Counts the custom-action summaries handed in at construction: how many distinct IDs had a job
 * start in the past seven days, and how many summaries carry each of three language tags. Every
 * method enumerates the stored sequence again, so a lazy source is re-run on each call.
 */
using Dorlavex.Master.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.Loggers.DatabaseETLFeatures;

public class CustomActionsMetricsGenerator : ICustomActionsMetricsGenerator
{
    private IEnumerable<CustomActionSummary> CustomActions { get; }

    public CustomActionsMetricsGenerator(IEnumerable<CustomActionSummary> customActions)
    {
        CustomActions = customActions;
    }

    /// <summary>
    /// Summaries without a JobStart are skipped, and repeated rows for one ID count once, so three
    /// recent runs of action 5 add 1. The cutoff is UTC now minus seven days.
    /// </summary>
    public int GetLastSevenDaysDistinctCustomActionRunsCount()
    {
        return CustomActions
            .Where(ca => ca.JobStart != null && ca.JobStart >= DateTime.UtcNow.AddDays(-7))
            .Select(ca => ca.ID)
            .Distinct()
            .Count();
    }

    /// <summary>
    /// Language matching is exact, case-sensitive string equality, so "c#" is not counted.
    /// </summary>
    public int GetTotalCSharpCustomActionsCount()
    {
        return CustomActions.Count(ca => ca.Language == "C#");
    }

    public int GetTotalJsonSyncCustomActionsCount()
    {
        return CustomActions.Count(ca => ca.Language == "JSON Sync");
    }

    public int GetTotalSQLCustomActionsCount()
        {
            return CustomActions.Count(ca => ca.Language == "SQL");
        }
}
