using System;

namespace Dorlavex.Cloud.Loggers.Unified
{
    /// <summary>
    /// Logging calls that write both to NLog and to the cloud log store, each naming its component.
    /// </summary>
    public interface IUnifiedLogger
    {
        void LogWarning(string component, string message);

        void LogError(string component, string message, Exception exception = null);

        void LogAuditInfo(string component, string message, string? organisation = null, string? username = null);

        void LogOrganisationAuditInfo(string component, string message, string organisation, string username);
    }
}
