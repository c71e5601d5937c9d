/*
 * Stores and reads the links between dashboards and users. Create maps a model onto a new entity
 * and saves it at once. GetByDashboardID filters by dashboard and can eager-load each row's User.
 * It then fetches the rows and maps them to models.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Shared.ContextHelpers;
using Shared.Extensions;
using UserDashboard = Dorlavex.Master.Models.UserDashboard;

namespace Dorlavex.Master.Contexts
{
    public class UserDashboardContext : EntityContext<UserDashboard, Entities.UserDashboard>, IUserDashboardContext
    {
        private IMasterEntities MasterEntities { get; }

        public UserDashboardContext(IMasterEntities masterEntities) : base(masterEntities)
        {
            MasterEntities = masterEntities;
        }

        public void Create(UserDashboard model)
        {
            var entity = new Entities.UserDashboard();
            MapModelToEntity(model, entity);
            MasterEntities.UserDashboards.Add(entity);
            MasterEntities.SaveChanges();
        }

        /// <summary>
        /// The query runs at ToList, but the Select that maps each entity is deferred, so mapping
        /// happens only as the caller enumerates the result.
        /// </summary>
        public IEnumerable<UserDashboard> GetByDashboardID(int dashboardID, bool includeUser = false)
        {
            var dashboardQueryable = MasterEntities.UserDashboards.Where(ud => ud.DashboardID == dashboardID);

            if (includeUser)
            {
                // Loading User with the rows lets MapToDashboard copy entity.User from data
                // already fetched.
                dashboardQueryable = dashboardQueryable.Include("User");
            }

            return dashboardQueryable
                .ToList()
                .Select(entity => MapToDashboard(entity, includeUser));
        }

        private UserDashboard MapToDashboard(Entities.UserDashboard entity, bool includeUser = false)
        {
            var dashboard = CreateModelFromEntity(entity);

            if (includeUser)
            {
                var user = new User();
                user.CopyProperties(entity.User);
                dashboard.User = user;
            }
            return dashboard;
        }
    }
}
