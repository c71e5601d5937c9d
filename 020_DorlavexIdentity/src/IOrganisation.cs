using CSharpFunctionalExtensions;

namespace Dorlavex.Identity
{
    /// <summary>
    /// The organisation a request or job runs for: a cloud tenant (with its subdomain) or the single
    /// on-premise installation (no subdomain).
    /// </summary>
    public interface IOrganisation : IConnectionStrings, IOrganisationDatabases
    {
        OrganisationID ID { get; }
        Maybe<Subdomain> Subdomain { get; }
        /// <summary>The subdomain's text; null on premise.</summary>
        string Subdomain_ { get; }
        bool IsCloud { get; }
        string DatabaseHost { get; }
    }
}
