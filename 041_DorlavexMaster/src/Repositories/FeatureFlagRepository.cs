/*
 * Exposes named feature switches as boolean properties, each backed by a stored setting that is
 * read and written through IBaseSettingContext. Getters use one of two lookups:
 * FindGlobalValue_Bool for instance-wide settings, or FindFeatureFlagSettingForCurrentUser for
 * flags the setting context resolves for the signed-in user. Each getter falls back to false
 * unless noted. Setters, where present, write the global value through SetGlobalValue_Bool. The
 * exception is User_ReactHomePage, which writes a user-managed setting through ISettingContext. A
 * few flags treat an unset value as on, and the organisation captured at construction supplies one
 * default.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Dorlavex.Identity;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.Master.Settings;

using Shared.App.Session;

namespace Dorlavex.Master.Repositories
{
    /// <summary>
    /// Keeps no copy of flag values: each property access calls the setting context again, so a
    /// value stored elsewhere shows on the next read.
    /// </summary>
    public class FeatureFlagRepository : IFeatureFlagRepository
    {
        private const bool DEFAULT_FEATURE_GLOBAL_USER_IDS = false;
        private const bool DEFAULT_FEATURE_GLOBAL_DATABASE_IDS = false;
        private const bool DEFAULT_FEATURE_GLOBAL_STATEMENT_IDS = false;

        /// <summary>
        /// Source of every getter's value and of every global write in this class.
        /// </summary>
        private IBaseSettingContext BaseSettingContext { get; }
        /// <summary>
        /// Used only by the User_ReactHomePage setter, to store a user-managed setting.
        /// </summary>
        private ISettingContext SettingContext { get; }
        /// <summary>
        /// Taken once in the constructor; User_ReactHomePage uses its IsCloud value as a default.
        /// </summary>
        private IOrganisation Organisation { get; }

        public FeatureFlagRepository(IBaseSettingContext baseSettingContext, ISettingContext settingContext, IOrganisationProvider organisationProvider)
        {
            BaseSettingContext = baseSettingContext;
            SettingContext = settingContext;
            // The organisation is read from the provider here, at construction, not on each
            // access, so this instance keeps the value the provider returned when it was built.
            Organisation = organisationProvider.Organisation;
        }

        #region Global features

        /// <summary>
        /// Read-only: with no setter, this global setting can only be changed outside this class.
        /// </summary>
        public bool DisableEnhancedProfileSecurity => BaseSettingContext.FindGlobalValue_Bool("DisableEnhancedProfileSecurity", false);

        /// <summary>
        /// Getter and setter share one literal key and both use the global calls. The two header
        /// flags that follow use the same pattern.
        /// </summary>
        public bool DisableFrameOptionsHeader
        {
            get => BaseSettingContext.FindGlobalValue_Bool("DisableFrameOptionsHeader", false);
            set => BaseSettingContext.SetGlobalValue_Bool("DisableFrameOptionsHeader", value);
        }

        public bool DisablePerRouteSecurityHeaders
        {
            get => BaseSettingContext.FindGlobalValue_Bool("DisablePerRouteSecurityHeaders", false);
            set => BaseSettingContext.SetGlobalValue_Bool("DisablePerRouteSecurityHeaders", value);
        }

        public bool EnableExtendedSecurityHeaders
        {
            get => BaseSettingContext.FindGlobalValue_Bool("EnableExtendedSecurityHeaders", false);
            set => BaseSettingContext.SetGlobalValue_Bool("EnableExtendedSecurityHeaders", value);
        }

        /// <summary>
        /// The key comes from nameof, so renaming this property changes which stored setting it
        /// reads. The same holds for every flag below that is keyed by nameof.
        /// </summary>
        public bool Feature_CoreGlobalNavigation => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
            nameof(Feature_CoreGlobalNavigation),
            false);

        /// <summary>
        /// On by default: if the global setting is null or empty, the first test short-circuits to
        /// true and the current-user lookup is never called. Once any global value is stored, the
        /// result is whatever FindFeatureFlagSettingForCurrentUser returns, with false as its
        /// fallback. For example, a stored false-valued setting no longer counts as unset, so the
        /// user lookup decides.
        /// </summary>
        public bool Feature_CoreNewGenCharts => string.IsNullOrEmpty(BaseSettingContext.GetGlobalSettingValueOrDefault(nameof(Feature_CoreNewGenCharts)))
                                                || BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                                                    nameof(Feature_CoreNewGenCharts),
                                                    false);

        /// <summary>
        /// Uses its own key, separate from Feature_CoreNewGenCharts, and unlike that flag it is off
        /// when unset.
        /// </summary>
        public bool Feature_CoreDevNewGenCharts => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
            nameof(Feature_CoreDevNewGenCharts),
            false);

        public bool Feature_CustomLogoEnabled => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
            nameof(Feature_CustomLogoEnabled),
            false);

        public bool Feature_CustomActionConfigEditor => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
            nameof(Feature_CustomActionConfigEditor),
            false);

        /// <summary>
        /// Global-only read whose literal key equals the property name; there is no setter.
        /// </summary>
        public bool Feature_PostSyncActions => BaseSettingContext.FindGlobalValue_Bool(
            "Feature_PostSyncActions",
            false);

        public bool Feature_Dashboard_CacheSummaryWidgetValues =>
            BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
            nameof(Feature_Dashboard_CacheSummaryWidgetValues),
            false);

        public bool Feature_DisableGlobalSessionLock => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
            nameof(Feature_DisableGlobalSessionLock),
            false);

        /// <summary>
        /// The getter uses the current-user lookup while the setter writes the global value, so
        /// reading and writing go through different calls. Most of the read-write Feature_
        /// properties below follow the same split.
        /// </summary>
        public bool Feature_DisablePartPatching
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                nameof(Feature_DisablePartPatching),
                false);
            set => BaseSettingContext.SetGlobalValue_Bool(nameof(Feature_DisablePartPatching), value);
        }

        public bool Feature_DisableMultipleTransGuard
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                nameof(Feature_DisableMultipleTransGuard),
                false);
            set => BaseSettingContext.SetGlobalValue_Bool(nameof(Feature_DisableMultipleTransGuard), value);
        }

        public bool Feature_EnableBuildDatabaseClusteredIndexing
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                nameof(Feature_EnableBuildDatabaseClusteredIndexing),
                false);
            set => BaseSettingContext.SetGlobalValue_Bool(nameof(Feature_EnableBuildDatabaseClusteredIndexing), value);
        }

        public bool Feature_EnableBuildViewInlineSql
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                nameof(Feature_EnableBuildViewInlineSql),
                false);
            set => BaseSettingContext.SetGlobalValue_Bool(nameof(Feature_EnableBuildViewInlineSql), value);
        }

        /// <summary>
        /// The stored key omits "Enable" from the property name, so code that reads or writes this
        /// setting directly must use the literal key. Both get and set are global-only.
        /// </summary>
        public bool Feature_EnableCustomActionCSharpAccess
        {
            get => BaseSettingContext.FindGlobalValue_Bool(
                "Feature_CustomActionCSharpAccess",
                false);
            set => BaseSettingContext.SetGlobalValue_Bool("Feature_CustomActionCSharpAccess", value);
        }

        /// <summary>
        /// Same naming split as the previous flag: the key is Feature_CustomActionCSharpUseS3, not
        /// the property name.
        /// </summary>
        public bool Feature_EnableCustomActionCSharpUseS3
        {
            get => BaseSettingContext.FindGlobalValue_Bool(
                "Feature_CustomActionCSharpUseS3",
                false);
            set => BaseSettingContext.SetGlobalValue_Bool("Feature_CustomActionCSharpUseS3", value);
        }

        public bool Feature_EnableQuickerDatabaseBuilds
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                nameof(Feature_EnableQuickerDatabaseBuilds),
                false);
            set => BaseSettingContext.SetGlobalValue_Bool(nameof(Feature_EnableQuickerDatabaseBuilds), value);
        }

        public bool Feature_EnableMaxDBSize
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                nameof(Feature_EnableMaxDBSize),
                false);
            set => BaseSettingContext.SetGlobalValue_Bool(nameof(Feature_EnableMaxDBSize), value);
        }

        public bool Feature_FSApp
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                nameof(Feature_FSApp),
                false);
            set => BaseSettingContext.SetGlobalValue_Bool(nameof(Feature_FSApp), value);
        }

        public bool Feature_FSHome
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                nameof(Feature_FSHome),
                false);
            set => BaseSettingContext.SetGlobalValue_Bool(nameof(Feature_FSHome), value);
        }

        public bool Feature_FSCellCommentary
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                nameof(Feature_FSCellCommentary),
                false);
            set => BaseSettingContext.SetGlobalValue_Bool(nameof(Feature_FSCellCommentary), value);
        }

        public bool Feature_FSHybridStreams
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                nameof(Feature_FSHybridStreams),
                false);
            set => BaseSettingContext.SetGlobalValue_Bool(nameof(Feature_FSHybridStreams), value);
        }

        public bool Feature_FSLevels
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                nameof(Feature_FSLevels),
                false);
            set => BaseSettingContext.SetGlobalValue_Bool(nameof(Feature_FSLevels), value);
        }

        public bool Feature_FSRetainedEarnings
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                nameof(Feature_FSRetainedEarnings),
                false);
            set => BaseSettingContext.SetGlobalValue_Bool(nameof(Feature_FSRetainedEarnings), value);
        }

        public bool Feature_FSTrialBalance2
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                nameof(Feature_FSTrialBalance2),
                false);
            set => BaseSettingContext.SetGlobalValue_Bool(nameof(Feature_FSTrialBalance2), value);
        }

        public bool Feature_FSWalkthroughs
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                nameof(Feature_FSWalkthroughs),
                false);
            set => BaseSettingContext.SetGlobalValue_Bool(nameof(Feature_FSWalkthroughs), value);
        }

        /// <summary>
        /// The stored key is the literal Feature_FSMC, not the property name, so renaming this
        /// property leaves the setting it reads unchanged.
        /// </summary>
        public bool Feature_FSMultiCurrency
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                "Feature_FSMC",
                false);
            set => BaseSettingContext.SetGlobalValue_Bool("Feature_FSMC", value);
        }

        public bool Feature_FSNewExports
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                nameof(Feature_FSNewExports),
                false);
            set => BaseSettingContext.SetGlobalValue_Bool(nameof(Feature_FSNewExports), value);
        }

        public bool Feature_FSGroups
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                nameof(Feature_FSGroups),
                false);
            set => BaseSettingContext.SetGlobalValue_Bool(nameof(Feature_FSGroups), value);
        }

        public bool Feature_FSCreateBudget
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                nameof(Feature_FSCreateBudget),
                false);
            set => BaseSettingContext.SetGlobalValue_Bool(nameof(Feature_FSCreateBudget), value);
        }

        public bool Feature_FSInverseVariance
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                nameof(Feature_FSInverseVariance),
                false);
            set => BaseSettingContext.SetGlobalValue_Bool(nameof(Feature_FSInverseVariance), value);
        }

        /// <summary>
        /// Read-only current-user flag; there is no setter.
        /// </summary>
        public bool Feature_HangfireBuildDelay => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(nameof(Feature_HangfireBuildDelay), false);

        public bool Feature_IgnoreDatabaseShrink
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(nameof(Feature_IgnoreDatabaseShrink), false);
            set => BaseSettingContext.SetGlobalValue_Bool(nameof(Feature_IgnoreDatabaseShrink), value);
        }

        /// <summary>
        /// The literal key drops the underscores found in the property name.
        /// </summary>
        public bool Feature_In_App_Campaign
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                "Feature_InAppCampaign",
                false);
            set => BaseSettingContext.SetGlobalValue_Bool("Feature_InAppCampaign", value);
        }

        /// <summary>
        /// Global-only on both sides, like the header flags near the top.
        /// </summary>
        public bool Feature_NonUniqueEmail
        {
            get => BaseSettingContext.FindGlobalValue_Bool(
                "Feature_NonUniqueEmail",
                false);
            set => BaseSettingContext.SetGlobalValue_Bool("Feature_NonUniqueEmail", value);
        }

        public bool Feature_DashboardLazyLoading
        {
            // Like Feature_CoreNewGenCharts, a null or empty global value makes this true. Once
            // the setting is non-empty, the global boolean decides and no current-user lookup is
            // made. Example: with nothing stored the result is true; with a stored false value,
            // FindGlobalValue_Bool returns false.
            get => string.IsNullOrEmpty(BaseSettingContext.GetGlobalSettingValueOrDefault(nameof(Feature_DashboardLazyLoading)))
                   || BaseSettingContext.FindGlobalValue_Bool(
                       nameof(Feature_DashboardLazyLoading),
                       false);
            // Writes through the same key that the getter's emptiness test reads.
            set => BaseSettingContext.SetGlobalValue_Bool(nameof(Feature_DashboardLazyLoading), value);
        }

        #endregion

        #region User features

        /// <summary>
        /// Shows the new React home-page for the current user
        /// </summary>
        public bool User_ReactHomePage
        {
            get
            {
                // The default for the current-user lookup is the organisation's IsCloud. With no
                // setting stored, a cloud organisation gets true and any other organisation gets
                // false.
                return BaseSettingContext.FindFeatureFlagSettingForCurrentUser("UserReactHomepage",
                    Organisation.IsCloud);
            }
            set
            {
                // Writes through ISettingContext rather than BaseSettingContext, as a user-managed
                // setting under the same key the getter reads. value.ToString() stores "True" or
                // "False".
                SettingContext.CreateOrUpdateUserManagedDatabaseSetting(new Setting
                {
                    Name = "UserReactHomepage",
                    Value = value.ToString(),
                });
            }
        }

        #endregion

        /// <summary>
        /// Current-user read with a global write, keyed by nameof like the flags above.
        /// </summary>
        public bool Feature_ETL_EnableHideExportParameters
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                nameof(Feature_ETL_EnableHideExportParameters),
                false);
            set => BaseSettingContext.SetGlobalValue_Bool(
                nameof(Feature_ETL_EnableHideExportParameters),
                value);
        }

        public bool Feature_ETL_EnableDorlavexConnect
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                nameof(Feature_ETL_EnableDorlavexConnect),
                false);
            set => BaseSettingContext.SetGlobalValue_Bool(
                nameof(Feature_ETL_EnableDorlavexConnect),
                value);
        }

        /// <summary>
        /// Has its own key, independent of Feature_EnableQuickerDatabaseBuilds; setting one does
        /// not change the other.
        /// </summary>
        public bool Feature_EnableQuickerDatabaseBuildsV2
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                nameof(Feature_EnableQuickerDatabaseBuildsV2),
                false);
            set => BaseSettingContext.SetGlobalValue_Bool(
                nameof(Feature_EnableQuickerDatabaseBuildsV2), value);
        }

        public bool Feature_ETL_ExcludeTrialBalance
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                nameof(Feature_ETL_ExcludeTrialBalance),
                false);
            set => BaseSettingContext.SetGlobalValue_Bool(
                nameof(Feature_ETL_ExcludeTrialBalance),
                value);
        }

        /// <summary>
        /// The key differs from the property name, so renaming the property does not move the
        /// setting; read-only.
        /// </summary>
        public bool Feature_ETL_EnableFinancialDatabaseLoadOptimization => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
            "Feature_ETL_EnableQuickerFinancialDatabaseLoad",
            false);

        /// <summary>
        /// Feature_NewNavigation and Feature_NewNavigationSwitch use separate keys and are read
        /// independently; both are read-only.
        /// </summary>
        public bool Feature_NewNavigation => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(nameof(Feature_NewNavigation), false);

        public bool Feature_NewNavigationSwitch => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(nameof(Feature_NewNavigationSwitch), false);

        public bool Feature_ForceColumnStoreIndexing
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                nameof(Feature_ForceColumnStoreIndexing),
                false);
            set => BaseSettingContext.SetGlobalValue_Bool(
                nameof(Feature_ForceColumnStoreIndexing),
                value);
        }

        public bool Feature_Analytics_DisablePGMNestedGrid
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                nameof(Feature_Analytics_DisablePGMNestedGrid),
                false);
            set => BaseSettingContext.SetGlobalValue_Bool(nameof(Feature_Analytics_DisablePGMNestedGrid), value);
        }

        public bool Feature_DisableAnalyticsExpressionParsing
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                nameof(Feature_DisableAnalyticsExpressionParsing),
                false);
            set => BaseSettingContext.SetGlobalValue_Bool(nameof(Feature_DisableAnalyticsExpressionParsing), value);
        }

        public bool Feature_EnableAnalyticsUpdateAlertCacheAfterBuild
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                nameof(Feature_EnableAnalyticsUpdateAlertCacheAfterBuild),
                false);
            set => BaseSettingContext.SetGlobalValue_Bool(nameof(Feature_EnableAnalyticsUpdateAlertCacheAfterBuild), value);
        }

        public bool Feature_QEAvoidSummaryPeriodDimensionViews
        {
            get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
                nameof(Feature_QEAvoidSummaryPeriodDimensionViews),
                false);
            set => BaseSettingContext.SetGlobalValue_Bool(nameof(Feature_QEAvoidSummaryPeriodDimensionViews), value);
        }

        /// <summary>
        /// Global-only read and write, using a literal key.
        /// </summary>
        public bool Feature_LegacyApiAuthN
        {
            get => BaseSettingContext.FindGlobalValue_Bool(
                "Feature_LegacyApiAuthN",
                false);

            set => BaseSettingContext.SetGlobalValue_Bool("Feature_LegacyApiAuthN", value);
        }

        /// <summary>
        /// Follows the same split as the other read-write flags (current-user read, global write),
        /// with the getter written on the declaration line.
        /// </summary>
        public bool Feature_NewAdminApp { get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(nameof(Feature_NewAdminApp), false);
            set => BaseSettingContext.SetGlobalValue_Bool(nameof(Feature_NewAdminApp), value);
        }

        public bool Feature_EnableDatabaseEditing { get => BaseSettingContext.FindFeatureFlagSettingForCurrentUser(
            nameof(Feature_EnableDatabaseEditing), false);
            set => BaseSettingContext.SetGlobalValue_Bool(
                nameof(Feature_EnableDatabaseEditing),
                value);
        }

        #region Obsolete Features
        /// <summary>
        /// These three flags are plain global booleans with literal keys. They are read and written
        /// through the global calls and are off when unset.
        /// </summary>
        public bool Feature_GlobalUserIds
        {
            get => BaseSettingContext.FindGlobalValue_Bool(
                "Feature_GlobalUserIds",
                false);
            set => BaseSettingContext.SetGlobalValue_Bool("Feature_GlobalUserIds", value);
        }

        public bool Feature_GlobalDatabaseIds
        {
            get => BaseSettingContext.FindGlobalValue_Bool(
                "Feature_GlobalDatabaseIds",
                false);
            set => BaseSettingContext.SetGlobalValue_Bool("Feature_GlobalDatabaseIds", value);
        }
        public bool Feature_GlobalStatementIds
        {
            get => BaseSettingContext.FindGlobalValue_Bool(
                "Feature_GlobalStatementIds",
                false);
            set => BaseSettingContext.SetGlobalValue_Bool("Feature_GlobalStatementIds", value);
        }

        #endregion
    }
}
