/*
 * Entity Framework maps this class onto the Contact table, since CloudEntitiesModel removes table
 * pluralisation; each property is a column, and Account is the navigation to the owning account.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Cloud.Entities
{
    public class Contact
    {
        public int ID { get; set; }
        public int AccountID { get; set; }
        public int OrgUserID { get; set; }
        public bool? CRMLicence { get; set; }
        public string Language { get; set; }
        public bool? NotifyBuildFailures { get; set; }
        public bool? NotifySyncFailures { get; set; }
        public string DorlavexLicence { get; set; }
        public string Profile { get; set; }
        public bool? RebatesLicence { get; set; }
        public string Timezone { get; set; }

        public virtual Account Account { get; set; }
    }
}
