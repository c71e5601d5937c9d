/*
 * Holds the timing, status and per-status item counts of one sync session. EndTime is derived
 * rather than stored, and is filled in only once the upload's process flag reads "Terminal".
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Controllers.API
{
    public class SyncSessionSummary
    {
        public Guid SessionGuid { get; set; }
        public DateTime StartTime { get; set; }

        public DateTime? ProcessingStartTime { get; set; }
        /// <summary>
        /// Takes the latest of three optional times, ignoring nulls. For example, an upload end of
        /// 10:00, a maximum item end of 10:05 and no source status gives 10:05. The result is null
        /// if all three are null or if the flag is anything but "Terminal".
        /// </summary>
        public DateTime? EndTime => (UploadSessionProcessFlag == "Terminal") ? 
            new[] {UploadSessionEndTime, this.MaxItemProcessingEndTime, this.SourceProcessingStatusEndTime?.EndTime}.Max() : null;
        public DateTime? UploadSessionEndTime { get; set; }
        public string UploadSessionStatus { get; set; }
        public string UploadSessionProcessFlag { get; set; }
        public DateTime? MaxItemProcessingEndTime { get; set; }
        public SourceProcessingStatusEndTime SourceProcessingStatusEndTime { get; set; }

        /// <summary>
        /// Both count lists default to empty, so they can be enumerated without null checks unless
        /// a caller sets them to null.
        /// </summary>
        public IEnumerable<StatusCount> ItemUploadStatusCounts { get; set; } = Enumerable.Empty<StatusCount>();
        public IEnumerable<StatusCount> ItemProcessingStatusCounts { get; set; } = Enumerable.Empty<StatusCount>();
    }
    public class StatusCount
    {
        public string Status { get; set; }
        public int Count { get; set; }

    }
    /// <summary>
    /// Only its EndTime feeds SyncSessionSummary.EndTime; Status is carried alongside it.
    /// </summary>
    public class SourceProcessingStatusEndTime
    {
        public string Status { get; set; }
        public DateTime? EndTime { get; set; }
    }
}
