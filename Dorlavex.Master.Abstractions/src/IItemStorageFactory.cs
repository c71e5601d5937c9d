using Dorlavex.Sync.Entities;

namespace Dorlavex.Master.Abstractions
{
    /// <summary>
    /// Creates the part storages of the configured sync storage provider (local disk or S3).
    /// </summary>
    public interface IItemStorageFactory
    {
        IItemSessionPartStorage CreateSessionPartStorage(int itemID);

        IItemSessionPartStorage CreateSessionPartStorage(IItemEntity item);

        IItemProcessingPartsProvider CreateProcessingPartsProvider();

        IItemPartStorage CreatePartStorage();
    }
}
