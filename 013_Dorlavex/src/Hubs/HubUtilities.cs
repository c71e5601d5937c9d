using System;
using Microsoft.AspNet.SignalR.Hubs;
using Dorlavex.Models.Master;

namespace Dorlavex.Hubs
{
    /// <summary>
    /// Names of the hub groups notifications are sent to. Every name starts with the subdomain, so
    /// a tenant's clients only hear about their own databases, items and runs. Off cloud the
    /// subdomain is empty on both sides.
    /// </summary>
    public static class HubUtilities
    {
        public static string GetConnectorRunGroupName(string subdomain, int runID) => $"{Normalise(subdomain)}:connectorrun:{runID}";

        public static string GetDatabaseBuildGroupName(string subdomain) => $"{Normalise(subdomain)}:databasebuild";

        public static string GetSyncItemGroupName(string subdomain, int itemID) => $"{Normalise(subdomain)}:syncitem:{itemID}";

        /// <summary>
        /// The subdomain of a hub connection, worked out as for a web request: on cloud the first
        /// label of the host the client connected to, otherwise none.
        /// </summary>
        internal static string GetSubdomain(HubCallerContext context)
        {
            if (!new IsCloudy().Is)
                return null;

            var host = context.Headers.TryGetValue("Host", out var hostHeader) && !string.IsNullOrEmpty(hostHeader) ? hostHeader : context.Url?.Host;
            if (string.IsNullOrEmpty(host))
                return null;

            // A port (or anything injected after one) is not part of the host.
            var colon = host.IndexOf(":", StringComparison.Ordinal);
            if (colon > 0)
                host = host.Substring(0, colon);

            return host.Split('.')[0];
        }

        private static string Normalise(string subdomain) => (subdomain ?? string.Empty).Trim().ToLowerInvariant();
    }
}
