using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dorlavex.Master.Connections;
using MasterModel = Dorlavex.Models.Master;
using WebApiModel = Dorlavex.Models.WebApi;

namespace Dorlavex.Controllers.API
{
    /// <summary>
    /// The dashboards a user can view (owned, shared with them or in one of their folders), as
    /// seen by that user, with the optional filters of the legacy users API.
    /// </summary>
    public static class UserDashboardQuery
    {
        /// <param name="folderID">Only dashboards in this folder.</param>
        /// <param name="lastUpdated">Only dashboards modified after this UTC time.</param>
        /// <param name="ownerID">Only dashboards of this owner; 0 gives the built-in (ownerless) ones.</param>
        public static IEnumerable<WebApiModel.UserDashboard> GetDashboardsForUser(MasterModel.User user, IMasterSqlConnectionFactory masterSqlConnectionFactory, int? folderID, DateTime? lastUpdated, int? ownerID)
        {
            var dashboards = user.AllDashboards;

            if (folderID.HasValue)
            {
                dashboards = dashboards.Where(d => d.Folders.Any(f => f.ID == folderID.Value));
            }

            if (lastUpdated.HasValue)
            {
                dashboards = dashboards.Where(d => d.ModifiedOn > lastUpdated.Value);
            }

            if (ownerID.HasValue)
            {
                dashboards = dashboards.Where(d => (d.OwnerID ?? 0) == ownerID.Value);
            }

            var dashboardList = dashboards.ToList();
            var databaseIDsByDashboard = GetDatabaseIDs(masterSqlConnectionFactory, dashboardList.Select(d => d.ID).ToList());

            return dashboardList
                .Select(d => MasterToWebApi(d, user, databaseIDsByDashboard.TryGetValue(d.ID, out var ids) ? ids : new List<int>()))
                .ToList();
        }

        private static WebApiModel.UserDashboard MasterToWebApi(MasterModel.Dashboard dashboard, MasterModel.User user, List<int> databaseIDs)
        {
            var userDashboard = user.UserDashboards.SingleOrDefault(ud => ud.DashboardID == dashboard.ID);

            return new WebApiModel.UserDashboard
            {
                DatabaseIDs = databaseIDs,
                Description = dashboard.Description,
                Folders = dashboard.Folders.Select(f => f.Name).ToList(),
                HasComments = dashboard.Comments.Any(),
                ID = dashboard.ID,
                ModifiedDate = dashboard.ModifiedOn,
                Name = dashboard.Name,
                OwnerID = dashboard.OwnerID,
                SolutionName = dashboard.Solution?.Name,
                HasExternalLink = !string.IsNullOrWhiteSpace(dashboard.ExternalID),
                IsEditable = dashboard.IsEditable(user),
                IsSharable = dashboard.CanBeManagedBy(user),
                IsHome = user.HomeDashboardID == dashboard.ID,
                // No share record means the dashboard is neither new nor shared for this user.
                IsNew = userDashboard?.IsNew ?? false,
                IsShared = userDashboard != null,
                SubscriptionID = user.Subscribes.FirstOrDefault(s => s.DashboardID == dashboard.ID)?.ID,
                UnreadCommentCount = user.Profile.Comments ? NumUnreadComments(dashboard, user) : 0,
            };
        }

        /// <summary>
        /// Comments by others since the user last opened the dashboard (all of them when never
        /// opened).
        /// </summary>
        private static int NumUnreadComments(MasterModel.Dashboard dashboard, MasterModel.User user)
        {
            if (!dashboard.Comments.Any()) return 0;

            var logRecentEntry = dashboard.GetLogRecentEntry(user);
            if (logRecentEntry != null)
            {
                return dashboard.Comments.Count(c => c.CreatedOn > logRecentEntry.LastOpened && c.CreatedByID != user.ID);
            }

            return dashboard.Comments.Count(c => c.CreatedByID != user.ID);
        }

        /// <summary>
        /// The databases the widgets of each dashboard query, read in one statement.
        /// </summary>
        private static Dictionary<int, List<int>> GetDatabaseIDs(IMasterSqlConnectionFactory masterSqlConnectionFactory, List<int> dashboardIDs)
        {
            var result = new Dictionary<int, List<int>>();
            if (!dashboardIDs.Any())
            {
                return result;
            }

            var parameters = dashboardIDs.Select((id, index) => new SqlParameter("@dashboardID" + index, SqlDbType.Int) { Value = id }).ToArray();
            var sql = "SELECT DISTINCT l.DashboardID, w.DatabaseID FROM dbo.Line l INNER JOIN dbo.Widget w ON w.LineID = l.ID " +
                      "WHERE w.DatabaseID IS NOT NULL AND l.DashboardID IN (" + string.Join(", ", parameters.Select(p => p.ParameterName)) + ")";

            using (var connection = masterSqlConnectionFactory.CreateSqlConnection())
            {
                foreach (DataRow row in connection.DataTable(sql, parameters).Rows)
                {
                    var dashboardID = (int)row["DashboardID"];
                    if (!result.TryGetValue(dashboardID, out var databaseIDs))
                    {
                        databaseIDs = new List<int>();
                        result.Add(dashboardID, databaseIDs);
                    }
                    databaseIDs.Add((int)row["DatabaseID"]);
                }
            }

            return result;
        }
    }
}
