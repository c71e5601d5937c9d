/*
 * An event that cannot be changed after it is built, telling how a source's sync session ended.
 * The constructor sets every property once, and each is read-only through the
 * ISyncSourceSyncEndedEvent contract.
 */
using System;
using Shared.EventBus.EventInterfaces;

namespace Dorlavex.Sync.Server.Events
{
    /// <summary>
    /// A source's sync session ended or failed. Moment is when (UTC); it is now unless given.
    /// </summary>
    public class SyncSourceSyncEndedEvent : ISyncSourceSyncEndedEvent
    {
        public SyncSourceSyncEndedEvent(string subdomain, int sourceID, string sourceName, string status, int sourceLogID, DateTime? moment, bool isAdHoc)
        {
            Subdomain = subdomain;
            SourceID = sourceID;
            SourceName = sourceName;
            Status = status;
            SourceLogID = sourceLogID;
            // A null moment means now. The time is taken when the event is built, so an event
            // built early carries that earlier moment.
            Moment = moment ?? DateTime.UtcNow;
            IsAdHoc = isAdHoc;
        }

        public string Subdomain { get; }

        public int SourceID { get; }

        public string SourceName { get; }

        public string Status { get; }

        public int SourceLogID { get; }

        public DateTime Moment { get; }

        public bool IsAdHoc { get; }
    }
}
