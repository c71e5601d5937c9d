/*
 * When a sync snapshot is updated, flags every database for a build trigger with the
 * SnapshotUpdated reason.
 */
using System;
using Dorlavex.Master.Models;
using Dorlavex.Sync.DataLoad.Events;
using Shared.EventBus;
using Shared.Web.Infrastructure;

namespace Dorlavex.EventHandlers
{
    internal class SyncSnapshotUpdatedEventHandler
        : IEventHandler
    {
        public SyncSnapshotUpdatedEventHandler(IAppContext appContext)
        {
            AppContext = appContext;
        }

        public IAppContext AppContext { get; }

        public void Handle(IEvent theEvent) => Handle(theEvent as SyncSnapshotUpdatedEvent);

        public void Handle(SyncSnapshotUpdatedEvent theEvent)
        {
            // Non-snapshot events cast to null through the IEvent overload and return here.
            if(theEvent == null)
            {
                return;
            }

            // This is the same flag manager call the post-sync script handler makes; only the
            // recorded reason differs.
            AppContext
                .Master
                .DatabaseBuildFlagManager
                .SetBuildTriggerForAllDatabases(TriggerBuildFlagsEnum.SnapshotUpdated);
        }
    }
}
