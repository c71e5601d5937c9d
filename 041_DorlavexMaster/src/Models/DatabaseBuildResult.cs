/*
 * Result of one database build, with timings and a trace that are always present and outcome
 * fields set only from inside this assembly.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.SharedModels;
using System;

namespace Dorlavex.Master.Models
{
    public class DatabaseBuildResult
    {
        /// <summary>
        /// Throws ArgumentNullException, naming the missing argument, if timings or trace is null,
        /// so both get-only properties are never null.
        /// </summary>
        public DatabaseBuildResult(DatabaseBuildTimings timings, DatabaseBuildTrace buildTrace)
        {
            Timings = timings ?? throw new ArgumentNullException(nameof(timings), "Database build result must have database build timings.");
            BuildTrace = buildTrace ?? throw new ArgumentNullException(nameof(buildTrace), "Database build result must have a database build trace.");
        }
        public DatabaseBuildTrace BuildTrace { get; }
        /// <summary>
        /// Internal setters let the build code fill the outcome in steps while outside callers only
        /// read it.
        /// </summary>
        public bool DatabaseHistoryAdded { get; internal set; }
        public string DatabaseName { get; internal set; }
        public int DesignVersion { get; internal set; }
        public string ErrorMessage { get; internal set; }
        public DateTime? FirstStreamMaxDate { get; internal set; }
        public bool HasDataWarnings { get; internal set; }
        public bool HasRealTimeSyncItems { get; internal set; }
        public decimal SizeInMB { get; internal set; }
        public DatabaseBuildStatistics Statistics { get; internal set; }
        public BuildStatus Status { get; internal set; }
        public DatabaseBuildTimings Timings { get; }
        /// <summary>
        /// Starts as None, so a caller can tell whether the build changed the views strategy.
        /// </summary>
        public Maybe<BuildViewsStrategy> UpdatedBuildViewsStrategy { get; internal set; } = Maybe<BuildViewsStrategy>.None;
    }
}
