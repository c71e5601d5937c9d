using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;

namespace Dorlavex.Hubs
{
    /// <summary>
    /// The output of a connector run of the caller's subdomain, as it is written.
    /// </summary>
    public class ConnectorRunHub : Hub
    {
        public Task JoinConnectorRunGroup(int runID)
        {
            return Groups.Add(Context.ConnectionId, HubUtilities.GetConnectorRunGroupName(HubUtilities.GetSubdomain(Context), runID));
        }

        public Task LeaveConnectorRunGroup(int runID)
        {
            return Groups.Remove(Context.ConnectionId, HubUtilities.GetConnectorRunGroupName(HubUtilities.GetSubdomain(Context), runID));
        }
    }
}
