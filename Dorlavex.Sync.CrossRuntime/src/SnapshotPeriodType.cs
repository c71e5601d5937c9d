using System.Collections.Generic;

namespace Dorlavex.Sync.CrossRuntime
{
    /// <summary>
    /// A snapshot period the sync client offers: Daily, Monthly or a custom period type, whose
    /// Name the item stores as its snapshot period.
    /// </summary>
    public class SnapshotPeriodType
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// The length of one period in days, used to order the list.
        /// </summary>
        public int Days { get; set; }

        /// <summary>
        /// A new list on each call, so callers may change it.
        /// </summary>
        public static List<SnapshotPeriodType> DefaultList => new List<SnapshotPeriodType>
        {
            new SnapshotPeriodType { Name = "Daily", DisplayName = "Daily", Days = 1 },
            new SnapshotPeriodType { Name = "Monthly", DisplayName = "Monthly", Days = 30 },
        };
    }
}
