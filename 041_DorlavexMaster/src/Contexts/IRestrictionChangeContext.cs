/*
 * Bulk restriction edits for a list of users, keyed by DatabaseId: one method overwrites
 * restrictions with strings, the other applies RestrictionChange values. Immutable collections
 * mean the callee cannot alter the caller's inputs.
 */
using Dorlavex.Identity;
using Dorlavex.Master.Models.Users.Restrictions;
using System.Collections.Immutable;

namespace Dorlavex.Master.Contexts {
    public interface IRestrictionChangeContext {
        void OverwriteRestrictions(ImmutableList<UserId> userIds, ImmutableDictionary<DatabaseId, string> restrictions);
        void ApplyRestrictionChanges(ImmutableList<UserId> userIds, ImmutableDictionary<DatabaseId, RestrictionChange> changes);
    }
}
