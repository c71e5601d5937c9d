/*
 * Entity for a named custom period type with sync source and item names, owning its custom periods
 * and linked solutions.
 */
using System.Collections.Generic;

namespace Dorlavex.Models.Master
{
    public class CustomPeriodType
    {
        /// <summary>
        /// A new instance starts with both collections empty rather than null.
        /// </summary>
        public CustomPeriodType()
        {
            CustomPeriods = new HashSet<CustomPeriod>();
            Solutions = new HashSet<Solution>();
        }

        public int ID { get; set; }

        public string Name { get; set; }

        public string SyncSourceName { get; set; }

        public string SyncItemName { get; set; }

        public virtual ICollection<CustomPeriod> CustomPeriods { get; set; }

        public virtual ICollection<Solution> Solutions { get; set; }
    }
}
