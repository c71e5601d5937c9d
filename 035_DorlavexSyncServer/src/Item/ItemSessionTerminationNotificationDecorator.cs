/*
 * Wraps a session-termination command handler so that, once the wrapped handler has run, the
 * item's sync status is announced on the event bus. A status-changed event is built with the
 * subdomain, source ID and item ID. An end command adds the chosen log's end date and status
 * Available, and also sends an item-updated event with source and item names before the status
 * event. A fail command adds the message and status Failed. The status event is sent last,
 * including for other command types, which get no status.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Identity;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Server.Events;
using Dorlavex.Sync.Server.Item.SyncEnd;
using Dorlavex.Sync.Server.Item.SyncFail;
using Shared.CQS;
using Shared.EventBus;
using Shared.EventBus.EventInterfaces;
using System.Data.Entity;

namespace Dorlavex.Sync.Server.Item
{
    public class ItemSessionTerminationNotificationDecorator<TCommand> : ICommandHandler<TCommand>
        where TCommand : IItemSessionTerminationCommand
    {
        public ItemSessionTerminationNotificationDecorator(ICommandHandler<TCommand> decoratee, IDbSet<EFItem> items, ISessionLogReadOnlyRepository<EFItemLog> itemLogReadOnlyRepository,
            Maybe<Subdomain> subdomain, IEventBus eventBus)
        {
            Decoratee = decoratee;
            Items = items;
            ItemLogReadOnlyRepository = itemLogReadOnlyRepository;
            Subdomain = subdomain;
            EventBus = eventBus;
        }

        private ICommandHandler<TCommand> Decoratee { get; }
        private IDbSet<EFItem> Items { get; }
        private ISessionLogReadOnlyRepository<EFItemLog> ItemLogReadOnlyRepository { get; }
        private Maybe<Subdomain> Subdomain { get; }
        private IEventBus EventBus { get; }

        public void Handle(TCommand command)
        {
            // Runs before any lookup or event, so if the wrapped handler throws, no event is sent.
            Decoratee.Handle(command);

            var entity = Items.Find(command.ItemID);

            var syncItemEvent = new SyncItemStatusChangedEvent
            {
                Subdomain = Subdomain.GetValueOrDefault(),
                SourceID = entity.SourceID,
                ItemID = command.ItemID
            };

            switch (command)
            {
                case ItemSyncEndCommand itemSyncEndCommand:
                    // Uses the log the command names if it has one, otherwise the item's latest
                    // log, and copies its end date onto the event.
                    var itemLogEntity = ItemLogReadOnlyRepository.GetSpecifiedLogOrGetLatest(command.ItemLogID, command.ItemID);
                    syncItemEvent.LatestEndDate = itemLogEntity.EndDate;
                    syncItemEvent.Status = "Available";

                    ISyncItemUpdatedEvent syncItemEventUpdatedEvent = new SyncItemUpdatedEvent
                    {
                        Subdomain = syncItemEvent.Subdomain,
                        SourceID = entity.SourceID,
                        SourceName = entity.Source.Name,
                        ItemID = command.ItemID,
                        ItemName = entity.Name
                    };
                    EventBus.Notify(syncItemEventUpdatedEvent);
                    break;
                case ItemSyncFailCommand itemSyncFailCommand:
                    syncItemEvent.Message = itemSyncFailCommand.Message;
                    syncItemEvent.Status = "Failed";
                    break;
            }

            EventBus.Notify(syncItemEvent);
        }
    }
}
