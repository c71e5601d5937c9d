using System;
using System.Linq;
using Dorlavex.Constants.Sync;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Master.Abstractions.DTO
{
    /// <summary>
    /// One sync run as the central sync log (table LogSync) records it. Username, when given, is
    /// stored instead of the name of the user UserID names.
    /// </summary>
    public class LogSync
    {
        public int ID { get; set; }

        public DateTime? Moment { get; set; }

        public int? UserID { get; set; }

        public string Username { get; set; }

        public string SourceName { get; set; }

        public string Type { get; set; }

        public int? ItemCount { get; set; }

        public int? WarningCount { get; set; }

        public bool? HasError { get; set; }

        public string Error { get; set; }

        public TimeSpan? Duration { get; set; }

        public string Version { get; set; }

        public string SourceType { get; set; }

        public string SyncFileKey { get; set; }

        public string SyncLogFileKey { get; set; }

        /// <summary>
        /// The run of a client sync session, from its source log (with its source and item logs).
        /// </summary>
        public static LogSync CreateFrom(EFSourceLog sourceLog)
        {
            var hasError = sourceLog.Status == SourceLogStatuses.FAILED;

            return new LogSync
            {
                Moment = sourceLog.StartDate,
                UserID = sourceLog.UserID,
                SourceName = sourceLog.Source?.Name,
                SourceType = sourceLog.Source?.Type,
                Type = "client",
                ItemCount = sourceLog.ItemLogs?.Count() ?? 0,
                WarningCount = sourceLog.WarningCount,
                HasError = hasError,
                Error = sourceLog.Message,
                Duration = sourceLog.EndDate - sourceLog.StartDate,
                Version = sourceLog.ClientVersion,
                SyncFileKey = sourceLog.SyncFileKey
            };
        }
    }
}
