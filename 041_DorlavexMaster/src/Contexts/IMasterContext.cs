/*
 * Declares a combined accessor for the requesting user, the master SQL Server name and version,
 * sync-script presence, settings, licence settings, dashboard and source access, superuser
 * authorisation and credential checks.
 */
using Dorlavex.Master.Infrastructure;
using Dorlavex.Master.Models;
using Dorlavex.Master.Repositories;

namespace Dorlavex.Master.Contexts;

/// <summary>
/// Marked obsolete, so every use is flagged with a message asking callers to inject services
/// directly.
/// </summary>
[System.Obsolete("Refactor and inject the required service directly instead. This interface will be removed in time.")]
public interface IMasterContext
{
    bool HasSyncScripts { get; }
    User User { get; } // User who is making Master Context requests
    SqlServerNameAndVersion MasterSQLServerNameAndVersion { get; }
    ISettingContext Settings { get; }
    ILicenceSettingContext LicenceSettings { get; }
    IDashboardRepository DashboardRepository { get; }
    ISourceContext SourceContext { get; }
    void AuthoriseSuperuser();
    bool IsValidCredentials( string username, string password );
}
