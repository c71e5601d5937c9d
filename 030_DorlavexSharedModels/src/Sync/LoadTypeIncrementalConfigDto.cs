using System.Collections.Generic;

namespace Dorlavex.SharedModels.Sync
{
    /// <summary>
    /// An incremental load. IncrementalProcessType is "ByKey", "ByDate" or "RealTime"; by date
    /// takes exactly one column.
    /// </summary>
    public class LoadTypeIncrementalConfigDto : LoadTypeConfigDto
    {
        public string IncrementalProcessType { get; set; }

        public List<string> IncrementalDataColumnNames { get; set; }

        /// <summary>
        /// The high-water-mark column; null when there is none.
        /// </summary>
        public string HwmColumn { get; set; }
    }
}
