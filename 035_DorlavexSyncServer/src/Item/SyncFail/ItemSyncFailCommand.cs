/*
 * Carries a failed sync's item, mode, optional log ID (None unless set) and failure message to
 * termination handlers.
 */
using CSharpFunctionalExtensions;

namespace Dorlavex.Sync.Server.Item.SyncFail
{
    public class ItemSyncFailCommand : IItemSessionTerminationCommand
    {
        public TerminationMode Mode { get; set; }
        public int ItemID { get; set; }
        public Maybe<int> ItemLogID { get; set; } = Maybe.None;
        public string Message { get; set; }
    }
}
