/*
 * Finds the item log that an item processing task's upload session points to and logs a warning
 * when there is none. The result comes back as a Maybe, so callers branch on whether the log is
 * present.
 */
namespace Dorlavex.Sync.Processing.Coordination.Items
{
using CSharpFunctionalExtensions;
using NLog;
using Entities;
using Server;
using System.Data.Entity;

internal class ItemCoordinationLoggingHelper : IItemCoordinationLoggingHelper
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public ItemCoordinationLoggingHelper(
        IDbSet<EFItemLog> itemLogs)
    {
        ItemLogs = itemLogs;
    }

    private IDbSet<EFItemLog> ItemLogs { get; }

    public Maybe<EFItemLog> GetMatchingItemLogForTaskWithLogging(EFItemProcessingTask task)
    {
        // The lookup is by the key stored on the task's ItemUploadSession. A null result becomes
        // an empty Maybe through the library's implicit conversion.
        Maybe<EFItemLog> matchingItemLog = ItemLogs.Find(task.ItemUploadSession.ItemLogID);

        if (matchingItemLog.HasNoValue)
        {
            // The first placeholder gets the literal "itemLog", so the warning names the kind of
            // record that is missing, followed by the session and item IDs.
            Logger.Warn(
                "No {itemLog} found for {itemUploadSession} {itemUploadSessionID} and item ID {itemID}.",
                "itemLog",
                nameof(EFItemProcessingTask.ItemUploadSession),
                task.ItemUploadSession.ID,
                task.ItemID);
        }

        return matchingItemLog;
    }
}
}
