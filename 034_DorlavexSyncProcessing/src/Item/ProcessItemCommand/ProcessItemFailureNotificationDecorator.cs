/*
 * Runs a fixed list of handlers for the same item command, in the order given, as if they were one
 * handler. The first exception skips the remaining handlers. The item is then found by the
 * command's ItemID and reloaded through the sync entities, a SyncItemFailedProcessingEvent
 * carrying the ID and exception is published, and the original exception is rethrown with its
 * stack trace intact.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Events;
using Shared.CQS;
using Shared.EF.Extensions;
using Shared.EventBus;

namespace Dorlavex.Sync.Processing.Item.ProcessItemCommand
{
    public class ProcessItemFailureNotificationDecorator : ICommandHandler<ProcessSyncClientItemCommand>
    {
        private ISyncEntities SyncEntities { get; }

        private IEventBus EventBus { get; }

        private IList<ICommandHandler<ProcessSyncClientItemCommand>> Decoratees { get; }
        
        public ProcessItemFailureNotificationDecorator(ISyncEntities syncEntities, IEventBus eventBus, params ICommandHandler<ProcessSyncClientItemCommand>[] decoratees)
        {
            SyncEntities = syncEntities;
            EventBus = eventBus;
            Decoratees = decoratees;
        }
        
        public void Handle(ProcessSyncClientItemCommand command)
        {
            try
            {
                foreach (ICommandHandler<ProcessSyncClientItemCommand> decoratee in Decoratees)
                {
                    decoratee.Handle(command);
                }
            }
            catch (Exception ex)
            {
                int itemID = command.ItemID;
                EFItem item = SyncEntities.EFItems.Find(itemID);
                SyncEntities.ReloadEntity(item);
                EventBus.Notify(new SyncItemFailedProcessingEvent(itemID, ex));
                throw;
            }
        }
    }
}
