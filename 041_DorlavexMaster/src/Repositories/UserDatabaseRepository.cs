/*
 * Checks authorisation on reads and changes of user-to-database records, then hands each call to
 * the user database context. Create, Update and Delete need the right to administer the target
 * user's database access. The find and get methods also let current users read their own records.
 * A failed check throws NotAuthorisedException before the context is called.
 */
using System.Collections.Generic;
using Dorlavex.Identity;
using Dorlavex.Master.Authorisers;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.SharedModels;
using Shared.Exceptions;

namespace Dorlavex.Master.Repositories
{
	internal class UserDatabaseRepository : IUserDatabaseRepository
	{
		private IUserAuthoriser UserAuthoriser { get; }
		private IAuthorisationRequestor ApplicationUser { get; }
		private IUserDatabaseContext UserDatabaseContext { get; }

		public UserDatabaseRepository(IUserAuthoriser userAuthoriser, IAuthorisationRequestor applicationUser, IUserDatabaseContext userDatabaseContext)
		{
			UserAuthoriser = userAuthoriser;
			ApplicationUser = applicationUser;
			UserDatabaseContext = userDatabaseContext;
		}

		public void Create(UserDatabase model)
		{
			ThrowIfCannotAdministerForUser(UserId.From(model.UserID));
			UserDatabaseContext.Create(model);
		}

		public void Delete(int databaseID, UserId userID)
		{
			ThrowIfCannotAdministerForUser(userID);
			UserDatabaseContext.Delete(databaseID, userID.Value);
		}

		public UserDatabase FindByDatabaseIDAndUserID(DatabaseId databaseID, UserId userID)
		{
			ThrowIfCannotRetrieveForUser(userID);
			return UserDatabaseContext.FindByDatabaseIDAndUserID(databaseID.Value, userID.Value);
		}

		public IEnumerable<UserDatabase> FindByUserID(UserId userID)
		{
			ThrowIfCannotRetrieveForUser(userID);
			return UserDatabaseContext.FindByUserID(userID.Value);
		}

		public UserDatabase GetByDatabaseIDAndUserID(DatabaseId databaseID, UserId userID)
		{
			ThrowIfCannotRetrieveForUser(userID);
			return WithoutAuth_GetByDatabaseIDAndUserID(databaseID, userID);

		}

		public void Update(IUserDatabaseModel model)
		{
			ThrowIfCannotAdministerForUser(UserId.From(model.UserID));
			UserDatabaseContext.Update(model);
		}

		/// <summary>
		/// Calls the context directly without any authorisation check; GetByDatabaseIDAndUserID
		/// uses it after running its own check.
		/// </summary>
		public UserDatabase WithoutAuth_GetByDatabaseIDAndUserID(DatabaseId databaseID, UserId userID)
			=> UserDatabaseContext.GetByDatabaseIDAndUserID(databaseID.Value, userID.Value);

		public void CloneForUser(UserId fromUserID, UserId toUserID)
		{
			// Passes both IDs straight to the context and runs neither check.
			UserDatabaseContext.CloneForUser(fromUserID, toUserID);
		}

		/// <summary>
		/// A super user always passes; anyone else needs both the right to administer that
		/// particular user and the "Administration_UsersDatabaseAccess" permission, and failing
		/// either returns false.
		/// </summary>
		private bool CurrentUserCanAdministerUserDatabasesForUser(UserId userID)
		{
			// If we're super user, can administer
			if (ApplicationUser.IsSuperUser())
			{
				return true;
			}

			// Are we administering someone else's account, and is it ok?
			if (!UserAuthoriser.CurrentUserCanAdministerUser(userID))
			{
				return false;
			}

			// Does the user have the permissions to manage users and their associated database access?
			if (!ApplicationUser.IsAuthorised("Administration_UsersDatabaseAccess"))
			{
				return false;
			}

			return true;
		}

		private bool CurrentUserCanRetrieveInformation(UserId userID)
		{
			// Reading one's own records needs no administration rights; when the IDs match, the
			// short-circuit skips the administration checks.
			return IsCurrentUser(userID) || CurrentUserCanAdministerUserDatabasesForUser(userID);
		}

		private bool IsCurrentUser(UserId userID)
		{
			return ApplicationUser.ID == userID.Value;
		}

		private void ThrowIfCannotAdministerForUser(UserId userID)
		{
			if (!CurrentUserCanAdministerUserDatabasesForUser(userID))
			{
				throw new NotAuthorisedException();
			}
		}

		private void ThrowIfCannotRetrieveForUser(UserId userID)
		{
			if (!CurrentUserCanRetrieveInformation(userID))
			{
				throw new NotAuthorisedException();
			}
		}
	}
}
