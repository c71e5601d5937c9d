/*
 * Subscriptions tied to a favourite, a dashboard or a scheduled database build. It covers create,
 * update and delete by ID or token, and lookups by ID, by token, or by favourite and user. It also
 * returns unsubscribe tokens, and purging per user comes through IUserPurgeable.
 */
using Dorlavex.Identity;
using Dorlavex.Master.Models;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts
{
    public interface ISubscribeContext : IUserPurgeable
    {
        void Create(Subscribe model);

        void Delete(int id);

        void DeleteUsingToken(string token);

        IEnumerable<Subscribe> GetAllForFavourite(int favouriteID);

        int GetCountForDashboard(int dashboardID);

        IEnumerable<Subscribe> GetAllForScheduledDatabaseBuild(int databaseID);

        Subscribe GetByID(int id);
        
        /// <summary>
        /// favouriteID is nullable but has no default, while dashboardID defaults to null.
        /// </summary>
        string GetOrCreateUnsubscribeTokenTokenByIDAndUserID(int? favouriteID, UserId userID, int? dashboardID = default);

        /// <summary>
        /// bypassAuth defaults to false here and on Update and FindSubscriptionByIDAndUserID.
        /// </summary>
        Subscribe GetSubscriptionByIDAndUserID(int? favouriteID, UserId userID, int? dashboardID = default, bool bypassAuth = false);

        Subscribe GetSubscriptionModelUsingToken(string token);

        void Update(Subscribe model, bool bypassAuth = false);

        Subscribe FindSubscriptionByIDAndUserID(int? favouriteID, UserId userID, int? dashboardID = default, bool bypassAuth = false);
        
        IEnumerable<Subscribe> GetAllForDashboard(int dashboardID);
    }
}
