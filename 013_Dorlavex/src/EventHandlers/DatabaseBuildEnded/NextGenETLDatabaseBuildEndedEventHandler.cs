/*
 * Reacts to the end of a database build. It reads the per-database NextGen feature flag and the
 * BF_ETL setting, then branches on build status and flag. A successful build may start a
 * cube-to-models job, accept the designer build started at build start, or clear the NextGen
 * settings. A failed or cancelled build may restart the post-classic job. Decisions are stored
 * through the integration service as an ETL type plus a build version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using Dorlavex.App.Settings;
using Dorlavex.EventHandlers.DatabaseBuildStarted;
using Dorlavex.Jobs.NextGenETL;
using Dorlavex.Master.BuiltDatabase;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Events;
using Dorlavex.Master.Models;
using Dorlavex.Master.Settings.TypedValues;
using Shared.EventBus;
using Shared.Extensions;

namespace Dorlavex.EventHandlers.DatabaseBuildEnded
{
    public class NextGenETLDatabaseBuildEndedEventHandler : IEventHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public NextGenETLDatabaseBuildEndedEventHandler(
            Func<int, INextGenPostClassicBuildJobService> buildJobServiceFactory,
            Func<int, INextGenETLSettings> settingsFactory,
            Func<INextGenDatabaseIntegrationService> getNextGenDatabaseIntegrationService,
            Func<INextGenDesignerBuildSafetyChecker> designerBuildSafetyCheckerFactory,
            Func<int, INextGenDesignerBuildJobService> designerBuildJobServiceFactory,
            Func<ILicenceSettingContext> licenceSettingContextFactory)
        {
            BuildJobServiceFactory = buildJobServiceFactory ?? throw new ArgumentNullException(nameof(buildJobServiceFactory));
            SettingsFactory = settingsFactory ?? throw new ArgumentNullException(nameof(settingsFactory));
            GetNextGenDatabaseIntegrationService = getNextGenDatabaseIntegrationService ?? throw new ArgumentNullException(nameof(getNextGenDatabaseIntegrationService));
            DesignerBuildSafetyCheckerFactory = designerBuildSafetyCheckerFactory ?? throw new ArgumentNullException(nameof(designerBuildSafetyCheckerFactory));
            DesignerBuildJobServiceFactory = designerBuildJobServiceFactory ?? throw new ArgumentNullException(nameof(designerBuildJobServiceFactory));
            LicenceSettingContextFactory = licenceSettingContextFactory ?? throw new ArgumentNullException(nameof(licenceSettingContextFactory));
        }

        private Func<int, INextGenPostClassicBuildJobService> BuildJobServiceFactory { get; }
        private Func<int, INextGenDesignerBuildJobService> DesignerBuildJobServiceFactory { get; }
        private Func<INextGenDesignerBuildSafetyChecker> DesignerBuildSafetyCheckerFactory { get; }
        private Func<INextGenDatabaseIntegrationService> GetNextGenDatabaseIntegrationService { get; }
        private Func<ILicenceSettingContext> LicenceSettingContextFactory { get; }
        /// <summary>
        /// Invokes the factory on every access, so one handler call can obtain several service
        /// instances; SetCubeToModelsOptions reads it three times.
        /// </summary>
        private INextGenDatabaseIntegrationService NextGenDatabaseIntegrationService => GetNextGenDatabaseIntegrationService();
        private Func<int, INextGenETLSettings> SettingsFactory { get; }

        public void Handle(IEvent theEvent)
        {
            // Any event other than DatabaseBuildEndedEvent becomes null here and fails on the
            // first property read.
            Handle(theEvent as DatabaseBuildEndedEvent);
        }

        private void AddNextGenPermissionsToDatabase(int databaseID)
        {
            NextGenDatabaseIntegrationService.AddNextGenPermissionsToDatabase(databaseID);
        }

        /// <summary>
        /// Asks the designer build job service for the status of this build ID, which the start
        /// handler may have launched.
        /// </summary>
        private LambdaResponse GetDesignerBuildStatus(DatabaseBuildEndedEvent databaseBuildEndedEvent)
        {
            var service = DesignerBuildJobServiceFactory(databaseBuildEndedEvent.DatabaseID);
            var response = service.GetStatus(databaseBuildEndedEvent.BuildID, databaseBuildEndedEvent.DatabaseID);
            return response;
        }

        private INextGenETLSettings GetSettings(int databaseID)
        {
            return SettingsFactory(databaseID);
        }

        private void Handle(DatabaseBuildEndedEvent databaseBuildEndedEvent)
        {
            // Settings are read before the switch, so they are loaded even when the status leads
            // to no action.
            var settings = GetSettings(databaseBuildEndedEvent.DatabaseID);
            var nextGenETLSettingValue = settings.FeatureFlag.TypedValue;
            var bfETL = settings.BF_ETL.TypedValue;
            var status = databaseBuildEndedEvent.DatabaseBuildResult.Status;

            // Warning and any other status match no case and leave every setting unchanged.
            switch(status)
            {
                case BuildStatus.Success:
                    HandleBuildSuccess(databaseBuildEndedEvent, nextGenETLSettingValue, bfETL);
                    break;
                
                case BuildStatus.Cancelled:
                case BuildStatus.Failure:
                    HandleBuildCancelledOrFailure(databaseBuildEndedEvent, nextGenETLSettingValue);
                    break;
            }
        }

        private void HandleBuildCancelledOrFailure(
            DatabaseBuildEndedEvent databaseBuildEndedEvent,
            NextGenETLSettingValue nextGenETLSettingValue)
        {
            // Only CompareEtls reacts to a failure. Under every other flag, nothing happens.
            switch(nextGenETLSettingValue)
            {
                case NextGenETLSettingValue.CompareEtls:
                    var postClassicBuildJobService = BuildJobServiceFactory(databaseBuildEndedEvent.DatabaseID);
                    postClassicBuildJobService.RestartLatestJobIfNotCompletedOrCanceled(
                        databaseBuildEndedEvent.DatabaseID,
                        databaseBuildEndedEvent.DatabaseBuildResult.DesignVersion,
                        databaseBuildEndedEvent.BuildID.ToString(),
                        databaseBuildEndedEvent.DatabaseBuildResult.DatabaseName);
                    break;
            }
        }

        private void HandleBuildSuccess(
            DatabaseBuildEndedEvent databaseBuildEndedEvent,
            NextGenETLSettingValue nextGenETLSettingValue,
            bool bfETL)
        {
            switch(nextGenETLSettingValue)
            {
                // In comparison mode the cube-to-models job always runs, whatever the designer
                // build did.
                case NextGenETLSettingValue.CompareEtls:
                    RunCubeToModels(databaseBuildEndedEvent);
                    break;

                case NextGenETLSettingValue.RunNextGenETLs:
                    var failureReasons = PostBuildCheckPasses(databaseBuildEndedEvent);

                    // A non-empty reason list means the designer build cannot be trusted, so the
                    // handler falls back to cube-to-models instead of recording the designer
                    // build.
                    if (failureReasons.Any())
                    {
                        Logger.Info("The Designer Build job for {BuildID} is unsafe due to {Reasons}; starting PostClassicBuild job", databaseBuildEndedEvent.BuildID, failureReasons.Join(","));
                        RunCubeToModels(databaseBuildEndedEvent);
                        return;
                    }

                    SetDesignerBuildOptions(databaseBuildEndedEvent);
                    break;
                
                case NextGenETLSettingValue.All:
                default:
                    // The non-short-circuit & evaluates both booleans. Cube-to-models runs only
                    // when the budgeting licence and BF_ETL are both true; otherwise NextGen is
                    // switched off for the database.
                    if (LicenceSettingContextFactory().Licence_Budgeting_And_Forecasting & bfETL)
                        RunCubeToModels(databaseBuildEndedEvent);
                    else
                        SetNoNextGenOptions(databaseBuildEndedEvent.DatabaseID);
                    break;
            }
        }

        /// <summary>
        /// Returns failure reasons, and an empty list means the check passed. A missing StartTime
        /// or DataLoadEndTime throws in GetValueOrThrow before any setting is written.
        /// </summary>
        private IList<string> PostBuildCheckPasses(DatabaseBuildEndedEvent databaseBuildEndedEvent)
        {
            var designerBuildStatus = GetDesignerBuildStatus(databaseBuildEndedEvent);
            var safetyChecker = DesignerBuildSafetyCheckerFactory();
            return safetyChecker.PostBuildCheck(
                designerBuildStatus.Status,
                databaseBuildEndedEvent.DatabaseBuildResult.Timings.StartTime.GetValueOrThrow(),
                databaseBuildEndedEvent.DatabaseBuildResult.Timings.DataLoadEndTime.GetValueOrThrow(),
                designerBuildStatus.ExtractionCompletionTime);
        }

        private void RunCubeToModels(DatabaseBuildEndedEvent databaseBuildEndedEvent)
        {
            // Permissions are added before the job starts, and the options are recorded only after
            // it has been started.
            AddNextGenPermissionsToDatabase(databaseBuildEndedEvent.DatabaseID);
            StartCubeToModelsJob(databaseBuildEndedEvent);
            SetCubeToModelsOptions(databaseBuildEndedEvent.DatabaseID);
        }

        private void SetCubeToModelsOptions(int databaseID)
        {
            var modifiedDate = NextGenDatabaseIntegrationService.GetModifiedOn(databaseID);
            // With no modified date there is no version to record, so NextGen is switched off
            // instead.
            if (modifiedDate is null)
            {
                SetNoNextGenOptions(databaseID);
                return;
            }

            // SpecifyKind relabels the stored value as UTC without shifting it. The version is
            // therefore its seconds since the Unix epoch, read as UTC.
            var unixModifiedDate = new DateTimeOffset(DateTime.SpecifyKind(modifiedDate.Value, DateTimeKind.Utc)).ToUnixTimeSeconds();
            NextGenDatabaseIntegrationService.SetNextGenETLType(databaseID, NextGenETLType.CubeToModels);
            NextGenDatabaseIntegrationService.SetNextGenBuildVersion(databaseID, unixModifiedDate);
        }

        private void SetDesignerBuildOptions(DatabaseBuildEndedEvent databaseBuildEndedEvent)
        {
            NextGenDatabaseIntegrationService.SetNextGenETLType(databaseBuildEndedEvent.DatabaseID, NextGenETLType.DesignerBuild);
            // Unlike cube-to-models, this version comes from the event's NextGenDatabaseVersion
            // rather than from a timestamp.
            NextGenDatabaseIntegrationService.SetNextGenBuildVersion(databaseBuildEndedEvent.DatabaseID, databaseBuildEndedEvent.NextGenDatabaseVersion);
        }

        private void SetNoNextGenOptions(int databaseID)
        {
            NextGenDatabaseIntegrationService.SetNextGenETLType(databaseID, NextGenETLType.None);
            // Removes the version instead of writing a placeholder value.
            NextGenDatabaseIntegrationService.DeleteNextGenBuildVersion(databaseID);
        }

        private void StartCubeToModelsJob(DatabaseBuildEndedEvent databaseBuildEndedEvent)
        {
            var service = BuildJobServiceFactory(databaseBuildEndedEvent.DatabaseID);
            service.Run(databaseBuildEndedEvent.DatabaseID, databaseBuildEndedEvent.DatabaseBuildResult.DatabaseName, databaseBuildEndedEvent.DatabaseBuildResult.DesignVersion, databaseBuildEndedEvent.BuildID.ToString());
        }
    }
}
