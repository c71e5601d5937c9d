using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;

namespace Dorlavex.Hubs
{
    /// <summary>
    /// Database build progress (queued, started, finished) for the databases of the caller's
    /// subdomain.
    /// </summary>
    public class DatabaseBuildHub : Hub
    {
        public Task JoinDatabaseBuildGroup()
        {
            return Groups.Add(Context.ConnectionId, HubUtilities.GetDatabaseBuildGroupName(HubUtilities.GetSubdomain(Context)));
        }

        public Task LeaveDatabaseBuildGroup()
        {
            return Groups.Remove(Context.ConnectionId, HubUtilities.GetDatabaseBuildGroupName(HubUtilities.GetSubdomain(Context)));
        }
    }
}
