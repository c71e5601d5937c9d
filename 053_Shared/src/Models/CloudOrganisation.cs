/*
 * Describes a cloud tenant whose connection strings are read through the injected
 * IConnectionStrings on each access, not copied at construction. OrganisationDatabaseNames parses
 * the database and host names out of those strings each time a property is read, and a blank
 * string yields null.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Identity;

namespace Shared.Models
{
    /// <summary>
    /// A cloud tenant, known by its subdomain. Database names and host come from its connection strings.
    /// </summary>
    public class CloudOrganisation : IOrganisation
    {
        private readonly IConnectionStrings _connectionStrings;

        public CloudOrganisation(OrganisationID id, Subdomain subdomain, IConnectionStrings connectionStrings)
        {
            ID = id;
            _connectionStrings = connectionStrings;
            Subdomain = Maybe<Subdomain>.From(subdomain);
        }

        public OrganisationID ID { get; }
        public Maybe<Subdomain> Subdomain { get; }

        /// <summary>
        /// Unwraps the Maybe to its inner string, or null when no subdomain is held.
        /// </summary>
        public string Subdomain_ => Subdomain.HasValue ? Subdomain.Value.Value : null;
        public bool IsCloud => true;
        /// <summary>
        /// The host is the Data Source of the master connection string, e.g. "sql01" from "Data
        /// Source=sql01;Initial Catalog=Master".
        /// </summary>
        public string DatabaseHost => OrganisationDatabaseNames.HostOf(MasterConnectionString);

        public string MasterConnectionString => _connectionStrings.MasterConnectionString;
        public string SyncConnectionString => _connectionStrings.SyncConnectionString;
        public string RebatesConnectionString => _connectionStrings.RebatesConnectionString;
        public string CRMConnectionString => _connectionStrings.CRMConnectionString;

        /// <summary>
        /// Gives the Initial Catalog of each string. A null or whitespace string gives null, and a
        /// malformed one throws from SqlConnectionStringBuilder.
        /// </summary>
        public string MasterDatabase => OrganisationDatabaseNames.DatabaseOf(MasterConnectionString);
        public string SyncDatabase => OrganisationDatabaseNames.DatabaseOf(SyncConnectionString);
        public string RebatesDatabase => OrganisationDatabaseNames.DatabaseOf(RebatesConnectionString);
        public string CRMDatabase => OrganisationDatabaseNames.DatabaseOf(CRMConnectionString);
    }
}
