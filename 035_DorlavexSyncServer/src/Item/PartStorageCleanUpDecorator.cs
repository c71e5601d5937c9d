/*
 * After the wrapped termination handler runs, prunes old part versions from the item's part
 * storage. Items without a current parts version are left alone. Versions below the current one
 * are sorted newest first, and the first of them, up to the configured limit, are kept while the
 * rest are deleted. The current version and any newer one never enter the candidate list.
 */
using Dorlavex.Master.Abstractions;
using Dorlavex.Sync.Entities;
using Shared.CQS;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.Sync.Server.Item
{
    using PartsVersion = System.Int64;

    public class PartStorageCleanUpDecorator<TCommand> : ICommandHandler<TCommand>
        where TCommand : IItemSessionTerminationCommand
    {
        public PartStorageCleanUpDecorator(ICommandHandler<TCommand> decoratee, IDbSet<EFItem> items, IItemStorageFactory itemStorageFactory,
            ISyncS3PartVersionsPerItemSetting partVersionsPerItemSetting)
        {
            Decoratee = decoratee;
            Items = items;
            ItemStorageFactory = itemStorageFactory;
            PartVersionsPerItemSetting = partVersionsPerItemSetting;
        }

        private ICommandHandler<TCommand> Decoratee { get; }
        private IDbSet<EFItem> Items { get; }
        private IItemStorageFactory ItemStorageFactory { get; }
        private ISyncS3PartVersionsPerItemSetting PartVersionsPerItemSetting { get; }

        public void Handle(TCommand command)
        {
            Decoratee.Handle(command);

            var item = Items.Find(command.ItemID);
            if (item.CurrentPartsVersion.HasValue)
            {
                IItemPartStorage partStorage = ItemStorageFactory.CreatePartStorage();
                var partVersionsToDelete =
                        partStorage.ListVersions(item)
                        .Where(version => version < item.CurrentPartsVersion)
                        .OrderByDescending(version => version)
                        .Skip(PartVersionsPerItemSetting.VersionsPerItemLimit);

                foreach (PartsVersion partsVersion in partVersionsToDelete)
                {
                    partStorage.DeleteVersion(item, partsVersion);
                }
            }
        }
    }
}
