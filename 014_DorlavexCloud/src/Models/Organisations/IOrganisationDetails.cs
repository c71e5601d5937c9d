using Shared.Models;

namespace Dorlavex.Cloud.Models.Organisations
{
    /// <summary>
    /// The organisation details every organisation form carries, validated by
    /// OrganisationDetailsValidator.
    /// </summary>
    public interface IOrganisationDetails : IIdentifiable
    {
        string Name { get; set; }

        string Subdomain { get; set; }
    }
}
