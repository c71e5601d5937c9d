/*
 * Lookups of users by numeric ID, global ID and username, returning models or entities, and
 * conversions between the two kinds of user identifier.
 */
using Dorlavex.Identity;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts.Users
{
	public interface IUnauthenticatedUserContext : ISingleModelContext<User, EFUser>
	{
        User GetByID(int id);
        User GetByGlobalID(GlobalIdentifier id);
        EFUser FindEntityById(UserId userId);
        EFUser GetEntityById(UserId userId);

        UserGuid GetGlobalIdFromId(UserId id);
        UserId GetIdFromGlobalId(UserGuid globalID);

        EFUser GetUserByUsername(string username);
        bool DoesUserExistById(int userID);
	}
}
