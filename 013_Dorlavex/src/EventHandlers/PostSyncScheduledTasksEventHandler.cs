using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Hangfire;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Events;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Models;
using Dorlavex.Models.Hangfire.DatabaseBuild.Scheduling;
using Dorlavex.Sync.Server.Events;
using Shared.EventBus;
using Shared.Web.Infrastructure;

namespace Dorlavex.EventHandlers
{
    /// <summary>
    /// Used for scheduled builds after a sync, could run when either a specific source finishes or at the end of all the sources.
    /// </summary>
    public class PostSyncScheduledTasksEventHandler : IEventHandler
    {
        public PostSyncScheduledTasksEventHandler(AppContext appContext, IBuildSchedulerFactory buildSchedulerFactory)
        {
            AppContext = appContext;
            BuildSchedulerFactory = buildSchedulerFactory;
        }

        private AppContext AppContext { get; }

        private IBuildSchedulerFactory BuildSchedulerFactory { get; }
     
        public void Handle(IEvent theEvent) => Handle(theEvent as SyncSourceSyncEndedEvent);

        /// <summary>
        /// Handles when we get a sync end event for the whole sync or for a specific source only.
        /// </summary>
        /// <param name="syncEndEvent"></param>
        public void Handle(SyncSourceSyncEndedEvent syncEndEvent)
        {
            // Skipped events queue nothing; the CRM update and database builds below run only when
            // ShouldHandle agrees.
            if (!ShouldHandle(syncEndEvent))
                return;

            // The work runs on a task context, so the two queue steps use taskContext rather than
            // the request-bound AppContext.
            AppContext.RunActionInTask(taskContext =>
            {
                // CRM update is queued before database builds, and each step catches its own
                // errors, so a CRM failure does not stop builds being queued.
                QueueCrmUpdate(taskContext, syncEndEvent);

                QueueDatabaseBuilds(taskContext, syncEndEvent);                
            });
        }

        public bool ShouldHandle(SyncSourceSyncEndedEvent syncEndEvent)
        {
            return ShouldHandle(syncEndEvent, GetAllItemLogsForSourceLogID);
        }

        /// <summary>
        /// Internal static with an injected lookup so the rule can run without a database. An
        /// "Available" status short-circuits the lookup; otherwise an empty item log list passes,
        /// because All is true on no elements.
        /// </summary>
        internal static bool ShouldHandle(SyncSourceSyncEndedEvent syncEndEvent, Func<int, IEnumerable<ItemLog>> getAllItemLogsForSourceLogID)
        {
            //adhoc syncsources don't change items so they don't matter for triggerbuild
            if (syncEndEvent.IsAdHoc) return false;

            //If the source log says 'Available' then we can proceed with queueing databases
            if (syncEndEvent.Status == "Available")
                return true;

            //otherwise proceed only once every item of this source has finished
            return getAllItemLogsForSourceLogID(syncEndEvent.SourceLogID)
                .All(il => il.Status == "Finished");
        }

        /// <summary>
        /// Does nothing unless the licence has CRM enabled; both the should-run and can-start
        /// checks must pass before an update is queued.
        /// </summary>
        private static void QueueCrmUpdate(AppContext taskContext, SyncSourceSyncEndedEvent syncEndEvent)
        {
            if (taskContext.Master.LicenceSettings.IsCRMEnabled)
            {
                try
                {
                    // get the source name from the ID
                    var source = taskContext.Master.Sources.GetByID(syncEndEvent.SourceID);
                    // \/ check that the update should be ran, then check it can be ran \/
                    if (taskContext.CRM.Updates.ShouldScheduledUpdateBeRunAfterSyncOfGivenSource(source.Name) &&
                        taskContext.CRM.Updates.CheckCanStartNewUpdate())
                    {
                        CRMUpdate.QueueCRMUpdate(taskContext, taskContext.CRM.Updates.GetScheduledUpdate());
                    }
                }
                catch (Exception ex)
                {
                    // Failures are reported as an ErrorOccurredEvent and not rethrown, so the
                    // build queueing that follows still runs.
                    taskContext.Events.Notify(new ErrorOccurredEvent{  Subdomain = syncEndEvent.Subdomain, Exception = ex,  AdditionalDetail = "Error queueing CRM mappings update." });
                }
            }
        }
        
        private void QueueDatabaseBuilds(AppContext taskContext, SyncSourceSyncEndedEvent syncEndEvent)
        {
            try
            {
                var databases = taskContext.Master.Databases.GetAllReadyToBuildAfterSyncOfSource(syncEndEvent.SourceID);
                var buildScheduler = BuildSchedulerFactory.Create(DatabaseBuildRequestType.SCHEDULED_BY_SYNC);
                // Select is lazy, so BuildRequest objects are only created when the scheduler
                // enumerates them. Every request carries the triggering source ID.
                var buildRequests = databases.Select(database => new BuildRequest(
                    database.ID, 
                    DatabaseBuildRequestType.SCHEDULED_BY_SYNC, 
                    new BuildRequestMetadata{BuildTriggerSourceID = syncEndEvent.SourceID}
                    ));

                buildScheduler.Schedule(buildRequests, taskContext);
            }
            catch (Exception ex)
            {
                taskContext.Events.Notify(new ErrorOccurredEvent{  Subdomain = syncEndEvent.Subdomain, Exception = ex,  AdditionalDetail = "Error queueing databases for build." });
            }
        }

        private IEnumerable<ItemLog> GetAllItemLogsForSourceLogID(int sourceLogID)
        {
            var query = new Master.Contexts.ItemLog.GetAllForSourceLogIDQuery(sourceLogID);
            return AppContext.Master.ItemLogs.GetAllForSourceLogID.Handle(query);
        }
    }
}
