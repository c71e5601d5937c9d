/*
 * Message reporting a sync item's status for a source at a given moment, with an optional message.
 */
using System;
namespace Dorlavex.Models.Notifications {
    public class SyncItemNotification {
        public SyncItemNotification() { }

        public SyncItemNotification(int sourceID, int itemID, string status, DateTime moment, string message = null) {
            SourceID = sourceID;
            ItemID = itemID;
            Status = status;
            Moment = moment;
            Message = message;
        }

        public int ItemID { get; set; }
        public string Message { get; set; }
        public DateTime Moment { get; set; }
        public int SourceID { get; set; }
        public string Status { get; set; }

        /// <summary>
        /// XmlSerializer and Json.NET recognize this ShouldSerialize-prefixed method, so Message is
        /// left out of their output when it is null.
        /// </summary>
        public bool ShouldSerializeMessage() {
            return this.Message != null;
        }
    }
}
