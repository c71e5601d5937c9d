/*
 * Describes the organisation of an on-premise installation. It always reports no subdomain and
 * IsCloud false. Otherwise it reads connection strings through the injected IConnectionStrings on
 * every access and derives database and host names with OrganisationDatabaseNames, just as
 * CloudOrganisation does.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Identity;

namespace Shared.Models
{
    /// <summary>
    /// The single organisation of an on-premise installation: it has no subdomain. Database names and host come from its connection strings.
    /// </summary>
    public class OnPremOrganisation : IOrganisation
    {
        private readonly IConnectionStrings _connectionStrings;

        public OnPremOrganisation(OrganisationID id, IConnectionStrings connectionStrings)
        {
            ID = id;
            _connectionStrings = connectionStrings;
            // Set to None regardless of input, so Subdomain_ always returns null.
            Subdomain = Maybe<Subdomain>.None;
        }

        public OrganisationID ID { get; }
        public Maybe<Subdomain> Subdomain { get; }

        public string Subdomain_ => Subdomain.HasValue ? Subdomain.Value.Value : null;
        public bool IsCloud => false;
        /// <summary>
        /// The server comes from the master string alone, so a sync, rebates or CRM database on
        /// another server is not reflected here.
        /// </summary>
        public string DatabaseHost => OrganisationDatabaseNames.HostOf(MasterConnectionString);

        public string MasterConnectionString => _connectionStrings.MasterConnectionString;
        public string SyncConnectionString => _connectionStrings.SyncConnectionString;
        public string RebatesConnectionString => _connectionStrings.RebatesConnectionString;
        public string CRMConnectionString => _connectionStrings.CRMConnectionString;

        /// <summary>
        /// Null when the connection string is null or whitespace; a string that cannot be parsed
        /// throws when the property is read.
        /// </summary>
        public string MasterDatabase => OrganisationDatabaseNames.DatabaseOf(MasterConnectionString);
        public string SyncDatabase => OrganisationDatabaseNames.DatabaseOf(SyncConnectionString);
        public string RebatesDatabase => OrganisationDatabaseNames.DatabaseOf(RebatesConnectionString);
        public string CRMDatabase => OrganisationDatabaseNames.DatabaseOf(CRMConnectionString);
    }
}
