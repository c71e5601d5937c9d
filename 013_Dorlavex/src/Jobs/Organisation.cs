/*
 * Holds an organisation's subdomain and GUID, plus the connection strings for its master, CRM,
 * rebates and sync databases, as settable properties.
 */
using System;

namespace Dorlavex.Jobs
{
    public class Organisation
    {
        public string CRMConnectionString { get; set; }
        public string MasterConnectionString { get; set; }
        public Guid OrgGuid { get; set; }
        public string RebatesConnectionString { get; set; }
        public string Subdomain { get; set; }
        public string SyncConnectionString { get; set; }
    }
}
