using Dorlavex.Identity;

namespace Shared.App
{
    /// <summary>
    /// The connection strings of one organisation's databases: master, sync, rebates and CRM.
    /// </summary>
    public class ConnectionStrings : IConnectionStrings
    {
        public ConnectionStrings(string masterConnectionString, string syncConnectionString, string rebatesConnectionString, string crmConnectionString)
        {
            MasterConnectionString = masterConnectionString;
            SyncConnectionString = syncConnectionString;
            RebatesConnectionString = rebatesConnectionString;
            CRMConnectionString = crmConnectionString;
        }

        /// <summary>
        /// The four connection strings the provider gives (as the container builds it for a request).
        /// </summary>
        public ConnectionStrings(IConnectionStringProvider connectionStringProvider)
            : this(
                connectionStringProvider.MasterConnectionString,
                connectionStringProvider.SyncConnectionString,
                connectionStringProvider.RebatesConnectionString,
                connectionStringProvider.CRMConnectionString)
        {
        }

        public string MasterConnectionString { get; }

        public string SyncConnectionString { get; }

        public string RebatesConnectionString { get; }

        public string CRMConnectionString { get; }
    }
}
