using Dorlavex.Identity;

namespace Shared.Web.App
{
    /// <summary>
    /// Builds the organisation of an on-premise installation.
    /// </summary>
    public interface IOnPremOrganisationFactory
    {
        IOrganisation GetOrganisation();
    }
}
