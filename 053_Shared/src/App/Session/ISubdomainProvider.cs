using Dorlavex.Identity;

namespace Shared.App.Session
{
    /// <summary>
    /// The subdomain (organisation) of the current session; null when not on the cloud.
    /// </summary>
    public interface ISubdomainProvider
    {
        Subdomain Subdomain { get; }
    }
}
