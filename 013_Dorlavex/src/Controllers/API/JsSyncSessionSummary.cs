/*
 * Turns a SyncSessionSummary into per-status counters and two summary labels for the API. The
 * constructor first tallies the item upload and processing status counts into fixed properties. It
 * then derives Upload_Summary from the session's upload status, and Processing_Summary from those
 * counters, the source-processing status and whether EndTime is set. A property left at zero means
 * that status was absent from the counts.
 */
using Dorlavex.Constants.Sync;
using System;
using System.Linq;

namespace Dorlavex.Controllers.API
{
    public class JsSyncSessionSummary
    {
        public JsSyncSessionSummary(SyncSessionSummary summary)
        {
            UploadGuid = summary.SessionGuid;
            StartTime = summary.StartTime;
            ProcessingStartTime = summary.ProcessingStartTime;
            EndTime = summary.EndTime;
            // With no source-processing record this stays null, so the later checks never treat it
            // as failed, cancelled or ended.
            Processing_SourceProcessing = summary.SourceProcessingStatusEndTime?.Status;

            // Statuses other than the four listed are ignored; if a status appears twice, the last
            // count overwrites the earlier one rather than adding to it.
            foreach (var count in summary.ItemUploadStatusCounts)
            {
                switch (count.Status)
                {
                    case "Open": Upload_Uploading = count.Count; break;
                    case "Complete": Upload_Completed = count.Count; break;
                    case "Failed": Upload_Failed = count.Count; break;
                    case "Canceled": Upload_Canceled = count.Count; break;
                }
            }

            // Matching is exact and case-sensitive, and this switch expects "Cancelled" with two
            // l's where the upload switch above expects "Canceled".
            foreach (var count in summary.ItemProcessingStatusCounts)
            {
                switch (count.Status)
                {
                    case "Queued": Processing_NotStarted = count.Count; break;
                    case "Processing": Processing_InProgress = count.Count; break;
                    case "Complete": Processing_Completed = count.Count; break;
                    case "Failed": Processing_Failed = count.Count; break;
                    case "Cancelled": Processing_Canceled = count.Count; break;
                }
            }

            Upload_Summary = summary.UploadSessionStatus == "Open" ? SummaryDescriptions.UPLOADING : summary.UploadSessionStatus;

            // A set EndTime means the session has finished, so the label reports its outcome;
            // failure beats cancellation, e.g. 1 failed and 2 cancelled items give Failed.
            if (summary.EndTime != null)
            {
                if (Processing_Failed > 0 || Processing_SourceProcessing == "Failed")
                    Processing_Summary = SummaryDescriptions.FAILED;
                else if (Processing_Canceled > 0 || Processing_SourceProcessing == "Cancelled")
                    Processing_Summary = SummaryDescriptions.CANCELED;
                else
                    Processing_Summary = SummaryDescriptions.COMPLETE;
            }
            else
            {
                // While unfinished, a source status in ProcessingStatus.EndStates gives
                // Finalizing; otherwise a "Processing" source status or any in-progress item gives
                // Processing, and anything else gives ProcessingPending.
                if (Processing_SourceProcessing != null && ProcessingStatus.EndStates.Contains(Processing_SourceProcessing))
                    Processing_Summary = SummaryDescriptions.FINALIZING;
                else if (Processing_SourceProcessing == "Processing" || Processing_InProgress > 0)
                    Processing_Summary = SummaryDescriptions.PROCESSING;
                else
                    Processing_Summary = SummaryDescriptions.PROCESSING_PENDING;
            }
        }

        public Guid UploadGuid { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime? ProcessingStartTime { get; set; }
        public DateTime? EndTime { get; set; }

        public int Upload_Uploading { get; set; }
        public int Upload_Completed { get; set; }
        public int Upload_Failed { get; set; }
        public int Upload_Canceled { get; set; }
        public string Upload_Summary { get; set; }

        public int Processing_NotStarted { get; set; }
        public int Processing_InProgress { get; set; }
        public int Processing_Completed { get; set; }
        public int Processing_Failed { get; set; }
        public int Processing_Canceled { get; set; }
        public string Processing_SourceProcessing { get; set; }
        public string Processing_Summary { get; set; }

        /// <summary>
        /// These are the labels written to Upload_Summary and Processing_Summary, though
        /// Upload_Summary can also carry any non-Open upload status verbatim.
        /// </summary>
        public static class SummaryDescriptions
        {
            public const string UPLOADING = "Uploading";
            public const string COMPLETE = "Complete";
            public const string FAILED = "Failed";
            public const string CANCELED = "Canceled";
            public const string PROCESSING_PENDING = "ProcessingPending";
            public const string PROCESSING = "Processing";
            public const string FINALIZING = "Finalizing";
        }
    }
}
