/*
 * Adds on-sync frequencies and a source list to the inherited Schedule, and reads a schedule back
 * from JSON. FromJson deserialises it, and Json.NET calls ShouldSerializeSyncSources when writing
 * it.
 */
using Newtonsoft.Json;
using Shared.Models;
using System;
using System.Collections.Generic;

namespace Dorlavex.Master.Models
{
    public class BuildSchedule : Schedule
    {
        public static class Frequencies
        {
            public const string DAILY = "Daily";
            public const string HOURLY = "Hourly";
            public const string MONTHLY = "Monthly";
            public const string ON_SYNC = "OnSync";
            public const string ON_SYNC_SPECIFIED_SOURCES = "OnSync_SpecifiedSources";
            public const string WEEKLY = "Weekly";

            /// <summary>
            /// Matches with the default string comparer, so it is case-sensitive: "OnSync" and
            /// "OnSync_SpecifiedSources" return true, but "onsync" and null return false.
            /// </summary>
            public static bool IsOnSync(string frequency) => ON_SYNC_FREQUENCIES.Contains(frequency);

            private static readonly ISet<string> ON_SYNC_FREQUENCIES = new HashSet<string>
            {
                ON_SYNC,
                ON_SYNC_SPECIFIED_SOURCES,
            };
        }

        public List<string> SyncSources { get; set; }

        /// <summary>
        /// Null, empty or whitespace input returns null rather than throwing, so callers must
        /// handle a missing schedule.
        /// </summary>
        public static BuildSchedule FromJson(string json)
        {
            if (!string.IsNullOrWhiteSpace(json))
            {
                return JsonConvert.DeserializeObject<BuildSchedule>(json);
            }
            return null;
        }

        /// <summary>
        /// Json.NET calls this by naming convention, so SyncSources is written only when Frequency
        /// is the specified-sources value; for "Daily" the list is left out of the JSON.
        /// </summary>
        public bool ShouldSerializeSyncSources() => Frequency == Frequencies.ON_SYNC_SPECIFIED_SOURCES;
    }
}
