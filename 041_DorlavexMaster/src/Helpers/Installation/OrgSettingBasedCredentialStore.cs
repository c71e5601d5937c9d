/*
 * Writes a login's name and password into organisation-wide global settings, under setting names
 * the caller supplies, through the setting context given at construction. The subdomain is only
 * used in log messages.
 */
using NLog;
using Dorlavex.Identity;
using Dorlavex.Master.Contexts;

namespace Dorlavex.Master.Helpers.Installation;

/// <summary>
/// Saves to the org setting context based on the provided org subdomain
/// </summary>
public class OrgSettingBasedCredentialStore
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public OrgSettingBasedCredentialStore(Subdomain subdomain, IBaseSettingContext orgBaseSettingContext)
    {
        Subdomain = subdomain;
        OrgBaseSettingContext = orgBaseSettingContext;
    }

    private Subdomain Subdomain { get; }
    private IBaseSettingContext OrgBaseSettingContext { get; }

    public virtual void Save(string loginNameSettingName, string loginPasswordSettingName, IDbServerLogin dbServerLogin)
    {
        // A null subdomain is allowed and is simply logged as null.
        var subdomainAsString = Subdomain?.ToString();
        
        Logger.Debug("Configuring {loginNameSettingName} details for {organisation}", loginNameSettingName, subdomainAsString);
        OrgBaseSettingContext.SetGlobalValue(loginNameSettingName, dbServerLogin.LoginName);
        OrgBaseSettingContext.SetGlobalValue(loginPasswordSettingName, dbServerLogin.Password, true);

        Logger.Debug("Configured {loginNameSettingName} details for {organisation}", loginNameSettingName, subdomainAsString);
    }
}
