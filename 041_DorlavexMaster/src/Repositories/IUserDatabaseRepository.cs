/*
 * Reads and writes UserDatabase records keyed by a database ID and a user ID, and copies them
 * between users.
 */
using System.Collections.Generic;
using Dorlavex.Identity;
using Dorlavex.Master.Models;
using Dorlavex.SharedModels;

namespace Dorlavex.Master.Repositories
{
	/// <summary>
	/// User database access, guarded by the current user's rights.
	/// </summary>
	public interface IUserDatabaseRepository
	{
		void Create(UserDatabase model);

		void Delete(int databaseID, UserId userID);

		UserDatabase FindByDatabaseIDAndUserID(DatabaseId databaseID, UserId userID);

		IEnumerable<UserDatabase> FindByUserID(UserId userID);

		UserDatabase GetByDatabaseIDAndUserID(DatabaseId databaseID, UserId userID);

		/// <summary>
		/// Takes the IUserDatabaseModel interface, whereas Create takes the concrete UserDatabase.
		/// </summary>
		void Update(IUserDatabaseModel model);

		/// <summary>
		/// Same arguments as GetByDatabaseIDAndUserID; the WithoutAuth_ prefix sets it apart from
		/// the guarded calls.
		/// </summary>
		UserDatabase WithoutAuth_GetByDatabaseIDAndUserID(DatabaseId databaseID, UserId userID);

		void CloneForUser(UserId fromUserID, UserId toUserID);
	}
}
