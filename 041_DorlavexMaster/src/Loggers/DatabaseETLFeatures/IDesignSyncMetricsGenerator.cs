/*
 * Returns integer counts for sync scripts, sources, items and views, including views that
 * reference other databases, plus distinct script runs over the last seven days.
 */
namespace Dorlavex.Master.Loggers.DatabaseETLFeatures
{
    public interface IDesignSyncMetricsGenerator
    {
        /// <summary>
        /// Every member takes no arguments and returns int, so the scope being counted comes from
        /// the implementation's own state.
        /// </summary>
        int GetEnabledSyncScriptsCount();
        int GetTotalItemsCount();
        int GetTotalSyncScriptsCount();
        int GetTotalSourcesCount();
        int GetReferencedSourcesCount();
        int GetReferencedUserSourcesCount();
        int GetViewReferencesCount();
        int GetSyncScriptsInReferencedSourcesCount();
        int GetReferencedItemsCount();
        int GetReferencedViewsCount();
        int GetViewsReferencingNonItemTablesCount();
        int GetViewsReferencingRebatesDatabaseCount();
        int GetViewsReferencingCRMDatabaseCount();
        int GetViewsReferencingMasterDatabaseCount();
        int GetViewsReferencingItemsFromNonReferencedSourcesCount();
        int GetLastSevenDaysDistinctSyncScriptRunsCount();
    }
}
