/*
 * Checks a SetOwnersCommand against the users collection and returns its messages without
 * throwing. An empty owner list is accepted unless the source is locked. Every listed owner ID
 * must match an existing user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Entities;
using Shared.Validation;

namespace Dorlavex.Master.Contexts.SyncSource.SetOwners
{
    internal class SetOwnersCommandValidator : ICommandValidator<SetOwnersCommand>
    {
        public SetOwnersCommandValidator(IEnumerable<EFUser> dbSetUsers)
        {
            DBSetUsers = dbSetUsers ?? throw new ArgumentNullException(nameof(dbSetUsers));
        }

        private IEnumerable<EFUser> DBSetUsers { get; }

        public List<Message> ValidateAndReturnMessages(SetOwnersCommand setOwnersCommand)
        {
            var messages = new List<Message>();

            // Case: an unlocked source with no owners returns an empty list at once. A locked
            // source with no owners records "LOCKED_SOURCE_MUST_HAVE_OWNERS" and falls through;
            // with zero IDs the count check that follows compares 0 with 0 and adds nothing.
            if (setOwnersCommand.OwnerIDs == null || !setOwnersCommand.OwnerIDs.Any())
            {
                if (!setOwnersCommand.IsSourceLocked)
                {
                    return messages;
                }

                messages.Add(new Message("IsLocked", "LOCKED_SOURCE_MUST_HAVE_OWNERS"));
            }

            // Counts users whose ID is in the request. Example: IDs {3, 7} with only user 3
            // present gives 1, which is less than 2, so the missing-owner message is added. A
            // repeated ID such as {3, 3} also counts 1 against 2 and gives the same message.
            var countOfOwnersOnDb =
                DBSetUsers.Count(user => setOwnersCommand.OwnerIDs.Contains(user.ID));

            if (countOfOwnersOnDb < setOwnersCommand.OwnerIDs.Count())
            {
                messages.Add(new Message("OwnerIDs", "ONE_OR_MORE_SPECIFIED_OWNERS_DO_NOT_EXIST"));
            }

            return messages;
        }
    }
}
