/*
 * User data access that adds finding a user entity by username and finding the current user's
 * membership.
 */
using Dorlavex.Cloud.Models;
using Shared.ContextHelpers;
using Entity = Dorlavex.Cloud.Entities;

namespace Dorlavex.Cloud.Contexts
{
    internal interface IUnauthenticatedUserContext : IEntityTypeContext<User, Entity.User>
    {
        Entity.User FindEntityByUsername(string username);

        Entity.ICloudUserMembership FindCurrentUser();
    }
}
