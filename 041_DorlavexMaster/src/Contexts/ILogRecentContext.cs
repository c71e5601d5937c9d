using System.Collections.Generic;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// Records items the current user opened, for a recently-used list.
    /// </summary>
    public interface ILogRecentContext
    {
        /// <summary>
        /// Get all recent items, dashboards and favourites, for the current user
        /// Ordering is based on when the items were most recently opened
        /// </summary>
        IList<LogRecentContext.LogRecentResponse> GetRecentItemsForCurrentUser(int skip, int take);
        /// <summary>
        /// The name is passed in together with the id, so the entry stores both.
        /// </summary>
        void LogRecentDashboardForCurrentUser(int dashboardId, string dashboardName);
        void LogRecentDatabaseForCurrentUser(int databaseId, string databaseName);
        void LogRecentFavouriteForCurrentUser(int favouriteId, string favouriteName);
        /// <summary>
        /// Alerts are logged with their own id and name, like the other item types.
        /// </summary>
        void LogRecentAlertForCurrentUser(int alertId, string alertName);
    }
}
