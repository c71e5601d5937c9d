namespace Shared.App
{
    /// <summary>
    /// The connection strings of one organisation's databases: master, sync, rebates and CRM.
    /// </summary>
    public class ConnectionStrings
    {
        public ConnectionStrings(string masterConnectionString, string syncConnectionString, string rebatesConnectionString, string crmConnectionString)
        {
            MasterConnectionString = masterConnectionString;
            SyncConnectionString = syncConnectionString;
            RebatesConnectionString = rebatesConnectionString;
            CRMConnectionString = crmConnectionString;
        }

        public string MasterConnectionString { get; }

        public string SyncConnectionString { get; }

        public string RebatesConnectionString { get; }

        public string CRMConnectionString { get; }
    }
}
