/*
 * Works out which users a dashboard may be shared with. Users returns nothing when the current
 * user may not share or the dashboard is not found. Otherwise it loads every user without auth
 * checks. If the dashboard uses any databases, it keeps only external licence holders, super users
 * when asked for, and users with access to at least one of those databases.
 */
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Interfaces;
using Dorlavex.Master.Models;
using Dorlavex.Master.Repositories;
using System.Collections.Generic;
using System.Linq;


namespace Dorlavex.Controllers.Handlers
{
    public class GetDashboardSharingTargets
    {
        public IUserContext UserContext { get; }
        public IDashboardContext DashboardContext { get; }
        public IDatabaseContext DatabaseContext { get; }
        public IDashboardRepository DashboardRepository { get; }

        public GetDashboardSharingTargets(IUserContext userContext, IDashboardContext dashboardContext, IDatabaseContext databaseContext, IDashboardRepository dashboardRepository)
        {
            UserContext = userContext;
            DashboardContext = dashboardContext;
            DatabaseContext = databaseContext;
            DashboardRepository = dashboardRepository;
        }

        public IEnumerable<User> Users(int dashboardId, bool includeSuperUser = false)
        {
            if (!UserContext.IsAuthorisedToShare())
                return Enumerable.Empty<User>();

            var dashboard = DashboardContext.GetByID(dashboardId, true);

            // A null dashboard ends the search with an empty list.
            if (dashboard == null)
                return Enumerable.Empty<User>();

            var users = UserContext.WithoutAuth_GetAll();

            var databaseIdsInDashboard = DashboardRepository.GetDatabaseIDs(dashboardId).ToList();

            // A dashboard that uses no databases has no access limit, so all users are returned
            // unfiltered, super users included whatever includeSuperUser says.
            if (databaseIdsInDashboard.Count() == 0)
            {
                return users;
            }

            var userIdsToDatabaseIds = DatabaseContext.GetUserIdToDatabaseIds();

            // Where is lazy: the filter runs against the ID map only when the caller enumerates
            // the result.
            users = users.Where(u =>
            {
                if (u.DorlavexLicence == "External")
                    return true;

                if (UserContext.IsDorlavexSuperUser(u))
                    return includeSuperUser;

                // Example: a user mapped to databases {3, 7} and a dashboard using {7, 9} match
                // through 7. A user with no entry in the map is left out.
                return userIdsToDatabaseIds.TryGetValue(u.ID, out var userDatabaseIds) && userDatabaseIds.Intersect(databaseIdsInDashboard).Any();
            });
            return users;
        }
    }
}
