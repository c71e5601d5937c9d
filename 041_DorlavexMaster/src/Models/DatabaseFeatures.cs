/*
 * Gathers the options a database build reads: compression types for four kinds of table come from
 * system settings, and on/off switches are mostly copied straight from feature flags. A few
 * switches combine several sources, as the constructor shows. The parameterless constructor leaves
 * every property at its default, so the get-only switches stay false there.
 */
using System;
using Dorlavex.Constants.ETL;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Repositories;

namespace Dorlavex.Master.Models
{
	public class DatabaseFeatures
	{
		public DataCompressionType DataCompressionTypeIndexedViews { get; set; }
		public DataCompressionType DataCompressionTypeQuantaTables { get; set; }
		public DataCompressionType DataCompressionTypeQuantaPeriodTables { get; set; }
		public DataCompressionType DataCompressionTypeAncillaryTables { get; set; }
		public bool EnableBuildViewInlineSql { get; set; }
		public bool EnableDatabaseClusteredIndexing { get; set; }
		public bool EnableMaxDBSize { get; set; }
		public bool IgnoreShrinkDatabaseStep { get; set; }
		public bool EnableQuickerDatabaseBuilds { get; set; }
		public bool ForceColumnStoreIndexing { get; set; }
		/// <summary>
		/// These two are get-only, so only the constructor sets them. Each needs the financial
		/// statements licence plus two feature flags.
		/// </summary>
		public bool EtlExcludeTrialBalance { get; }
		public bool FsRetainedEarningsMappingIsEnabled { get; }
		public bool SkipSummaryPeriodViewCreation { get; set; }
		public bool EtlEnableFinancialDatabaseLoadOptimization { get; set; }
		
		[Obsolete("This Constructor shouldn't be used for testing anymore - mock it instead")]
		public DatabaseFeatures() { }

        public DatabaseFeatures(ISystemSettingRepository systemSettings, IFeatureFlagRepository featureFlags,
            ILicenceSettingContext licenseSettingsContext, bool isCloudy)
        {
            // Compression types come from system settings, not from feature flags.
            DataCompressionTypeAncillaryTables = systemSettings.DataCompressionType_BuildDBAncillaryTables;
            DataCompressionTypeIndexedViews = systemSettings.DataCompressionType_BuildDBIndexedViews;
            DataCompressionTypeQuantaTables = systemSettings.DataCompressionType_BuildDBQuantaTables;
            DataCompressionTypeQuantaPeriodTables = systemSettings.DataCompressionType_BuildDBQuantaPeriodTables;
            IgnoreShrinkDatabaseStep = featureFlags.Feature_IgnoreDatabaseShrink;
            EnableBuildViewInlineSql = featureFlags.Feature_EnableBuildViewInlineSql;
            EnableDatabaseClusteredIndexing = featureFlags.Feature_EnableBuildDatabaseClusteredIndexing;
            EnableMaxDBSize = featureFlags.Feature_EnableMaxDBSize;
            EnableQuickerDatabaseBuilds = featureFlags.Feature_EnableQuickerDatabaseBuilds;
            // A cloud deployment forces columnstore indexing whatever the flag says; otherwise the
            // flag decides.
            ForceColumnStoreIndexing = isCloudy || featureFlags.Feature_ForceColumnStoreIndexing;
            // True only when the financial statements licence, the exclude-trial-balance flag and
            // the FS app flag are all on; any one of them off makes it false.
            EtlExcludeTrialBalance = licenseSettingsContext.Licence_Financial_Statements &&
                                     featureFlags.Feature_ETL_ExcludeTrialBalance &&
                                     featureFlags.Feature_FSApp;
            FsRetainedEarningsMappingIsEnabled = licenseSettingsContext.Licence_Financial_Statements &&
                                                 featureFlags.Feature_FSRetainedEarnings && featureFlags.Feature_FSApp;
            EtlExcludeTrialBalance = licenseSettingsContext.Licence_Financial_Statements &&
                                     featureFlags.Feature_ETL_ExcludeTrialBalance &&
                                     featureFlags.Feature_FSApp;
            // The flag name differs from the property: the flag that avoids summary-period
            // dimension views drives this skip.
            SkipSummaryPeriodViewCreation = featureFlags.Feature_QEAvoidSummaryPeriodDimensionViews;
            EtlEnableFinancialDatabaseLoadOptimization = featureFlags.Feature_ETL_EnableFinancialDatabaseLoadOptimization;
        }
    }
}
