/*
 * Gives the display name of a user only when the current requester may see that user. A missing
 * user and a hidden user each produce a failure Result, with different messages.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Master.Abstractions.User;

namespace Dorlavex.Master.Contexts.Users
{
    internal class ObservableUserRepository : IObservableUserRepository
    {
        public ObservableUserRepository(IUnauthenticatedUserContext unauthenticatedUserContext, SharedModels.IAuthorisationRequestor authorisationUser)
        {
            UnauthenticatedUserContext = unauthenticatedUserContext;
            AuthorisationUser = authorisationUser;
        }

        private IUnauthenticatedUserContext UnauthenticatedUserContext { get; }
        private SharedModels.IAuthorisationRequestor AuthorisationUser { get; }

        public Result<string> GetDisplayNameOrUserName(Identity.UserId userId)
        {
            var userEntity = UnauthenticatedUserContext.FindEntityById(userId);

            if (userEntity == null)
            {
                return Result.Failure<string>($"User:{userId} cannot be found.");
            }

            if (!CanUserBeObservedByCurrentUser(userEntity))
            {
                return Result.Failure<string>($"User:{userId}'s information is not accessible.");
            }

            // The name takes precedence, and the username is used when the name is null. The
            // string becomes a successful Result through implicit conversion.
            return userEntity.Name ?? userEntity.Username;
        }

        private bool CanUserBeObservedByCurrentUser(Entities.EFUser userEntity)
        {
            // Only superusers are hidden, and they are hidden only from requesters who are not
            // superusers themselves; every other user can be seen.
            return !userEntity.IsSuperUser() || AuthorisationUser.IsSuperUser();
        }
    }
}
