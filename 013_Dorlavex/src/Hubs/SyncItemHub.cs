using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;

namespace Dorlavex.Hubs
{
    /// <summary>
    /// Status changes of a sync item of the caller's subdomain while it syncs.
    /// </summary>
    public class SyncItemHub : Hub
    {
        public Task JoinSyncItemGroup(int itemID)
        {
            return Groups.Add(Context.ConnectionId, HubUtilities.GetSyncItemGroupName(HubUtilities.GetSubdomain(Context), itemID));
        }

        public Task LeaveSyncItemGroup(int itemID)
        {
            return Groups.Remove(Context.ConnectionId, HubUtilities.GetSyncItemGroupName(HubUtilities.GetSubdomain(Context), itemID));
        }
    }
}
