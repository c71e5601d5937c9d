/*
 * One build log entry for a database: start, end and elapsed times, status, error text, counts of
 * dimensions, streams and transactions, date range, size and per-phase durations.
 * TriggerBuildFlags holds the raw bitmask of reasons, and BuildReasons derives readable reasons
 * from it on every read.
 */
using Dorlavex.Identity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    /// <summary>
    /// Logging build table item
    /// </summary>
    public class LogBuild
    {
        [Required(ErrorMessage="REQUIRED_PROPERTY")]
        public string Database { get; set; }
        public int DatabaseID { get; set; }

        public int? DimensionCount { get; set; }

        public DateTime EndTime { get; set; }

        public string Error { get; set; }

        public DateTime? FirstStreamMaxDate { get; set; }

        public int TriggerBuildFlags { get; set; }

        [Obsolete("Please avoid using this! ETL are looking to drop this in the future because it is very expensive to populate this property on the model")]
        public bool Extant { get; set; }

        /// <summary>
        /// Casts the stored int to TriggerBuildFlagsEnum and hands it to
        /// ToHumanReadableListOfFlags; having no setter and no backing field, it always reflects
        /// the current TriggerBuildFlags value.
        /// </summary>
        public IEnumerable<string> BuildReasons => ( (TriggerBuildFlagsEnum) TriggerBuildFlags ).ToHumanReadableListOfFlags();

        public string Status { get; set; }

        public int ID { get; set; }

        public string IndexType { get; set; }

        public DateTime? MaxDate { get; set; }

        public DateTime? MinDate { get; set; }

        public decimal? Size { get; set; }

        public DateTime StartTime { get; set; }

        public int? StreamCount { get; set; }

        public int Time { get; set; }

        public int? TransactionCount { get; set; }

        public int? VersionID { get; set; }

        /// How many dimensions at top level
        public int? TopLevelDimensionCount { get; set; }
        /// <summary>
        /// Per-phase and total durations in seconds, each nullable so any of them may be absent
        /// independently.
        /// </summary>
        public int? DimensionLoadTimeSeconds { get; set; }
        public int? StreamLoadTimeSeconds { get; set; }
        public int? SummarisationTimeSeconds { get; set; }
        public int? TotalBuildTimeSeconds { get; set; }

        public string BuildRequestType { get; set; }
        public string BuildViewsStrategy { get; set; }
    }
}
