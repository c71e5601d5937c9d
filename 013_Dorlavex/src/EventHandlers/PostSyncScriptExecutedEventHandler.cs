/*
 * When a post-sync script has run, flags every database for a build trigger with the
 * PostSyncScriptHasRun reason.
 */
using Dorlavex.Master.Models;
using Dorlavex.Sync.Processing.Events;
using Shared.EventBus;
using Shared.Web.Infrastructure;

namespace Dorlavex.EventHandlers
{
    internal class PostSyncScriptExecutedEventHandler : IEventHandler
    {
        public PostSyncScriptExecutedEventHandler(IAppContext appContext)
        {
            AppContext = appContext;
        }

        public IAppContext AppContext { get; }

        public void Handle(IEvent theEvent) => Handle(theEvent as PostSyncScriptExecutedEvent);

        public void Handle(PostSyncScriptExecutedEvent theEvent)
        {
            // The IEvent overload casts with as, so any other event type arrives here as null and
            // is ignored.
            if (theEvent == null)
            {
                return;
            }

            AppContext
                .Master
                .DatabaseBuildFlagManager
                .SetBuildTriggerForAllDatabases(TriggerBuildFlagsEnum.PostSyncScriptHasRun);
        }
    }
}
