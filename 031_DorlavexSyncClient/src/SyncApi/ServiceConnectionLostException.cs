/*
 * Exception with a fixed message reporting that the connection to the service was lost.
 */
using System;

namespace Dorlavex.Sync.Client.SyncApi
{
    [Serializable]
    internal class ServiceConnectionLostException : Exception
    {
        public ServiceConnectionLostException() : base("Connection to service has been lost.")
        {
        }
    }
}
