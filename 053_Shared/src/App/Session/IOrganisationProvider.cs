using Dorlavex.Identity;

namespace Shared.App.Session
{
    /// <summary>
    /// Gives the organisation of the current request or job.
    /// </summary>
    public interface IOrganisationProvider
    {
        IOrganisation Organisation { get; }
    }
}
