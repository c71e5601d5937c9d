/*
 * Prepares a database build by deciding which trigger flags the coming build carries and whether
 * the build may start now. GetNewBuildTriggerFlags checks the version, the build history, whether
 * the build database exists, the request type, the licence settings and the feature flags, and ORs
 * one bit into the result for each condition that holds. GetPreBuildStatus rejects a database that
 * is already building. Otherwise it resolves the project's sync items through the data pool and
 * hands them to a status provider chosen by the ETL sync processing strategy setting.
 */
using System;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.FS;
using Dorlavex.Master.Constants;
using Dorlavex.Master.DataProvenance;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Models;
using Dorlavex.Master.Repositories;
using Dorlavex.Sync.Processing.Settings;
using Dorlavex.Sync.Server;
using Shared;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Contexts.Database
{
    public class DatabasePreBuildHelper : IDatabasePreBuildHelper
    {
        public DatabasePreBuildHelper(
            ILogBuildContext logBuild,
            IMasterSqlConnectionCache masterSqlConnectionCache,
            ILicenceSettingContext licenceSettingContext,
            IProvenanceHelper provenanceHelper,
            IDataPool dataPool,
            IETLSyncProcessingStrategySetting etlSyncProcessingStrategySetting,
            IFeatureFlagRepository featureFlagRepository,
            IDatabaseLastUpdateChecker databaseLastUpdateChecker,
            IPreBuildStatusProviderFactory preBuildStatusProviderFactory
        )
        {
            LogBuild = logBuild;
            MasterSqlConnectionCache = masterSqlConnectionCache;
            LicenceSettingContext = licenceSettingContext;
            ProvenanceHelper = provenanceHelper;
            DataPool = dataPool;
            EtlSyncProcessingStrategySetting = etlSyncProcessingStrategySetting;
            FeatureFlagRepository = featureFlagRepository;
            DatabaseLastUpdateChecker = databaseLastUpdateChecker;
            PreBuildStatusProviderFactory = preBuildStatusProviderFactory;
        }

        private ILogBuildContext LogBuild { get; }

        private IMasterSqlConnectionCache MasterSqlConnectionCache { get; }

        private ILicenceSettingContext LicenceSettingContext { get; }

        private IProvenanceHelper ProvenanceHelper { get; }

        private IDataPool DataPool { get; }

        private IETLSyncProcessingStrategySetting EtlSyncProcessingStrategySetting { get; }

        private IFeatureFlagRepository FeatureFlagRepository { get; }

        private IDatabaseLastUpdateChecker DatabaseLastUpdateChecker { get; }

        private IPreBuildStatusProviderFactory PreBuildStatusProviderFactory { get; }

        /// <summary>
        /// The flags are built up from None, so the result holds exactly the conditions found true
        /// on this call. The stored flags on the database are neither read nor changed here.
        /// </summary>
        public TriggerBuildFlagsEnum GetNewBuildTriggerFlags(
            EFDatabase database,
            EFVersion latestVersion,
            DatabaseBuildRequestType buildRequestType,
            DateTimeOffset buildInitiationTimeInSuperUserTz,
            bool addingBuildTriggersSucceeded,
            Graph<Dependency> dbUsesWhat)
        {
            var triggers = TriggerBuildFlagsEnum.None;

            // The database's VersionID is compared with the latest version's Number. For example,
            // a database built from version 3 when the latest is 4 gets DesignVersionMismatch.
            if (database.VersionID != latestVersion.Number)
            {
                triggers |= TriggerBuildFlagsEnum.DesignVersionMismatch;
            }

            // While this feature flag is on, FirstBuildOfDay is never set, and the build history
            // is not read at all.
            if (!FeatureFlagRepository.Feature_QEAvoidSummaryPeriodDimensionViews)
            {
                var latestBuild = LogBuild.GetBuildHistory(database.ID).Latest;
                // With no previous build, Map yields nothing and the default false applies, so a
                // database that has never been built counts as its first build of the day.
                if (!latestBuild.Map(
                    historyRecord => historyRecord.IsInSameDayAs(buildInitiationTimeInSuperUserTz)
                ).GetValueOrDefault(false))
                {
                    triggers |= TriggerBuildFlagsEnum.FirstBuildOfDay;
                }
            }

            // The readiness check runs against the master's cached connection, looked up by
            // database name.
            if (!Utilities.DorlavexDatabaseIsReady(MasterSqlConnectionCache.WrappedSqlConnection, database.Name))
            {
                triggers |= TriggerBuildFlagsEnum.BuildDatabaseDoesNotExist;
            }

            // Only the two scheduled request types leave NonScheduled unset. Any other value,
            // including manual requests, sets it.
            switch (buildRequestType)
            {
                case DatabaseBuildRequestType.SCHEDULED_BY_TIME:
                case DatabaseBuildRequestType.SCHEDULED_BY_SYNC:
                    break;
                default:
                    triggers |= TriggerBuildFlagsEnum.NonScheduled;
                    break;
            }

            if (LicenceSettingContext.IsRebatesEnabled)
            {
                triggers |= TriggerBuildFlagsEnum.HasRebatesLicense;
            }

            if (LicenceSettingContext.IsCRMEnabled)
            {
                triggers |= TriggerBuildFlagsEnum.HasCRMLicense;
            }

            if (FeatureFlagRepository.Feature_EnableQuickerDatabaseBuildsV2)
            {
                // The || short-circuits. If adding build triggers failed, DataItemModified is set
                // without asking the update checker. Otherwise the checker decides from the
                // database's dependency graph.
                if (!addingBuildTriggersSucceeded || DatabaseLastUpdateChecker.AnyDependencyUpdatedSinceLastBuild(
                        database.ID, dbUsesWhat)
                   )
                {
                    triggers |= TriggerBuildFlagsEnum.DataItemModified;
                }
            }

            return triggers;
        }

        /// <summary>
        /// The result is AlreadyBuilding, or else whatever the strategy-specific provider decides
        /// for the resolved items.
        /// </summary>
        public PreBuildStatus GetPreBuildStatus(
            EFDatabase database,
            Dorlavex.Master.Models.Project.Project project,
            BuildRequestMetadata buildRequestMetadata)
        {
            // A build that another process has already started must finish first.
            if (database.Status == DatabaseStatuses.Building)
            {
                return PreBuildStatus.AlreadyBuilding;
            }

            // Items the data pool no longer knows (deleted since the design was saved) cannot be
            // syncing, so they are left out.
            var projectItems = project.SyncItemIDsInUse()
                .Select(itemID => DataPool.LookUp(itemID))
                .Where(item => item.HasValue)
                .Select(item => item.GetValueOrThrow())
                .ToList();

            // A provider is created on every call from the current typed value of the strategy
            // setting, so a change to that setting takes effect on the next call.
            return PreBuildStatusProviderFactory
                .CreatePreBuildStatusProvider(EtlSyncProcessingStrategySetting.TypedValue)
                .GetPreBuildStatus(database, projectItems, buildRequestMetadata);
        }
    }
}
