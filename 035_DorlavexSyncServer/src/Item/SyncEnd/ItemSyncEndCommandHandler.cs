/*
 * Closes an item's sync session as finished. The handler reads the current UTC time, loads the
 * item, then asks the repository for either the given item log or the latest one. When no log
 * qualifies, it throws OpenSessionNotFoundException carrying the repository's error. Only
 * TerminateAllSyncingSession mode sets the item back to Available. Once a log is found, it is
 * marked finished with the time and warning count and receives the item's column count. It also
 * receives a row count when the item's table can be counted within a 60-second timeout.
 */
using System;
using System.Data.Entity;
using CSharpFunctionalExtensions;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Server.Exceptions;
using Shared.ContextHelpers;
using Shared.CQS;
using Shared.DateTimeProvider;
using Shared.Sql.Connection;

namespace Dorlavex.Sync.Server.Item.SyncEnd
{
    public class ItemSyncEndCommandHandler : ICommandHandler<ItemSyncEndCommand>
    {
        public ItemSyncEndCommandHandler(IDbSet<EFItem> items, ISessionLogReadOnlyRepository<EFItemLog> itemLogReadOnlyRepository, ISyncSqlConnectionCache syncSqlConnectionCache, IDateTimeProvider dateTimeProvider)
        {
            Items = items;
            ItemLogReadOnlyRepository = itemLogReadOnlyRepository;
            SyncSqlConnectionCache = syncSqlConnectionCache;
            DateTimeProvider = dateTimeProvider;
        }

        public ISessionLogReadOnlyRepository<EFItemLog> ItemLogReadOnlyRepository { get; }

        private IDbSet<EFItem> Items { get; }

        private ISyncSqlConnectionCache SyncSqlConnectionCache { get; }

        private IDateTimeProvider DateTimeProvider { get; }

        public void Handle(ItemSyncEndCommand command)
        {
            // The time is captured before any lookup, so the finish time excludes the queries that
            // follow.
            var terminationTime = DateTimeProvider.GetDateTimeUtcNow();
            int itemId = command.ItemID;
            var itemLogId = command.ItemLogID;
            EFItem item = Items.FindOrThrowNotFound(itemId);

            var fetchResult = ItemLogReadOnlyRepository.GetSpecifiedLogOrGetLatestWithValidation(itemLogId, itemId, $"No open {nameof(EFItemLog)} can be found for Item ID: {itemId}, ItemLog ID: {itemLogId}.");
            if (fetchResult.IsFailure)
            {
                throw new OpenSessionNotFoundException(fetchResult.Error);
            }

            EFItemLog itemLog = fetchResult.Value;
            // In other modes the item's status is left unchanged and only this log is closed.
            if (command.Mode == TerminationMode.TerminateAllSyncingSession)
            {
                UpdateItem(item);
            }
            UpdateItemLog(itemLog, item, terminationTime, command.WarningCount);
        }

        private void UpdateItem(EFItem item)
        {
            item.Status = "Available";
        }

        private void UpdateItemLog(EFItemLog itemLog, EFItem item, DateTime terminationTime, int? warningCount)
        {
            itemLog.SetToFinished(terminationTime, warningCount);
            itemLog.ColumnCount = item.Columns.Count;
            TimeSpan timeout = TimeSpan.FromSeconds(60d);
            // The count is a Maybe; when it has no value, RowCount keeps whatever the log already
            // held.
            var rowCount = item.TryPerformRowCountOnTable(SyncSqlConnectionCache.WrappedSqlConnection, timeout);

            if (rowCount.HasValue)
            {
                // HasValue was just checked, so this does not throw.
                itemLog.RowCount = rowCount.GetValueOrThrow();
            }
        }
    }
}
