/*
 * After a split view is deleted, writes a sync-item log entry marked as deleted. The entry uses
 * the item looked up by the event's item ID, plus the organisation ID and the current user's ID.
 */
using System;
using NLog;
using Dorlavex.Master.Loggers;
using Dorlavex.Sync.Processing.Events;
using Shared.EventBus;
using Shared.Web.Infrastructure;

namespace Dorlavex.EventHandlers
{
    internal class SplitViewDeleteEventHandler
        : IEventHandler
    {
        public SplitViewDeleteEventHandler(IAppContext appContext)
        {
            AppContext = appContext;
        }
       
        private IAppContext AppContext { get; }

        public void Handle(IEvent theEvent) => Handle(theEvent as SplitViewDeletedEvent);

        private void Handle(SplitViewDeletedEvent splitViewDeleteEvent)
        {
            // When there is no current user, a null user ID is logged.
            MasterLogger.LogSyncItem(AppContext.Master.Items.GetByID(splitViewDeleteEvent.ItemID), AppContext.Master.Organisation.ID, AppContext.Master.User?.ID, isDeleted: true);
        }
    }
}
