/*
 * Records one database build: start and end times, size, date range, counts of transactions,
 * streams and dimensions, phase timings, flags, status and any error text.
 */
namespace Dorlavex.Models.Master
{
    using System;

    public partial class LogBuild
    {
        public LogBuild()
        {
        }

        public int ID { get; set; }
        public System.DateTime StartTime { get; set; }
        public System.DateTime EndTime { get; set; }
        /// <summary>
        /// An integer build time whose unit this code does not state, unlike the seconds fields
        /// below.
        /// </summary>
        public int Time { get; set; }
        public int DatabaseID { get; set; }
        public string Database { get; set; }
        /// <summary>
        /// These dates and counts are nullable, so a build row can be saved when the figures are
        /// not available.
        /// </summary>
        public Nullable<System.DateTime> MinDate { get; set; }
        public Nullable<System.DateTime> MaxDate { get; set; }
        public Nullable<int> TransactionCount { get; set; }
        public Nullable<int> StreamCount { get; set; }
        public Nullable<int> DimensionCount { get; set; }
        public string Error { get; set; }
        public Nullable<int> VersionID { get; set; }
        public Nullable<decimal> Size { get; set; }
        public Nullable<System.DateTime> FirstStreamMaxDate { get; set; }
        public string DatabaseType { get; set; }
        public string IndexType { get; set; }
        /// <summary>
        /// Not nullable, so every row stores a flags value.
        /// </summary>
        public int TriggerBuildFlags { get; set; }
        public string Status { get; set; }
        public Nullable<int> TopLevelDimensionCount { get; set; }
        /// <summary>
        /// Each phase time and the total are nullable whole seconds, kept apart from StartTime,
        /// EndTime and Time.
        /// </summary>
        public Nullable<int> DimensionLoadTimeSeconds { get; set; }
        public Nullable<int> StreamLoadTimeSeconds { get; set; }
        public Nullable<int> SummarisationTimeSeconds { get; set; }
        public Nullable<int> TotalBuildTimeSeconds { get; set; }
        public string BuildRequestType { get; set; }
        public string BuildViewsStrategy { get; set; }
    }
}
