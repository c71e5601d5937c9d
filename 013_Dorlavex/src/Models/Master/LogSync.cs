/*
 * Logs one sync: moment, user, source name and type, item and warning counts, an error flag and
 * text, duration, version and two file keys.
 */
namespace Dorlavex.Models.Master
{
    using System;

    public partial class LogSync
    {
        public LogSync()
        {
        }

        public int ID { get; set; }
        public Nullable<System.DateTime> Moment { get; set; }
        public string Username { get; set; }
        public string SourceName { get; set; }
        public string Type { get; set; }
        public Nullable<int> ItemCount { get; set; }
        public Nullable<int> WarningCount { get; set; }
        public Nullable<bool> HasError { get; set; }
        public string Error { get; set; }
        /// <summary>
        /// Duration is a nullable TimeSpan, unlike the integer times on the other log rows.
        /// </summary>
        public Nullable<System.TimeSpan> Duration { get; set; }
        public string Version { get; set; }
        public string SourceType { get; set; }
        public string SyncFileKey { get; set; }
        public string SyncLogFileKey { get; set; }
    }
}
