/*
 * UserDatabase records keyed by a pair of database ID and user ID. It covers create, update
 * through IUserDatabaseModel, delete, single and batch lookups, a per-user listing, and cloning
 * from one user to another.
 */
using Dorlavex.Identity;
using Dorlavex.Master.Models;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts
{
    public interface IUserDatabaseContext
    {
        void Create(UserDatabase model);

        UserDatabase FindByDatabaseIDAndUserID(int databaseID, int userID);

        IEnumerable<UserDatabase> FindManyByDatabaseIDAndUserIDs(int databaseID, IList<int> userIDs);

        UserDatabase GetByDatabaseIDAndUserID(int databaseID, int userID);

        IEnumerable<UserDatabase> FindByUserID(int userID);

        /// <summary>
        /// Update takes the IUserDatabaseModel interface rather than the concrete UserDatabase used
        /// by Create.
        /// </summary>
        void Update(IUserDatabaseModel model);

        void Delete(int databaseID, int userID);

        void CloneForUser(UserId fromUserID, UserId toUserID);
    }
}
