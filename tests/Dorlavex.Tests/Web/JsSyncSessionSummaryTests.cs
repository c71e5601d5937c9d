/*
 * Builds SyncSessionSummary records, wraps them in JsSyncSessionSummary and checks the summary
 * strings and counts it derives. The Session helper fixes the upload side: four complete, one
 * canceled, and the session status always Open. Each test chooses whether processing has ended,
 * the source's status and the item processing counts. This isolates how the processing summary is
 * picked.
 */
using System;
using Dorlavex.Controllers.API;
using Xunit;

namespace Dorlavex.Tests.Web
{
    /// <summary>
    /// The upload and processing summary the sources API shows for one sync session.
    /// </summary>
    public class JsSyncSessionSummaryTests
    {
        /// <summary>
        /// Ended is carried by UploadSessionProcessFlag, not UploadSessionStatus, which stays Open
        /// in every case. A null sourceStatus leaves SourceProcessingStatusEndTime null.
        /// </summary>
        private static SyncSessionSummary Session(bool ended, string sourceStatus, params (string Status, int Count)[] processing) => new SyncSessionSummary
        {
            SessionGuid = Guid.NewGuid(),
            StartTime = new DateTime(2024, 1, 1),
            UploadSessionStatus = "Open",
            UploadSessionProcessFlag = ended ? "Terminal" : "Processing",
            UploadSessionEndTime = new DateTime(2024, 1, 1, 1, 0, 0),
            SourceProcessingStatusEndTime = sourceStatus == null ? null : new SourceProcessingStatusEndTime { Status = sourceStatus },
            ItemUploadStatusCounts = new[] { new StatusCount { Status = "Complete", Count = 4 }, new StatusCount { Status = "Canceled", Count = 1 } },
            ItemProcessingStatusCounts = Array.ConvertAll(processing, p => new StatusCount { Status = p.Status, Count = p.Count }),
        };

        [Theory]
        // Ended: a failure wins over cancellations, then cancellations over completion.
        [InlineData(true, null, "Failed", "Failed")]
        [InlineData(true, "Cancelled", "Complete", "Canceled")]
        [InlineData(true, "Complete", "Complete", "Complete")]
        // Still open: an ended source only has finalizing left; else processing or pending.
        [InlineData(false, "Complete", "Processing", "Finalizing")]
        [InlineData(false, "Processing", "Queued", "Processing")]
        [InlineData(false, null, "Queued", "ProcessingPending")]
        public void Processing_summary_follows_the_session_state(bool ended, string sourceStatus, string itemStatus, string expected)
        {
            // Three Cancelled items are added only to the ended Failed case, so that row checks
            // that a failure outranks cancellations. Everywhere else the Cancelled entry has zero
            // items.
            var summary = new JsSyncSessionSummary(Session(ended, sourceStatus, (itemStatus, 2), ("Cancelled", ended && itemStatus == "Failed" ? 3 : 0)));

            Assert.Equal(expected, summary.Processing_Summary);
        }

        [Fact]
        public void Counts_land_in_their_fields_and_open_uploads_read_as_uploading()
        {
            var summary = new JsSyncSessionSummary(Session(false, null, ("Queued", 2), ("Cancelled", 1)));

            // Four and one come from the fixed upload counts. Uploading is zero even though the
            // summary reads Uploading, and the two Queued items count as not started.
            Assert.Equal((4, 1, 0, 2, 1), (summary.Upload_Completed, summary.Upload_Canceled, summary.Upload_Uploading, summary.Processing_NotStarted, summary.Processing_Canceled));
            Assert.Equal("Uploading", summary.Upload_Summary);
            Assert.Null(summary.EndTime);
        }
    }
}
