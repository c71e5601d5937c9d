/*
 * Resolves the current user from the username supplied by IUsernameProvider, without requiring
 * prior authentication. FindCurrentUser throws NotAuthenticatedException for a null, empty or
 * whitespace username and otherwise returns the matching User entity, or null when none matches.
 */
using System.Linq;
using Dorlavex.Cloud.Entities;
using Shared.App.Session;
using Shared.Exceptions;

namespace Dorlavex.Cloud.Contexts
{
    internal class UnauthenticatedUserContext : EntityContext<Models.User, Dorlavex.Cloud.Entities.User>, IUnauthenticatedUserContext
    {
        public UnauthenticatedUserContext(ICloudEntities cloudEntities, IUsernameProvider usernameProvider) : base(cloudEntities)
        {
            CloudEntities = cloudEntities;
            UsernameProvider = usernameProvider;
        }

        private IUsernameProvider UsernameProvider { get; }
        private ICloudEntities CloudEntities { get; }

        public Dorlavex.Cloud.Entities.User FindEntityByUsername(string username)
        {
            // Both sides are trimmed and lower-cased, so " Admin " and "admin" find the same user.
            return CloudEntities.Users.SingleOrDefault(u => u.UserName.Trim().ToLower() == username.Trim().ToLower());
        }

        public ICloudUserMembership FindCurrentUser()
        {
            var username = UsernameProvider.Username;

            if (string.IsNullOrWhiteSpace(username))
            {
                throw new NotAuthenticatedException();
            }

            return FindEntityByUsername(username);
        }
    }
}
