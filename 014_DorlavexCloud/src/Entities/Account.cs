using System;
using System.Collections.Generic;

namespace Dorlavex.Cloud.Entities
{
    public class Account
    {
        public Account()
        {
            Contacts   = new HashSet<Contact>();
            Databases  = new HashSet<Database>();
            Dashboards = new HashSet<Dashboard>();
            Metrics    = new HashSet<Metric>();
        }

        // #################################
        // ### DO NOT EDIT BY HAND
        // ### START OF GENERATED BLOCK
        // #################################

        public int ID { get; set; }

        public string LicenceName { get; set; }

        public int LicenceCount { get; set; }

        public string LicenceKey { get; set; }

        public string Version { get; set; }

        public bool? IsLDAPConfigured { get; set; }

        public bool? IsCRMConfigured { get; set; }

        public bool? IsRebatesConfigured { get; set; }

        public bool HasSyncScripts { get; set; }

        public int? LicenceViewerCount { get; set; }
        public int? LicenceCRMCount { get; set; }
        public int? LicenceRebatesCount { get; set; }

        public int? UsedCRMLicences { get; set; }

        public int? UsedFullLicences { get; set; }

        public int? UsedRebatesLicences { get; set; }

        public int? UsedViewerLicences { get; set; }

        public string DebtorID { get; set; }

        public string SQLServerName { get; set; }
        public string SQLServerInstanceName { get; set; }
        public string SQLServerVersion { get; set; }
        public string SQLServerEdition { get; set; }

        public bool IsMT { get; set; }

        public string CRMID { get; set; }

        public int? OrganisationID { get; set; }

        public bool LicenceFinancialStatements { get; set; }

        public DateTime? CreatedOn { get; set; }

        public DateTime? ModifiedOn { get; set; }

        public DateTime? DeletedOn { get; set; }
        public virtual ICollection<Contact> Contacts { get; set; }
        public virtual ICollection<Database> Databases { get; set; }
        public virtual ICollection<Dashboard> Dashboards { get; set; }
        public virtual ICollection<Metric> Metrics { get; set; }
    }
}
