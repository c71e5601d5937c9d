/*
 * Builds end and fail commands for items and sources in two shapes. Deferred variants carry the
 * log ID, plus the upload session ID and log file key for sources, and choose the termination mode
 * from whether more processing is still in flight. Classic variants carry only the entity ID, the
 * warnings or message, and an ad hoc flag for sources, and they always use SessionAndStatus. Any
 * field a variant does not set keeps its default.
 */
using Dorlavex.Sync.Server.Item.SyncEnd;
using Dorlavex.Sync.Server.Item.SyncFail;
using Dorlavex.Sync.Server.Source.SyncEnd;
using Dorlavex.Sync.Server.Source.SyncFail;

namespace Dorlavex.Sync.Server;

public class TerminationCommandFactory
{
    #region Item

    /// <summary>
    /// Example: item 7, log 31, two warnings and work still in flight give Mode SessionOnly; with
    /// nothing in flight the mode is SessionAndStatus.
    /// </summary>
    public static ItemSyncEndCommand CreateItemSyncEndCommandForDeferredProcessing(
            int itemID, int itemLogID, int? warningCount, bool hasMoreProcessingInFlight) =>
        new ItemSyncEndCommand
        {
            ItemID = itemID,
            ItemLogID = itemLogID,
            WarningCount = warningCount,
            Mode = GetTerminationMode(hasMoreProcessingInFlight)
        };

    /// <summary>
    /// ItemLogID is left unset here, so the command names no specific log.
    /// </summary>
    public static ItemSyncEndCommand CreateItemSyncEndCommandForClassicProcessing(
            int itemID, int? warningCount) =>
        new ItemSyncEndCommand
        {
            ItemID = itemID,
            WarningCount = warningCount,
            Mode = TerminationMode.SessionAndStatus
        };

    public static ItemSyncFailCommand CreateItemSyncFailCommandForDeferredProcessing(
        int itemID, int itemLogID, string message, bool hasMoreProcessingInFlight) =>
        new ItemSyncFailCommand
        {
            ItemID = itemID,
            ItemLogID = itemLogID,
            Message = message,
            Mode = GetTerminationMode(hasMoreProcessingInFlight)
        };

    public static ItemSyncFailCommand CreateItemSyncFailCommandForClassicProcessing(
        int itemID, string message) =>
        new ItemSyncFailCommand
        {
            ItemID = itemID,
            Message = message,
            Mode = TerminationMode.SessionAndStatus
        };

    #endregion Item

    #region Source

    /// <summary>
    /// logFilePartialKey is copied as given; nothing here checks it for null or empty.
    /// </summary>
    public static SyncEndCommand CreateSourceSyncEndCommandForDeferredProcessing(
            int sourceID, int sourceLogID, long uploadSessionID, bool hasMoreProcessingInFlight, string logFilePartialKey) =>
        new SyncEndCommand
        {
            SourceID = sourceID,
            SourceLogID = sourceLogID,
            UploadSessionID = uploadSessionID,
            Mode = GetTerminationMode(hasMoreProcessingInFlight),
            LogFilePartialKey = logFilePartialKey
        };

    /// <summary>
    /// Only the classic source commands set IsAdhoc; the deferred ones leave it unset.
    /// </summary>
    public static SyncEndCommand CreateSourceSyncEndCommandForClassicProcessing(
            int sourceID, bool isAdhoc) =>
        new SyncEndCommand
        {
            SourceID = sourceID,
            IsAdhoc = isAdhoc,
            Mode = TerminationMode.SessionAndStatus
        };

    public static SyncFailCommand CreateSourceSyncFailCommandForDeferredProcessing(
        int sourceID, int sourceLogID, long uploadSessionID, string message, bool hasMoreProcessingInFlight, string logFilePartialKey) =>
        new SyncFailCommand
        {
            SourceID = sourceID,
            SourceLogID = sourceLogID,
            UploadSessionID = uploadSessionID,
            Message = message,
            Mode = GetTerminationMode(hasMoreProcessingInFlight),
            LogFilePartialKey = logFilePartialKey
        };

    public static SyncFailCommand CreateSourceSyncFailCommandForClassicProcessing(
            int sourceID, bool isAdhoc, string message) =>
        new SyncFailCommand
        {
            SourceID = sourceID,
            IsAdhoc = isAdhoc,
            Message = message,
            Mode = TerminationMode.SessionAndStatus
        };

    #endregion Source

    /// <summary>
    /// The one place that maps the in-flight flag to a mode: true gives SessionOnly, false gives
    /// SessionAndStatus.
    /// </summary>
    private static TerminationMode GetTerminationMode(bool hasMoreProcessingInFlight) =>
        hasMoreProcessingInFlight
            ? TerminationMode.SessionOnly
            : TerminationMode.SessionAndStatus;
}
