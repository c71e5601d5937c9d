/*
 * Carries the request to replace a source's owner list, with a flag marking the source as locked.
 */
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts.SyncSource.SetOwners
{
    public class SetOwnersCommand
    {
        public SetOwnersCommand(
            int sourceID, IEnumerable<int> ownerIDs, bool isSourceLocked = false)
        {
            SourceID = sourceID;
            // A null owner list becomes an empty list, so the validator and handler can enumerate
            // OwnerIDs without null checks.
            OwnerIDs = ownerIDs ?? new List<int>();
            IsSourceLocked = isSourceLocked;
        }

        public bool IsSourceLocked { get; set; }
        public IEnumerable<int> OwnerIDs { get; }
        public int SourceID { get; set; }
    }
}
