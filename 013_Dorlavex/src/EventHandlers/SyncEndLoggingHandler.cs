/*
 * On each sync-source end event, builds the sync properties for the source, logs the sync, then
 * sends a health-check metric built from those same properties. Only the metric step is guarded.
 * Its exceptions become ErrorOccurredEvent notifications tagged with the subdomain, while failures
 * in the two logging steps reach the caller.
 */
using System;
using Newtonsoft.Json;
using Dorlavex.Identity;
using static Dorlavex.InternalAnalytics.Logs.SyncAttempt;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Events;
using Dorlavex.Master.Loggers;
using Dorlavex.Master.Repositories;
using Dorlavex.Models.Hangfire;
using Dorlavex.Sync.Server.Events;
using Shared.EventBus;

namespace Dorlavex.EventHandlers
{
    public class SyncEndLoggingHandler
        : IEventHandler
    {
        public SyncEndLoggingHandler(AppContext appContext)
        {
            AppContext = appContext;
        }

        private AppContext AppContext { get; set; }

        public void Handle(IEvent theEvent) => Handle(theEvent as SyncSourceSyncEndedEvent);

        /// <summary>
        /// No status or ad-hoc filter is applied here, so every sync end event is logged.
        /// </summary>
        public void Handle(SyncSourceSyncEndedEvent syncEndedEvent)
        {
            // The properties are computed once and shared by the sync log and the metric, so both
            // describe the same snapshot.
            var syncProperties = MasterLogger.GenerateSyncProperties(AppContext.Master.Sources, syncEndedEvent.SourceID);
            MasterLogger.LogSync(AppContext.Master.Sources, syncProperties);
            QueueHealthCheckMetric(AppContext,  AppContext.Master.SystemSettingsRepository, AppContext.Master.LicenceSettings, syncEndedEvent, syncProperties);
        }

        /// <summary>
        /// taskContext is used only for its event bus, to report a failed metric send.
        /// </summary>
        private static void QueueHealthCheckMetric(
            AppContext taskContext,
            ISystemSettingRepository systemSettings,
            ILicenceSettingContext licenceSettings,
            SyncSourceSyncEndedEvent syncEndedEvent, 
            SyncAttemptStructure properties)
        {
            try
            {
                SyncMetrics.SendHealthCheckMetric(systemSettings, licenceSettings, properties);
            }
            catch (Exception ex)
            {
                taskContext.Events.Notify(new ErrorOccurredEvent{ Subdomain = syncEndedEvent.Subdomain, Exception = ex, AdditionalDetail = $"Error queueing sending sync metrics." });
            }
        }
    }
}
