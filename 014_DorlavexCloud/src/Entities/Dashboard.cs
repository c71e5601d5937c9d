/*
 * Entity for a Dashboard row that belongs to an account, with its usage records.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Cloud.Entities
{
    public class Dashboard
    {
        public Dashboard()
        {
            // The collection starts empty, so usages can be added to a new dashboard without a
            // null check.
            DashboardUsages = new HashSet<DashboardUsage>();
        }

        public int ID { get; set; }
        public int AccountID { get; set; }
        public int PerAccountID { get; set; }
        public bool IsExternal { get; set; }
        public string Name { get; set; }
        public int? OwnerContactID { get; set; }

        public virtual Account Account { get; set; }
        public virtual ICollection<DashboardUsage> DashboardUsages { get; set; }
    }
}
