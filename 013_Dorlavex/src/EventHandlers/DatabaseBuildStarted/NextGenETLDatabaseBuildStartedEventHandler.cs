/*
 * Reacts to the start of a database build using the per-database NextGen feature flag. In
 * comparison mode it cancels any existing post-classic job for this database, design version and
 * build. In RunNextGenETLs mode it runs a pre-build safety check and starts a designer build job
 * only if the check returns no reasons. Other flag values do nothing. The ended handler later
 * queries the designer build by the same build ID and falls back to cube-to-models when it is
 * unsafe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using Dorlavex.App.Settings;
using Dorlavex.Jobs.NextGenETL;
using Dorlavex.Master.Events;
using Dorlavex.Master.Models;
using Dorlavex.Master.Settings.TypedValues;
using Shared.EventBus;
using Shared.Extensions;

namespace Dorlavex.EventHandlers.DatabaseBuildStarted
{
    public class NextGenETLDatabaseBuildStartedEventHandler : IEventHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public NextGenETLDatabaseBuildStartedEventHandler(
            Func<int, INextGenPostClassicBuildJobService> postClassicBuildJobServiceFactory,
            Func<int, INextGenDesignerBuildJobService> designerBuildJobServiceFactory,
            Func<int, INextGenETLSettings> settingsFactory,
            Func<INextGenDesignerBuildSafetyChecker> designerBuildSafetyCheckerFactory)
        {
            PostClassicBuildJobServiceFactory = postClassicBuildJobServiceFactory ?? throw new ArgumentNullException(nameof(postClassicBuildJobServiceFactory));
            DesignerBuildJobServiceFactory = designerBuildJobServiceFactory ?? throw new ArgumentNullException(nameof(designerBuildJobServiceFactory));
            SettingsFactory = settingsFactory ?? throw new ArgumentNullException(nameof(settingsFactory));
            DesignerBuildSafetyCheckerFactory = designerBuildSafetyCheckerFactory ?? throw new ArgumentNullException(nameof(designerBuildSafetyCheckerFactory));
        }

        private Func<int, INextGenDesignerBuildJobService> DesignerBuildJobServiceFactory { get; }
        private Func<int, INextGenPostClassicBuildJobService> PostClassicBuildJobServiceFactory { get; }
        private Func<int, INextGenETLSettings> SettingsFactory { get; }

        private Func<INextGenDesignerBuildSafetyChecker> DesignerBuildSafetyCheckerFactory { get; }

        public void Handle(IEvent theEvent)
        {
            // Events of any other type become null under the cast and fail on the first property
            // read.
            Handle(theEvent as DatabaseBuildStartedEvent);
        }

        private void CancelPostClassicBuildJob(DatabaseBuildStartedEvent databaseBuildStartedEvent)
        {
            var service = PostClassicBuildJobServiceFactory(databaseBuildStartedEvent.DatabaseID);
            // The build ID is passed as a string, matching how the ended handler restarts the same
            // job.
            service.CancelExistingJob(databaseBuildStartedEvent.DatabaseID, databaseBuildStartedEvent.DesignVersion, databaseBuildStartedEvent.BuildID.ToString());
        }

        private INextGenETLSettings GetSettings(int databaseID)
        {
            return SettingsFactory(databaseID);
        }

        private void Handle(DatabaseBuildStartedEvent databaseBuildStartedEvent)
        {
            var settings = GetSettings(databaseBuildStartedEvent.DatabaseID);
            var setting = settings.FeatureFlag.TypedValue;
            switch(setting)
            {
                case NextGenETLSettingValue.CompareEtls:
                    CancelPostClassicBuildJob(databaseBuildStartedEvent);
                    break;
                
                case NextGenETLSettingValue.RunNextGenETLs:
                    var reasons = PreBuildCheckPasses();
                    // Any reason blocks the start. The handler only logs the reasons and returns,
                    // so no designer build job exists for this build.
                    if (reasons.Any())
                    {
                        Logger.Info("Unable to start Designer Build job due to {Reasons}", reasons.Join(","));
                        return;
                    }
                    StartDesignerBuildJob(databaseBuildStartedEvent);
                    break;
            }
        }

        /// <summary>
        /// Returns failure reasons, and an empty list means the check passed. The check receives no
        /// event data.
        /// </summary>
        private IList<string> PreBuildCheckPasses()
        {
            var safetyChecker = DesignerBuildSafetyCheckerFactory();
            return safetyChecker.PreBuildCheck();
        }

        private void StartDesignerBuildJob(DatabaseBuildStartedEvent databaseBuildStartedEvent)
        {
            var designerBuildJobService = DesignerBuildJobServiceFactory(databaseBuildStartedEvent.DatabaseID);
            // The NextGen database version passed here is the same value the ended handler later
            // records as the designer build version.
            designerBuildJobService.Start(databaseBuildStartedEvent.DatabaseID, databaseBuildStartedEvent.NextGenDatabaseVersion, databaseBuildStartedEvent.BuildID, databaseBuildStartedEvent.Project, databaseBuildStartedEvent.DesignVersion);
        }
    }
}
