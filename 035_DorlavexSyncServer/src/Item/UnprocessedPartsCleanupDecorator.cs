/*
 * After the wrapped termination handler runs, deletes the part version written by the ended
 * session unless the item already publishes that version or a later one. The session log is the
 * one the command names, or else the item's latest.
 */
using Dorlavex.Master.Abstractions;
using Dorlavex.Sync.Entities;
using Shared.CQS;
using System.Data.Entity;

namespace Dorlavex.Sync.Server.Item
{
    using PartsVersion = System.Int64;

    public class UnprocessedPartsCleanupDecorator<TCommand> : ICommandHandler<TCommand>
        where TCommand : IItemSessionTerminationCommand
    {
        public UnprocessedPartsCleanupDecorator(ICommandHandler<TCommand> decoratee, IDbSet<EFItem> items, ISessionLogReadOnlyRepository<EFItemLog> itemLogRepository,
            IItemStorageFactory itemStorageFactory)
        {
            Decoratee = decoratee;
            Items = items;
            ItemLogRepository = itemLogRepository;
            ItemStorageFactory = itemStorageFactory;
        }

        private ICommandHandler<TCommand> Decoratee { get; }
        private IDbSet<EFItem> Items { get; }
        private ISessionLogReadOnlyRepository<EFItemLog> ItemLogRepository { get; }
        private IItemStorageFactory ItemStorageFactory { get; }

        public void Handle(TCommand command)
        {
            Decoratee.Handle(command);

            var item = Items.Find(command.ItemID);
            var itemLog = ItemLogRepository.GetSpecifiedLogOrGetLatest(command.ItemLogID, command.ItemID);
            // True only when a current version is set and is not below the log's version. For
            // example, with current 7 and log 7 the parts stay, while current 6 or no current
            // version deletes version 7.
            var hasLaterPublishedVersion =
                item.CurrentPartsVersion != null
                && !(item.CurrentPartsVersion < itemLog.PartsVersion);
            if (!hasLaterPublishedVersion)
            {
                var unprocessedPartVersion = itemLog.PartsVersion;
                ItemStorageFactory
                    .CreatePartStorage()
                    .DeleteVersion(item, unprocessedPartVersion);
            }
        }
    }
}
