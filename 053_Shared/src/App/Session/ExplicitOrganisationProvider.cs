using Dorlavex.Identity;

namespace Shared.App.Session
{
    /// <summary>
    /// An organisation given up front, for work that runs outside a web request (jobs, consoles).
    /// </summary>
    public class ExplicitOrganisationProvider : IOrganisationProvider
    {
        public ExplicitOrganisationProvider(IOrganisation organisation)
        {
            Organisation = organisation;
        }

        public IOrganisation Organisation { get; }
    }
}
