/*
 * Reports the client's name and its Version.
 */
using System;

namespace Dorlavex.Sync.Client
{
    public interface ISyncClientInfo
    {
        string GetName();

        Version GetVersion();
    }
}
