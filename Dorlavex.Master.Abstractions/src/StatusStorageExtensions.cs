/*
 * Maps each sync status enum to the text constant the sync tables store for it, with one ToStorage
 * overload per enum. A value outside the listed members, such as an integer cast to the enum,
 * throws ArgumentOutOfRangeException instead of storing unknown text, so a member added to an enum
 * needs a case here.
 */
using System;
using Dorlavex.Constants.Sync;
using static Dorlavex.Constants.Sync.Constants;

namespace Dorlavex.Master.Abstractions
{
    /// <summary>
    /// The text the sync tables store for each status.
    /// </summary>
    public static class StatusStorageExtensions
    {
        public static string ToStorage(this SessionLogStatus status)
        {
            switch (status)
            {
                // Session log statuses map to the source-log constants, while the same member
                // names in ItemLogStatus map to the item-log constants.
                case SessionLogStatus.Syncing: return SourceLogStatuses.SYNCING;
                case SessionLogStatus.Finished: return SourceLogStatuses.FINISHED;
                case SessionLogStatus.Failed: return SourceLogStatuses.FAILED;
                case SessionLogStatus.Canceled: return SourceLogStatuses.CANCELED;
                default: throw new ArgumentOutOfRangeException(nameof(status), status, null);
            }
        }

        public static string ToStorage(this ItemLogStatus status)
        {
            switch (status)
            {
                case ItemLogStatus.Syncing: return ItemLogStatuses.SYNCING;
                case ItemLogStatus.Finished: return ItemLogStatuses.FINISHED;
                case ItemLogStatus.Failed: return ItemLogStatuses.FAILED;
                case ItemLogStatus.Canceled: return ItemLogStatuses.CANCELED;
                default: throw new ArgumentOutOfRangeException(nameof(status), status, null);
            }
        }

        public static string ToStorage(this Status status)
        {
            switch (status)
            {
                // The two members come from different tables: Syncing maps to a source status and
                // Open to an upload session status.
                case Status.Syncing: return SourceStatuses.SYNCING;
                case Status.Open: return UploadSessionStatus.OPEN;
                default: throw new ArgumentOutOfRangeException(nameof(status), status, null);
            }
        }

        public static string ToStorage(this ProcessFlag processFlag)
        {
            switch (processFlag)
            {
                // Pending is the only member, so any other value throws.
                case ProcessFlag.Pending: return ProcessFlagStatus.PENDING;
                default: throw new ArgumentOutOfRangeException(nameof(processFlag), processFlag, null);
            }
        }
    }
}
