/*
 * User lookups needing no authenticated session: entities and models by ID, global ID or username,
 * the current user, and conversions between ID forms.
 */
using Dorlavex.Identity;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts.Users
{
	public interface IUnauthenticatedUserContext
	{
		EFUser FindEntityById(UserId userId);
		EFUser GetEntityById(UserId userId);

		IAuthorisationUser FindCurrentUser();

		EFUser FindUserByUsername(string username);

		EFUser GetUserByUsername(string username);

		User CreateModelFromEntity(EFUser entity);

		User GetByID(int id);

		User GetByGlobalID(GlobalIdentifier globalID);

		UserGuid GetGlobalIdFromId(UserId id);
		UserId GetIdFromGlobalId(UserGuid globalID);
		bool DoesUserExistById(int userID);
	}
}
