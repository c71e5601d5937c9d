/*
 * Covers how sync sessions end or fail, and the clean-up wrapped around that.
 * SyncFailCommandHandler is driven by commands from TerminationCommandFactory and works on one
 * source, its log and its items. The part-storage decorators are judged by the version numbers
 * they ask FakePartStorage to delete. The item sync-end handler is judged by the log fields it
 * fills. FailSafeCreateMasterLogDecorator is judged by keeping the termination when the central
 * log write throws. Each decorator wraps either a no-op handler or the real one, so the state read
 * after Handle shows just that piece's effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.Abstractions.DTO;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Server;
using Dorlavex.Sync.Server.Exceptions;
using Dorlavex.Sync.Server.Item;
using Dorlavex.Sync.Server.Item.SyncEnd;
using Dorlavex.Sync.Server.Source;
using Dorlavex.Sync.Server.Source.SyncFail;
using Shared.CQS;
using Shared.DateTimeProvider;
using Shared.Logging.Logger.ApplicationErrors;
using Shared.Sql.Connection;
using Xunit;

namespace Dorlavex.Tests.SyncServer
{
    public class SessionTerminationTests
    {
        /// <summary>
        /// Inner handler that does nothing, so a decorator's own effect on storage is all the test
        /// sees.
        /// </summary>
        private class NoOpHandler<T> : ICommandHandler<T>
        {
            public void Handle(T command) { }
        }

        /// <summary>
        /// Fixes the number of older part versions to keep at 2, which the version theory below
        /// relies on.
        /// </summary>
        private class VersionLimit : ISyncS3PartVersionsPerItemSetting
        {
            public int VersionsPerItemLimit => 2;
        }

        /// <summary>
        /// Builds source 5 in Syncing with one Queued item and one Available item. Log 50 holds a
        /// Syncing item log for the queued item and a Finished one for the available item. The
        /// handler finds the open log through a repository over a cache of that single log, and
        /// logStatus lets a test start from a log that has already ended.
        /// </summary>
        private static (EFSource source, EFSourceLog log, SyncFailCommandHandler handler) ArrangeFail(string logStatus = "Syncing")
        {
            var queued = new EFItem { ID = 1, Name = "Orders", Status = "Queued" };
            var available = new EFItem { ID = 2, Name = "Customers", Status = "Available" };
            var source = new EFSource { ID = 5, Name = "Sales", Status = "Syncing", SyncInitiatedBy = "WebAPI", Items = new List<EFItem> { queued, available } };
            var log = new EFSourceLog
            {
                ID = 50, SourceID = 5, Status = logStatus, StartDate = new DateTime(2024, 1, 1), Source = source,
                ItemLogs = new List<EFItemLog>
                {
                    new EFItemLog { ID = 1, Status = "Syncing", Item = queued },
                    new EFItemLog { ID = 2, Status = "Finished", Item = available },
                }
            };
            var handler = new SyncFailCommandHandler(
                new InMemoryDbSet<EFSource>(source),
                new SourceLogReadOnlyRepository(new SourceLogCache(new InMemoryDbSet<EFSourceLog>(log))),
                new StandardDateTimeProvider());
            return (source, log, handler);
        }

        [Fact]
        public void Sync_fail_fails_the_session_and_cancels_the_logs_and_items_still_queued_or_syncing()
        {
            var (source, log, handler) = ArrangeFail();

            // The classic command names no log, so the handler works on source 5's latest log.
            handler.Handle(TerminationCommandFactory.CreateSourceSyncFailCommandForClassicProcessing(5, false, "Client crashed"));

            Assert.Equal(("Failed", "Client crashed"), (log.Status, log.Message));
            Assert.NotNull(log.EndDate);
            // Only the item log still syncing is cancelled; the finished one keeps Finished.
            Assert.Equal(new[] { "Canceled", "Finished" }, log.ItemLogs.OrderBy(l => l.ID).Select(l => l.Status));
            Assert.Equal("Failed", source.Status);
            // SyncInitiatedBy is cleared along with the status change, so the source no longer
            // reports who started it.
            Assert.Null(source.SyncInitiatedBy);
            Assert.Equal(new[] { "Canceled", "Available" }, source.Items.OrderBy(i => i.ID).Select(i => i.Status));
        }

        [Fact]
        public void Sync_fail_with_processing_in_flight_fails_the_session_but_leaves_the_source()
        {
            var (source, log, handler) = ArrangeFail();

            // Arguments are source 5, log 50, upload session 1, the message, more processing in
            // flight, and no log key. With processing in flight, the log is failed but the source
            // status is left as it was.
            handler.Handle(TerminationCommandFactory.CreateSourceSyncFailCommandForDeferredProcessing(5, 50, 1L, "x", true, null));

            Assert.Equal("Failed", log.Status);
            Assert.Equal("Syncing", source.Status);
        }

        [Fact]
        public void Failing_a_session_that_is_no_longer_open_fails()
        {
            // A log already Finished is not an open session, so the handler throws, and the
            // exception message carries the failure message that was passed in.
            var (_, _, handler) = ArrangeFail(logStatus: "Finished");

            var error = Assert.Throws<OpenSessionNotFoundException>(() => handler.Handle(TerminationCommandFactory.CreateSourceSyncFailCommandForClassicProcessing(5, false, "Client crashed")));
            Assert.Contains("Client crashed", error.Message);
        }

        /// <summary>
        /// Rows trace the rule. With current version 6 and versions 1 to 7, version 7 is newer and
        /// kept, 6 is current, and 5 and 4 are the two newest older ones under the limit of 2.
        /// Versions 3, 2 and 1 are deleted, in that order. With current version 3, only 2 and 1 are
        /// older, which is within the limit. With no current version, nothing is deleted.
        /// </summary>
        [Theory]
        [InlineData(6L, new long[] { 1, 2, 3, 4, 5, 6, 7 }, new long[] { 3, 2, 1 })]
        [InlineData(3L, new long[] { 1, 2, 3 }, new long[0])]
        [InlineData(null, new long[] { 1, 2, 3, 4 }, new long[0])]
        public void Item_termination_keeps_the_current_newer_and_two_newest_older_part_versions(long? current, long[] versions, long[] deleted)
        {
            var storage = new FakePartStorage();
            storage.Versions.AddRange(versions);
            var decorator = new PartStorageCleanUpDecorator<ItemSyncEndCommand>(
                new NoOpHandler<ItemSyncEndCommand>(), new InMemoryDbSet<EFItem>(new EFItem { ID = 7, CurrentPartsVersion = current }), storage, new VersionLimit());

            decorator.Handle(TerminationCommandFactory.CreateItemSyncEndCommandForClassicProcessing(7, null));

            // The expected list is compared in order, so deletions must run newest first.
            Assert.Equal(deleted.Select(v => (long?)v), storage.Deleted);
        }

        /// <summary>
        /// The session's parts are version 4, read from the item log. They are deleted when the
        /// item has no current version or one below 4, and kept when the current version is 4 or
        /// newer.
        /// </summary>
        [Theory]
        [InlineData(null, 4L, true)]
        [InlineData(3L, 4L, true)]
        [InlineData(4L, 4L, false)]
        [InlineData(5L, 4L, false)]
        public void Item_termination_deletes_the_session_parts_only_when_no_published_version_covers_them(long? current, long logVersion, bool deletes)
        {
            var storage = new FakePartStorage();
            var itemLogs = new InMemoryDbSet<EFItemLog>(new EFItemLog { ID = 70, ItemID = 7, Status = "Finished", PartsVersion = logVersion });
            var decorator = new UnprocessedPartsCleanupDecorator<ItemSyncEndCommand>(
                new NoOpHandler<ItemSyncEndCommand>(), new InMemoryDbSet<EFItem>(new EFItem { ID = 7, CurrentPartsVersion = current }),
                new ItemLogReadonlyRepository(new ItemLogCache(itemLogs)), storage);

            // Item 7 and item log 70 match the entities above; the deferred command names the log,
            // so the decorator can read its PartsVersion.
            decorator.Handle(TerminationCommandFactory.CreateItemSyncEndCommandForDeferredProcessing(7, 70, null, false));

            Assert.Equal(deletes ? new long?[] { logVersion } : new long?[0], storage.Deleted);
        }

        /// <summary>
        /// Gives the handler a connection cache whose connection is null, so the test runs without
        /// a sync database.
        /// </summary>
        private class NoSyncDatabase : ISyncSqlConnectionCache
        {
            public IWrappedSqlConnection WrappedSqlConnection => null;
            public void Dispose() { }
        }

        /// <summary>
        /// With nothing else in flight the item goes back to Available; with processing in flight
        /// it stays Syncing. Either way the log is finished with 3 warnings and the item's 2
        /// columns counted. The existing row count of 12 is kept, since the command carries none.
        /// </summary>
        [Theory]
        [InlineData(false, "Available")]
        [InlineData(true, "Syncing")]
        public void Item_sync_end_finishes_the_log_even_without_a_row_count_and_frees_the_item_unless_processing_is_in_flight(bool hasMoreProcessingInFlight, string itemStatus)
        {
            var item = new EFItem { ID = 7, Name = "Orders", Status = "Syncing", Source = new EFSource { ID = 5, Name = "Sales" } };
            item.Columns.Add(new Column { ID = 1, Name = "OrderID" });
            item.Columns.Add(new Column { ID = 2, Name = "Amount" });
            var log = new EFItemLog { ID = 70, ItemID = 7, Status = "Syncing", RowCount = 12 };
            var handler = new ItemSyncEndCommandHandler(new InMemoryDbSet<EFItem>(item),
                new ItemLogReadonlyRepository(new ItemLogCache(new InMemoryDbSet<EFItemLog>(log))), new NoSyncDatabase(), new StandardDateTimeProvider());

            handler.Handle(TerminationCommandFactory.CreateItemSyncEndCommandForDeferredProcessing(7, 70, 3, hasMoreProcessingInFlight));

            Assert.Equal(itemStatus, item.Status);
            Assert.Equal(("Finished", 3, 2, 12), (log.Status, log.WarningCount, log.ColumnCount, log.RowCount));
            Assert.NotNull(log.EndDate);
        }

        /// <summary>
        /// Central log API that keeps the entry it receives and then throws, to stand for the
        /// central log being unreachable.
        /// </summary>
        private class FailingLogSyncAPI : ILogSyncAPI
        {
            public LogSync Received { get; private set; }
            public void Create(LogSync model) { Received = model; throw new InvalidOperationException("central log down"); }
        }

        /// <summary>
        /// Error logger that keeps only exceptions passed to LogException; the other overloads do
        /// nothing, so the single entry checked below must arrive through LogException.
        /// </summary>
        private class RecordingErrorLogger : IApplicationErrorLogger
        {
            public List<Exception> Logged { get; } = new List<Exception>();
            public int? LogException(Exception exception, string type = "EXCEPTION", string url = null, string browser = null) { Logged.Add(exception); return null; }
            public int? LogError(string detail, string type = "ERROR", string url = null, string browser = null) => null;
            public int? Log(Exception exception, string additionalDetail, string url = null, string browser = null) => null;
            public int? Log(string detail, string type = "ERROR", string url = null, string browser = null) => null;
            public void Log(Exception exception, string additionalDetail) { }
        }

        [Fact]
        public void Source_termination_stands_when_the_central_sync_log_cannot_be_written()
        {
            var (source, log, handler) = ArrangeFail();
            var logSync = new FailingLogSyncAPI();
            var errors = new RecordingErrorLogger();
            var decorator = new FailSafeCreateMasterLogDecorator<SyncFailCommand>(
                handler, new SourceLogReadOnlyRepository(new SourceLogCache(new InMemoryDbSet<EFSourceLog>(log))), logSync, errors);

            // The fail handler's work stands even though writing the central entry throws. The
            // entry sent carries the source name, an error flag and the log file key. The thrown
            // exception goes to the error logger instead of out of Handle.
            decorator.Handle(TerminationCommandFactory.CreateSourceSyncFailCommandForDeferredProcessing(5, 50, 1L, "Client crashed", false, "logs/5/50"));

            Assert.Equal("Failed", log.Status);
            Assert.Equal(("Sales", true, "logs/5/50"), (logSync.Received.SourceName, logSync.Received.HasError, logSync.Received.SyncLogFileKey));
            Assert.IsType<InvalidOperationException>(Assert.Single(errors.Logged));
        }
    }
}
