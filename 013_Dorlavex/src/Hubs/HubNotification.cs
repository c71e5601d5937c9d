using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;

namespace Dorlavex.Hubs
{
    /// <summary>
    /// Pushes a notification to the clients of a hub group; clients receive it through their
    /// "notify" handler. Sending does not wait for delivery.
    /// </summary>
    public static class HubNotification<THub> where THub : IHub
    {
        public static void Send(object notification, string groupName)
        {
            var hubContext = GlobalHost.ConnectionManager.GetHubContext<THub>();
            hubContext.Clients.Group(groupName).notify(notification);
        }
    }
}
