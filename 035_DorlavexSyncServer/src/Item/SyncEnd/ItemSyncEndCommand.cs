/*
 * Request to close an item's sync session as finished; ItemLogID defaults to None, so the handler
 * falls back to the latest log.
 */
using CSharpFunctionalExtensions;
using Shared.CQS;


namespace Dorlavex.Sync.Server.Item.SyncEnd
{
    public class ItemSyncEndCommand : IItemSessionTerminationCommand
    {
        public TerminationMode Mode { get; set; }

        public int ItemID { get; set; }

        public Maybe<int> ItemLogID { get; set; } = Maybe<int>.None;

        public int? WarningCount { get; set; }
    }
}
