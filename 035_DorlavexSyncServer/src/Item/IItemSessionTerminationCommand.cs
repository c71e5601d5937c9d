using CSharpFunctionalExtensions;
using Shared.CQS;

namespace Dorlavex.Sync.Server.Item
{
    /// <summary>
    /// A command that ends an item's sync session (ItemSyncEndCommand, ItemSyncFailCommand).
    /// </summary>
    public interface IItemSessionTerminationCommand : ICommand
    {
        TerminationMode Mode { get; }

        int ItemID { get; }

        /// <summary>
        /// None: the item's latest log.
        /// </summary>
        Maybe<int> ItemLogID { get; }
    }
}
