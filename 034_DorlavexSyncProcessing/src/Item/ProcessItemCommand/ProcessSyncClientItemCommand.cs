/*
 * Immutable command naming the item to process, the part file version to read (null for the
 * latest) and an optional item log ID.
 */
using CSharpFunctionalExtensions;
using Shared.CQS;

namespace Dorlavex.Sync.Processing.Item.ProcessItemCommand
{
    public class ProcessSyncClientItemCommand : ICommandWithItemID
    {
        public ProcessSyncClientItemCommand(int itemID, long? partsVersion, Maybe<int> itemLogID)
        {
            ItemID = itemID;
            PartsVersion = partsVersion;
            ItemLogID = itemLogID;
        }

        public int ItemID { get; }

        public long? PartsVersion { get; }

        public Maybe<int> ItemLogID { get; }
    }
}
