/*
 * Declares 57 boolean switches; 13 have only a getter and can be read but not changed through this
 * interface, while the other 44 also have a setter.
 */
namespace Dorlavex.Master.Repositories
{
    /// <summary>
    /// Product switches read from the master settings (global or for the current user).
    /// </summary>
    public interface IFeatureFlagRepository
    {
        /// <summary>
        /// Read-only, while the three header switches after it also have setters.
        /// </summary>
        bool DisableEnhancedProfileSecurity { get; }
        bool DisableFrameOptionsHeader { get; set; }
        bool DisablePerRouteSecurityHeaders { get; set; }
        bool EnableExtendedSecurityHeaders { get; set; }
        /// <summary>
        /// Start of eight read-only Feature_ switches that runs to
        /// Feature_DisableGlobalSessionLock.
        /// </summary>
        bool Feature_CoreGlobalNavigation { get; }
        bool Feature_CoreNewGenCharts { get; }
        bool Feature_CoreDevNewGenCharts { get; }
        bool Feature_CustomLogoEnabled { get; }
        bool Feature_CustomActionConfigEditor { get; }
        bool Feature_PostSyncActions { get; }
        bool Feature_Dashboard_CacheSummaryWidgetValues { get; }
        bool Feature_DisableGlobalSessionLock { get; }
        /// <summary>
        /// From here settable switches dominate; only Feature_HangfireBuildDelay and the three from
        /// Feature_ETL_EnableFinancialDatabaseLoadOptimization to Feature_NewNavigationSwitch lack
        /// a setter.
        /// </summary>
        bool Feature_DisablePartPatching { get; set; }
        bool Feature_DisableMultipleTransGuard { get; set; }
        bool Feature_EnableBuildDatabaseClusteredIndexing { get; set; }
        bool Feature_EnableBuildViewInlineSql { get; set; }
        bool Feature_EnableCustomActionCSharpAccess { get; set; }
        bool Feature_EnableCustomActionCSharpUseS3 { get; set; }
        bool Feature_EnableQuickerDatabaseBuilds { get; set; }
        bool Feature_EnableMaxDBSize { get; set; }
        /// <summary>
        /// Feature_FSApp to Feature_FSInverseVariance form a run of thirteen settable switches
        /// sharing the FS prefix.
        /// </summary>
        bool Feature_FSApp { get; set; }
        bool Feature_FSHome { get; set; }
        bool Feature_FSCellCommentary { get; set; }
        bool Feature_FSHybridStreams { get; set; }
        bool Feature_FSLevels { get; set; }
        bool Feature_FSRetainedEarnings { get; set; }
        bool Feature_FSTrialBalance2 { get; set; }
        bool Feature_FSWalkthroughs { get; set; }
        bool Feature_FSMultiCurrency { get; set; }
        bool Feature_FSNewExports { get; set; }
        bool Feature_FSGroups { get; set; }
        bool Feature_FSCreateBudget { get; set; }
        bool Feature_FSInverseVariance { get; set; }
        bool Feature_HangfireBuildDelay { get; }
        bool Feature_IgnoreDatabaseShrink { get; set; }
        bool Feature_In_App_Campaign { get; set; }
        bool Feature_NonUniqueEmail { get; set; }
        bool Feature_DashboardLazyLoading { get; set; }
        /// <summary>
        /// The only member not starting with Feature_, Disable or Enable; it is a bool switch like
        /// the rest.
        /// </summary>
        bool User_ReactHomePage { get; set; }
        bool Feature_ETL_EnableHideExportParameters { get; set; }
        bool Feature_ETL_EnableDorlavexConnect { get; set; }
        /// <summary>
        /// A separate settable member from Feature_EnableQuickerDatabaseBuilds, so each is read and
        /// written on its own.
        /// </summary>
        bool Feature_EnableQuickerDatabaseBuildsV2 { get; set; }
        bool Feature_ETL_ExcludeTrialBalance { get; set; }
        bool Feature_ETL_EnableFinancialDatabaseLoadOptimization { get; }
        bool Feature_NewNavigation { get; }
        /// <summary>
        /// Last read-only switch; every member after it has a setter.
        /// </summary>
        bool Feature_NewNavigationSwitch { get; }
        bool Feature_ForceColumnStoreIndexing { get; set; }
        bool Feature_Analytics_DisablePGMNestedGrid { get; set; }
        bool Feature_DisableAnalyticsExpressionParsing { get; set; }
        bool Feature_EnableAnalyticsUpdateAlertCacheAfterBuild { get; set; }
        bool Feature_QEAvoidSummaryPeriodDimensionViews { get; set; }
        bool Feature_LegacyApiAuthN { get; set; }
        bool Feature_NewAdminApp { get; set; }
        bool Feature_EnableDatabaseEditing { get; set; }
        /// <summary>
        /// Feature_GlobalUserIds, Feature_GlobalDatabaseIds and Feature_GlobalStatementIds are
        /// three independent settable flags; nothing in this interface ties their values together.
        /// </summary>
        bool Feature_GlobalUserIds { get; set; }
        bool Feature_GlobalDatabaseIds { get; set; }
        bool Feature_GlobalStatementIds { get; set; }
    }
}
