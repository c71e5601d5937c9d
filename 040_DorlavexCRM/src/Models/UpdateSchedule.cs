/*
 * Extends Schedule with a list of sync sources and the known frequency strings, and parses itself
 * from JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Shared.Models;

namespace Dorlavex.CRM.Models
{
    public class UpdateSchedule : Schedule
    {
        public static class Frequencies
        {
            public const string DAILY = "Daily";

            public const string HOURLY = "Hourly";

            public const string MONTHLY = "Monthly";

            public const string ON_SYNC = "OnSync";

            public const string ON_SYNC_SPECIFIED_SOURCES = "OnSync_SpecifiedSources";

            public const string WEEKLY = "Weekly";
        }

        public List<string> SyncSources { get; set; }

        /// <summary>
        /// Null, empty or whitespace input returns null without parsing. Any other text goes to
        /// Newtonsoft, which throws on malformed JSON.
        /// </summary>
        public static UpdateSchedule FromJson(string json)
        {
            if (!string.IsNullOrWhiteSpace(json))
            {
                return JsonConvert.DeserializeObject<UpdateSchedule>(json);
            }

            return null;
        }

        /// <summary>
        /// Newtonsoft calls this method by its ShouldSerialize name, so SyncSources is written only
        /// when the inherited Frequency is exactly OnSync_SpecifiedSources. Reading JSON still
        /// accepts SyncSources at any frequency.
        /// </summary>
        public bool ShouldSerializeSyncSources()
        {
            return Frequency == Frequencies.ON_SYNC_SPECIFIED_SOURCES;
        }
    }
}
