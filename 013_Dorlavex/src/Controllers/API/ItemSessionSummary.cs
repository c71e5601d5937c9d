using System;

namespace Dorlavex.Controllers.API
{
    /// <summary>
    /// One item's upload session in an upload session, with its processing task when it has one.
    /// </summary>
    public class ItemSessionSummary
    {
        public int ItemID { get; set; }
        /// <summary>
        /// False once the item has been deleted; its name is then null.
        /// </summary>
        public bool ItemExists { get; set; }
        public string ItemName { get; set; }
        public string SessionStatus { get; set; }
        public DateTime StartTime { get; set; }
        public long? PartsVersion { get; set; }

        public string ProcessingStatus { get; set; }
        public DateTime? ProcessingStartTime { get; set; }
        public int RequeueCount { get; set; }
        public DateTime? LastRequeueTime { get; set; }
        public string LastRequeueReason { get; set; }

        /// <summary>
        /// When processing ended; without a processing task, when the upload ended.
        /// </summary>
        public DateTime? EndTime { get; set; }
    }
}
