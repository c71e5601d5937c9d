/*
 * Checks the per-item summaries of one upload session. ItemSessionSummaryProvider joins the upload
 * sessions to the items, and each result is mapped through JsItemSessionSummary, whose fields are
 * what the tests assert. Only rows of the requested session come back. An item missing from the
 * items set is still listed under a placeholder name, and an upload with no processing task has
 * empty processing fields.
 */
using System;
using System.Linq;
using Dorlavex.Controllers.API;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Sync.Entities;
using Dorlavex.Tests.SyncServer;
using Xunit;

namespace Dorlavex.Tests.WebStart
{
    /// <summary>
    /// The item summaries of one upload session (sources API, item-session-summaries).
    /// </summary>
    public class ItemSessionSummaryTests
    {
        private static readonly DateTime T0 = new DateTime(2024, 3, 1, 9, 0, 0);

        private static JsItemSessionSummary[] Summaries(long uploadSessionID, params EFItemUploadSession[] sessions)
        {
            // Only item 1 exists, so any other ItemID in a session stands for a deleted item.
            var items = new InMemoryDbSet<EFItem>(new EFItem { ID = 1, Name = "Sales" });
            var provider = new ItemSessionSummaryProvider(new InMemoryDbSet<EFItemUploadSession>(sessions), items);
            return provider.GetSummaries(uploadSessionID).AsEnumerable().Select(s => new JsItemSessionSummary(s)).ToArray();
        }

        [Fact]
        public void Processed_item_shows_its_upload_and_processing_of_that_upload_session_only()
        {
            var processed = new EFItemUploadSession
            {
                ItemID = 1, UploadSessionID = 5, Status = "Complete", StartTime = T0, EndTime = T0.AddMinutes(1), PartsVersion = 3,
                ItemProcessingTask = new EFItemProcessingTask
                {
                    Status = "Complete", ProcessingStartTime = T0.AddMinutes(2), CompleteTime = T0.AddMinutes(4),
                    RequeueCount = 2, LastRequeueTime = T0.AddMinutes(3), LastRequeueReason = "busy"
                }
            };
            var otherSession = new EFItemUploadSession { ItemID = 1, UploadSessionID = 6, Status = "Open", StartTime = T0 };

            // The row for session 6 belongs to the same item but is left out, so exactly one
            // summary comes back.
            var summary = Assert.Single(Summaries(5, processed, otherSession));

            Assert.Equal((1, "Sales", "Complete", "Complete"), (summary.ItemID, summary.ItemName, summary.UploadSessionStatus, summary.ProcessingStatus));
            // StartTime is the upload's start. EndTime is the task's CompleteTime (T0 + 4 min),
            // not the upload's own EndTime (T0 + 1 min).
            Assert.Equal((T0, T0.AddMinutes(2), T0.AddMinutes(4), 3L), (summary.StartTime, summary.ProcessingStartTime.Value, summary.EndTime.Value, summary.PartsVersion.Value));
            Assert.Equal((2, T0.AddMinutes(3), "busy"), (summary.RequeueCount, summary.LastRequeueTime.Value, summary.LastRequeueReason));
        }

        [Fact]
        public void Uploading_item_without_processing_and_a_deleted_item_are_still_listed()
        {
            var uploading = new EFItemUploadSession { ItemID = 1, UploadSessionID = 5, Status = "Open", StartTime = T0 };
            var deleted = new EFItemUploadSession { ItemID = 99, UploadSessionID = 5, Status = "Failed", StartTime = T0.AddSeconds(1), EndTime = T0.AddMinutes(1) };

            // The deleted row is passed first, yet the uploading row comes back first; it has both
            // the lower ItemID and the earlier StartTime.
            var summaries = Summaries(5, deleted, uploading);

            Assert.Equal(new[] { 1, 99 }, summaries.Select(s => s.ItemID));
            // The stored status "Open" reads as "Uploading". With no task, the processing status
            // and EndTime are null and the requeue count is 0.
            Assert.Equal(("Uploading", (string)null, 0, (DateTime?)null), (summaries[0].UploadSessionStatus, summaries[0].ProcessingStatus, summaries[0].RequeueCount, summaries[0].EndTime));
            // When there is no task, EndTime falls back to the upload's own EndTime.
            Assert.Equal((Language.DeletedItem_Brackets, "Failed", T0.AddMinutes(1)), (summaries[1].ItemName, summaries[1].UploadSessionStatus, summaries[1].EndTime.Value));
        }
    }
}
