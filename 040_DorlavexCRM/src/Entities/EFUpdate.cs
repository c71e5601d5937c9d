using System;
using System.Collections.Generic;

namespace Dorlavex.CRM.Entities
{
    /// <summary>
    /// A row of the [Update] table: one run (or the one scheduled definition) of the job that
    /// merges mapped sync data into the contact table.
    /// </summary>
    public class EFUpdate
    {
        public int ID { get; set; }
        public string JobID { get; set; }
        public string Type { get; set; }
        public string Status { get; set; }
        public string ScheduleJSON { get; set; }
        public DateTime? NextRun { get; set; }
        public int ModifiedByID { get; set; }
        public DateTime ModifiedOn { get; set; }

        public virtual ICollection<EFLogUpdate> LogUpdates { get; set; } = new HashSet<EFLogUpdate>();
    }
}
