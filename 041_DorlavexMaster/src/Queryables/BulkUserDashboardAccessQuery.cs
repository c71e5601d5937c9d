/*
 * Builds one query that lists, for a set of users, every dashboard they can reach and which of
 * those users reach it. The four injected queryables are combined with Union and Join into a
 * single expression, which ConsumeByUsers runs. Rows are grouped per dashboard and ordered by
 * dashboard name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Identity;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Queryables;

public class BulkUserDashboardAccessQuery<TDashboard, TUserDashboard, TFolder, TUserFolder> : IBulkUserDashboardAccessQuery
    where TDashboard : class, IDashboard
    where TUserDashboard : class, IUserDashboard
    where TFolder : class, IFolder<TDashboard>
    where TUserFolder : class, IUserFolder
{
    private readonly IQueryable<TDashboard> Dashboards;
    private readonly IQueryable<TUserDashboard> UserDashboards;
    private readonly IQueryable<TFolder> Folders;
    private readonly IQueryable<TUserFolder> UserFolders;

        public BulkUserDashboardAccessQuery(
        IQueryable<TDashboard> dashboards,
        IQueryable<TUserDashboard> userDashboards,
        IQueryable<TFolder> folders,
        IQueryable<TUserFolder> userFolders)
    {
        Dashboards = dashboards;
        UserDashboards = userDashboards;
        Folders = folders;
        UserFolders = userFolders;
    }

    public IQueryable<IBulkUserDashboardAccessQuery.Row> QueryByUsers(IEnumerable<int> userIds)
    {
        // Union of the various ways a user can have access to a dashboard.
        // 1) Dashboard owners
        // 2) Dashboards explicitly shared to the user
        // 3) Users who have favourited a dashboard by folder
        return Dashboards.Where(d => d.OwnerID != null)
                .Select(d => new { UserID = d.OwnerID.Value, DashboardID = d.ID })
                .Union(UserDashboards.Select(ud => new { ud.UserID, ud.DashboardID }))
                .Union(Folders
                    .SelectMany(folder => folder.Dashboards, (folder, dash) => new { folder, dash })
                    .Join(UserFolders, h => h.folder.ID, userFav => userFav.FolderID, (h, userFav) => new { userFav.UserID, DashboardID = h.dash.ID }))
                .Where(dashUserPair => userIds.Contains(dashUserPair.UserID))
            .Join(Dashboards, dashUserPair => dashUserPair.DashboardID, d => d.ID,
                (dashUserPair, d) => new { DashboardName = d.Name, d.ID, dashUserPair.UserID })
            .GroupBy(dashNameAndUser => new { dashNameAndUser.ID, dashNameAndUser.DashboardName })
            .Select(dashGroup => new IBulkUserDashboardAccessQuery.Row
            {
                DashboardID = dashGroup.Key.ID,
                DashboardName = dashGroup.Key.DashboardName,
                UserIDs = dashGroup.Select(dg => dg.UserID)
            })
            .OrderBy(row => row.DashboardName);
    }

    public IEnumerable<IBulkUserDashboardAccessQuery.Row> ConsumeByUsers(IEnumerable<UserId> userIds)
        => QueryByUsers(userIds.Select(userId => userId.Value).ToList()).AsEnumerable();
}
