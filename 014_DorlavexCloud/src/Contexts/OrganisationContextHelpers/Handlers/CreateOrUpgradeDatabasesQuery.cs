using CQS = Shared.CQS;

namespace Dorlavex.Cloud.Contexts.OrganisationContextHelpers.Handlers
{
    /// <summary>
    /// Create or upgrade the databases for an organisation with the given sql connection string and entity passed in
    /// </summary>
    public class CreateOrUpgradeDatabasesQuery : CQS.IQuery<bool>
    {
        /// <summary>
        /// Server-level connection string. The handler switches to the master database catalog
        /// itself where it needs to.
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// Changed by the handler: a blank login and blank database names are filled in.
        /// </summary>
        public Dorlavex.Cloud.Entities.Organisation Entity { get; set; }
    }
}
