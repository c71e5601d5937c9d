/*
 * Copies an ItemSessionSummary into a flat object with settable properties for API responses,
 * passing the timing, requeue and processing fields through unchanged.
 */
using System;

namespace Dorlavex.Controllers.API
{
    public class JsItemSessionSummary
    {
        public JsItemSessionSummary(ItemSessionSummary summary)
        {
            ItemID = summary.ItemID;
            // When the item no longer exists, the stored name is dropped and a localized
            // placeholder is shown, so a deleted item never shows its old name.
            ItemName = summary.ItemExists ? summary.ItemName : MultiLingual.LanguageResources.Language.DeletedItem_Brackets;
            // Only the exact string "Open" is renamed to "Uploading"; every other status,
            // including null, passes through unchanged.
            UploadSessionStatus = (summary.SessionStatus == "Open" ? "Uploading" : summary.SessionStatus);
            RequeueCount = summary.RequeueCount;
            LastRequeueTime = summary.LastRequeueTime;
            LastRequeueReason = summary.LastRequeueReason;
            StartTime = summary.StartTime;
            ProcessingStartTime = summary.ProcessingStartTime;
            EndTime = summary.EndTime;
            PartsVersion = summary.PartsVersion;
            ProcessingStatus = summary.ProcessingStatus;
        }

        public int ItemID { get; set; }
        public string ItemName { get; set; }
        public string UploadSessionStatus { get; set; }
        public string ProcessingStatus { get; set; }
        public int RequeueCount { get; set; }
        public DateTime? LastRequeueTime { get; set; }
        public string LastRequeueReason { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime? ProcessingStartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public long? PartsVersion { get; set; }
    }
}
