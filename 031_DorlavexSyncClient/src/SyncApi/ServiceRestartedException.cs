/*
 * Exception with a fixed message reporting that the service has restarted.
 */
using System;

namespace Dorlavex.Sync.Client.SyncApi
{
    [Serializable]
    internal class ServiceRestartedException : Exception
    {
        public ServiceRestartedException() : base("Service has restarted.") { }
    }
}
