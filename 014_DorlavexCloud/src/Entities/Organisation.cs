/*
 * Entity for an organisation. It holds its identifiers and subdomain, its region and SQL server,
 * and the names of its databases. It also holds state flags, licence counts, trial details,
 * upgrade results and audit columns. It builds connection strings to its own databases from the
 * linked SqlServer's address together with the organisation's own SQL login.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Shared.Models;

namespace Dorlavex.Cloud.Entities
{
    public class Organisation : IIdentifiable, Dorlavex.Identity.IOrganisationDatabases
    {
        public int ID { get; set; }
        public Guid OrganisationUUID { get; set; }
        public Guid? CustomerUUID { get; set; }
        public Guid? PartnerUUID { get; set; }
        public string Name { get; set; }
        public string Subdomain { get; set; }
        public int? GroupID { get; set; }
        public int? RegionID { get; set; }
        public int? SqlServerID { get; set; }
        public string MasterDatabase { get; set; }
        public string CRMDatabase { get; set; }
        public string SyncDatabase { get; set; }
        public string RebatesDatabase { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string DorlavexPassword { get; set; }
        public bool IsDisabled { get; set; }
        public bool IsFrozen { get; set; }
        public bool IsLocked { get; set; }
        /// <summary>
        /// Null means the flag is not set; BillableState filters on this flag with Unset, Billable
        /// and NonBillable.
        /// </summary>
        public bool? IsBillable { get; set; }
        public string HubSpotID { get; set; }
        public string Version { get; set; }
        public bool LicenceBudgetingAndForecasting { get; set; }
        public int? LicenceCount { get; set; }
        public int? LicenceCRMCount { get; set; }
        public bool LicenceFinancialStatements { get; set; }
        public int? LicenceRebatesCount { get; set; }
        public int? LicenceViewerCount { get; set; }
        public DateTime? TrialStart { get; set; }
        public DateTime? TrialEnd { get; set; }
        public string TrialName { get; set; }
        public string TrialURL { get; set; }
        public bool? BackupSuccessful { get; set; }
        public bool? RollbackSuccessful { get; set; }
        public bool? UpgradeSuccessful { get; set; }
        /// <summary>
        /// CloudEntities.SaveChanges fills these columns. The created values are set only when the
        /// row is added, and the modified values on every add or change. The user name is null when
        /// the context has no username provider.
        /// </summary>
        public string CreatedByUserName { get; set; }
        public DateTime? CreatedOn { get; set; }
        public string ModifiedByUserName { get; set; }
        public DateTime? ModifiedOn { get; set; }
        /// <summary>
        /// SaveChanges does not stamp the deleted columns or IsDeleted.
        /// </summary>
        public string DeletedByUserName { get; set; }
        public DateTime? DeletedOn { get; set; }
        public bool IsDeleted { get; set; }

        public virtual Region Region { get; set; }
        public virtual SqlServer SqlServer { get; set; }

        // The organisation's own databases on its SQL server, signed in with its own SQL login.
        public string MasterConnectionString => ConnectionString(MasterDatabase);
        public string CRMConnectionString => ConnectionString(CRMDatabase);
        public string SyncConnectionString => ConnectionString(SyncDatabase);
        public string RebatesConnectionString => ConnectionString(RebatesDatabase);

        /// <summary>
        /// Example: with SqlServer.Server "sql1" and database "OrgMaster", the result holds Data
        /// Source=sql1 and Initial Catalog=OrgMaster, with this organisation's UserName and
        /// Password rather than the server's own login.
        /// </summary>
        private string ConnectionString(string database)
        {
            // Returns null rather than throwing when the SqlServer navigation is not loaded or the
            // database name is null or empty. So an organisation with no CRM database gets a null
            // CRMConnectionString.
            if (SqlServer == null || string.IsNullOrEmpty(database))
                return null;

            return new SqlConnectionStringBuilder
            {
                DataSource = SqlServer.Server,
                InitialCatalog = database,
                UserID = UserName,
                Password = Password
            }.ConnectionString;
        }
    }
}
