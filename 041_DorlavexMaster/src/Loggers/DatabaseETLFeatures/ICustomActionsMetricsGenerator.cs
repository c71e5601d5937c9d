/*
 * Returns integer counts of custom actions by kind, and of distinct runs over the last seven days.
 */
namespace Dorlavex.Master.Loggers.DatabaseETLFeatures
{
    public interface ICustomActionsMetricsGenerator
    {
        int GetTotalCSharpCustomActionsCount();
        int GetTotalSQLCustomActionsCount();
        int GetTotalJsonSyncCustomActionsCount();
        int GetLastSevenDaysDistinctCustomActionRunsCount();
    }
}
