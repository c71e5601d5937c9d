/*
 * Closes an item's sync session as failed, along the same path as the finish handler. It reads the
 * UTC time, loads the item, fetches the given or latest log, and throws
 * OpenSessionNotFoundException when none is found. The command's message is appended to that error
 * text, so the failure reason still appears when no session exists. Only
 * TerminateAllSyncingSession mode marks the item Failed. A found log is marked failed with the
 * time and message, and no row or column counts are recorded.
 */
using System;
using System.Data.Entity;
using CSharpFunctionalExtensions;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Server.Exceptions;
using Shared.ContextHelpers;
using Shared.CQS;
using Shared.DateTimeProvider;


namespace Dorlavex.Sync.Server.Item.SyncFail
{
    public class ItemSyncFailCommandHandler : ICommandHandler<ItemSyncFailCommand>
    {
        public ItemSyncFailCommandHandler(IDbSet<EFItem> items, ISessionLogReadOnlyRepository<EFItemLog> itemLogReadOnlyRepository, IDateTimeProvider dateTimeProvider)
        {
            Items = items;
            ItemLogReadOnlyRepository = itemLogReadOnlyRepository;
            DateTimeProvider = dateTimeProvider;
        }

        private IDbSet<EFItem> Items { get; }

        private ISessionLogReadOnlyRepository<EFItemLog> ItemLogReadOnlyRepository { get; }

        private IDateTimeProvider DateTimeProvider { get; }

        public void Handle(ItemSyncFailCommand command)
        {
            // This value becomes the log's failure time.
            var startUtc = DateTimeProvider.GetDateTimeUtcNow();
            var itemId = command.ItemID;
            var itemLogId = command.ItemLogID;
            var item = Items.FindOrThrowNotFound(itemId);

            // The command's message is embedded in the not-found error so that it is kept when the
            // session lookup fails.
            var fetchResult = ItemLogReadOnlyRepository.GetSpecifiedLogOrGetLatestWithValidation(itemLogId, itemId, $"No open {nameof(EFItemLog)} can be found for Item ID: {itemId}, ItemLog ID: {itemLogId}.\n" +
                                                                                                                    "ItemSyncFailCommand with following Message is aborted.\n" + command.Message);

            if (fetchResult.IsFailure)
            {
                throw new OpenSessionNotFoundException(fetchResult.Error);
            }

            var itemLog = fetchResult.Value;
            // In other modes the item keeps its current status and only this log is marked failed.
            if (command.Mode == TerminationMode.TerminateAllSyncingSession)
            {
                UpdateItem(item);
            }
            UpdateItemLog(itemLog, startUtc, command.Message);
        }
        private void UpdateItem(EFItem item)
        {
            item.Status = "Failed";
        }

        private void UpdateItemLog(EFItemLog itemLog, DateTime terminationTime, string message)
        {
            itemLog.SetToFailed(terminationTime, message);
        }
    }
}
