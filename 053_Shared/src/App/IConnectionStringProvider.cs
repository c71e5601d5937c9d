using Dorlavex.Identity;

namespace Shared.App
{
    /// <summary>
    /// The connection strings of the application's databases for the current organisation (from
    /// the configuration on premises, from the organisation on the cloud). The Hangfire and SignalR
    /// strings are the master database's, under their own application names.
    /// </summary>
    public interface IConnectionStringProvider : IConnectionStrings
    {
        string HangfireConnectionString { get; }
        string SignalRConnectionString { get; }
    }
}
