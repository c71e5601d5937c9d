/*
 * Creates UserDashboard links and lists them per dashboard, with user data optionally included.
 */
using Dorlavex.Master.Models;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts
{
    public interface IUserDashboardContext
    {
        void Create(UserDashboard model);

        IEnumerable<UserDashboard> GetByDashboardID(int dashboardID, bool includeUser = false);
    }
}
